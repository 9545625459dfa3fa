/*
 * Event data for row-copy notifications: it carries a fixed row count and a settable Abort flag
 * that RaiseRowsCopied reads back after the handlers return.
 */
using System;

namespace JalroNia.DB2 {
public class DB2RowsCopiedEventArgs : EventArgs {
        private long rowsCopied;
        /// <summary>
        /// Starts false; RaiseRowsCopied treats true as a request to stop copying.
        /// </summary>
        private bool abort;

        //****************
        //***** Init *****
        //****************
        public DB2RowsCopiedEventArgs(long rowsCopied) {
                this.rowsCopied = rowsCopied;
        }

        //**********************
        //***** Properties *****
        //**********************
        public bool Abort {
                get { return abort; }
                set { abort = value; }
        }
        public long RowsCopied {
                get { return rowsCopied; }
        }
}
}
