/*
 * Static helpers for a blog site's MV8 database and its incoming request URLs. Most query methods
 * open their own MV8DataContext from the "MV8" connection string and return either deferred LINQ
 * queries or DataTables filled through the Global SQL helpers. DetectRequestType lowercases a
 * request string, parses its query parameters, and checks page kinds in a fixed order to return a
 * RequestType and a dictionary of normalized values. UpdateAllTags loads every post and passes
 * each one, with a shared context, to UpdateTags, which rebuilds the post's tag mappings by
 * substring matching. MapGallery and FormatForXML are stand-alone string conversions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

//DataAccess Layer
using NORSAREL.DataAccess.MV;
using System.Configuration;

//Business Layer
using NORSAREL.Business.Text;
using System.Web;
using NORSAREL.Logging;
using System.Collections.Specialized;
using System.Data;
using NORSAREL.Constants;
using NORSAREL.DataAccess;
using NORSAREL.DataAccess.Global;

namespace NORSAREL.Business.Web
{
    /// <summary>
    /// Holds only static members, so callers never create an instance.
    /// </summary>
    public class MV8
    {

        #region Methods

        /// <summary>
        /// Gets the top blog posts - Used for RSS and Site Ctrl
        /// </summary>
        /// <param name="PostQty"></param>
        /// <returns>IQueryable of Posts</returns>
        public static IQueryable<Post> GetTopPosts(Int32 PostQty){
            // A new context is opened on each call, and the returned query still depends on it
            // when the caller enumerates.
            MV8DataContext mv8 = new MV8DataContext(ConfigurationManager.ConnectionStrings["MV8"].ConnectionString);

            var top = mv8.Posts.Where(p => p.isEnabled).OrderByDescending(p => p.ID).Take(PostQty).AsQueryable();

            // This loop runs the query and rewrites each Body in memory for rendering; nothing is
            // submitted back to the database.
            foreach (Post p in top)
                p.Body = Encoding.BlogDecodeForRendering(p.Body);

            return top;
        }

        /// <summary>
        /// Paging overload that leaves bodies undecoded; with PostQty 10 and skip 20 it yields the
        /// 21st to 30th newest enabled posts by ID.
        /// </summary>
        public static IQueryable<Post> GetTopPosts(Int32 PostQty, Int32 skip)
        {
            MV8DataContext mv8 = new MV8DataContext(ConfigurationManager.ConnectionStrings["MV8"].ConnectionString);

            return mv8.Posts.Where(p => p.isEnabled).OrderByDescending(p => p.ID).Skip(skip).Take(PostQty).AsQueryable();
        }

        public static IQueryable<Gallery> GetTopPics(Int32 PicQty)
        {
            MV8DataContext mv8 = new MV8DataContext(ConfigurationManager.ConnectionStrings["MV8"].ConnectionString);

            // Only pictures with both a filename and a thumbnail filename that are not deep zoom
            // images are kept, newest by id first.
            return mv8.Galleries.Where(g => g.Filename.Length > 0).Where(g => g.ThumbnailFilename.Length > 0).Where(g => !g.isDeepZoom).OrderByDescending(p => p.id).Take(PicQty).AsQueryable();
        }

        public static Int32 GetPostCount()
        {
            MV8DataContext mv8 = new MV8DataContext(ConfigurationManager.ConnectionStrings["MV8"].ConnectionString);

            // Counts every post, including disabled ones, while GetTopPosts counts only enabled
            // posts.
            return mv8.Posts.Count();
        }



        public static DataTable GetMonthlyHits()
        {
            // The columns of the result come from the stored procedure.
            return Global.CallSql_Sproc(ConfigurationManager.ConnectionStrings["MV8"].ConnectionString, "GetMonthlyHits");
        }

        public static DataTable GetRecentReferrers(int qty)
        {
            // The SQL text is assembled as a string; qty goes in as a number, and each filter ends
            // in "and " so the next fragment can follow it.
            var query = "select top " + qty.ToString() + " Referrer from Activities where " + System.Environment.NewLine +
                        " referrer is not null and " + System.Environment.NewLine +
                        " referrer <> '' and " + System.Environment.NewLine +
                        " referrer not like '%.google%' and " + System.Environment.NewLine +
                        " referrer not like '%.google%' and " + System.Environment.NewLine +
                        " referrer not like '%search%' and " + System.Environment.NewLine +
                        " referrer not like '%ask.com%' and " + System.Environment.NewLine +
                        " referrer not like '%flickr.%' and " + System.Environment.NewLine +
                        " referrer not like '%.bing.%' and " + System.Environment.NewLine +
                        " referrer not like '%sitemap.html' and " + System.Environment.NewLine +
                        " referrer not like '%localhost%' and  referrer not like '%blogmirror2016.example%' and ";
            // Adds one exclusion for each domain in GlobalConstants.MyDomains.
            foreach (var z in GlobalConstants.MyDomains)
                query += " referrer not like '%" + z + "%' and " + System.Environment.NewLine;
            // Drops referrers that contain any non-empty blacklisted domain or any banned word,
            // then orders newest first by ID.
            query += " (select COUNT(id) from Blacklist where domain<>'' and Referrer like '%' + domain + '%') = 0 and " + System.Environment.NewLine +
                     " (select COUNT(id) from BannedWords where Referrer like '%' + word + '%') = 0 " + System.Environment.NewLine +
                     "order by ID desc";

            var dt = Global.CallSql_Query(ConfigurationManager.ConnectionStrings["MV8"].ConnectionString, query);

            foreach (DataRow r in dt.Rows)
            {
                var drt = System.Web.HttpUtility.HtmlEncode(System.Web.HttpUtility.UrlDecode(r[0].ToString()));
                if (drt.Contains("://"))
                    drt = drt.Substring(drt.IndexOf("://") + 3);
                // Values longer than 60 characters keep their first 55 and gain "[...]", which
                // gives 60 characters in total.
                if (drt.Length > 60)
                    drt = drt.Substring(0, 55) + "[...]";

                r[0] = drt;
            }

            // Because the query already uses TOP qty, the table holds no more than qty rows when
            // it reaches this point.
            while (dt.Rows.Count > qty)
                dt.Rows.RemoveAt(qty - 1);

            return dt;
        }

        public static object GetRecentSearches(int qty)
        {
            MV8DataContext mv8 = new MV8DataContext(ConfigurationManager.ConnectionStrings["MV8"].ConnectionString);

            // The result is typed object because it is a query of anonymous Engine/Query pairs,
            // taken from the newest searches by ID.
            return mv8.SearchResults.OrderByDescending(s => s.ID).Select(s => new { s.ID, s.Engine, s.Query }).Select(s2 => new { s2.Engine, s2.Query }).Take(qty);
        }

        /// <summary>
        /// The order of checks matters: archives, then categories, tags, posts (which also catch
        /// any request with an id or title parameter), and finally pages; values is always non-null
        /// on return.
        /// </summary>
        public static RequestType DetectRequestType(string Request, out Dictionary<string,string> values)
        {
            values = new Dictionary<string, string>();
            // A null or empty request returns Invalid with an empty dictionary.
            if (String.IsNullOrEmpty(Request))
                return RequestType.Invalid;
            // After lowercasing, parameter names and page names are compared in lowercase only.
            Request = Request.ToLower();

            if (String.IsNullOrEmpty(Request))
                throw new ArgumentNullException("Request");

            // The marker parameter ensures that the path text before "?" does not become part of
            // the first real key; "post.aspx?id=5" would otherwise parse as key "post.aspx?id",
            // but now id is 5.
            NameValueCollection collection = HttpUtility.ParseQueryString(Request.Replace("?", "?randomxx-8f8d989af&"));
            if (collection == null)
                return RequestType.None;

            if (Request.ToLower().Contains("archives.aspx") || Request.Contains("maxarch") || Request.Contains("minarch"))
            {
                DateTime minDate = DateTime.MinValue;
                DateTime maxDate = DateTime.MaxValue;
                // A date that fails to parse is simply omitted, and the request is treated as an
                // archive only if at least one bound was parsed.
                if (collection["minarch"] != null)
                {
                    if (DateTime.TryParse(collection["minarch"], out minDate))
                        values.Add("minarch", minDate.ToString("MM/dd/yyyy"));
                }
                if (collection["maxarch"] != null)
                {
                    if (DateTime.TryParse(collection["maxarch"], out maxDate))
                        values.Add("maxarch", maxDate.ToString("MM/dd/yyyy"));
                }
                if (minDate > DateTime.MinValue || maxDate < DateTime.MaxValue)
                    return RequestType.Archives;
                else
                    return RequestType.Invalid;
            }

            if (Request.ToLower().Contains("categories.aspx"))
            {
                int id;
                // Whichever of id, cid and catid parse as integers are stored; the method returns
                // Categories even if none of them parse.
                if (collection["id"] != null)
                    if (int.TryParse(collection["id"], out id))
                        values.Add("id", id.ToString());

                if (collection["cid"] != null)
                    if (int.TryParse(collection["cid"], out id))
                        values.Add("cid", id.ToString());

                if (collection["catid"] != null)
                    if (int.TryParse(collection["catid"], out id))
                        values.Add("catid", id.ToString());

                return RequestType.Categories;
            }

            if (Request.ToLower().Contains("tags.aspx"))
            {
                int id;
                // Tags pages follow the same pattern with id, tid and tagid.
                if (collection["id"] != null)
                    if (int.TryParse(collection["id"], out id))
                        values.Add("id", id.ToString());

                if (collection["tid"] != null)
                    if (int.TryParse(collection["tid"], out id))
                        values.Add("tid", id.ToString());

                if (collection["tagid"] != null)
                    if (int.TryParse(collection["tagid"], out id))
                        values.Add("tagid", id.ToString());

                return RequestType.Tags;
            }

            if (Request.ToLower().Contains("post.aspx") || collection["id"]!=null || collection["title"]!=null)
            {

                // Only the first non-empty value among id, pid, postid and post is used, always
                // stored under "id"; title is used only when none of them are present.
                if (collection["id"] != null && !String.IsNullOrEmpty(collection["id"]))
                    values.Add("id", collection["id"]);
                else if (collection["pid"] != null && !String.IsNullOrEmpty(collection["pid"]))
                    values.Add("id", collection["pid"]);
                else if (collection["postid"] != null && !String.IsNullOrEmpty(collection["postid"]))
                    values.Add("id", collection["postid"]);
                else if (collection["post"] != null && !String.IsNullOrEmpty(collection["post"]))
                    values.Add("id", collection["post"]);
                else if (collection["title"] != null && !String.IsNullOrEmpty(collection["title"]))
                    values.Add("title", collection["title"]);

                int id;
                // An id must parse as an integer, so "post.aspx?pid=abc" returns Invalid, while
                // any non-empty title is accepted.
                if (values.ContainsKey("id") && Int32.TryParse(values["id"], out id))
                    return RequestType.Post;
                else if (values.ContainsKey("title"))
                    return RequestType.Post;
                else
                    return RequestType.Invalid;
            }

            // A page request with a title is reported as a Post, keyed by title.
            if (Request.ToLower().Contains("page.aspx") && collection["title"] != null)
            {
                if (collection["title"] != null && !String.IsNullOrEmpty(collection["title"]))
                    values.Add("title", collection["title"]);

                if (values.ContainsKey("title"))
                    return RequestType.Post;
                else
                    return RequestType.Invalid;
            }

            // Requests that match none of the page kinds above return None, which is separate from
            // Invalid.
            return RequestType.None;
        }

        public static int UpdateAllTags()
        {
            // Uses the parameterless constructor, unlike the query methods above, and shares one
            // context for all posts.
            MV8DataContext dataContext = new MV8DataContext();

            var recalc = 0;
            // Loads all posts into a list first, so the query has finished before UpdateTags
            // submits changes on the same context.
            foreach (var p in dataContext.Posts.ToList())
            {
                try
                {
                    UpdateTags(p, ref dataContext);
                    recalc++;
                }
                catch (Exception e)
                {
                    // A failure on one post is logged and skipped, and it is not included in the
                    // returned count.
                    Logger.LogError(Logger.Project.Business, Logger.ErrorLevel.Error, e.ToString());
                }
            }
            dataContext.Dispose();

            return recalc;
        }

        /// <summary>
        /// Updates the tags for a post
        /// </summary>
        /// <param name="p">format: using (MV8DataContext context = new MV8DataContext()) { UpdateTags(p, ref context); }</param>
        public static void UpdateTags(Post p, ref MV8DataContext dc)
        {
            //validate inputs
            if(dc==null)
                throw new ArgumentNullException("dc", "cannot connect to a null data context");

            if(p==null)
                throw new ArgumentNullException("p", "Cannot update tags on a null Post");

            //delete all existing mappings
            dc.TagToPosts.DeleteAllOnSubmit(from t2p in p.TagToPosts select t2p);
            // Deletions are submitted first, so a post's old mappings are gone before any new ones
            // are inserted.
            dc.SubmitChanges();

            //convert tags to lower case for comparison
            string lowerBody = p.Body.ToLower();
            // Lowercasing both sides makes the match case-insensitive.
            string lowerTitle = p.Title.ToLower();

            //parse
            foreach (var t in dc.Tags)
            {
                // The match is a plain substring check, so a tag titled "net" also matches
                // "network".
                if (lowerBody.Contains(t.Title.ToLower()) || lowerTitle.Contains(t.Title.ToLower()))
                {
                    var t2p = new TagToPost();
                    t2p.PID = p.ID;
                    t2p.TID = t.ID;
                    dc.TagToPosts.InsertOnSubmit(t2p);
                }
            }

            // All new mappings are written in a single submit.
            dc.SubmitChanges();
        }

        public static string MapGallery(string path)
        {
            // A null or empty path returns null instead of a link.
            if (string.IsNullOrEmpty(path))
                return null;

            var GalleryRoot = ConfigurationManager.AppSettings["Gallery"];
            // Removes the configured Gallery root, turns backslashes into slashes, strips the
            // gallery share prefix, and puts the site's public Gallery URL in front, so root +
            // "trips\a.jpg" maps to that URL + "trips/a.jpg".
            var relativePath = path.Replace(GalleryRoot, "");
            var relativeHRef = "http://www.photoblog.example/Gallery/" + relativePath.Replace("\\", "/").Replace("//galleryserver.example/c$/Websites/Gallery/", "");
            return relativeHRef;
        }

        /// <summary>
        /// DetectRequestType returns Invalid for a recognized page with unusable parameters and
        /// None for a request it does not recognize.
        /// </summary>
        public enum RequestType
        {
            Invalid,
            None,
            Post,
            Archives,
            Categories,
            Tags,
            AffiliatePage
        }

        /// <summary>
        /// Escapes the five XML special characters, so "a&lt;b &amp; c" becomes "a&amp;lt;b
        /// &amp;amp; c".
        /// </summary>
        public static string FormatForXML(string data)
        {
            // "&" must be replaced first; otherwise the "&" in "&lt;" and the others would be
            // escaped again into "&amp;lt;".
            return data.Replace("&", "&amp;").
                Replace("\"", "&quot;").
                Replace("'", "&apos;").
                Replace("<", "&lt;").
                Replace(">", "&gt;");
        }
        #endregion

    }
}
