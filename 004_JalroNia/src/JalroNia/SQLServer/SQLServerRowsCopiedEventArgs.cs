/*
 * Event data with the number of rows copied so far and an Abort flag, initially false, that a
 * handler can set.
 */
using System;

namespace JalroNia.SQLServer
{
    public class SQLServerRowsCopiedEventArgs : EventArgs
    {
        private bool _abort;
        private long _rowsCopied;

        public SQLServerRowsCopiedEventArgs(long rowsCopied)
        {
            _rowsCopied = rowsCopied;
        }

        public bool Abort
        {
            get
            {
                return _abort;
            }
            set
            {
                _abort = value;
            }
        }
        public long RowsCopied
        {
            get
            {
                return _rowsCopied;
            }
        }
    }
}
