using System;
using System.Collections;
using System.Data;
using System.Linq;
using NORSAREL.Business.Web;
using NORSAREL.DataAccess.MV;
using Xunit;

namespace NORSAREL.Tests
{
	public class MV8Tests : IClassFixture<MV8Host>
	{
		private readonly MV8Host db;

		public MV8Tests(MV8Host db)
		{
			this.db = db;
			db.Execute("DELETE FROM TagToPosts; DELETE FROM CategoryToPosts; DELETE FROM Activities; DELETE FROM Posts; DELETE FROM Tags; " +
				"DELETE FROM Sessions; DELETE FROM Histories; DELETE FROM Errors; DELETE FROM Galleries; DELETE FROM SearchResults; " +
				"DELETE FROM Blacklist; DELETE FROM BannedWords; DELETE FROM Articles; DELETE FROM Comments");
		}

		private int Post(string title, string body, string friendlyName = null, bool enabled = true, string created = "2020-01-01")
		{
			return Convert.ToInt32(db.Scalar("INSERT INTO Posts (Title, Body, FriendlyName, isEnabled, created) VALUES (@p0, @p1, @p2, @p3, @p4); SELECT SCOPE_IDENTITY()",
				title, body, friendlyName, enabled, DateTime.Parse(created)));
		}

		private int Insert(string sql, params object[] values)
		{
			return Convert.ToInt32(db.Scalar(sql + "; SELECT SCOPE_IDENTITY()", values));
		}

		private static string[] Column(DataTable table)
		{
			return table.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).ToArray();
		}

		[Fact]
		public void UtilsFindFriendlyNamesRetagAndDeletePosts()
		{
			int hello = Post("Hello World", "About mono", "Hello+World");
			Assert.Equal("Hello+World1", Utils.GetNextAvailableFriendlyName("Hello World"));
			Post("Hello World", "again", "Hello+World1");
			Assert.Equal("Hello+World2", Utils.GetNextAvailableFriendlyName("Hello World"));

			int mono = Insert("INSERT INTO Tags (Title) VALUES ('Mono')");
			int world = Insert("INSERT INTO Tags (Title) VALUES ('world')");
			Insert("INSERT INTO Tags (Title) VALUES ('linq')");
			var dc = new MV8DataContext();
			Assert.Equal(hello, Utils.UpdateTags(dc.Posts.Single(x => x.ID == hello), ref dc).ID);
			// A tag in the body or in the title links the post.
			Assert.Equal(new[] { mono, world }, Column(db.Execute("SELECT TID FROM TagToPosts WHERE PID = @p0 ORDER BY TID", hello)).Select(int.Parse).ToArray());
			Utils.UpdateAllTags();
			Assert.Equal(3, Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM TagToPosts")));

			int activity = Insert("INSERT INTO Activities (PID, SID, Request, [DateTime]) VALUES (@p0, 1, '/post.aspx', @p1)", hello, DateTime.Now);
			db.Execute("INSERT INTO CategoryToPosts (PID, CID) VALUES (@p0, 9)", hello);
			Utils.FullyDeletePost(hello, ref dc);
			dc.Dispose();
			Assert.Equal(DBNull.Value, db.Scalar("SELECT PID FROM Activities WHERE ID = @p0", activity));
			Assert.Equal(0, Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM Posts WHERE ID = @p0", hello)));
			Assert.Equal(0, Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM CategoryToPosts")));
			Assert.Equal(1, Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM TagToPosts")));
		}

		[Fact]
		public void UtilsSearchLogHistoryAndCallProcedures()
		{
			int older = Post("Mono notes", "linq to sql", created: "2020-01-01");
			int newer = Post("LINQ", "runs on mono", created: "2020-02-01");
			Post("Other", "nothing here", created: "2020-03-01");
			Assert.Equal(new[] { newer, older }, Utils.SearchPosts(new[] { "mono", "linq" }).ToArray());
			Assert.Empty(Utils.SearchPosts(new string[0]));
			int article = Insert("INSERT INTO Articles (title, body) VALUES ('Mono', 'guide')");
			Assert.Equal(new[] { article }, Utils.SearchArticles(new[] { "guide" }).ToArray());
			int comment = Insert("INSERT INTO Comments (body) VALUES ('nice post')");
			Insert("INSERT INTO Comments (body) VALUES ('spam')");
			Assert.Equal(new[] { comment }, Utils.SearchComments(new[] { "nice", "post" }).ToArray());

			Utils.AddHistory(7, "login");
			Assert.Equal("login", db.Scalar("SELECT Event FROM Histories WHERE IPID = 7 AND Detail IS NULL"));

			Insert("INSERT INTO Activities (SID, Request, [DateTime]) VALUES (1, '/', '2020-01-05')");
			Insert("INSERT INTO Activities (SID, Request, [DateTime]) VALUES (1, '/', '2020-01-06')");
			Insert("INSERT INTO Sessions (dStarted, dEnded) VALUES ('2020-01-05', '2020-01-06')");
			Insert("INSERT INTO SearchResults (Engine, Query) VALUES ('google', 'mono')");
			DataRow hits = Utils.GetMonthlyHits().Rows[0];
			Assert.Equal(new[] { 2020, 1, 2 }, new[] { hits["Year"], hits["Month"], hits["Hits"] }.Select(Convert.ToInt32).ToArray());
			Assert.Equal(1, Convert.ToInt32(Utils.GetMonthlySessions().Rows[0]["Sessions"]));
			Assert.Equal("mono", Utils.GetPopularSearchQueries().Rows[0]["Query"]);
			Assert.Equal(3, Utils.GetPostManagerPosts().Rows.Count);

			Assert.Equal(new[] { "Other" }, Column(Utils.CallSql(db.ConnectionString, "select Title from Posts where Body like '%here%'", false)));
			var down = Assert.Throws<ApplicationException>(() => Utils.CallSql(db.ConnectionString, "select * from NoSuchTable", false));
			Assert.Equal("SQL Server is Down", down.Message);
		}

		[Fact]
		public void UtilsListSessionsActivitiesAndReferrers()
		{
			int inside = Insert("INSERT INTO Sessions (dStarted, dEnded) VALUES ('2020-01-01 10:00', '2020-01-01 11:00')");
			Insert("INSERT INTO Sessions (dStarted, dEnded) VALUES ('2020-01-01 10:00', NULL)");
			Insert("INSERT INTO Sessions (dStarted, dEnded) VALUES ('2019-12-31 23:00', '2020-01-01 01:00')");
			Assert.Equal(new[] { inside }, Utils.GetSessionsByTimes(new DateTime(2020, 1, 1), new DateTime(2020, 1, 2)).Select(s => s.ID).ToArray());

			string add = "INSERT INTO Activities (SID, Request, Referrer, [DateTime]) VALUES (@p0, '/', @p1, @p2)";
			int friend = Insert(add, inside, "http://www.friend.example/links", new DateTime(2020, 1, 1, 12, 0, 0));
			Insert(add, inside, "http://homepage.example/x", new DateTime(2020, 1, 1, 12, 0, 0));
			Insert(add, inside, " ", new DateTime(2020, 1, 1, 12, 0, 0));
			Insert(add, 2, "http://www.friend.example/old", new DateTime(2020, 1, 3));
			Insert(add, 2, "http://www.google.com/search?q=mono", new DateTime(2020, 1, 3));
			Insert(add, 2, "http://spam.example/x", new DateTime(2020, 1, 3));
			Insert(add, 2, "http://blog.example/casino", new DateTime(2020, 1, 3));
			Insert(add, 2, "http://WWW.FRIEND.EXAMPLE/links", new DateTime(2020, 1, 3));
			Assert.Equal(new[] { friend }, Utils.GetActivitiesByTimes(new DateTime(2020, 1, 1), new DateTime(2020, 1, 2)).Select(a => a.ID).ToArray());
			Assert.Equal(3, ((IList)Utils.GetActivitiesBySession(inside)).Count);

			db.Execute("INSERT INTO Blacklist (domain) VALUES ('spam.example')");
			db.Execute("INSERT INTO BannedWords (word) VALUES ('casino')");
			// Newest first; blank, own, search-engine, blacklisted and banned referrers out; case-insensitive
			// duplicates dropped.
			Assert.Equal(new[] { "WWW.FRIEND.EXAMPLE/links", "www.friend.example/old", "homepage.example/x" },
				Column(Utils.GetRecentReferrers()));

			// 30 more referrers: the 25 newest are kept.
			for (int i = 1; i <= 30; i++)
				Insert(add, inside, "http://r" + i + ".example/", new DateTime(2020, 1, 4));
			Assert.Equal(Enumerable.Range(6, 25).Reverse().Select(i => "r" + i + ".example/"), Column(Utils.GetRecentReferrers()));
		}

		[Fact]
		public void LoggingWritesErrorsAndHistory()
		{
			NORSAREL.Logging.Logger.LogError(NORSAREL.Logging.Logger.Project.MV, NORSAREL.Logging.Logger.ErrorLevel.Error, "page failed");
			DataRow error = db.Execute("SELECT Ex, Severity, Product, StackTrace FROM Errors").Rows[0];
			Assert.Equal(new object[] { "page failed", 3, 3 }, new[] { error["Ex"], Convert.ToInt32(error["Severity"]), Convert.ToInt32(error["Product"]) });
			Assert.Contains("LogError", (string)error["StackTrace"]);

			NORSAREL.Logging.Logger.LogHistory(12, "search", "mono");
			Assert.Equal("mono", db.Scalar("SELECT Detail FROM Histories WHERE IPID = 12 AND Event = 'search'"));
		}

		[Fact]
		public void BusinessWebListsPostsPicturesAndSearchesAndRetags()
		{
			Post("First", "one\r\ntwo");
			Post("Hidden", "off", enabled: false);
			Post("Second", "about mono");
			Post("Third", "three\r\nlines");
			Assert.Equal(new[] { "three<br />\nlines", "about mono" }, MV8.GetTopPosts(2).ToList().Select(p => p.Body).ToArray());
			Assert.Equal(new[] { "Second" }, MV8.GetTopPosts(1, 1).Select(p => p.Title).ToArray());
			Assert.Equal(4, MV8.GetPostCount());

			string pic = "INSERT INTO Galleries (Filename, ThumbnailFilename, isDeepZoom) VALUES (@p0, @p1, @p2)";
			int a = Insert(pic, "a.jpg", "a_t.jpg", false);
			Insert(pic, "", "b_t.jpg", false);
			Insert(pic, "c.jpg", "c_t.jpg", true);
			int d = Insert(pic, "d.jpg", "d_t.jpg", false);
			Assert.Equal(new[] { d, a }, MV8.GetTopPics(5).Select(g => g.id).ToArray());

			Insert("INSERT INTO SearchResults (Engine, Query) VALUES ('google', 'linq')");
			Insert("INSERT INTO SearchResults (Engine, Query) VALUES ('bing', 'mono')");
			Assert.Equal(new[] { "{ Engine = bing, Query = mono }" }, ((IEnumerable)MV8.GetRecentSearches(1)).Cast<object>().Select(o => o.ToString()).ToArray());

			string visit = "INSERT INTO Activities (SID, Request, Referrer, [DateTime]) VALUES (1, '/', @p0, '2020-01-05')";
			Insert(visit, "http://www.friend.example/a");
			Insert(visit, "http://www.friend.example/b");
			Insert(visit, "http://www.example.org/sitemap.html");
			Insert(visit, "http://www.friend.example/c");
			Assert.Equal(new[] { "www.friend.example/c", "www.friend.example/b" }, Column(MV8.GetRecentReferrers(2)));
			Assert.Equal(4, Convert.ToInt32(MV8.GetMonthlyHits().Rows[0]["Hits"]));

			Insert("INSERT INTO Tags (Title) VALUES ('mono')");
			Insert("INSERT INTO Tags (Title) VALUES ('second')");
			Assert.Equal(4, MV8.UpdateAllTags());
			Assert.Equal(2, Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM TagToPosts")));
		}

		[Fact]
		public void GlobalCallsProceduresAndQueries()
		{
			Post("Only", "post");
			DataTable posts = NORSAREL.DataAccess.Global.Global.CallSql_Sproc(db.ConnectionString, "GetPostManagerPosts");
			Assert.Equal(new[] { "Only" }, posts.Rows.Cast<DataRow>().Select(r => (string)r["Title"]).ToArray());
			Assert.Equal(new[] { "1" }, Column(NORSAREL.DataAccess.Global.Global.CallSql_Query(db.ConnectionString, "select count(*) from Posts where Title = 'Only'")));
			Assert.Throws<ArgumentNullException>(() => NORSAREL.DataAccess.Global.Global.CallSql_Sproc(db.ConnectionString, ""));
			Assert.Throws<ArgumentNullException>(() => NORSAREL.DataAccess.Global.Global.CallSql_Query(null, "select 1"));
		}
	}
}
