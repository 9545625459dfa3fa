namespace JalroNia.VisualStudio.DataTools.Wizards
{
    partial class ViewName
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelViewSchema = new System.Windows.Forms.Label();
            this.comboBoxViewSchema = new System.Windows.Forms.ComboBox();
            this.labelViewName = new System.Windows.Forms.Label();
            this.textBoxViewName = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // Description
            // 
            this.Description.Size = new System.Drawing.Size(589, 72);
            this.Description.Text = global::JalroNia.VisualStudio.DataTools.Resources.ViewNameStepDescription_Text;
            // 
            // labelViewSchema
            // 
            this.labelViewSchema.AccessibleName = "labelViewSchema";
            this.labelViewSchema.AutoSize = true;
            this.labelViewSchema.Location = new System.Drawing.Point(27, 15);
            this.labelViewSchema.Name = "labelViewSchema";
            this.labelViewSchema.Size = new System.Drawing.Size(72, 13);
            this.labelViewSchema.TabIndex = 1;
            this.labelViewSchema.Text = global::JalroNia.VisualStudio.DataTools.Resources.ViewSchema_Text;
            // 
            // comboBoxViewSchema
            // 
            this.comboBoxViewSchema.AccessibleName = "comboBoxViewSchema";
            this.comboBoxViewSchema.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxViewSchema.FormattingEnabled = true;
            this.comboBoxViewSchema.Location = new System.Drawing.Point(134, 15);
            this.comboBoxViewSchema.Name = "comboBoxViewSchema";
            this.comboBoxViewSchema.Size = new System.Drawing.Size(463, 21);
            this.comboBoxViewSchema.TabIndex = 2;
            this.comboBoxViewSchema.SelectedIndexChanged += new System.EventHandler(this.comboBoxViewSchema_SelectedIndexChanged);
            // 
            // labelViewName
            // 
            this.labelViewName.AccessibleName = "labelViewName";
            this.labelViewName.AutoSize = true;
            this.labelViewName.Location = new System.Drawing.Point(27, 50);
            this.labelViewName.Name = "labelViewName";
            this.labelViewName.Size = new System.Drawing.Size(61, 13);
            this.labelViewName.TabIndex = 3;
            this.labelViewName.Text = global::JalroNia.VisualStudio.DataTools.Resources.ViewName_Text;
            // 
            // textBoxViewName
            // 
            this.textBoxViewName.AccessibleName = "textBoxViewName";
            this.textBoxViewName.Location = new System.Drawing.Point(134, 50);
            this.textBoxViewName.Name = "textBoxViewName";
            this.textBoxViewName.Size = new System.Drawing.Size(465, 20);
            this.textBoxViewName.TabIndex = 4;
            this.textBoxViewName.TextChanged += new System.EventHandler(this.textBoxViewName_TextChanged);
            // 
            // ViewName
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelViewName);
            this.Controls.Add(this.textBoxViewName);
            this.Controls.Add(this.comboBoxViewSchema);
            this.Controls.Add(this.labelViewSchema);
            this.Size = new System.Drawing.Size(605, 387);
            this.StepDescription = global::JalroNia.VisualStudio.DataTools.Resources.ViewNameStepDescription_Text;
            this.Controls.SetChildIndex(this.labelViewSchema, 0);
            this.Controls.SetChildIndex(this.comboBoxViewSchema, 0);
            this.Controls.SetChildIndex(this.textBoxViewName, 0);
            this.Controls.SetChildIndex(this.labelViewName, 0);
            this.Controls.SetChildIndex(this.Description, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelViewSchema;
        private System.Windows.Forms.ComboBox comboBoxViewSchema;
        private System.Windows.Forms.Label labelViewName;
        private System.Windows.Forms.TextBox textBoxViewName;
    }
}
