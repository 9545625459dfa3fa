// Example: the NORSAREL libraries as the blog site calls them, against a SQL Server stand-in
// (stubs/SqlServer) and Debian's aiosmtpd (python3-aiosmtpd), both started here on 127.0.0.1.
//   dotnet build examples/NORSAREL/NORSAREL.Example.csproj && mono examples/NORSAREL/bin/Debug/NORSAREL.Example.exe
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Configuration;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using NORSAREL.Architecture.Logging;
using NORSAREL.Business.Net;
using NORSAREL.Business.Text;
using NORSAREL.Business.Web;
using NORSAREL.DataAccess.MV;
using Stubs.SqlServer;

static class Program
{
	// Without arguments: starts the servers, points the site's settings at them and runs the site
	// part in a second process, which reads those settings fresh. "site <folder>": the site part.
	static int Main(string[] args)
	{
		if (args.Length == 2 && args[0] == "site")
			return Site(args[1]);

		string work = Path.Combine(Path.GetTempPath(), "norsarel-example-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(work);
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int smtpPort = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		Process smtp = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:" + smtpPort + " -c aiosmtpd.handlers.Mailbox " + Path.Combine(work, "mail")) { UseShellExecute = false });
		int exitCode;
		try
		{
			using (var sql = new SqlServerStandIn(work))
			{
				int port = sql.Start();
				string bugs = "Data Source=127.0.0.1," + port + ";Initial Catalog=BuggerAll;User ID=sa;Password=x";
				string mv8 = "Data Source=127.0.0.1," + port + ";Initial Catalog=MV8;User ID=sa;Password=x";
				CreateDatabase(bugs, "BuggerAll.sql");
				CreateDatabase(mv8, "MV8.sql");

				Configuration cfg = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
				var settings = (ClientSettingsSection)cfg.GetSection("applicationSettings/NORSAREL.Business.Bugs.Properties.Settings");
				settings.Settings.Get("BuggerAllConnectionString").Value.ValueXml.InnerText = bugs;
				settings.SectionInformation.ForceSave = true;
				cfg.ConnectionStrings.ConnectionStrings["MV8"].ConnectionString = mv8;
				((SmtpSection)cfg.GetSection("system.net/mailSettings/smtp")).Network.Port = smtpPort;
				cfg.Save(ConfigurationSaveMode.Modified);

				using (Process site = Process.Start(new ProcessStartInfo(Assembly.GetEntryAssembly().Location, "site " + work) { UseShellExecute = false }))
				{
					site.WaitForExit();
					exitCode = site.ExitCode;
				}
			}
		}
		finally
		{
			smtp.Kill();
			smtp.WaitForExit();
			Directory.Delete(work, true);
		}
		return exitCode;
	}

	static int Site(string work)
	{
		// Blog posts, tags and the front page.
		using (var dc = new MV8DataContext())
		{
			dc.Tags.InsertOnSubmit(new Tag { Title = "mono" });
			var post = new Post { Title = "Hello World", Body = Encoding.BlogEncodeForStorage("Running on [[b]]Mono[[/b]]<br /><br /><br />today."), isEnabled = true };
			post.FriendlyName = Utils.GetNextAvailableFriendlyName(post.Title);
			dc.Posts.InsertOnSubmit(post);
			dc.SubmitChanges();
			Utils.UpdateTags(post);
		}
		foreach (Post p in MV8.GetTopPosts(5))
			Console.WriteLine("Post " + p.FriendlyName + ": " + p.Body.Replace("\n", "") + " | excerpt: " + Encoding.ExtractExcerpt(p.Body).Replace("\n", ""));
		string mv8 = ConfigurationManager.ConnectionStrings["MV8"].ConnectionString;
		Console.WriteLine("Posts: " + MV8.GetPostCount() + ", tag links: " + Utils.CallSql(mv8, "select count(*) from TagToPosts", false).Rows[0][0]);

		// A visitor from a search engine.
		string engine, query;
		if (RequestUtils.isSearchEngineReferral(new Uri("http://www.google.com/search?q=mono+blog"), out engine, out query))
			Console.WriteLine("Referred by " + engine + " for \"" + query + "\"");

		// Errors: the site's log, the bug database, and mail to the author.
		NORSAREL.Logging.Logger.LogError(NORSAREL.Logging.Logger.Project.MV, NORSAREL.Logging.Logger.ErrorLevel.Warning, "Slow page");
		using (var logger = new Logger("KCArchitecture"))
			Console.WriteLine("Debug entry " + logger.Write("Feed failed", "timeout", Logger.Severity.Error, true) + " written and a bug opened");
		// The SMTP server may still be starting.
		for (int i = 0; i < 100 && !Mail.SendMail("author@blog.example", "Feed failed", "See the bug list."); i++)
			Thread.Sleep(100);
		Console.WriteLine("Mails delivered: " + Directory.GetFiles(Path.Combine(work, "mail", "new")).Length);
		return 0;
	}

	// Runs a schema file that ships with its data-access part, one GO batch at a time.
	static void CreateDatabase(string connectionString, string file)
	{
		string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", file));
		using (var connection = new SqlConnection(connectionString))
		{
			connection.Open();
			foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline).Where(b => b.Trim().Length > 0))
				using (var command = new SqlCommand(batch, connection))
					command.ExecuteNonQuery();
		}
	}
}
