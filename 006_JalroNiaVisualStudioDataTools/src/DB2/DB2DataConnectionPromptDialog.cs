/*
 * Asks for missing DB2 connection details. Load parses the host's connection string into a
 * properties object created on first use and fills the controls from it. If the parsed values are
 * already complete, the connection fields are locked so that only the password and save-password
 * settings can change, and Shown moves focus to the password box. Unless the dialog is cancelled,
 * FormClosing copies the fields back and replaces the connection string. Load has to run before
 * FormClosing, because it sets the completeness flag that FormClosing reads.
 */
namespace JalroNia.VisualStudio.DataTools.DB2
{
  using System;
  using System.Data.Common;
  using System.Windows.Forms;
  using Microsoft.VisualStudio.Data;

  public partial class DB2DataConnectionPromptDialog : DataConnectionPromptDialog
  {
    /// <summary>
    /// Holds the parsed and edited values from Load until FormClosing.
    /// </summary>
    private DB2ConnectionProperties m_connectionProperties;
    /// <summary>
    /// Set during Load and read by Shown, FormClosing and EnableUserIdPassword to decide what is
    /// locked, which box gets focus and which values are written back.
    /// </summary>
    private bool m_isComplete;

    public DB2DataConnectionPromptDialog()
    {
      InitializeComponent();
    }

    private DB2ConnectionProperties ConnectionProperties
    {
      get
      {
        if (this.m_connectionProperties == null)
        {
          this.m_connectionProperties = new DB2ConnectionProperties();
        }

        return this.m_connectionProperties;
      }
    }

    private void DB2DataConnectionPromptDialog_Load(object sender, EventArgs e)
    {
      string connectionString = this.ConnectionSupport.ConnectionString;
      this.ConnectionProperties.Parse(connectionString);

      this.userIDTextBox.Text = this.ConnectionProperties.UserID;
      this.passwordTextBox.Text = this.ConnectionProperties.Password;
      this.savePasswordCheckBox.Checked = this.ConnectionProperties.PersistSecurityInfo;
      this.databaseTextBox.Text = this.ConnectionProperties.DatabaseName;
      this.collectionTextBox.Text = this.ConnectionProperties.PackageCollection;
      this.hostTextBox.Text = this.ConnectionProperties.Host;
      this.portTextBox.Text = this.ConnectionProperties.Port;

      string auth = this.ConnectionProperties.AuthenticationMethod;
      // The match ignores case. Any other value, including null, selects DB2 authentication.
      if (StringComparer.InvariantCultureIgnoreCase.Equals(auth, "Kerberos"))
      {
        this.radioButtonKerberosAuthentication.Checked = true;
      }
      else
      {
        this.radioButtonDB2Authentication.Checked = true;

        // The item name and the long form both pick the same combo entry; for example "Encrypt
        // Password" selects EncryptedPassword. Any unmatched value falls back to ClearText.
        if (StringComparer.InvariantCultureIgnoreCase.Equals(auth, "EncryptedUIDPassword") ||
            StringComparer.InvariantCultureIgnoreCase.Equals(auth, "encrypt userid and password"))
        {
          this.comboBoxSecurityMechanism.SelectedItem = "EncryptedUIDPassword";
        }
        else if (StringComparer.InvariantCultureIgnoreCase.Equals(auth, "EncryptedPassword") ||
            StringComparer.InvariantCultureIgnoreCase.Equals(auth, "encrypt password"))
        {
          this.comboBoxSecurityMechanism.SelectedItem = "EncryptedPassword";
        }
        else
        {
          this.comboBoxSecurityMechanism.SelectedItem = "ClearText";
        }

      }

      // Only the password box and the save-password checkbox stay editable when this is true.
      this.m_isComplete = this.ConnectionProperties.IsComplete;
      if (this.m_isComplete)
      {
        this.hostTextBox.ReadOnly = true;
        this.portTextBox.ReadOnly = true;
        this.databaseTextBox.ReadOnly = true;
        this.collectionTextBox.ReadOnly = true;
        this.userIDTextBox.ReadOnly = true;
        this.radioButtonDB2Authentication.Enabled = false;
        this.radioButtonKerberosAuthentication.Enabled = false;
        this.comboBoxSecurityMechanism.Enabled = false;
      }
    }

    private void DB2DataConnectionPromptDialog_Shown(object sender, EventArgs e)
    {
      if (this.m_isComplete)
      {
        this.passwordTextBox.Focus();
        return;
      }

      this.hostTextBox.Focus();
    }

    private void DB2DataConnectionPromptDialog_FormClosing(object sender, FormClosingEventArgs e)
    {
      // A cancelled dialog leaves the host's connection string unchanged.
      if (this.DialogResult == DialogResult.Cancel)
      {
        return;
      }
      // When the values were complete, these fields were read-only, so only the password settings
      // below are written back.
      if (!this.m_isComplete)
      {
        this.ConnectionProperties.Host = this.hostTextBox.Text;
        this.ConnectionProperties.Port = this.portTextBox.Text;
        this.ConnectionProperties.DatabaseName = this.databaseTextBox.Text;
        this.ConnectionProperties.PackageCollection = this.collectionTextBox.Text;
        this.ConnectionProperties.UserID = this.userIDTextBox.Text;

        if (this.radioButtonKerberosAuthentication.Checked)
        {
          this.ConnectionProperties.AuthenticationMethod = "Kerberos";
        }
        else
        {
          // If nothing is selected in the combo, ClearText is stored.
          this.ConnectionProperties.AuthenticationMethod = (this.comboBoxSecurityMechanism.SelectedItem ?? "ClearText").ToString();
        }
      }

      this.ConnectionProperties.Password = this.passwordTextBox.Text;
      this.ConnectionProperties.PersistSecurityInfo = this.savePasswordCheckBox.Checked;
      // A cancelled dialog returns early above; otherwise the connection string is rewritten, after
      // every property is set.
      this.ConnectionSupport.ConnectionString = this.ConnectionProperties.ToFullString();
    }

    /// <summary>
    /// The two radio buttons share a group box, so switching between them changes the Kerberos
    /// button and raises this handler. Choosing Kerberos therefore disables the user ID and
    /// password controls. When Load checks Kerberos, this runs before the completeness flag is
    /// assigned.
    /// </summary>
    private void radioButtonKerberosAuthentication_CheckedChanged(object sender, EventArgs e)
    {
      this.EnableUserIdPassword(this.radioButtonDB2Authentication.Checked);
    }

    private void radioButtonDB2Authentication_CheckedChanged(object sender, EventArgs e)
    {
       // nothing to do
    }

    private void comboBoxSecurityMechanism_SelectedIndexChanged(object sender, EventArgs e)
    {
       // nothing to do
    }

    /// <summary>
    /// When the values were complete, the user ID box and the combo keep the locked state Load gave
    /// them, and only the password controls follow the flag.
    /// </summary>
    private void EnableUserIdPassword(bool enable)
    {
       passwordTextBox.Enabled = enable;
       savePasswordCheckBox.Enabled = enable;
       if (!this.m_isComplete)
       {
          userIDTextBox.Enabled = enable;
          comboBoxSecurityMechanism.Enabled = enable;
       }
    }
 }
}
