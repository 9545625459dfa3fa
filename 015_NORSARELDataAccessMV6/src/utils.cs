/*
 * Reads and updates blog posts through a LINQ data context and runs report queries through plain
 * ADO.NET. Friendly names are found by probing the Posts table with the URL-encoded title and then
 * numbered variants of it. Re-tagging removes a post's tag links, then adds one link for each tag
 * whose lowercased title appears in the body but not in the title. UpdateAllTags passes one shared
 * context to the ref overload for every post. All three reports go through CallSql, and the
 * referrer report then decodes, shortens, deduplicates and cuts its rows to 25.
 */
#define CODE_ANALYSIS

namespace NORSAREL.DataAccess.MV6
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Web;
    using NORSAREL.Constants;
    using NORSAREL.DataAccess.MV;
    public static class utils
    {
        /// <summary>
        /// The suffix goes after the encoded text, so if "My Post" encodes to "My+Post" and that
        /// name is taken, the next tries are "My+Post1", then "My+Post2", and so on. Each try runs
        /// its own Count query.
        /// </summary>
        public static string GetNextAvailableFriendlyName(string Title)
        {
            // Anonymous type properties are read-only, so the loop replaces the object instead of
            // changing it. The lambda captures the variable, so each query sees the current
            // candidate.
            var clsr = new { EncodedName = HttpUtility.UrlEncode(Title) };
            using (var dc = new MV6DataContext())
            {
                for (int i = 1; dc.Posts.Where(p2 => p2.FriendlyName == clsr.EncodedName).Count() > 0; i++) //While an entry consumes our clsr.EncodedName, increment
                {
                    clsr = new { EncodedName = HttpUtility.UrlEncode(Title) + i.ToString() };
                }
            }

            return clsr.EncodedName;
        }

        /// <summary>
        /// Opens and disposes its own context. From p it only uses ID, Body and Title, and it
        /// returns the post re-read by ID.
        /// </summary>
        public static Post UpdateTags(Post p)
        {
            using (var dc = new MV6DataContext())
            {
                /* Start: Delete all tags for this post as we're about to re-tag it */
                dc.TagToPosts.DeleteAllOnSubmit(dc.TagToPosts.Where(link => link.PID == p.ID));
                // The old links are deleted in their own submit, before any new links are queued.
                dc.SubmitChanges();
                /* End: Delete all tags for this post as we're about to re-tag it */

                var body = p.Body.ToLower(); //No more case-sensitive tags for you :(
                var title = p.Title.ToLower();

                // Matching is by substring, so a tag "net" also matches "internet". For example,
                // with body "using c# today", tag "C#" is linked, but not if the title "C# tips"
                // also contains "c#".
                foreach (var t in dc.Tags)
                {
                    string tagTitle = t.Title.ToLower();
                    bool bContainsTag = body.Contains(tagTitle);
                    bool bContainsTagInTitle = title.Contains(tagTitle);
                    if (bContainsTag && !bContainsTagInTitle) //We do not allow title tagging in this way
                    {
                        TagToPost t2p = new TagToPost();
                        t2p.PID = p.ID;
                        t2p.TID = t.ID;
                        dc.TagToPosts.InsertOnSubmit(t2p);
                    }
                }
                dc.SubmitChanges();
                return dc.Posts.Where(posts => posts.ID == p.ID).First();
            }
        }

        /// <summary>
        /// This attribute is only kept in the build because CODE_ANALYSIS is defined at the top of
        /// the file.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "1#")]
        public static Post UpdateTags(Post p, ref MV6DataContext dc)
        {
            if (dc == null)
                throw new ArgumentNullException("dc", "This throw exists just to satisfy CA1062.");
            /* Start: Delete all tags for this post as we're about to re-tag it */
            dc.TagToPosts.DeleteAllOnSubmit(p.TagToPosts);
            dc.SubmitChanges();
            /* End: Delete all tags for this post as we're about to re-tag it */

            var body = p.Body.ToLower(); //No more case-sensitive tags for you :(
            var title = p.Title.ToLower();

            foreach (var t in dc.Tags)
            {
                string tagTitle = t.Title.ToLower();
                bool bContainsTag = body.Contains(tagTitle);
                bool bContainsTagInTitle = title.Contains(tagTitle);
                if (bContainsTag && !bContainsTagInTitle) //We do not allow title tagging in this way
                {
                    TagToPost t2p = new TagToPost();
                    t2p.PID = p.ID;
                    t2p.TID = t.ID;
                    dc.TagToPosts.InsertOnSubmit(t2p);
                }
            }
            dc.SubmitChanges();
            return dc.Posts.Where(posts => posts.ID == p.ID).First();
        }

        public static void UpdateAllTags()
        {
            var dc = new MV6DataContext();
            // ToList loads every post before the loop, so no query is still being read while
            // UpdateTags runs its own queries and submits.
            foreach (var post in dc.Posts.ToList()) //Re-tag every Post
                UpdateTags(post, ref dc);
            dc.Dispose();
        }

        /// <summary>
        /// Calls the stored procedure of that name with no parameters.
        /// </summary>
        public static System.Data.DataTable GetMonthlyHits()
        {
            return CallSql("Server=(local)\\SQLEXPRESS;User=<user>;Password=<password>;Database=MV6", "GetMonthlyHits", true);
        }

        public static System.Data.DataTable GetPopularSearchQueries()
        {
            return CallSql("Server=(local)\\SQLEXPRESS;User=<user>;Password=<password>;Database=MV6", "GetPopularSearchQueries", true);
        }

        public static System.Data.DataTable GetRecentReferrers()
        {
            // Fetches 250 of the highest-ID rows so that about 25 remain after the cleanup below.
            string sql = "select top 250 Referrer from Activities where \r\n" + //We want 25 left after basic filter
                " referrer is not null and \r\n" +
                " referrer <> '' and \r\n" +
                " referrer not like '%.google%' and \r\n" +
                " referrer not like '%.google%' and \r\n" +
                " referrer not like '%search%' and \r\n" +
                " referrer not like '%ask.com%' and \r\n" +
                " referrer not like '%flickr.%' and \r\n" +
                " referrer not like '%.bing.%' and \r\n";
            var parameters = new List<SqlParameter>();
            foreach (var myDomain in GlobalConstants.MyDomains) //Ensure we don't get referred by ourself!
            {
                // The names run @domain0, @domain1 and so on, one per domain. Each value is sent
                // as a parameter rather than written into the SQL text.
                string paramName = "@domain" + parameters.Count.ToString();
                sql += " referrer not like '%' + " + paramName + " + '%' and \r\n";
                parameters.Add(new SqlParameter(paramName, myDomain));
            }
            // The last condition has no trailing "and". Ordering by ID descending puts the newest
            // rows first, which the loops below rely on.
            sql += " (select COUNT(id) from Blacklist where Referrer like '%' + domain + '%') = 0 and \r\n" + //Filter any blacklisted user stuff
                " (select COUNT(id) from BannedWords where Referrer like '%' + word + '%') = 0 \r\n" + //Filter any bannedword user stuff
                "order by ID desc";
            var retVal = CallSql("Server=(local)\\SQLEXPRESS;User=<user>;Password=<password>;Database=MV6", sql, false, parameters.ToArray());
            foreach (DataRow r in retVal.Rows)
            {
                string s = HttpUtility.HtmlEncode(HttpUtility.UrlDecode(r[0].ToString()));
                if (s.Contains("://")) //trim "http[s]://" if present
                    s = s.Substring(s.IndexOf("://") + 3);
                // A 70-character value keeps its first 55 characters plus "[...]", 60 in all.
                if (s.Length > 60)
                    s = s.Substring(0, 55) + "[...]";
                r[0] = s;
            }
            // Walks backwards so that removing row i does not shift rows not yet checked. A row is
            // dropped if any other row matches it ignoring case. For rows A, B, a, row 2 goes and
            // row 0 stays, so the newest copy survives.
            for (int i = retVal.Rows.Count - 1; i >= 0; i--)
            {
                for (int j = 0; j < retVal.Rows.Count; j++)
                {
                    if (i != j && retVal.Rows[i][0].ToString().ToLower() == retVal.Rows[j][0].ToString().ToLower()) //Same, remove i
                    {
                        retVal.Rows.RemoveAt(i);
                        break;
                    }
                }
            }
            // Keeps the first 25 rows, which are the newest ones.
            while (retVal.Rows.Count > 25)
                retVal.Rows.RemoveAt(25);
            return retVal;
        }

        /// <summary>
        /// With no parameters passed, the params array is empty, so nothing is added to the
        /// command.
        /// </summary>
        static System.Data.DataTable CallSql(string ConnectionString, string cmd, bool isSproc, params SqlParameter[] parameters)
        {
            using (SqlConnection cn = new SqlConnection(ConnectionString))
            {
                using (SqlCommand cm = new SqlCommand())
                {
                    cm.Connection = cn;
                    cm.CommandType = isSproc ? System.Data.CommandType.StoredProcedure : System.Data.CommandType.Text;
                    cm.CommandText = cmd;
                    if (parameters != null)
                        cm.Parameters.AddRange(parameters);
                    using (SqlDataAdapter da = new SqlDataAdapter(cm))
                    {
                        using (DataTable table = new DataTable())
                        {
                            // Fill opens the closed connection itself and closes it again once the
                            // rows are read.
                            int i = da.Fill(table);
                            return table;
                        }
                    }
                }
            }
        }
    }
}
