namespace MiviTra.Common
{
    using System;
    using Database.Common;

    /// <summary>
    /// The exception maker of the session-based providers (base of their own makers, e.g. OEM
    /// and SEM). It is ExceptionFactory under its older name: the messages come from
    /// JalroNia.Common.CommonStrings, and every exception is traced when it is made. Only the
    /// members ExceptionFactory has no form of are written here.
    /// </summary>
    internal class CEM : ExceptionFactory
    {
        /// <summary>
        /// The message is the CommonStrings entry of the reason's name; the index errors are
        /// IndexOutOfRangeException, the rest InvalidOperationException.
        /// </summary>
        internal static Exception create(CEMR reason)
        {
            switch (reason)
            {
                case CEMR.COLUMN_INDEX_OUT_OF_RANGE:
                    return CreateColumnIndexOutOfRange();
                case CEMR.INVALID_COLUMN_INDEX:
                    return CreateInvalidColumnIndex();
                case CEMR.TRANSACTION_REQUIRED:
                    return CreateTransactionRequired();
                default:
                    return CreateInvalidOperationWithMessage(
                        JalroNia.Common.CommonStrings.ResourceManager.GetString(reason.ToString(), JalroNia.Common.CommonStrings.Culture));
            }
        }

        internal static ObjectDisposedException createDisposedException(string objectName)
        {
            ObjectDisposedException e = new ObjectDisposedException(objectName);
            CommonTrace.TraceException(e);
            return e;
        }

        /// <summary>
        /// A schema query failed; the failure is kept as the inner exception.
        /// </summary>
        internal static InvalidOperationException QueryFailed(string collectionName, Exception cause)
        {
            return CreateInvalidOperationWithTwoArgsAndInner(JalroNia.Common.CommonStrings.QUERY_FAILED, collectionName, cause.Message, cause);
        }
    }
}
