/*
 * Hands the OracleEncryptionMethod enum type to the enum-name converter base.
 */
using MiviTra.Common;

namespace JalroNia.Oracle
{
    internal sealed class EncryptionMethodList : EnumNameTypeConverter
    {
        public EncryptionMethodList() : base(typeof(OracleEncryptionMethod))
        {
        }
    }
}
