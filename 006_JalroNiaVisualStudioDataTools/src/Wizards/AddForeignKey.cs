using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using JalroNia.VisualStudio.DataTools.WizardFramework;

namespace JalroNia.VisualStudio.DataTools.Wizards
{
	/// <summary>
	/// The foreign key step of the table wizard: adds and removes the table's foreign keys, each
	/// with its name, the referenced schema and table, and the column pairs (key maps) that join
	/// them. Edits go straight into the table of the TableName step.
	/// </summary>
	internal class AddForeignKey : BaseStep
	{
		private WizardState wizState;
		private Table tableInstance;
		private bool loading;
		private static int count = 1;

		private Label labelForeignKeys;
		private ComboBox comboBoxForeignKeyNames;
		private Button buttonAddFK;
		private Button buttonRemoveFK;
		private GroupBox groupBoxForeignKeyDetails;
		private TextBox textBoxForeignKeyName;
		private ComboBox comboBoxSchema;
		private ComboBox comboBoxReferencedTable;
		private ComboBox comboBoxForeignColumn;
		private ComboBox comboBoxParentColumn;
		private Button buttonAddKeyMap;
		private Button buttonRemoveKeyMap;
		private ListBox listBoxKeyMaps;
		private Label labelNoForeignKey;

		public AddForeignKey(WizardState state)
		{
			this.wizState = state;
			this.Name = "AddForeignKey";
			this.PreviousStep = "AddUniqueKey";
			// Creating runs the CREATE statements, editing the ALTER statements; opening only shows
			// the table and ends here.
			switch (state)
			{
				case WizardState.Create:
					this.NextStep = "ReviewSql";
					break;
				case WizardState.Edit:
					this.NextStep = "ReviewSqlEdit";
					break;
				default:
					this.NextStep = FinishStep;
					this.IsFinished = true;
					break;
			}
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			if (wizState == WizardState.Open)
			{
				this.StepTitle = Resources.OpenForeignKeyStepTitle_Text;
				this.StepDescription = Resources.OpenForeignKey_StepDescription;
			}
			else
			{
				this.StepTitle = Resources.ForeignStepTitle_Text;
				this.StepDescription = wizState == WizardState.Edit ? Resources.AddDeleteForeignKey_StepDescription : Resources.ForeignKey_StepDescription;
			}
			base.OnLoad(e);
			count = 1;
			TableName tableNameStep = Wizard.GetStep("TableName") as TableName;
			this.tableInstance = tableNameStep.TableDetail;

			// The schemas a referenced table can be in.
			if (Wizard.DataViewHierarchyAccessor != null && Wizard.DataViewHierarchyAccessor.Connection != null)
			{
				foreach (DataRow row in Utilities.GetSchema(Wizard.DataViewHierarchyAccessor).Rows)
				{
					comboBoxSchema.Items.Add(row[0].ToString());
				}
			}
		}

		protected override void OnShowStep(ShowStepEventArgs e)
		{
			base.OnShowStep(e);
			comboBoxForeignColumn.Items.Clear();
			foreach (Column column in tableInstance.ColumnList)
			{
				comboBoxForeignColumn.Items.Add(column);
			}
			comboBoxForeignKeyNames.Items.Clear();
			foreach (ForeignKey foreignKey in tableInstance.ForeignKeys)
			{
				comboBoxForeignKeyNames.Items.Add(foreignKey);
			}
			if (comboBoxForeignKeyNames.Items.Count > 0)
			{
				comboBoxForeignKeyNames.SelectedItem = comboBoxForeignKeyNames.Items[comboBoxForeignKeyNames.Items.Count - 1];
			}
			else
			{
				ShowForeignKey(null);
			}
			bool readOnly = wizState == WizardState.Open;
			buttonAddFK.Visible = buttonRemoveFK.Visible = !readOnly;
			labelNoForeignKey.Visible = readOnly && tableInstance.ForeignKeys.Count == 0;
			Wizard.NextEnabled = true;
		}

		/// <summary>
		/// Every foreign key needs a name of its own, a referenced schema and table, and at least
		/// one key map.
		/// </summary>
		protected override void OnNext()
		{
			if (wizState != WizardState.Open)
			{
				foreach (ForeignKey foreignKey in tableInstance.ForeignKeys)
				{
					string error = null;
					if (String.IsNullOrEmpty(foreignKey.TableSchemaName))
					{
						error = Resources.SchemaNameNotSpecifiedError_Text;
					}
					else if (String.IsNullOrEmpty(foreignKey.ReferencedTableName))
					{
						error = Resources.ReferencedTableNameNotSpecifiedError_Text;
					}
					else if (foreignKey.KeyMaps.Count == 0)
					{
						error = Resources.NoKeyMappingError_Text;
					}
					else if (Utilities.CheckNameCollision(comboBoxForeignKeyNames.Items, foreignKey))
					{
						error = Resources.SameKeyNameError_Text;
					}
					if (error != null)
					{
						comboBoxForeignKeyNames.SelectedItem = foreignKey;
						MessageBox.Show(String.Format(CultureInfo.InvariantCulture, error, foreignKey.ForeignKeyName), Resources.Error_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
				}
			}
			base.OnNext();
		}

		private ForeignKey SelectedForeignKey
		{
			get { return comboBoxForeignKeyNames.SelectedItem as ForeignKey; }
		}

		/// <summary>
		/// Fills the detail controls from a key; a key of the database (in Edit) and every key in
		/// Open can only be looked at.
		/// </summary>
		private void ShowForeignKey(ForeignKey foreignKey)
		{
			loading = true;
			bool editable = foreignKey != null && wizState != WizardState.Open && foreignKey.State == StateOfObject.New;
			textBoxForeignKeyName.Text = foreignKey == null ? String.Empty : foreignKey.ForeignKeyName;
			comboBoxSchema.Text = foreignKey == null ? String.Empty : foreignKey.TableSchemaName;
			comboBoxReferencedTable.Text = foreignKey == null ? String.Empty : foreignKey.ReferencedTableName;
			listBoxKeyMaps.Items.Clear();
			if (foreignKey != null)
			{
				foreach (KeyMap keyMap in foreignKey.KeyMaps)
				{
					listBoxKeyMaps.Items.Add(KeyMapText(keyMap));
				}
			}
			textBoxForeignKeyName.ReadOnly = !editable;
			comboBoxSchema.Enabled = comboBoxReferencedTable.Enabled = editable;
			comboBoxForeignColumn.Enabled = comboBoxParentColumn.Enabled = editable;
			buttonAddKeyMap.Enabled = buttonRemoveKeyMap.Enabled = editable;
			buttonRemoveFK.Enabled = foreignKey != null;
			loading = false;
			if (editable)
			{
				LoadReferencedTables();
			}
		}

		private static string KeyMapText(KeyMap keyMap)
		{
			string columnName = keyMap.ForeignColumn != null && keyMap.ForeignColumn.ColumnName != null ? keyMap.ForeignColumn.ColumnName : keyMap.ForeignKeyColumnName;
			return columnName + " -> " + keyMap.ParentKeyColumnName;
		}

		private void LoadReferencedTables()
		{
			comboBoxReferencedTable.Items.Clear();
			if (comboBoxSchema.Text.Length > 0 && Wizard.DataViewHierarchyAccessor != null)
			{
				foreach (DataRow row in Utilities.GetTableCollection(comboBoxSchema.Text, Wizard.DataViewHierarchyAccessor.Connection).Rows)
				{
					comboBoxReferencedTable.Items.Add(row["TABLE_NAME"].ToString());
				}
			}
		}

		private void LoadParentColumns()
		{
			comboBoxParentColumn.Items.Clear();
			if (comboBoxReferencedTable.Text.Length > 0 && Wizard.DataViewHierarchyAccessor != null)
			{
				foreach (DataRow row in Utilities.GetColumnCollection(comboBoxSchema.Text, comboBoxReferencedTable.Text, Wizard.DataViewHierarchyAccessor.Connection).Rows)
				{
					comboBoxParentColumn.Items.Add(row["Name"].ToString());
				}
			}
		}

		private void comboBoxForeignKeyNames_SelectedIndexChanged(object sender, EventArgs e)
		{
			ShowForeignKey(SelectedForeignKey);
		}

		private void buttonAddFK_Click(object sender, EventArgs e)
		{
			ForeignKey foreignKey = new ForeignKey();
			// The default name follows the unique keys' pattern, for example "Orders_FK_1".
			foreignKey.ForeignKeyName = tableInstance.TableName + "_FK_" + count.ToString(CultureInfo.InvariantCulture);
			count++;
			tableInstance.AddForeignKey(foreignKey);
			comboBoxForeignKeyNames.Items.Add(foreignKey);
			comboBoxForeignKeyNames.SelectedItem = foreignKey;
		}

		private void buttonRemoveFK_Click(object sender, EventArgs e)
		{
			ForeignKey foreignKey = SelectedForeignKey;
			if (foreignKey != null)
			{
				tableInstance.RemoveForeignKey(foreignKey);
				comboBoxForeignKeyNames.Items.Remove(foreignKey);
			}
			if (comboBoxForeignKeyNames.Items.Count > 0)
			{
				comboBoxForeignKeyNames.SelectedItem = comboBoxForeignKeyNames.Items[comboBoxForeignKeyNames.Items.Count - 1];
			}
			else
			{
				comboBoxForeignKeyNames.Text = String.Empty;
				ShowForeignKey(null);
			}
		}

		private void textBoxForeignKeyName_TextChanged(object sender, EventArgs e)
		{
			if (!loading && SelectedForeignKey != null)
			{
				SelectedForeignKey.ForeignKeyName = textBoxForeignKeyName.Text.Trim();
			}
		}

		private void comboBoxSchema_TextChanged(object sender, EventArgs e)
		{
			if (!loading && SelectedForeignKey != null)
			{
				SelectedForeignKey.TableSchemaName = comboBoxSchema.Text;
				LoadReferencedTables();
			}
		}

		private void comboBoxReferencedTable_TextChanged(object sender, EventArgs e)
		{
			if (!loading && SelectedForeignKey != null)
			{
				// The key maps name columns of the table referenced before.
				SelectedForeignKey.ReferencedTableName = comboBoxReferencedTable.Text;
				SelectedForeignKey.KeyMaps.Clear();
				listBoxKeyMaps.Items.Clear();
				LoadParentColumns();
			}
		}

		private void buttonAddKeyMap_Click(object sender, EventArgs e)
		{
			Column column = comboBoxForeignColumn.SelectedItem as Column;
			if (SelectedForeignKey == null || column == null || comboBoxParentColumn.Text.Length == 0)
			{
				MessageBox.Show(Resources.MissingKeyMapError_Text, Resources.Error_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			KeyMap keyMap = new KeyMap();
			keyMap.ForeignColumn = column;
			keyMap.ForeignKeyColumnName = column.ColumnName;
			keyMap.ParentKeyColumnName = comboBoxParentColumn.Text;
			SelectedForeignKey.KeyMaps.Add(keyMap);
			listBoxKeyMaps.Items.Add(KeyMapText(keyMap));
		}

		private void buttonRemoveKeyMap_Click(object sender, EventArgs e)
		{
			int index = listBoxKeyMaps.SelectedIndex;
			if (SelectedForeignKey != null && index >= 0)
			{
				SelectedForeignKey.KeyMaps.RemoveAt(index);
				listBoxKeyMaps.Items.RemoveAt(index);
			}
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.labelForeignKeys = NewLabel("labelForeignKeys", Resources.ForeignKeys_Text, 30, 18);
			this.comboBoxForeignKeyNames = new ComboBox();
			this.comboBoxForeignKeyNames.AccessibleName = this.comboBoxForeignKeyNames.Name = "comboBoxForeignKeyNames";
			this.comboBoxForeignKeyNames.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxForeignKeyNames.SetBounds(160, 15, 250, 21);
			this.comboBoxForeignKeyNames.SelectedIndexChanged += new EventHandler(this.comboBoxForeignKeyNames_SelectedIndexChanged);
			this.buttonAddFK = NewButton("buttonAddFK", "+", 420, 14, this.buttonAddFK_Click);
			this.buttonRemoveFK = NewButton("buttonRemoveFK", "-", 460, 14, this.buttonRemoveFK_Click);

			this.groupBoxForeignKeyDetails = new GroupBox();
			this.groupBoxForeignKeyDetails.AccessibleName = this.groupBoxForeignKeyDetails.Name = "groupBoxForeignKeyDetails";
			this.groupBoxForeignKeyDetails.Text = Resources.ForeignKeyDetails_Text;
			this.groupBoxForeignKeyDetails.SetBounds(30, 50, 540, 320);
			this.textBoxForeignKeyName = new TextBox();
			this.textBoxForeignKeyName.AccessibleName = this.textBoxForeignKeyName.Name = "textBoxForeignKeyName";
			this.textBoxForeignKeyName.SetBounds(150, 25, 370, 20);
			this.textBoxForeignKeyName.TextChanged += new EventHandler(this.textBoxForeignKeyName_TextChanged);
			this.comboBoxSchema = NewComboBox("comboBoxSchema", 150, 55, 370, this.comboBoxSchema_TextChanged);
			this.comboBoxReferencedTable = NewComboBox("comboBoxReferencedTable", 150, 85, 370, this.comboBoxReferencedTable_TextChanged);
			this.comboBoxForeignColumn = NewComboBox("comboBoxForeignColumn", 15, 125, 200, null);
			this.comboBoxParentColumn = NewComboBox("comboBoxParentColumn", 235, 125, 200, null);
			this.buttonAddKeyMap = NewButton("buttonAddKeyMap", "+", 445, 124, this.buttonAddKeyMap_Click);
			this.buttonRemoveKeyMap = NewButton("buttonRemoveKeyMap", "-", 485, 124, this.buttonRemoveKeyMap_Click);
			this.listBoxKeyMaps = new ListBox();
			this.listBoxKeyMaps.AccessibleName = this.listBoxKeyMaps.Name = "listBoxKeyMaps";
			this.listBoxKeyMaps.SetBounds(15, 160, 505, 145);
			this.groupBoxForeignKeyDetails.Controls.AddRange(new Control[] {
				NewLabel("labelForeignKeyName", Resources.ForeignKeyName_Text, 15, 28),
				this.textBoxForeignKeyName,
				NewLabel("labelSchema", Resources.TableSchema_Text, 15, 58),
				this.comboBoxSchema,
				NewLabel("labelReferencedTable", Resources.TableName_Text, 15, 88),
				this.comboBoxReferencedTable,
				this.comboBoxForeignColumn, this.comboBoxParentColumn, this.buttonAddKeyMap, this.buttonRemoveKeyMap,
				this.listBoxKeyMaps });

			this.labelNoForeignKey = NewLabel("labelNoForeignKey", Resources.NoForeignKeyDefined_Text, 30, 380);
			this.labelNoForeignKey.Visible = false;

			this.Controls.AddRange(new Control[] { this.labelForeignKeys, this.comboBoxForeignKeyNames, this.buttonAddFK, this.buttonRemoveFK, this.groupBoxForeignKeyDetails, this.labelNoForeignKey });
			this.Size = new Size(601, 410);
			this.Controls.SetChildIndex(this.Description, 0);
			this.ResumeLayout(false);
		}

		private static Label NewLabel(string name, string text, int left, int top)
		{
			Label label = new Label();
			label.AccessibleName = label.Name = name;
			label.Text = text;
			label.SetBounds(left, top, 130, 20);
			return label;
		}

		private static Button NewButton(string name, string text, int left, int top, EventHandler click)
		{
			Button button = new Button();
			button.AccessibleName = button.Name = name;
			button.Text = text;
			button.SetBounds(left, top, 35, 23);
			button.Click += click;
			return button;
		}

		private static ComboBox NewComboBox(string name, int left, int top, int width, EventHandler textChanged)
		{
			ComboBox comboBox = new ComboBox();
			comboBox.AccessibleName = comboBox.Name = name;
			comboBox.SetBounds(left, top, width, 21);
			if (textChanged != null)
			{
				comboBox.TextChanged += textChanged;
			}
			return comboBox;
		}
	}
}
