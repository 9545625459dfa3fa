/*
 * Hands the OracleBatchUpdateBehavior enum type to the enum-name converter base.
 */
using MiviTra.Common;

namespace JalroNia.Oracle
{
    internal sealed class BatchUpdateBehaviorList : EnumNameTypeConverter
    {
        public BatchUpdateBehaviorList() : base(typeof(OracleBatchUpdateBehavior))
        {
        }
    }
}
