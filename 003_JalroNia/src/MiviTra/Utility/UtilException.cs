/*
 * Lists the reasons for utility failures and defines an exception whose message is looked up in an
 * assembly resource table by the reason's enum name, optionally formatted with extra text. The
 * reason stays available through Reason.
 */
using System;
using System.Resources;

namespace MiviTra.Utility
{
	/// <summary>
	/// Reasons for an UtilException
	/// </summary>
	internal enum UtilExceptionReason
	{
		GENERIC_SYSTEM_ERROR,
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
        PEEK_EXCEEDS_INTERNAL_BUFFLEN,
	}

	/// <summary>
	/// Generic utility/internal exception
	/// </summary>
	internal class UtilException : Exception
    {
		internal const string footprint = "$Revision:   1.11  $";
		static ResourceManager m_resourceManager = new ResourceManager("JalroNia.Utility.UtilityStrings", typeof(UtilException).Assembly);
		private UtilExceptionReason m_eReason;

		internal UtilException(UtilExceptionReason eReason) : base(getReasonMessage(eReason))
		{
			m_eReason = eReason;
		}
		internal UtilException(UtilExceptionReason eReason,Exception exception) : base(getReasonMessage(eReason),exception)
		{
			m_eReason = eReason;
		}
		internal UtilException(UtilExceptionReason eReason,string messageInfo) : base(getReasonMessage(eReason,messageInfo))
		{
			m_eReason = eReason;
		}
		internal UtilExceptionReason Reason { get { return m_eReason; } }

		/// <summary>
		/// String.Format puts messageInfo into the {0} placeholder of the resource text. If the
		/// text has no placeholder, the extra information is dropped.
		/// </summary>
		private static string getReasonMessage(UtilExceptionReason eReason,string messageInfo)
		{
			return String.Format(getReasonMessage(eReason),messageInfo);
		}
        
		/// <summary>
		/// The key is the enum member's name, for example "END_OF_STREAM". GetString returns null
		/// when no resource has that name.
		/// </summary>
		private static string getReasonMessage (UtilExceptionReason eReason)
		{
			string message = eReason.ToString();
			string returnMessage = m_resourceManager.GetString(message);
			return returnMessage;
		}
	}
}
