/*
 * A Windows Forms dialog that asks the user for the parts of an Oracle connection string that are
 * still missing. On Load it parses ConnectionSupport.ConnectionString into an
 * OracleConnectionProperties object that is created on first use, fills the server list and sets
 * every control from it. The radio-button handlers switch between host/port/SID/service-name entry
 * and a TNSNames server combo. When the dialog closes through OK, FormClosing copies the control
 * values back and stores the rebuilt string in ConnectionSupport.ConnectionString. If the parsed
 * string was already complete, the connection and user fields are locked and only the password and
 * save-password values are written back.
 */
#region

using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualStudio.Data;
using StringComparer = System.StringComparer;

#endregion

namespace JalroNia.VisualStudio.DataTools.Oracle
{
    /// <summary>
    /// Library version of the Oracle Data Connection Prompt.
    /// </summary>
    public class OracleDataConnectionPromptDialog : Microsoft.VisualStudio.Data.DataConnectionPromptDialog
    {
        OracleConnectionProperties m_connectionProperties;
        /// <summary>
        /// Set once in Load from the parsed properties. When true, the connection and
        /// authentication controls are locked, Shown focuses the password, FormClosing writes only
        /// the password and persist flag, and EnableUserIdPassword leaves the user ID box alone.
        /// </summary>
        bool m_isComplete;

        private IContainer components;
        private Label label1;
        private Label userIdLabel;
        private TextBox userIdTextBox;
        private Label passwordLabel;
        private TextBox passwordTextBox;
        private Button okButton;
        private Button cancelButton;
        private GroupBox connectGroupBox;
        private RadioButton standardConnectionRadioButton;
        private TextBox serviceNameTextBox;
        private TextBox sidTextBox;
        private TextBox portTextBox;
        private Label label5;
        private Label label4;
        private Label label3;
        private TextBox hostTextBox;
        private Label label2;
        private Label label6;
        private RadioButton tnsNamesRadioButton;
        private CheckBox savePasswordCheckBox;
        private ComboBox dataSourceComboBox;
        private GroupBox groupBoxLogin;
        private RadioButton radioButtonKerberosAndOracleAuthentication;
        private RadioButton radioButtonOracleAuthentication;
        private RadioButton radioButtonKerberos;

        public OracleDataConnectionPromptDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The connection properties that holds the connection string value.
        /// </summary>
        OracleConnectionProperties ConnectionProperties
        {
            get
            {
                if (m_connectionProperties == null)
                {
                    m_connectionProperties = new OracleConnectionProperties();
                }
                return m_connectionProperties;
            }
        }

        private void OracleDataConnectionPromptDialog_Load(object sender, EventArgs e)
        {
            var connectionString = ConnectionSupport.ConnectionString;
            ConnectionProperties.Parse(connectionString);

            // Get the various data source 
            // Try mapping the data sources to the TNSNames	
            DataTable dtDataSources;
            // Reads the field directly, which is safe because the ConnectionProperties getter
            // called on the line before has already created it.
            dtDataSources = m_connectionProperties.GetDataSources();
            if (dtDataSources != null)
            {
                foreach (DataRow dr in dtDataSources.Rows)
                {
                    dataSourceComboBox.Items.Add(dr["ServerName"]);
                }
            }
            userIdTextBox.Text = ConnectionProperties.UserID;
            passwordTextBox.Text = ConnectionProperties.Password;
            savePasswordCheckBox.Checked = ConnectionProperties.PersistSecurityInfo;

            m_isComplete = ConnectionProperties.IsComplete;

            // A string without a Data Source key selects standard host/port mode, and one with
            // that key selects TNSNames mode.
            if (!ConnectionProperties.IsStringValueSet("Data Source"))
            {
                // Standard connection	
                standardConnectionRadioButton.Checked = true;
            }
            else
            {
                // TNSNames connection	
                tnsNamesRadioButton.Checked = true;
            }
            // Both handlers are called directly because setting Checked raises CheckedChanged only
            // when the value actually changes. These calls make sure each control group gets its
            // read-only or enabled state and its text either way.
            standardConnectionRadioButton_CheckedChanged(sender, e);
            tnsNamesRadioButton_CheckedChanged(sender, e);

            // The match ignores case. Any other value, including an empty one, selects plain
            // Oracle authentication.
            var authMethod = ConnectionProperties.AuthenticationMethod;
            if (StringComparer.InvariantCultureIgnoreCase.Equals(authMethod, "Kerberos"))
            {
                radioButtonKerberos.Checked = true;
            }
            else if (StringComparer.InvariantCultureIgnoreCase.Equals(authMethod, "KerberosUserIdPassword"))
            {
                radioButtonKerberosAndOracleAuthentication.Checked = true;
            }
            else
            {
                radioButtonOracleAuthentication.Checked = true;
            }

            // The locking runs after the mode handlers have filled the text boxes, so a complete
            // string still shows its parsed values, just read-only.
            if (m_isComplete)
            {
                hostTextBox.ReadOnly = true;
                portTextBox.ReadOnly = true;
                sidTextBox.ReadOnly = true;
                serviceNameTextBox.ReadOnly = true;
                dataSourceComboBox.Enabled = false;
                tnsNamesRadioButton.Enabled = false;
                standardConnectionRadioButton.Enabled = false;
                radioButtonKerberos.Enabled = false;
                radioButtonKerberosAndOracleAuthentication.Enabled = false;
                radioButtonOracleAuthentication.Enabled = false;
                userIdTextBox.ReadOnly = true;
            }
        }

        private void OracleDataConnectionPromptDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // OK and Cancel set DialogResult through their button properties. Closing any other
            // way than OK leaves the connection string untouched.
            if (DialogResult != DialogResult.OK)
            {
                return;
            }

            if (!m_isComplete)
            {
                // Both modes' fields are written every time. The radio handlers clear the fields
                // of whichever mode is not selected, so in TNSNames mode Host, Port, SID and
                // ServiceName are all set to empty strings here, and in standard mode DataSource
                // is.
                ConnectionProperties.DataSource = dataSourceComboBox.Text;
                ConnectionProperties.Host = hostTextBox.Text;
                ConnectionProperties.Port = portTextBox.Text;
                ConnectionProperties.SID = sidTextBox.Text;
                ConnectionProperties.ServiceName = serviceNameTextBox.Text;
                ConnectionProperties.UserID = userIdTextBox.Text;

                if (radioButtonKerberos.Checked)
                {
                    ConnectionProperties.AuthenticationMethod = "Kerberos";
                }
                else if (radioButtonKerberosAndOracleAuthentication.Checked)
                {
                    ConnectionProperties.AuthenticationMethod = "KerberosUserIdPassword";
                }
                else
                {
                    ConnectionProperties.AuthenticationMethod = "UserIdPassword";
                }
            }

            // These two values are written even when m_isComplete is true, which is why they are
            // the only controls Load leaves editable.
            ConnectionProperties.Password = passwordTextBox.Text;
            ConnectionProperties.PersistSecurityInfo = savePasswordCheckBox.Checked;
            // This runs only when the dialog is closed through OK.
            ConnectionSupport.ConnectionString = ((DataConnectionProperties)ConnectionProperties).ToFullString();
        }

        private void standardConnectionRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            hostTextBox.ReadOnly = !standardConnectionRadioButton.Checked;
            sidTextBox.ReadOnly = !standardConnectionRadioButton.Checked;
            portTextBox.ReadOnly = !standardConnectionRadioButton.Checked;
            serviceNameTextBox.ReadOnly = !standardConnectionRadioButton.Checked;

            // Clearing the text of the unselected mode is what makes FormClosing write empty
            // values for it. Switching back restores the parsed values, because FormClosing is the
            // only place that changes ConnectionProperties.
            if (!standardConnectionRadioButton.Checked)
            {
                hostTextBox.Text = "";
                portTextBox.Text = "";
                sidTextBox.Text = "";
                serviceNameTextBox.Text = "";
            }
            else
            {
                hostTextBox.Text = ConnectionProperties.Host;
                portTextBox.Text = ConnectionProperties.Port;
                sidTextBox.Text = ConnectionProperties.SID;
                serviceNameTextBox.Text = ConnectionProperties.ServiceName;
            }
        }

        private void tnsNamesRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The combo is disabled rather than made read-only, so its text is cleared and
            // restored the same way as the host fields.
            dataSourceComboBox.Enabled = tnsNamesRadioButton.Checked;

            if (!tnsNamesRadioButton.Checked)
            {
                dataSourceComboBox.Text = "";
            }
            else
            {
                dataSourceComboBox.Text = ConnectionProperties.DataSource;
            }
        }

        /// <summary>
        /// This handler and the one below keep SID and service name mutually exclusive. A SID
        /// containing more than whitespace disables the service-name box, and a blank SID enables
        /// it again.
        /// </summary>
        private void sidTextBox_TextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(sidTextBox.Text.Trim()))
            {
                serviceNameTextBox.Enabled = true;
            }
            else
            {
                serviceNameTextBox.Enabled = false;
            }
        }

        private void serviceNameTextBox_TextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(serviceNameTextBox.Text.Trim()))
            {
                sidTextBox.Enabled = true;
            }
            else
            {
                sidTextBox.Enabled = false;
            }
        }

        /// <summary>
        /// Sets the focus on the appropriate control when the dialog box is first shown, based on value of m_isComplete
        /// </summary>
        private void OracleDataConnectionPromptDialog_Shown(object sender, EventArgs e)
        {
            if (m_isComplete)
            {
                passwordTextBox.Focus();
                return;
            }
            // A blank server name, such as in standard mode, sends focus to the host box.
            // Otherwise focus goes to the TNSNames combo.
            if (string.IsNullOrEmpty(dataSourceComboBox.Text.Trim()))
            {
                hostTextBox.Focus();
            }
            else
            {
                dataSourceComboBox.Focus();
            }
        }

        private void radioButtonKerberos_CheckedChanged(object sender, EventArgs e)
        {
            // Kerberos alone needs no user ID or password, so those controls are disabled.
            // Choosing either of the other two options unchecks this button and raises this
            // handler again, which re-enables them. That is why the other two handlers can stay
            // empty.
            EnableUserIdPassword(!radioButtonKerberos.Checked);
        }

        private void radioButtonOracleAuthentication_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void radioButtonKerberosAndOracleAuthentication_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void EnableUserIdPassword(bool enable)
        {
            passwordTextBox.Enabled = enable;
            savePasswordCheckBox.Enabled = enable;

            // When the string is complete, the user ID box stays as Load left it, enabled but
            // read-only.
            if (!m_isComplete)
            {
                userIdTextBox.Enabled = enable;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is never assigned in InitializeComponent, so this branch disposes nothing
            // unless something else sets it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and positions the two group boxes and their controls. It also wires the Load,
        /// Shown and FormClosing handlers and the CheckedChanged and TextChanged handlers that the
        /// logic above relies on.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.userIdLabel = new Label();
            this.userIdTextBox = new TextBox();
            this.passwordLabel = new Label();
            this.passwordTextBox = new TextBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.connectGroupBox = new GroupBox();
            this.dataSourceComboBox = new ComboBox();
            this.label6 = new Label();
            this.tnsNamesRadioButton = new RadioButton();
            this.serviceNameTextBox = new TextBox();
            this.sidTextBox = new TextBox();
            this.portTextBox = new TextBox();
            this.label5 = new Label();
            this.label4 = new Label();
            this.label3 = new Label();
            this.hostTextBox = new TextBox();
            this.label2 = new Label();
            this.standardConnectionRadioButton = new RadioButton();
            this.savePasswordCheckBox = new CheckBox();
            this.groupBoxLogin = new GroupBox();
            this.radioButtonKerberos = new RadioButton();
            this.radioButtonOracleAuthentication = new RadioButton();
            this.radioButtonKerberosAndOracleAuthentication = new RadioButton();
            this.connectGroupBox.SuspendLayout();
            this.groupBoxLogin.SuspendLayout();
            this.SuspendLayout();
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new Point(16, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(278, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "This connection requires more information.";
            //
            // userIdLabel
            //
            this.userIdLabel.AutoSize = true;
            this.userIdLabel.Location = new Point(55, 105);
            this.userIdLabel.Name = "userIdLabel";
            this.userIdLabel.Size = new Size(59, 17);
            this.userIdLabel.TabIndex = 4;
            this.userIdLabel.Text = "User ID:";
            //
            // userIdTextBox
            //
            this.userIdTextBox.Location = new Point(159, 102);
            this.userIdTextBox.Name = "userIdTextBox";
            this.userIdTextBox.Size = new Size(140, 22);
            this.userIdTextBox.TabIndex = 5;
            //
            // passwordLabel
            //
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Location = new Point(55, 130);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Size = new Size(73, 17);
            this.passwordLabel.TabIndex = 6;
            this.passwordLabel.Text = "Password:";
            //
            // passwordTextBox
            //
            this.passwordTextBox.Location = new Point(159, 130);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.PasswordChar = '*';
            this.passwordTextBox.Size = new Size(140, 22);
            this.passwordTextBox.TabIndex = 7;
            //
            // okButton
            //
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(106, 455);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 25);
            this.okButton.TabIndex = 4;
            this.okButton.Text = "OK";
            //
            // cancelButton
            //
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(187, 455);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 25);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "Cancel";
            //
            // connectGroupBox
            //
            this.connectGroupBox.Controls.Add(this.dataSourceComboBox);
            this.connectGroupBox.Controls.Add(this.label6);
            this.connectGroupBox.Controls.Add(this.tnsNamesRadioButton);
            this.connectGroupBox.Controls.Add(this.serviceNameTextBox);
            this.connectGroupBox.Controls.Add(this.sidTextBox);
            this.connectGroupBox.Controls.Add(this.portTextBox);
            this.connectGroupBox.Controls.Add(this.label5);
            this.connectGroupBox.Controls.Add(this.label4);
            this.connectGroupBox.Controls.Add(this.label3);
            this.connectGroupBox.Controls.Add(this.hostTextBox);
            this.connectGroupBox.Controls.Add(this.label2);
            this.connectGroupBox.Controls.Add(this.standardConnectionRadioButton);
            this.connectGroupBox.Location = new Point(12, 32);
            this.connectGroupBox.Name = "connectGroupBox";
            this.connectGroupBox.Size = new Size(308, 230);
            this.connectGroupBox.TabIndex = 1;
            this.connectGroupBox.TabStop = false;
            this.connectGroupBox.Text = "Connection information";
            //
            // dataSourceComboBox
            //
            this.dataSourceComboBox.FormattingEnabled = true;
            this.dataSourceComboBox.Location = new Point(162, 198);
            this.dataSourceComboBox.Name = "dataSourceComboBox";
            this.dataSourceComboBox.Size = new Size(140, 24);
            this.dataSourceComboBox.TabIndex = 4;
            //
            // label6
            //
            this.label6.AutoSize = true;
            this.label6.Location = new Point(16, 201);
            this.label6.Name = "label6";
            this.label6.Size = new Size(95, 17);
            this.label6.TabIndex = 3;
            this.label6.Text = "Server Name:";
            //
            // tnsNamesRadioButton
            //
            this.tnsNamesRadioButton.AutoSize = true;
            this.tnsNamesRadioButton.Location = new Point(7, 172);
            this.tnsNamesRadioButton.Name = "tnsNamesRadioButton";
            this.tnsNamesRadioButton.Size = new Size(176, 21);
            this.tnsNamesRadioButton.TabIndex = 2;
            this.tnsNamesRadioButton.Text = "TNSNames Connection";
            this.tnsNamesRadioButton.CheckedChanged += new EventHandler(this.tnsNamesRadioButton_CheckedChanged);
            //
            // serviceNameTextBox
            //
            this.serviceNameTextBox.Location = new Point(162, 139);
            this.serviceNameTextBox.Name = "serviceNameTextBox";
            this.serviceNameTextBox.Size = new Size(140, 22);
            this.serviceNameTextBox.TabIndex = 12;
            this.serviceNameTextBox.TextChanged += new EventHandler(this.serviceNameTextBox_TextChanged);
            //
            // sidTextBox
            //
            this.sidTextBox.Location = new Point(162, 109);
            this.sidTextBox.Name = "sidTextBox";
            this.sidTextBox.Size = new Size(140, 22);
            this.sidTextBox.TabIndex = 10;
            this.sidTextBox.TextChanged += new EventHandler(this.sidTextBox_TextChanged);
            //
            // portTextBox
            //
            this.portTextBox.Location = new Point(162, 78);
            this.portTextBox.Name = "portTextBox";
            this.portTextBox.Size = new Size(140, 22);
            this.portTextBox.TabIndex = 8;
            //
            // label5
            //
            this.label5.AutoSize = true;
            this.label5.Location = new Point(16, 142);
            this.label5.Name = "label5";
            this.label5.Size = new Size(100, 17);
            this.label5.TabIndex = 11;
            this.label5.Text = "Service Name:";
            //
            // label4
            //
            this.label4.AutoSize = true;
            this.label4.Location = new Point(16, 112);
            this.label4.Name = "label4";
            this.label4.Size = new Size(34, 17);
            this.label4.TabIndex = 9;
            this.label4.Text = "SID:";
            //
            // label3
            //
            this.label3.AutoSize = true;
            this.label3.Location = new Point(16, 81);
            this.label3.Name = "label3";
            this.label3.Size = new Size(38, 17);
            this.label3.TabIndex = 7;
            this.label3.Text = "Port:";
            //
            // hostTextBox
            //
            this.hostTextBox.Location = new Point(162, 47);
            this.hostTextBox.Name = "hostTextBox";
            this.hostTextBox.Size = new Size(140, 22);
            this.hostTextBox.TabIndex = 6;
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new Point(16, 52);
            this.label2.Name = "label2";
            this.label2.Size = new Size(37, 17);
            this.label2.TabIndex = 5;
            this.label2.Text = "Host";
            //
            // standardConnectionRadioButton
            //
            this.standardConnectionRadioButton.AutoSize = true;
            this.standardConnectionRadioButton.Location = new Point(7, 22);
            this.standardConnectionRadioButton.Name = "standardConnectionRadioButton";
            this.standardConnectionRadioButton.Size = new Size(162, 21);
            this.standardConnectionRadioButton.TabIndex = 1;
            this.standardConnectionRadioButton.Text = "Standard Connection";
            this.standardConnectionRadioButton.CheckedChanged += new EventHandler(this.standardConnectionRadioButton_CheckedChanged);
            //
            // savePasswordCheckBox
            //
            this.savePasswordCheckBox.AutoSize = true;
            this.savePasswordCheckBox.Location = new Point(132, 157);
            this.savePasswordCheckBox.Name = "savePasswordCheckBox";
            this.savePasswordCheckBox.Size = new Size(148, 21);
            this.savePasswordCheckBox.TabIndex = 8;
            this.savePasswordCheckBox.Text = "Save my password";
            //
            // groupBoxLogin
            //
            this.groupBoxLogin.Controls.Add(this.radioButtonKerberosAndOracleAuthentication);
            this.groupBoxLogin.Controls.Add(this.radioButtonOracleAuthentication);
            this.groupBoxLogin.Controls.Add(this.radioButtonKerberos);
            this.groupBoxLogin.Controls.Add(this.savePasswordCheckBox);
            this.groupBoxLogin.Controls.Add(this.passwordTextBox);
            this.groupBoxLogin.Controls.Add(this.passwordLabel);
            this.groupBoxLogin.Controls.Add(this.userIdTextBox);
            this.groupBoxLogin.Controls.Add(this.userIdLabel);
            this.groupBoxLogin.Location = new Point(14, 265);
            this.groupBoxLogin.Name = "groupBoxLogin";
            this.groupBoxLogin.Size = new Size(305, 184);
            this.groupBoxLogin.TabIndex = 2;
            this.groupBoxLogin.TabStop = false;
            this.groupBoxLogin.Text = "Login information";
            //
            // radioButtonKerberos
            //
            this.radioButtonKerberos.AutoSize = true;
            this.radioButtonKerberos.Location = new Point(4, 21);
            this.radioButtonKerberos.Name = "radioButtonKerberos";
            this.radioButtonKerberos.Size = new Size(210, 21);
            this.radioButtonKerberos.TabIndex = 1;
            this.radioButtonKerberos.TabStop = true;
            this.radioButtonKerberos.Text = "Use Kerberos Authentication";
            this.radioButtonKerberos.UseVisualStyleBackColor = true;
            this.radioButtonKerberos.CheckedChanged += new EventHandler(this.radioButtonKerberos_CheckedChanged);
            //
            // radioButtonOracleAuthentication
            //
            this.radioButtonOracleAuthentication.AutoSize = true;
            this.radioButtonOracleAuthentication.Location = new Point(4, 48);
            this.radioButtonOracleAuthentication.Name = "radioButtonOracleAuthentication";
            this.radioButtonOracleAuthentication.Size = new Size(194, 21);
            this.radioButtonOracleAuthentication.TabIndex = 2;
            this.radioButtonOracleAuthentication.TabStop = true;
            this.radioButtonOracleAuthentication.Text = "Use Oracle Authentication";
            this.radioButtonOracleAuthentication.UseVisualStyleBackColor = true;
            this.radioButtonOracleAuthentication.CheckedChanged += new EventHandler(this.radioButtonOracleAuthentication_CheckedChanged);
            //
            // radioButtonKerberosAndOracleAuthentication
            //
            this.radioButtonKerberosAndOracleAuthentication.AutoSize = true;
            this.radioButtonKerberosAndOracleAuthentication.Location = new Point(4, 75);
            this.radioButtonKerberosAndOracleAuthentication.Name = "radioButtonKerberosAndOracleAuthentication";
            this.radioButtonKerberosAndOracleAuthentication.Size = new Size(269, 21);
            this.radioButtonKerberosAndOracleAuthentication.TabIndex = 3;
            this.radioButtonKerberosAndOracleAuthentication.TabStop = true;
            this.radioButtonKerberosAndOracleAuthentication.Text = "Use Kerberos && Oracle Authentication";
            this.radioButtonKerberosAndOracleAuthentication.UseVisualStyleBackColor = true;
            this.radioButtonKerberosAndOracleAuthentication.CheckedChanged += new EventHandler(this.radioButtonKerberosAndOracleAuthentication_CheckedChanged);
            //
            // OracleDataConnectionPromptDialog
            //
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(332, 487);
            this.Controls.Add(this.groupBoxLogin);
            this.Controls.Add(this.connectGroupBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OracleDataConnectionPromptDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Connect to Oracle";
            this.Shown += new EventHandler(this.OracleDataConnectionPromptDialog_Shown);
            this.FormClosing += new FormClosingEventHandler(this.OracleDataConnectionPromptDialog_FormClosing);
            this.Load += new EventHandler(this.OracleDataConnectionPromptDialog_Load);
            this.connectGroupBox.ResumeLayout(false);
            this.connectGroupBox.PerformLayout();
            this.groupBoxLogin.ResumeLayout(false);
            this.groupBoxLogin.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
