/*
 * Lists the reason codes carried by UtilException for system, end-of-data, temporary-buffer,
 * temporary-file, transliteration and peek failures.
 */
namespace MiviTra.Utility
{
    #region Enumeration Types
    enum UtilExceptionReason
    {
        GENERIC_SYSTEM_ERROR,

        /// <summary>
        /// PagedTempBuffer.ReadFromSource treats this reason as end of input and returns the bytes
        /// read so far.
        /// </summary>
        NO_MORE_DATA_TO_READ,
        END_OF_STREAM,

        TEMP_BUF_READ_ERR,
        TEMP_FILE_TRUNCATE_ERR,
        TEMP_FILE_CREATE_ERR,
        TEMP_FILE_WRITE_ERR,
        TEMP_FILE_READ_ERR,
        TRANSLITERATION_TABLE_NOT_FOUND,
        ICU_TRANSLITERATION_TABLE_FORMAT_ERROR,
        ICU_MAPTYPE_NOT_SUPPORTED,
        TRANSLITERATION_DATA_FORMAT_ERROR,
        PEEK_EXCEEDS_INTERNAL_BUFFLEN
    }
    #endregion
}
