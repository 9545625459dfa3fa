using MiviTra.Common;

namespace Data.Oracle
{
    /// <summary>
    /// Offers the names of OracleBatchUpdateBehavior as choices.
    /// </summary>
    internal sealed class BatchUpdateBehaviorList : EnumNameTypeConverter
    {
        public BatchUpdateBehaviorList() : base(typeof(OracleBatchUpdateBehavior))
        {
        }
    }
}
