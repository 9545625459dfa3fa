namespace JalroNia.VisualStudio.DataTools.DB2
{
  partial class DB2DataConnectionPromptDialog
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.infoLabel = new System.Windows.Forms.Label();
      this.connectionGroupBox = new System.Windows.Forms.GroupBox();
      this.labelCollection = new System.Windows.Forms.Label();
      this.labelDatabase = new System.Windows.Forms.Label();
      this.labelPort = new System.Windows.Forms.Label();
      this.labelHost = new System.Windows.Forms.Label();
      this.collectionTextBox = new System.Windows.Forms.TextBox();
      this.databaseTextBox = new System.Windows.Forms.TextBox();
      this.portTextBox = new System.Windows.Forms.TextBox();
      this.hostTextBox = new System.Windows.Forms.TextBox();
      this.groupBoxLogin = new System.Windows.Forms.GroupBox();
      this.labelSecurity = new System.Windows.Forms.Label();
      this.comboBoxSecurityMechanism = new System.Windows.Forms.ComboBox();
      this.radioButtonDB2Authentication = new System.Windows.Forms.RadioButton();
      this.radioButtonKerberosAuthentication = new System.Windows.Forms.RadioButton();
      this.labelPassword = new System.Windows.Forms.Label();
      this.labelUserID = new System.Windows.Forms.Label();
      this.savePasswordCheckBox = new System.Windows.Forms.CheckBox();
      this.passwordTextBox = new System.Windows.Forms.TextBox();
      this.userIDTextBox = new System.Windows.Forms.TextBox();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.connectionGroupBox.SuspendLayout();
      this.groupBoxLogin.SuspendLayout();
      this.SuspendLayout();
      // 
      // infoLabel
      // 
      this.infoLabel.AutoSize = true;
      this.infoLabel.Location = new System.Drawing.Point(13, 13);
      this.infoLabel.Name = "infoLabel";
      this.infoLabel.Size = new System.Drawing.Size(278, 17);
      this.infoLabel.TabIndex = 0;
      this.infoLabel.Text = "This connection requires more information.";
      // 
      // connectionGroupBox
      // 
      this.connectionGroupBox.Controls.Add(this.labelCollection);
      this.connectionGroupBox.Controls.Add(this.labelDatabase);
      this.connectionGroupBox.Controls.Add(this.labelPort);
      this.connectionGroupBox.Controls.Add(this.labelHost);
      this.connectionGroupBox.Controls.Add(this.collectionTextBox);
      this.connectionGroupBox.Controls.Add(this.databaseTextBox);
      this.connectionGroupBox.Controls.Add(this.portTextBox);
      this.connectionGroupBox.Controls.Add(this.hostTextBox);
      this.connectionGroupBox.Location = new System.Drawing.Point(13, 34);
      this.connectionGroupBox.Name = "connectionGroupBox";
      this.connectionGroupBox.Size = new System.Drawing.Size(305, 149);
      this.connectionGroupBox.TabIndex = 1;
      this.connectionGroupBox.TabStop = false;
      this.connectionGroupBox.Text = "Connection information";
      // 
      // labelCollection
      // 
      this.labelCollection.AutoSize = true;
      this.labelCollection.Location = new System.Drawing.Point(7, 108);
      this.labelCollection.Name = "labelCollection";
      this.labelCollection.Size = new System.Drawing.Size(73, 17);
      this.labelCollection.TabIndex = 7;
      this.labelCollection.Text = "Collection:";
      // 
      // labelDatabase
      // 
      this.labelDatabase.AutoSize = true;
      this.labelDatabase.Location = new System.Drawing.Point(7, 79);
      this.labelDatabase.Name = "labelDatabase";
      this.labelDatabase.Size = new System.Drawing.Size(69, 17);
      this.labelDatabase.TabIndex = 6;
      this.labelDatabase.Text = "Database";
      // 
      // labelPort
      // 
      this.labelPort.AutoSize = true;
      this.labelPort.Location = new System.Drawing.Point(7, 50);
      this.labelPort.Name = "labelPort";
      this.labelPort.Size = new System.Drawing.Size(38, 17);
      this.labelPort.TabIndex = 5;
      this.labelPort.Text = "Port:";
      // 
      // labelHost
      // 
      this.labelHost.AutoSize = true;
      this.labelHost.Location = new System.Drawing.Point(7, 21);
      this.labelHost.Name = "labelHost";
      this.labelHost.Size = new System.Drawing.Size(41, 17);
      this.labelHost.TabIndex = 4;
      this.labelHost.Text = "Host:";
      // 
      // collectionTextBox
      // 
      this.collectionTextBox.Location = new System.Drawing.Point(106, 108);
      this.collectionTextBox.Name = "collectionTextBox";
      this.collectionTextBox.Size = new System.Drawing.Size(193, 22);
      this.collectionTextBox.TabIndex = 3;
      this.collectionTextBox.Text = "NULLID";
      // 
      // databaseTextBox
      // 
      this.databaseTextBox.Location = new System.Drawing.Point(106, 79);
      this.databaseTextBox.Name = "databaseTextBox";
      this.databaseTextBox.Size = new System.Drawing.Size(193, 22);
      this.databaseTextBox.TabIndex = 2;
      // 
      // portTextBox
      // 
      this.portTextBox.Location = new System.Drawing.Point(106, 50);
      this.portTextBox.Name = "portTextBox";
      this.portTextBox.Size = new System.Drawing.Size(193, 22);
      this.portTextBox.TabIndex = 1;
      this.portTextBox.Text = "446";
      // 
      // hostTextBox
      // 
      this.hostTextBox.Location = new System.Drawing.Point(106, 21);
      this.hostTextBox.Name = "hostTextBox";
      this.hostTextBox.Size = new System.Drawing.Size(193, 22);
      this.hostTextBox.TabIndex = 0;
      // 
      // groupBoxLogin
      // 
      this.groupBoxLogin.Controls.Add(this.labelSecurity);
      this.groupBoxLogin.Controls.Add(this.comboBoxSecurityMechanism);
      this.groupBoxLogin.Controls.Add(this.radioButtonDB2Authentication);
      this.groupBoxLogin.Controls.Add(this.radioButtonKerberosAuthentication);
      this.groupBoxLogin.Controls.Add(this.labelPassword);
      this.groupBoxLogin.Controls.Add(this.labelUserID);
      this.groupBoxLogin.Controls.Add(this.savePasswordCheckBox);
      this.groupBoxLogin.Controls.Add(this.passwordTextBox);
      this.groupBoxLogin.Controls.Add(this.userIDTextBox);
      this.groupBoxLogin.Location = new System.Drawing.Point(13, 190);
      this.groupBoxLogin.Name = "groupBoxLogin";
      this.groupBoxLogin.Size = new System.Drawing.Size(305, 192);
      this.groupBoxLogin.TabIndex = 2;
      this.groupBoxLogin.TabStop = false;
      this.groupBoxLogin.Text = "Login information";
      // 
      // labelSecurity
      // 
      this.labelSecurity.AutoSize = true;
      this.labelSecurity.Location = new System.Drawing.Point(21, 134);
      this.labelSecurity.Name = "labelSecurity";
      this.labelSecurity.Size = new System.Drawing.Size(63, 17);
      this.labelSecurity.TabIndex = 8;
      this.labelSecurity.Text = "Security:";
      // 
      // comboBoxSecurityMechanism
      // 
      this.comboBoxSecurityMechanism.FormattingEnabled = true;
      this.comboBoxSecurityMechanism.Items.AddRange(new object[] {
            "ClearText",
            "EncryptedPassword",
            "EncryptedUIDPassword"});
      this.comboBoxSecurityMechanism.Location = new System.Drawing.Point(106, 131);
      this.comboBoxSecurityMechanism.Name = "comboBoxSecurityMechanism";
      this.comboBoxSecurityMechanism.Size = new System.Drawing.Size(193, 24);
      this.comboBoxSecurityMechanism.TabIndex = 7;
      this.comboBoxSecurityMechanism.SelectedIndexChanged += new System.EventHandler(this.comboBoxSecurityMechanism_SelectedIndexChanged);
      // 
      // radioButtonDB2Authentication
      // 
      this.radioButtonDB2Authentication.AutoSize = true;
      this.radioButtonDB2Authentication.Location = new System.Drawing.Point(6, 48);
      this.radioButtonDB2Authentication.Name = "radioButtonDB2Authentication";
      this.radioButtonDB2Authentication.Size = new System.Drawing.Size(179, 21);
      this.radioButtonDB2Authentication.TabIndex = 6;
      this.radioButtonDB2Authentication.TabStop = true;
      this.radioButtonDB2Authentication.Text = "Use DB2 Authentication";
      this.radioButtonDB2Authentication.UseVisualStyleBackColor = true;
      this.radioButtonDB2Authentication.CheckedChanged += new System.EventHandler(this.radioButtonDB2Authentication_CheckedChanged);
      // 
      // radioButtonKerberosAuthentication
      // 
      this.radioButtonKerberosAuthentication.AutoSize = true;
      this.radioButtonKerberosAuthentication.Location = new System.Drawing.Point(6, 21);
      this.radioButtonKerberosAuthentication.Name = "radioButtonKerberosAuthentication";
      this.radioButtonKerberosAuthentication.Size = new System.Drawing.Size(210, 21);
      this.radioButtonKerberosAuthentication.TabIndex = 5;
      this.radioButtonKerberosAuthentication.TabStop = true;
      this.radioButtonKerberosAuthentication.Text = "Use Kerberos Authentication";
      this.radioButtonKerberosAuthentication.UseVisualStyleBackColor = true;
      this.radioButtonKerberosAuthentication.CheckedChanged += new System.EventHandler(this.radioButtonKerberosAuthentication_CheckedChanged);
      // 
      // labelPassword
      // 
      this.labelPassword.AutoSize = true;
      this.labelPassword.Location = new System.Drawing.Point(21, 106);
      this.labelPassword.Name = "labelPassword";
      this.labelPassword.Size = new System.Drawing.Size(73, 17);
      this.labelPassword.TabIndex = 4;
      this.labelPassword.Text = "Password:";
      // 
      // labelUserID
      // 
      this.labelUserID.AutoSize = true;
      this.labelUserID.Location = new System.Drawing.Point(21, 78);
      this.labelUserID.Name = "labelUserID";
      this.labelUserID.Size = new System.Drawing.Size(59, 17);
      this.labelUserID.TabIndex = 3;
      this.labelUserID.Text = "User ID:";
      // 
      // savePasswordCheckBox
      // 
      this.savePasswordCheckBox.AutoSize = true;
      this.savePasswordCheckBox.Location = new System.Drawing.Point(106, 161);
      this.savePasswordCheckBox.Name = "savePasswordCheckBox";
      this.savePasswordCheckBox.Size = new System.Drawing.Size(148, 21);
      this.savePasswordCheckBox.TabIndex = 2;
      this.savePasswordCheckBox.Text = "Save my password";
      this.savePasswordCheckBox.UseVisualStyleBackColor = true;
      // 
      // passwordTextBox
      // 
      this.passwordTextBox.Location = new System.Drawing.Point(106, 103);
      this.passwordTextBox.Name = "passwordTextBox";
      this.passwordTextBox.PasswordChar = '*';
      this.passwordTextBox.Size = new System.Drawing.Size(193, 22);
      this.passwordTextBox.TabIndex = 1;
      // 
      // userIDTextBox
      // 
      this.userIDTextBox.Location = new System.Drawing.Point(106, 75);
      this.userIDTextBox.Name = "userIDTextBox";
      this.userIDTextBox.Size = new System.Drawing.Size(193, 22);
      this.userIDTextBox.TabIndex = 0;
      // 
      // buttonOK
      // 
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Location = new System.Drawing.Point(111, 388);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 23);
      this.buttonOK.TabIndex = 3;
      this.buttonOK.Text = "OK";
      this.buttonOK.UseVisualStyleBackColor = true;
      // 
      // buttonCancel
      // 
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Location = new System.Drawing.Point(192, 388);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 4;
      this.buttonCancel.Text = "Cancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      // 
      // DB2DataConnectionPromptDialog
      // 
      this.AcceptButton = this.buttonOK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(330, 421);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.groupBoxLogin);
      this.Controls.Add(this.connectionGroupBox);
      this.Controls.Add(this.infoLabel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "DB2DataConnectionPromptDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Connect to DB2";
      this.Shown += new System.EventHandler(this.DB2DataConnectionPromptDialog_Shown);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DB2DataConnectionPromptDialog_FormClosing);
      this.Load += new System.EventHandler(this.DB2DataConnectionPromptDialog_Load);
      this.connectionGroupBox.ResumeLayout(false);
      this.connectionGroupBox.PerformLayout();
      this.groupBoxLogin.ResumeLayout(false);
      this.groupBoxLogin.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Label infoLabel;
    private System.Windows.Forms.GroupBox connectionGroupBox;
    private System.Windows.Forms.TextBox collectionTextBox;
    private System.Windows.Forms.TextBox databaseTextBox;
    private System.Windows.Forms.TextBox portTextBox;
    private System.Windows.Forms.TextBox hostTextBox;
    private System.Windows.Forms.Label labelCollection;
    private System.Windows.Forms.Label labelDatabase;
    private System.Windows.Forms.Label labelPort;
    private System.Windows.Forms.Label labelHost;
    private System.Windows.Forms.GroupBox groupBoxLogin;
    private System.Windows.Forms.CheckBox savePasswordCheckBox;
    private System.Windows.Forms.TextBox passwordTextBox;
    private System.Windows.Forms.TextBox userIDTextBox;
    private System.Windows.Forms.Label labelPassword;
    private System.Windows.Forms.Label labelUserID;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Label labelSecurity;
    private System.Windows.Forms.ComboBox comboBoxSecurityMechanism;
    private System.Windows.Forms.RadioButton radioButtonDB2Authentication;
    private System.Windows.Forms.RadioButton radioButtonKerberosAuthentication;
  }
}
