using System.Collections.Generic;
using System.Linq;
using JalroNia.VisualStudio.DataTools.Wizards;
using Xunit;

namespace DataTools.Tests
{
	/// <summary>
	/// The statements the Add/Edit Table wizard runs (ReviewSql, ReviewSqlEdit) and the one Copy
	/// Definition runs, built from the table its steps fill in. They run once a provider runs.
	/// </summary>
	public class TableStatementTests
	{
		static Column NewColumn(string product, string name, string type, bool allowNull)
		{
			Column column = new Column();
			column.ColumnName = name;
			column.ColumnDataType = DataTypes.GetDataTypes(product, WizardState.Create).Find(t => t.DataTypeName == type);
			column.IsAllowNull = column.ExistingIsAllowNull = allowNull;
			return column;
		}

		static Table Orders()
		{
			Table table = new Table(WizardState.Create);
			table.TableSchema = "dbo";
			table.TableName = "Orders";
			Column id = NewColumn("Microsoft SQL Server", "Id", "Int", false);
			Column name = NewColumn("Microsoft SQL Server", "Name", "VarChar", true);
			name.IsLengthField = true;
			name.Length = 20;
			name.DefaultValue = "it's";
			table.AddColumn(id);
			table.AddColumn(name);
			PrimaryKey primaryKey = new PrimaryKey { PrimaryKeyName = "Orders_PK" };
			primaryKey.ColumnNames.Add(id);
			table.AddPrimaryKey(primaryKey);
			UniqueKey uniqueKey = new UniqueKey { UniqueKeyName = "Orders_UK_1" };
			uniqueKey.ColumnNames.Add(name);
			table.AddUniqueKey(uniqueKey);
			ForeignKey foreignKey = new ForeignKey { ForeignKeyName = "Orders_FK_1", TableSchemaName = "dbo", ReferencedTableName = "Customers" };
			foreignKey.KeyMaps.Add(new KeyMap { ForeignColumn = id, ParentKeyColumnName = "CustomerId" });
			table.AddForeignKey(foreignKey);
			return table;
		}

		[Fact]
		public void CreateTableThenOneConstraintPerKey()
		{
			Assert.Equal(new List<string> {
				"CREATE TABLE \"dbo\".\"Orders\" (\n    \"Id\" Int NOT NULL,\n    \"Name\" VarChar(20) DEFAULT 'it''s'\n)",
				"ALTER TABLE \"dbo\".\"Orders\" ADD CONSTRAINT \"Orders_PK\" PRIMARY KEY (\"Id\")",
				"ALTER TABLE \"dbo\".\"Orders\" ADD CONSTRAINT \"Orders_UK_1\" UNIQUE (\"Name\")",
				"ALTER TABLE \"dbo\".\"Orders\" ADD CONSTRAINT \"Orders_FK_1\" FOREIGN KEY (\"Id\") REFERENCES \"dbo\".\"Customers\" (\"CustomerId\")",
			}, Orders().GetSQL("Microsoft SQL Server", null));
		}

		/// <summary>
		/// Copy Definition: one statement with the keys inside, in the product's quoting; Sybase
		/// names a nullable column NULL.
		/// </summary>
		[Fact]
		public void CopyDefinitionIsOneStatementInTheProductsDialect()
		{
			Assert.Equal("CREATE TABLE [dbo].[Orders] (\n    [Id] Int NOT NULL,\n    [Name] VarChar(20) DEFAULT 'it''s' NULL,\n"
				+ "    CONSTRAINT [Orders_PK] PRIMARY KEY ([Id]),\n    CONSTRAINT [Orders_UK_1] UNIQUE ([Name]),\n"
				+ "    CONSTRAINT [Orders_FK_1] FOREIGN KEY ([Id]) REFERENCES [dbo].[Customers] ([CustomerId])\n)",
				Orders().GetSQL("Sybase SQL Server"));
		}

		/// <summary>
		/// Edit: against the table as read, the changed key is dropped first, then the removed
		/// column; the changed column is modified, the new one added, and the new key added last.
		/// </summary>
		[Fact]
		public void EditAltersOnlyWhatChanged()
		{
			Table table = new Table(WizardState.Edit);
			table.TableSchema = "HR";
			table.TableName = "EMP";
			Column id = NewColumn("Oracle", "ID", "Number", false);
			Column name = NewColumn("Oracle", "NAME", "VarChar2", true);
			Column old = NewColumn("Oracle", "OLD", "VarChar2", true);
			foreach (Column column in new[] { id, name, old })
			{
				column.State = StateOfObject.Existing;
				column.IsLengthField = column.ColumnDataType.IsLengthFieldPresent;
				column.Length = 20;
				table.AddColumn(column);
			}
			PrimaryKey primaryKey = new PrimaryKey { PrimaryKeyName = "EMP_PK", State = StateOfObject.Existing };
			primaryKey.ColumnNames.Add(id);
			table.AddPrimaryKey(primaryKey);
			table.ManitainCopy();

			Assert.True(table.RemoveColumn(old));
			name.Length = 40;
			name.IsAllowNull = false;
			name.State = StateOfObject.ExistingAndModified;
			Column age = NewColumn("Oracle", "AGE", "Number", false);
			age.DefaultValue = "0";
			table.AddColumn(age);
			table.ClearPrimaryKey();
			PrimaryKey newKey = new PrimaryKey { PrimaryKeyName = "EMP_PK2" };
			newKey.ColumnNames.AddRange(new[] { id, name });
			table.AddPrimaryKey(newKey);

			Assert.Equal(new List<string> {
				"ALTER TABLE \"HR\".\"EMP\" DROP CONSTRAINT \"EMP_PK\"",
				"ALTER TABLE \"HR\".\"EMP\" DROP COLUMN \"OLD\"",
				"ALTER TABLE \"HR\".\"EMP\" MODIFY \"NAME\" VarChar2(40) NOT NULL",
				"ALTER TABLE \"HR\".\"EMP\" ADD \"AGE\" Number DEFAULT '0' NOT NULL",
				"ALTER TABLE \"HR\".\"EMP\" ADD CONSTRAINT \"EMP_PK2\" PRIMARY KEY (\"ID\", \"NAME\")",
			}, table.SqlForEdit("Oracle", null));
		}

		/// <summary>
		/// A product name that matches no provider gets no provider types:
		/// editing gives only Unknown, creating an empty list.
		/// </summary>
		[Fact]
		public void AnUnknownProductHasNoProviderTypes()
		{
			Assert.Equal(new[] { "Unknown" }, DataTypes.GetDataTypes("Adaptive Server Enterprise", WizardState.Edit).Select(t => t.DataTypeName));
			Assert.Empty(DataTypes.GetDataTypes("Adaptive Server Enterprise", WizardState.Create));
		}

		/// <summary>
		/// Add View: a column name two tables share is given a table-qualified alias.
		/// </summary>
		[Fact]
		public void CreateViewAliasesSharedColumnNames()
		{
			View view = new View { ViewSchema = "dbo", ViewName = "V" };
			TableForView first = new TableForView { TableName = "T1" };
			first.AddColumn("a");
			first.AddColumn("b");
			TableForView second = new TableForView { TableName = "T2" };
			second.AddColumn("b");
			view.SelectedTables.Add(first);
			view.SelectedTables.Add(second);
			Assert.Equal("CREATE VIEW \"dbo\".\"V\" AS \n    SELECT \"T1\".\"a\", \"T1\".\"b\" AS \"T1_b\", \"T2\".\"b\" AS \"T2_b\"\n     FROM \"dbo\".\"T1\", \"dbo\".\"T2\"",
				view.GetSQL("Microsoft SQL Server"));
		}
	}
}
