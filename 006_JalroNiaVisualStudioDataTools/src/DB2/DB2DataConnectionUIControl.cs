namespace JalroNia.VisualStudio.DataTools.DB2
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Microsoft.VisualStudio.Data;

	/// <summary>
	/// The DB2 page of the Add Connection dialog. LoadProperties puts the connection properties
	/// into the controls; every edit afterwards is written straight back to them.
	/// </summary>
	public class DB2DataConnectionUIControl : DataConnectionUIControl
	{
		private bool m_loading;

		private TextBox hostTextBox;
		private TextBox portTextBox;
		private TextBox databaseTextBox;
		private TextBox collectionTextBox;
		private RadioButton radioButtonDB2Authentication;
		private RadioButton radioButtonKerberosAuthentication;
		private ComboBox comboBoxSecurityMechanism;
		private TextBox userIDTextBox;
		private TextBox passwordTextBox;
		private CheckBox savePasswordCheckBox;

		public DB2DataConnectionUIControl()
		{
			InitializeComponent();
		}

		private DB2ConnectionProperties MyConnectionProperties
		{
			get { return ConnectionProperties as DB2ConnectionProperties; }
		}

		public override void LoadProperties()
		{
			// Set while the controls are filled, so their change handlers do not write back.
			m_loading = true;

			hostTextBox.Text = MyConnectionProperties.Host;
			portTextBox.Text = MyConnectionProperties.Port;
			databaseTextBox.Text = MyConnectionProperties.DatabaseName;
			collectionTextBox.Text = MyConnectionProperties.PackageCollection;

			// Keyword and spaced forms map to one combo item; any other value becomes ClearText.
			string auth = MyConnectionProperties.AuthenticationMethod;
			if (StringComparer.InvariantCultureIgnoreCase.Equals(auth, "Kerberos"))
			{
				radioButtonKerberosAuthentication.Checked = true;
			}
			else
			{
				radioButtonDB2Authentication.Checked = true;
				if (StringComparer.InvariantCultureIgnoreCase.Equals(auth, "EncryptedUIDPassword") ||
					StringComparer.InvariantCultureIgnoreCase.Equals(auth, "encrypt userid and password"))
				{
					comboBoxSecurityMechanism.SelectedItem = "EncryptedUIDPassword";
				}
				else if (StringComparer.InvariantCultureIgnoreCase.Equals(auth, "EncryptedPassword") ||
					StringComparer.InvariantCultureIgnoreCase.Equals(auth, "encrypt password"))
				{
					comboBoxSecurityMechanism.SelectedItem = "EncryptedPassword";
				}
				else
				{
					comboBoxSecurityMechanism.SelectedItem = "ClearText";
				}
			}

			userIDTextBox.Text = MyConnectionProperties.UserID;
			passwordTextBox.Text = MyConnectionProperties.Password;
			savePasswordCheckBox.Checked = MyConnectionProperties.PersistSecurityInfo;
			SetEnableForUserIdAndPassword(MyConnectionProperties.IsUserIdRequired);

			m_loading = false;
		}

		private void SetEnableForUserIdAndPassword(bool enable)
		{
			userIDTextBox.Enabled = enable;
			passwordTextBox.Enabled = enable;
			savePasswordCheckBox.Enabled = enable;
			comboBoxSecurityMechanism.Enabled = enable;
		}

		private void hostTextBox_TextChanged(object sender, EventArgs e)
		{
			if (m_loading)
				return;
			MyConnectionProperties.Host = hostTextBox.Text;
		}

		private void portTextBox_TextChanged(object sender, EventArgs e)
		{
			if (m_loading)
				return;
			// Text that is not a number is discarded, so the port is a number or unset.
			Int32 value;
			if (!Int32.TryParse(portTextBox.Text, out value))
			{
				portTextBox.Text = "";
			}
			MyConnectionProperties.Port = portTextBox.Text;
		}

		private void databaseTextBox_TextChanged(object sender, EventArgs e)
		{
			if (m_loading)
				return;
			MyConnectionProperties.DatabaseName = databaseTextBox.Text;
		}

		private void collectionTextBox_TextChanged(object sender, EventArgs e)
		{
			if (m_loading)
				return;
			MyConnectionProperties.PackageCollection = collectionTextBox.Text;
		}

		private void userIDTextBox_TextChanged(object sender, EventArgs e)
		{
			if (m_loading)
				return;
			MyConnectionProperties.UserID = userIDTextBox.Text;
		}

		private void passwordTextBox_TextChanged(object sender, EventArgs e)
		{
			if (m_loading)
				return;
			MyConnectionProperties.Password = passwordTextBox.Text;
		}

		private void savePasswordCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (m_loading)
				return;
			MyConnectionProperties.PersistSecurityInfo = savePasswordCheckBox.Checked;
		}

		private void authentication_Changed(object sender, EventArgs e)
		{
			if (m_loading)
				return;
			if (radioButtonKerberosAuthentication.Checked)
			{
				MyConnectionProperties.AuthenticationMethod = "Kerberos";
			}
			else
			{
				MyConnectionProperties.AuthenticationMethod = (comboBoxSecurityMechanism.SelectedItem ?? "ClearText").ToString();
			}
			SetEnableForUserIdAndPassword(MyConnectionProperties.IsUserIdRequired);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			GroupBox connectionGroupBox = new GroupBox();
			connectionGroupBox.Text = "Connection information";
			connectionGroupBox.SetBounds(3, 3, 400, 125);
			this.hostTextBox = AddTextBox(connectionGroupBox, "hostTextBox", "Host:", 20, this.hostTextBox_TextChanged);
			this.portTextBox = AddTextBox(connectionGroupBox, "portTextBox", "Port:", 45, this.portTextBox_TextChanged);
			this.databaseTextBox = AddTextBox(connectionGroupBox, "databaseTextBox", "Database", 70, this.databaseTextBox_TextChanged);
			this.collectionTextBox = AddTextBox(connectionGroupBox, "collectionTextBox", "Collection:", 95, this.collectionTextBox_TextChanged);

			GroupBox groupBoxLogin = new GroupBox();
			groupBoxLogin.Text = "Login information";
			groupBoxLogin.SetBounds(3, 135, 400, 175);
			this.radioButtonDB2Authentication = new RadioButton();
			this.radioButtonDB2Authentication.Name = "radioButtonDB2Authentication";
			this.radioButtonDB2Authentication.Text = "Use DB2 Authentication";
			this.radioButtonDB2Authentication.SetBounds(10, 20, 300, 20);
			this.radioButtonKerberosAuthentication = new RadioButton();
			this.radioButtonKerberosAuthentication.Name = "radioButtonKerberosAuthentication";
			this.radioButtonKerberosAuthentication.Text = "Use Kerberos Authentication";
			this.radioButtonKerberosAuthentication.SetBounds(10, 45, 300, 20);
			this.radioButtonKerberosAuthentication.CheckedChanged += new EventHandler(this.authentication_Changed);
			groupBoxLogin.Controls.Add(this.radioButtonDB2Authentication);
			groupBoxLogin.Controls.Add(this.radioButtonKerberosAuthentication);
			this.userIDTextBox = AddTextBox(groupBoxLogin, "userIDTextBox", "User ID:", 70, this.userIDTextBox_TextChanged);
			this.passwordTextBox = AddTextBox(groupBoxLogin, "passwordTextBox", "Password:", 95, this.passwordTextBox_TextChanged);
			this.passwordTextBox.UseSystemPasswordChar = true;
			Label labelSecurity = new Label();
			labelSecurity.Text = "Security:";
			labelSecurity.SetBounds(28, 123, 80, 20);
			this.comboBoxSecurityMechanism = new ComboBox();
			this.comboBoxSecurityMechanism.Name = "comboBoxSecurityMechanism";
			this.comboBoxSecurityMechanism.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxSecurityMechanism.Items.AddRange(new object[] { "ClearText", "EncryptedPassword", "EncryptedUIDPassword" });
			this.comboBoxSecurityMechanism.SetBounds(110, 120, 193, 21);
			this.comboBoxSecurityMechanism.SelectedIndexChanged += new EventHandler(this.authentication_Changed);
			this.savePasswordCheckBox = new CheckBox();
			this.savePasswordCheckBox.Name = "savePasswordCheckBox";
			this.savePasswordCheckBox.Text = "Save my password";
			this.savePasswordCheckBox.SetBounds(110, 147, 200, 20);
			this.savePasswordCheckBox.CheckedChanged += new EventHandler(this.savePasswordCheckBox_CheckedChanged);
			groupBoxLogin.Controls.AddRange(new Control[] { labelSecurity, this.comboBoxSecurityMechanism, this.savePasswordCheckBox });

			this.Controls.Add(connectionGroupBox);
			this.Controls.Add(groupBoxLogin);
			this.Name = "DB2DataConnectionUIControl";
			this.Size = new Size(408, 315);
			this.ResumeLayout(false);
		}

		private static TextBox AddTextBox(Control parent, string name, string labelText, int top, EventHandler textChanged)
		{
			Label label = new Label();
			label.Text = labelText;
			label.SetBounds(28, top + 3, 80, 20);
			TextBox textBox = new TextBox();
			textBox.Name = name;
			textBox.SetBounds(110, top, 280, 20);
			textBox.TextChanged += textChanged;
			parent.Controls.Add(label);
			parent.Controls.Add(textBox);
			return textBox;
		}
	}
}
