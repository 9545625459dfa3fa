using MiviTra.Common;

namespace Data.Oracle
{
    /// <summary>
    /// Offers the names of OracleEncryptionMethod as choices.
    /// </summary>
    internal sealed class EncryptionMethodList : EnumNameTypeConverter
    {
        public EncryptionMethodList() : base(typeof(OracleEncryptionMethod))
        {
        }
    }
}
