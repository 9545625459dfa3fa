/*
 * Static helpers over the MV8 database. They pick unused URL names for posts, rebuild post-to-tag
 * links by matching tag titles against post text, delete a post and its dependent rows, and run
 * keyword searches that return IDs. Other helpers log history rows and read reports, sessions and
 * activities. LINQ to SQL work goes through MV8DataContext, and raw SQL goes through CallSql or
 * CallSqlWithParameters, which return filled DataTables. UpdateAllTags hands every post to the ref
 * overload of UpdateTags so that a single context is shared across the run.
 */
namespace NORSAREL.DataAccess.MV
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Web;

    // ReSharper disable once InconsistentNaming
    public class Utils
    {
        // ReSharper disable once InconsistentNaming
        public static string GetNextAvailableFriendlyName(string Title)
        {
            // The title is URL-encoded first, so "My Post" becomes "My+Post". If that is taken the
            // loop tries "My+Post1", "My+Post2" and so on, always appending the counter after the
            // encoded title.
            var EncodedName = HttpUtility.UrlEncode(Title);
            using (var dc = new MV8DataContext())
            {
                var i = 1;

                // Each pass sends one count query, and the loop stops at the first candidate no
                // post uses.
                while (dc.Posts.Where(p2 => p2.FriendlyName == EncodedName).Count() > 0)
                {
                    EncodedName = HttpUtility.UrlEncode(Title) + i.ToString();
                    i++;
                }
            }

            return EncodedName;
        }

        public static Post UpdateTags(Post p)
        {
            // This overload opens its own context, so p may come from elsewhere. That is why old
            // links are found by p.ID rather than through p.TagToPosts.
            var dc = new MV8DataContext();
            dc.TagToPosts.DeleteAllOnSubmit(dc.TagToPosts.Where(tp => tp.PID == p.ID));
            // Existing links are removed in their own submit before any new ones are queued.
            dc.SubmitChanges();
            // Matching is a case-insensitive substring test on body or title, so a tag titled
            // "net" also matches "network".
            var PostText = p.Body.ToLower();
            var Title = p.Title.ToLower();
            foreach (var tag in dc.Tags)
                if (PostText.Contains(tag.Title.ToLower()) || Title.Contains(tag.Title.ToLower()))
                {
                    var t = new TagToPost { PID = p.ID, TID = tag.ID };
                    dc.TagToPosts.InsertOnSubmit(t);
                }

            dc.SubmitChanges();
            // The post is re-read through this context, and First throws if no post with that ID
            // exists.
            var r = dc.Posts.Where(posts => posts.ID == p.ID).First();
            return r;
        }

        /// <summary>
        /// p should be loaded from dc, because its TagToPosts association is what gets deleted
        /// here.
        /// </summary>
        public static Post UpdateTags(Post p, ref MV8DataContext dc)
        {
            if (dc == null)
            {
                throw new ArgumentNullException("dc", "This throw exists just to satisfy CA1062.");
            }

            // Unlike the other overload, this one deletes the links reached through p's own entity
            // set.
            dc.TagToPosts.DeleteAllOnSubmit(p.TagToPosts);
            dc.SubmitChanges();
            var PostText = p.Body.ToLower();
            var Title = p.Title.ToLower();
            foreach (var tag in dc.Tags)
                if (PostText.Contains(tag.Title.ToLower()) || Title.Contains(tag.Title.ToLower()))
                {
                    var t = new TagToPost { PID = p.ID, TID = tag.ID };
                    dc.TagToPosts.InsertOnSubmit(t);
                }

            dc.SubmitChanges();
            var r = dc.Posts.Where(posts => posts.ID == p.ID).First();
            return r;
        }

        public static void UpdateAllTags()
        {
            // One context serves the whole run, but each post is submitted separately inside
            // UpdateTags. An exception partway through leaves the earlier posts already retagged.
            var dc = new MV8DataContext();
            // Each post rewrites its tags through the shared context after the Posts query has
            // been read into a list.
            foreach (var p in dc.Posts.ToList()) UpdateTags(p, ref dc);
            dc.Dispose();
        }

        public static DataTable GetMonthlyHits()
        {
            // Passing true makes CallSql run the name as a stored procedure.
            return CallSql(ConfigurationManager.ConnectionStrings["MV8"].ConnectionString, "GetMonthlyHits", true);
        }

        public static DataTable GetPopularSearchQueries()
        {
            return CallSql(ConfigurationManager.ConnectionStrings["MV8"].ConnectionString, "GetPopularSearchQueries", true);
        }

        public static DataTable GetPostManagerPosts()
        {
            return CallSql(ConfigurationManager.ConnectionStrings["MV8"].ConnectionString, "GetPostManagerPosts", true);
        }

        /// <summary>
        /// The steps run in a fixed order, each with its own submit. Activities are kept but
        /// detached by nulling PID, then category and tag links are deleted, and the post row goes
        /// last. An unknown PostID matches nothing in any step, so nothing changes.
        /// </summary>
        public static void FullyDeletePost(int PostID, ref MV8DataContext dc)
        {
            foreach (var a in dc.Activities.Where(a => a.PID == PostID)) a.PID = null;
            dc.SubmitChanges();
            dc.CategoryToPosts.DeleteAllOnSubmit(dc.CategoryToPosts.Where(c => c.PID == PostID));
            dc.TagToPosts.DeleteAllOnSubmit(dc.TagToPosts.Where(t => t.PID == PostID));
            dc.SubmitChanges();
            dc.Posts.DeleteAllOnSubmit(dc.Posts.Where(p => p.ID == PostID));
            dc.SubmitChanges();
        }

        public static DataTable GetRecentReferrers()
        {
            // The static filters drop null or empty referrers and several search-engine and local
            // hosts. Every line ends with "and" so that the clauses appended next join correctly.
            var query = @"select top 250 Referrer from Activities where 
 referrer is not null and 
 referrer <> '' and 
 referrer not like '%.google%' and 
 referrer not like '%.google%' and 
 referrer not like '%search%' and 
 referrer not like '%ask.com%' and 
 referrer not like '%flickr.%' and 
 referrer not like '%.bing.%' and 
 referrer not like '%localhost%' and ";
            // One further exclusion is added for each entry in MyDomains.
            foreach (var s in Constants.GlobalConstants.MyDomains)
                query += " referrer not like '%" + s + "%' and \r\n";
            // Correlated subqueries drop any referrer containing a Blacklist domain or a
            // BannedWords word. The newest 250 rows come back first by ID.
            query += @" (select COUNT(id) from Blacklist where Referrer like '%' + domain + '%') = 0 and 
 (select COUNT(id) from BannedWords where Referrer like '%' + word + '%') = 0 
order by ID desc";
            // False makes CallSql send the built string as a text command.
            var r = CallSql(ConfigurationManager.ConnectionStrings["MV8"].ConnectionString, query, false);
            foreach (DataRow row in r.Rows)
            {
                var host = HttpUtility.HtmlEncode(HttpUtility.UrlDecode(row[0].ToString()));
                if (host.Contains("://")) host = host.Substring(host.IndexOf("://") + 3);
                if (host.Length > 60) host = host.Substring(0, 55) + "[...]";
                row[0] = host;
            }

            // Case-insensitive duplicates are removed by walking from the last row back. Row i is
            // dropped when any other row matches it, so the earliest, newest copy survives. For
            // rows [A, B, a], row 2 matches row 0 and goes, and row 0 then has no match left.
            // Afterwards the table is cut to 25 rows.
            for (var i = r.Rows.Count - 1; i >= 0; i--)
                for (var j = 0; j < r.Rows.Count; j++)
                    if (i != j)
                        if (r.Rows[i][0].ToString().ToLower() == r.Rows[j][0].ToString().ToLower())
                        {
                            r.Rows.RemoveAt(i);
                            break;
                        }

            while (r.Rows.Count > 25) r.Rows.RemoveAt(25);
            return r;
        }

        // ReSharper disable once InconsistentNaming
        public static DataTable CallSql(string ConnectionString, string cmd, bool isSproc)
        {
            // The adapter opens and closes the connection itself during Fill.
            using (var conn = new SqlConnection(ConnectionString))
            {
                using (var command = new SqlCommand())
                {
                    command.Connection = conn;
                    command.CommandType = isSproc ? CommandType.StoredProcedure : CommandType.Text;
                    command.CommandText = cmd;
                    using (var adapter = new SqlDataAdapter(command))
                    {
                        using (var table = new DataTable())
                        {
                            try
                            {
                                adapter.Fill(table);
                                return table;
                            }
                            catch (Exception e)
                            {
                                // Any failure, including bad SQL or a missing procedure, surfaces
                                // as this ApplicationException, with the real cause kept as the
                                // inner exception.
                                throw new ApplicationException("SQL Server is Down", e);
                            }
                        }
                    }
                }
            }
        }

        // ReSharper disable once InconsistentNaming
        private static DataTable CallSqlWithParameters(string ConnectionString, string cmd, List<SqlParameter> parameters)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                using (var command = new SqlCommand())
                {
                    command.Connection = conn;
                    command.CommandType = CommandType.Text;
                    command.CommandText = cmd;
                    // The command is always text, and every value arrives through the caller's
                    // parameters.
                    command.Parameters.AddRange(parameters.ToArray());
                    using (var adapter = new SqlDataAdapter(command))
                    {
                        using (var table = new DataTable())
                        {
                            try
                            {
                                adapter.Fill(table);
                                return table;
                            }
                            catch (Exception e)
                            {
                                throw new ApplicationException("SQL Server is Down", e);
                            }
                        }
                    }
                }
            }
        }

        public static List<int> SearchPosts(string[] words)
        {
            var results = new List<int>();
            if (words.Length == 0) return results;
            var query = "select id from Posts where ";
            var parameters = new List<SqlParameter>();
            foreach (string word in words)
            {
                // Names come from the running parameter count, so they are @w0, @w1 and onward.
                var name = "@w" + parameters.Count;
                query += "(title like '%' + " + name + " + '%' or body like '%' + " + name + " + '%') and ";
                // A null word is sent as an empty string, which turns its clause into '%%'.
                parameters.Add(new SqlParameter(name, (object)word ?? string.Empty));
            }
            // The final " and " is five characters long and is cut before ORDER BY is appended.
            if (query.EndsWith(" and ")) query = query.Substring(0, query.Length - 5);
            query += " order by created desc ";
            var hits = CallSqlWithParameters(ConfigurationManager.ConnectionStrings["MV8"].ConnectionString, query, parameters);
            // IDs are parsed from the text of the first column.
            foreach (DataRow hit in hits.Rows) results.Add(int.Parse(hit[0].ToString()));
            return results;
        }

        /// <summary>
        /// This uses the same query shape as SearchPosts, but against Articles.
        /// </summary>
        public static List<int> SearchArticles(string[] words)
        {
            var results = new List<int>();
            if (words.Length == 0) return results;
            var query = "select id from Articles where ";
            var parameters = new List<SqlParameter>();
            foreach (string word in words)
            {
                var name = "@w" + parameters.Count;
                query += "(title like '%' + " + name + " + '%' or body like '%' + " + name + " + '%') and ";
                parameters.Add(new SqlParameter(name, (object)word ?? string.Empty));
            }
            if (query.EndsWith(" and ")) query = query.Substring(0, query.Length - 5);
            query += " order by created desc ";
            var hits = CallSqlWithParameters(ConfigurationManager.ConnectionStrings["MV8"].ConnectionString, query, parameters);
            foreach (DataRow hit in hits.Rows) results.Add(int.Parse(hit[0].ToString()));
            return results;
        }

        /// <summary>
        /// Comments are matched on body only, and the newest [datetime] comes first.
        /// </summary>
        public static List<int> SearchComments(string[] words)
        {
            var results = new List<int>();
            if (words.Length == 0) return results;
            var query = "select id from Comments where ";
            var parameters = new List<SqlParameter>();
            foreach (string word in words)
            {
                var name = "@w" + parameters.Count;
                query += "body like '%' + " + name + " + '%' and ";
                parameters.Add(new SqlParameter(name, (object)word ?? string.Empty));
            }
            if (query.EndsWith(" and ")) query = query.Substring(0, query.Length - 5);
            query += " order by [datetime] desc ";
            var hits = CallSqlWithParameters(ConfigurationManager.ConnectionStrings["MV8"].ConnectionString, query, parameters);
            foreach (DataRow hit in hits.Rows) results.Add(int.Parse(hit[0].ToString()));
            return results;
        }

        /// <summary>
        /// Each call opens a context, inserts one History row stamped with the server's local time
        /// and submits at once.
        /// </summary>
        public static void AddHistory(int IPID, string LogEvent, string Detail = null)
        {
            using (var dc = new MV8DataContext())
            {
                var h = new History { IPID = IPID, Event = LogEvent, datetime = DateTime.Now, Detail = Detail };
                dc.Histories.InsertOnSubmit(h);
                dc.SubmitChanges();
            }
        }

        public static DataTable GetMonthlySessions()
        {
            // This report goes through Global.Global.CallSql_Sproc rather than CallSql.
            return Global.Global.CallSql_Sproc(ConfigurationManager.ConnectionStrings["MV8"].ConnectionString,
                "GetMonthlySessions");
        }

        // ReSharper disable once InconsistentNaming
        public static IQueryable<Session> GetSessionsByTimes(DateTime StartDate, DateTime EndDate)
        {
            // The query is deferred and runs only when enumerated, so the context is left open for
            // the caller. Both bounds are strict, which excludes sessions that start or end at or
            // outside an edge.
            var dc = new MV8DataContext(ConfigurationManager.ConnectionStrings["MV8"].ConnectionString);
            return dc.Sessions.Where(s => s.dStarted > StartDate && s.dEnded < EndDate).OrderByDescending(s => s.ID);
        }

        public static IQueryable<Activity> GetActivitiesByTimes(DateTime StartDate, DateTime EndDate)
        {
            var dc = new MV8DataContext(ConfigurationManager.ConnectionStrings["MV8"].ConnectionString);
            return
                dc.Activities.Where(
                    a =>
                        (a.DateTime >= StartDate && a.DateTime <= EndDate && a.Referrer != null && a.Referrer.Trim().Length > 0) &&
                        !(a.Referrer.ToLower().Contains("homepage.example") || a.Referrer.ToLower().Contains("blog-one.example") ||
                          a.Referrer.ToLower().Contains("project-one.example") || a.Referrer.ToLower().Contains("project-two.example") ||
                          a.Referrer.ToLower().Contains("project-three.example") || a.Referrer.ToLower().Contains("http://localhost"))).OrderByDescending(a => a.ID);
        }

        public static object GetActivitiesBySession(int SessionId)
        {
            var dc = new MV8DataContext(ConfigurationManager.ConnectionStrings["MV8"].ConnectionString);
            // Every row shares one SID, so the effective order is ID descending.
            var activities = dc.Activities.Where(a => a.SID == SessionId).OrderByDescending(a => a.SID).ThenByDescending(a => a.ID);
            var t = new List<object>();
            // Enumerating runs the query. Each row becomes an anonymous object with five fields,
            // and the list is returned typed as object.
            foreach (var a in activities.AsEnumerable())
            {
                t.Add(new { a.ID, a.PID, a.SID, a.Request, a.Referrer });
            }

            return t;
        }
    }
}
