namespace Sybase.Client
{
	/// <summary>
	/// The grouping half of BatchCommand.
	/// </summary>
	internal sealed partial class BatchCommand
	{
		/// <summary>
		/// The number of queued items sent together from the current one: an item with output
		/// parameters goes alone, the others go with the items after them up to the next one that
		/// has output.
		/// </summary>
		private int CountBatchCommands()
		{
			if (Items[current].HasOutput)
			{
				return 1;
			}
			int count = 1;
			while (current + count < Items.Count && !Items[current + count].HasOutput)
			{
				count++;
			}
			return count;
		}
	}
}
