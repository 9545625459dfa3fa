/*
 * Hands the OracleCodePageOverride enum type to the enum-name converter base.
 */
using MiviTra.Common;

namespace JalroNia.Oracle
{
    internal sealed class CodePageOverrideList : EnumNameTypeConverter
    {
        public CodePageOverrideList() : base(typeof(OracleCodePageOverride))
        {
        }
    }
}
