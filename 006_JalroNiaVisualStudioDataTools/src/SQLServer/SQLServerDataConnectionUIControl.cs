/*
 * A Windows Forms control edits SQL Server connection properties inside a Visual Studio data
 * connection dialog. LoadProperties copies the current property values into the controls while
 * m_loading is set, and the event handlers then write each user edit back to the same properties
 * object. There are two connection modes: host and port, or a named instance whose Server value is
 * built from a host and an instance name. Switching mode rewrites Host and Server so that only one
 * of them is in use. The list of servers is fetched once, cached in m_dataSources and shared by
 * the three server and instance drop-downs, while the database list is read live over a real
 * connection.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Data;
using System.Windows.Forms;
using Microsoft.VisualStudio.Data;

namespace JalroNia.VisualStudio.DataTools.SQLServer
{
    public class SQLServerDataConnectionUIControl : DataConnectionUIControl
    {

        public SQLServerDataConnectionUIControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The `as` cast yields null if ConnectionProperties is not a
        /// SQLServerConnectionProperties, and every member below dereferences it without a check.
        /// </summary>
        private SQLServerConnectionProperties MyConnectionProperties
        {
            get
            {
                return ConnectionProperties as SQLServerConnectionProperties;
            }
        }

        public override void LoadProperties()
        {
            // While true, the TextChanged and CheckedChanged handlers that test m_loading skip
            // writing back, so filling the controls does not overwrite the properties being read.
            m_loading = true;

            // DotConnect-specific connection properties
            hostComboBox.Text = MyConnectionProperties.Host;
            portTextBox.Text = MyConnectionProperties.Port;

            // After every property change, the database drop-down is enabled or disabled according
            // to whether the properties are complete.
            MyConnectionProperties.PropertyChanged += new DataConnectionPropertyChangedEventHandler(MyConnectionProperties_PropertyChanged);

            string host;
            string instanceName;
            // Splits the Server value into its host part and its instance part, which fill the
            // named-instance controls.
            MyConnectionProperties.GetServerParts(out host, out instanceName);
            namedInstanceHostComboBox.Text = host;
            namedInstanceComboBox.Text = instanceName;

            // The mode is decided by whether Server holds a value: no Server means host and port,
            // any Server means named instance.
            if (!MyConnectionProperties.IsStringValueSet("Server"))
            {
                // No "Server" property is set so this must be a regular host:port connection.
                this.standardConnectionRadioButton.Checked = true;
                // Enabling one mode also writes to the properties, so Host and Server are
                // normalised for that mode even during loading.
                this.SetEnableForStandardConnection(true);
                this.SetEnableForNamedInstanceConnection(false);
            }
            else
            {
                // The "Server" property is set which means this is a named instance connection.
                this.namedInstanceConnectionRadioButton.Checked = true;
                this.SetEnableForStandardConnection(false);
                this.SetEnableForNamedInstanceConnection(true);
            }

            // Set the authentication method.
            string method = MyConnectionProperties.AuthenticationMethod;
            // The comparison ignores case, so "kerberos" also selects Kerberos. "NTLM" or "true"
            // select Windows authentication, and any other value, including null, selects SQL
            // Server login.
            if (StringComparer.InvariantCultureIgnoreCase.Equals(method, "Kerberos"))
            {
                this.radioButtonKerberosAuthentication.Checked = true;
            }
            else if (StringComparer.InvariantCultureIgnoreCase.Equals(method, "NTLM")
                || StringComparer.InvariantCultureIgnoreCase.Equals(method, "true"))
            {
                // Support for the obsolete "Integrated Security" keyword
                this.integratedSecurityRadioButton.Checked = true;
            }
            else
            {
                // This is a 'UserIdPassword' connection.
                this.userLoginRadioButton.Checked = true;
            }

            // Enablement follows IsUserIdRequired on the properties rather than which radio button
            // was checked.
            SetEnableForUserIdAndPassword(MyConnectionProperties.IsUserIdRequired);

            // Set the User ID
            this.userIDTextBox.Text = this.MyConnectionProperties.UserID;

            // Set the password.
            this.passwordTextBox.Text = this.MyConnectionProperties.Password;

            // Set whether the password should be saved.
            this.savePasswordCheckBox.Checked = this.MyConnectionProperties.PersistSecurityInfo;

            // Set the database name
            this.databaseComboBox.Text = this.MyConnectionProperties.DatabaseName;

            // From here on, user edits flow back into the properties.
            m_loading = false;
        }

        /// <summary>
        /// Enabling copies the host box into Host and clears Server. Disabling changes no property
        /// and only greys out the controls, because the other mode's method does the rewriting.
        /// </summary>
        private void SetEnableForStandardConnection(bool enable)
        {
           hostComboBox.Enabled = enable;
           portTextBox.Enabled = enable;

            if (enable)
            {
                MyConnectionProperties.Host = hostComboBox.Text;
                MyConnectionProperties.ClearServer();
            }
        }

        /// <summary>
        /// Enabling rebuilds Server from the two named-instance boxes and blanks Host, which
        /// mirrors SetEnableForStandardConnection.
        /// </summary>
        private void SetEnableForNamedInstanceConnection(bool enable)
        {
            namedInstanceHostComboBox.Enabled = enable;
            namedInstanceComboBox.Enabled = enable;

            if (enable)
            {
                MyConnectionProperties.SetServerFromParts(namedInstanceHostComboBox.Text, namedInstanceComboBox.Text);
                MyConnectionProperties.Host = String.Empty;
            }
        }

        private void userIDTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                this.MyConnectionProperties.UserID = this.userIDTextBox.Text;
            }
        }

        private void passwordTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                this.MyConnectionProperties.Password = this.passwordTextBox.Text;
            }
        }

        private void portTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                // Any text that Int32.TryParse accepts is kept: "1433" is stored as is, while
                // "14a3" fails, so the box is emptied and Port becomes an empty string.
                string port = portTextBox.Text;
                int iPort;
                bool isValidInt = Int32.TryParse(port, out iPort);
                if (!isValidInt)
                    portTextBox.Text = "";

                this.MyConnectionProperties.Port = portTextBox.Text;
            }
        }

        private void hostComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The host list is filled lazily on the first drop-down, from the cached server table.
        /// </summary>
        private void hostComboBox_DropDown(object sender, EventArgs e)
        {
            populateHostComboBox(sender as ComboBox);
        }

        private void hostComboBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                this.MyConnectionProperties.Host = this.hostComboBox.Text;
            }
        }

        private void savePasswordCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                this.MyConnectionProperties.PersistSecurityInfo = this.savePasswordCheckBox.Checked;
            }
        }

        /// <summary>
        /// CheckedChanged fires both when a button becomes checked and when it becomes unchecked,
        /// and each time the method is set and user ID enablement is re-evaluated.
        /// </summary>
        private void integratedSecurityRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                // Set the authentication method.
                this.MyConnectionProperties.AuthenticationMethod = "NTLM";

                this.SetEnableForUserIdAndPassword(MyConnectionProperties.IsUserIdRequired);
            }
        }

        private void userLoginRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                this.MyConnectionProperties.AuthenticationMethod = "UserIdPassword";
                this.SetEnableForUserIdAndPassword(MyConnectionProperties.IsUserIdRequired);
            }
        }

        /// <summary>
        /// This handler has no m_loading test, so it also runs when LoadProperties sets Checked,
        /// which writes Host or Server during loading.
        /// </summary>
        private void standardConnectionRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.SetEnableForStandardConnection(standardConnectionRadioButton.Checked);
        }

        private void namedInstanceConnectionRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.SetEnableForNamedInstanceConnection(namedInstanceConnectionRadioButton.Checked);
        }

        private void radioButtonKerberosAuthentication_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                this.MyConnectionProperties.AuthenticationMethod = "Kerberos";
                this.SetEnableForUserIdAndPassword(MyConnectionProperties.IsUserIdRequired);
            }
        }

        private void SetEnableForUserIdAndPassword(bool enable)
        {
            userIDTextBox.Enabled = enable;
            passwordTextBox.Enabled = enable;
            savePasswordCheckBox.Enabled = enable;
        }

        /// <summary>
        /// Any property change re-evaluates IsComplete, so the database list becomes reachable only
        /// after enough connection data has been entered.
        /// </summary>
        private void MyConnectionProperties_PropertyChanged(object sender, DataConnectionPropertyChangedEventArgs e)
        {
            if (MyConnectionProperties.IsComplete)
            {
                databaseComboBox.Enabled = true;
            }
            else
            {
                databaseComboBox.Enabled = false;
            }
        }

        private void databaseComboBox_DropDown_1(object sender, EventArgs e)
        {
            // GetFactory needs a provider registered under this invariant name, and its failure is
            // not a DbException, so the catch below does not cover it.
            DbProviderFactory provider = DbProviderFactories.GetFactory("JalroNia.SQLServer");

            DbConnection connection = provider.CreateConnection();
            connection.ConnectionString = MyConnectionProperties.ConnectionStringBuilder.ConnectionString;

            // The list is cleared before connecting, so a failed open leaves it empty rather than
            // showing databases from an earlier server.
            databaseComboBox.Items.Clear();
            try
            {
                connection.Open();

                // The first column of each row in the Catalogs schema collection is taken as a
                // database name.
                DataTable databaseTable = connection.GetSchema("Catalogs");
                foreach (DataRow datasourceRow in databaseTable.Rows)
                {
                    databaseComboBox.Items.Add(datasourceRow[0].ToString()); 
                }
            }
            catch (DbException)
            {
                // Swallow any exception given that we don't want
                // the connection dialog to fail if there are any
                // problems getting a list of available databases.
            }
            finally
            {
                // Close runs in the finally block, so the connection is released after a failed
                // open or a failed schema query.
                connection.Close();
            }
        }

        private void databaseComboBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                this.MyConnectionProperties.DatabaseName = this.databaseComboBox.Text;
            }
        }

        private void namedInstanceHostComboBox_DropDown(object sender, EventArgs e)
        {
            populateHostComboBox(sender as ComboBox);
        }

        /// <summary>
        /// The server table is fetched at most once while it is non-null. The wait cursor is
        /// restored in the finally block even if GetDataSources throws.
        /// </summary>
        private void populateHostComboBox(ComboBox hostComboBox)
        {
            if (m_dataSources == null)
            {
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    m_dataSources = MyConnectionProperties.GetDataSources();
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }

            // Items are added only to an empty combo box, so later drop-downs reuse them. A server
            // listed with several instances appears once because of the Contains check.
            if (((m_dataSources != null) && (hostComboBox.Items.Count == 0)))
            {
                foreach (DataRow datasourceRow in m_dataSources.Rows)
                {
                    if (!hostComboBox.Items.Contains(datasourceRow["ServerName"]))
                    {
                        hostComboBox.Items.Add(datasourceRow["ServerName"]);
                    }
                }
            }
        }

        /// <summary>
        /// A change in either named-instance box rebuilds Server from both texts together.
        /// </summary>
        private void namedInstanceHostComboBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                this.MyConnectionProperties.SetServerFromParts(this.namedInstanceHostComboBox.Text, this.namedInstanceComboBox.Text);
            }
        }

        private void namedInstanceComboBox_DropDown(object sender, EventArgs e)
        {
            // Clearing the text raises TextChanged, which rewrites Server with an empty instance
            // name before the list is rebuilt.
            this.namedInstanceComboBox.Text = string.Empty;
            this.namedInstanceComboBox.Items.Clear();

            if (m_dataSources == null)
            {
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    m_dataSources = MyConnectionProperties.GetDataSources();
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }

            if (m_dataSources != null)
            {
                foreach (DataRow datasourceRow in m_dataSources.Rows)
                {
                    // Only instances whose ServerName matches the host box, ignoring case, are
                    // offered.
                    if (StringComparer.InvariantCultureIgnoreCase.Equals(this.namedInstanceHostComboBox.Text, datasourceRow["ServerName"]))
                    {
                        this.namedInstanceComboBox.Items.Add(datasourceRow["InstanceName"]);
                    }
                }
            }
        }

        private void namedInstanceComboBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                this.MyConnectionProperties.SetServerFromParts(this.namedInstanceHostComboBox.Text, this.namedInstanceComboBox.Text);
            }
        }

        /// <summary>
        /// Set only for the duration of LoadProperties. Most handlers test it to avoid writing
        /// values that are still being loaded.
        /// </summary>
        private bool m_loading;
        /// <summary>
        /// Server and instance table shared by all three drop-downs. Once it is filled it is never
        /// refreshed, so servers that appear later are not listed.
        /// </summary>
        private DataTable m_dataSources;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires every handler above. The port box starts as "1433" and the
        /// database drop-down starts disabled until PropertyChanged reports complete properties.
        /// </summary>
        private void InitializeComponent()
        {
            this.connectGroupBox = new System.Windows.Forms.GroupBox();
            this.instanceLabel = new System.Windows.Forms.Label();
            this.namedInstanceHostLabel = new System.Windows.Forms.Label();
            this.portLabel = new System.Windows.Forms.Label();
            this.portTextBox = new System.Windows.Forms.TextBox();
            this.hostLabel = new System.Windows.Forms.Label();
            this.hostComboBox = new System.Windows.Forms.ComboBox();
            this.namedInstanceConnectionRadioButton = new System.Windows.Forms.RadioButton();
            this.standardConnectionRadioButton = new System.Windows.Forms.RadioButton();
            this.namedInstanceHostComboBox = new System.Windows.Forms.ComboBox();
            this.namedInstanceComboBox = new System.Windows.Forms.ComboBox();
            this.loginGroupBox = new System.Windows.Forms.GroupBox();
            this.radioButtonKerberosAuthentication = new System.Windows.Forms.RadioButton();
            this.savePasswordCheckBox = new System.Windows.Forms.CheckBox();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.userIDLabel = new System.Windows.Forms.Label();
            this.userIDTextBox = new System.Windows.Forms.TextBox();
            this.userLoginRadioButton = new System.Windows.Forms.RadioButton();
            this.integratedSecurityRadioButton = new System.Windows.Forms.RadioButton();
            this.databaseLabel = new System.Windows.Forms.Label();
            this.databaseComboBox = new System.Windows.Forms.ComboBox();
            this.connectGroupBox.SuspendLayout();
            this.loginGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // connectGroupBox
            // 
            this.connectGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.connectGroupBox.Controls.Add(this.instanceLabel);
            this.connectGroupBox.Controls.Add(this.namedInstanceHostLabel);
            this.connectGroupBox.Controls.Add(this.portLabel);
            this.connectGroupBox.Controls.Add(this.portTextBox);
            this.connectGroupBox.Controls.Add(this.hostLabel);
            this.connectGroupBox.Controls.Add(this.hostComboBox);
            this.connectGroupBox.Controls.Add(this.namedInstanceConnectionRadioButton);
            this.connectGroupBox.Controls.Add(this.standardConnectionRadioButton);
            this.connectGroupBox.Controls.Add(this.namedInstanceHostComboBox);
            this.connectGroupBox.Controls.Add(this.namedInstanceComboBox);
            this.connectGroupBox.Location = new System.Drawing.Point(0, 3);
            this.connectGroupBox.Margin = new System.Windows.Forms.Padding(2);
            this.connectGroupBox.Name = "connectGroupBox";
            this.connectGroupBox.Padding = new System.Windows.Forms.Padding(2);
            this.connectGroupBox.Size = new System.Drawing.Size(252, 163);
            this.connectGroupBox.TabIndex = 0;
            this.connectGroupBox.TabStop = false;
            this.connectGroupBox.Text = "Connect to SQL Server";
            // 
            // instanceLabel
            // 
            this.instanceLabel.AutoSize = true;
            this.instanceLabel.Location = new System.Drawing.Point(23, 137);
            this.instanceLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.instanceLabel.Name = "instanceLabel";
            this.instanceLabel.Size = new System.Drawing.Size(51, 13);
            this.instanceLabel.TabIndex = 5;
            this.instanceLabel.Text = "Instance:";
            // 
            // namedInstanceHostLabel
            // 
            this.namedInstanceHostLabel.AutoSize = true;
            this.namedInstanceHostLabel.Location = new System.Drawing.Point(21, 114);
            this.namedInstanceHostLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.namedInstanceHostLabel.Name = "namedInstanceHostLabel";
            this.namedInstanceHostLabel.Size = new System.Drawing.Size(32, 13);
            this.namedInstanceHostLabel.TabIndex = 3;
            this.namedInstanceHostLabel.Text = "Host:";
            // 
            // portLabel
            // 
            this.portLabel.AutoSize = true;
            this.portLabel.Location = new System.Drawing.Point(19, 69);
            this.portLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.portLabel.Name = "portLabel";
            this.portLabel.Size = new System.Drawing.Size(29, 13);
            this.portLabel.TabIndex = 9;
            this.portLabel.Text = "Port:";
            // 
            // portTextBox
            // 
            this.portTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.portTextBox.Location = new System.Drawing.Point(86, 65);
            this.portTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.portTextBox.Name = "portTextBox";
            this.portTextBox.Size = new System.Drawing.Size(154, 20);
            this.portTextBox.TabIndex = 10;
            this.portTextBox.Text = "1433";
            this.portTextBox.TextChanged += new System.EventHandler(this.portTextBox_TextChanged);
            // 
            // hostLabel
            // 
            this.hostLabel.AutoSize = true;
            this.hostLabel.Location = new System.Drawing.Point(16, 46);
            this.hostLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.hostLabel.Name = "hostLabel";
            this.hostLabel.Size = new System.Drawing.Size(32, 13);
            this.hostLabel.TabIndex = 7;
            this.hostLabel.Text = "Host:";
            // 
            // hostComboBox
            // 
            this.hostComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.hostComboBox.FormattingEnabled = true;
            this.hostComboBox.Location = new System.Drawing.Point(86, 40);
            this.hostComboBox.Margin = new System.Windows.Forms.Padding(2);
            this.hostComboBox.Name = "hostComboBox";
            this.hostComboBox.Size = new System.Drawing.Size(154, 21);
            this.hostComboBox.TabIndex = 8;
            this.hostComboBox.SelectedIndexChanged += new System.EventHandler(this.hostComboBox_SelectedIndexChanged);
            this.hostComboBox.TextChanged += new System.EventHandler(this.hostComboBox_TextChanged);
            this.hostComboBox.DropDown += new System.EventHandler(this.hostComboBox_DropDown);
            // 
            // namedInstanceConnectionRadioButton
            // 
            this.namedInstanceConnectionRadioButton.AutoSize = true;
            this.namedInstanceConnectionRadioButton.Location = new System.Drawing.Point(5, 88);
            this.namedInstanceConnectionRadioButton.Margin = new System.Windows.Forms.Padding(2);
            this.namedInstanceConnectionRadioButton.Name = "namedInstanceConnectionRadioButton";
            this.namedInstanceConnectionRadioButton.Size = new System.Drawing.Size(160, 17);
            this.namedInstanceConnectionRadioButton.TabIndex = 2;
            this.namedInstanceConnectionRadioButton.TabStop = true;
            this.namedInstanceConnectionRadioButton.Text = "Named Instance Connection";
            this.namedInstanceConnectionRadioButton.UseVisualStyleBackColor = true;
            this.namedInstanceConnectionRadioButton.CheckedChanged += new System.EventHandler(this.namedInstanceConnectionRadioButton_CheckedChanged);
            // 
            // standardConnectionRadioButton
            // 
            this.standardConnectionRadioButton.AutoSize = true;
            this.standardConnectionRadioButton.Location = new System.Drawing.Point(5, 18);
            this.standardConnectionRadioButton.Margin = new System.Windows.Forms.Padding(2);
            this.standardConnectionRadioButton.Name = "standardConnectionRadioButton";
            this.standardConnectionRadioButton.Size = new System.Drawing.Size(125, 17);
            this.standardConnectionRadioButton.TabIndex = 1;
            this.standardConnectionRadioButton.TabStop = true;
            this.standardConnectionRadioButton.Text = "Standard Connection";
            this.standardConnectionRadioButton.UseVisualStyleBackColor = true;
            this.standardConnectionRadioButton.CheckedChanged += new System.EventHandler(this.standardConnectionRadioButton_CheckedChanged);
            // 
            // namedInstanceHostComboBox
            // 
            this.namedInstanceHostComboBox.AccessibleName = "namedInstanceHostComboBox";
            this.namedInstanceHostComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.namedInstanceHostComboBox.FormattingEnabled = true;
            this.namedInstanceHostComboBox.Location = new System.Drawing.Point(86, 110);
            this.namedInstanceHostComboBox.Margin = new System.Windows.Forms.Padding(2);
            this.namedInstanceHostComboBox.Name = "namedInstanceHostComboBox";
            this.namedInstanceHostComboBox.Size = new System.Drawing.Size(154, 21);
            this.namedInstanceHostComboBox.TabIndex = 4;
            this.namedInstanceHostComboBox.TextChanged += new System.EventHandler(this.namedInstanceHostComboBox_TextChanged);
            this.namedInstanceHostComboBox.DropDown += new System.EventHandler(this.namedInstanceHostComboBox_DropDown);
            // 
            // namedInstanceComboBox
            // 
            this.namedInstanceComboBox.AccessibleName = "namedInstanceComboBox";
            this.namedInstanceComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.namedInstanceComboBox.FormattingEnabled = true;
            this.namedInstanceComboBox.Location = new System.Drawing.Point(86, 134);
            this.namedInstanceComboBox.Margin = new System.Windows.Forms.Padding(2);
            this.namedInstanceComboBox.Name = "namedInstanceComboBox";
            this.namedInstanceComboBox.Size = new System.Drawing.Size(154, 21);
            this.namedInstanceComboBox.TabIndex = 6;
            this.namedInstanceComboBox.TextChanged += new System.EventHandler(this.namedInstanceComboBox_TextChanged);
            this.namedInstanceComboBox.DropDown += new System.EventHandler(this.namedInstanceComboBox_DropDown);
            // 
            // loginGroupBox
            // 
            this.loginGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.loginGroupBox.Controls.Add(this.radioButtonKerberosAuthentication);
            this.loginGroupBox.Controls.Add(this.savePasswordCheckBox);
            this.loginGroupBox.Controls.Add(this.passwordLabel);
            this.loginGroupBox.Controls.Add(this.passwordTextBox);
            this.loginGroupBox.Controls.Add(this.userIDLabel);
            this.loginGroupBox.Controls.Add(this.userIDTextBox);
            this.loginGroupBox.Controls.Add(this.userLoginRadioButton);
            this.loginGroupBox.Controls.Add(this.integratedSecurityRadioButton);
            this.loginGroupBox.Location = new System.Drawing.Point(0, 172);
            this.loginGroupBox.Margin = new System.Windows.Forms.Padding(2);
            this.loginGroupBox.Name = "loginGroupBox";
            this.loginGroupBox.Padding = new System.Windows.Forms.Padding(2);
            this.loginGroupBox.Size = new System.Drawing.Size(254, 151);
            this.loginGroupBox.TabIndex = 1;
            this.loginGroupBox.TabStop = false;
            this.loginGroupBox.Text = "Login information";
            // 
            // radioButtonKerberosAuthentication
            // 
            this.radioButtonKerberosAuthentication.AutoSize = true;
            this.radioButtonKerberosAuthentication.Location = new System.Drawing.Point(5, 17);
            this.radioButtonKerberosAuthentication.Margin = new System.Windows.Forms.Padding(2);
            this.radioButtonKerberosAuthentication.Name = "radioButtonKerberosAuthentication";
            this.radioButtonKerberosAuthentication.Size = new System.Drawing.Size(160, 17);
            this.radioButtonKerberosAuthentication.TabIndex = 12;
            this.radioButtonKerberosAuthentication.TabStop = true;
            this.radioButtonKerberosAuthentication.Text = "Use Kerberos Authentication";
            this.radioButtonKerberosAuthentication.UseVisualStyleBackColor = true;
            this.radioButtonKerberosAuthentication.CheckedChanged += new System.EventHandler(this.radioButtonKerberosAuthentication_CheckedChanged);
            // 
            // savePasswordCheckBox
            // 
            this.savePasswordCheckBox.AutoSize = true;
            this.savePasswordCheckBox.Location = new System.Drawing.Point(86, 128);
            this.savePasswordCheckBox.Margin = new System.Windows.Forms.Padding(2);
            this.savePasswordCheckBox.Name = "savePasswordCheckBox";
            this.savePasswordCheckBox.Size = new System.Drawing.Size(115, 17);
            this.savePasswordCheckBox.TabIndex = 11;
            this.savePasswordCheckBox.Text = "Save my password";
            this.savePasswordCheckBox.UseVisualStyleBackColor = true;
            this.savePasswordCheckBox.CheckedChanged += new System.EventHandler(this.savePasswordCheckBox_CheckedChanged);
            // 
            // passwordLabel
            // 
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Location = new System.Drawing.Point(23, 108);
            this.passwordLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Size = new System.Drawing.Size(56, 13);
            this.passwordLabel.TabIndex = 5;
            this.passwordLabel.Text = "Password:";
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.passwordTextBox.Location = new System.Drawing.Point(86, 106);
            this.passwordTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.PasswordChar = '*';
            this.passwordTextBox.Size = new System.Drawing.Size(154, 20);
            this.passwordTextBox.TabIndex = 10;
            this.passwordTextBox.TextChanged += new System.EventHandler(this.passwordTextBox_TextChanged);
            // 
            // userIDLabel
            // 
            this.userIDLabel.AutoSize = true;
            this.userIDLabel.Location = new System.Drawing.Point(23, 85);
            this.userIDLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.userIDLabel.Name = "userIDLabel";
            this.userIDLabel.Size = new System.Drawing.Size(46, 13);
            this.userIDLabel.TabIndex = 3;
            this.userIDLabel.Text = "User ID:";
            // 
            // userIDTextBox
            // 
            this.userIDTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.userIDTextBox.Location = new System.Drawing.Point(86, 83);
            this.userIDTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.userIDTextBox.Name = "userIDTextBox";
            this.userIDTextBox.Size = new System.Drawing.Size(154, 20);
            this.userIDTextBox.TabIndex = 9;
            this.userIDTextBox.TextChanged += new System.EventHandler(this.userIDTextBox_TextChanged);
            // 
            // userLoginRadioButton
            // 
            this.userLoginRadioButton.AutoSize = true;
            this.userLoginRadioButton.Location = new System.Drawing.Point(4, 61);
            this.userLoginRadioButton.Margin = new System.Windows.Forms.Padding(2);
            this.userLoginRadioButton.Name = "userLoginRadioButton";
            this.userLoginRadioButton.Size = new System.Drawing.Size(173, 17);
            this.userLoginRadioButton.TabIndex = 8;
            this.userLoginRadioButton.TabStop = true;
            this.userLoginRadioButton.Text = "Use SQL Server Authentication";
            this.userLoginRadioButton.UseVisualStyleBackColor = true;
            this.userLoginRadioButton.CheckedChanged += new System.EventHandler(this.userLoginRadioButton_CheckedChanged);
            // 
            // integratedSecurityRadioButton
            // 
            this.integratedSecurityRadioButton.AutoSize = true;
            this.integratedSecurityRadioButton.Location = new System.Drawing.Point(4, 39);
            this.integratedSecurityRadioButton.Margin = new System.Windows.Forms.Padding(2);
            this.integratedSecurityRadioButton.Name = "integratedSecurityRadioButton";
            this.integratedSecurityRadioButton.Size = new System.Drawing.Size(162, 17);
            this.integratedSecurityRadioButton.TabIndex = 7;
            this.integratedSecurityRadioButton.TabStop = true;
            this.integratedSecurityRadioButton.Text = "Use Windows Authentication";
            this.integratedSecurityRadioButton.UseVisualStyleBackColor = true;
            this.integratedSecurityRadioButton.CheckedChanged += new System.EventHandler(this.integratedSecurityRadioButton_CheckedChanged);
            // 
            // databaseLabel
            // 
            this.databaseLabel.AutoSize = true;
            this.databaseLabel.Location = new System.Drawing.Point(2, 331);
            this.databaseLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.databaseLabel.Name = "databaseLabel";
            this.databaseLabel.Size = new System.Drawing.Size(56, 13);
            this.databaseLabel.TabIndex = 3;
            this.databaseLabel.Text = "Database:";
            // 
            // databaseComboBox
            // 
            this.databaseComboBox.AccessibleName = "comboBoxDatabase";
            this.databaseComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.databaseComboBox.Enabled = false;
            this.databaseComboBox.FormattingEnabled = true;
            this.databaseComboBox.Location = new System.Drawing.Point(62, 327);
            this.databaseComboBox.Margin = new System.Windows.Forms.Padding(2);
            this.databaseComboBox.Name = "databaseComboBox";
            this.databaseComboBox.Size = new System.Drawing.Size(178, 21);
            this.databaseComboBox.TabIndex = 13;
            this.databaseComboBox.TextChanged += new System.EventHandler(this.databaseComboBox_TextChanged);
            this.databaseComboBox.DropDown += new System.EventHandler(this.databaseComboBox_DropDown_1);
            // 
            // SQLServerDataConnectionUIControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.databaseLabel);
            this.Controls.Add(this.loginGroupBox);
            this.Controls.Add(this.connectGroupBox);
            this.Controls.Add(this.databaseComboBox);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "SQLServerDataConnectionUIControl";
            this.Size = new System.Drawing.Size(254, 356);
            this.connectGroupBox.ResumeLayout(false);
            this.connectGroupBox.PerformLayout();
            this.loginGroupBox.ResumeLayout(false);
            this.loginGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private IContainer components;
        private GroupBox connectGroupBox;
        private RadioButton standardConnectionRadioButton;
        private RadioButton namedInstanceConnectionRadioButton;
        private Label hostLabel;
        private ComboBox hostComboBox;
        private TextBox portTextBox;
        private Label portLabel;
        private Label namedInstanceHostLabel;
        private Label instanceLabel;
        private GroupBox loginGroupBox;
        private RadioButton integratedSecurityRadioButton;
        private Label userIDLabel;
        private TextBox userIDTextBox;
        private RadioButton userLoginRadioButton;
        private CheckBox savePasswordCheckBox;
        private Label passwordLabel;
        private TextBox passwordTextBox;
        private Label databaseLabel;
        private RadioButton radioButtonKerberosAuthentication;
        private ComboBox databaseComboBox;
        private ComboBox namedInstanceHostComboBox;
        private ComboBox namedInstanceComboBox;
    }
}
