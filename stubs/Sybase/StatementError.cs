// Stand-in for a Sybase server: an error a statement raises, sent as a message with its number.
using System;

namespace Stubs.Sybase
{
	sealed class StatementError : Exception
	{
		public readonly int Number;

		public StatementError(int number, string message) : base(message)
		{
			Number = number;
		}
	}
}
