/*
 * Looks up the arguments of a stored procedure or packaged function by resolving its name with
 * dbms_utility.name_resolve, then reading its top-level rows from SYS.ALL_ARGUMENTS. The rows are
 * grouped per overload into an OracleProcedureInfo, which can be cached by name on the
 * connection's OracleProcedureCache. OracleProcedureParser splits the command text into a
 * procedure name and argument texts, then asks the connection's cache for the info.
 * OracleProcedureInfo.PickBestOverload later chooses one argument collection by comparing the
 * caller's parameters by name and direction. The cache reuses one parameter collection, one column
 * layout and one StringBuilder for every lookup, so lookups on one cache must not overlap.
 */
namespace JalroNia.Oracle
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Text;
    using System.Data;

    // this class caches metadata information about procedures based on the procedure name.
    //
    // Cache entries map procedure names to OracleProcedureInfo structures.
    //
    // Cache queries return an OracleProcedureInfo structure
    //
    // The cache is not thread-safe. Since we give each connection
    // its own cache, the only way multiple threads can use it is by using
    // it on a single connection (which requires explicit synchronization).
    // Most user-visible objects that participate in this cache are not thread-safe
    // so they won't use the cache concurrently; furthermore, even objects
    // that do that (those that use multiple connections behind the scenes)
    // generally synchronize sufficiently that they won't use it concurrently.
    //
    // There's no facility for cleaning the cache, i.e. entries come in but never
    // go out before disconnect.
    //
    // If users create or drop procedures while applications are using them, the cached data could be
    // incorrect. Consequently caching can be turned off when the cache is created.
    internal class OracleProcedureCache : NameObjectCollectionBase
    {
        internal const string footprint = "$Revision:   1.11  $";

        bool                    m_cache;
        OracleParameterCollection    m_parameters;
        OracleParameter        m_nameParameter;
        OracleParameter        m_part2Parameter;
        OracleParameter        m_part1TypeParameter;
        OracleParameter        m_objectNumberParameter;

        const string c_resolveNameSql = "begin dbms_utility.name_resolve (:name,1,:schema,:package,:procedure,:dblink,:part1type,:objectnum); end;";
        const string c_allArgumentsPart1 = "SELECT POSITION, DATA_TYPE, IN_OUT, OVERLOAD, ARGUMENT_NAME FROM SYS.ALL_ARGUMENTS WHERE DATA_LEVEL=0 AND DATA_TYPE IS NOT NULL AND OBJECT_ID = ";

        private const int BUFFER_INCR_SIZE = 32; 
        int[]    m_buffer;
        string[] m_nameBuffer;

        OracleColumnInfo[]    m_columnsInfo;
        StringBuilder        m_builder;
        int                    m_builderLength;
        
        /// <summary>
        /// Keys are compared with the invariant-culture comparer, which is case-sensitive, so
        /// "proc" and "PROC" become separate cache entries and each triggers its own database
        /// lookup.
        /// </summary>
        internal OracleProcedureCache(OracleSession session, bool cache)
            : base(StringComparer.InvariantCulture)
        {
            m_cache = cache;
            m_parameters = new OracleParameterCollection();
            // The seven parameters are bound by position to the placeholders of c_resolveNameSql
            // in this order: name, schema, package, procedure, dblink, part1type, objectnum.
            // Adding, removing or reordering one shifts every later binding. m_part2Parameter is
            // the fourth one (:procedure).
            m_nameParameter = m_parameters.Add(String.Empty, OracleDbType.VarChar);
            m_parameters.Add(String.Empty, OracleDbType.VarChar).Direction =  ParameterDirection.Output;
            m_parameters.Add(String.Empty, OracleDbType.VarChar).Direction =  ParameterDirection.Output;
            m_part2Parameter = m_parameters.Add(String.Empty, OracleDbType.VarChar);      
            m_part2Parameter.Direction =  ParameterDirection.Output;
            m_parameters.Add(String.Empty, OracleDbType.VarChar).Direction =  ParameterDirection.Output;
            m_part1TypeParameter = m_parameters.Add(String.Empty, OracleDbType.Int32);
            m_part1TypeParameter.Direction = ParameterDirection.Output;
            m_objectNumberParameter = m_parameters.Add(String.Empty, OracleDbType.Int32);
            m_objectNumberParameter.Direction = ParameterDirection.Output;
            
            // These descriptors must follow the SELECT list of c_allArgumentsPart1 in the same
            // order, because GatherProcedureParameterInfo reads cursor.Columns[0] to [4] by index.
            m_columnsInfo = new OracleColumnInfo[5];
            m_columnsInfo[0] = new OracleColumnInfo("POSITION", (byte)2, 22);
            m_columnsInfo[1] = new OracleColumnInfo("DATA_TYPE", session, 30);
            m_columnsInfo[2] = new OracleColumnInfo("IN_OUT", session, 9);
            m_columnsInfo[3] = new OracleColumnInfo("OVERLOAD", (byte)2, 22);
            m_columnsInfo[4] = new OracleColumnInfo("ARGUMENT_NAME", session, 30);

            m_buffer = new int[BUFFER_INCR_SIZE];
            m_nameBuffer = new string[BUFFER_INCR_SIZE];
            
            // The builder starts holding the fixed query prefix, and m_builderLength records its
            // length so each lookup can cut back to it before appending a new object id and
            // filter.
            m_builder = new StringBuilder(c_allArgumentsPart1, 256);
            m_builderLength = m_builder.Length;
        }

        /// <summary>
        /// Returns the cached entry on a hit when caching is on. Otherwise it queries the database;
        /// when caching is on, the result is stored under the exact name given. A miss therefore
        /// costs two round trips, and with caching off every call costs them.
        /// </summary>
        internal OracleProcedureInfo GetProcedureInfo(string procedureName, OracleCursor cursor)
        {
            OracleProcedureInfo value;
            if (m_cache)
            {
                // BaseGet yields null for an unknown key, and a stored entry is never null, so
                // null reliably means a miss.
                value = (OracleProcedureInfo) BaseGet(procedureName);
                if (null != value)
                    return value;
            }
            else
                value = null;
            
            value = GatherProcedureParameterInfo(procedureName, cursor);

            if (m_cache)
            {
                // Reached only after a miss, so each name is added at most once even though
                // BaseAdd itself would accept duplicate keys.
                BaseAdd(procedureName, value);
            }           

            return value;
        }

        /// <summary>
        /// Resolves the name to an object id with dbms_utility.name_resolve, then reads the
        /// top-level arguments (DATA_LEVEL=0) from SYS.ALL_ARGUMENTS ordered by overload and position, and
        /// groups them by overload number.
        /// </summary>
        private OracleProcedureInfo GatherProcedureParameterInfo (string fullProcedureName, OracleCursor cursor)
        {
            // make the describe procedure call - get the fixed size data
            OracleSession session = cursor.Connection;         

            // prepare input parameters
            m_nameParameter.Value = fullProcedureName;
            // Built after m_nameParameter.Value is set, so the native collection carries the
            // current procedure name rather than the one from an earlier lookup.
            OracleInternalParameterCollection nativeCollection = m_parameters.createInternalParameterCollection(
                                                                    session,OCIParameterCollectionType.ProcedureCache,3,0,cursor.Timeout);
            cursor.Execute(c_resolveNameSql,nativeCollection,null,CommandBehavior.Default,false,0 /* no timeout */);
            // Copies the output binds back into m_parameters; the casts of m_objectNumberParameter
            // and m_part1TypeParameter below depend on this step.
            nativeCollection.copyBackOutputParams(session, m_parameters);
       
            // prepare retrieving argument info
            int objectID = (int) m_objectNumberParameter.Value;
            int nameType = (int) m_part1TypeParameter.Value;
            // Truncates back to the fixed prefix so the object id and OBJECT_NAME filter from the
            // previous lookup are dropped before new ones are appended.
            m_builder.Length = m_builderLength;
            m_builder.Append(objectID.ToString());

            if (nameType == 9)	// Package function
            {
                string packageName = (string) m_part2Parameter.Value;
                // Single quotes are doubled because the name is placed inside a SQL string literal
                // rather than bound; for example, A'B becomes A''B.
                if (packageName != null)
                    packageName = packageName.Replace("'", "''");
                m_builder.Append(" AND OBJECT_NAME = '");
                m_builder.Append(packageName);
                m_builder.Append("'");
            }
            // Ordering by OVERLOAD lets OracleProcedureInfo.AddCollectionIfNeeded meet overloads
            // in ascending order. Ordering by POSITION keeps each overload's arguments in
            // declaration order, which PickBestOverloadByName compares pairwise.
            m_builder.Append(" ORDER BY OVERLOAD, POSITION");
            string query = m_builder.ToString();
            
            // Peek into the arguments
            cursor.ExecuteQuery(query, m_columnsInfo);

            OracleColumn positionColumn = cursor.Columns[0];
            OracleColumn dataTypeColumn = cursor.Columns[1];
            OracleColumn inOutColumn = cursor.Columns[2];
            OracleColumn overloadColumn = cursor.Columns[3];
            OracleColumn nameColumn = cursor.Columns[4];
            OracleProcedureInfo procInfo = new OracleProcedureInfo();
            try
            {
                while (cursor.Read())
                {
                    int position = positionColumn.getInt32();
                    string dataType = dataTypeColumn.getString();
                    string paramType = inOutColumn.getString();
                    // A NULL OVERLOAD, as reported for a routine with a single version, becomes
                    // Int32.MaxValue. AddCollectionIfNeeded maps that to index 0.
                    int overload = overloadColumn.getInteger(Int32.MaxValue);
                    string argumentName = nameColumn.isNull() ? null : nameColumn.getString();

                    // We fix the type name ourselves because Oracle may return some types that we 
                    // cannot parse (not types we support, but types we /use/, such as "PL/SQL INDEX TABLE").
                    dataType = OracleMetaDataCollection.FixNativeTypeName(dataType);

                    // Position 0 is the return value of a function and is stored as the overload's
                    // ReturnDataType, not as an argument. All other rows become arguments of their
                    // overload.
                    ParameterDirection direction = DetermineParameterDirection(position, paramType);

                    if (direction == ParameterDirection.ReturnValue)
                    {
                        procInfo.AddReturn(overload, dataType);
                    }
                    else {
                        OracleProcedureArgument argument = new OracleProcedureArgument(position, argumentName, dataType, direction);
                        procInfo.AddArgument(overload, argument);
                    }
                }
            }
            finally
            {
                // Runs even when reading or type fixing throws, so the caller's cursor is released
                // for its next statement.
                cursor.CancelCursor();
            }

            return procInfo;
        }

        /// <summary>
        /// Position 0 always gives ReturnValue. Otherwise, an IN_OUT text containing both IN and
        /// OUT, such as "IN/OUT", gives InputOutput; "IN" alone gives Input; "OUT" gives Output;
        /// text containing neither keeps the Output default.
        /// </summary>
        private static ParameterDirection DetermineParameterDirection(int position, string paramType)
        {
            ParameterDirection direction = ParameterDirection.Output;
            if (position == 0)
                direction = ParameterDirection.ReturnValue;
            else
            {
                bool containsIn  = paramType.IndexOf("IN")  >= 0;
                bool containsOut = paramType.IndexOf("OUT") >= 0;
                if (containsIn && containsOut != false)
                    direction = ParameterDirection.InputOutput;
                else if (containsIn)
                    direction = ParameterDirection.Input;
                else if (containsOut)
                    direction = ParameterDirection.Output;
            }
            return direction;
        }
    }

    /// <summary>
    /// Immutable description of one argument of one overload, as read from SYS.ALL_ARGUMENTS.
    /// </summary>
    sealed internal class OracleProcedureArgument
    {
        readonly int m_position;
        readonly string m_name;
        readonly string m_dataType;
        readonly ParameterDirection m_direction;

        internal OracleProcedureArgument(int position, string name, string dataType, ParameterDirection direction)
        {
            m_position = position;
            m_name = name;
            m_dataType = dataType;
            m_direction = direction;
        }

        internal int Position
        {
            get
            {
                return m_position;
            }
        }

        internal string Name
        {
            get
            {
                return m_name;
            }
        }

        internal string DataType
        {
            get
            {
                return m_dataType;
            }
        }

        internal ParameterDirection Direction
        {
            get
            {
                return m_direction;
            }
        }

        internal bool IsRefCursor
        {
            get
            {
                // Exact, case-sensitive comparison with the data type text, so only the string
                // "REF CURSOR" counts.
                return m_dataType.Equals("REF CURSOR");
            }
        }

        /// <summary>
        /// An argument matches when its name equals the parameter name ignoring case and the
        /// directions are identical. Two null names also compare equal.
        /// </summary>
        internal bool IsMatch(OracleParameter parameter)
        {
            if (String.Compare(m_name, parameter.ParameterName, true) != 0)
                return false;
            if (m_direction != parameter.Direction)
                return false;
            return true;
        }
    }

     /// <summary>
     /// Arguments of a single overload in position order, plus that overload's return data type
     /// when it is a function.
     /// </summary>
     sealed internal class OracleProcedureArgumentCollection
    {
        ArrayList m_arguments = new ArrayList();

        string m_returnDataType;

        internal OracleProcedureArgument this[int index]
        {
            get
            {
                return (OracleProcedureArgument) m_arguments[index];
            }
        }

        internal int Count
        {
            get
            {
                return m_arguments.Count;
            }
        }

        /// <summary>
        /// Counts the arguments a caller is expected to bind; for example, three arguments of which
        /// one is a REF CURSOR give 2.
        /// </summary>
        internal int ArgumentCountWithoutRefCursors
        {
            get
            {
                int count = 0;
                for (int i = 0; i < m_arguments.Count; i++)
                    if (!this[i].IsRefCursor)
                        count++;
                return count;
            }
        }

        internal string ReturnDataType
        {
            get
            {
                return m_returnDataType;
            }
            set
            {
                m_returnDataType = value;
            }
        }

        internal bool IsReturnRefCursor
        {
            get
            {
                // A procedure has no return row, so the return type stays null and this reports
                // false.
                if (m_returnDataType == null || !m_returnDataType.Equals("REF CURSOR"))
                    return false;
                return true;
            }
        }

        internal int Add(OracleProcedureArgument argument)
        {
            return m_arguments.Add(argument);
        }
    }

    /// <summary>
    /// Argument collections indexed by overload number minus one, with a flag recording whether any
    /// argument or return value is a REF CURSOR.
    /// </summary>
    sealed internal class OracleProcedureInfo
    {
        internal const string footprint = "$Revision:   1.4  $";

        bool m_containsRefCursors;

        ArrayList m_overloads = new ArrayList();

        internal OracleProcedureArgumentCollection this[int index]
        {
            get
            {
                return (OracleProcedureArgumentCollection) m_overloads[index];
            }
        }

        internal bool Overloaded
        {
            get
            {
                // Zero or one collection counts as not overloaded.
                if (m_overloads.Count <= 1)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Overload 1 maps to index 0, 2 to index 1, and Int32.MaxValue (no overload number) to
        /// index 0. A new collection is appended only when the index is past the end. This relies
        /// on the ascending ORDER BY OVERLOAD, so a new overload arrives exactly when its index
        /// equals Count.
        /// </summary>
        private OracleProcedureArgumentCollection AddCollectionIfNeeded(int overload)
        {
            int index = (overload == Int32.MaxValue) ? 0 : overload-1;
            OracleProcedureArgumentCollection collection;
            if (m_overloads.Count <= index)
            {
                collection = new OracleProcedureArgumentCollection();
                m_overloads.Add(collection);
            }
            else
                collection = (OracleProcedureArgumentCollection) m_overloads[index];
            return collection;
        }

        internal void AddArgument(int overload, OracleProcedureArgument argument)
        {
            OracleProcedureArgumentCollection collection = AddCollectionIfNeeded(overload);

            // A single REF CURSOR argument in any overload is enough to set the flag that
            // PickBestOverload checks.
            collection.Add(argument);
            if (argument.IsRefCursor)
                m_containsRefCursors = true;
        }

        internal void AddReturn(int overload, string returnDataType)
        {
            OracleProcedureArgumentCollection collection = AddCollectionIfNeeded(overload);
            collection.ReturnDataType = returnDataType;
            if (collection.IsReturnRefCursor)
                m_containsRefCursors = true;
        }

        /// <summary>
        /// With no rows it returns null, and with one overload it returns that overload. With
        /// several overloads it returns null unless some overload uses a REF CURSOR; in that case
        /// it needs placeholder-only arguments and bind-by-name, and it throws when no overload
        /// matches.
        /// </summary>
        internal OracleProcedureArgumentCollection PickBestOverload(OracleProcedureParser parser, OracleParameterCollection userParameters, bool bindByName)
        {
            if (m_overloads.Count == 0)
                return null;
            else if (m_overloads.Count == 1)
                return this[0];
            else
            {
                if (!m_containsRefCursors) {
                    return null;
                }
                // Literal argument texts cannot be compared with parameters by name and direction,
                // so overload selection refuses them.
                if (parser.ContainsLiterals)
                    throw  OEM.OverloadNoLiterals();
                if (!bindByName)
                    throw OEM.OverloadRequiresBindByName();

                OracleProcedureArgumentCollection overload = PickBestOverloadByName(userParameters);
                if (overload == null)
                    throw OEM.OverloadNotFound();
                return overload;
            }
        }

        private OracleProcedureArgumentCollection PickBestOverloadByName(OracleParameterCollection userParameters)
        {
            OracleProcedureArgumentCollection currentOverload = null;
            // Only overloads whose non-REF-CURSOR argument count equals the caller's count
            // including defaults are considered. For example, with user parameters A and B, an
            // overload (A IN, B OUT) is checked and one with three bindable arguments is skipped.
            for (int i=0; i < m_overloads.Count; i++)
            {
                OracleProcedureArgumentCollection overload = this[i];
                int argCount = overload.ArgumentCountWithoutRefCursors;
                // Ref cursor arguments are never provided by the user, so they are not counted.
                if (argCount == userParameters.ActualArgumentCountIncludingDefaults)
                {
                    // Check that all user-provided parameters are in the overload
                    bool[] argMatch = new bool[argCount];
                    // Argument j of the overload is compared with the j-th user parameter that is
                    // not a return value, so order matters as well as names and directions.
                    for (int j=0; j < argCount; j++)
                    {
                        OracleProcedureArgument argument = overload[j];
                        OracleParameter parameter = userParameters.getNthNonReturnValueParameter(j);
                        argMatch[j] = argument.IsMatch(parameter);
                    }
                    bool matching = true;
                    foreach (bool m in argMatch)
                    {
                        if (!m)
                        {
                            matching = false;
                            break;
                        }
                    }
                    if (matching)
                    {
                        // A second fully matching overload makes the choice ambiguous, and that
                        // throws instead of picking either.
                        if (currentOverload == null)
                            currentOverload = overload;
                        else
                            throw OEM.OverloadAmbigous();
                    }
                }
            }
            return currentOverload;
        }
    }

    // Parses the input string: the procedure name followed by a comma separated list of arguments
    sealed internal class OracleProcedureParser
    {
        /// <summary>
        /// Parser states; END is declared but never entered by ParseCommandText.
        /// </summary>
        enum ES { START, END, IDEN, IDEN_SPACE, ARGUMENT, COMMA }

        string m_procedureName;
        OracleProcedureInfo m_procedureInfo;

        StringCollection m_arguments = new StringCollection();

        /// <summary>
        /// The text is parsed first because the cache lookup is keyed on the procedure name it
        /// produces. The cache comes from the cursor's connection.
        /// </summary>
        internal OracleProcedureParser (string commandText, OracleCursor cursor)
        {
            ParseCommandText(commandText);
            
            OracleProcedureCache cache = cursor.Connection.ProcedureCache;
            m_procedureInfo = cache.GetProcedureInfo(m_procedureName, cursor);
        }

        internal string this[int index]
        {
            get
            {
                return (string) m_arguments[index];
            }
        }

        internal int Count
        {
            get
            {
                return m_arguments.Count;
            }
        }

        internal string ProcedureName
        {
            get
            {
                return m_procedureName;
            }
        }

        internal OracleProcedureInfo ProcedureInfo
        {
            get
            {
                return m_procedureInfo;
            }
        }

        /// <summary>
        /// An argument is a literal when, after trimming, it is anything other than "?". An empty
        /// argument list is treated as having no literals.
        /// </summary>
        internal bool ContainsLiterals
        {
            get
            {
                if (m_arguments.Count == 0)
                    return false;
                foreach (string arg in m_arguments)
                    if (!arg.Trim().Equals("?"))
                        return true;
                return false;
            }
        }

        void AddArgument(string argumentText)
        {
            m_arguments.Add(argumentText);
        }

        /// <summary>
        /// Splits on spaces and commas only. For example, "proc ?, ?" yields the name "proc" and
        /// the arguments "?" and "?". A dotted name such as "pkg.proc" stays one token, and tabs
        /// count as ordinary characters.
        /// </summary>
        private void ParseCommandText(string commandText)
        {
            int pos;
            int cmdLen = commandText.Length;
            ES state = ES.START;

            int start=0;
            int len = 0;

            // Skip spaces and keywords (like call for instance)
            for (pos=0; pos < cmdLen; pos++)
            {
                char c = commandText [pos];
                switch (state)
                {
                    case ES.START:
                        // Skip initial spaces: some drivers may send funky strings 
                        if (c != ' ')
                        {
                            start = pos;
                            len = 1;
                            state = ES.IDEN;
                        }
                        break;

                    case ES.IDEN:
                        // The first space ends the name. Everything up to it, dots included,
                        // becomes m_procedureName.
                        if (c == ' ')
                        {
                            m_procedureName = commandText.Substring(start,len);
                            state = ES.IDEN_SPACE;
                        }
                        else
                            ++len;
                        break;

                    case ES.IDEN_SPACE:
                        if (c == ' ')
                        {
                            // Skip inter-token white spaces
                        }
                        else
                        {
                            state = ES.ARGUMENT;
                            start = pos;
                            len = 1;
                        }
                        break;

                    case ES.ARGUMENT:
                        // An argument keeps any trailing spaces before its comma, for example "? "
                        // from "?  ,"; ContainsLiterals trims them before comparing.
                        if (c == ',')
                        {
                            AddArgument(commandText.Substring(start,len));
                            state = ES.COMMA;
                            start = pos;
                            len = 1;
                        }
                        else
                            ++len;
                        break;

                    // Spaces after a comma are skipped. The next non-space character starts a new
                    // argument, and the comma position stored in start is overwritten.
                    case ES.COMMA:
                        if (c != ' ')
                        {
                            state = ES.ARGUMENT;
                            start = pos;
                            len = 1;
                        }
                        break;

                }
            }
            // Text that ends inside the name or inside an argument is saved here, because no
            // terminating character triggered the save. Text ending right after a comma adds no
            // empty argument.
            if (state == ES.IDEN)
                m_procedureName = commandText.Substring(start,len);
            else if (state == ES.ARGUMENT)
                AddArgument(commandText.Substring(start,len));
        }
    }
}
