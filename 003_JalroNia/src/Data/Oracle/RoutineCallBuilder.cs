/*
 * Turns a parsed stored-procedure call into a BEGIN ... END; PL/SQL block and a matching list of
 * parameter binders. The constructor builds one ArgumentSlot per argument of the parsed call. It
 * then refines the slots from the user's parameter collection (when binding by name or when no
 * overload resolved) or else from the resolved overload's positional metadata. Either way it adds
 * slots for implicit ref cursors. BuildCallSpec must run before BuildCallText or AppendCallText,
 * because it can clear hasReturnValue and mark slots as XML type, and both change the text.
 * BuildCallSpec walks the slots in the same order in which AppendCallText numbers placeholders.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using MiviTra.Common;
namespace JalroNia.Oracle
{
    internal sealed class RoutineCallBuilder
    {
        /// <summary>
        /// Set from useNames. In BuildCallSpec it chooses GetArgument with skipped omitted slots
        /// over positional lookup.
        /// </summary>
        private bool bindByName;

        private ProcedureArguments procedure;

        /// <summary>
        /// Counts ref-cursor and implicit-cursor slots plus a returned cursor. A non-zero count
        /// stops BuildCallSpec from returning null when no parameters were given.
        /// </summary>
        private int cursorCount;

        private bool hasReturnValue;

        /// <summary>
        /// When set, BuildCallSpec binds the return value through a direction-only ReturnValue
        /// binder instead of a user parameter.
        /// </summary>
        private bool returnsRefCursor;

        /// <summary>
        /// The result data type from the resolved overload; it stays null on the by-name path.
        /// </summary>
        private string returnTypeName;

        /// <summary>
        /// Slots in call order. Implicit cursors may be inserted among them, which shifts later
        /// slots, or appended at the end.
        /// </summary>
        private List<ArgumentSlot> arguments = new List<ArgumentSlot>();

        private OracleRefCursorMode refCursorMode;

        internal RoutineCallBuilder(ProcedureArguments procedureArguments, OracleParameterCollection parameters, bool useNames, OracleRefCursorMode mode)
        {
            bindByName = useNames;
            procedure = procedureArguments;
            refCursorMode = mode;
            // Slots follow the parsed call's arguments in order. Arguments that match the marker
            // become bind-variable slots; the rest are built from the argument itself.
            for (int i = 0; i < procedure.ArgumentCount(); i++)
            {
                ArgumentSlot slot;
                if (procedure.ArgumentMatchesMarker(i))
                {
                    slot = new ArgumentSlot(ArgumentKind.BindVariable);
                }
                else
                {
                    slot = new ArgumentSlot(procedure.GetArgument(i));
                }
                arguments.Add(slot);
            }
            ProcedureOverloads overloads = procedure.Descriptor();
            OverloadSet overload = overloads.Resolve(procedureArguments, parameters, useNames, refCursorMode);
            // Without a resolved overload, or when binding by name, the user's parameters decide
            // the shape. An overload, if present, only adds types, directions and implicit
            // cursors.
            if (overload == null || useNames)
            {
                if (parameters.ReturnValueParameter != null)
                {
                    hasReturnValue = true;
                    if (refCursorMode != OracleRefCursorMode.Standard && parameters.ReturnValueParameter.OracleDbType == OracleDbType.RefCursor)
                    {
                        returnsRefCursor = true;
                        cursorCount++;
                    }
                }
                else if (overload != null && overload.IsRefCursor && refCursorMode == OracleRefCursorMode.Standard)
                {
                    hasReturnValue = true;
                    returnsRefCursor = true;
                    cursorCount++;
                }
                int argumentCount = parameters.ActualArgumentCount;
                // Pads with bind slots so every supplied argument has one. For example, call text
                // with one marker and three parameters gets two more slots.
                while (argumentCount > arguments.Count)
                {
                    arguments.Add(new ArgumentSlot(ArgumentKind.BindVariable));
                }
                int bound = 0;
                // Bind slots take parameters in order. Once the parameters run out, the remaining
                // bind slots are marked omitted, so they get no placeholder. For example, three
                // bind slots and two parameters bind slots 0 and 1 and omit slot 2.
                for (int j = 0; j < arguments.Count; j++)
                {
                    ArgumentSlot slot = arguments[j];
                    if (slot.GetKind() == ArgumentKind.BindVariable)
                    {
                        if (bound >= argumentCount)
                        {
                            if (bound > parameters.ActualArgumentCountIncludingDefaults)
                            {
                                throw OracleExceptionFactory.SpParameterCountMismatchError();
                            }
                            slot.SetOmitted(true);
                        }
                        else
                        {
                            OracleParameter oracleParameter = parameters.GetArgument(bound);
                            slot.SetDirection(oracleParameter.Direction);
                            if (useNames && oracleParameter.ParameterName.Length != 0)
                            {
                                slot.SetName(oracleParameter.ParameterName);
                            }
                            // Outside Standard mode, a user RefCursor parameter turns its slot
                            // into a ref-cursor slot.
                            if (refCursorMode != OracleRefCursorMode.Standard && oracleParameter.OracleDbType == OracleDbType.RefCursor)
                            {
                                slot.SetKind(ArgumentKind.RefCursor);
                                cursorCount++;
                            }
                            bound++;
                        }
                    }
                }
                if (overload == null)
                {
                    return;
                }
                for (int k = 0; k < overload.Count; k++)
                {
                    ArgumentInfo argument = overload.GetArgument(k);
                    // In Standard mode, ref-cursor arguments are not user parameters, so each one
                    // gets a named implicit cursor appended at the end; the name makes its
                    // position irrelevant. Other arguments update the slot of the same name, if
                    // there is one.
                    if (argument.IsRefCursor && refCursorMode == OracleRefCursorMode.Standard)
                    {
                        AddImplicitCursor(argument.Name, ParameterDirection.InputOutput);
                    }
                    else
                    {
                        int index = FindSlotByName(argument.Name);
                        if (index != -1)
                        {
                            arguments[index].SetTypeName(argument.DataType);
                            arguments[index].SetDirection(argument.Direction);
                        }
                    }
                }
                return;
            }
            // Positional path with a resolved overload: a non-null TypeName is bound as the return
            // value :RTN, and as a cursor when the overload reports IsRefCursor.
            if (overload.TypeName != null)
            {
                hasReturnValue = true;
                returnTypeName = overload.TypeName;
                if (overload.IsRefCursor)
                {
                    returnsRefCursor = true;
                    cursorCount++;
                }
            }
            for (int l = 0; l < overload.Count; l++)
            {
                ArgumentInfo argument = overload.GetArgument(l);
                // Position is 1-based. Standard-mode cursors are inserted at Position - 1 and
                // shift later slots, so the overload arguments are visited in position order. For
                // example, slots [bind] plus a cursor at position 2 become [bind, implicit
                // cursor].
                if (argument.IsRefCursor && refCursorMode == OracleRefCursorMode.Standard)
                {
                    InsertImplicitCursor(argument.Position, ParameterDirection.InputOutput);
                }
                else
                {
                    // Grows the list by one bind slot when the overload has more arguments than
                    // the call text. This covers a position at most one past the end.
                    if (argument.Position > arguments.Count)
                    {
                        arguments.Add(new ArgumentSlot(ArgumentKind.BindVariable));
                    }
                    ArgumentSlot slot = arguments[argument.Position - 1];
                    slot.SetDirection(argument.Direction);
                    slot.SetTypeName(argument.DataType);
                    // Only reached outside Standard mode, since Standard-mode cursors took the
                    // branch above.
                    if (argument.IsRefCursor)
                    {
                        slot.SetKind(ArgumentKind.RefCursor);
                        cursorCount++;
                    }
                }
            }
        }

        internal ParameterBatch BuildCallSpec(ConnectionContext connection, OracleParameterCollection parameters, int iterationCount, int startRow, bool deferValues)
        {
            // Returns null when there is nothing to bind: no parameters, no cursors and no return
            // value.
            if ((parameters == null || parameters.Count == 0) && cursorCount == 0 && !hasReturnValue)
            {
                return null;
            }
            int bound = 0;
            ParameterBatch batch = new ParameterBatch();
            batch.IterationCount = iterationCount;
            ParameterBinder binder = null;
            if (hasReturnValue)
            {
                OracleParameter oracleParameter = parameters.ReturnValueParameter;
                if (returnsRefCursor)
                {
                    // In Standard mode the returned cursor is implicit, so a user return parameter
                    // means the counts disagree.
                    if (refCursorMode == OracleRefCursorMode.Standard && oracleParameter != null)
                    {
                        throw OracleExceptionFactory.ParameterCountMismatchError();
                    }
                    binder = new ParameterBinder(ParameterDirection.ReturnValue);
                    batch.AddParameter(binder);
                }
                else if (oracleParameter != null)
                {
                    if (returnTypeName != null)
                    {
                        oracleParameter.SetTypeName(returnTypeName);
                    }
                    binder = new ParameterBinder();
                    // The binder receives the parameter's ordinal in the collection. When
                    // deferValues is set, input values are not written now.
                    binder.Initialize(oracleParameter, connection, parameters.GetOrdinal(oracleParameter), 3, iterationCount);
                    if (!deferValues)
                    {
                        binder.WriteInputValues(oracleParameter, connection, iterationCount, startRow);
                    }
                    batch.AddParameter(binder);
                }
                else if (returnTypeName != null)
                {
                    // Handles a result that has a type but no user return parameter. A parameter
                    // is made from the overload's type name and given ordinal 2147483647
                    // (Int32.MaxValue), since it has no place in the collection.
                    oracleParameter = new OracleParameter();
                    oracleParameter.Direction = ParameterDirection.ReturnValue;
                    oracleParameter.OracleDbType = OracleTypeInfo.GetOracleDbType(returnTypeName);
                    binder = new ParameterBinder();
                    binder.Initialize(oracleParameter, connection, 2147483647, 3, iterationCount);
                    if (!deferValues)
                    {
                        binder.WriteInputValues(oracleParameter, connection, iterationCount, startRow);
                    }
                    batch.AddParameter(binder);
                }
                else
                {
                    // With no return parameter and no known type, the result is dropped. The
                    // cleared flag also removes :RTN from the call text.
                    hasReturnValue = false;
                }
            }
            // Input literals are inlined and get no binder. Implicit cursors get a direction-only
            // binder and use up no user parameter. Every other slot takes the next parameter,
            // counted by bound.
            for (int i = 0; i < arguments.Count; i++)
            {
                ArgumentSlot slot = arguments[i];
                ArgumentKind kind = slot.GetKind();
                if (kind != ArgumentKind.Literal)
                {
                    if (kind == ArgumentKind.ImplicitCursor)
                    {
                        binder = new ParameterBinder(slot.GetDirection());
                        batch.AddParameter(binder);
                        continue;
                    }
                }
                else if (slot.GetDirection() == ParameterDirection.Input)
                {
                    continue;
                }
                else
                {
                    throw OracleExceptionFactory.LiteralForInputOnlyError();
                }
                OracleParameter argumentParameter;
                if (bindByName)
                {
                    // Omitted slots have no placeholder, so they take neither a binder nor a
                    // parameter.
                    if (slot.IsOmitted())
                    {
                        continue;
                    }
                    argumentParameter = parameters.GetArgument(bound);
                }
                else
                {
                    if (bound >= parameters.Count)
                    {
                        throw OracleExceptionFactory.SpParameterCountMismatchError();
                    }
                    argumentParameter = parameters.GetPositionalArgument(bound);
                }
                if (argumentParameter == null)
                {
                    throw OracleExceptionFactory.SpParameterCountMismatchError();
                }
                // In Standard mode cursors come from the overload, so a user RefCursor parameter
                // is refused.
                if (refCursorMode == OracleRefCursorMode.Standard && argumentParameter.OracleDbType == OracleDbType.RefCursor)
                {
                    throw OracleExceptionFactory.ImplicitRefCursorModeError();
                }
                if (argumentParameter.Direction != slot.GetDirection() && slot.GetKind() != ArgumentKind.RefCursor)
                {
                    throw OracleExceptionFactory.BadParameterDirectionError();
                }
                if (slot.GetTypeName() != null)
                {
                    argumentParameter.SetTypeName(slot.GetTypeName());
                }
                if (slot.GetKind() == ArgumentKind.RefCursor)
                {
                    // A ref-cursor parameter must hold no value, and its binder is built from the
                    // slot direction alone.
                    if (!argumentParameter.IsValueNull(-1))
                    {
                        throw OracleExceptionFactory.RefCursorMustBeNullError();
                    }
                    binder = new ParameterBinder(slot.GetDirection());
                }
                else
                {
                    binder = new ParameterBinder();
                    binder.Initialize(argumentParameter, connection, parameters.GetOrdinal(argumentParameter), 3, iterationCount);
                    if (!deferValues)
                    {
                        binder.WriteInputValues(argumentParameter, connection, iterationCount, startRow);
                    }
                }
                batch.AddParameter(binder);
                // Marking the slot as XML type makes AppendCallText wrap its placeholder in
                // XMLTYPE(...).
                if (binder.IsXmlType)
                {
                    slot.SetXmlType(true);
                }
                bound++;
            }
            return batch;
        }

        internal string BuildCallText()
        {
            int index = 0;
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("BEGIN ");
            AppendCallText(stringBuilder, ref index);
            stringBuilder.Append(" END;");
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Placeholder numbers come from one counter shared with the caller through index, so
        /// several calls appended into one block keep distinct names. For example, a return value
        /// and slots [bind, input literal, implicit cursor] give :RTN0 :=
        /// NAME(:V1,&lt;literal&gt;,:CV2); literals and omitted slots use no number.
        /// </summary>
        internal void AppendCallText(StringBuilder builder, ref int index)
        {
            if (hasReturnValue)
            {
                builder.Append(":RTN");
                builder.Append(index.ToString(CultureInfo.InvariantCulture));
                index++;
                builder.Append(" := ");
            }
            builder.Append(procedure.Name());
            builder.Append("(");
            bool first = true;
            for (int i = 0; i < arguments.Count; i++)
            {
                ArgumentSlot slot = arguments[i];
                if (!slot.IsOmitted())
                {
                    if (!first)
                    {
                        builder.Append(",");
                    }
                    // Named slots use PL/SQL named notation, name => value.
                    if (slot.GetName() != null)
                    {
                        builder.Append(slot.GetName());
                        builder.Append(" => ");
                    }
                    switch (slot.GetKind())
                    {
                        case ArgumentKind.Literal:
                            {
                                builder.Append(slot.GetLiteral());
                                break;
                            }
                        case ArgumentKind.BindVariable:
                            {
                                if (slot.IsXmlType())
                                {
                                    builder.Append("XMLTYPE(:V");
                                    builder.Append(index.ToString(CultureInfo.InvariantCulture));
                                    builder.Append(")");
                                }
                                else
                                {
                                    builder.Append(":V");
                                    builder.Append(index.ToString(CultureInfo.InvariantCulture));
                                }
                                index++;
                                break;
                            }
                        case ArgumentKind.ImplicitCursor:
                        case ArgumentKind.RefCursor:
                            {
                                builder.Append(":CV");
                                builder.Append(index.ToString(CultureInfo.InvariantCulture));
                                index++;
                                break;
                            }
                    }
                    first = false;
                }
            }
            builder.Append(");");
        }

        private void InsertImplicitCursor(int position, ParameterDirection direction)
        {
            cursorCount++;
            ArgumentSlot value = new ArgumentSlot(ArgumentKind.ImplicitCursor);
            value.SetDirection(direction);
            arguments.Insert(position - 1, value);
        }

        private void AddImplicitCursor(string name, ParameterDirection direction)
        {
            cursorCount++;
            ArgumentSlot value = new ArgumentSlot(ArgumentKind.ImplicitCursor);
            value.SetDirection(direction);
            value.SetName(name);
            arguments.Add(value);
        }

        /// <summary>
        /// Returns the index of the first slot whose name matches. A full pass with
        /// CompareStringInequality runs first, then a second pass with
        /// CompareIgnoringCaseKanaWidth, so a first-pass match wins. Returns -1 when neither pass
        /// matches.
        /// </summary>
        private int FindSlotByName(string name)
        {
            int index = 0;
            foreach (ArgumentSlot slot in arguments)
            {
                if (ExceptionFactory.CompareStringInequality(name, slot.GetName()) == 0)
                {
                    return index;
                }
                index++;
            }
            index = 0;
            foreach (ArgumentSlot slot in arguments)
            {
                if (ExceptionFactory.CompareIgnoringCaseKanaWidth(name, slot.GetName()) == 0)
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
    }
}
