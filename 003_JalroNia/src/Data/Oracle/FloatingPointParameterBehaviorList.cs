/*
 * Hands the OracleFloatingPointParameterBehavior enum type to the enum-name converter base.
 */
using MiviTra.Common;

namespace JalroNia.Oracle
{
    internal sealed class FloatingPointParameterBehaviorList : EnumNameTypeConverter
    {
        public FloatingPointParameterBehaviorList() : base(typeof(OracleFloatingPointParameterBehavior))
        {
        }
    }
}
