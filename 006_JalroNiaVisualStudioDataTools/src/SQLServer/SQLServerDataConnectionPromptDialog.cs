namespace JalroNia.VisualStudio.DataTools.SQLServer
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Microsoft.VisualStudio.Data;

	/// <summary>
	/// Asks for what a SQL Server connection still needs (usually the password) before it opens.
	/// The connection string is read on Load and written back, edited, when the dialog closes; a
	/// complete connection keeps its server, database, user and method and takes only the password
	/// and the save flag.
	/// </summary>
	public class SQLServerDataConnectionPromptDialog : DataConnectionPromptDialog
	{
		private SQLServerConnectionProperties m_connectionProperties;
		private bool m_isComplete;

		private RadioButton standardConnectionRadioButton;
		private RadioButton namedInstanceConnectionRadioButton;
		private TextBox hostTextBox;
		private TextBox portTextBox;
		private TextBox namedInstanceHostTextBox;
		private TextBox instanceTextBox;
		private TextBox databaseTextBox;
		private RadioButton userLoginRadioButton;
		private RadioButton integratedSecurityRadioButton;
		private RadioButton radioButtonKerberosAuthentication;
		private TextBox userIDTextBox;
		private TextBox passwordTextBox;
		private CheckBox savePasswordCheckBox;

		public SQLServerDataConnectionPromptDialog()
		{
			InitializeComponent();
		}

		private SQLServerConnectionProperties ConnectionProperties
		{
			get
			{
				if (m_connectionProperties == null)
				{
					m_connectionProperties = new SQLServerConnectionProperties();
				}
				return m_connectionProperties;
			}
		}

		private void SQLServerDataConnectionPromptDialog_Load(object sender, EventArgs e)
		{
			ConnectionProperties.Parse(this.ConnectionSupport.ConnectionString);

			hostTextBox.Text = ConnectionProperties.Host;
			portTextBox.Text = ConnectionProperties.Port;
			string host;
			string instance;
			ConnectionProperties.GetServerParts(out host, out instance);
			namedInstanceHostTextBox.Text = host;
			instanceTextBox.Text = instance;
			// A stored "Server" (host\instance) selects the named instance connection.
			if (ConnectionProperties.IsStringValueSet("Server"))
			{
				namedInstanceConnectionRadioButton.Checked = true;
			}
			else
			{
				standardConnectionRadioButton.Checked = true;
			}

			string method = ConnectionProperties.AuthenticationMethod;
			if (StringComparer.InvariantCultureIgnoreCase.Equals(method, "Kerberos"))
			{
				radioButtonKerberosAuthentication.Checked = true;
			}
			else if (StringComparer.InvariantCultureIgnoreCase.Equals(method, "NTLM")
				|| StringComparer.InvariantCultureIgnoreCase.Equals(method, "true"))
			{
				integratedSecurityRadioButton.Checked = true;
			}
			else
			{
				userLoginRadioButton.Checked = true;
			}
			userIDTextBox.Text = ConnectionProperties.UserID;
			passwordTextBox.Text = ConnectionProperties.Password;
			savePasswordCheckBox.Checked = ConnectionProperties.PersistSecurityInfo;
			databaseTextBox.Text = ConnectionProperties.DatabaseName;

			m_isComplete = ConnectionProperties.IsComplete;
			if (m_isComplete)
			{
				hostTextBox.ReadOnly = true;
				portTextBox.ReadOnly = true;
				namedInstanceHostTextBox.ReadOnly = true;
				instanceTextBox.ReadOnly = true;
				databaseTextBox.ReadOnly = true;
				userIDTextBox.ReadOnly = true;
				standardConnectionRadioButton.Enabled = false;
				namedInstanceConnectionRadioButton.Enabled = false;
				userLoginRadioButton.Enabled = false;
				integratedSecurityRadioButton.Enabled = false;
				radioButtonKerberosAuthentication.Enabled = false;
			}
			connectionRadioButton_CheckedChanged(this, EventArgs.Empty);
			authenticationRadioButton_CheckedChanged(this, EventArgs.Empty);
		}

		private void SQLServerDataConnectionPromptDialog_Shown(object sender, EventArgs e)
		{
			if (m_isComplete)
			{
				passwordTextBox.Focus();
			}
			else if (standardConnectionRadioButton.Checked)
			{
				hostTextBox.Focus();
			}
			else
			{
				namedInstanceHostTextBox.Focus();
			}
		}

		private void SQLServerDataConnectionPromptDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (DialogResult == DialogResult.Cancel)
			{
				return;
			}
			if (!m_isComplete)
			{
				if (standardConnectionRadioButton.Checked)
				{
					ConnectionProperties.Host = hostTextBox.Text;
					ConnectionProperties.Port = portTextBox.Text;
					ConnectionProperties.ClearServer();
				}
				else
				{
					ConnectionProperties.SetServerFromParts(namedInstanceHostTextBox.Text, instanceTextBox.Text);
				}
				ConnectionProperties.DatabaseName = databaseTextBox.Text;
				ConnectionProperties.UserID = userIDTextBox.Text;
				if (radioButtonKerberosAuthentication.Checked)
				{
					ConnectionProperties.AuthenticationMethod = "Kerberos";
				}
				else if (integratedSecurityRadioButton.Checked)
				{
					ConnectionProperties.AuthenticationMethod = "NTLM";
				}
				else
				{
					ConnectionProperties.AuthenticationMethod = "UserIdPassword";
				}
			}

			ConnectionProperties.Password = passwordTextBox.Text;
			ConnectionProperties.PersistSecurityInfo = savePasswordCheckBox.Checked;
			this.ConnectionSupport.ConnectionString = ConnectionProperties.ToFullString();
		}

		private void connectionRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			bool standard = standardConnectionRadioButton.Checked;
			hostTextBox.Enabled = standard;
			portTextBox.Enabled = standard;
			namedInstanceHostTextBox.Enabled = !standard;
			instanceTextBox.Enabled = !standard;
		}

		private void authenticationRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// Windows and Kerberos authentication need no user ID or password.
			bool enable = userLoginRadioButton.Checked;
			passwordTextBox.Enabled = enable;
			savePasswordCheckBox.Enabled = enable;
			if (!m_isComplete)
			{
				userIDTextBox.Enabled = enable;
			}
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			GroupBox connectGroupBox = new GroupBox();
			connectGroupBox.Text = "Connect to SQL Server";
			connectGroupBox.SetBounds(12, 12, 400, 170);
			this.standardConnectionRadioButton = AddRadioButton(connectGroupBox, "standardConnectionRadioButton", "Standard Connection", 20);
			this.hostTextBox = AddTextBox(connectGroupBox, "hostTextBox", "Host:", 45);
			this.portTextBox = AddTextBox(connectGroupBox, "portTextBox", "Port:", 70);
			this.namedInstanceConnectionRadioButton = AddRadioButton(connectGroupBox, "namedInstanceConnectionRadioButton", "Named Instance Connection", 95);
			this.namedInstanceHostTextBox = AddTextBox(connectGroupBox, "namedInstanceHostTextBox", "Host:", 120);
			this.instanceTextBox = AddTextBox(connectGroupBox, "instanceTextBox", "Instance:", 145);
			this.standardConnectionRadioButton.CheckedChanged += new EventHandler(this.connectionRadioButton_CheckedChanged);

			GroupBox loginGroupBox = new GroupBox();
			loginGroupBox.Text = "Login information";
			loginGroupBox.SetBounds(12, 190, 400, 170);
			this.userLoginRadioButton = AddRadioButton(loginGroupBox, "userLoginRadioButton", "Use SQL Server Authentication", 20);
			this.integratedSecurityRadioButton = AddRadioButton(loginGroupBox, "integratedSecurityRadioButton", "Use Windows Authentication", 45);
			this.radioButtonKerberosAuthentication = AddRadioButton(loginGroupBox, "radioButtonKerberosAuthentication", "Use Kerberos Authentication", 70);
			this.userIDTextBox = AddTextBox(loginGroupBox, "userIDTextBox", "User ID:", 95);
			this.passwordTextBox = AddTextBox(loginGroupBox, "passwordTextBox", "Password:", 120);
			this.passwordTextBox.UseSystemPasswordChar = true;
			this.savePasswordCheckBox = new CheckBox();
			this.savePasswordCheckBox.Name = "savePasswordCheckBox";
			this.savePasswordCheckBox.Text = "Save my password";
			this.savePasswordCheckBox.SetBounds(110, 145, 200, 20);
			loginGroupBox.Controls.Add(this.savePasswordCheckBox);
			this.userLoginRadioButton.CheckedChanged += new EventHandler(this.authenticationRadioButton_CheckedChanged);
			this.integratedSecurityRadioButton.CheckedChanged += new EventHandler(this.authenticationRadioButton_CheckedChanged);

			Label databaseLabel = new Label();
			databaseLabel.Text = "Database:";
			databaseLabel.SetBounds(20, 373, 85, 20);
			this.databaseTextBox = new TextBox();
			this.databaseTextBox.Name = "databaseTextBox";
			this.databaseTextBox.SetBounds(122, 370, 280, 20);

			Button okButton = new Button();
			okButton.Name = "okButton";
			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;
			okButton.SetBounds(256, 405, 75, 23);
			Button cancelButton = new Button();
			cancelButton.Name = "cancelButton";
			cancelButton.Text = "Cancel";
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.SetBounds(337, 405, 75, 23);

			this.Controls.AddRange(new Control[] { connectGroupBox, loginGroupBox, databaseLabel, this.databaseTextBox, okButton, cancelButton });
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;
			this.ClientSize = new Size(424, 440);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SQLServerDataConnectionPromptDialog";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Connect to SQL Server";
			this.Load += new EventHandler(this.SQLServerDataConnectionPromptDialog_Load);
			this.Shown += new EventHandler(this.SQLServerDataConnectionPromptDialog_Shown);
			this.FormClosing += new FormClosingEventHandler(this.SQLServerDataConnectionPromptDialog_FormClosing);
			this.ResumeLayout(false);
		}

		private static RadioButton AddRadioButton(Control parent, string name, string text, int top)
		{
			RadioButton radioButton = new RadioButton();
			radioButton.Name = name;
			radioButton.Text = text;
			radioButton.SetBounds(10, top, 300, 20);
			parent.Controls.Add(radioButton);
			return radioButton;
		}

		private static TextBox AddTextBox(Control parent, string name, string labelText, int top)
		{
			Label label = new Label();
			label.Text = labelText;
			label.SetBounds(28, top + 3, 80, 20);
			TextBox textBox = new TextBox();
			textBox.Name = name;
			textBox.SetBounds(110, top, 280, 20);
			parent.Controls.Add(label);
			parent.Controls.Add(textBox);
			return textBox;
		}
	}
}
