/*
 * Splits a procedure call text into a procedure name and comma-separated argument strings,
 * optionally loads the procedure's overloads through the connection's argument loader, and records
 * the connection's parameter marker character. AddProcedureParameters replaces a command's
 * parameters with ones built from a DBMS_DESCRIBE.DESCRIBE_PROCEDURE call for that name, checked
 * against the first loaded overload.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using MiviTra.Common;
namespace JalroNia.Oracle
{
	internal sealed class ProcedureArguments
	{
		private enum ParseState
		{
			Start,
			Reserved,
			InName,
			AfterName,
			InArgument,
			AfterComma
		}
		private string procedureName;
		private readonly ProcedureOverloads procedureOverloads;
		/// <summary>
		/// Set once in the constructor: ':' when the connection's parameter marker style is
		/// nonzero, '?' otherwise.
		/// </summary>
		private readonly char markerChar;
		private StringCollection arguments = new StringCollection();
		[System.Runtime.CompilerServices.SpecialName]
		internal string GetArgument(int index)
		{
			return this.arguments[index];
		}
		[System.Runtime.CompilerServices.SpecialName]
		internal int ArgumentCount()
		{
			return this.arguments.Count;
		}
		[System.Runtime.CompilerServices.SpecialName]
		internal string Name()
		{
			return this.procedureName;
		}
		[System.Runtime.CompilerServices.SpecialName]
		internal ProcedureOverloads Descriptor()
		{
			return this.procedureOverloads;
		}
		[System.Runtime.CompilerServices.SpecialName]
		internal bool HasUnmatchedArgument()
		{
			// Returns false when there are no arguments. Otherwise it returns true at the first
			// argument that does not start with the marker, so "proc :a, 5" yields true.
			for (int i = 0; i < this.arguments.Count; i++)
			{
				if (!this.ArgumentMatchesMarker(i))
				{
					return true;
				}
			}
			return false;
		}
		internal ProcedureArguments(string text, ConnectionContext connection, int timeout, bool loadOverloads)
		{
			// Parse must run first, because the loader below is keyed by procedureName, which
			// Parse sets.
			this.Parse(text);
			if (loadOverloads)
			{
				ArgumentLoaderBase loader = connection.GetArgumentLoader();
				this.procedureOverloads = loader.Load(this.procedureName, connection, timeout);
			}
			else
			{
				this.procedureOverloads = ProcedureOverloads.EmptyOverloads;
			}
			this.markerChar = ((int)connection.GetOptions().GetParameterMarkerStyle() != 0) ? ':' : '?';
		}
		internal bool ArgumentMatchesMarker(int index)
		{
			string argument = this.arguments[index];
			// Compares the helper's character for this argument with markerChar. Arguments after a
			// comma keep their leading space, as in " :b".
			return SharedHelpers.FirstNonWhitespaceChar(argument) == this.markerChar;
		}
		private void AddArgument(string argument)
		{
			this.arguments.Add(argument);
		}
		/// <summary>
		/// Works in one left-to-right pass. The name runs to the first whitespace, whitespace after
		/// it is skipped, and each argument then runs to the next comma, with commas excluded and
		/// inner spaces kept. For example, "pkg.proc a, :b" gives the name "pkg.proc" and the
		/// arguments "a" and " :b".
		/// </summary>
		private void Parse(string text)
		{
			ProcedureArguments.ParseState state = ProcedureArguments.ParseState.Start;
			int start = 0;
			int count = 0;
			int length = text.Length;
			for (int i = 0; i < length; i++)
			{
				char c = text[i];
				switch (state)
				{
				case ProcedureArguments.ParseState.Start:
					if (!char.IsWhiteSpace(c))
					{
						start = i;
						count = 1;
						state = ProcedureArguments.ParseState.InName;
					}
					break;
				case ProcedureArguments.ParseState.InName:
					if (!char.IsWhiteSpace(c))
					{
						count++;
					}
					else
					{
						this.procedureName = text.Substring(start, count);
						state = ProcedureArguments.ParseState.AfterName;
					}
					break;
				case ProcedureArguments.ParseState.AfterName:
					if (!char.IsWhiteSpace(c))
					{
						state = ProcedureArguments.ParseState.InArgument;
						start = i;
						count = 1;
					}
					break;
				case ProcedureArguments.ParseState.InArgument:
					if (c != ',')
					{
						count++;
					}
					else
					{
						this.AddArgument(text.Substring(start, count));
						state = ProcedureArguments.ParseState.AfterComma;
						start = i;
						count = 1;
					}
					break;
				// The comma was already consumed, so whatever character comes next, even a space,
				// starts the next argument.
				case ProcedureArguments.ParseState.AfterComma:
					state = ProcedureArguments.ParseState.InArgument;
					start = i;
					count = 1;
					break;
				}
			}
			// Text ending inside the name, such as "proc", sets the name here. Empty or
			// all-whitespace text leaves procedureName null.
			if (state == ProcedureArguments.ParseState.InName)
			{
				this.procedureName = text.Substring(start, count);
				return;
			}
			// The last argument has no closing comma, so it is added here. A trailing comma ends
			// in AfterComma and adds no empty argument.
			if (state == ProcedureArguments.ParseState.InArgument)
			{
				this.AddArgument(text.Substring(start, count));
			}
		}
		/// <summary>
		/// Describes procedureName on the server and rebuilds command.Parameters from the rows of
		/// the first reported overload. It stops early when no overload was loaded or when a
		/// top-level argument is missing from it.
		/// </summary>
		internal void AddProcedureParameters(OracleCommand command, ConnectionContext connection, int timeout)
		{
			OverloadSet overloadSet = this.procedureOverloads.GetFirstOverload();
			OracleParameterCollection parameters = new OracleParameterCollection();
			OracleParameter objectName = parameters.Add("object_name", OracleDbType.VarChar);
			OracleParameter reserved1 = parameters.Add("res1", OracleDbType.VarChar);
			OracleParameter reserved2 = parameters.Add("res2", OracleDbType.VarChar);
			OracleParameter overload = parameters.Add("overload", OracleDbType.Int32);
			OracleParameter position = parameters.Add("position", OracleDbType.Int32);
			OracleParameter level = parameters.Add("level", OracleDbType.Int32);
			OracleParameter argumentName = parameters.Add("argument_name", OracleDbType.VarChar);
			OracleParameter dataType = parameters.Add("data_type", OracleDbType.Int32);
			OracleParameter defaultValue = parameters.Add("default_value", OracleDbType.Int32);
			OracleParameter inOut = parameters.Add("in_out", OracleDbType.Int32);
			OracleParameter length = parameters.Add("length", OracleDbType.Int32);
			OracleParameter precision = parameters.Add("precision", OracleDbType.Int32);
			OracleParameter scale = parameters.Add("scale", OracleDbType.Int32);
			OracleParameter radix = parameters.Add("radix", OracleDbType.Int32);
			OracleParameter spare = parameters.Add("spare", OracleDbType.Int32);
			// Only object_name carries input. The reserved slots are sent as null, and the other
			// twelve are output associative arrays.
			objectName.Value = this.procedureName;
			reserved1.Value = DBNull.Value;
			reserved2.Value = DBNull.Value;
			overload.Direction = ParameterDirection.Output;
			position.Direction = ParameterDirection.Output;
			level.Direction = ParameterDirection.Output;
			argumentName.Direction = ParameterDirection.Output;
			dataType.Direction = ParameterDirection.Output;
			defaultValue.Direction = ParameterDirection.Output;
			inOut.Direction = ParameterDirection.Output;
			length.Direction = ParameterDirection.Output;
			precision.Direction = ParameterDirection.Output;
			scale.Direction = ParameterDirection.Output;
			radix.Direction = ParameterDirection.Output;
			spare.Direction = ParameterDirection.Output;
			overload.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			position.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			level.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			argumentName.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			dataType.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			defaultValue.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			inOut.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			length.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			precision.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			scale.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			radix.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			spare.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			bool done = false;
			// Starting capacity of each output array. Each retry adds 50, giving sizes of 50, 100,
			// 150 and so on.
			int size = 50;
			ParameterBatch batch = null;
			while (!done)
			{
				overload.Size = size;
				position.Size = size;
				level.Size = size;
				argumentName.Size = size;
				dataType.Size = size;
				defaultValue.Size = size;
				inOut.Size = size;
				length.Size = size;
				precision.Size = size;
				scale.Size = size;
				radix.Size = size;
				spare.Size = size;
				// The batch is rebuilt on each attempt so it reflects the current Size. The batch
				// from the successful attempt is the one read after the loop.
				batch = parameters.BuildBatch(connection, 15, null, 0, 0, false, false);
				CommandExecutor statement = connection.CreateStatement("BEGIN SYS.DBMS_DESCRIBE.DESCRIBE_PROCEDURE (:OBJECT_NAME, :RESERVED1, :RESERVED2, :OVERLOAD, :POSITION, :LEVEL, :ARGUMENT_NAME, :DATA_TYPE, :DEFAULT_VALUE, :IN_OUT, :LENGTH, :PRECISION, :SCALE, :RADIX, :SPARE); END;", timeout, CacheMode.Disabled);
				try
				{
					statement.Execute("BEGIN SYS.DBMS_DESCRIBE.DESCRIBE_PROCEDURE (:OBJECT_NAME, :RESERVED1, :RESERVED2, :OVERLOAD, :POSITION, :LEVEL, :ARGUMENT_NAME, :DATA_TYPE, :DEFAULT_VALUE, :IN_OUT, :LENGTH, :PRECISION, :SCALE, :RADIX, :SPARE); END;", batch, null, CommandBehavior.Default, false, 0);
					done = true;
				}
				catch (OracleException ex)
				{
					// Only error 6513 is retried with larger arrays. Any other OracleException
					// propagates after the statement is released.
					if (ex.Number != 6513)
					{
						throw;
					}
					size += 50;
				}
				finally
				{
					statement.Release();
				}
			}
			batch.CopyOutputValues(connection, parameters);
			int[] overloadNumbers = (int[])overload.Value;
			int[] positions = (int[])position.Value;
			int[] levels = (int[])level.Value;
			string[] argumentNames = (string[])argumentName.Value;
			int[] dataTypes = (int[])dataType.Value;
			int[] inOuts = (int[])inOut.Value;
			int[] lengths = (int[])length.Value;
			int[] precisions = (int[])precision.Value;
			int[] scales = (int[])scale.Value;
			// Parameters are cleared before the rows are read, so an empty description or an early
			// return leaves only the parameters added so far.
			command.Parameters.Clear();
			int count = levels.Length;
			ParameterDirection direction = ParameterDirection.Input;
			bool pendingArray = false;
			string name = string.Empty;
			int firstOverload = 0;
			if (count > 0)
			{
				firstOverload = overloadNumbers[0];
			}
			for (int i = 0; i < count; i++)
			{
				// Only rows of the first overload are used, and the first row of a different
				// overload ends the method.
				if (overloadNumbers[i] != firstOverload)
				{
					return;
				}
				// Nested rows are ignored, except the first one after an array-typed argument.
				// That row supplies the element type, precision and scale for an associative-array
				// parameter that takes the argument's name and direction, with a size of 255.
				if (levels[i] != 0)
				{
					if (pendingArray)
					{
						OracleParameter arrayParameter = new OracleParameter(name, dataTypes[i], string.Empty, 255, precisions[i], scales[i], direction, OracleCollectionType.PLSQLAssociativeArray);
						command.Parameters.Add(arrayParameter);
						pendingArray = false;
					}
				}
				else
				{
					if (overloadSet == null)
					{
						return;
					}
					name = argumentNames[i];
					string dbTypeName;
					// A nameless row at position 0 is the function result, named RETURN_VALUE and
					// typed from the overload's TypeName.
					if (name == null && positions[i] == 0)
					{
						name = "RETURN_VALUE";
						dbTypeName = overloadSet.TypeName;
					}
					else
					{
						ArgumentInfo argument = overloadSet.FindArgument(name);
						if (argument == null)
						{
							return;
						}
						dbTypeName = argument.DataType;
					}
					// In ref-cursor mode 0, rows with data type code 102 add no parameter.
					if ((int)connection.GetOptions().GetRefCursorMode() == 0 && dataTypes[i] == 102)
					{
						continue;
					}
					// Codes 0, 1 and 2 map to input, output and input-output, and an output at
					// position 0 becomes ReturnValue. Any other code keeps the previous argument's
					// direction.
					switch (inOuts[i])
					{
					case 0:
						direction = ParameterDirection.Input;
						break;
					case 1:
						if (positions[i] == 0)
						{
							direction = ParameterDirection.ReturnValue;
						}
						else
						{
							direction = ParameterDirection.Output;
						}
						break;
					case 2:
						direction = ParameterDirection.InputOutput;
						break;
					}
					// Type code 251 defers the parameter until the next nested row gives its
					// element details. Other types are added immediately with the described
					// length, precision and scale.
					if (dataTypes[i] == 251)
					{
						pendingArray = true;
					}
					else
					{
						OracleParameter parameter = new OracleParameter(name, dataTypes[i], dbTypeName, lengths[i], precisions[i], scales[i], direction, OracleCollectionType.None);
						command.Parameters.Add(parameter);
						pendingArray = false;
					}
				}
			}
		}
	}
}
