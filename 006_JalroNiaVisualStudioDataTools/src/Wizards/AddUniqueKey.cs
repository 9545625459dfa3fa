/*
 * Lets the user add, rename, fill and remove unique keys on the table held by the "TableName"
 * wizard step. Each UniqueKey object sits both in the table's UniqueKeys collection and as an item
 * in the combo box. The selected key's columns are shown in the selected-columns list and copied
 * back to the key by UpdateUniqueKey after every column move. WizardState decides editing: Create
 * and Edit allow changes (Edit locks keys whose state is Existing), while Open hides the editing
 * buttons and shows everything read-only. OnLoad sets tableInstance, which OnShowStep and the
 * click handlers then depend on.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using JalroNia.VisualStudio.DataTools.WizardFramework;
using System.Drawing;
using EnvDTE;
using System.Globalization;

namespace JalroNia.VisualStudio.DataTools.Wizards
{
	internal class AddUniqueKey : JalroNia.VisualStudio.DataTools.WizardFramework.BaseStep
	{
		private WizardState          wizState;
		private Table                tableInstance;
		/// <summary>
		/// Static, so it is shared by every instance of this step. It numbers default key names and
		/// is reset to 1 on each load and whenever the last key is removed.
		/// </summary>
		private static int           count = 1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label labelUniqueKeys;
		private System.Windows.Forms.ComboBox comboBoxUniqueKeyNames;
		private System.Windows.Forms.GroupBox groupBoxUniqueKeyDetails;
		private System.Windows.Forms.Button buttonAddUK;
		private System.Windows.Forms.Button buttonRemoveUK;
		private System.Windows.Forms.Label labelSelectedColumnsUK;
		private System.Windows.Forms.Label labelAvailableColumnsUK;
		private System.Windows.Forms.TextBox textBoxUniqueKeyName;
		private System.Windows.Forms.Label labelUniqueKeyName;
		private System.Windows.Forms.Button buttonRemoveFromSelColUK;
		private System.Windows.Forms.Button buttonAddToSelectedColUK;
		private System.Windows.Forms.ListBox listBoxSelectedColumnsUK;
		private System.Windows.Forms.ListBox listBoxAvailableColumnsUK;
		private System.Windows.Forms.Label labelNoUniqueKey;


		/// <summary>
		/// DisableControls must come after InitializeComponent because it changes controls that
		/// InitializeComponent creates.
		/// </summary>
		public AddUniqueKey(WizardState state)
		{

			this.wizState = state;
			this.Name = "AddUniqueKey";
			this.NextStep = "AddForeignKey";
			this.PreviousStep = "AddPrimaryKey";
			InitializeComponent();
			DisableControls();
		}


		protected override void OnLoad(EventArgs e)
		{
			if (wizState == WizardState.Create)
			{
				this.StepTitle = Resources.UniqueStepTitle_Text;
				this.StepDescription = Resources.UniqueKey_StepDescription;
			}
			else if( wizState == WizardState.Edit)
			{
				this.StepTitle = Resources.UniqueStepTitle_Text;
				this.StepDescription = Resources.AddDeleteUniqueKey_StepDescription;
			}
			else
			{
				this.StepTitle = Resources.OpenUniqueKeyStepTitle_Text;
				this.StepDescription = Resources.OpenUniqueKey_StepDescription;
			}


			base.OnLoad(e);

			// Numbering of new default names restarts at 1 each time the step loads.
			count = 1;

			SetControls( false);
			
			// The table being edited is the one owned by the step registered as "TableName", so
			// this step sees that step's changes directly.
			TableName tableNameStepInst = Wizard.GetStep( "TableName") as TableName;
			
			this.tableInstance = tableNameStepInst.TableDetail;
			
			if( wizState == WizardState.Open)
			{
				// With no keys in Open mode, the group box grows, the "no unique key" label fills
				// it, and the method returns early, so the controls hidden by DisableControls stay
				// hidden.
				if( tableInstance.UniqueKeys.Count == 0)
				{
					groupBoxUniqueKeyDetails.Location = new System.Drawing.Point(30, 15);
					groupBoxUniqueKeyDetails.Size = new System.Drawing.Size(570, 395);
					this.labelNoUniqueKey.Visible = true;
					return;
				}
							
				this.labelUniqueKeys.Visible = true;
				this.comboBoxUniqueKeyNames.Visible = true;
				this.listBoxAvailableColumnsUK.Visible = true;
				this.listBoxSelectedColumnsUK.Visible = true;
				this.textBoxUniqueKeyName.Visible = true;
				this.labelUniqueKeyName.Visible = true;
			}
		}

		
		protected override void OnShowStep(ShowStepEventArgs e)
		{
			base.OnShowStep(e);

			// The available-column list is rebuilt every time the step is shown, not only on load.
			Utilities.PopulateAvailableColumnList(this.listBoxAvailableColumnsUK, tableInstance, true);

			this.buttonAddUK.Enabled = true;

			this.PopulateUniqueKeys();

			if( tableInstance.UniqueKeys.Count > 0)
			{
				this.buttonRemoveUK.Enabled = true;
			}

			Utilities.CheckSelectedColumns(listBoxAvailableColumnsUK, listBoxSelectedColumnsUK);
			
			if( this.comboBoxUniqueKeyNames.Items.Count > 0)
			{
				// Selecting the last key raises SelectedIndexChanged, which fills the name box and
				// the selected-columns list.
				comboBoxUniqueKeyNames.SelectedItem = comboBoxUniqueKeyNames.Items[ comboBoxUniqueKeyNames.Items.Count-1];
			}

			if( wizState == WizardState.Open)
			{
				Wizard.NextEnabled = true;
			}
		}
		
		/// <summary>
		/// Acts only in Open mode. It builds the read-only layout with every key control hidden;
		/// OnLoad shows the viewing controls again when the table has keys.
		/// </summary>
		private void DisableControls()
		{
			if( this.wizState == WizardState.Open)
			{
				this.SuspendLayout();
				this.groupBoxUniqueKeyDetails.Enabled = true;
				this.groupBoxUniqueKeyDetails.SuspendLayout();
				this.groupBoxUniqueKeyDetails.Size = new System.Drawing.Size(573,325);
				this.listBoxSelectedColumnsUK.Size = new System.Drawing.Size(200,225);
				this.listBoxAvailableColumnsUK.Size = new System.Drawing.Size(200,225);
				this.textBoxUniqueKeyName.ReadOnly = true;
				this.buttonAddToSelectedColUK.Visible = false;
				this.buttonRemoveFromSelColUK.Visible = false;
				listBoxAvailableColumnsUK.SelectionMode = SelectionMode.One;
				listBoxSelectedColumnsUK.SelectionMode = SelectionMode.One;
				this.buttonAddUK.Visible = false;
				this.buttonRemoveUK.Visible = false;
				this.labelUniqueKeys.Visible = false;
				this.comboBoxUniqueKeyNames.Visible = false;
				this.listBoxAvailableColumnsUK.Visible = false;
				this.listBoxSelectedColumnsUK.Visible = false;
				this.textBoxUniqueKeyName.Visible = false;
				this.labelUniqueKeyName.Visible = false;

				this.groupBoxUniqueKeyDetails.ResumeLayout(false);
				this.ResumeLayout(false);			
			}
		}

		
		/// <summary>
		/// In Create and Edit modes the wizard moves on only if every key has at least one column
		/// and no name collision. Example: if K1 has columns and K2 has none, the loop shows the
		/// empty-key error for K2 and the step stays.
		/// </summary>
		protected override void OnNext()
		{
			if (wizState != WizardState.Open)
			{
				bool myError = false;
				
				foreach (Object obj in this.comboBoxUniqueKeyNames.Items)
				{
					UniqueKey uniqueKey = (UniqueKey)obj;
					
					if (uniqueKey.ColumnNames.Count == 0)
					{
						myError = true;

						MessageBox.Show(string.Format(CultureInfo.InvariantCulture, Resources.EmptyUniqueKeyError_Text, uniqueKey.UniqueKeyName), Resources.Error_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
						break;
					}

					 // This overwrites myError, so each key's collision check decides its own
					 // result, and the loop stops at the first failing key.
					 myError = Utilities.CheckNameCollision(this.comboBoxUniqueKeyNames.Items, obj);
			
					if (myError == true)
					{
						MessageBox.Show(string.Format(CultureInfo.InvariantCulture, Resources.SameKeyNameError_Text, uniqueKey.UniqueKeyName), Resources.Error_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
						break;
					}
				}

				if (!myError)
				{
					base.OnNext();
				}
			}
			else
			{
				base.OnNext();
			}
		}

		
		/// <summary>
		/// Switches between editing and read-only. The list boxes and the name box are enabled or
		/// disabled only in Create mode; in other modes they stay enabled and only the read-only and
		/// selection settings change.
		/// </summary>
		private void  SetControls(bool isEnabled)
		{
			this.SuspendLayout();
			
			textBoxUniqueKeyName.ReadOnly = !isEnabled;
			buttonRemoveFromSelColUK.Enabled = buttonAddToSelectedColUK.Enabled = isEnabled;

			if( isEnabled == true)
			{
				listBoxAvailableColumnsUK.SelectionMode = SelectionMode.MultiExtended;
				listBoxSelectedColumnsUK.SelectionMode = SelectionMode.MultiExtended;
			}
			else
			{
				listBoxAvailableColumnsUK.SelectionMode = SelectionMode.One;
				listBoxSelectedColumnsUK.SelectionMode = SelectionMode.One;
			}

			if( wizState == WizardState.Create)
			{
				this.textBoxUniqueKeyName.Enabled = isEnabled;
				listBoxAvailableColumnsUK.Enabled = isEnabled;
				listBoxSelectedColumnsUK.Enabled = isEnabled;
			}

			// The remove button follows isEnabled here; callers that need it enabled while fields
			// are read-only set it again afterwards.
			buttonRemoveUK.Enabled = isEnabled;
			
			this.ResumeLayout(false);
		}

		
		private void PopulateUniqueKeys()
		{
			// The combo items are the table's own UniqueKey objects, so changes made through the
			// combo change the table's keys directly.
			this.comboBoxUniqueKeyNames.Items.Clear();
			
			foreach (UniqueKey key in tableInstance.UniqueKeys)
			{
				this.comboBoxUniqueKeyNames.Items.Add(key);
			}
		}
		private void buttonAddToSelectedColUK_Click(object sender, EventArgs e)
		{
			// After the copy, UpdateUniqueKey rewrites the selected key's columns so the key
			// matches the list box.
			Utilities.CopyItems(listBoxAvailableColumnsUK, this.listBoxSelectedColumnsUK);
			this.listBoxAvailableColumnsUK.ClearSelected();
			this.UpdateUniqueKey();
		}

	
		private void buttonRemoveFromSelColUK_Click(object sender, EventArgs e)
		{
			// In MultiExtended mode several items may be selected, so items are removed one at a
			// time until nothing is selected.
			while (this.listBoxSelectedColumnsUK.SelectedItem != null)
			{
				this.listBoxSelectedColumnsUK.Items.Remove(this.listBoxSelectedColumnsUK.SelectedItem);
			}

			this.UpdateUniqueKey();
		}

		
		/// <summary>
		/// Replaces the selected key's column list with the list box contents, in list order. It
		/// does nothing when no key is selected.
		/// </summary>
		private void UpdateUniqueKey()
		{
			object selectedKeyItem = comboBoxUniqueKeyNames.SelectedItem;
			
			if (selectedKeyItem != null)
			{
				UniqueKey key = (UniqueKey)selectedKeyItem;
				key.ColumnNames.Clear();

				foreach (object o in listBoxSelectedColumnsUK.Items)
				{
					key.ColumnNames.Add((Column)o);
				}
			}
		}

		
		private void buttonAddUK_Click(object sender, EventArgs e)
		{
			this.SetControls(true);
			
			UniqueKey newUK = new UniqueKey();
			// Example: for table "Orders" with count 1 the name is "Orders_UK_1", and count
			// becomes 2.
			newUK.UniqueKeyName = this.tableInstance.TableName + "_UK_" + count.ToString(CultureInfo.InvariantCulture);
			count++;
			
			listBoxSelectedColumnsUK.Items.Clear();

			this.tableInstance.AddUniqueKey(newUK);
			
			comboBoxUniqueKeyNames.Items.Add(newUK);
			// Selecting the new key raises SelectedIndexChanged, which puts its name in the text
			// box and enables editing because the key is new.
			comboBoxUniqueKeyNames.SelectedItem = newUK;
			this.buttonRemoveUK.Enabled = true;
		}

		
		private void buttonRemoveUK_Click(object sender, EventArgs e)
		{
			if (this.comboBoxUniqueKeyNames.SelectedItem != null)
			{
				this.tableInstance.RemoveUniqueKey((UniqueKey)this.comboBoxUniqueKeyNames.SelectedItem);
				this.comboBoxUniqueKeyNames.Items.Remove(this.comboBoxUniqueKeyNames.SelectedItem);
			}
			
			// After a removal the last remaining key is selected. When none remain, the numbering,
			// name box, controls and column list are reset.
			if (comboBoxUniqueKeyNames.Items.Count != 0)
			{
				this.comboBoxUniqueKeyNames.SelectedItem = comboBoxUniqueKeyNames.Items[comboBoxUniqueKeyNames.Items.Count -1];
			}
			else
			{
				count = 1;
				this.textBoxUniqueKeyName.Text = string.Empty;
				this.SetControls(false);
				
				listBoxSelectedColumnsUK.Items.Clear();
			}
		}
		
		private void comboBoxUniqueKeyNames_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.comboBoxUniqueKeyNames.SelectedItem != null)
			{
				UniqueKey uniqueKey = (UniqueKey)this.comboBoxUniqueKeyNames.SelectedItem;

				// Setting Text raises TextChanged, which renames the key and reinserts the combo
				// item, so the text is set only when it differs.
				if (!string.Equals(textBoxUniqueKeyName.Text.Trim(), uniqueKey.UniqueKeyName, StringComparison.Ordinal))
					textBoxUniqueKeyName.Text = uniqueKey.UniqueKeyName;
				
				this.listBoxSelectedColumnsUK.Items.Clear();
				
				foreach (Column col in uniqueKey.ColumnNames)
				{
					this.listBoxSelectedColumnsUK.Items.Add(col);
				}
				
				this.SuspendLayout();
				
				// Existing keys in Edit mode, and every key in Open mode, are shown read-only. The
				// remove button is enabled again after SetControls(false) disables it.
				if ((this.wizState == WizardState.Edit && uniqueKey.State == StateOfObject.Existing) || wizState == WizardState.Open)
				{
					this.SetControls(false);
					
					buttonRemoveUK.Enabled = true;
				}
				else
				{
					this.SetControls(true);
				}

				this.ResumeLayout(false);
			}
		}

		
		private void textBoxUniqueKeyName_TextChanged(object sender, EventArgs e)
		{
			String trimmedStr;
			trimmedStr = this.textBoxUniqueKeyName.Text.Trim();

			// Blank or whitespace-only text is ignored, so the key keeps its previous name.
			if (trimmedStr.Length > 0)
			{
				object selectedKeyItem = this.comboBoxUniqueKeyNames.SelectedItem;
				int index = comboBoxUniqueKeyNames.SelectedIndex;
				
				if (selectedKeyItem != null)
				{
					((UniqueKey)selectedKeyItem).UniqueKeyName = trimmedStr;
					this.comboBoxUniqueKeyNames.SelectedItem = selectedKeyItem;
					// The item is removed and reinserted at the same index so the combo box shows
					// the new name. Restoring SelectedIndex raises SelectedIndexChanged again, and
					// the equality check there stops a loop.
					this.comboBoxUniqueKeyNames.Items.RemoveAt(index);
					this.comboBoxUniqueKeyNames.Items.Insert(index, selectedKeyItem);
					this.comboBoxUniqueKeyNames.SelectedIndex = index;
				}
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// components is disposed only when disposing is true; the base class is always called.
		/// </summary>
		protected override void  Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Designer layout. Control texts and arrow images come from Resources, and DisableControls
		/// later resizes some of these controls for Open mode.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelUniqueKeys = new System.Windows.Forms.Label();
			this.labelNoUniqueKey = new System.Windows.Forms.Label();
			this.comboBoxUniqueKeyNames = new System.Windows.Forms.ComboBox();
			this.groupBoxUniqueKeyDetails = new System.Windows.Forms.GroupBox();
			this.buttonRemoveFromSelColUK = new System.Windows.Forms.Button();
			this.buttonAddToSelectedColUK = new System.Windows.Forms.Button();
			this.listBoxSelectedColumnsUK = new System.Windows.Forms.ListBox();
			this.listBoxAvailableColumnsUK = new System.Windows.Forms.ListBox();
			this.labelSelectedColumnsUK = new System.Windows.Forms.Label();
			this.labelAvailableColumnsUK = new System.Windows.Forms.Label();
			this.textBoxUniqueKeyName = new System.Windows.Forms.TextBox();
			this.labelUniqueKeyName = new System.Windows.Forms.Label();
			this.buttonAddUK = new System.Windows.Forms.Button();
			this.buttonRemoveUK = new System.Windows.Forms.Button();
			this.groupBoxUniqueKeyDetails.SuspendLayout();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Size = new System.Drawing.Size(589, 72);
			// 
			// labelUniqueKeys
			// 
			this.labelUniqueKeys.AccessibleName = "labelUniqueKeys";
			this.labelUniqueKeys.AutoSize = true;
			this.labelUniqueKeys.Location = new System.Drawing.Point(30, 15);
			this.labelUniqueKeys.Name = "labelUniqueKeys";
			this.labelUniqueKeys.Size = new System.Drawing.Size(67, 13);
			this.labelUniqueKeys.TabIndex = 1;
			this.labelUniqueKeys.Text = Resources.UniqueKeys_Text;
			// 
			// comboBoxUniqueKeyNames
			// 
			this.comboBoxUniqueKeyNames.AccessibleName = "comboBoxUniqueKeyNames";
			this.comboBoxUniqueKeyNames.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxUniqueKeyNames.FormattingEnabled = true;
			this.comboBoxUniqueKeyNames.Location = new System.Drawing.Point(157, 12);
			this.comboBoxUniqueKeyNames.Name = "comboBoxUniqueKeyNames";
			this.comboBoxUniqueKeyNames.Size = new System.Drawing.Size(445, 21);
			this.comboBoxUniqueKeyNames.TabIndex = 2;
			this.comboBoxUniqueKeyNames.SelectedIndexChanged += new System.EventHandler(this.comboBoxUniqueKeyNames_SelectedIndexChanged);
			// 
			// groupBoxUniqueKeyDetails
			// 
			this.groupBoxUniqueKeyDetails.AccessibleName = "groupBoxUniqueKeyDetails";
			this.groupBoxUniqueKeyDetails.Controls.Add(this.labelNoUniqueKey);
			this.groupBoxUniqueKeyDetails.Controls.Add(this.buttonRemoveFromSelColUK);
			this.groupBoxUniqueKeyDetails.Controls.Add(this.buttonAddToSelectedColUK);
			this.groupBoxUniqueKeyDetails.Controls.Add(this.listBoxSelectedColumnsUK);
			this.groupBoxUniqueKeyDetails.Controls.Add(this.listBoxAvailableColumnsUK);
			this.groupBoxUniqueKeyDetails.Controls.Add(this.labelSelectedColumnsUK);
			this.groupBoxUniqueKeyDetails.Controls.Add(this.labelAvailableColumnsUK);
			this.groupBoxUniqueKeyDetails.Controls.Add(this.textBoxUniqueKeyName);
			this.groupBoxUniqueKeyDetails.Controls.Add(this.labelUniqueKeyName);
			this.groupBoxUniqueKeyDetails.Location = new System.Drawing.Point(29, 54);
			this.groupBoxUniqueKeyDetails.Name = "groupBoxUniqueKeyDetails";
			this.groupBoxUniqueKeyDetails.Size = new System.Drawing.Size(573, 295);
			this.groupBoxUniqueKeyDetails.TabIndex = 3;
			this.groupBoxUniqueKeyDetails.TabStop = false;
			this.groupBoxUniqueKeyDetails.Text = Resources.UniqueKeyDetails_Text;
			// 
			// labelNoUniqueKey
			// 
			this.labelNoUniqueKey.AccessibleName = "labelNoUniqueKey";
			this.labelNoUniqueKey.AutoSize = false;
			this.labelNoUniqueKey.Location = new System.Drawing.Point(6, 16);
			this.labelNoUniqueKey.Name = "labelNoUniqueKey";
			this.labelNoUniqueKey.Size = new System.Drawing.Size(550, 350);
			this.labelNoUniqueKey.TabIndex = 2;
			this.labelNoUniqueKey.Text = Resources.NoUniqueKeyDefined_Text;
			this.labelNoUniqueKey.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labelNoUniqueKey.Visible = false;
			// 
			// buttonRemoveFromSelColUK
			// 
			this.buttonRemoveFromSelColUK.AccessibleName = "buttonRemoveFromSelColUK";
			this.buttonRemoveFromSelColUK.Location = new System.Drawing.Point(240, 188);
			this.buttonRemoveFromSelColUK.Name = "buttonRemoveFromSelColUK";
			this.buttonRemoveFromSelColUK.Size = new System.Drawing.Size(88, 23);
			this.buttonRemoveFromSelColUK.TabIndex = 7;
			this.buttonRemoveFromSelColUK.BackgroundImage = Resources.Leftarrow;
			this.buttonRemoveFromSelColUK.BackgroundImageLayout = ImageLayout.Center;
			this.buttonRemoveFromSelColUK.UseVisualStyleBackColor = true;
			this.buttonRemoveFromSelColUK.Click += new System.EventHandler(this.buttonRemoveFromSelColUK_Click);
			// 
			// buttonAddToSelectedColUK
			// 
			this.buttonAddToSelectedColUK.AccessibleName = "buttonAddToSelectedColUK";
			this.buttonAddToSelectedColUK.Location = new System.Drawing.Point(240, 125);
			this.buttonAddToSelectedColUK.Name = "buttonAddToSelectedColUK";
			this.buttonAddToSelectedColUK.Size = new System.Drawing.Size(88, 23);
			this.buttonAddToSelectedColUK.TabIndex = 5;
			this.buttonAddToSelectedColUK.BackgroundImage = Resources.Rightarrow;
			this.buttonAddToSelectedColUK.BackgroundImageLayout = ImageLayout.Center;
			this.buttonAddToSelectedColUK.UseVisualStyleBackColor = true;
			this.buttonAddToSelectedColUK.Click += new System.EventHandler(this.buttonAddToSelectedColUK_Click);
			// 
			// listBoxSelectedColumnsUK
			// 
			this.listBoxSelectedColumnsUK.AccessibleName = "listBoxSelectedColumnsUK";
			this.listBoxSelectedColumnsUK.FormattingEnabled = true;
			this.listBoxSelectedColumnsUK.Location = new System.Drawing.Point(357, 88);
			this.listBoxSelectedColumnsUK.Name = "listBoxSelectedColumnsUK";
			this.listBoxSelectedColumnsUK.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listBoxSelectedColumnsUK.Size = new System.Drawing.Size(200, 186);
			this.listBoxSelectedColumnsUK.TabIndex = 6;
			// 
			// listBoxAvailableColumnsUK
			// 
			this.listBoxAvailableColumnsUK.AccessibleName = "listBoxAvailableColumnsUK";
			this.listBoxAvailableColumnsUK.FormattingEnabled = true;
			this.listBoxAvailableColumnsUK.Location = new System.Drawing.Point(12, 88);
			this.listBoxAvailableColumnsUK.Name = "listBoxAvailableColumnsUK";
			this.listBoxAvailableColumnsUK.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listBoxAvailableColumnsUK.Size = new System.Drawing.Size(200, 186);
			this.listBoxAvailableColumnsUK.TabIndex = 4;
			// 
			// labelSelectedColumnsUK
			// 
			this.labelSelectedColumnsUK.AccessibleName = "labelSelectedColumnsUK";
			this.labelSelectedColumnsUK.AutoSize = true;
			this.labelSelectedColumnsUK.Location = new System.Drawing.Point(354, 55);
			this.labelSelectedColumnsUK.Name = "labelSelectedColumnsUK";
			this.labelSelectedColumnsUK.Size = new System.Drawing.Size(92, 13);
			this.labelSelectedColumnsUK.TabIndex = 3;
			this.labelSelectedColumnsUK.Text = Resources.SelectedColumns_Text;
			// 
			// labelAvailableColumnsUK
			// 
			this.labelAvailableColumnsUK.AccessibleName = "labelAvailableColumnsUK";
			this.labelAvailableColumnsUK.AutoSize = true;
			this.labelAvailableColumnsUK.Location = new System.Drawing.Point(12, 55);
			this.labelAvailableColumnsUK.Name = "labelAvailableColumnsUK";
			this.labelAvailableColumnsUK.Size = new System.Drawing.Size(99, 13);
			this.labelAvailableColumnsUK.TabIndex = 2;
			this.labelAvailableColumnsUK.Text = Resources.AvailableColumns_Text;
			// 
			// textBoxUniqueKeyName
			// 
			this.textBoxUniqueKeyName.AccessibleName = "textBoxUniqueKeyName";
			this.textBoxUniqueKeyName.Location = new System.Drawing.Point(131, 22);
			this.textBoxUniqueKeyName.Name = "textBoxUniqueKeyName";
			this.textBoxUniqueKeyName.Size = new System.Drawing.Size(429, 20);
			this.textBoxUniqueKeyName.TabIndex = 1;
			this.textBoxUniqueKeyName.TextChanged += new System.EventHandler(this.textBoxUniqueKeyName_TextChanged);
			// 
			// labelUniqueKeyName
			// 
			this.labelUniqueKeyName.AccessibleName = "labelUniqueKeyName";
			this.labelUniqueKeyName.AutoSize = true;
			this.labelUniqueKeyName.Location = new System.Drawing.Point(12, 25);
			this.labelUniqueKeyName.Name = "labelUniqueKeyName";
			this.labelUniqueKeyName.Size = new System.Drawing.Size(93, 13);
			this.labelUniqueKeyName.TabIndex = 0;
			this.labelUniqueKeyName.Text = Resources.UniqueKeyName_Text;
			// 
			// buttonAddUK
			// 
			this.buttonAddUK.AccessibleName = "buttonAddUK";
			this.buttonAddUK.Location = new System.Drawing.Point(29, 359);
			this.buttonAddUK.Name = "buttonAddUK";
			this.buttonAddUK.Size = new System.Drawing.Size(88, 23);
			this.buttonAddUK.TabIndex = 4;
			this.buttonAddUK.Text = Resources.Add_Text;
			this.buttonAddUK.UseVisualStyleBackColor = true;
			this.buttonAddUK.Click += new System.EventHandler(this.buttonAddUK_Click);
			// 
			// buttonRemoveUK
			// 
			this.buttonRemoveUK.AccessibleName = "buttonRemoveUK";
			this.buttonRemoveUK.Location = new System.Drawing.Point(514, 359);
			this.buttonRemoveUK.Name = "buttonRemoveUK";
			this.buttonRemoveUK.Size = new System.Drawing.Size(88, 23);
			this.buttonRemoveUK.TabIndex = 5;
			this.buttonRemoveUK.Text = Resources.Remove_Text;
			this.buttonRemoveUK.UseVisualStyleBackColor = true;
			this.buttonRemoveUK.Click += new System.EventHandler(this.buttonRemoveUK_Click);
			// 
			// AddUniqueKey
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBoxUniqueKeyDetails);
			this.Controls.Add(this.buttonAddUK);
			this.Controls.Add(this.labelUniqueKeys);
			this.Controls.Add(this.buttonRemoveUK);
			this.Controls.Add(this.comboBoxUniqueKeyNames);
			this.Size = new System.Drawing.Size(605, 387);
			this.Controls.SetChildIndex(this.comboBoxUniqueKeyNames, 0);
			this.Controls.SetChildIndex(this.buttonRemoveUK, 0);
			this.Controls.SetChildIndex(this.labelUniqueKeys, 0);
			this.Controls.SetChildIndex(this.buttonAddUK, 0);
			this.Controls.SetChildIndex(this.groupBoxUniqueKeyDetails, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.groupBoxUniqueKeyDetails.ResumeLayout(false);
			this.groupBoxUniqueKeyDetails.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
