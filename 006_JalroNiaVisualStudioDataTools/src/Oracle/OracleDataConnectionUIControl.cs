/*
 * A WinForms control that edits an Oracle connection's properties: LoadProperties copies the
 * current values into the controls, and afterwards each change handler writes the edited control
 * value back to the properties object. Two connection modes share the upper group box. The
 * standard mode uses host, port, SID and service name, and the TNS names mode uses the data source
 * combo box; the mode radio buttons only switch which fields are enabled. The SID and service name
 * boxes disable each other while one holds text. Each authentication radio button stores a fixed
 * method string and then enables the login fields according to IsUserIdRequired.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Microsoft.VisualStudio.Data;

namespace JalroNia.VisualStudio.DataTools.Oracle
{
    /// <summary>
    /// Provides an implementation of <see cref="DataConnectionUIControl" />
    /// for configuring a data connection for Oracle.
    /// </summary>
    public class OracleDataConnectionUIControl : DataConnectionUIControl
    {
        public OracleDataConnectionUIControl() 
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns strongly typed connection properties.
        /// </summary>
        private OracleConnectionProperties MyConnectionProperties
        {
            // The as cast yields null when ConnectionProperties is of another type.
            get { return ConnectionProperties as OracleConnectionProperties; }
        }

        
        /// <summary>
        /// Set only for the length of LoadProperties. Assigning Text or Checked in code raises the
        /// same change events as user edits, so the guarded handlers skip writing back while this
        /// is true.
        /// </summary>
        private bool m_loading;

        public override void LoadProperties()
        {
            m_loading = true;

            // Clearing first keeps a second LoadProperties call from adding every server name
            // twice.
            dataSourceComboBox.Items.Clear();
            dataSourceComboBox.Text = MyConnectionProperties.DataSource;
            // GetDataSources may return null, and then the list stays empty while the typed data
            // source text stays in place.
            DataTable dataSources = MyConnectionProperties.GetDataSources();
            if (dataSources != null)
            {
                foreach (DataRow row in dataSources.Rows)
                {
                    dataSourceComboBox.Items.Add(row["ServerName"]);
                }
            }

            userIdTextBox.Text = MyConnectionProperties.UserID;
            passwordTextBox.Text = MyConnectionProperties.Password;
            hostTextBox.Text = MyConnectionProperties.Host;
            portTextBox.Text = MyConnectionProperties.Port;
            sidTextBox.Text = MyConnectionProperties.SID;
            serviceNameTextBox.Text = MyConnectionProperties.ServiceName;
            savePasswordCheckBox.Checked = MyConnectionProperties.PersistSecurityInfo;

            // Whitespace counts as empty, so a data source of "  " selects the standard mode.
            // Checking the radio button also fires its unguarded CheckedChanged handler, and the
            // explicit calls below then set both field groups regardless.
            if (string.IsNullOrEmpty(dataSourceComboBox.Text.Trim()))
            {
                standardConnectionRadioButton.Checked = true;

                SetEnableForStandardConnection(true);
                SetEnableForTNSNamesConnection(false);
            }
            else
            {
                tnsNamesConnectionRadioButton.Checked = true;

                SetEnableForStandardConnection(false);
                SetEnableForTNSNamesConnection(true);
            }

            string authenticationMethod = MyConnectionProperties.AuthenticationMethod;
            // Matching ignores case, so "kerberos" selects the Kerberos button. Any other value,
            // including null or "UserIdPassword", falls to Oracle authentication.
            if (StringComparer.InvariantCultureIgnoreCase.Equals(authenticationMethod, "Kerberos"))
	        {
                radioButtonKerberosAuthentication.Checked = true;
	        }
            else if (StringComparer.InvariantCultureIgnoreCase.Equals(authenticationMethod, "Client"))
            {
                radioButtonClientAuthentication.Checked = true;
            }
            else if (StringComparer.InvariantCultureIgnoreCase.Equals(authenticationMethod, "KerberosUserIdPassword"))
            {
                radioButtonKerberosAndOracleAuthentication.Checked = true;
            }
            else
            {
                radioButtonOracleAuthentication.Checked = true;
            }
            // The enabled state comes from the properties object rather than from whichever radio
            // button was checked above.
            SetEnableForUserIdAndPassword(MyConnectionProperties.IsUserIdRequired);

            m_loading = false;
        }

        private void userIdTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                MyConnectionProperties.UserID = userIdTextBox.Text;
            }
        }

        private void passwordTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                MyConnectionProperties.Password = passwordTextBox.Text;
            }
        }

        /// <summary>
        /// Both selecting an entry and typing text raise this handler, so either value reaches
        /// DataSource here.
        /// </summary>
        private void dataSourceComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                MyConnectionProperties.DataSource = dataSourceComboBox.Text;
            }
        }

        /// <summary>
        /// This handler is not guarded by m_loading because it only changes Enabled states and
        /// writes nothing back.
        /// </summary>
        private void standardConnectionRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            SetEnableForStandardConnection(standardConnectionRadioButton.Checked);
        }

        /// <summary>
        /// Enabling first turns all four fields on, and then a field with non-whitespace text locks
        /// its partner. Example: SID "ORCL" with an empty service name leaves only the service name
        /// disabled. With both filled, both end up disabled.
        /// </summary>
        private void SetEnableForStandardConnection(bool enable)
        {
            hostTextBox.Enabled = enable;
            portTextBox.Enabled = enable;
            sidTextBox.Enabled = enable;
            serviceNameTextBox.Enabled = enable;
            if (enable && !string.IsNullOrEmpty(sidTextBox.Text.Trim()))
            {
                serviceNameTextBox.Enabled = false;
            }
            if (enable && !string.IsNullOrEmpty(serviceNameTextBox.Text.Trim()))
            {
                sidTextBox.Enabled = false;
            }
        }

        private void SetEnableForTNSNamesConnection(bool enable)
        {
            // The combo box is the only control of the TNS names mode.
            dataSourceComboBox.Enabled = enable;
        }

        private void tnsNamesConnectionRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            SetEnableForTNSNamesConnection(tnsNamesConnectionRadioButton.Checked);
        }

        private void savePasswordCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                MyConnectionProperties.PersistSecurityInfo = savePasswordCheckBox.Checked;
            }
        }

        private void hostTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                MyConnectionProperties.Host = hostTextBox.Text;
            }
        }

        /// <summary>
        /// Int32.TryParse accepts surrounding whitespace and a leading sign, so "-1" is kept. Input
        /// such as "15a" clears the box. The nested TextChanged from that clearing stores "", and
        /// then this call also stores "" as Port.
        /// </summary>
        private void portTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                string port = portTextBox.Text;
                Int32 ret;
                if (!Int32.TryParse(port, out ret))
                {
                    portTextBox.Text = "";
                }

                MyConnectionProperties.Port = portTextBox.Text;
            }
        }

        private void sidTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                MyConnectionProperties.SID = sidTextBox.Text;

                // While the SID has text, the service name box stays disabled. Clearing the SID
                // re-enables it, which keeps the two fields alternative to each other during
                // editing.
                if (string.IsNullOrEmpty(sidTextBox.Text.Trim()))
                {
                    serviceNameTextBox.Enabled = true;
                }
                else
                {
                    serviceNameTextBox.Enabled = false;
                }
            }
        }

        private void serviceNameTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                MyConnectionProperties.ServiceName = serviceNameTextBox.Text;

                // This mirrors the SID handler, so whichever field is typed into first disables
                // the other.
                if (string.IsNullOrEmpty(serviceNameTextBox.Text.Trim()))
                {
                    sidTextBox.Enabled = true;
                }
                else 
                {
                    sidTextBox.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Each authentication handler stores its own fixed string and then reads IsUserIdRequired
        /// back from the properties object. The properties object, not this control, decides
        /// whether the chosen method needs credentials.
        /// </summary>
        private void radioButtonClientAuthentication_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                MyConnectionProperties.AuthenticationMethod = "Client";
                SetEnableForUserIdAndPassword(MyConnectionProperties.IsUserIdRequired);
            }
        }

        private void radioButtonKerberosAuthentication_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                MyConnectionProperties.AuthenticationMethod = "Kerberos";
                SetEnableForUserIdAndPassword(MyConnectionProperties.IsUserIdRequired);
            }
        }

        private void radioButtonOracleAuthentication_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                // LoadProperties maps this value back through its final else branch, since it does
                // not compare against "UserIdPassword".
                MyConnectionProperties.AuthenticationMethod = "UserIdPassword";
                SetEnableForUserIdAndPassword(MyConnectionProperties.IsUserIdRequired);
            }
        }

        private void radioButtonKerberosAndOracleAuthentication_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                MyConnectionProperties.AuthenticationMethod = "KerberosUserIdPassword";
                SetEnableForUserIdAndPassword(MyConnectionProperties.IsUserIdRequired);
            }
        }

        /// <summary>
        /// The save-password check box is enabled and disabled together with the credentials it
        /// would persist.
        /// </summary>
        private void SetEnableForUserIdAndPassword(bool enable)
        {
            userIdTextBox.Enabled = enable;
            passwordTextBox.Enabled = enable;
            savePasswordCheckBox.Enabled = enable;
        }


        /// <summary>
        /// Owned components are released only on an explicit Dispose, not from the finalizer path
        /// where disposing is false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code


        /// <summary>
        /// Designer-created child controls. The constructor creates them all in
        /// InitializeComponent, and every handler above reads and writes them directly.
        /// </summary>
        private IContainer components;
        private GroupBox connectGroupBox;
        private RadioButton standardConnectionRadioButton;
        private RadioButton tnsNamesConnectionRadioButton;
        private Label dataSourceLabel;
        private ComboBox dataSourceComboBox;
        private Label serviceNameLabel;
        private Label sidLabel;
        private Label portLabel;
        private TextBox portTextBox;
        private TextBox hostTextBox;
        private Label hostLabel;
        private TextBox serviceNameTextBox;
        private TextBox sidTextBox;
        private GroupBox loginGroupBox;
        private Label userIdLabel;
        private TextBox userIdTextBox;
        private Label passwordLabel;
        private TextBox passwordTextBox;
        private CheckBox savePasswordCheckBox;
        private RadioButton radioButtonKerberosAndOracleAuthentication;
        private RadioButton radioButtonOracleAuthentication;
        private RadioButton radioButtonKerberosAuthentication;
        private RadioButton radioButtonClientAuthentication;

        /// <summary>
        /// Builds and lays out the two group boxes and wires the event handlers. The port box gets
        /// "1521" before its TextChanged handler is attached, so that default is not written to the
        /// properties at construction. The combo box routes both SelectedIndexChanged and
        /// TextChanged to one handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.connectGroupBox = new System.Windows.Forms.GroupBox();
            this.sidTextBox = new System.Windows.Forms.TextBox();
            this.sidLabel = new System.Windows.Forms.Label();
            this.portLabel = new System.Windows.Forms.Label();
            this.portTextBox = new System.Windows.Forms.TextBox();
            this.hostTextBox = new System.Windows.Forms.TextBox();
            this.hostLabel = new System.Windows.Forms.Label();
            this.serviceNameTextBox = new System.Windows.Forms.TextBox();
            this.serviceNameLabel = new System.Windows.Forms.Label();
            this.dataSourceComboBox = new System.Windows.Forms.ComboBox();
            this.dataSourceLabel = new System.Windows.Forms.Label();
            this.tnsNamesConnectionRadioButton = new System.Windows.Forms.RadioButton();
            this.standardConnectionRadioButton = new System.Windows.Forms.RadioButton();
            this.loginGroupBox = new System.Windows.Forms.GroupBox();
            this.radioButtonClientAuthentication = new System.Windows.Forms.RadioButton();
            this.radioButtonKerberosAndOracleAuthentication = new System.Windows.Forms.RadioButton();
            this.radioButtonOracleAuthentication = new System.Windows.Forms.RadioButton();
            this.radioButtonKerberosAuthentication = new System.Windows.Forms.RadioButton();
            this.savePasswordCheckBox = new System.Windows.Forms.CheckBox();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.userIdTextBox = new System.Windows.Forms.TextBox();
            this.userIdLabel = new System.Windows.Forms.Label();
            this.connectGroupBox.SuspendLayout();
            this.loginGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // connectGroupBox
            // 
            this.connectGroupBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.connectGroupBox.Controls.Add(this.sidTextBox);
            this.connectGroupBox.Controls.Add(this.sidLabel);
            this.connectGroupBox.Controls.Add(this.portLabel);
            this.connectGroupBox.Controls.Add(this.portTextBox);
            this.connectGroupBox.Controls.Add(this.hostTextBox);
            this.connectGroupBox.Controls.Add(this.hostLabel);
            this.connectGroupBox.Controls.Add(this.serviceNameTextBox);
            this.connectGroupBox.Controls.Add(this.serviceNameLabel);
            this.connectGroupBox.Controls.Add(this.dataSourceComboBox);
            this.connectGroupBox.Controls.Add(this.dataSourceLabel);
            this.connectGroupBox.Controls.Add(this.tnsNamesConnectionRadioButton);
            this.connectGroupBox.Controls.Add(this.standardConnectionRadioButton);
            this.connectGroupBox.Location = new System.Drawing.Point(0, 2);
            this.connectGroupBox.Margin = new Padding(2, 2, 2, 2);
            this.connectGroupBox.Name = "connectGroupBox";
            this.connectGroupBox.Padding = new Padding(2, 2, 2, 2);
            this.connectGroupBox.Size = new System.Drawing.Size(235, 179);
            this.connectGroupBox.TabIndex = 0;
            this.connectGroupBox.TabStop = false;
            this.connectGroupBox.Text = "Connect to Oracle";
            // 
            // sidTextBox
            // 
            this.sidTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.sidTextBox.Location = new System.Drawing.Point(89, 85);
            this.sidTextBox.Margin = new Padding(2, 2, 2, 2);
            this.sidTextBox.Name = "sidTextBox";
            this.sidTextBox.Size = new System.Drawing.Size(137, 20);
            this.sidTextBox.TabIndex = 10;
            this.sidTextBox.TextChanged += new System.EventHandler(this.sidTextBox_TextChanged);
            // 
            // sidLabel
            // 
            this.sidLabel.AutoSize = true;
            this.sidLabel.Location = new System.Drawing.Point(15, 88);
            this.sidLabel.Margin = new Padding(2, 0, 2, 0);
            this.sidLabel.Name = "sidLabel";
            this.sidLabel.Size = new System.Drawing.Size(28, 13);
            this.sidLabel.TabIndex = 9;
            this.sidLabel.Text = "SID:";
            // 
            // portLabel
            // 
            this.portLabel.AutoSize = true;
            this.portLabel.Location = new System.Drawing.Point(15, 65);
            this.portLabel.Margin = new Padding(2, 0, 2, 0);
            this.portLabel.Name = "portLabel";
            this.portLabel.Size = new System.Drawing.Size(29, 13);
            this.portLabel.TabIndex = 7;
            this.portLabel.Text = "Port:";
            // 
            // portTextBox
            // 
            this.portTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.portTextBox.Location = new System.Drawing.Point(89, 63);
            this.portTextBox.Margin = new Padding(2, 2, 2, 2);
            this.portTextBox.Name = "portTextBox";
            this.portTextBox.Size = new System.Drawing.Size(137, 20);
            this.portTextBox.TabIndex = 8;
            this.portTextBox.Text = "1521";
            this.portTextBox.TextChanged += new System.EventHandler(this.portTextBox_TextChanged);
            // 
            // hostTextBox
            // 
            this.hostTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.hostTextBox.Location = new System.Drawing.Point(89, 40);
            this.hostTextBox.Margin = new Padding(2, 2, 2, 2);
            this.hostTextBox.Name = "hostTextBox";
            this.hostTextBox.Size = new System.Drawing.Size(137, 20);
            this.hostTextBox.TabIndex = 6;
            this.hostTextBox.TextChanged += new System.EventHandler(this.hostTextBox_TextChanged);
            // 
            // hostLabel
            // 
            this.hostLabel.AutoSize = true;
            this.hostLabel.Location = new System.Drawing.Point(15, 42);
            this.hostLabel.Margin = new Padding(2, 0, 2, 0);
            this.hostLabel.Name = "hostLabel";
            this.hostLabel.Size = new System.Drawing.Size(32, 13);
            this.hostLabel.TabIndex = 5;
            this.hostLabel.Text = "Host:";
            // 
            // serviceNameTextBox
            // 
            this.serviceNameTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.serviceNameTextBox.Location = new System.Drawing.Point(89, 108);
            this.serviceNameTextBox.Margin = new Padding(2, 2, 2, 2);
            this.serviceNameTextBox.Name = "serviceNameTextBox";
            this.serviceNameTextBox.Size = new System.Drawing.Size(137, 20);
            this.serviceNameTextBox.TabIndex = 12;
            this.serviceNameTextBox.TextChanged += new System.EventHandler(this.serviceNameTextBox_TextChanged);
            // 
            // serviceNameLabel
            // 
            this.serviceNameLabel.AutoSize = true;
            this.serviceNameLabel.Location = new System.Drawing.Point(15, 110);
            this.serviceNameLabel.Margin = new Padding(2, 0, 2, 0);
            this.serviceNameLabel.Name = "serviceNameLabel";
            this.serviceNameLabel.Size = new System.Drawing.Size(77, 13);
            this.serviceNameLabel.TabIndex = 11;
            this.serviceNameLabel.Text = "Service Name:";
            // 
            // dataSourceComboBox
            // 
            this.dataSourceComboBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.dataSourceComboBox.FormattingEnabled = true;
            this.dataSourceComboBox.Location = new System.Drawing.Point(89, 153);
            this.dataSourceComboBox.Margin = new Padding(2, 2, 2, 2);
            this.dataSourceComboBox.Name = "dataSourceComboBox";
            this.dataSourceComboBox.Size = new System.Drawing.Size(137, 21);
            this.dataSourceComboBox.TabIndex = 4;
            this.dataSourceComboBox.SelectedIndexChanged += new System.EventHandler(this.dataSourceComboBox_SelectedIndexChanged);
            this.dataSourceComboBox.TextChanged += new System.EventHandler(this.dataSourceComboBox_SelectedIndexChanged);
            // 
            // dataSourceLabel
            // 
            this.dataSourceLabel.AutoSize = true;
            this.dataSourceLabel.Location = new System.Drawing.Point(14, 153);
            this.dataSourceLabel.Margin = new Padding(2, 0, 2, 0);
            this.dataSourceLabel.Name = "dataSourceLabel";
            this.dataSourceLabel.Size = new System.Drawing.Size(72, 13);
            this.dataSourceLabel.TabIndex = 3;
            this.dataSourceLabel.Text = "Server Name:";
            // 
            // tnsNamesConnectionRadioButton
            // 
            this.tnsNamesConnectionRadioButton.AutoSize = true;
            this.tnsNamesConnectionRadioButton.Location = new System.Drawing.Point(4, 131);
            this.tnsNamesConnectionRadioButton.Margin = new Padding(2, 2, 2, 2);
            this.tnsNamesConnectionRadioButton.Name = "tnsNamesConnectionRadioButton";
            this.tnsNamesConnectionRadioButton.Size = new System.Drawing.Size(137, 17);
            this.tnsNamesConnectionRadioButton.TabIndex = 2;
            this.tnsNamesConnectionRadioButton.TabStop = true;
            this.tnsNamesConnectionRadioButton.Text = "TNSNames Connection";
            this.tnsNamesConnectionRadioButton.CheckedChanged += new System.EventHandler(this.tnsNamesConnectionRadioButton_CheckedChanged);
            // 
            // standardConnectionRadioButton
            // 
            this.standardConnectionRadioButton.AutoSize = true;
            this.standardConnectionRadioButton.Location = new System.Drawing.Point(5, 18);
            this.standardConnectionRadioButton.Margin = new Padding(2, 2, 2, 2);
            this.standardConnectionRadioButton.Name = "standardConnectionRadioButton";
            this.standardConnectionRadioButton.Size = new System.Drawing.Size(125, 17);
            this.standardConnectionRadioButton.TabIndex = 1;
            this.standardConnectionRadioButton.TabStop = true;
            this.standardConnectionRadioButton.Text = "Standard Connection";
            this.standardConnectionRadioButton.CheckedChanged += new System.EventHandler(this.standardConnectionRadioButton_CheckedChanged);
            // 
            // loginGroupBox
            // 
            this.loginGroupBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.loginGroupBox.Controls.Add(this.radioButtonOracleAuthentication);
            this.loginGroupBox.Controls.Add(this.radioButtonKerberosAuthentication);
            this.loginGroupBox.Controls.Add(this.savePasswordCheckBox);
            this.loginGroupBox.Controls.Add(this.passwordTextBox);
            this.loginGroupBox.Controls.Add(this.passwordLabel);
            this.loginGroupBox.Controls.Add(this.userIdTextBox);
            this.loginGroupBox.Controls.Add(this.userIdLabel);
            this.loginGroupBox.Controls.Add(this.radioButtonClientAuthentication);
            this.loginGroupBox.Controls.Add(this.radioButtonKerberosAndOracleAuthentication);
            this.loginGroupBox.Location = new System.Drawing.Point(0, 187);
            this.loginGroupBox.Margin = new Padding(2, 2, 2, 2);
            this.loginGroupBox.Name = "loginGroupBox";
            this.loginGroupBox.Padding = new Padding(2, 2, 2, 2);
            this.loginGroupBox.Size = new System.Drawing.Size(235, 183);
            this.loginGroupBox.TabIndex = 1;
            this.loginGroupBox.TabStop = false;
            this.loginGroupBox.Text = "Login information";
            // 
            // radioButtonClientAuthentication
            // 
            this.radioButtonClientAuthentication.AutoSize = true;
            this.radioButtonClientAuthentication.Location = new System.Drawing.Point(4, 63);
            this.radioButtonClientAuthentication.Margin = new Padding(2);
            this.radioButtonClientAuthentication.Name = "radioButtonClientAuthentication";
            this.radioButtonClientAuthentication.Size = new System.Drawing.Size(144, 17);
            this.radioButtonClientAuthentication.TabIndex = 3;
            this.radioButtonClientAuthentication.TabStop = true;
            this.radioButtonClientAuthentication.Text = "Use Client Authentication";
            this.radioButtonClientAuthentication.UseVisualStyleBackColor = true;
            this.radioButtonClientAuthentication.CheckedChanged += new System.EventHandler(this.radioButtonClientAuthentication_CheckedChanged);
            // 
            // radioButtonKerberosAndOracleAuthentication
            // 
            this.radioButtonKerberosAndOracleAuthentication.AutoSize = true;
            this.radioButtonKerberosAndOracleAuthentication.Location = new System.Drawing.Point(4, 86);
            this.radioButtonKerberosAndOracleAuthentication.Margin = new Padding(2, 2, 2, 2);
            this.radioButtonKerberosAndOracleAuthentication.Name = "radioButtonKerberosAndOracleAuthentication";
            this.radioButtonKerberosAndOracleAuthentication.Size = new System.Drawing.Size(203, 17);
            this.radioButtonKerberosAndOracleAuthentication.TabIndex = 4;
            this.radioButtonKerberosAndOracleAuthentication.TabStop = true;
            this.radioButtonKerberosAndOracleAuthentication.Text = "Use Kerberos && Oracle Authentication";
            this.radioButtonKerberosAndOracleAuthentication.UseVisualStyleBackColor = true;
            this.radioButtonKerberosAndOracleAuthentication.CheckedChanged += new System.EventHandler(this.radioButtonKerberosAndOracleAuthentication_CheckedChanged);
            // 
            // radioButtonOracleAuthentication
            // 
            this.radioButtonOracleAuthentication.AutoSize = true;
            this.radioButtonOracleAuthentication.Location = new System.Drawing.Point(4, 39);
            this.radioButtonOracleAuthentication.Margin = new Padding(2, 2, 2, 2);
            this.radioButtonOracleAuthentication.Name = "radioButtonOracleAuthentication";
            this.radioButtonOracleAuthentication.Size = new System.Drawing.Size(149, 17);
            this.radioButtonOracleAuthentication.TabIndex = 2;
            this.radioButtonOracleAuthentication.TabStop = true;
            this.radioButtonOracleAuthentication.Text = "Use Oracle Authentication";
            this.radioButtonOracleAuthentication.UseVisualStyleBackColor = true;
            this.radioButtonOracleAuthentication.CheckedChanged += new System.EventHandler(this.radioButtonOracleAuthentication_CheckedChanged);
            // 
            // radioButtonKerberosAuthentication
            // 
            this.radioButtonKerberosAuthentication.AutoSize = true;
            this.radioButtonKerberosAuthentication.Location = new System.Drawing.Point(4, 17);
            this.radioButtonKerberosAuthentication.Margin = new Padding(2, 2, 2, 2);
            this.radioButtonKerberosAuthentication.Name = "radioButtonKerberosAuthentication";
            this.radioButtonKerberosAuthentication.Size = new System.Drawing.Size(160, 17);
            this.radioButtonKerberosAuthentication.TabIndex = 1;
            this.radioButtonKerberosAuthentication.TabStop = true;
            this.radioButtonKerberosAuthentication.Text = "Use Kerberos Authentication";
            this.radioButtonKerberosAuthentication.UseVisualStyleBackColor = true;
            this.radioButtonKerberosAuthentication.CheckedChanged += new System.EventHandler(this.radioButtonKerberosAuthentication_CheckedChanged);
            // 
            // savePasswordCheckBox
            // 
            this.savePasswordCheckBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.savePasswordCheckBox.AutoSize = true;
            this.savePasswordCheckBox.Location = new System.Drawing.Point(89, 153);
            this.savePasswordCheckBox.Margin = new Padding(2, 2, 2, 2);
            this.savePasswordCheckBox.Name = "savePasswordCheckBox";
            this.savePasswordCheckBox.Size = new System.Drawing.Size(115, 17);
            this.savePasswordCheckBox.TabIndex = 9;
            this.savePasswordCheckBox.Text = "Save my password";
            this.savePasswordCheckBox.CheckedChanged += new System.EventHandler(this.savePasswordCheckBox_CheckedChanged);
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.passwordTextBox.Location = new System.Drawing.Point(89, 131);
            this.passwordTextBox.Margin = new Padding(2, 2, 2, 2);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.PasswordChar = '*';
            this.passwordTextBox.Size = new System.Drawing.Size(137, 20);
            this.passwordTextBox.TabIndex = 8;
            this.passwordTextBox.TextChanged += new System.EventHandler(this.passwordTextBox_TextChanged);
            // 
            // passwordLabel
            // 
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Location = new System.Drawing.Point(30, 133);
            this.passwordLabel.Margin = new Padding(2, 0, 2, 0);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Size = new System.Drawing.Size(56, 13);
            this.passwordLabel.TabIndex = 7;
            this.passwordLabel.Text = "Password:";
            // 
            // userIdTextBox
            // 
            this.userIdTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.userIdTextBox.Location = new System.Drawing.Point(89, 108);
            this.userIdTextBox.Margin = new Padding(2, 2, 2, 2);
            this.userIdTextBox.Name = "userIdTextBox";
            this.userIdTextBox.Size = new System.Drawing.Size(137, 20);
            this.userIdTextBox.TabIndex = 6;
            this.userIdTextBox.TextChanged += new System.EventHandler(this.userIdTextBox_TextChanged);
            // 
            // userIdLabel
            // 
            this.userIdLabel.AutoSize = true;
            this.userIdLabel.Location = new System.Drawing.Point(30, 110);
            this.userIdLabel.Margin = new Padding(2, 0, 2, 0);
            this.userIdLabel.Name = "userIdLabel";
            this.userIdLabel.Size = new System.Drawing.Size(46, 13);
            this.userIdLabel.TabIndex = 5;
            this.userIdLabel.Text = "User ID:";
            // 
            // OracleDataConnectionUIControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.loginGroupBox);
            this.Controls.Add(this.connectGroupBox);
            this.Margin = new Padding(0, 0, 0, 0);
            this.Name = "OracleDataConnectionUIControl";
            this.Size = new System.Drawing.Size(235, 372);
            this.connectGroupBox.ResumeLayout(false);
            this.connectGroupBox.PerformLayout();
            this.loginGroupBox.ResumeLayout(false);
            this.loginGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
