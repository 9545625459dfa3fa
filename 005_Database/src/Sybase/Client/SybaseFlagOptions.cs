/*
 * Five uint bit flags with values 1, 2, 4, 8 and 16, combinable with bitwise OR.
 */
using System;

namespace Sybase.Client
{
	[ Flags ]
	internal enum SybaseFlagOptions : uint
	{
		Flag0 = (1 << 0),
		Flag1 = (1 << 1),
		Flag2 = (1 << 2),
		Flag3 = (1 << 3),
		Flag4 = (1 << 4)
	}
}
