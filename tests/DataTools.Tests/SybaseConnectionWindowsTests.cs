using System;
using System.Linq;
using System.Windows.Forms;
using JalroNia.VisualStudio.DataTools.Sybase;
using Microsoft.VisualStudio.Data;
using Xunit;

namespace DataTools.Tests
{
	[Collection("Display")]
	public class SybaseConnectionWindowsTests
	{
		const string Given = "Host=127.0.0.1;Port=5001;Database Name=sales;User ID=tester;Password=secret";

		static TextBox Box(Control window, string name)
		{
			return (TextBox)window.Controls.Find(name, true).Single();
		}

		/// <summary>Shows the provider's Add Connection page on the given string; the action reads and edits it on screen.</summary>
		internal static DataConnectionProperties Page(DataProviderObjectFactory factory, string given, Action<Control> onScreen)
		{
			DataConnectionUIControl page = (DataConnectionUIControl)factory.CreateObject(typeof(DataConnectionUIControl));
			page.ConnectionProperties = (DataConnectionProperties)factory.CreateObject(typeof(DataConnectionProperties));
			page.ConnectionProperties.Parse(given);
			using (Form addConnection = new Form())
			{
				addConnection.Controls.Add(page);
				page.LoadProperties();
				addConnection.Show();
				onScreen(page);
			}
			return page.ConnectionProperties;
		}

		/// <summary>Shows the prompt dialog of a connection on the given string; the action fills it, then OK. Gives the string it leaves.</summary>
		internal static string Prompt(DataProviderObjectFactory factory, string given, Action<Form> fill)
		{
			DataConnection connection = new DataConnection(factory, given);
			using (DataConnectionPromptDialog prompt = (DataConnectionPromptDialog)factory.CreateObject(typeof(DataConnectionPromptDialog)))
			{
				prompt.ConnectionSupport = connection.ConnectionSupport;
				prompt.Shown += delegate
				{
					fill(prompt);
					prompt.AcceptButton.PerformClick();
				};
				Assert.Equal(DialogResult.OK, prompt.ShowDialog());
			}
			return connection.ConnectionSupport.ConnectionString;
		}

		/// <summary>
		/// The Add Connection page shows the connection string's settings, and an edit on the page
		/// goes back into the connection properties.
		/// </summary>
		[Fact]
		public void ConnectionPageShowsAndWritesBackTheString()
		{
			DataConnectionProperties written = Page(new SybaseDataProviderObjectFactory(), Given, page =>
			{
				Assert.Equal("127.0.0.1", Box(page, "hostTextBox").Text);
				Assert.Equal("5001", Box(page, "portTextBox").Text);
				Assert.Equal("sales", Box(page, "databaseTextBox").Text);
				Box(page, "portTextBox").Text = "5002";
			});
			Assert.Equal(5002, written["Port"]);
			Assert.Equal("127.0.0.1", written["Host"]);
		}

		/// <summary>
		/// The prompt dialog shows the connection's string and, the string being complete, asks
		/// only for the password, which on OK goes into the connection's string.
		/// </summary>
		[Fact]
		public void PromptDialogWritesThePasswordBack()
		{
			SybaseConnectionProperties written = new SybaseConnectionProperties(Prompt(new SybaseDataProviderObjectFactory(), "Host=127.0.0.1;Port=5001;Database Name=sales;User ID=tester", prompt =>
			{
				Assert.Equal("tester", Box(prompt, "userIDTextBox").Text);
				Assert.True(Box(prompt, "userIDTextBox").ReadOnly);
				Assert.Equal("5001", Box(prompt, "portTextBox").Text);
				Box(prompt, "passwordTextBox").Text = "secret";
			}));
			Assert.Equal("secret", written.Password);
			Assert.Equal("sales", written.DatabaseName);
			Assert.Equal("5001", written.Port);
		}
	}
}
