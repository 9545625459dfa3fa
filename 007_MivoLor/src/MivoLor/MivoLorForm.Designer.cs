namespace MivoLor
{
    partial class MivoLorForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MivoLorForm));
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPagePerformanceCounters = new System.Windows.Forms.TabPage();
            this.richTextBoxAboutPerformanceCounters = new System.Windows.Forms.RichTextBox();
            this.labelCurrentUser = new System.Windows.Forms.Label();
            this.linkLabelSybaseCountersInstall = new System.Windows.Forms.LinkLabel();
            this.labelDB2CounterStatus = new System.Windows.Forms.Label();
            this.linkLabelSQLServerCountersInstall = new System.Windows.Forms.LinkLabel();
            this.labelOracleCounterStatus = new System.Windows.Forms.Label();
            this.linkLabelOracleCountersInstall = new System.Windows.Forms.LinkLabel();
            this.labelSQLServerCounterStatus = new System.Windows.Forms.Label();
            this.linkLabelDB2CountersInstall = new System.Windows.Forms.LinkLabel();
            this.labelSybaseCounterStatus = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.labelIntegrationToolStatus = new System.Windows.Forms.Label();
            this.linkLabelIntegrationToolInstall = new System.Windows.Forms.LinkLabel();
            this.labelHelpIntegrationStatus = new System.Windows.Forms.Label();
            this.linkLabelHelpIntegrationInstall = new System.Windows.Forms.LinkLabel();
            this.buttonClose = new System.Windows.Forms.Button();
            this.richTextBoxAboutVSIntegration = new System.Windows.Forms.RichTextBox();
            this.tabControl.SuspendLayout();
            this.tabPagePerformanceCounters.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabPagePerformanceCounters);
            this.tabControl.Controls.Add(this.tabPage2);
            this.tabControl.Location = new System.Drawing.Point(12, 12);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(461, 310);
            this.tabControl.TabIndex = 0;
            // 
            // tabPagePerformanceCounters
            // 
            this.tabPagePerformanceCounters.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.tabPagePerformanceCounters.Controls.Add(this.richTextBoxAboutPerformanceCounters);
            this.tabPagePerformanceCounters.Controls.Add(this.labelCurrentUser);
            this.tabPagePerformanceCounters.Controls.Add(this.linkLabelSybaseCountersInstall);
            this.tabPagePerformanceCounters.Controls.Add(this.labelDB2CounterStatus);
            this.tabPagePerformanceCounters.Controls.Add(this.linkLabelSQLServerCountersInstall);
            this.tabPagePerformanceCounters.Controls.Add(this.labelOracleCounterStatus);
            this.tabPagePerformanceCounters.Controls.Add(this.linkLabelOracleCountersInstall);
            this.tabPagePerformanceCounters.Controls.Add(this.labelSQLServerCounterStatus);
            this.tabPagePerformanceCounters.Controls.Add(this.linkLabelDB2CountersInstall);
            this.tabPagePerformanceCounters.Controls.Add(this.labelSybaseCounterStatus);
            this.tabPagePerformanceCounters.Location = new System.Drawing.Point(4, 22);
            this.tabPagePerformanceCounters.Name = "tabPagePerformanceCounters";
            this.tabPagePerformanceCounters.Padding = new System.Windows.Forms.Padding(3);
            this.tabPagePerformanceCounters.Size = new System.Drawing.Size(453, 284);
            this.tabPagePerformanceCounters.TabIndex = 0;
            this.tabPagePerformanceCounters.Text = "Performance Counters";
            // 
            // richTextBoxAboutPerformanceCounters
            // 
            this.richTextBoxAboutPerformanceCounters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBoxAboutPerformanceCounters.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.richTextBoxAboutPerformanceCounters.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBoxAboutPerformanceCounters.Location = new System.Drawing.Point(6, 6);
            this.richTextBoxAboutPerformanceCounters.Name = "richTextBoxAboutPerformanceCounters";
            this.richTextBoxAboutPerformanceCounters.ReadOnly = true;
            this.richTextBoxAboutPerformanceCounters.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.richTextBoxAboutPerformanceCounters.Size = new System.Drawing.Size(444, 178);
            this.richTextBoxAboutPerformanceCounters.TabIndex = 18;
            this.richTextBoxAboutPerformanceCounters.Text = resources.GetString("richTextBoxAboutPerformanceCounters.Text");
            // 
            // labelCurrentUser
            // 
            this.labelCurrentUser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelCurrentUser.AutoSize = true;
            this.labelCurrentUser.Location = new System.Drawing.Point(6, 187);
            this.labelCurrentUser.Name = "labelCurrentUser";
            this.labelCurrentUser.Size = new System.Drawing.Size(81, 13);
            this.labelCurrentUser.TabIndex = 17;
            this.labelCurrentUser.Text = "Current User: ...";
            // 
            // linkLabelSybaseCountersInstall
            // 
            this.linkLabelSybaseCountersInstall.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.linkLabelSybaseCountersInstall.AutoSize = true;
            this.linkLabelSybaseCountersInstall.Location = new System.Drawing.Point(198, 263);
            this.linkLabelSybaseCountersInstall.Name = "linkLabelSybaseCountersInstall";
            this.linkLabelSybaseCountersInstall.Size = new System.Drawing.Size(117, 13);
            this.linkLabelSybaseCountersInstall.TabIndex = 16;
            this.linkLabelSybaseCountersInstall.TabStop = true;
            this.linkLabelSybaseCountersInstall.Text = "Install Sybase Counters";
            this.linkLabelSybaseCountersInstall.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelSybaseCountersInstall_LinkClicked);
            // 
            // labelDB2CounterStatus
            // 
            this.labelDB2CounterStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelDB2CounterStatus.AutoSize = true;
            this.labelDB2CounterStatus.Location = new System.Drawing.Point(6, 206);
            this.labelDB2CounterStatus.Name = "labelDB2CounterStatus";
            this.labelDB2CounterStatus.Size = new System.Drawing.Size(153, 13);
            this.labelDB2CounterStatus.TabIndex = 9;
            this.labelDB2CounterStatus.Text = "DB2 Counters are not installed.";
            // 
            // linkLabelSQLServerCountersInstall
            // 
            this.linkLabelSQLServerCountersInstall.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.linkLabelSQLServerCountersInstall.AutoSize = true;
            this.linkLabelSQLServerCountersInstall.Location = new System.Drawing.Point(198, 244);
            this.linkLabelSQLServerCountersInstall.Name = "linkLabelSQLServerCountersInstall";
            this.linkLabelSQLServerCountersInstall.Size = new System.Drawing.Size(137, 13);
            this.linkLabelSQLServerCountersInstall.TabIndex = 15;
            this.linkLabelSQLServerCountersInstall.TabStop = true;
            this.linkLabelSQLServerCountersInstall.Text = "Install SQL Server Counters";
            this.linkLabelSQLServerCountersInstall.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelSQLServerCountersInstall_LinkClicked);
            // 
            // labelOracleCounterStatus
            // 
            this.labelOracleCounterStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelOracleCounterStatus.AutoSize = true;
            this.labelOracleCounterStatus.Location = new System.Drawing.Point(6, 225);
            this.labelOracleCounterStatus.Name = "labelOracleCounterStatus";
            this.labelOracleCounterStatus.Size = new System.Drawing.Size(160, 13);
            this.labelOracleCounterStatus.TabIndex = 10;
            this.labelOracleCounterStatus.Text = "Oracle Counters are not installed";
            // 
            // linkLabelOracleCountersInstall
            // 
            this.linkLabelOracleCountersInstall.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.linkLabelOracleCountersInstall.AutoSize = true;
            this.linkLabelOracleCountersInstall.Location = new System.Drawing.Point(198, 225);
            this.linkLabelOracleCountersInstall.Name = "linkLabelOracleCountersInstall";
            this.linkLabelOracleCountersInstall.Size = new System.Drawing.Size(113, 13);
            this.linkLabelOracleCountersInstall.TabIndex = 14;
            this.linkLabelOracleCountersInstall.TabStop = true;
            this.linkLabelOracleCountersInstall.Text = "Install Oracle Counters";
            this.linkLabelOracleCountersInstall.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelOracleCountersInstall_LinkClicked);
            // 
            // labelSQLServerCounterStatus
            // 
            this.labelSQLServerCounterStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelSQLServerCounterStatus.AutoSize = true;
            this.labelSQLServerCounterStatus.Location = new System.Drawing.Point(5, 244);
            this.labelSQLServerCounterStatus.Name = "labelSQLServerCounterStatus";
            this.labelSQLServerCounterStatus.Size = new System.Drawing.Size(187, 13);
            this.labelSQLServerCounterStatus.TabIndex = 11;
            this.labelSQLServerCounterStatus.Text = "SQL Server Counters are not installed.";
            // 
            // linkLabelDB2CountersInstall
            // 
            this.linkLabelDB2CountersInstall.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.linkLabelDB2CountersInstall.AutoSize = true;
            this.linkLabelDB2CountersInstall.Location = new System.Drawing.Point(198, 206);
            this.linkLabelDB2CountersInstall.Name = "linkLabelDB2CountersInstall";
            this.linkLabelDB2CountersInstall.Size = new System.Drawing.Size(103, 13);
            this.linkLabelDB2CountersInstall.TabIndex = 13;
            this.linkLabelDB2CountersInstall.TabStop = true;
            this.linkLabelDB2CountersInstall.Text = "Install DB2 Counters";
            this.linkLabelDB2CountersInstall.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelDB2CountersInstall_LinkClicked);
            // 
            // labelSybaseCounterStatus
            // 
            this.labelSybaseCounterStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelSybaseCounterStatus.AutoSize = true;
            this.labelSybaseCounterStatus.Location = new System.Drawing.Point(5, 263);
            this.labelSybaseCounterStatus.Name = "labelSybaseCounterStatus";
            this.labelSybaseCounterStatus.Size = new System.Drawing.Size(167, 13);
            this.labelSybaseCounterStatus.TabIndex = 12;
            this.labelSybaseCounterStatus.Text = "Sybase Counters are not installed.";
            // 
            // tabPage2
            // 
            this.tabPage2.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.tabPage2.Controls.Add(this.richTextBoxAboutVSIntegration);
            this.tabPage2.Controls.Add(this.labelIntegrationToolStatus);
            this.tabPage2.Controls.Add(this.linkLabelIntegrationToolInstall);
            this.tabPage2.Controls.Add(this.labelHelpIntegrationStatus);
            this.tabPage2.Controls.Add(this.linkLabelHelpIntegrationInstall);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(453, 284);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Visual Studio Integration";
            // 
            // labelIntegrationToolStatus
            // 
            this.labelIntegrationToolStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelIntegrationToolStatus.AutoSize = true;
            this.labelIntegrationToolStatus.Location = new System.Drawing.Point(6, 187);
            this.labelIntegrationToolStatus.Name = "labelIntegrationToolStatus";
            this.labelIntegrationToolStatus.Size = new System.Drawing.Size(99, 13);
            this.labelIntegrationToolStatus.TabIndex = 9;
            this.labelIntegrationToolStatus.Text = "Provider Integration";
            // 
            // linkLabelIntegrationToolInstall
            // 
            this.linkLabelIntegrationToolInstall.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.linkLabelIntegrationToolInstall.AutoSize = true;
            this.linkLabelIntegrationToolInstall.Location = new System.Drawing.Point(198, 187);
            this.linkLabelIntegrationToolInstall.Name = "linkLabelIntegrationToolInstall";
            this.linkLabelIntegrationToolInstall.Size = new System.Drawing.Size(127, 13);
            this.linkLabelIntegrationToolInstall.TabIndex = 13;
            this.linkLabelIntegrationToolInstall.TabStop = true;
            this.linkLabelIntegrationToolInstall.Text = "Install provider integration";
            this.linkLabelIntegrationToolInstall.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelIntegrationToolInstall_LinkClicked);
            // 
            // labelHelpIntegrationStatus
            // 
            this.labelHelpIntegrationStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelHelpIntegrationStatus.AutoSize = true;
            this.labelHelpIntegrationStatus.Location = new System.Drawing.Point(6, 206);
            this.labelHelpIntegrationStatus.Name = "labelHelpIntegrationStatus";
            this.labelHelpIntegrationStatus.Size = new System.Drawing.Size(173, 13);
            this.labelHelpIntegrationStatus.TabIndex = 10;
            this.labelHelpIntegrationStatus.Text = "Visual Studio 2008 Help Integration";
            // 
            // linkLabelHelpIntegrationInstall
            // 
            this.linkLabelHelpIntegrationInstall.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.linkLabelHelpIntegrationInstall.AutoSize = true;
            this.linkLabelHelpIntegrationInstall.Location = new System.Drawing.Point(198, 206);
            this.linkLabelHelpIntegrationInstall.Name = "linkLabelHelpIntegrationInstall";
            this.linkLabelHelpIntegrationInstall.Size = new System.Drawing.Size(173, 13);
            this.linkLabelHelpIntegrationInstall.TabIndex = 14;
            this.linkLabelHelpIntegrationInstall.TabStop = true;
            this.linkLabelHelpIntegrationInstall.Text = "Visual Studio 2008 Help Integration";
            this.linkLabelHelpIntegrationInstall.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelHelpIntegrationInstall_LinkClicked);
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.Location = new System.Drawing.Point(393, 328);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 1;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // richTextBoxAboutVSIntegration
            // 
            this.richTextBoxAboutVSIntegration.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBoxAboutVSIntegration.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.richTextBoxAboutVSIntegration.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBoxAboutVSIntegration.Location = new System.Drawing.Point(6, 6);
            this.richTextBoxAboutVSIntegration.Name = "richTextBoxAboutVSIntegration";
            this.richTextBoxAboutVSIntegration.ReadOnly = true;
            this.richTextBoxAboutVSIntegration.Size = new System.Drawing.Size(441, 178);
            this.richTextBoxAboutVSIntegration.TabIndex = 15;
            this.richTextBoxAboutVSIntegration.Text = resources.GetString("richTextBoxAboutVSIntegration.Text");
            // 
            // MivoLorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(485, 363);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.tabControl);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MivoLorForm";
            this.Text = "Connect for ADO.NET Administration Utility";
            this.Load += new System.EventHandler(this.MivoLorForm_Load);
            this.tabControl.ResumeLayout(false);
            this.tabPagePerformanceCounters.ResumeLayout(false);
            this.tabPagePerformanceCounters.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
