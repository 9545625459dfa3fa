using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NORSAREL.Business.Net;
using Xunit;

namespace NORSAREL.Tests
{
	public class MailTests : IClassFixture<BuggerAllHost>
	{
		private readonly BuggerAllHost db;

		public MailTests(BuggerAllHost db)
		{
			this.db = db;
		}

		private static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		[Fact]
		public void SendMailDeliversAndReturnsFalseWhenNoServerAnswers()
		{
			AppConfig.SetAppSetting("MailUser", "site@blog.example");
			AppConfig.SetAppSetting("MailServer", "127.0.0.1");
			AppConfig.SetAppSetting("MailPass", "secret");
			int port = FreePort();
			AppConfig.SetSmtpPort(port);

			// Debian's aiosmtpd (python3-aiosmtpd), storing what it receives in a maildir.
			string maildir = Path.Combine(Path.GetTempPath(), "norsarel-mail-" + Guid.NewGuid().ToString("N"));
			var start = new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:" + port + " -c aiosmtpd.handlers.Mailbox " + maildir) { UseShellExecute = false };
			using (Process smtp = Process.Start(start))
			{
				try
				{
					for (int i = 0; i < 100 && !Listening(port); i++)
						Thread.Sleep(100);

					Assert.True(Mail.SendMail("reader@blog.example", "New post", "A new post is up."));
					string message = File.ReadAllText(Directory.GetFiles(Path.Combine(maildir, "new")).Single());
					Assert.Contains("From: site@blog.example", message);
					Assert.Contains("To: reader@blog.example", message);
					Assert.Contains("Subject: New post", message);
					Assert.Contains("A new post is up.", message);
				}
				finally
				{
					smtp.Kill();
					smtp.WaitForExit();
					Directory.Delete(maildir, true);
				}
			}

			// Nothing answers on the configured port now: the failure is logged to BuggerAll as an
			// Error of project 5, and SendMail returns false.
			db.Execute("DELETE FROM DebugInfos");
			Assert.False(Mail.SendMail("reader@blog.example", "New post", "A new post is up."));
			Assert.Equal(3, Convert.ToInt32(db.Scalar("SELECT Severity FROM DebugInfos WHERE ProjectID = 5")));

			AppConfig.SetAppSetting("MailPass", null);
			Assert.Throws<ArgumentException>(() => Mail.SendMail("reader@blog.example", "New post", "A new post is up."));
		}

		private static bool Listening(int port)
		{
			try
			{
				using (new TcpClient("127.0.0.1", port))
					return true;
			}
			catch (SocketException)
			{
				return false;
			}
		}
	}
}
