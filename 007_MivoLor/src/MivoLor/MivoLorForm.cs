/*
 * Administration window that shows whether performance counter categories exist for four
 * providers, and lets the user create or recreate them. It also launches helper tools from a
 * folder found through the registry. On load, and after each install link click, CheckAllCounters
 * asks the PerformanceCountersUtility about each category and stores the answer in the four status
 * fields. The install links pass that stored status as the force-recreate flag, so those fields
 * must be filled by an earlier check. The Visual Studio integration links get a folder from
 * checkLicense and start an executable under its tools subfolder only when a folder comes back.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Security.Principal;
using System.Windows.Forms;
using System.IO;

using JalroNia.Data.Common.Utilities;
using Microsoft.Win32;

namespace MivoLor
{
    public partial class MivoLorForm : Form
    {
        /// <summary>
        /// CheckAllCounters fills this: {0} is the provider's display name and {1} is "" or "not ",
        /// giving for example "DB2 counters are not installed."
        /// </summary>
        private string m_statusFormat = "{0} counters are {1}installed.";
        /// <summary>
        /// {0} is "Re-" when the category already exists, so a present Oracle category shows
        /// "Re-Install Oracle Counters".
        /// </summary>
        private string m_installFormat = "{0}Install {1} Counters";

        private PerformanceCountersUtility m_perfUtil;

        /// <summary>
        /// These hold the results of the last CheckAllCounters call. Each install link passes its
        /// flag as forceRecreate, so clicking the link for an existing category asks for it to be
        /// recreated.
        /// </summary>
        private bool m_db2CounterStatus;
        private bool m_oracleCounterStatus;
        private bool m_sqlServerCounterStatus;
        private bool m_sybaseCounterStatus;

        private TabControl tabControl;
        private TabPage tabPagePerformanceCounters;
        private TabPage tabPage2;
        private Button buttonClose;
        private Label labelCurrentUser;
        private LinkLabel linkLabelSybaseCountersInstall;
        private Label labelDB2CounterStatus;
        private LinkLabel linkLabelSQLServerCountersInstall;
        private Label labelOracleCounterStatus;
        private LinkLabel linkLabelOracleCountersInstall;
        private Label labelSQLServerCounterStatus;
        private LinkLabel linkLabelDB2CountersInstall;
        private Label labelSybaseCounterStatus;
        private LinkLabel linkLabelIntegrationToolInstall;
        private Label labelIntegrationToolStatus;
        private LinkLabel linkLabelHelpIntegrationInstall;
        private Label labelHelpIntegrationStatus;
        private RichTextBox richTextBoxAboutPerformanceCounters;
        private RichTextBox richTextBoxAboutVSIntegration;

        static string ADONET_VERSION = "3.5";

        public MivoLorForm()
        {
            InitializeComponent();
            m_perfUtil = new PerformanceCountersUtility();
        }

        /// <summary>
        /// Gets the category name and description by provider key. A key missing from either
        /// dictionary throws before the try block and is not caught here. Failures inside
        /// CreateCounters are shown in a message box and not rethrown, so the caller's status
        /// refresh still runs.
        /// </summary>
        private void CreateCounters(string providerName, bool forceRecreate)
        {
            string categoryName = m_perfUtil.CounterCategoryNames[providerName];
            string categoryDescription = m_perfUtil.CounterCategoryDescriptions[providerName];

            try
            {
                m_perfUtil.CreateCounters(categoryName, categoryDescription, forceRecreate);
            }
            catch (Exception e)
            {
                MessageBox.Show("Exception caught while attempting to remove or create category \"" + categoryName + "\": " + e.ToString(), "Exception caught while attempting to remove or create existing category");
            }
        }

        private void linkLabelDB2CountersInstall_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CreateCounters("JalroNia.DB2", m_db2CounterStatus);
            // Rereads every category so the labels, link texts and stored flags match the state
            // after the create attempt.
            CheckAllCounters();
        }

        private void linkLabelOracleCountersInstall_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CreateCounters("JalroNia.Oracle", m_oracleCounterStatus);
            CheckAllCounters();
        }

        private void linkLabelSQLServerCountersInstall_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CreateCounters("JalroNia.SQLServer", m_sqlServerCounterStatus);
            CheckAllCounters();
        }

        private void linkLabelSybaseCountersInstall_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CreateCounters("JalroNia.Sybase", m_sybaseCounterStatus);
            CheckAllCounters();
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void linkLabelIntegrationToolInstall_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string fileLocation = null;

            // Start the integration tool. Note, Path.GetDirectoryName() won't work here as
            // it returns the current WorkingDir path.  The setup file would be located
            // there & IntegrationTool.exe would need to be placed here as well.  We need
            // to get the LicFileLocation in the HKLM registry & that's where the IntegrationTool.exe
            // is located.
            fileLocation = checkLicense(ADONET_VERSION);
            // A null result means no registry key, no license file, or an exception that
            // checkLicense logged; in each of these cases nothing is started.
            if (fileLocation != null)
                Process.Start(fileLocation + "\\tools\\IntegrationTool.exe");
        }

        private void linkLabelHelpIntegrationInstall_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string fileLocation = null;

            fileLocation = checkLicense(ADONET_VERSION);
            if (fileLocation != null)
                Process.Start(fileLocation + "\\tools\\HelpSetup08.exe");
        }

        /// <summary>
        /// Returns the LicFileLocation value of the versioned key under HKEY_LOCAL_MACHINE, but
        /// only when a license file exists at that value joined with the file name. The file name
        /// is appended with no separator, so the stored value must already end with one. Any
        /// exception is written to License.txt in the temp folder, and null is returned.
        /// </summary>
        private static string checkLicense(string version)
        {
            string fileLocation;

            try
            {
                fileLocation = null;

                // Get the license path from the registry & check to see if the
                // license file is in that directory.
                RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\TalraRa\\Connect for ADO.NET " + version);
                if (key == null)
                    return null;
                fileLocation = key.GetValue("LicFileLocation").ToString();
                if (fileLocation == null)
                    return null;

                string licPath = fileLocation + "JalroNia.Lic";

                if (File.Exists(licPath))
                    return fileLocation;
                else
                    return null;
            }
            catch (Exception e)
            {
                string tempPath = Path.GetTempPath();
                TextWriter tw = new StreamWriter(tempPath + "\\License.txt");

                tw.WriteLine(e.ToString());

                tw.Close();
                return null;
            }
        }

        private void MivoLorForm_Load(object sender, EventArgs e)
        {
            // Get the current username in the output format DOMAIN\Username.
            string username = string.Empty;
            // When the domain name is empty, the label shows just the user name with no "DOMAIN\"
            // prefix.
            if (!string.IsNullOrEmpty(Environment.UserDomainName))
                username = Environment.UserDomainName + "\\";
            username += Environment.UserName;
            this.labelCurrentUser.Text = "Current User: " + username;

            // Fills the status fields before any install link can read them.
            CheckAllCounters();
        }

        /// <summary>
        /// Runs the same three steps for each provider: query the category, store the flag, then
        /// rewrite the status label and link text from the two format strings. The dictionary keys
        /// here must match those the install handlers pass to CreateCounters.
        /// </summary>
        private void CheckAllCounters()
        {
            m_db2CounterStatus = m_perfUtil.CheckForCounters(m_perfUtil.CounterCategoryNames["JalroNia.DB2"]);
            labelDB2CounterStatus.Text = string.Format(m_statusFormat, "DB2", m_db2CounterStatus ? "" : "not ");
            linkLabelDB2CountersInstall.Text = string.Format(m_installFormat, m_db2CounterStatus ? "Re-" : "", "DB2");

            m_oracleCounterStatus = m_perfUtil.CheckForCounters(m_perfUtil.CounterCategoryNames["JalroNia.Oracle"]);
            labelOracleCounterStatus.Text = string.Format(m_statusFormat, "Oracle", m_oracleCounterStatus ? "" : "not ");
            linkLabelOracleCountersInstall.Text = string.Format(m_installFormat, m_oracleCounterStatus ? "Re-" : "", "Oracle");

            m_sqlServerCounterStatus = m_perfUtil.CheckForCounters(m_perfUtil.CounterCategoryNames["JalroNia.SQLServer"]);
            labelSQLServerCounterStatus.Text = string.Format(m_statusFormat, "SQL Server", m_sqlServerCounterStatus ? "" : "not ");
            linkLabelSQLServerCountersInstall.Text = string.Format(m_installFormat, m_sqlServerCounterStatus ? "Re-" : "", "SQL Server");

            m_sybaseCounterStatus = m_perfUtil.CheckForCounters(m_perfUtil.CounterCategoryNames["JalroNia.Sybase"]);
            labelSybaseCounterStatus.Text = string.Format(m_statusFormat, "Sybase", m_sybaseCounterStatus ? "" : "not ");
            linkLabelSybaseCountersInstall.Text = string.Format(m_installFormat, m_sybaseCounterStatus ? "Re-" : "", "Sybase");
        }
    }
}
