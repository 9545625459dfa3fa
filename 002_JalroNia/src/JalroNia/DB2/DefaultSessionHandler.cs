/*
 * Adds nothing to ConnectionStatistics except an internal parameterless constructor.
 */
namespace JalroNia.DB2
{
    using System.Transactions;

    internal sealed class DefaultSessionHandler : MiviTra.Common.ConnectionStatistics
    {
        internal DefaultSessionHandler() { }
    }
}
