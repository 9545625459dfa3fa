/*
 * Static helpers for the table and view wizards. They read table metadata through the provider's
 * ADO.NET DbConnection schema collections, build wizard model objects from it, run SQL and refresh
 * the explorer node, and keep WinForms list boxes, combo boxes and tree nodes in step.
 * PopulateTable is the main path. It takes the table's schema and name from the hierarchy object
 * identifier, then calls the Get*Collection helpers in turn for columns, primary key, unique keys
 * and foreign keys, and ties their rows back to columns by name, ignoring case. ExecuteSQLCommand
 * calls Refresh only after the command succeeds. Provider names are mapped by exact string both to
 * identifier positions and to ProviderType values.
 */
namespace JalroNia.VisualStudio.DataTools.Wizards 
{
	using System;
	using System.Data;
	using System.Windows.Forms;
	using System.Collections.Generic;
	using System.Text;
	using Microsoft.VisualStudio.Data;
	using JalroNia.VisualStudio.DataTools.Common;

	/// <summary>
	/// Utilities class contains all the utility methods. 
	/// </summary>
	internal class Utilities
	{
		/// <summary>
		/// Private, so no instance can be made; every member is static.
		/// </summary>
		private Utilities()
		{
		}

		/// <summary>
		/// Formats one byte as "0x" plus two uppercase hex digits from Digits, high nibble first.
		/// For example, 171 gives (171 &amp; 0xf0) &gt;&gt; 4 = 10 → "A" and 171 &amp; 0x0f = 11 →
		/// "B", so the result is "0xAB".
		/// </summary>
		static internal string GetHexString(byte value)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			sb.Append("0x");
			sb.Append(Utilities.Digits[(value & 0xf0) >> 4]);
			sb.Append(Utilities.Digits[value & 0x0f]);

			return sb.ToString();
		}

		/// <summary>
		/// Reverses GetHexString. The first two characters are skipped as the prefix, and each
		/// later character shifts the result left by four bits and adds its value, so "0x3F" gives
		/// 3, then 3*16 + 15 = 63. Letters are matched after ToUpper, and any other character goes
		/// to byte.Parse, which throws for a non-digit. The cast to byte keeps only the low eight
		/// bits, so with more than two digits only the last two count. A string of two characters
		/// or fewer gives 0.
		/// </summary>
		static internal byte GetHexStringToByte(string value)
		{
			string strUppper = value.ToUpper();
			byte result = 0;
			byte digit;
			for( int i=2;i<strUppper.Length;i++)
			{
				digit = 0;
				switch(strUppper[i])
				{
					case 'A':						
						digit = 10;
						break;
					case 'B':
						digit = 11;
						break;
					case 'C':
						digit = 12;
						break;
					case 'D':
						digit = 13;
						break;
					case 'E':
						digit = 14;
						break;
					case 'F':
						digit = 15;
						break;
					default:
						digit = byte.Parse(strUppper[i].ToString());
						break;
				}			
				result = (byte)((result<<4)+digit);				
			}
					
			return result;
		}
		
		/// <summary>
		/// Refills listBox with Column objects from table.ColumnList, in list order. With noCheck
		/// false, only columns whose IsAllowNull is false are offered. The selection is cleared
		/// before the items.
		/// </summary>
		static internal void PopulateAvailableColumnList(ListBox listBox, Table table, bool noCheck)
		{
			listBox.SelectedItems.Clear();
			listBox.Items.Clear();

			for ( int index = 0; index < table.ColumnList.Count; index++)
			{
				if (noCheck == true || table.ColumnList[index].IsAllowNull == false)
					listBox.Items.Add(table.ColumnList[index]);
			}
		}

		/// <summary>
		/// True when some other item (one not Equals to obj) has the same ToString text as obj,
		/// ignoring case. obj itself is skipped, so an item already in the collection does not
		/// collide with itself.
		/// </summary>
		static internal bool CheckNameCollision(ComboBox.ObjectCollection items, object obj)
		{
			foreach (object item in items)
			{
				if (!item.Equals(obj) && item.ToString().Equals(obj.ToString(), StringComparison.InvariantCultureIgnoreCase))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the index of the first column whose name matches, ignoring case, or -1.
		/// PopulateTable uses it to tie key rows back to Column objects.
		/// </summary>
		static internal int GetColumnIndexInColumnList(List<Column> colList, string columnName)
		{
			for(int i=0;i<colList.Count;i++)
			{
				if (colList[i].ColumnName.Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Same first-match search over data type names, ignoring case; returns -1 when the name is
		/// absent.
		/// </summary>
		static internal int GetDataTypeIndex(List<DataType> dataType, string dataTypeName)
		{
			for(int i=0;i<dataType.Count;i++)
			{
				if (dataType[i].DataTypeName.Equals(dataTypeName, StringComparison.InvariantCultureIgnoreCase))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// keyIndex names the column of keyCollection to compare. Returns true if any row's value
		/// equals keyName, ignoring case; PopulateTable uses it with "TABLE_NAME" to find a free
		/// copy name.
		/// </summary>
		static internal bool CheckKeyName(DataTable keyCollection, string keyName, string keyIndex)
		{
			for (int i=0; i<keyCollection.Rows.Count;i++)
			{
				if (keyCollection.Rows[i][keyIndex].ToString().Equals(keyName, StringComparison.InvariantCultureIgnoreCase) == true)
					return true;
			}
			return false;
		}

		/// <summary>
		/// True if any item other than the one at selectedIndex has the same text, ignoring case.
		/// selectedIndex must be a valid item index, because it is read whenever another item
		/// exists.
		/// </summary>
		internal static bool CheckColumnNameInListbox(ListBox listBox, int selectedIndex)
		{
			bool match = false;
			for (int i=0;i<listBox.Items.Count;i++)
			{
				if(i!=selectedIndex && listBox.Items[i].ToString().Equals(listBox.Items[selectedIndex].ToString(),StringComparison.InvariantCultureIgnoreCase))
				{
					match = true;
					break;
				}
			}
			return match;							
		}

		/// <summary>
		/// Index of the first node whose Text matches, ignoring case, or -1. Only the given level
		/// is searched, not child nodes.
		/// </summary>
		static internal int FindNodeIndex(TreeNodeCollection nodeCollection, string nodeText)
		{
			int index = -1;
			for(int i=0;i<nodeCollection.Count;i++)
			{
				if (nodeCollection[i].Text.Equals(nodeText, StringComparison.InvariantCultureIgnoreCase))
				{
					index = i;
					break;
				}
			}
			return index;
		}
		                 
		/// <summary>
		/// Always returns a Table. If any step throws, the error is shown and traced, and whatever
		/// was filled in before the failure is returned.
		/// </summary>
		static internal Table PopulateTable(string providerName, DataViewHierarchyAccessor hierarchyAccessor, int itemId, bool isCopy, WizardState wizState)
		{
			Table table;
			
			table = new Table(wizState);

			try
			{	
				object[] objId = hierarchyAccessor.GetObjectIdentifier(itemId);

				// The table-name slot in the identifier depends on the provider, and the schema
				// sits one slot before it. For example, with "DB2" the name is at 1 and the schema
				// at 0.
				string tableName = objId[Utilities.GetTableNameIndexInObjectIdentifier(providerName)].ToString();

               // get the schema name from the object identifier.

                table.TableSchema = objId[Utilities.GetTableNameIndexInObjectIdentifier(providerName) - 1].ToString();
				
				table.TableName = tableName;

				List<DataType> dataTypeList = DataTypes.GetDataTypes(providerName, wizState, hierarchyAccessor.Connection);

				//get columns				
				DataTable dataTable = GetColumnCollection(table.TableSchema, table.TableName, hierarchyAccessor.Connection);
				int indexColumnName;
				Column column;
				for(indexColumnName=0; indexColumnName<dataTable.Rows.Count;indexColumnName++)
				{
					column = new Column();
					column.State = StateOfObject.Existing;
					column.ColumnName = dataTable.Rows[indexColumnName]["Name"].ToString();
					// UserDataType is trimmed before the lookup in dataTypeList, which ignores
					// case.
					string dataTypeName = dataTable.Rows[indexColumnName]["UserDataType"].ToString().Trim();
                    
					int indexColumnDataType = GetDataTypeIndex(dataTypeList, dataTypeName);
					if (indexColumnDataType != -1)
					{
						column.ColumnDataType = dataTypeList[indexColumnDataType];
					}
					else
					{						
						column.ColumnDataType = dataTypeList[dataTypeList.Count - 1];//identify it as Unknown Type
					}
					
					column.IsAllowNull = (bool)dataTable.Rows[indexColumnName]["Nullable"];					
					column.ExistingIsAllowNull = column.IsAllowNull;					
					string length = dataTable.Rows[indexColumnName]["Length"].ToString();
				
					// Length is set only when the data type has a length field and the provider
					// returned a non-empty value. A value that cannot be parsed throws and ends
					// the whole load.
					if (column.ColumnDataType.IsLengthFieldPresent == true && length.Length > 0)
					{	
						column.Length = uint.Parse(length, System.Globalization.CultureInfo.InvariantCulture);
						column.IsLengthField = true;
					}

					string precisionValue = dataTable.Rows[indexColumnName]["Precision"].ToString();
					string scaleValue = dataTable.Rows[indexColumnName]["Scale"].ToString();
					
					// Precision and scale are taken together, and only when both are non-empty; if
					// either is empty, neither flag is set.
					if (column.ColumnDataType.IsPrecisionFieldPresent == true && precisionValue.Length > 0 && scaleValue.Length > 0)
					{
						column.Precision = uint.Parse(precisionValue, System.Globalization.CultureInfo.InvariantCulture);
						column.Scale = uint.Parse(scaleValue, System.Globalization.CultureInfo.InvariantCulture);
						column.IsPrecisionField = true;
						column.IsScaleField = true;
					}

					//add the column to the table
					table.AddColumn(column);
				}

				//get primary key
				DataTable uniqueConstraints = GetUniqueKeyCollection(table.TableSchema, table.TableName, hierarchyAccessor.Connection);
				// Only the first row with IsPrimary=true is used; its Name picks out which
				// PrimaryKeys rows belong to the key.
				DataRow[] primaryKeyRows = GetPrimaryKeyRows(uniqueConstraints);

				PrimaryKey primaryKey = new PrimaryKey();

				if(primaryKeyRows != null && primaryKeyRows.Length != 0)
				{
					primaryKey.PrimaryKeyName = primaryKeyRows[0]["Name"].ToString();
					primaryKey.State = StateOfObject.Existing;
				}
				DataTable keyCollection = GetPrimaryKeyCollection(table.TableSchema, table.TableName, hierarchyAccessor.Connection);
				if (primaryKey.PrimaryKeyName != null)
				{
					for(int index = 0; index<keyCollection.Rows.Count;index ++)
					{
						// PK_NAME is compared with case-sensitive Equals, unlike the column
						// lookup, which ignores case. A key column missing from ColumnList is
						// skipped, and the key is added only if at least one column matched.
						if (keyCollection.Rows[index]["PK_NAME"].ToString().Equals(primaryKey.PrimaryKeyName))
						{
							int indexColumnInColumnList = GetColumnIndexInColumnList(table.ColumnList, keyCollection.Rows[index]["COLUMN_NAME"].ToString());
							
							if(indexColumnInColumnList != -1)
								primaryKey.ColumnNames.Add(table.ColumnList[indexColumnInColumnList]);
						}
					}
					if (primaryKey.ColumnNames.Count != 0)
						table.AddPrimaryKey(primaryKey);
				}


				//get unique key
				DataRow[] uniqueKeyRows = GetUniqueKeyRows(uniqueConstraints);

				// The index collection is fetched only when there is at least one non-primary
				// unique constraint. Each constraint's columns are the index rows whose INDEX_NAME
				// equals its name exactly. A constraint with an empty name or with no matched
				// columns is dropped.
				if (uniqueKeyRows.Length > 0)
				{
					DataTable indexTable = GetIndexCollection(table.TableSchema, table.TableName, hierarchyAccessor.Connection);
					for (int index = 0; index < uniqueKeyRows.Length; index ++)
					{
						UniqueKey uniqueKey = new UniqueKey();
						uniqueKey.State = StateOfObject.Existing;
						uniqueKey.UniqueKeyName = uniqueKeyRows[index]["Name"].ToString();
						if (uniqueKey.UniqueKeyName.Length != 0)
						{
							for(int innerIndex = 0; innerIndex < indexTable.Rows.Count; innerIndex ++)
							{
								if (uniqueKey.UniqueKeyName.Equals(indexTable.Rows[innerIndex]["INDEX_NAME"].ToString()))
								{
									int indexColumnInColumnList = GetColumnIndexInColumnList(table.ColumnList, indexTable.Rows[innerIndex]["COLUMN_NAME"].ToString());
									if(indexColumnInColumnList != -1)
										uniqueKey.ColumnNames.Add(table.ColumnList[indexColumnInColumnList]);
								}
							}

							if(uniqueKey.ColumnNames.Count > 0)
								table.AddUniqueKey(uniqueKey);
						}
					}
				}
				

				//get foreign key
				DataTable dataTableForeignKeyNames = GetForeignKeyNames(table.TableSchema, table.TableName, hierarchyAccessor.Connection);
				DataTable foreignKeyCollection = null;
                // Detailed foreign key rows are fetched only when VS.ForeignKeys returned names.
                // The loop below runs only in that case, so foreignKeyCollection is not read while
                // null.
                if (dataTableForeignKeyNames.Rows.Count > 0)
				{
					foreignKeyCollection = GetForeignKeyCollection(table.TableSchema, table.TableName, hierarchyAccessor.Connection);
                }
                
			    for (int indexOuter=0; indexOuter<dataTableForeignKeyNames.Rows.Count; indexOuter++)
				{
					ForeignKey forignKey = new ForeignKey();
					forignKey.State = StateOfObject.Existing;
					forignKey.ForeignKeyName =  dataTableForeignKeyNames.Rows[indexOuter]["Name"].ToString();
					if (forignKey.ForeignKeyName.Length > 0)
					{
						for(int indexInner=0;indexInner<foreignKeyCollection.Rows.Count;indexInner++)
						{
							KeyMap keyMap = new KeyMap();
							// Rows are matched to the key by FK_NAME, ignoring case, and each
							// match adds one KeyMap. A KeyMap is added even when its FK column is
							// not in ColumnList; ForeignColumn then stays unset. The referenced
							// schema and table are overwritten by every matching row, so the last
							// one wins.
							if (foreignKeyCollection.Rows[indexInner]["FK_NAME"].ToString().Equals(forignKey.ForeignKeyName, StringComparison.InvariantCultureIgnoreCase))
							{	
								forignKey.TableSchemaName = foreignKeyCollection.Rows[indexInner]["PK_TABLE_SCHEMA"].ToString();
								forignKey.ReferencedTableName = foreignKeyCollection.Rows[indexInner]["PK_TABLE_NAME"].ToString();
								keyMap.ParentKeyColumnName = foreignKeyCollection.Rows[indexInner]["PK_COLUMN_NAME"].ToString();
								keyMap.ForeignKeyColumnName = foreignKeyCollection.Rows[indexInner]["FK_COLUMN_NAME"].ToString();
	
								int indexColumnInColumnList = GetColumnIndexInColumnList(table.ColumnList, foreignKeyCollection.Rows[indexInner]["FK_COLUMN_NAME"].ToString());
								if(indexColumnInColumnList != -1)
									keyMap.ForeignColumn = table.ColumnList[indexColumnInColumnList];						
								forignKey.KeyMaps.Add(keyMap);
							}
						}

						if (forignKey.KeyMaps.Count > 0)
							table.AddForeignKey(forignKey);		

					}
				}

				// For a copy, "_2" is appended until no table in the schema has that name,
				// ignoring case; with ORDERS and ORDERS_2 present, the result is ORDERS_2_2. Key
				// names that were loaded then get the new table name and "_" as a prefix, so PK1
				// becomes ORDERS_2_2_PK1.
				if (isCopy == true)
				{
                    DataTable tableNameTable = Utilities.GetTableCollection(table.TableSchema, hierarchyAccessor.Connection);
					bool found = true;
					while(found)
					{
						tableName += "_2";
						found = CheckKeyName(tableNameTable, tableName, "TABLE_NAME");
					}
					table.TableName = tableName;
				
					if (table.PrimaryKeyDetail.PrimaryKeyName != null)
						table.PrimaryKeyDetail.PrimaryKeyName = table.TableName + "_" + table.PrimaryKeyDetail.PrimaryKeyName;

					if(table.UniqueKeys.Count != 0)
					{
						for(int indexUKey = 0; indexUKey < table.UniqueKeys.Count; indexUKey++)
						{
							table.UniqueKeys[indexUKey].UniqueKeyName = table.TableName + "_" + table.UniqueKeys[indexUKey].UniqueKeyName;
						}
					}

					if (table.ForeignKeys.Count != 0)
					{
						for (int indexFKey = 0; indexFKey < table.ForeignKeys.Count; indexFKey ++)
						{
							table.ForeignKeys[indexFKey].ForeignKeyName = table.TableName + "_" + table.ForeignKeys[indexFKey].ForeignKeyName;
						}
					}
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				// When tracing is on, the trace line joins the message of each nested inner
				// exception with ": ", outermost first.
				if (CommonTrace.Level > 0)
				{
					string msg = ex.Message;
					while (ex.InnerException != null)
					{
						ex = ex.InnerException;
						msg += ": " + ex.Message;
					}
					CommonTrace.WriteLine(msg);
				}
			}

			return table;
		}

        /// <summary>
        /// Runs sqlText through the connection's DataCommand and refreshes itemId only if no
        /// exception was thrown. On failure the message is shown, and rowAffected, now true, blocks
        /// the refresh.
        /// </summary>
        static internal void ExecuteSQLCommand(DataViewHierarchyAccessor hierarchyAccessor, int itemId, string sqlText)
        {
            bool rowAffected = false;
            try
            {
                // use DataCommand so connection is managed correctly
                DataCommand command = hierarchyAccessor.Connection.Command;
                command.ExecuteWithoutResults(sqlText, 1, null, 1000);
            }
            catch (Exception ex)
            {
                rowAffected = true;
                MessageBox.Show(ex.Message, Resources.Error_title, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0); 
            }
            
            if(!rowAffected)
                Refresh(hierarchyAccessor, itemId);
        }

		/// <summary>
		/// Sends command 189 of the VSStandardCommandSet97 group to the hierarchy for itemId, with
		/// no input or output arguments.
		/// </summary>
		internal static void Refresh( DataViewHierarchyAccessor dataViewHierarchy, int itemId)
		{
			Microsoft.VisualStudio.Shell.Interop.IVsUIHierarchy hierarchy;

			hierarchy = dataViewHierarchy.Hierarchy;
			Guid clsidCmdGroup;
			clsidCmdGroup = Microsoft.VisualStudio.VSConstants.GUID_VSStandardCommandSet97;
			
			uint REFRESH = 189;
			hierarchy.ExecCommand((uint)itemId, ref clsidCmdGroup, REFRESH, 0, IntPtr.Zero, IntPtr.Zero);
		}
				
		/// <summary>
		/// Position of the table name in a hierarchy object identifier. Unknown provider names keep
		/// the default of 2, while "Shadow Server", "DB2" and "Oracle" use 1. PopulateTable reads
		/// the schema from the slot just before it.
		/// </summary>
		static internal int GetTableNameIndexInObjectIdentifier(string providerName)
		{
			int index = 2;//default is for SQL Server and Sybase.

			switch(providerName)
			{
				case "Microsoft SQL Server":
					index = 2;
					break;
                case "Shadow Server":
                    index = 1;
                    break;
				case "Sybase SQL Server":
					index = 2;
					break;
				case "DB2":
					index = 1;
					break;
				case "Oracle":
					index = 1;
					break;
			}
			return index;
		}

        internal static DataTable GetTableCollection(string schemaName, DataConnection dataCon)
        {
            return GetTableCollection(schemaName, dataCon, false);
        }

        /// <summary>
        /// Asks the provider's DbConnection for its "Tables" collection. Restriction slot 0 holds
        /// the schema, and slot 2 holds "TABLE" when tableOnly is set; null slots apply no filter.
        /// </summary>
        internal static DataTable GetTableCollection(string schemaName, DataConnection dataCon, bool tableOnly)
        {
            object providerObject = dataCon.ConnectionSupport.ProviderObject;
            System.Data.Common.DbConnection db = (System.Data.Common.DbConnection)providerObject;
            // VS.Tables = catalog, schema, table 

            string[] schemaFilter = new string[3];
            schemaFilter[0] = schemaName; // schema filter
            if (tableOnly)
                schemaFilter[2] = "TABLE";  // table type

            DataTable dt = db.GetSchema("Tables", schemaFilter);

            return dt;            
        }

        /// <summary>
        /// Restricts "VS.Columns" by schema in slot 0 and table in slot 1. PopulateTable reads the
        /// Name, UserDataType, Nullable, Length, Precision and Scale columns from the rows.
        /// </summary>
        internal static DataTable GetColumnCollection(string schemaName, string tableName, DataConnection dataCon)
		{
			object providerObject = dataCon.ConnectionSupport.ProviderObject;
			System.Data.Common.DbConnection db = (System.Data.Common.DbConnection)providerObject;
			// VS.Columns = catalog, schema, table name, column name 
            string[] restrictions = new string[3];
            restrictions[0] = schemaName;
            restrictions[1] = tableName;
            DataTable dt = db.GetSchema("VS.Columns", restrictions);

            return dt;            
		}
		
		/// <summary>
		/// "PrimaryKeys" takes schema and table in slots 0 and 1; PopulateTable reads PK_NAME and
		/// COLUMN_NAME from the rows.
		/// </summary>
		static internal DataTable GetPrimaryKeyCollection(string schemaName, string tableName, DataConnection dataCon)
		{
			object providerObject = dataCon.ConnectionSupport.ProviderObject;
			System.Data.Common.DbConnection db = (System.Data.Common.DbConnection)providerObject;
			//PrimaryKeys = catalog, schema, table 
			string[] restrictions = new string[2];
			restrictions[0] = schemaName;
			restrictions[1] = tableName;
            DataTable dt = db.GetSchema("PrimaryKeys", restrictions);

            return dt;   
		}

        /// <summary>
        /// "ForeignKeys" takes schema and table in slots 2 and 3 of four, leaving 0 and 1 null. The
        /// rows supply FK_NAME, PK_TABLE_SCHEMA, PK_TABLE_NAME, PK_COLUMN_NAME and FK_COLUMN_NAME.
        /// </summary>
        static internal DataTable GetForeignKeyCollection(string schemaName, string tableName, DataConnection dataCon)
		{
			object providerObject = dataCon.ConnectionSupport.ProviderObject;
			System.Data.Common.DbConnection db = (System.Data.Common.DbConnection)providerObject;
			//ForeignKeys = catalog, schema, table 
			string[] restrictions = new string[4];
			restrictions[2] = schemaName;
			restrictions[3] = tableName;		
			DataTable dt = db.GetSchema("ForeignKeys", restrictions);
			
            return dt;
        }

        /// <summary>
        /// "VS.ForeignKeys" yields the key Name rows that drive the foreign key loop, filtered by
        /// schema in slot 0 and table in slot 1.
        /// </summary>
        static internal DataTable GetForeignKeyNames(string schemaName, string tableName, DataConnection dataCon)
		{
			object providerObject = dataCon.ConnectionSupport.ProviderObject;
			System.Data.Common.DbConnection db = (System.Data.Common.DbConnection)providerObject;
			// VS.ForeignKeys = catalog, schema, table 
			string[] restrictions = new string[3];
			restrictions[0] = schemaName;
			restrictions[1] = tableName;		
			DataTable dt = db.GetSchema("VS.ForeignKeys", restrictions);
			
		    return dt;
        }

        /// <summary>
        /// "Indexes" takes the schema in slot 0 and the table in slot 2, leaving slot 1 null;
        /// INDEX_NAME and COLUMN_NAME are read from the rows.
        /// </summary>
        static internal DataTable GetIndexCollection(string schemaName, string tableName, DataConnection dataCon)
		{
			object providerObject = dataCon.ConnectionSupport.ProviderObject;
			System.Data.Common.DbConnection db = (System.Data.Common.DbConnection)providerObject;
			// VS.Indexes = catalog, schema, table 
			string[] restrictions = new string[3];
			restrictions[0] = schemaName;
			restrictions[2] = tableName;
			DataTable dt = db.GetSchema("Indexes", restrictions);
			
            return dt;
        }

        /// <summary>
        /// The rows are later split on IsPrimary by GetPrimaryKeyRows and GetUniqueKeyRows, so this
        /// collection must carry that column.
        /// </summary>
        static internal DataTable GetUniqueKeyCollection(string schemaName, string tableName, DataConnection dataCon)
		{
			object providerObject = dataCon.ConnectionSupport.ProviderObject;
			System.Data.Common.DbConnection db = (System.Data.Common.DbConnection)providerObject;
			//VS.UniqueKeys = catalog, schema, table 
			string[] restrictions = new string[2];
			restrictions[0] = schemaName;
			restrictions[1] = tableName;
			DataTable dt = db.GetSchema("VS.UniqueKeys", restrictions);
			
            return dt;
        }
		
        /// <summary>
        /// Returns the provider's "Schemata" collection. If the provider rejects that name with
        /// ArgumentException, a table is built instead with one string column, SCHEMA_NAME, and one
        /// row holding the source's DefaultSchema value. Other exceptions are not caught.
        /// </summary>
        static internal DataTable GetSchema(DataViewHierarchyAccessor dataViewHierarchy)
        {
            DataTable schemaTable = null;

            try
            {
                object providerObject = dataViewHierarchy.Connection.ConnectionSupport.ProviderObject;
                System.Data.Common.DbConnection db = (System.Data.Common.DbConnection)providerObject;
				schemaTable = db.GetSchema("Schemata", null);
            }
            catch (ArgumentException)
            {
                DataConnection connection = dataViewHierarchy.Connection;
                DataSourceInformation src = connection.SourceInformation;
				//no default schema if connect to old server
				string defaultSchemaName = (src["DefaultSchema"]).ToString();
				schemaTable = new DataTable();
				schemaTable.Locale = System.Globalization.CultureInfo.InvariantCulture;
				DataColumn schemaColumn = new DataColumn("SCHEMA_NAME");
				schemaColumn.DataType = System.Type.GetType("System.String");
				schemaTable.Columns.Add(schemaColumn);
				
				DataRow row = schemaTable.NewRow();

				row[0] = defaultSchemaName;
				schemaTable.Rows.Add(row);
            }

			return schemaTable;            
        }

        /// <summary>
        /// Rows whose IsPrimary is false go here and rows where it is true go to GetPrimaryKeyRows,
        /// both through a DataTable.Select filter on that column.
        /// </summary>
        static internal DataRow[] GetUniqueKeyRows(DataTable dataTable)
        {
            return dataTable.Select("IsPrimary=false");
         }

         static internal DataRow[] GetPrimaryKeyRows(DataTable dataTable)
		{
			return dataTable.Select("IsPrimary=true");
		}
		
		/// <summary>
		/// Removes from the selected list each item the available list no longer contains, compared
		/// through Contains. Items are gathered into an array first, because removing them while
		/// enumerating the same Items collection would throw.
		/// </summary>
		static internal void CheckSelectedColumns(ListBox listBoxAvailableColumn, ListBox listBoxSelectedColumn)
		{
			object[] itemsRemoved = new object[listBoxSelectedColumn.Items.Count];
			int removeCount = 0;
			foreach(object selectedItem in listBoxSelectedColumn.Items)
			{
				if (listBoxAvailableColumn.Items.Contains(selectedItem) == false)
					itemsRemoved[removeCount++] = selectedItem;
			}

			for(int index = 0; index < removeCount; index ++)
			{
				listBoxSelectedColumn.Items.Remove(itemsRemoved[index]);
			}
		}

		/// <summary>
		/// Adds each selected item of fromListBox to toListBox unless it is already present. The
		/// source list and its selection are left unchanged.
		/// </summary>
		static internal void CopyItems(ListBox fromListBox, ListBox toListBox)
		{
			ListBox.SelectedObjectCollection selectedItems = fromListBox.SelectedItems;
			foreach(object obj in selectedItems)
			{
				if (toListBox.Items.Contains(obj) == false)
					toListBox.Items.Add(obj);
			}
		}

		/// <summary>
		/// Maps a provider display name to ProviderType by exact, case-sensitive match; any other
		/// name, including null, falls back to MicrosoftSqlServer. View.GetSQL uses the result as a
		/// row index into Constants.InfoTable.
		/// </summary>
		static internal ProviderType GetProviderType(string providerName)
		{
			ProviderType providerType;
			switch(providerName)
			{
				case "Microsoft SQL Server":
					providerType = ProviderType.MicrosoftSqlServer;
					break;
				case "DB2":
					providerType = ProviderType.Db2;
					break;
				case "Oracle":
					providerType = ProviderType.Oracle;
					break;
				case "Sybase SQL Server":
					providerType = ProviderType.Sybase;
					break;
                case "Shadow Server":
                    providerType = ProviderType.Shadow;
                    break;
                default:
					providerType = ProviderType.MicrosoftSqlServer;
					break;
			}
			return providerType;
		}

        static internal bool CheckIsDB2v7ORv8(string providerName, DataConnection dataConnection)
        {
            bool result = false;

            return result;
        }
		
		/// <summary>
		/// Hex digit text indexed by nibble value 0–15, read by GetHexString.
		/// </summary>
		static internal string[] Digits =  { "0","1","2","3","4","5","6","7","8","9","A","B","C","D","E","F"};
	}
  }
