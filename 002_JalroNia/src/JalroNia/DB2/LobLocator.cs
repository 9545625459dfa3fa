/*
 * Wraps a large value that is held either by a server-side locator or as data already read, and
 * hands out its data and length. An instance built from a locator starts undescribed with length
 * -1. Its first Read runs a describe statement on the session and keeps what comes back. An
 * instance built from data counts as described from the start.
 */
using System;
using System.Data;
using System.Text;
using MiviTra.Utility;
using JalroNia.DB2.DRDA;

namespace JalroNia.DB2
{
    internal class LobLocator
    {
        internal ConnectionSession Connection;
        private int length;
        private MiviTra.Utility.PagedTempBuffer data;
        private byte[] locator;
        private bool described;
        private Encoding encoding;

        internal LobLocator(ConnectionSession session, byte[] locatorBytes, Encoding textEncoding)
        {
            locator = locatorBytes;
            // -1 means the length is unknown until Describe runs.
            length = -1;
            Connection = session;
            described = false;
            encoding = textEncoding;
        }

        /// <summary>
        /// A large value already read (an output parameter's EXTDTA): it holds its data, so it
        /// needs no describe.
        /// </summary>
        internal LobLocator(ConnectionSession session, MiviTra.Utility.PagedTempBuffer valueData, int valueLength, Encoding textEncoding)
        {
            Connection = session;
            data = valueData;
            length = valueLength;
            encoding = textEncoding;
            described = true;
        }

        /// <summary>
        /// The data and length behind the locator, asked of the server on first use; no data
        /// (null, length 0) where the server returned none.
        /// </summary>
        internal void Read(out MiviTra.Utility.PagedTempBuffer valueData, out int valueLength)
        {
            // Describe runs at most once per instance, because it sets described before doing
            // anything else.
            if (!described)
            {
                Describe();
            }
            valueData = data;
            valueLength = length;
        }

        // Asks the server for the data and length behind this locator
        private void Describe()
        {
            // The whole exchange holds the session's lock, so other code locking the same session
            // waits until it finishes.
            lock (Connection)
            {
                // This flag is set before the statement runs. If Execute throws, later Read calls
                // do not retry; they return the current fields, which are null data and length -1.
                described = true;
                DrdaDataReader reader = Connection.drdaConnection.CreateReader();
                reader.IsBigEndian = true;

                DB2Parameter[] parameters = new DB2Parameter[1];
                // The locator bytes go to the server as a single binary input parameter.
                DB2Parameter parameter = new DB2Parameter("locator", DB2DbType.Binary);
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = locator;
                parameters[0] = parameter;

                ParamTypeInfo typeInfo = new ParamTypeInfo(parameter, DescriptorType.Type18, 4, 0, false, null);
                // The type info is flagged as a locator and also stored on the statement.
                typeInfo.IsLocator = true;
                parameter.TypeInfo = typeInfo;

                // The describe runs under its own context of the locator kind, and without a
                // cursor.
                ErrorContext context = Connection.Contexts.Create(CursorKind.Locator);
                DrdaStatement statement = new DrdaStatement(Connection, reader, context);
                statement.Parameters = parameters;
                statement.HasCursor = false;
                statement.LocatorTypeInfo = typeInfo;
                // Initialize has to come before SetMaxRows and Execute.
                statement.Initialize();
                statement.SetMaxRows(-1);
                statement.StatementKind = 1;
                statement.Execute();

                if (statement.OutputParameters != null
                    && statement.OutputParameters[0].Value != null
                    && statement.OutputParameters[0].Value != DBNull.Value)
                {
                    // The output value is itself a LobLocator, and its data, encoding and length
                    // are copied over.
                    LobLocator result = (LobLocator)statement.OutputParameters[0].Value;
                    data = result.data;
                    encoding = result.encoding;
                    length = result.length;
                }
                else
                {
                    // A missing, null or DBNull output leaves no data, with length 0 rather than
                    // -1.
                    data = null;
                    encoding = null;
                    length = 0;
                }
            }
        }
    }
}
