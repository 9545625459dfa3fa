using System;
using System.Windows.Forms;
using Microsoft.VisualStudio.Data;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;

namespace JalroNia.VisualStudio.DataTools.Wizards
{
    partial class AddColumn
    {
        #region Fields
        private static int count = 1;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelTableName;
        private System.Windows.Forms.ListBox listBoxColumn;
        private System.Windows.Forms.Label labelDataType;
        private System.Windows.Forms.ComboBox comboDataType;
        private System.Windows.Forms.Label labelColName;
        private System.Windows.Forms.TextBox txtColName;
        private System.Windows.Forms.GroupBox grpBoxDataTypeDesc;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Label labeldatatypedesc;
        private System.Windows.Forms.Label tableName;
        private System.Windows.Forms.GroupBox grpBoxDataTypeOption;
        private System.Windows.Forms.Label labelLength;
        private System.Windows.Forms.CheckBox checkBoxAllowNull;
        private System.Windows.Forms.TextBox textBoxLength;
        private System.Windows.Forms.TextBox textBoxTableName;
        private System.Windows.Forms.TextBox textBoxScale;
        private System.Windows.Forms.Label labelScale;
        private System.Windows.Forms.GroupBox groupBoxColumns;
        private System.Windows.Forms.GroupBox groupBoxColumn;
        private System.Windows.Forms.TextBox textBoxDefault;
        private System.Windows.Forms.Label labelDefault;
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.labelTableName = new System.Windows.Forms.Label();
            this.listBoxColumn = new System.Windows.Forms.ListBox();
            this.labelDataType = new System.Windows.Forms.Label();
            this.comboDataType = new System.Windows.Forms.ComboBox();
            this.labelColName = new System.Windows.Forms.Label();
            this.txtColName = new System.Windows.Forms.TextBox();
            this.grpBoxDataTypeDesc = new System.Windows.Forms.GroupBox();
            this.labeldatatypedesc = new System.Windows.Forms.Label();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.tableName = new System.Windows.Forms.Label();
            this.grpBoxDataTypeOption = new System.Windows.Forms.GroupBox();
            this.textBoxScale = new System.Windows.Forms.TextBox();
            this.labelScale = new System.Windows.Forms.Label();
            this.textBoxLength = new System.Windows.Forms.TextBox();
            this.checkBoxAllowNull = new System.Windows.Forms.CheckBox();
            this.labelLength = new System.Windows.Forms.Label();
            this.textBoxTableName = new System.Windows.Forms.TextBox();
            this.groupBoxColumns = new System.Windows.Forms.GroupBox();
            this.groupBoxColumn = new System.Windows.Forms.GroupBox();
            this.textBoxDefault = new System.Windows.Forms.TextBox();
            this.labelDefault = new System.Windows.Forms.Label();
            this.grpBoxDataTypeDesc.SuspendLayout();
            this.grpBoxDataTypeOption.SuspendLayout();
            this.groupBoxColumns.SuspendLayout();
            this.groupBoxColumn.SuspendLayout();
            this.SuspendLayout();
            // 
            // Description
            // 
            this.Description.Location = new System.Drawing.Point(84, -25);
            this.Description.Size = new System.Drawing.Size(279, 22);
            // 
            // labelTableName
            // 
            this.labelTableName.AccessibleName = "labelTableName";
            this.labelTableName.AutoSize = true;
            this.labelTableName.Location = new System.Drawing.Point(32, 15);
            this.labelTableName.Name = "labelTableName";
            this.labelTableName.Size = new System.Drawing.Size(65, 13);
            this.labelTableName.TabIndex = 1;
            this.labelTableName.Text = Resources.TableName_Text;
            // 
            // listBoxColumn
            // 
            this.listBoxColumn.AccessibleName = "listBoxColumn";
            this.listBoxColumn.FormattingEnabled = true;
            this.listBoxColumn.Location = new System.Drawing.Point(12, 19);
            this.listBoxColumn.Name = "listBoxColumn";
            this.listBoxColumn.Size = new System.Drawing.Size(224, 264);
            this.listBoxColumn.TabIndex = 1;
            this.listBoxColumn.SelectedIndexChanged += new System.EventHandler(this.listBoxColumn_SelectedIndexChanged);
            // 
            // labelDataType
            // 
            this.labelDataType.AccessibleName = "labelDataType";
            this.labelDataType.AutoSize = true;
            this.labelDataType.Location = new System.Drawing.Point(6, 44);
            this.labelDataType.Name = "labelDataType";
            this.labelDataType.Size = new System.Drawing.Size(57, 13);
            this.labelDataType.TabIndex = 7;
            this.labelDataType.Text = Resources.DataType_Text;
            // 
            // comboDataType
            // 
            this.comboDataType.AccessibleName = "comboDataType";
            this.comboDataType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboDataType.FormattingEnabled = true;
            this.comboDataType.Location = new System.Drawing.Point(85, 44);
            this.comboDataType.Name = "comboDataType";
            this.comboDataType.Size = new System.Drawing.Size(218, 21);
            this.comboDataType.TabIndex = 8;
            this.comboDataType.SelectedIndexChanged += new System.EventHandler(this.comboDataType_SelectedIndexChanged);
            // 
            // labelColName
            // 
            this.labelColName.AccessibleName = "labelColName";
            this.labelColName.AutoSize = true;
            this.labelColName.Location = new System.Drawing.Point(6, 20);
            this.labelColName.Name = "labelColName";
            this.labelColName.Size = new System.Drawing.Size(73, 13);
            this.labelColName.TabIndex = 5;
            this.labelColName.Text = Resources.ColumnName_Text;
            // 
            // txtColName
            // 
            this.txtColName.AccessibleName = "txtColName";
            this.txtColName.Location = new System.Drawing.Point(85, 17);
            this.txtColName.Name = "txtColName";
            this.txtColName.Size = new System.Drawing.Size(218, 20);
            this.txtColName.TabIndex = 6;
            this.txtColName.TextChanged += new System.EventHandler(this.txtColName_TextChanged);
            // 
            // grpBoxDataTypeDesc
            // 
            this.grpBoxDataTypeDesc.AccessibleName = "grpBoxDataTypeDesc";
            this.grpBoxDataTypeDesc.Controls.Add(this.labeldatatypedesc);
            this.grpBoxDataTypeDesc.Location = new System.Drawing.Point(12, 218);
            this.grpBoxDataTypeDesc.Name = "grpBoxDataTypeDesc";
            this.grpBoxDataTypeDesc.Size = new System.Drawing.Size(291, 102);
            this.grpBoxDataTypeDesc.TabIndex = 12;
            this.grpBoxDataTypeDesc.TabStop = false;
            this.grpBoxDataTypeDesc.Text = Resources.DataTypeDesc_Text;
            // 
            // labeldatatypedesc
            // 
            this.labeldatatypedesc.AccessibleName = "labeldatatypedesc";
            this.labeldatatypedesc.AutoSize = true;
            this.labeldatatypedesc.Location = new System.Drawing.Point(6, 19);
            this.labeldatatypedesc.Name = "labeldatatypedesc";
            this.labeldatatypedesc.Size = new System.Drawing.Size(0, 13);
            this.labeldatatypedesc.TabIndex = 0;
            this.labeldatatypedesc.MaximumSize = new System.Drawing.Size(270, 90);
            this.labeldatatypedesc.MinimumSize = new System.Drawing.Size(270, 10);
            this.labeldatatypedesc.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // btnAdd
            // 
            this.btnAdd.AccessibleName = "btnAdd";
            this.btnAdd.Location = new System.Drawing.Point(12, 297);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(88, 23);
            this.btnAdd.TabIndex = 2;
            this.btnAdd.Text = Resources.Add_Text;
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnadd_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.AccessibleName = "btnRemove";
            this.btnRemove.Location = new System.Drawing.Point(148, 297);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(88, 23);
            this.btnRemove.TabIndex = 3;
            this.btnRemove.Text = Resources.Remove_Text;
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btndelete_Click);
            // 
            // tableName
            // 
            this.tableName.AutoSize = true;
            this.tableName.Location = new System.Drawing.Point(90, 13);
            this.tableName.Name = "tableName";
            this.tableName.Size = new System.Drawing.Size(0, 13);
            this.tableName.TabIndex = 11;
            // 
            // grpBoxDataTypeOption
            // 
            this.grpBoxDataTypeOption.AccessibleName = "grpBoxDataTypeOption";
            this.grpBoxDataTypeOption.Controls.Add(this.textBoxScale);
            this.grpBoxDataTypeOption.Controls.Add(this.labelScale);
            this.grpBoxDataTypeOption.Controls.Add(this.textBoxLength);
            this.grpBoxDataTypeOption.Controls.Add(this.checkBoxAllowNull);
            this.grpBoxDataTypeOption.Controls.Add(this.labelLength);
            int optionX = 12;
            int optionY = 88;
            if (wizState == WizardState.Edit)
            {
                optionX = 12;
                optionY = 107;
            }
            this.grpBoxDataTypeOption.Location = new System.Drawing.Point(optionX, optionY);
            this.grpBoxDataTypeOption.Name = "grpBoxDataTypeOption";
            this.grpBoxDataTypeOption.Size = new System.Drawing.Size(291, 99);
            this.grpBoxDataTypeOption.TabIndex = 11;
            this.grpBoxDataTypeOption.TabStop = false;
            this.grpBoxDataTypeOption.Text = Resources.DataTypeOption_Text;
            // 
            // textBoxScale
            // 
            this.textBoxScale.AccessibleName = "textBoxScale";
            this.textBoxScale.Location = new System.Drawing.Point(221, 51);
            this.textBoxScale.Name = "textBoxScale";
            this.textBoxScale.Size = new System.Drawing.Size(55, 20);
            this.textBoxScale.TabIndex = 5;
            this.textBoxScale.Leave += new System.EventHandler(this.textBoxScale_TextChanged);
            // 
            // labelScale
            // 
            this.labelScale.AccessibleName = "labelScale";
            this.labelScale.AutoSize = true;
            this.labelScale.Location = new System.Drawing.Point(164, 51);
            this.labelScale.Name = "labelScale";
            this.labelScale.Size = new System.Drawing.Size(34, 13);
            this.labelScale.TabIndex = 4;
            this.labelScale.Text = Resources.Scale_Text;
            // 
            // textBoxLength
            // 
            this.textBoxLength.AccessibleName = "textBoxLength";
            this.textBoxLength.Location = new System.Drawing.Point(73, 51);
            this.textBoxLength.Name = "textBoxLength";
            this.textBoxLength.Size = new System.Drawing.Size(55, 20);
            this.textBoxLength.TabIndex = 3;
            this.textBoxLength.TextChanged += new System.EventHandler(this.textBoxLength_TextChanged);
            // 
            // checkBoxAllowNull
            // 
            this.checkBoxAllowNull.AccessibleName = "checkBoxAllowNull";
            this.checkBoxAllowNull.AutoSize = true;
            this.checkBoxAllowNull.Location = new System.Drawing.Point(15, 20);
            this.checkBoxAllowNull.Name = "checkBoxAllowNull";
            this.checkBoxAllowNull.Size = new System.Drawing.Size(72, 17);
            this.checkBoxAllowNull.TabIndex = 1;
            this.checkBoxAllowNull.Text = Resources.AllowNull_Text;
            this.checkBoxAllowNull.UseVisualStyleBackColor = true;
            this.checkBoxAllowNull.CheckedChanged += new System.EventHandler(this.checkBoxAllowNull_CheckedChanged);
            // 
            // labelLength
            // 
            this.labelLength.AccessibleName = "labelLength";
            this.labelLength.AutoSize = true;
            this.labelLength.Location = new System.Drawing.Point(12, 51);
            this.labelLength.Name = "labelLength";
            this.labelLength.Size = new System.Drawing.Size(40, 13);
            this.labelLength.TabIndex = 2;
            this.labelLength.Text = Resources.Length_Text;
            // 
            // textBoxTableName
            // 
            this.textBoxTableName.AccessibleName = "textBoxTableNameGrayed";
            this.textBoxTableName.ReadOnly = true;
            this.textBoxTableName.Location = new System.Drawing.Point(122, 13);
            this.textBoxTableName.Name = "textBoxTableName";
            this.textBoxTableName.Size = new System.Drawing.Size(481, 20);
            this.textBoxTableName.TabIndex = 2;
            // 
            // groupBoxColumns
            // 
            this.groupBoxColumns.AccessibleName = "groupBoxColumns";
            this.groupBoxColumns.Controls.Add(this.listBoxColumn);
            this.groupBoxColumns.Controls.Add(this.btnRemove);
            this.groupBoxColumns.Controls.Add(this.btnAdd);
            this.groupBoxColumns.Location = new System.Drawing.Point(31, 49);
            this.groupBoxColumns.Name = "groupBoxColumns";
            this.groupBoxColumns.Size = new System.Drawing.Size(253, 335);
            this.groupBoxColumns.TabIndex = 3;
            this.groupBoxColumns.TabStop = false;
            this.groupBoxColumns.Text = Resources.Columns_Text;
            // 
            // groupBoxColumn
            // 
            this.groupBoxColumn.AccessibleName = "groupBoxColumn";
            this.groupBoxColumn.Controls.Add(this.textBoxDefault);
            this.groupBoxColumn.Controls.Add(this.labelDefault);
            this.groupBoxColumn.Controls.Add(this.comboDataType);
            this.groupBoxColumn.Controls.Add(this.grpBoxDataTypeOption);
            this.groupBoxColumn.Controls.Add(this.txtColName);
            this.groupBoxColumn.Controls.Add(this.labelColName);
            this.groupBoxColumn.Controls.Add(this.labelDataType);
            this.groupBoxColumn.Controls.Add(this.grpBoxDataTypeDesc);
            this.groupBoxColumn.Location = new System.Drawing.Point(290, 49);
            this.groupBoxColumn.Name = "groupBoxColumn";
            this.groupBoxColumn.Size = new System.Drawing.Size(313, 335);
            this.groupBoxColumn.TabIndex = 4;
            this.groupBoxColumn.TabStop = false;
            this.groupBoxColumn.Text = Resources.Column_Text;
            // 
            // textBoxDefault
            // 
            this.textBoxDefault.AccessibleName = "textBoxDefault";
            this.textBoxDefault.Location = new System.Drawing.Point(85, 72);
            this.textBoxDefault.Name = "textBoxDefault";
            this.textBoxDefault.Size = new System.Drawing.Size(218, 20);
            this.textBoxDefault.TabIndex = 10;
            this.textBoxDefault.TextChanged += new System.EventHandler(this.textBoxDefault_TextChanged);
            // 
            // labelDefault
            // 
            this.labelDefault.AccessibleName = "labelDefault";
            this.labelDefault.AutoSize = true;
            this.labelDefault.Location = new System.Drawing.Point(9, 74);
            this.labelDefault.Name = "labelDefault";
            this.labelDefault.Size = new System.Drawing.Size(71, 13);
            this.labelDefault.TabIndex = 9;
            this.labelDefault.Text = Resources.DefaultValue_Text;
            // 
            // AddColumn
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxColumn);
            this.Controls.Add(this.groupBoxColumns);
            this.Controls.Add(this.textBoxTableName);
            this.Controls.Add(this.tableName);
            this.Controls.Add(this.labelTableName);
            this.Size = new System.Drawing.Size(605, 387);
            this.Controls.SetChildIndex(this.labelTableName, 0);
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.tableName, 0);
            this.Controls.SetChildIndex(this.textBoxTableName, 0);
            this.Controls.SetChildIndex(this.groupBoxColumns, 0);
            this.Controls.SetChildIndex(this.groupBoxColumn, 0);
            this.grpBoxDataTypeDesc.ResumeLayout(false);
            this.grpBoxDataTypeDesc.PerformLayout();
            this.grpBoxDataTypeOption.ResumeLayout(false);
            this.grpBoxDataTypeOption.PerformLayout();
            this.groupBoxColumns.ResumeLayout(false);
            this.groupBoxColumn.ResumeLayout(false);
            this.groupBoxColumn.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
