/*
 * Holds one statement's driver-side parameters as an ArrayList of OracleInternalParameter and runs
 * passes over them in list order. ArrayBindCount, set by callers, decides how many rows
 * freeTemporaryLOBs walks, moving every parameter's CurrentRow to each row and back to 0. Other
 * passes copy output values into the user's OracleParameterCollection by ordinal, collect
 * ref-cursor info, and set native direction codes by position. The LOB flag is shared state filled
 * as parameters are added.
 */
using System.Collections;
using System.Data;

namespace JalroNia.Oracle
{
    internal sealed class OracleInternalParameterCollection : ArrayList
    {
        private int m_arrayBindCount;
        /// <summary>
        /// Set by the typed Add when a parameter reports IsLobBinding; nothing here clears it, and
        /// items added through the base ArrayList.Add(object) do not update it.
        /// </summary>
        private bool m_containsLobBindings;

        internal OracleInternalParameterCollection()
        {
        }

        internal OracleInternalParameterCollection(int paramCount)
        {
            // Adds paramCount fresh parameters in position order; zero or a negative count leaves
            // the list empty.
            for (int i = 0; i < paramCount; i++)
            {
                OracleInternalParameter parameter = new OracleInternalParameter();

                Add(parameter);
            }
        }

        internal void Add(OracleInternalParameter parameter)
        {
            base.Add(parameter);

            if (parameter.IsLobBinding)
            {
                this.m_containsLobBindings = true;
            }
        }

        internal int ArrayBindCount
        {
            get
            {
                return m_arrayBindCount;
            }

            set
            {
                m_arrayBindCount = value;
            }
        }

        internal OracleInternalParameter at(int i)
        {
            return (OracleInternalParameter)this[i];
        }

        /// <summary>
        /// freeTemporaryLOBs calls this before reading each row's values, so every parameter is
        /// moved to the same row.
        /// </summary>
        internal void setCurrentRow(int currentRow)
        {
            foreach (OracleInternalParameter parameter in this)
            {
                parameter.CurrentRow = currentRow;
            }
        }

        /// <summary>
        /// Packs RefCursorInfo of cursor parameters from index 0 in list order; refCursors needs a
        /// slot per cursor parameter, and later slots stay as they were.
        /// </summary>
        internal void getRefCursors(OracleRefCursorInfo[] refCursors)
        {
            int index = 0;

            foreach (OracleInternalParameter parameter in this)
            {
                if (parameter.IsCursor)
                {
                    refCursors[index++] = parameter.RefCursorInfo;
                }
            }
        }

        internal bool ContainsLobBindings
        {
            get
            {
                return this.m_containsLobBindings;
            }
        }

        internal void freeTemporaryLOBs(OracleSession session, int timeout)
        {
            // A count of 0 means no array binding and is run as one row; with one row CurrentRow
            // is never touched.
            int arrayBindCount = m_arrayBindCount;

            if (arrayBindCount == 0)
            {
                arrayBindCount = 1;
            }

            // Example: ArrayBindCount 3 visits rows 0, 1 and 2, then CurrentRow is reset to 0
            // below.
            for (int currentArrayBindPosn = 0; currentArrayBindPosn < arrayBindCount; currentArrayBindPosn++)
            {
                if (arrayBindCount > 1)
                {
                    setCurrentRow(currentArrayBindPosn);
                }

                foreach (OracleInternalParameter param in this)
                {
                    if ((param.BindType == OracleTypeCodes.BLOB) ||
                        (param.BindType == OracleTypeCodes.CLOB))
                    {
                        // Only input-carrying, non-null BLOB or CLOB binds are freed; output-only
                        // and null binds are skipped.
                        if ((param.Direction == ParameterDirection.Input ||
                             param.Direction == ParameterDirection.InputOutput) &&
                            (!param.IsInNull))
                        {
                            OracleLOB lob;

                            // Wraps the bound native input bytes (buffer, offset, length) as a LOB
                            // of the bind type on this session so it can be freed.
                            lob = new OracleLOB(
                                session,
                                param.NativeDataIn,
                                param.NativeDataInOffset,
                                param.NativeDataInLength,
                                (int)param.BindType,
                                timeout);

                            try
                            {
                                lob.freeLOB();
                            }
                            catch (OracleException e)
                            {
                                // Number 22922 is ignored and the loop goes on; any other
                                // OracleException propagates, leaving CurrentRow on the row being
                                // processed.
                                if (e.Number != 22922)
                                {
                                    throw;
                                }
                            }
                        }
                    }
                }
            }

            if (arrayBindCount > 1)
            {
                setCurrentRow(0);
            }
        }

        internal void copyBackOutputParams(OracleSession session, OracleParameterCollection userParams)
        {
            OracleParameter userParam;

            foreach (OracleInternalParameter internalParam in this)
            {
                // Output, InputOutput and ReturnValue parameters are copied back; cursor
                // parameters are left to getRefCursors.
                if (
                    !internalParam.IsCursor &&
                    internalParam.Direction != ParameterDirection.Input)
                {
                    // UserParamOrdinal, not this collection's index, locates the matching user
                    // parameter.
                    userParam = userParams[internalParam.UserParamOrdinal];
                    internalParam.StoreOutputValues(userParam, session);
                }
            }
        }

        /// <summary>
        /// Checks BindType rather than IsLobBinding, ignores direction and rescans on every call.
        /// </summary>
        internal bool isLongLOBParams()
        {
            foreach (OracleInternalParameter param in this)
            {
                if ((param.BindType == OracleTypeCodes.CLOB) ||
                    (param.BindType == OracleTypeCodes.BLOB))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// One native code per parameter position; direction needs at least Count entries or an
        /// IndexOutOfRangeException is thrown.
        /// </summary>
        internal void setNativeDirection(byte[] direction)
        {
            for (int i = 0; i < Count; i++)
            {
                OracleInternalParameter p = this.at(i);

                p.NativeDirection = direction[i];
            }
        }
    }
}
