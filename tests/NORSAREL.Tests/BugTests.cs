using System;
using NORSAREL.Architecture.Logging;
using NORSAREL.Business.Bugs;
using Xunit;

namespace NORSAREL.Tests
{
	public class BugTests : IClassFixture<BuggerAllHost>
	{
		private readonly BuggerAllHost db;

		public BugTests(BuggerAllHost db)
		{
			this.db = db;
			db.Execute("DELETE FROM BugStatusChanges; DELETE FROM Bugs; DELETE FROM DebugInfos");
		}

		[Fact]
		public void LoggerWritesEntriesAndOpensOrUpdatesBugs()
		{
			using (var logger = new Logger("kcarchitecture", Logger.DebugLevel.NoDetail))
			{
				int id = logger.Write("Disk full", "on the web server", Logger.Severity.Critical, true);
				Assert.Equal("Disk full", db.Scalar("SELECT Description FROM DebugInfos WHERE ID = @p0 AND ProjectID = 5 AND Severity = 4", id));

				// A Critical entry opens a Critical bug (priority 1), category Dupe, status New.
				var bug = db.Execute("SELECT ID, Detail, PriorityID, CategoryID, StatusID FROM Bugs WHERE ProjectID = 5").Rows;
				Assert.Equal(1, bug.Count);
				Assert.Equal("(DebugInfo ID = " + id + "): on the web server", bug[0]["Detail"]);
				Assert.Equal(new object[] { 1, 3, 6 }, new[] { bug[0]["PriorityID"], bug[0]["CategoryID"], bug[0]["StatusID"] });

				// The same description again updates the bug instead of opening another.
				logger.Write("Disk full", "again", Logger.Severity.Critical, true);
				Assert.Equal(1, Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM Bugs")));
				Assert.Contains("Attempted to recreate another bug was avoided", (string)db.Scalar("SELECT Detail FROM Bugs"));

				int exId = logger.Write(new InvalidOperationException("outer", new Exception("inner")), Logger.Severity.Warning);
				Assert.StartsWith("outer\r\nInnerException: inner\r\n", (string)db.Scalar("SELECT Detail FROM DebugInfos WHERE ID = @p0", exId));
			}

			using (var quiet = new Logger(1, Logger.DebugLevel.NoDetail))
				Assert.Equal(-1, quiet.Write("filtered", "", Logger.Severity.Error));
			Assert.Throws<ArgumentOutOfRangeException>(() => new Logger("NoSuchProject"));
			Assert.Throws<ArgumentOutOfRangeException>(() => new Logger(4));
		}

		[Fact]
		public void BugLoggerOpensABugAndItsStatusChange()
		{
			BugLogger.Write(KnownCategory.General, KnownPriority.Planned, KnownProject.META, "Add RSS", "feeds", 42);

			var bug = db.Execute("SELECT ID, Description, Detail, PriorityID, CategoryID, StatusID FROM Bugs WHERE ProjectID = 8").Rows[0];
			Assert.Equal("(DebugInfo ID = 42): feeds", bug["Detail"]);
			Assert.Equal(new object[] { 4, 1, 6 }, new[] { bug["PriorityID"], bug["CategoryID"], bug["StatusID"] });
			var change = db.Execute("SELECT Comments, UserId, StatusIdBefore, StatusIdAfter, ReasonId FROM BugStatusChanges WHERE BugID = @p0", bug["ID"]).Rows[0];
			Assert.Equal(new object[] { "Created", 1, 6, 6, 1 }, change.ItemArray);

			// An Invalid value is refused before anything is stored.
			Assert.Throws<ArgumentOutOfRangeException>(() => BugLogger.Write(KnownCategory.General, KnownPriority.Invalid, KnownProject.META, "x", null, null));
			Assert.Equal(1, Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM Bugs")));
		}
	}
}
