/*
 * Reads the argument lists of an Oracle stored procedure from the data dictionary and groups them
 * by overload, so that a call's bound parameters can later be matched to one overload. A loader
 * resolves the name with dbms_utility.name_resolve, queries SYS.ALL_ARGUMENTS for the returned
 * object number, and feeds each row into a ProcedureOverloads. That object files each row into an
 * OverloadSet per overload, either as an ArgumentInfo or as the set's return type. The two loader
 * subclasses differ only in how they cache results per name: one optionally and without a lock,
 * the other under a lock on the cache. Resolve then chooses an overload, comparing arguments with
 * parameters by name and direction when several overloads exist.
 */
namespace JalroNia.Oracle
{
	using System;
	using System.Data;
	using System.Collections;
	using System.Data.Common;
	using System.Runtime.CompilerServices;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Text;
	using System.Globalization;
	using MiviTra.Common;
	
	
	
	
	/// <summary>
	/// Holds per-statement settings; Matches compares only text, command kind and cache flag, so
	/// owner name, parser, context and the other fields play no part in a match.
	/// </summary>
	sealed class StatementKey
	{           
		// Fields
		private bool isCached;

		private string sqlText;

		private CommandType commandKind;

		private string ownerName;

		private bool isPrepared;

		private Formula.Parser.SqlStatement parser;

		private ProcedureArguments context;

		private bool isDeferred;

		private ParameterBatch parameter;

		// Properties
		internal bool get_IsCached()
		{
			return this.isCached;
		}

		internal void set_IsCached(bool value)
		{
			this.isCached = value;
		}

		internal string get_SqlText()
		{
			return this.sqlText;
		}

		internal void set_SqlText(string value)
		{
			this.sqlText = value;
		}

		internal CommandType get_CommandKind()
		{
			return this.commandKind;
		}

		internal void set_CommandKind(CommandType value)
		{
			this.commandKind = value;
		}

		internal string get_OwnerName()
		{
			return this.ownerName;
		}

		internal void set_OwnerName(string value)
		{
			this.ownerName = value;
		}

		internal bool get_IsPrepared()
		{
			return this.isPrepared;
		}

		internal void set_IsPrepared(bool value)
		{
			this.isPrepared = value;
		}

		internal Formula.Parser.SqlStatement get_Parser()
		{
			return this.parser;
		}

		internal void set_Parser(Formula.Parser.SqlStatement value)
		{
			this.parser = value;
		}

		internal ProcedureArguments get_Context()
		{
			return this.context;
		}

		internal void set_Context(ProcedureArguments value)
		{
			this.context = value;
		}

		internal bool get_IsDeferred()
		{
			return this.isDeferred;
		}

		internal void set_IsDeferred(bool value)
		{
			this.isDeferred = value;
		}

		internal ParameterBatch get_Parameter()
		{
			return this.parameter;
		}

		internal void set_Parameter(ParameterBatch value)
		{
			this.parameter = value;
		}

		// Methods
		internal bool Matches(string text, CommandType kind, bool cached)
		{
			// Text is compared with string.Equals, which is ordinal and case-sensitive, so "select
			// 1" and "SELECT 1" differ while two null texts count as equal.
			if (!(string.Equals(text, this.sqlText) && (kind == this.commandKind)) || (cached != this.isCached))
			{
				return false;
			}
			return true;
		}
	}
	
	abstract class ArgumentLoaderBase
	{
		// Fields
		internal const string ArgumentsRevisionTag = "$Revision:   1.16.5.0  $";

		private const string NameResolveSql = "begin dbms_utility.name_resolve (:name,1,:schema,:package,:procedure,:dblink,:part1type,:objectnum); end;";

		private const string ArgumentsQuery = "SELECT POSITION, DATA_TYPE, IN_OUT, OVERLOAD, ARGUMENT_NAME FROM SYS.ALL_ARGUMENTS WHERE DATA_LEVEL=0 AND DATA_TYPE IS NOT NULL AND OBJECT_ID = ";

		/// <summary>
		/// Built once when the class is first used and shared by every call; its order must follow
		/// the SELECT list of ArgumentsQuery, since rows are read back by column index 0 to 4.
		/// </summary>
		private static ColumnDefinition[] argumentColumns = CreateArgumentColumns();

		/// <summary>
		/// Maps a procedure name exactly as passed to Load to its ProcedureOverloads; string keys
		/// compare case-sensitively, so differently cased names are stored as separate entries.
		/// </summary>
		protected Hashtable cache;

		// Methods
		private static ColumnDefinition[] CreateArgumentColumns()
		{
			ColumnDefinition[] columns = new ColumnDefinition[5];
			columns[0] = new ColumnDefinition("POSITION", 2, 0x16);
			columns[1] = new ColumnDefinition("DATA_TYPE", 30);
			columns[2] = new ColumnDefinition("IN_OUT", 9);
			columns[3] = new ColumnDefinition("OVERLOAD", 2, 0x16);
			columns[4] = new ColumnDefinition("ARGUMENT_NAME", 30);
			return columns;
		}

		internal abstract ProcedureOverloads Load(string name, ConnectionContext connection, int timeout);
		internal ArgumentLoaderBase()
		{
			this.cache = new Hashtable();
		}

		/// <summary>
		/// Builds seven parameters in the order of the placeholders in NameResolveSql: the name as
		/// input, then schema, package, procedure and dblink as string outputs, then the part type
		/// and object number as Int32 outputs. LoadArguments reads them back by index 3, 5 and 6.
		/// </summary>
		protected static OracleParameterCollection CreateParameters()
		{
			OracleParameterCollection oracleParameterCollection = new OracleParameterCollection();
			oracleParameterCollection.Add(string.Empty, OracleDbType.VarChar);
			oracleParameterCollection.Add(string.Empty, OracleDbType.VarChar).Direction = ParameterDirection.Output;
			oracleParameterCollection.Add(string.Empty, OracleDbType.VarChar).Direction = ParameterDirection.Output;
			oracleParameterCollection.Add(string.Empty, OracleDbType.VarChar).Direction = ParameterDirection.Output;
			oracleParameterCollection.Add(string.Empty, OracleDbType.VarChar).Direction = ParameterDirection.Output;
			oracleParameterCollection.Add(string.Empty, OracleDbType.Int32).Direction = ParameterDirection.Output;
			oracleParameterCollection.Add(string.Empty, OracleDbType.Int32).Direction = ParameterDirection.Output;
			return oracleParameterCollection;
		}

		/// <summary>
		/// Runs two round trips: the name is first resolved to an object number, then its level-0
		/// arguments are read in overload and position order. The executor is released after each step even when
		/// it fails.
		/// </summary>
		protected static ProcedureOverloads LoadArguments(string name, OracleParameterCollection parameters, ConnectionContext connection, int timeout)
		{
			ProcedureOverloads overloads = new ProcedureOverloads();
			// Only the first parameter is an input, so a reused collection needs just this one
			// value reset; the outputs are refreshed by CopyOutputValues.
			parameters[0].Value = name;
			ParameterBatch batch = parameters.method_3(connection, 7, null, 0, timeout, false, false);
			CommandExecutor executor = connection.method_28("begin dbms_utility.name_resolve (:name,1,:schema,:package,:procedure,:dblink,:part1type,:objectnum); end;", timeout, CacheMode.const_4);
			string query = null;
			try
			{
				executor.method_29("begin dbms_utility.name_resolve (:name,1,:schema,:package,:procedure,:dblink,:part1type,:objectnum); end;", batch, null, CommandBehavior.Default, false, 0);
				batch.CopyOutputValues(connection, parameters);
				// Index 6 is the object number and index 5 the part type, following the order set
				// in CreateParameters.
				int objectNumber = (int)parameters[6].Value;
				int partType = (int)parameters[5].Value;
				StringBuilder builder = new StringBuilder("SELECT POSITION, DATA_TYPE, IN_OUT, OVERLOAD, ARGUMENT_NAME FROM SYS.ALL_ARGUMENTS WHERE DATA_LEVEL=0 AND DATA_TYPE IS NOT NULL AND OBJECT_ID = ", 0x100);
				builder.Append(objectNumber.ToString(CultureInfo.InvariantCulture));
				// For part type 9 the query also filters on OBJECT_NAME using the procedure
				// output; single quotes are doubled so the name stays inside the string literal,
				// e.g. O'K becomes O''K.
				if (partType == 9)
				{
					string procedureName = (string)parameters[3].Value;
					builder.Append(" AND OBJECT_NAME = '");
					builder.Append(procedureName == null ? null : procedureName.Replace("'", "''"));
					builder.Append("'");
				}
				// The overload ordering matters: GetOrCreateOverload appends a new set whenever
				// the mapped index is past the end of its list, so rows must arrive with overload
				// numbers rising.
				builder.Append(" ORDER BY OVERLOAD, POSITION");
				query = builder.ToString();
			}
			finally
			{
				executor.method_8();
			}
			// The second executor is taken only after the first is released in the finally block;
			// if the first step threw, query stays null, but this line is never reached.
			executor = connection.method_28(query, timeout, CacheMode.const_5);
			try
			{
				executor.method_27(query, argumentColumns);
				ColumnDescriptor positionColumn = executor.method_14().method_2(0);
				ColumnDescriptor dataTypeColumn = executor.method_14().method_2(1);
				ColumnDescriptor inOutColumn = executor.method_14().method_2(2);
				ColumnDescriptor overloadColumn = executor.method_14().method_2(3);
				ColumnDescriptor nameColumn = executor.method_14().method_2(4);
				while (executor.method_25())
				{
					int position = positionColumn.method_43();
					string dataType = dataTypeColumn.method_47();
					string inOut = inOutColumn.method_47();
					// int.MaxValue is passed here, and GetOrCreateOverload maps that same value to
					// the first set, index 0.
					int overload = overloadColumn.method_51(int.MaxValue);
					string argumentName = nameColumn.method_36() ? null : nameColumn.method_47();
					dataType = OracleSchemaCollectionBase.NormalizeTypeName(dataType);
					ParameterDirection direction = GetDirection(position, inOut);
					// Rows at position 0 describe the return value: they set the overload's type
					// name instead of adding an argument, so a function's set holds only its
					// parameters.
					if (direction == ParameterDirection.ReturnValue)
					{
						overloads.SetTypeName(overload, dataType);
						continue;
					}
					ArgumentInfo argument = new ArgumentInfo(position, argumentName, dataType, direction);
					overloads.AddArgument(overload, argument);
				}
			}
			finally
			{
				executor.method_8();
			}
			return overloads;
		}

		/// <summary>
		/// Position 0 wins over IN_OUT. Otherwise the text is searched for IN and OUT: "IN/OUT"
		/// contains both and gives InputOutput, "IN" gives Input, and "OUT" or text containing
		/// neither gives Output. inOut must not be null when position is nonzero.
		/// </summary>
		private static ParameterDirection GetDirection(int position, string inOut)
		{
			ParameterDirection direction = ParameterDirection.Output;
			if (position == 0)
			{
				return ParameterDirection.ReturnValue;
			}
			bool flag = inOut.IndexOf("IN") >= 0;
			bool flag2 = inOut.IndexOf("OUT") >= 0;
			if ((flag && flag2))
			{
				return ParameterDirection.InputOutput;
			}
			if (flag)
			{
				return ParameterDirection.Input;
			}
			if (flag2)
			{
				direction = ParameterDirection.Output;
			}
			return direction;
		}
	}


	/// <summary>
	/// Keeps one parameter collection for its lifetime and reads and writes the cache without a
	/// lock, so calls on one instance must not overlap. With useCache false, every call runs both
	/// queries.
	/// </summary>
	sealed class CachingArgumentLoader : ArgumentLoaderBase
	{
		// Fields
		private readonly OracleParameterCollection parameters;

		private readonly bool useCache;

		// Methods
		internal CachingArgumentLoader(bool useCache)
		{
			this.useCache = useCache;
			this.parameters = ArgumentLoaderBase.CreateParameters();
		}

		internal override ProcedureOverloads Load(string name, ConnectionContext connection, int timeout)
		{
			ProcedureOverloads overloads;
			if (this.useCache)
			{
				overloads = this.cache[name] as ProcedureOverloads;
				if (overloads != null)
				{
					return overloads;
				}
			}
			overloads = ArgumentLoaderBase.LoadArguments(name, this.parameters, connection, timeout);
			if (this.useCache)
			{
				// Add throws if the name is already a key; the lookup above rules that out for
				// calls that run one at a time.
				this.cache.Add(name, overloads);
			}
			return overloads;
		}
	}

	/// <summary>
	/// Locks the cache only while reading and writing it, not during the database queries, so two
	/// threads asking for the same uncached name may both load it.
	/// </summary>
	sealed class SynchronizedArgumentLoader : ArgumentLoaderBase
	{
		// Methods
		internal SynchronizedArgumentLoader()
		{
		}

		internal override ProcedureOverloads Load(string name, ConnectionContext connection, int timeout)
		{
			ProcedureOverloads overloads;
			lock (this.cache.SyncRoot)
			{
				overloads = this.cache[name] as ProcedureOverloads;
				if (overloads != null)
				{
					return overloads;
				}
			}
			// A fresh parameter collection per call keeps concurrent loads from overwriting each
			// other's output values.
			OracleParameterCollection oracleParameterCollection = ArgumentLoaderBase.CreateParameters();
			overloads = ArgumentLoaderBase.LoadArguments(name, oracleParameterCollection, connection, timeout);
			lock (this.cache.SyncRoot)
			{
				// The Contains check lets the first finished load win and keeps Add from throwing
				// on a duplicate key; a later load of the same name is still returned to its
				// caller but is not stored.
				if (!this.cache.Contains(name))
				{
					this.cache.Add(name, overloads);
				}
			}
			return overloads;
		}
	}
	
	/// <summary>
	/// Immutable description of one procedure argument, built from one dictionary row.
	/// </summary>
	sealed class ArgumentInfo
	{
		private readonly int position;

		private readonly string name;

		private readonly string dataType;

		private readonly ParameterDirection direction;

		internal ArgumentInfo(int position, string name, string dataType, ParameterDirection direction)
		{
			this.position = position;
			this.name = name;
			this.dataType = dataType;
			this.direction = direction;
		}

		internal int get_Position()
		{
			return this.position;
		}

		internal string get_Name()
		{
			return this.name;
		}

		internal string get_DataType()
		{
			return this.dataType;
		}

		internal ParameterDirection get_Direction()
		{
			return this.direction;
		}

		internal bool get_IsRefCursor()
		{
			// dataType must be non-null here; the comparison with REF CURSOR is exact and
			// case-sensitive.
			return this.dataType.Equals("REF CURSOR");
		}

		internal bool Matches(OracleParameter parameter)
		{
			// The name is compared case-insensitively with the invariant culture, but the
			// direction must be equal exactly; an InputOutput argument does not match an Input
			// parameter.
			if (!StringComparer.InvariantCultureIgnoreCase.Equals(this.name, parameter.ParameterName))
			{
				return false;
			}
			if (this.direction != parameter.Direction)
			{
				return false;
			}
			return true;
		}
	}
	
	/// <summary>
	/// Arguments of one overload in the order they were added, which is the query's POSITION order,
	/// plus the return type name, which stays null when no position-0 row was seen.
	/// </summary>
	[DefaultMember("Item")]
	sealed class OverloadSet
	{               
		// Fields
		private List<ArgumentInfo> arguments = new List<ArgumentInfo>();

		private string typeName;

		// Methods
		[SpecialName]
		internal ArgumentInfo get_Item(int index)
		{
			// The index is the place in the list, not the POSITION column; an out-of-range index
			// throws.
			return this.arguments[index];
		}

		[SpecialName]
		internal ArgumentInfo get_Item(string name)
		{
			// Linear search with ordinal, case-sensitive equality, unlike ArgumentInfo.Matches;
			// returns the first argument with that name, or null if none has it.
			for (int i = 0; i < this.arguments.Count; i++)
			{
				ArgumentInfo argument = this.arguments[i];
				if (name == argument.get_Name())
				{
					return argument;
				}
			}
			return null;
		}

		[SpecialName]
		internal int get_Count()
		{
			return this.arguments.Count;
		}

		[SpecialName]
		internal int get_NonCursorCount()
		{
			// Counts arguments whose type is not REF CURSOR; FindMatchingOverload compares this
			// number with the bound parameter count.
			int num = 0;
			for (int i = 0; i < this.arguments.Count; i++)
			{
				if (!this.arguments[i].get_IsRefCursor())
				{
					num++;
				}
			}
			return num;
		}

		[SpecialName]
		internal string get_TypeName()
		{
			return this.typeName;
		}

		[SpecialName]
		internal void set_TypeName(string value)
		{
			this.typeName = value;
		}

		[SpecialName]
		internal bool get_IsRefCursor()
		{
			if ((this.typeName == null) || !this.typeName.Equals("REF CURSOR"))
			{
				return false;
			}
			return true;
		}

		internal void Add(ArgumentInfo argument)
		{
			this.arguments.Add(argument);
		}
	}
	
	sealed class ProcedureOverloads
	{
		// Fields
		internal const string OverloadRevisionTag = "$Revision:   1.7.6.0  $";

		/// <summary>
		/// When true, IsOverloaded reports true whatever the number of sets; EmptyOverloads is
		/// built this way even though it holds no sets.
		/// </summary>
		private bool alwaysOverloaded;

		/// <summary>
		/// Set once any argument or return type is REF CURSOR; Resolve only tries to pick among
		/// several overloads when this is true.
		/// </summary>
		private bool hasRefCursor;

		private List<OverloadSet> overloads = new List<OverloadSet>();

		internal static ProcedureOverloads EmptyOverloads = new ProcedureOverloads(true);

		// Methods
		internal ProcedureOverloads(bool alwaysOverloaded)
		{
			this.alwaysOverloaded = alwaysOverloaded;
		}

		internal ProcedureOverloads()
		{
		}

		[SpecialName]
		internal bool get_IsOverloaded()
		{
			if (!this.alwaysOverloaded)
			{
				if (this.overloads.Count > 1)
				{
					return true;
				}
				return false;
			}
			return true;
		}

		private OverloadSet GetOrCreateOverload(int overload)
		{
			// Overload numbers start at 1, so overload 1 maps to index 0 and overload 2 to index
			// 1, while int.MaxValue also maps to 0. If the index is past the end, one set is
			// appended; e.g. overload 2 with one set present creates the second set.
			int index = (overload == 0x7fffffff) ? 0 : (overload - 1);
			if (this.overloads.Count > index)
			{
				return this.overloads[index];
			}
			OverloadSet item = new OverloadSet();
			this.overloads.Add(item);
			return item;
		}

		internal void AddArgument(int overload, ArgumentInfo argument)
		{
			OverloadSet set = this.GetOrCreateOverload(overload);
			set.Add(argument);
			if (argument.get_IsRefCursor())
			{
				this.hasRefCursor = true;
			}
		}

		internal void SetTypeName(int overload, string typeName)
		{
			OverloadSet set = this.GetOrCreateOverload(overload);
			set.set_TypeName(typeName);
			if (set.get_IsRefCursor())
			{
				this.hasRefCursor = true;
			}
		}

		internal OverloadSet GetFirstOverload()
		{
			if (this.overloads.Count == 0)
			{
				return null;
			}
			return this.overloads[0];
		}

		/// <summary>
		/// The cases run in order. No sets gives null, and one set is returned directly. Several
		/// sets give null when there is no REF CURSOR or the mode is not FirstStatementResult.
		/// Otherwise the call must have no unmatched arguments and must bind by name, or an
		/// exception is thrown. Exactly one matching overload is returned, and no match throws.
		/// </summary>
		internal OverloadSet Resolve(ProcedureArguments procedureArguments, OracleParameterCollection parameters, bool bindByName, OracleRefCursorMode refCursorMode)
		{
			if (this.overloads.Count == 0)
			{
				return null;
			}
			if (this.overloads.Count == 1)
			{
				return this.overloads[0];
			}
			if (!this.hasRefCursor)
			{
				return null;
			}
			if (refCursorMode != OracleRefCursorMode.FirstStatementResult)
			{
				return null;
			}
			if (procedureArguments.HasUnmatchedArgument())
			{
				throw OracleExceptionFactory.OverloadNoLiterals();
			}
			if (!bindByName)
			{
				throw OracleExceptionFactory.OverloadRequiresBindByName();
			}
			OverloadSet set = this.FindMatchingOverload(parameters);
			if (set == null)
			{
				throw OracleExceptionFactory.OverloadNotFoundError();
			}
			return set;
		}

		private OverloadSet FindMatchingOverload(OracleParameterCollection parameters)
		{
			OverloadSet match = null;
			for (int i = 0; i < this.overloads.Count; i++)
			{
				OverloadSet candidate = this.overloads[i];
				int count = candidate.get_NonCursorCount();
				// Only overloads whose non-cursor count equals the parameter count are checked;
				// e.g. with two bound parameters, an overload with two inputs and one REF CURSOR
				// argument qualifies.
				if (count != parameters.ActualArgumentCountIncludingDefaults)
				{
					continue;
				}
				bool[] flagArray = new bool[count];
				for (int j = 0; j < count; j++)
				{
					// Arguments and parameters are paired by index, so the parameters must follow
					// the overload's argument order as well as match it by name and direction.
					OracleParameter parameter = parameters.method_5(j);
					flagArray[j] = candidate.get_Item(j).Matches(parameter);
				}
				bool flag = true;
				foreach (bool flag2 in flagArray)
				{
					if (!flag2)
					{
						flag = false;
						break;
					}
				}
				if (!flag)
				{
					continue;
				}
				// A second full match raises the ambiguity error at once instead of picking either
				// overload.
				if (match != null)
				{
					throw OracleExceptionFactory.OverloadAmbiguousError();
				}
				match = candidate;
			}
			return match;
		}
	}
}
