/*
 * Runs Server Explorer context-menu commands for one command group by showing table and view
 * wizards or running DROP statements against the open connection. GetCommandStatus marks eleven
 * command IDs of that group as supported, visible and enabled, and leaves every other command to
 * the base handler. ExecuteCommand stores the connection's DataSourceProduct in a field, stops
 * with an error box if the connection is closed, then dispatches by command ID. The helpers it
 * calls all read that stored product name, either to pick identifier quoting or to pass it to a
 * wizard. Any exception thrown while executing ends in one catch that shows an internal-error box
 * and returns the event-log result.
 */
using System;
using System.Text;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Shell.Interop;
using JalroNia.VisualStudio.DataTools.Wizards;
using System.Data.Common;
using System.Globalization;
using System.Windows.Forms;

namespace JalroNia.VisualStudio.DataTools.Common
{
    #region CommonDataViewCommandHandler
    /// <summary>
    /// Provides a command management capability called by the IVsDataViewCommandManager service.
    /// </summary>
    internal class CommonDataViewCommandHandler : DataViewCommandHandler
    {
        /// <summary>
        /// Product name read from the connection's source information at the start of each
        /// ExecuteCommand call for this group; it stays null until the first such call, and every
        /// helper below relies on it being set there.
        /// </summary>
        string dataSourceProduct;

		public override OleCommandStatus GetCommandStatus(int[] itemIds, OleCommand command, OleCommandTextType textType, OleCommandStatus status)
		{
			//
			// The shell calls GetCommandStatus() to determine whether or not to enable 
			// or disable your command in the Server Explorer window.
			//
			if (command.GroupGuid == CommonDataViewCommands.guidVSPackageBasedProviderCmdSet)
			{
				// IDs in this group that are not listed, such as 0x120 and 0x121, fall through to
				// the base handler.
				switch (command.CommandId)
				{
				case CommonDataViewCommands.cmdidCreateTable:
				case CommonDataViewCommands.cmdidPerformanceTuning: 
				case CommonDataViewCommands.cmdidOpenDefinition:
				case CommonDataViewCommands.cmdidDropTable:
				case CommonDataViewCommands.cmdidUpdateDefinition: 
				case CommonDataViewCommands.cmdidCopyDefinition:
				case CommonDataViewCommands.cmdidAddNewView: 
				case CommonDataViewCommands.cmdidOpenViewDefinition: 
                case CommonDataViewCommands.cmdidDropView: 
                case CommonDataViewCommands.cmdidUpdateViewDefinition: 
                case CommonDataViewCommands.cmdidCopyViewDefinition:
                    {
                        // All three flags are set without looking at itemIds, so these commands
                        // are offered whatever node is selected.
                        status.Supported = true;
                        status.Visible = true;
                        status.Enabled = true;
                        break;
                    }
				default:
					base.GetCommandStatus(itemIds, command, textType, status);
					break;
				}
			}
			else
			{
				//
				// fall-back to the base class command handling
				//
				base.GetCommandStatus(itemIds, command, textType, status);
			}

			// The status object passed in is changed in place and also returned.
			return status;
		}

		public override object ExecuteCommand(int itemId, OleCommand command, OleCommandExecutionOption executionOption, object arguments)
		{
            object result = null;

            try
            {
                if (command.GroupGuid == CommonDataViewCommands.guidVSPackageBasedProviderCmdSet)
                {
                    //
                    // Handle commands that we know about
                    //
                    DataConnection connection = this.DataViewHierarchyAccessor.Connection;
                    DataSourceInformation dsi = connection.SourceInformation;
                    // Read before the open-state check, so the field is refreshed even when the
                    // command is then rejected; if the indexer returns null, ToString throws and
                    // the catch below handles it.
                    dataSourceProduct = dsi["DataSourceProduct"].ToString();

                    if (this.DataViewHierarchyAccessor.Connection.State 
                        != DataConnectionState.Open)
                    {
                        MessageBox.Show(Resources.ClosedConnection_Error,
                                        Resources.Error_title, 
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
                        // result is still null here, so a closed connection returns null to the
                        // shell.
                        return result; // Terminates if connection is closed.
                    }

                    switch (command.CommandId)
                    {
                        case CommonDataViewCommands.cmdidCreateTable:
                            CreateTable(DataViewHierarchyAccessor, itemId);
                            break;
                        case CommonDataViewCommands.cmdidPerformanceTuning:
                            PerformanceTuningWizard();
                            break;
                        case CommonDataViewCommands.cmdidOpenDefinition:
                            OpenTableDefinition(DataViewHierarchyAccessor, itemId);
                            break;
                        case CommonDataViewCommands.cmdidDropTable:
                            DropTable(itemId);
                            break;
                        case CommonDataViewCommands.cmdidUpdateDefinition:
                            UpdateTableDefinition(DataViewHierarchyAccessor, itemId);
                            break;
                        case CommonDataViewCommands.cmdidCopyDefinition:
                            CopyTableDefinition(DataViewHierarchyAccessor, itemId);
                            break;
                        case CommonDataViewCommands.cmdidAddNewView:
                            AddNewView(DataViewHierarchyAccessor, itemId);
                            break;
                        case CommonDataViewCommands.cmdidOpenViewDefinition:
                            break;
                        case CommonDataViewCommands.cmdidDropView:
                            DropView(itemId);
                            break;
                        case CommonDataViewCommands.cmdidUpdateViewDefinition:
                            break;
                        case CommonDataViewCommands.cmdidCopyViewDefinition:
                            break;
                        default:
                            // Unmatched IDs within this group go to the base handler, and its
                            // return value is passed back.
                            result = base.ExecuteCommand(itemId, command, executionOption, arguments);
                            break;
                    }
                }
                else
                {
                    //
                    // fall-back to the base class command handling
                    //
                    result = base.ExecuteCommand(itemId, command, executionOption, arguments);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(Resources.InternalError,
                                Resources.Error_title,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                // Exceptions from any helper or wizard, including non-DbException failures from
                // the drop methods, land here, and whatever LogErrorInEventLog returns becomes the
                // command result.
                result = CommonUtility.LogErrorInEventLog(e);
            }
            return result;
        }

        private void CreateTable(DataViewHierarchyAccessor dataViewHierarchy, int itemid)
        {
            // The same wizard class serves three commands, and only the WizardState differs:
            // Create here, Open in OpenTableDefinition, and Edit in UpdateTableDefinition.
            AddTableWizard addTableWizard = new AddTableWizard(dataSourceProduct, dataViewHierarchy, itemid, WizardState.Create);
            addTableWizard.ShowDialog();
        }
        
        private void PerformanceTuningWizard()
        {
            PerformanceTuningWizard tuningWizard = new PerformanceTuningWizard(dataSourceProduct, DataViewHierarchyAccessor);
            tuningWizard.ShowDialog();
        }
        
        private void OpenTableDefinition(DataViewHierarchyAccessor dataViewHierarchy, int itemid)
        {
            AddTableWizard addTableWizard = new AddTableWizard(dataSourceProduct, dataViewHierarchy, itemid, WizardState.Open);
            addTableWizard.ShowDialog();
        }

        private void DropView(int itemId)
        {
            // The identifier parts used depend on the product: SQL Server and Sybase take parts 1
            // and 2, while Shadow, DB2 and Oracle take parts 0 and 1. For example,
            // {"cat","dbo","V"} on SQL Server becomes "dbo"."V".
            object[] objectIdentifier = this.DataViewHierarchyAccessor.GetObjectIdentifier(itemId);
            string qualifiedViewName = "";
            
            //Qualify the name for MS SQL.
            switch (dataSourceProduct)
            {
                // The match is exact and case-sensitive, unlike the check in DropTable. A product
                // name outside these five cases matches nothing and leaves the name empty.
                case "Microsoft SQL Server":
                    // Embedded double quotes are doubled so each part stays one quoted identifier,
                    // for example a"b becomes "a""b".
                    qualifiedViewName = "\"" + objectIdentifier[1].ToString().Replace("\"", "\"\"") + "\".\"" + objectIdentifier[2].ToString().Replace("\"", "\"\"") + "\"";
                    break;

                //Qualify the name for Sybase
                case "Sybase SQL Server":
                    // Bracket quoting doubles any closing bracket, so x]y becomes [x]]y] and the
                    // result looks like [dbo].[V].
                    qualifiedViewName = "[" + objectIdentifier[1].ToString().Replace("]", "]]") + "].[" + objectIdentifier[2].ToString().Replace("]", "]]") + "]";
                    break;

                //Qualify the name for Shadow, DB2 & Oracle.
                case "Shadow Server":
                case "DB2":
                case "Oracle":
                    qualifiedViewName = "\"" + objectIdentifier[0].ToString().Replace("\"", "\"\"") + "\".\"" + objectIdentifier[1].ToString().Replace("\"", "\"\"") + "\"";
                    break;
            }

            // Nothing is sent to the database unless the user answers Yes.
            System.Windows.Forms.DialogResult result = MessageBox.Show(Resources.DropView_WarningMessage,
                                             Resources.Warning_Title,
                                             MessageBoxButtons.YesNo,
                                             MessageBoxIcon.Warning,
                                             MessageBoxDefaultButton.Button1,
                                             0);

            if (result == DialogResult.Yes)
            {
                // Drop view
                DataConnection conn = this.DataViewHierarchyAccessor.Connection;
                DataCommand dataCommand = conn.Command;

                try
                {                        
                    // The tree node is removed only after the statement succeeds. On a DbException
                    // the node stays and the provider's message is shown, while other exception
                    // types propagate to ExecuteCommand.
                    dataCommand.ExecuteWithoutResults("DROP VIEW " + qualifiedViewName, 1, 
                        null, 1000);
                    // We must remove the node from the tree to update the object explorer
                    this.DataViewHierarchyAccessor.DropObjectNode(itemId);
                }
                catch (DbException exceptionObj)
                {
                    //Give error message.
                    MessageBox.Show(exceptionObj.Message, Resources.Error_title,
                                    MessageBoxButtons.OK, MessageBoxIcon.Error,
                                    MessageBoxDefaultButton.Button1, 0);
                }
            }
        }

        private void DropTable(int itemId)
        {
            // Unlike DropView, every part of the identifier is quoted and joined with dots,
            // however many parts there are.
            object[] objectIdentifier = this.DataViewHierarchyAccessor.GetObjectIdentifier(itemId);

            // Build the qualified table name
            System.Text.StringBuilder qualifiedTableName = new System.Text.StringBuilder();
            bool useSQBracketNotation = false;
            // Only Sybase switches to brackets, and the comparison ignores case; every other
            // product, including SQL Server, gets double quotes.
            if (dataSourceProduct.Equals("Sybase SQL Server"
                , StringComparison.InvariantCultureIgnoreCase))
            {
                // Sybase ASE uses SQL Server style quoted identifiers.
                useSQBracketNotation = true;
            }
            
            // Example: {"dbo","T"} gives [dbo].[T] on Sybase and "dbo"."T" elsewhere. The dot is
            // appended after every part except the last.
            for (int index = 0; index < objectIdentifier.Length; index++)
            {
                if (!useSQBracketNotation) qualifiedTableName.Append("\"");
                else qualifiedTableName.Append("[");
                qualifiedTableName.Append(useSQBracketNotation
                    ? objectIdentifier[index].ToString().Replace("]", "]]")
                    : objectIdentifier[index].ToString().Replace("\"", "\"\""));
                if (!useSQBracketNotation) qualifiedTableName.Append("\"");
                else qualifiedTableName.Append("]");
                if (index != objectIdentifier.Length - 1)
                {
                    qualifiedTableName.Append(".");
                }
            }

            System.Windows.Forms.DialogResult result = MessageBox.Show(Resources.DropTable_WarningMessage, 
                                             Resources.Warning_Title,
                                             MessageBoxButtons.YesNo, 
                                             MessageBoxIcon.Warning,
                                             MessageBoxDefaultButton.Button1, 
                                             0);

            if (result == DialogResult.Yes)
            {
                // Drop table
                DataConnection conn = this.DataViewHierarchyAccessor.Connection;
                DataCommand dataCommand = conn.Command;
                string querystring
                    = String.Format(CultureInfo.InvariantCulture, "{0}{1}", "DROP TABLE ", qualifiedTableName);
                try
                {
                    // As in DropView, the node is dropped from the tree only after success, and
                    // only DbException is reported here.
                    dataCommand.ExecuteWithoutResults(querystring, 1, 
                        null, 1000);
                    // We must remove the node from the tree to update the object explorer
                    this.DataViewHierarchyAccessor.DropObjectNode(itemId);
                }
                catch (DbException exceptionObj)
                {
                    //Give error message.
                    MessageBox.Show(exceptionObj.Message, Resources.Error_title,
                                    MessageBoxButtons.OK, MessageBoxIcon.Error,
                                    MessageBoxDefaultButton.Button1, 0);
                }
            }
        }

        private void UpdateTableDefinition(DataViewHierarchyAccessor dataViewHierarchy, int itemid)
        {
            AddTableWizard addTableWizard = new AddTableWizard(dataSourceProduct, dataViewHierarchy, itemid, WizardState.Edit);
            addTableWizard.ShowDialog();
        }
        
        private void CopyTableDefinition(DataViewHierarchyAccessor dataViewHierarchy, int itemid)
        {
			try
			{
                // The wait cursor is reset in the finally block even when building or executing
                // fails, and the exception then reaches ExecuteCommand's catch.
                Cursor.Current = Cursors.WaitCursor;

                // Builds a Table model from the selected node using the Create state, so the copy
                // is generated as a new table definition.
                Table tableToCopy = Utilities.PopulateTable(dataSourceProduct, 
                                                            dataViewHierarchy, 
                                                            itemid, 
                                                            true,
                                                            WizardState.Create);
                // The generated SQL runs right away without a confirmation dialog, unlike the drop
                // commands.
                Utilities.ExecuteSQLCommand(dataViewHierarchy, 
                                            1, 
                                            tableToCopy.GetSQL(dataSourceProduct));
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

        private void AddNewView(DataViewHierarchyAccessor dataViewHierarchy, int itemid)
        {
            // This wizard takes no WizardState and is always opened the same way for the selected
            // node.
            AddViewWizard addViewWizard = new AddViewWizard(dataSourceProduct, dataViewHierarchy, itemid);
            addViewWizard.ShowDialog();
        }
    }
    #endregion
}
