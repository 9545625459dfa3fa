using System;
using System.Data;
using System.Linq;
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

			// A tag that is also in the title is not linked.
			DataTable links = db.Execute("SELECT PID, TID FROM TagToPosts ORDER BY PID, TID");
			Assert.Equal(new[] { first + ":" + linq, second + ":" + mono, second + ":" + linq },
				links.Rows.Cast<DataRow>().Select(r => r["PID"] + ":" + r["TID"]).ToArray());
		}
	}
}
