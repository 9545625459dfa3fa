namespace JalroNia.VisualStudio.DataTools.Sybase
{
	using JalroNia.VisualStudio.DataTools;
	using Microsoft.VisualStudio.Data;
	using System.ComponentModel;
	using System.Windows.Forms;
	

	public class SybaseDataConnectionPromptDialog : DataConnectionPromptDialog
	{
		private SybaseConnectionProperties m_connectionProperties;
		private bool m_isComplete;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox connectGroupBox;
        private System.Windows.Forms.RadioButton standardConnectionRadioButton;
        private System.Windows.Forms.RadioButton sqlIniConnectRadioButton;
		private System.Windows.Forms.Label portLabel;
		private System.Windows.Forms.Label hostLabel;
		private System.Windows.Forms.TextBox portTextBox;
        private System.Windows.Forms.TextBox hostTextBox;
        private System.Windows.Forms.TextBox interfacesFileTextBox;
        private System.Windows.Forms.TextBox serverNameTextBox;
        private System.Windows.Forms.Label interfacesFileLabel;
        private System.Windows.Forms.Label serverNameLabel;
        private System.Windows.Forms.GroupBox loginGroupBox;
        private System.Windows.Forms.CheckBox savePasswordCheckBox;
        private System.Windows.Forms.Label passwordLabel;
        private System.Windows.Forms.Label userIDLabel;
        private System.Windows.Forms.TextBox passwordTextBox;
        private System.Windows.Forms.TextBox userIDTextBox;
        private System.Windows.Forms.TextBox databaseTextBox;
        private System.Windows.Forms.Label databaseLabel;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.TextBox textBoxSPN;
		private System.Windows.Forms.RadioButton radioButtonKerberosAuthentication;
		private System.Windows.Forms.RadioButton radioButtonSybaseAuthentication;
		private System.Windows.Forms.Label labelSPN;

		public SybaseDataConnectionPromptDialog()
		{
			InitializeComponent();
		}

		private SybaseConnectionProperties ConnectionProperties
		{
			get
			{
				if(m_connectionProperties == null)
				{
					m_connectionProperties = new SybaseConnectionProperties();
				}
				return m_connectionProperties;
			}
		}

		private void    SybaseDataConnectionPromptDialog_Load(object sender, System.EventArgs e)
		{
			string s = this.ConnectionSupport.ConnectionString;
			ConnectionProperties.Parse(s);

			userIDTextBox.Text = ConnectionProperties.UserID;
			passwordTextBox.Text = ConnectionProperties.Password;
			savePasswordCheckBox.Checked = ConnectionProperties.PersistSecurityInfo;

            databaseTextBox.Text = ConnectionProperties.DatabaseName;

			hostTextBox.Text = ConnectionProperties.Host;
			portTextBox.Text = ConnectionProperties.Port;
			serverNameTextBox.Text = ConnectionProperties.ServerName;
            interfacesFileTextBox.Text = ConnectionProperties.InterfacesFile;

            textBoxSPN.Text = ConnectionProperties.ServicePrincipalName;
            string authMethod = ConnectionProperties.AuthenticationMethod;
            if (System.StringComparer.InvariantCultureIgnoreCase.Equals(authMethod, "Kerberos"))
                radioButtonKerberosAuthentication.Checked = true;
            else
                radioButtonSybaseAuthentication.Checked = true;

			m_isComplete = ConnectionProperties.IsComplete;

			if(!ConnectionProperties.IsStringValueSet("Server Name"))
			{
				//	Use "Host/Port" option.
                standardConnectionRadioButton.Checked = true;
                serverNameTextBox.ReadOnly = true;
                interfacesFileTextBox.ReadOnly = true;
			}
			else
			{
				//	Use "Interfaces File" option.
                sqlIniConnectRadioButton.Checked = true;
                hostTextBox.ReadOnly = true;
                portTextBox.ReadOnly = true;
			}

			if(m_isComplete)
			{
				hostTextBox.ReadOnly = true;
				portTextBox.ReadOnly = true;
                serverNameTextBox.ReadOnly = true;
                interfacesFileTextBox.ReadOnly = true;
                databaseTextBox.ReadOnly = true;
                standardConnectionRadioButton.Enabled = false;
                sqlIniConnectRadioButton.Enabled = false;
                userIDTextBox.ReadOnly = true;
                radioButtonKerberosAuthentication.Enabled = false;
                radioButtonSybaseAuthentication.Enabled = false;
			}
		}

		private void    SybaseDataConnectionPromptDialog_Shown(object sender, System.EventArgs e)
		{
			if(m_isComplete)
			{
				passwordTextBox.Focus();
			}
			else if(!ConnectionProperties.IsStringValueSet("Server Name"))
			{
				hostTextBox.Focus();
			}
            else
            {
                serverNameTextBox.Focus();
            }
		}

        private void    SybaseDataConnectionPromptDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			if(DialogResult == DialogResult.Cancel)
				return;
			if(!m_isComplete)
			{
				ConnectionProperties.Host = hostTextBox.Text;
				ConnectionProperties.Port = portTextBox.Text;
				ConnectionProperties.ServerName = serverNameTextBox.Text;
				ConnectionProperties.InterfacesFile = interfacesFileTextBox.Text;

				ConnectionProperties.DatabaseName = databaseTextBox.Text;

				ConnectionProperties.UserID = userIDTextBox.Text;

                ConnectionProperties.ServicePrincipalName = textBoxSPN.Text;
                if (radioButtonKerberosAuthentication.Checked)
                    ConnectionProperties.AuthenticationMethod = "Kerberos";
                else
                    ConnectionProperties.AuthenticationMethod = "UserIdPassword";
			}

			ConnectionProperties.Password = passwordTextBox.Text;
			ConnectionProperties.PersistSecurityInfo = savePasswordCheckBox.Checked;

			this.ConnectionSupport.ConnectionString = ConnectionProperties.ToFullString();
		}


        private void standardConnectionRadioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            hostTextBox.ReadOnly = ! standardConnectionRadioButton.Checked;
            portTextBox.ReadOnly = ! standardConnectionRadioButton.Checked;

            if(! standardConnectionRadioButton.Checked)
            {
                //	Clear the entries.  Let the settings in connection properties stay there though.
                hostTextBox.Text = "";
                portTextBox.Text = "";
            }
            else
            {
                //	Put the last values entered from this dialog.
                hostTextBox.Text = ConnectionProperties.Host;
                portTextBox.Text = ConnectionProperties.Port;
            }
        }

        private void sqlIniConnectRadioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            serverNameTextBox.ReadOnly = ! sqlIniConnectRadioButton.Checked;
            interfacesFileTextBox.ReadOnly = ! sqlIniConnectRadioButton.Checked;

            if(! sqlIniConnectRadioButton.Checked)
            {
                //	Clear the entries.  Let the settings in connection properties stay there though.
                serverNameTextBox.Text = "";
                interfacesFileTextBox.Text = "";
            }
            else
            {
                //	Put the last values entered from this dialog.
                serverNameTextBox.Text = ConnectionProperties.ServerName;
                interfacesFileTextBox.Text = ConnectionProperties.InterfacesFile;
            }
        }

		private void label2_Click(object sender, System.EventArgs e)
		{
		}

		private void radioButtonKerberosAuthentication_CheckedChanged(object sender, System.EventArgs e)
		{
		}

		private void textBoxSPN_TextChanged(object sender, System.EventArgs e)
		{

		}

		private void radioButtonSybaseAuthentication_CheckedChanged(object sender, System.EventArgs e)
		{
			EnableUserIdPassword(radioButtonSybaseAuthentication.Checked);
		}

		private void EnableUserIdPassword(bool enable)
		{
            passwordTextBox.Enabled = enable;
            savePasswordCheckBox.Enabled = enable;
            if (! m_isComplete)
            {
                userIDTextBox.Enabled = enable;
                textBoxSPN.Enabled = ! enable;
            }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.connectGroupBox = new System.Windows.Forms.GroupBox();
			this.interfacesFileLabel = new System.Windows.Forms.Label();
			this.serverNameLabel = new System.Windows.Forms.Label();
			this.interfacesFileTextBox = new System.Windows.Forms.TextBox();
			this.serverNameTextBox = new System.Windows.Forms.TextBox();
			this.sqlIniConnectRadioButton = new System.Windows.Forms.RadioButton();
			this.portLabel = new System.Windows.Forms.Label();
			this.hostLabel = new System.Windows.Forms.Label();
			this.portTextBox = new System.Windows.Forms.TextBox();
			this.hostTextBox = new System.Windows.Forms.TextBox();
			this.standardConnectionRadioButton = new System.Windows.Forms.RadioButton();
			this.loginGroupBox = new System.Windows.Forms.GroupBox();
			this.radioButtonSybaseAuthentication = new System.Windows.Forms.RadioButton();
			this.labelSPN = new System.Windows.Forms.Label();
			this.textBoxSPN = new System.Windows.Forms.TextBox();
			this.radioButtonKerberosAuthentication = new System.Windows.Forms.RadioButton();
			this.savePasswordCheckBox = new System.Windows.Forms.CheckBox();
			this.passwordLabel = new System.Windows.Forms.Label();
			this.userIDLabel = new System.Windows.Forms.Label();
			this.passwordTextBox = new System.Windows.Forms.TextBox();
			this.userIDTextBox = new System.Windows.Forms.TextBox();
			this.databaseTextBox = new System.Windows.Forms.TextBox();
			this.databaseLabel = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.connectGroupBox.SuspendLayout();
			this.loginGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(13, 13);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(278, 17);
			this.label1.TabIndex = 16;
			this.label1.Text = "This connection requires more information.";
			// 
			// connectGroupBox
			// 
			this.connectGroupBox.Controls.Add(this.interfacesFileLabel);
			this.connectGroupBox.Controls.Add(this.serverNameLabel);
			this.connectGroupBox.Controls.Add(this.interfacesFileTextBox);
			this.connectGroupBox.Controls.Add(this.serverNameTextBox);
			this.connectGroupBox.Controls.Add(this.sqlIniConnectRadioButton);
			this.connectGroupBox.Controls.Add(this.portLabel);
			this.connectGroupBox.Controls.Add(this.hostLabel);
			this.connectGroupBox.Controls.Add(this.portTextBox);
			this.connectGroupBox.Controls.Add(this.hostTextBox);
			this.connectGroupBox.Controls.Add(this.standardConnectionRadioButton);
			this.connectGroupBox.Location = new System.Drawing.Point(13, 34);
			this.connectGroupBox.Name = "connectGroupBox";
			this.connectGroupBox.Size = new System.Drawing.Size(305, 200);
			this.connectGroupBox.TabIndex = 1;
			this.connectGroupBox.TabStop = false;
			this.connectGroupBox.Text = "Connection information";
			// 
			// interfacesFileLabel
			// 
			this.interfacesFileLabel.AutoSize = true;
			this.interfacesFileLabel.Location = new System.Drawing.Point(19, 165);
			this.interfacesFileLabel.Name = "interfacesFileLabel";
			this.interfacesFileLabel.Size = new System.Drawing.Size(100, 17);
			this.interfacesFileLabel.TabIndex = 9;
			this.interfacesFileLabel.Text = "Interfaces File:";
			// 
			// serverNameLabel
			// 
			this.serverNameLabel.AutoSize = true;
			this.serverNameLabel.Location = new System.Drawing.Point(19, 137);
			this.serverNameLabel.Name = "serverNameLabel";
			this.serverNameLabel.Size = new System.Drawing.Size(95, 17);
			this.serverNameLabel.TabIndex = 7;
			this.serverNameLabel.Text = "Server Name:";
			// 
			// interfacesFileTextBox
			// 
			this.interfacesFileTextBox.Location = new System.Drawing.Point(135, 165);
			this.interfacesFileTextBox.Name = "interfacesFileTextBox";
			this.interfacesFileTextBox.Size = new System.Drawing.Size(164, 22);
			this.interfacesFileTextBox.TabIndex = 10;
			// 
			// serverNameTextBox
			// 
			this.serverNameTextBox.Location = new System.Drawing.Point(135, 137);
			this.serverNameTextBox.Name = "serverNameTextBox";
			this.serverNameTextBox.Size = new System.Drawing.Size(164, 22);
			this.serverNameTextBox.TabIndex = 8;
			// 
			// sqlIniConnectRadioButton
			// 
			this.sqlIniConnectRadioButton.AutoSize = true;
			this.sqlIniConnectRadioButton.Location = new System.Drawing.Point(7, 109);
			this.sqlIniConnectRadioButton.Name = "sqlIniConnectRadioButton";
			this.sqlIniConnectRadioButton.Size = new System.Drawing.Size(211, 21);
			this.sqlIniConnectRadioButton.TabIndex = 2;
			this.sqlIniConnectRadioButton.TabStop = true;
			this.sqlIniConnectRadioButton.Text = "Connect using Interfaces File";
			this.sqlIniConnectRadioButton.UseVisualStyleBackColor = true;
			this.sqlIniConnectRadioButton.CheckedChanged += new System.EventHandler(this.sqlIniConnectRadioButton_CheckedChanged);
			// 
			// portLabel
			// 
			this.portLabel.AutoSize = true;
			this.portLabel.Location = new System.Drawing.Point(19, 79);
			this.portLabel.Name = "portLabel";
			this.portLabel.Size = new System.Drawing.Size(38, 17);
			this.portLabel.TabIndex = 5;
			this.portLabel.Text = "Port:";
			// 
			// hostLabel
			// 
			this.hostLabel.AutoSize = true;
			this.hostLabel.Location = new System.Drawing.Point(19, 50);
			this.hostLabel.Name = "hostLabel";
			this.hostLabel.Size = new System.Drawing.Size(41, 17);
			this.hostLabel.TabIndex = 3;
			this.hostLabel.Text = "Host:";
			// 
			// portTextBox
			// 
			this.portTextBox.Location = new System.Drawing.Point(135, 79);
			this.portTextBox.Name = "portTextBox";
			this.portTextBox.Size = new System.Drawing.Size(164, 22);
			this.portTextBox.TabIndex = 6;
			this.portTextBox.Text = "4100";
			// 
			// hostTextBox
			// 
			this.hostTextBox.Location = new System.Drawing.Point(135, 50);
			this.hostTextBox.Name = "hostTextBox";
			this.hostTextBox.Size = new System.Drawing.Size(164, 22);
			this.hostTextBox.TabIndex = 4;
			// 
			// standardConnectionRadioButton
			// 
			this.standardConnectionRadioButton.AutoSize = true;
			this.standardConnectionRadioButton.Location = new System.Drawing.Point(7, 22);
			this.standardConnectionRadioButton.Name = "standardConnectionRadioButton";
			this.standardConnectionRadioButton.Size = new System.Drawing.Size(162, 21);
			this.standardConnectionRadioButton.TabIndex = 1;
			this.standardConnectionRadioButton.TabStop = true;
			this.standardConnectionRadioButton.Text = "Standard Connection";
			this.standardConnectionRadioButton.UseVisualStyleBackColor = true;
			this.standardConnectionRadioButton.CheckedChanged += new System.EventHandler(this.standardConnectionRadioButton_CheckedChanged);
			// 
			// loginGroupBox
			// 
			this.loginGroupBox.Controls.Add(this.radioButtonSybaseAuthentication);
			this.loginGroupBox.Controls.Add(this.labelSPN);
			this.loginGroupBox.Controls.Add(this.textBoxSPN);
			this.loginGroupBox.Controls.Add(this.radioButtonKerberosAuthentication);
			this.loginGroupBox.Controls.Add(this.savePasswordCheckBox);
			this.loginGroupBox.Controls.Add(this.passwordLabel);
			this.loginGroupBox.Controls.Add(this.userIDLabel);
			this.loginGroupBox.Controls.Add(this.passwordTextBox);
			this.loginGroupBox.Controls.Add(this.userIDTextBox);
			this.loginGroupBox.Location = new System.Drawing.Point(13, 241);
			this.loginGroupBox.Name = "loginGroupBox";
			this.loginGroupBox.Size = new System.Drawing.Size(305, 192);
			this.loginGroupBox.TabIndex = 2;
			this.loginGroupBox.TabStop = false;
			this.loginGroupBox.Text = "Login information";
			// 
			// radioButtonSybaseAuthentication
			// 
			this.radioButtonSybaseAuthentication.AutoSize = true;
			this.radioButtonSybaseAuthentication.Location = new System.Drawing.Point(6, 74);
			this.radioButtonSybaseAuthentication.Name = "radioButtonSybaseAuthentication";
			this.radioButtonSybaseAuthentication.Size = new System.Drawing.Size(199, 21);
			this.radioButtonSybaseAuthentication.TabIndex = 2;
			this.radioButtonSybaseAuthentication.TabStop = true;
			this.radioButtonSybaseAuthentication.Text = "Use Sybase Authentication";
			this.radioButtonSybaseAuthentication.UseVisualStyleBackColor = true;
			this.radioButtonSybaseAuthentication.CheckedChanged += new System.EventHandler(this.radioButtonSybaseAuthentication_CheckedChanged);
			// 
			// labelSPN
			// 
			this.labelSPN.AutoSize = true;
			this.labelSPN.Location = new System.Drawing.Point(19, 48);
			this.labelSPN.Name = "labelSPN";
			this.labelSPN.Size = new System.Drawing.Size(40, 17);
			this.labelSPN.TabIndex = 3;
			this.labelSPN.Text = "SPN:";
			this.labelSPN.Click += new System.EventHandler(this.label2_Click);
			// 
			// textBoxSPN
			// 
			this.textBoxSPN.Location = new System.Drawing.Point(135, 45);
			this.textBoxSPN.Name = "textBoxSPN";
			this.textBoxSPN.Size = new System.Drawing.Size(164, 22);
			this.textBoxSPN.TabIndex = 4;
			this.textBoxSPN.TextChanged += new System.EventHandler(this.textBoxSPN_TextChanged);
			// 
			// radioButtonKerberosAuthentication
			// 
			this.radioButtonKerberosAuthentication.AutoSize = true;
			this.radioButtonKerberosAuthentication.Location = new System.Drawing.Point(6, 21);
			this.radioButtonKerberosAuthentication.Name = "radioButtonKerberosAuthentication";
			this.radioButtonKerberosAuthentication.Size = new System.Drawing.Size(210, 21);
			this.radioButtonKerberosAuthentication.TabIndex = 1;
			this.radioButtonKerberosAuthentication.TabStop = true;
			this.radioButtonKerberosAuthentication.Text = "Use Kerberos Authentication";
			this.radioButtonKerberosAuthentication.UseVisualStyleBackColor = true;
			this.radioButtonKerberosAuthentication.CheckedChanged += new System.EventHandler(this.radioButtonKerberosAuthentication_CheckedChanged);
			// 
			// savePasswordCheckBox
			// 
			this.savePasswordCheckBox.AutoSize = true;
			this.savePasswordCheckBox.Location = new System.Drawing.Point(135, 157);
			this.savePasswordCheckBox.Name = "savePasswordCheckBox";
			this.savePasswordCheckBox.Size = new System.Drawing.Size(148, 21);
			this.savePasswordCheckBox.TabIndex = 9;
			this.savePasswordCheckBox.Text = "Save my password";
			this.savePasswordCheckBox.UseVisualStyleBackColor = true;
			// 
			// passwordLabel
			// 
			this.passwordLabel.AutoSize = true;
			this.passwordLabel.Location = new System.Drawing.Point(19, 132);
			this.passwordLabel.Name = "passwordLabel";
			this.passwordLabel.Size = new System.Drawing.Size(73, 17);
			this.passwordLabel.TabIndex = 7;
			this.passwordLabel.Text = "Password:";
			// 
			// userIDLabel
			// 
			this.userIDLabel.AutoSize = true;
			this.userIDLabel.Location = new System.Drawing.Point(19, 104);
			this.userIDLabel.Name = "userIDLabel";
			this.userIDLabel.Size = new System.Drawing.Size(59, 17);
			this.userIDLabel.TabIndex = 5;
			this.userIDLabel.Text = "User ID:";
			// 
			// passwordTextBox
			// 
			this.passwordTextBox.Location = new System.Drawing.Point(135, 129);
			this.passwordTextBox.Name = "passwordTextBox";
			this.passwordTextBox.PasswordChar = '*';
			this.passwordTextBox.Size = new System.Drawing.Size(164, 22);
			this.passwordTextBox.TabIndex = 8;
			// 
			// userIDTextBox
			// 
			this.userIDTextBox.Location = new System.Drawing.Point(135, 101);
			this.userIDTextBox.Name = "userIDTextBox";
			this.userIDTextBox.Size = new System.Drawing.Size(164, 22);
			this.userIDTextBox.TabIndex = 6;
			// 
			// databaseTextBox
			// 
			this.databaseTextBox.Location = new System.Drawing.Point(112, 439);
			this.databaseTextBox.Name = "databaseTextBox";
			this.databaseTextBox.Size = new System.Drawing.Size(206, 22);
			this.databaseTextBox.TabIndex = 4;
			// 
			// databaseLabel
			// 
			this.databaseLabel.AutoSize = true;
			this.databaseLabel.Location = new System.Drawing.Point(13, 442);
			this.databaseLabel.Name = "databaseLabel";
			this.databaseLabel.Size = new System.Drawing.Size(73, 17);
			this.databaseLabel.TabIndex = 3;
			this.databaseLabel.Text = "Database:";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(132, 477);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 5;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(216, 477);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 6;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// SybaseDataConnectionPromptDialog
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(330, 512);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.databaseLabel);
			this.Controls.Add(this.databaseTextBox);
			this.Controls.Add(this.loginGroupBox);
			this.Controls.Add(this.connectGroupBox);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SybaseDataConnectionPromptDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Connect to Sybase";
			this.Shown += new System.EventHandler(this.SybaseDataConnectionPromptDialog_Shown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SybaseDataConnectionPromptDialog_FormClosing);
			this.Load += new System.EventHandler(this.SybaseDataConnectionPromptDialog_Load);
			this.connectGroupBox.ResumeLayout(false);
			this.connectGroupBox.PerformLayout();
			this.loginGroupBox.ResumeLayout(false);
			this.loginGroupBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
