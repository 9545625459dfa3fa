/*
 * A Windows Forms control that shows a Sybase connection's settings and writes the user's edits
 * back into the connection-properties object. LoadProperties copies every property into the
 * controls while m_loading is set, and each change handler then pushes one control's value back
 * unless m_loading is set. Two helpers switch which fields are editable: host and port against
 * server name and interfaces file, and user ID and password against SPN. The constructor must run
 * InitializeComponent first, since it creates every control and attaches every handler.
 */
using Microsoft.VisualStudio.Data;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace JalroNia.VisualStudio.DataTools.Sybase
{
	/// <summary>
	/// The UI control we will show the user when they are specifying a UI connection
	/// </summary>
	public class SybaseDataConnectionUIControl : DataConnectionUIControl
	{
		/// <summary>
		/// True only while LoadProperties runs; the change handlers check it so that values being
		/// loaded are not written straight back into the properties.
		/// </summary>
		private bool m_loading;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox connectGroupBox;
        private System.Windows.Forms.RadioButton standardConnectionRadioButton;
        private System.Windows.Forms.TextBox serverNameTextBox;
        private System.Windows.Forms.RadioButton sqlIniRadioButton;
        private System.Windows.Forms.Label portLabel;
        private System.Windows.Forms.Label hostLabel;
        private System.Windows.Forms.TextBox portTextBox;
        private System.Windows.Forms.TextBox hostTextBox;
        private System.Windows.Forms.Label serverNameLabel;
		private System.Windows.Forms.Label interfacesFileLabel;
		private System.Windows.Forms.TextBox interfacesFileTextBox;
		private System.Windows.Forms.TextBox databaseTextBox;
		private System.Windows.Forms.Label databaseLabel;
		private System.Windows.Forms.GroupBox loginGroupBox;
		private System.Windows.Forms.Label userIDLabel;
		private System.Windows.Forms.TextBox userIDTextBox;
        private System.Windows.Forms.Label passwordLabel;
        private System.Windows.Forms.TextBox passwordTextBox;
		private System.Windows.Forms.CheckBox savePasswordCheckBox;
        private System.Windows.Forms.RadioButton radioButtonKerberosAuthentication;
        private System.Windows.Forms.TextBox textBoxSPN;
        private System.Windows.Forms.Label labelSPN;
        private System.Windows.Forms.RadioButton radioButtonSybaseAuthentication;
	
		/// <summary>
		/// Create a new instance of the class.
		/// </summary>
		public SybaseDataConnectionUIControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Cast the current connection properties to our specific type so we can use them directly in the control
		/// </summary>
        private SybaseConnectionProperties MyConnectionProperties
		{
			get
			{
                // The as-cast yields null when ConnectionProperties is not a
                // SybaseConnectionProperties, and then every member access on this property throws
                // NullReferenceException.
                return ConnectionProperties as SybaseConnectionProperties;
			}
		}

		/// <summary>
		/// Load the info from the Visual Studio stored connection properties
		/// </summary>
		public override void LoadProperties()
		{
			// Set before any control is touched, because assigning Text or Checked raises
			// TextChanged or CheckedChanged at once, and without the flag the port handler could
			// blank the box while loading.
			m_loading = true;

			// To load, we basically just need to pull the data out of our strongly typed class
			// and put it in our controls.
			hostTextBox.Text      = MyConnectionProperties.Host;
            // Port is kept as a string here, so the text goes in as-is, without the integer check
            // the port handler applies.
            portTextBox.Text      = MyConnectionProperties.Port;
            serverNameTextBox.Text = MyConnectionProperties.ServerName;
			interfacesFileTextBox.Text = MyConnectionProperties.InterfacesFile;

            // The connection mode is read from whether a "Server Name" string value is stored:
            // none means host-and-port mode, any value means interfaces-file mode.
            // SetEnableForConnection is called directly because the radio button's handler returns
            // early during loading.
            if (! MyConnectionProperties.IsStringValueSet("Server Name"))
            {
                standardConnectionRadioButton.Checked = true;
                SetEnableForConnection(true);
            }
            else
            {
                sqlIniRadioButton.Checked = true;
                SetEnableForConnection(false);
            }

            // Authentication method: "Kerberos" selects Kerberos, anything else Sybase authentication
            // refers to radiobuttons radioButtonKerberosAuthentication and radioButtonSybaseAuthentication
            string value = MyConnectionProperties.AuthenticationMethod;
            // The comparison ignores case, so "kerberos" or "KERBEROS" selects Kerberos, while
            // null, empty or any other value selects Sybase authentication.
            if (StringComparer.InvariantCultureIgnoreCase.Equals(value, "Kerberos"))
            {
                // Kerberos Authentication
                radioButtonKerberosAuthentication.Checked = true;
            }
            else
            {
                // UserID and Password
                radioButtonSybaseAuthentication.Checked = true;
            }

            textBoxSPN.Text       = MyConnectionProperties.ServicePrincipalName;
			userIDTextBox.Text    = MyConnectionProperties.UserID;
            passwordTextBox.Text  = MyConnectionProperties.Password;
            savePasswordCheckBox.Checked = MyConnectionProperties.PersistSecurityInfo;

            databaseTextBox.Text  = MyConnectionProperties.DatabaseName;

            // Enablement follows IsUserIdRequired from the properties object, not the radio
            // button, so loading and later clicks use the same rule.
            SetEnableForUserIdAndPassword(MyConnectionProperties.IsUserIdRequired);

			// Cleared last, so only edits made after loading reach the properties.
			m_loading = false;
		}

        /// <summary>
        /// Exactly one pair is editable: true enables host and port and disables server name and
        /// interfaces file; false swaps them.
        /// </summary>
        private void SetEnableForConnection(bool enable)
        {
            hostTextBox.Enabled = enable;
            portTextBox.Enabled = enable;
            serverNameTextBox.Enabled = ! enable;
            interfacesFileTextBox.Enabled = ! enable;
        }

        /// <summary>
        /// When the host name is changed, set the property on the interface.
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event args</param>
        private void hostTextBox_TextChanged(object sender, System.EventArgs e)
        {
            // Don't do anything if we're in the process of loading the form data.
            if (m_loading)
                return;

            // Each keystroke writes the whole current text, so the property always matches the
            // box.
            MyConnectionProperties.Host = hostTextBox.Text;
        }

        /// <summary>
        /// When the port changes, set the port property on the interface
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event Args</param>
        private void portTextBox_TextChanged(object sender, System.EventArgs e)
        {
            // Don't do anything if we're in the process of loading the form data.
            if (m_loading)
                return;

            string str = portTextBox.Text;
            Int32 value;
            // Int32.TryParse accepts an optional sign and surrounding white space, so "-5" or "
            // 4100 " is kept, while "41x", an empty box or a value above 2147483647 fails and the
            // box is cleared.
            if (!Int32.TryParse(str, out value))
            {
                // Setting Text here raises TextChanged again for the cleared box before the outer
                // call goes on.
                portTextBox.Text = "";
            }
            // Reads the box after any clearing, so rejected input is stored as an empty string
            // rather than the bad text.
            MyConnectionProperties.Port = portTextBox.Text;

            
        }

        /// <summary>
        /// When the server name is changed, set the server name property on the interface
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event Args</param>
        private void serverNameTextBox_TextChanged(object sender, System.EventArgs e)
        {
            // Don't do anything if we're in the process of loading the form data.
            if (m_loading)
                return;

            MyConnectionProperties.ServerName = serverNameTextBox.Text;
        }

        /// <summary>
        /// When the interfaces file name is changed, set the property on the interface.
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event Args</param>
        private void interfacesFileTextBox_TextChanged(object sender, System.EventArgs e)
        {
            // Don't do anything if we're in the process of loading the form data.
            if (m_loading)
                return;

            MyConnectionProperties.InterfacesFile = interfacesFileTextBox.Text;
        }

		/// <summary>
		/// When the UserID is changed, set the property on the interface
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="e">Event Args</param>
		private void userIDTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// Don't do anything if we're in the process of loading the form data.
			if (m_loading)
				return;

            MyConnectionProperties.UserID = userIDTextBox.Text;
		}

		/// <summary>
		/// When the password is changed, set the password property on the interface
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="e">Event Args</param>
		private void passwordTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// Don't do anything if we're in the process of loading the form data.
			if (m_loading)
				return;

			MyConnectionProperties.Password = passwordTextBox.Text;
		}

        /// <summary>
        /// When the database name is changed, set the property on the interface.
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event Args</param>
        private void databaseTextBox_TextChanged(object sender, System.EventArgs e)
        {
            // Don't do anything if we're in the process of loading the form data.
            if (m_loading)
                return;

            MyConnectionProperties.DatabaseName = databaseTextBox.Text;
        }


        /// <summary>
        /// When the save password check box is changed, set the property on the interface.
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event Args</param>
        private void savePasswordCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            // Don't do anything if we're in the process of loading the form data.
            if (m_loading)
                return;

            MyConnectionProperties.PersistSecurityInfo = savePasswordCheckBox.Checked;
        }

        /// <summary>
        /// When the Kerberos Authentication option is selected, set the property on the interface
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event Args</param>
        private void radioButtonKerberosAuthentication_CheckedChanged(object sender, System.EventArgs e)
        {
            // Don't do anything if we're in the process of loading the form data.
            if (m_loading)
                return;

            // Sets the method name without reading Checked, then refreshes enablement from
            // IsUserIdRequired, which the properties object works out.
            MyConnectionProperties.AuthenticationMethod = "Kerberos";

            SetEnableForUserIdAndPassword(MyConnectionProperties.IsUserIdRequired);
        }

        /// <summary>
        /// When the SPN value is changed, set the property on the interface.
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event Args</param>
        private void textBoxSPN_TextChanged(object sender, EventArgs e)
        {
            if (m_loading)
                return;

            // The SPN is stored as typed, with no check on its form.
            MyConnectionProperties.ServicePrincipalName = textBoxSPN.Text;
        }

        /// <summary>
        /// When the Sybase Authentication option is selected, set the property on the interface
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event Args</param>
        private void radioButtonSybaseAuthentication_CheckedChanged(object sender, System.EventArgs e)
        {
            // Don't do anything if we're in the process of loading the form data.
            if (m_loading)
                return;

            // On reload, this value and any other value except "Kerberos" select Sybase
            // authentication.
            MyConnectionProperties.AuthenticationMethod = "UserIdPassword";

            SetEnableForUserIdAndPassword(MyConnectionProperties.IsUserIdRequired);
        }

        /// <summary>
        /// True enables user ID, password and the save-password box and disables SPN; false swaps
        /// them, so only the fields for one login method are editable.
        /// </summary>
        private void SetEnableForUserIdAndPassword(bool enable)
        {
            userIDTextBox.Enabled = enable;
            passwordTextBox.Enabled = enable;
            savePasswordCheckBox.Enabled = enable;
            textBoxSPN.Enabled = ! enable;
        }

        private void sqlIniRadioButton_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Both connection radio buttons share connectGroupBox, so choosing either one changes this
        /// button's Checked and raises this handler; passing Checked therefore covers both modes.
        /// </summary>
        private void standardConnectionRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (m_loading)
                return;

            SetEnableForConnection(standardConnectionRadioButton.Checked);
        }
			
		/// <summary>
		/// Component disposal method
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Owned components are released only on an explicit Dispose (disposing true); the base
			// call runs in both cases.
			if (disposing) 
			{
				if(components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Designer-generated layout: host, port, server name and interfaces file sit in
		/// connectGroupBox, the authentication controls in loginGroupBox, and the database box
		/// below them. The port box gets "4100" before its TextChanged handler is attached, so that
		/// default never reaches the properties.
		/// </summary>
		private void InitializeComponent()
		{
            this.connectGroupBox = new System.Windows.Forms.GroupBox();
            this.interfacesFileLabel = new System.Windows.Forms.Label();
            this.interfacesFileTextBox = new System.Windows.Forms.TextBox();
            this.serverNameLabel = new System.Windows.Forms.Label();
            this.serverNameTextBox = new System.Windows.Forms.TextBox();
            this.sqlIniRadioButton = new System.Windows.Forms.RadioButton();
            this.portLabel = new System.Windows.Forms.Label();
            this.hostLabel = new System.Windows.Forms.Label();
            this.portTextBox = new System.Windows.Forms.TextBox();
            this.hostTextBox = new System.Windows.Forms.TextBox();
            this.standardConnectionRadioButton = new System.Windows.Forms.RadioButton();
            this.databaseTextBox = new System.Windows.Forms.TextBox();
            this.databaseLabel = new System.Windows.Forms.Label();
            this.loginGroupBox = new System.Windows.Forms.GroupBox();
            this.savePasswordCheckBox = new System.Windows.Forms.CheckBox();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.userIDLabel = new System.Windows.Forms.Label();
            this.userIDTextBox = new System.Windows.Forms.TextBox();
            this.radioButtonKerberosAuthentication = new System.Windows.Forms.RadioButton();
            this.radioButtonSybaseAuthentication = new System.Windows.Forms.RadioButton();
            this.labelSPN = new System.Windows.Forms.Label();
            this.textBoxSPN = new System.Windows.Forms.TextBox();
            this.connectGroupBox.SuspendLayout();
            this.loginGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // connectGroupBox
            // 
            this.connectGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.connectGroupBox.Controls.Add(this.interfacesFileLabel);
            this.connectGroupBox.Controls.Add(this.interfacesFileTextBox);
            this.connectGroupBox.Controls.Add(this.serverNameLabel);
            this.connectGroupBox.Controls.Add(this.serverNameTextBox);
            this.connectGroupBox.Controls.Add(this.sqlIniRadioButton);
            this.connectGroupBox.Controls.Add(this.portLabel);
            this.connectGroupBox.Controls.Add(this.hostLabel);
            this.connectGroupBox.Controls.Add(this.portTextBox);
            this.connectGroupBox.Controls.Add(this.hostTextBox);
            this.connectGroupBox.Controls.Add(this.standardConnectionRadioButton);
            this.connectGroupBox.Location = new System.Drawing.Point(0, 4);
            this.connectGroupBox.Name = "connectGroupBox";
            this.connectGroupBox.Size = new System.Drawing.Size(335, 203);
            this.connectGroupBox.TabIndex = 0;
            this.connectGroupBox.TabStop = false;
            this.connectGroupBox.Text = "Connect to Sybase";
            // 
            // interfacesFileLabel
            // 
            this.interfacesFileLabel.AutoSize = true;
            this.interfacesFileLabel.Location = new System.Drawing.Point(21, 168);
            this.interfacesFileLabel.Name = "interfacesFileLabel";
            this.interfacesFileLabel.Size = new System.Drawing.Size(100, 17);
            this.interfacesFileLabel.TabIndex = 5;
            this.interfacesFileLabel.Text = "Interfaces File:";
            // 
            // interfacesFileTextBox
            // 
            this.interfacesFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.interfacesFileTextBox.Location = new System.Drawing.Point(130, 168);
            this.interfacesFileTextBox.Name = "interfacesFileTextBox";
            this.interfacesFileTextBox.Size = new System.Drawing.Size(195, 22);
            this.interfacesFileTextBox.TabIndex = 6;
            this.interfacesFileTextBox.TextChanged += new System.EventHandler(this.interfacesFileTextBox_TextChanged);
            // 
            // serverNameLabel
            // 
            this.serverNameLabel.AutoSize = true;
            this.serverNameLabel.Location = new System.Drawing.Point(21, 139);
            this.serverNameLabel.Name = "serverNameLabel";
            this.serverNameLabel.Size = new System.Drawing.Size(95, 17);
            this.serverNameLabel.TabIndex = 3;
            this.serverNameLabel.Text = "Server Name:";
            // 
            // serverNameTextBox
            // 
            this.serverNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.serverNameTextBox.Location = new System.Drawing.Point(130, 139);
            this.serverNameTextBox.Name = "serverNameTextBox";
            this.serverNameTextBox.Size = new System.Drawing.Size(195, 22);
            this.serverNameTextBox.TabIndex = 4;
            this.serverNameTextBox.TextChanged += new System.EventHandler(this.serverNameTextBox_TextChanged);
            // 
            // sqlIniRadioButton
            // 
            this.sqlIniRadioButton.AutoSize = true;
            this.sqlIniRadioButton.Location = new System.Drawing.Point(7, 111);
            this.sqlIniRadioButton.Name = "sqlIniRadioButton";
            this.sqlIniRadioButton.Size = new System.Drawing.Size(211, 21);
            this.sqlIniRadioButton.TabIndex = 2;
            this.sqlIniRadioButton.TabStop = true;
            this.sqlIniRadioButton.Text = "Connect using Interfaces File";
            this.sqlIniRadioButton.UseVisualStyleBackColor = true;
            this.sqlIniRadioButton.CheckedChanged += new System.EventHandler(this.sqlIniRadioButton_CheckedChanged);
            // 
            // portLabel
            // 
            this.portLabel.AutoSize = true;
            this.portLabel.Location = new System.Drawing.Point(21, 79);
            this.portLabel.Name = "portLabel";
            this.portLabel.Size = new System.Drawing.Size(38, 17);
            this.portLabel.TabIndex = 9;
            this.portLabel.Text = "Port:";
            // 
            // hostLabel
            // 
            this.hostLabel.AutoSize = true;
            this.hostLabel.Location = new System.Drawing.Point(21, 50);
            this.hostLabel.Name = "hostLabel";
            this.hostLabel.Size = new System.Drawing.Size(41, 17);
            this.hostLabel.TabIndex = 7;
            this.hostLabel.Text = "Host:";
            // 
            // portTextBox
            // 
            this.portTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.portTextBox.Location = new System.Drawing.Point(130, 79);
            this.portTextBox.Name = "portTextBox";
            this.portTextBox.Size = new System.Drawing.Size(195, 22);
            this.portTextBox.TabIndex = 10;
            this.portTextBox.Text = "4100";
            this.portTextBox.TextChanged += new System.EventHandler(this.portTextBox_TextChanged);
            // 
            // hostTextBox
            // 
            this.hostTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.hostTextBox.Location = new System.Drawing.Point(130, 50);
            this.hostTextBox.Name = "hostTextBox";
            this.hostTextBox.Size = new System.Drawing.Size(195, 22);
            this.hostTextBox.TabIndex = 8;
            this.hostTextBox.TextChanged += new System.EventHandler(this.hostTextBox_TextChanged);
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
            // databaseTextBox
            // 
            this.databaseTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.databaseTextBox.Location = new System.Drawing.Point(94, 408);
            this.databaseTextBox.Name = "databaseTextBox";
            this.databaseTextBox.Size = new System.Drawing.Size(231, 22);
            this.databaseTextBox.TabIndex = 3;
            this.databaseTextBox.TextChanged += new System.EventHandler(this.databaseTextBox_TextChanged);
            // 
            // databaseLabel
            // 
            this.databaseLabel.AutoSize = true;
            this.databaseLabel.Location = new System.Drawing.Point(7, 411);
            this.databaseLabel.Name = "databaseLabel";
            this.databaseLabel.Size = new System.Drawing.Size(73, 17);
            this.databaseLabel.TabIndex = 2;
            this.databaseLabel.Text = "Database:";
            // 
            // loginGroupBox
            // 
            this.loginGroupBox.Controls.Add(this.textBoxSPN);
            this.loginGroupBox.Controls.Add(this.labelSPN);
            this.loginGroupBox.Controls.Add(this.radioButtonSybaseAuthentication);
            this.loginGroupBox.Controls.Add(this.radioButtonKerberosAuthentication);
            this.loginGroupBox.Controls.Add(this.savePasswordCheckBox);
            this.loginGroupBox.Controls.Add(this.passwordLabel);
            this.loginGroupBox.Controls.Add(this.passwordTextBox);
            this.loginGroupBox.Controls.Add(this.userIDLabel);
            this.loginGroupBox.Controls.Add(this.userIDTextBox);
            this.loginGroupBox.Location = new System.Drawing.Point(0, 213);
            this.loginGroupBox.Name = "loginGroupBox";
            this.loginGroupBox.Size = new System.Drawing.Size(338, 189);
            this.loginGroupBox.TabIndex = 1;
            this.loginGroupBox.TabStop = false;
            this.loginGroupBox.Text = "Login information";
            // 
            // savePasswordCheckBox
            // 
            this.savePasswordCheckBox.AutoSize = true;
            this.savePasswordCheckBox.Location = new System.Drawing.Point(130, 159);
            this.savePasswordCheckBox.Name = "savePasswordCheckBox";
            this.savePasswordCheckBox.Size = new System.Drawing.Size(148, 21);
            this.savePasswordCheckBox.TabIndex = 7;
            this.savePasswordCheckBox.Text = "Save my password";
            this.savePasswordCheckBox.UseVisualStyleBackColor = true;
            this.savePasswordCheckBox.CheckedChanged += new System.EventHandler(this.savePasswordCheckBox_CheckedChanged);
            // 
            // passwordLabel
            // 
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Location = new System.Drawing.Point(21, 134);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Size = new System.Drawing.Size(73, 17);
            this.passwordLabel.TabIndex = 5;
            this.passwordLabel.Text = "Password:";
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.passwordTextBox.Location = new System.Drawing.Point(130, 131);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.PasswordChar = '*';
            this.passwordTextBox.Size = new System.Drawing.Size(195, 22);
            this.passwordTextBox.TabIndex = 6;
            this.passwordTextBox.TextChanged += new System.EventHandler(this.passwordTextBox_TextChanged);
            // 
            // userIDLabel
            // 
            this.userIDLabel.AutoSize = true;
            this.userIDLabel.Location = new System.Drawing.Point(21, 106);
            this.userIDLabel.Name = "userIDLabel";
            this.userIDLabel.Size = new System.Drawing.Size(59, 17);
            this.userIDLabel.TabIndex = 3;
            this.userIDLabel.Text = "User ID:";
            // 
            // userIDTextBox
            // 
            this.userIDTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.userIDTextBox.Location = new System.Drawing.Point(130, 103);
            this.userIDTextBox.Name = "userIDTextBox";
            this.userIDTextBox.Size = new System.Drawing.Size(195, 22);
            this.userIDTextBox.TabIndex = 4;
            this.userIDTextBox.TextChanged += new System.EventHandler(this.userIDTextBox_TextChanged);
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
            // radioButtonSybaseAuthentication
            // 
            this.radioButtonSybaseAuthentication.AutoSize = true;
            this.radioButtonSybaseAuthentication.Location = new System.Drawing.Point(7, 76);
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
            this.labelSPN.Location = new System.Drawing.Point(21, 51);
            this.labelSPN.Name = "labelSPN";
            this.labelSPN.Size = new System.Drawing.Size(40, 17);
            this.labelSPN.TabIndex = 8;
            this.labelSPN.Text = "SPN:";
            // 
            // textBoxSPN
            // 
            this.textBoxSPN.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxSPN.Location = new System.Drawing.Point(130, 48);
            this.textBoxSPN.Name = "textBoxSPN";
            this.textBoxSPN.Size = new System.Drawing.Size(195, 22);
            this.textBoxSPN.TabIndex = 9;
            this.textBoxSPN.TextChanged += new System.EventHandler(this.textBoxSPN_TextChanged);
            // 
            // SybaseDataConnectionUIControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.loginGroupBox);
            this.Controls.Add(this.databaseLabel);
            this.Controls.Add(this.databaseTextBox);
            this.Controls.Add(this.connectGroupBox);
            this.Name = "SybaseDataConnectionUIControl";
            this.Size = new System.Drawing.Size(338, 442);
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
