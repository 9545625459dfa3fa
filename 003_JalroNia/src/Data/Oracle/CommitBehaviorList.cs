/*
 * Hands the OracleCommitBehavior enum type to the enum-name converter base.
 */
using MiviTra.Common;

namespace JalroNia.Oracle
{
    internal sealed class CommitBehaviorList : EnumNameTypeConverter
    {
        public CommitBehaviorList() : base(typeof(OracleCommitBehavior))
        {
        }
    }
}
