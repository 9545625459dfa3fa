namespace JalroNia.VisualStudio.DataTools.Wizards
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Text;
	using System.Windows.Forms;
	using JalroNia.VisualStudio.DataTools.Common;
	using Microsoft.VisualStudio.Data;

	/// <summary>
	/// The table the Add/Edit/Open Table wizard works on: its columns and keys, and the statements
	/// that create it (GetSQL) or bring an existing table in line with it (SqlForEdit). Names are
	/// quoted and clauses worded per product from Constants.InfoTable.
	/// </summary>
	internal class Table
	{
		#region InfoTable columns
		private const int OpenQuote = 0;
		private const int CloseQuote = 1;
		private const int DropColumn = 2;
		private const int AlterColumn = 3;
		private const int SetDataType = 4;
		private const int NullKeyword = 5;
		private const int DefaultKeyword = 6;
		#endregion

		internal string TableName;
		internal string TableSchema;
		internal List<Column> ColumnList;
		internal PrimaryKey PrimaryKeyDetail;
		internal List<UniqueKey> UniqueKeys;
		internal List<ForeignKey> ForeignKeys;

		private readonly WizardState wizState;
		// The table as it stood when the wizard read it (ManitainCopy); SqlForEdit compares with it.
		private Table original;
		private int product;

		internal Table(WizardState state)
		{
			this.wizState = state;
			this.ColumnList = new List<Column>();
			this.PrimaryKeyDetail = new PrimaryKey();
			this.UniqueKeys = new List<UniqueKey>();
			this.ForeignKeys = new List<ForeignKey>();
		}

		#region Columns and keys
		internal void AddColumn(Column column)
		{
			this.ColumnList.Add(column);
		}

		/// <summary>
		/// Removes a column and takes it out of the keys. In the Edit wizard a column of the
		/// database that a key uses is refused (false), with a message.
		/// </summary>
		internal bool RemoveColumn(Column column)
		{
			if (this.wizState == WizardState.Edit && column.State != StateOfObject.New)
			{
				if (!(CheckColumnInPrimaryKey(column, true) && CheckColumnInUniqueKeys(column, true)
					&& CheckColumnInForeignKeys(column, true)))
				{
					return false;
				}
			}
			this.ColumnList.Remove(column);
			this.PrimaryKeyDetail.ColumnNames.Remove(column);
			foreach (UniqueKey uniqueKey in this.UniqueKeys)
			{
				uniqueKey.ColumnNames.Remove(column);
			}
			foreach (ForeignKey foreignKey in this.ForeignKeys)
			{
				foreignKey.KeyMaps.RemoveAll(delegate(KeyMap keyMap) { return keyMap.ForeignColumn == column; });
			}
			return true;
		}

		internal void AddPrimaryKey(PrimaryKey primaryKey)
		{
			this.PrimaryKeyDetail = primaryKey;
		}

		internal void ClearPrimaryKey()
		{
			this.PrimaryKeyDetail = new PrimaryKey();
		}

		internal void AddUniqueKey(UniqueKey uniqueKey)
		{
			this.UniqueKeys.Add(uniqueKey);
		}

		internal void RemoveUniqueKey(UniqueKey uniqueKey)
		{
			this.UniqueKeys.Remove(uniqueKey);
		}

		internal void AddForeignKey(ForeignKey foreignKey)
		{
			this.ForeignKeys.Add(foreignKey);
		}

		internal void RemoveForeignKey(ForeignKey foreignKey)
		{
			this.ForeignKeys.Remove(foreignKey);
		}

		/// <summary>
		/// True when the column is free of the primary key; otherwise false, with a message when
		/// showMessage is set.
		/// </summary>
		internal bool CheckColumnInPrimaryKey(Column column, bool showMessage)
		{
			return IsFree(!this.PrimaryKeyDetail.ColumnNames.Contains(column), showMessage);
		}

		/// <summary>
		/// True when no unique key uses the column.
		/// </summary>
		internal bool CheckColumnInUniqueKeys(Column column, bool showMessage)
		{
			bool free = true;
			foreach (UniqueKey uniqueKey in this.UniqueKeys)
			{
				free &= !uniqueKey.ColumnNames.Contains(column);
			}
			return IsFree(free, showMessage);
		}

		/// <summary>
		/// True when no foreign key maps the column.
		/// </summary>
		internal bool CheckColumnInForeignKeys(Column column, bool showMessage)
		{
			bool free = true;
			foreach (ForeignKey foreignKey in this.ForeignKeys)
			{
				foreach (KeyMap keyMap in foreignKey.KeyMaps)
				{
					free &= keyMap.ForeignColumn != column && !column.ColumnName.Equals(keyMap.ForeignKeyColumnName);
				}
			}
			return IsFree(free, showMessage);
		}

		private static bool IsFree(bool free, bool showMessage)
		{
			if (!free && showMessage)
			{
				MessageBox.Show(Resources.EditColumnDeleteError_Text, Resources.Error_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return free;
		}

		/// <summary>
		/// Keeps a copy of the table as read from the database, for SqlForEdit.
		/// </summary>
		internal void ManitainCopy()
		{
			this.original = new Table(this.wizState);
			this.original.TableName = this.TableName;
			this.original.TableSchema = this.TableSchema;
			Dictionary<Column, Column> copies = new Dictionary<Column, Column>();
			foreach (Column column in this.ColumnList)
			{
				copies[column] = (Column)column.Clone();
				this.original.ColumnList.Add(copies[column]);
			}
			this.original.PrimaryKeyDetail.PrimaryKeyName = this.PrimaryKeyDetail.PrimaryKeyName;
			this.original.PrimaryKeyDetail.State = this.PrimaryKeyDetail.State;
			this.original.PrimaryKeyDetail.ColumnNames.AddRange(this.PrimaryKeyDetail.ColumnNames.ConvertAll(delegate(Column c) { return copies[c]; }));
			foreach (UniqueKey uniqueKey in this.UniqueKeys)
			{
				UniqueKey copy = new UniqueKey();
				copy.UniqueKeyName = uniqueKey.UniqueKeyName;
				copy.State = uniqueKey.State;
				copy.ColumnNames.AddRange(uniqueKey.ColumnNames.ConvertAll(delegate(Column c) { return copies[c]; }));
				this.original.UniqueKeys.Add(copy);
			}
			this.original.ForeignKeys.AddRange(this.ForeignKeys);
		}
		#endregion

		#region SQL
		/// <summary>
		/// One CREATE TABLE statement with the keys inside it (Copy Definition).
		/// </summary>
		internal string GetSQL(string productName)
		{
			this.product = (int)Utilities.GetProviderType(productName);
			List<string> parts = new List<string>();
			foreach (Column column in this.ColumnList)
			{
				parts.Add(ColumnDefinition(column));
			}
			if (HasPrimaryKey(this.PrimaryKeyDetail))
			{
				parts.Add(PrimaryKeyClause(this.PrimaryKeyDetail));
			}
			foreach (UniqueKey uniqueKey in this.UniqueKeys)
			{
				parts.Add(UniqueKeyClause(uniqueKey));
			}
			foreach (ForeignKey foreignKey in this.ForeignKeys)
			{
				parts.Add(ForeignKeyClause(foreignKey));
			}
			return CreateTable(parts);
		}

		/// <summary>
		/// CREATE TABLE with the columns, then one ALTER TABLE ... ADD CONSTRAINT per key.
		/// </summary>
		internal List<string> GetSQL(string productName, DataConnection connection)
		{
			this.product = (int)Utilities.GetProviderType(productName);
			List<string> parts = new List<string>();
			foreach (Column column in this.ColumnList)
			{
				parts.Add(ColumnDefinition(column));
			}
			List<string> statements = new List<string>();
			statements.Add(CreateTable(parts));
			AddKeyStatements(statements, null);
			return statements;
		}

		/// <summary>
		/// The ALTER TABLE statements that turn the table read at the start (ManitainCopy) into
		/// this one: keys that went or changed are dropped, columns dropped, added and altered,
		/// then the new keys added.
		/// </summary>
		internal List<string> SqlForEdit(string productName, DataConnection connection)
		{
			this.product = (int)Utilities.GetProviderType(productName);
			List<string> statements = new List<string>();
			Table before = this.original ?? new Table(this.wizState);

			foreach (ForeignKey foreignKey in before.ForeignKeys)
			{
				if (!this.ForeignKeys.Contains(foreignKey))
				{
					statements.Add(AlterTable("DROP CONSTRAINT " + Quote(foreignKey.ForeignKeyName)));
				}
			}
			foreach (UniqueKey uniqueKey in before.UniqueKeys)
			{
				if (this.UniqueKeys.Find(delegate(UniqueKey k) { return k.UniqueKeyName == uniqueKey.UniqueKeyName && k.State != StateOfObject.New; }) == null)
				{
					statements.Add(AlterTable("DROP CONSTRAINT " + Quote(uniqueKey.UniqueKeyName)));
				}
			}
			bool primaryKeyChanged = !SameKey(before.PrimaryKeyDetail, this.PrimaryKeyDetail);
			if (HasPrimaryKey(before.PrimaryKeyDetail) && primaryKeyChanged)
			{
				statements.Add(AlterTable("DROP CONSTRAINT " + Quote(before.PrimaryKeyDetail.PrimaryKeyName)));
			}

			foreach (Column column in before.ColumnList)
			{
				if (FindColumn(this.ColumnList, column.ColumnName) == null)
				{
					statements.Add(AlterTable(Info(DropColumn) + " " + Quote(column.ColumnName)));
				}
			}
			foreach (Column column in this.ColumnList)
			{
				if (column.State == StateOfObject.New)
				{
					statements.Add(AlterTable("ADD " + ColumnDefinition(column)));
				}
				else if (column.State == StateOfObject.ExistingAndModified)
				{
					Column old = FindColumn(before.ColumnList, column.ColumnName);
					if (old == null || !old.Equals(column))
					{
						statements.Add(AlterTable(ModifyColumn(column)));
						if (Info(SetDataType).Length > 0 && column.IsAllowNull != column.ExistingIsAllowNull)
						{
							statements.Add(AlterTable(Info(AlterColumn) + " " + Quote(column.ColumnName) + (column.IsAllowNull ? " DROP NOT NULL" : " SET NOT NULL")));
						}
					}
				}
			}

			AddKeyStatements(statements, primaryKeyChanged ? null : this.PrimaryKeyDetail);
			return statements;
		}

		/// <summary>
		/// ALTER TABLE ... ADD CONSTRAINT for the primary key (unless it is skip) and each new
		/// unique and foreign key.
		/// </summary>
		private void AddKeyStatements(List<string> statements, PrimaryKey skip)
		{
			if (HasPrimaryKey(this.PrimaryKeyDetail) && this.PrimaryKeyDetail != skip)
			{
				statements.Add(AlterTable("ADD " + PrimaryKeyClause(this.PrimaryKeyDetail)));
			}
			foreach (UniqueKey uniqueKey in this.UniqueKeys)
			{
				if (uniqueKey.State == StateOfObject.New)
				{
					statements.Add(AlterTable("ADD " + UniqueKeyClause(uniqueKey)));
				}
			}
			foreach (ForeignKey foreignKey in this.ForeignKeys)
			{
				if (foreignKey.State == StateOfObject.New)
				{
					statements.Add(AlterTable("ADD " + ForeignKeyClause(foreignKey)));
				}
			}
		}

		private string CreateTable(List<string> parts)
		{
			StringBuilder sql = new StringBuilder();
			sql.Append("CREATE TABLE ").Append(QualifiedName(this.TableSchema, this.TableName)).Append(" (");
			for (int index = 0; index < parts.Count; index++)
			{
				sql.Append(Environment.NewLine).Append(Constants.Tab).Append(parts[index]);
				if (index != parts.Count - 1)
				{
					sql.Append(",");
				}
			}
			sql.Append(Environment.NewLine).Append(")");
			return sql.ToString();
		}

		/// <summary>
		/// name type [DEFAULT value] [NOT NULL]; a nullable column gets the product's NULL word.
		/// </summary>
		private string ColumnDefinition(Column column)
		{
			StringBuilder sql = new StringBuilder();
			sql.Append(Quote(column.ColumnName)).Append(" ").Append(TypeOf(column));
			if (!String.IsNullOrEmpty(column.DefaultValue))
			{
				sql.Append(" ").Append(Info(DefaultKeyword)).Append(" ");
				if (column.ColumnDataType.QuotesNotRequired)
				{
					sql.Append(column.DefaultValue);
				}
				else
				{
					sql.Append("'").Append(column.DefaultValue.Replace("'", "''")).Append("'");
				}
			}
			AppendNullability(sql, column.IsAllowNull);
			return sql.ToString();
		}

		/// <summary>
		/// ALTER COLUMN / MODIFY name [SET DATA TYPE] type. Where the product words a nullable
		/// column with NULL (MODIFY), nullability is given only when it changed; with SET DATA
		/// TYPE it is not given here: a change of it is an ALTER COLUMN ... DROP NOT NULL / SET
		/// NOT NULL of its own (SqlForEdit).
		/// </summary>
		private string ModifyColumn(Column column)
		{
			StringBuilder sql = new StringBuilder();
			sql.Append(Info(AlterColumn)).Append(" ").Append(Quote(column.ColumnName)).Append(" ")
				.Append(Info(SetDataType)).Append(TypeOf(column));
			if (Info(SetDataType).Length == 0 && (Info(NullKeyword).Length == 0 || column.IsAllowNull != column.ExistingIsAllowNull))
			{
				AppendNullability(sql, column.IsAllowNull);
			}
			return sql.ToString();
		}

		private void AppendNullability(StringBuilder sql, bool isAllowNull)
		{
			string word = isAllowNull ? Info(NullKeyword) : "NOT NULL";
			if (word.Length > 0)
			{
				sql.Append(" ").Append(word);
			}
		}

		private static string TypeOf(Column column)
		{
			return column.ColumnDataType.GetSqlString(column.IsLengthField, column.IsPrecisionField, column.Length, column.Precision, column.Scale);
		}

		private string PrimaryKeyClause(PrimaryKey primaryKey)
		{
			return "CONSTRAINT " + Quote(primaryKey.PrimaryKeyName) + " PRIMARY KEY (" + ColumnNames(primaryKey.ColumnNames) + ")";
		}

		private string UniqueKeyClause(UniqueKey uniqueKey)
		{
			return "CONSTRAINT " + Quote(uniqueKey.UniqueKeyName) + " UNIQUE (" + ColumnNames(uniqueKey.ColumnNames) + ")";
		}

		private string ForeignKeyClause(ForeignKey foreignKey)
		{
			List<string> foreignColumns = new List<string>();
			List<string> parentColumns = new List<string>();
			foreach (KeyMap keyMap in foreignKey.KeyMaps)
			{
				string columnName = keyMap.ForeignColumn != null && keyMap.ForeignColumn.ColumnName != null
					? keyMap.ForeignColumn.ColumnName : keyMap.ForeignKeyColumnName;
				foreignColumns.Add(Quote(columnName));
				parentColumns.Add(Quote(keyMap.ParentKeyColumnName));
			}
			return "CONSTRAINT " + Quote(foreignKey.ForeignKeyName) + " FOREIGN KEY (" + String.Join(", ", foreignColumns.ToArray())
				+ ") REFERENCES " + QualifiedName(foreignKey.TableSchemaName, foreignKey.ReferencedTableName)
				+ " (" + String.Join(", ", parentColumns.ToArray()) + ")";
		}

		private string ColumnNames(List<Column> columns)
		{
			return String.Join(", ", columns.ConvertAll(delegate(Column c) { return Quote(c.ColumnName); }).ToArray());
		}

		private string AlterTable(string action)
		{
			return "ALTER TABLE " + QualifiedName(this.TableSchema, this.TableName) + " " + action;
		}

		private string QualifiedName(string schema, string name)
		{
			return String.IsNullOrEmpty(schema) ? Quote(name) : Quote(schema) + "." + Quote(name);
		}

		private string Quote(string name)
		{
			return Info(OpenQuote) + name + Info(CloseQuote);
		}

		private string Info(int index)
		{
			return Constants.InfoTable[this.product, index];
		}

		private static bool HasPrimaryKey(PrimaryKey primaryKey)
		{
			return primaryKey.PrimaryKeyName != null && primaryKey.ColumnNames.Count > 0;
		}

		/// <summary>
		/// Same name and the same columns, by name, in the same order.
		/// </summary>
		private static bool SameKey(PrimaryKey before, PrimaryKey now)
		{
			if (before.PrimaryKeyName != now.PrimaryKeyName || before.ColumnNames.Count != now.ColumnNames.Count)
			{
				return false;
			}
			for (int index = 0; index < now.ColumnNames.Count; index++)
			{
				if (before.ColumnNames[index].ColumnName != now.ColumnNames[index].ColumnName)
				{
					return false;
				}
			}
			return true;
		}

		private static Column FindColumn(List<Column> columns, string columnName)
		{
			return columns.Find(delegate(Column c) { return c.ColumnName == columnName; });
		}
		#endregion
	}
}
