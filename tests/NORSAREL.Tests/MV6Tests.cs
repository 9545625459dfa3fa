using System;
using System.Data;
using System.Linq;
using System.Net.Sockets;
using NORSAREL.DataAccess.MV6;
using Xunit;

namespace NORSAREL.Tests
{
	public class MV6Tests : IClassFixture<MV6Host>
	{
		private readonly MV6Host db;

		public MV6Tests(MV6Host db)
		{
			this.db = db;
		}

		[Fact]
		public void UtilsFindFriendlyNamesAndTagByBodyOnly()
		{
			string post = "INSERT INTO Posts (Title, Body, FriendlyName, isEnabled) VALUES (@p0, @p1, @p2, 1); SELECT SCOPE_IDENTITY()";
			int first = Convert.ToInt32(db.Scalar(post, "Mono", "mono and linq", "Mono"));
			int second = Convert.ToInt32(db.Scalar(post, "Notes", "linq, mono", "Mono1"));
			Assert.Equal("Mono2", utils.GetNextAvailableFriendlyName("Mono"));
			Assert.Equal("New+Post", utils.GetNextAvailableFriendlyName("New Post"));

			int mono = Convert.ToInt32(db.Scalar("INSERT INTO Tags (Title) VALUES ('MONO'); SELECT SCOPE_IDENTITY()"));
			int linq = Convert.ToInt32(db.Scalar("INSERT INTO Tags (Title) VALUES ('linq'); SELECT SCOPE_IDENTITY()"));
			using (var dc = new MV6DataContext())
				Assert.Equal(second, utils.UpdateTags(dc.Posts.Single(p => p.ID == second)).ID);
			utils.UpdateAllTags();
			// Re-tagging a post that has links, read through another context, replaces them.
			using (var dc = new MV6DataContext())
				Assert.Equal(second, utils.UpdateTags(dc.Posts.Single(p => p.ID == second)).ID);

			// A tag that is also in the title is not linked.
			DataTable links = db.Execute("SELECT PID, TID FROM TagToPosts ORDER BY PID, TID");
			Assert.Equal(new[] { first + ":" + linq, second + ":" + mono, second + ":" + linq },
				links.Rows.Cast<DataRow>().Select(r => r["PID"] + ":" + r["TID"]).ToArray());
		}

		[Fact]
		public void UtilsReportThroughTheNamedInstance()
		{
			// The reports connect to "(local)\SQLEXPRESS", whose port the client asks of the SQL
			// Server Browser on UDP 1434, a port the code fixes.
			try
			{
				db.server.AnswerInstance("SQLEXPRESS");
			}
			catch (SocketException e)
			{
				throw new InvalidOperationException("UDP 127.0.0.1:1434 (SQL Server Browser) is taken: " + e.Message, e);
			}
			string visit = "INSERT INTO Activities (Referrer, [DateTime]) VALUES (@p0, @p1)";
			db.Execute(visit, "http://www.friend.example/a", new DateTime(2020, 1, 5));
			db.Execute(visit, "http://www.google.com/search?q=mono", new DateTime(2020, 1, 6));
			db.Execute(visit, "http://www.sampledomain3.example/", new DateTime(2020, 1, 6));
			db.Execute(visit, "http://spam.example/x", new DateTime(2020, 1, 7));
			db.Execute(visit, "http://blog.example/casino", new DateTime(2020, 1, 7));
			db.Execute(visit, "http://WWW.FRIEND.EXAMPLE/a", new DateTime(2020, 2, 1));
			db.Execute(visit, "https://www.friend.example/b?q=%3Cb%3E", new DateTime(2020, 2, 2));
			db.Execute("INSERT INTO Blacklist (domain) VALUES ('spam.example')");
			db.Execute("INSERT INTO BannedWords (word) VALUES ('casino')");
			db.Execute("INSERT INTO SearchResults (Engine, Query) VALUES ('google', 'linq'), ('google', 'mono'), ('bing', 'mono')");

			Assert.Equal(new[] { "2020-2:2", "2020-1:5" }, utils.GetMonthlyHits().Rows.Cast<DataRow>()
				.Select(r => r["Year"] + "-" + r["Month"] + ":" + r["Hits"]).ToArray());
			DataRow popular = utils.GetPopularSearchQueries().Rows[0];
			Assert.Equal("mono:2", popular["Query"] + ":" + popular["Searches"]);
			// Newest first, decoded and HTML-encoded; search-engine, own, blacklisted and banned
			// referrers out; case-insensitive duplicates dropped.
			Assert.Equal(new[] { "www.friend.example/b?q=&lt;b&gt;", "WWW.FRIEND.EXAMPLE/a" },
				utils.GetRecentReferrers().Rows.Cast<DataRow>().Select(r => (string)r[0]).ToArray());
		}
	}
}
