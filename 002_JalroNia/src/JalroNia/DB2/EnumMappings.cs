namespace JalroNia.DB2
{
using System.Security.Cryptography.X509Certificates;
using Database.Common;

/// <summary>
/// Each class binds the shared EnumMapping behaviour to the one enum type passed to its base
/// constructor.
/// </summary>
internal sealed class StoreLocationMapping : EnumMapping {
	public StoreLocationMapping() : base(typeof(StoreLocation)) {
	}
}

internal sealed class CsTypeMapping : EnumMapping {
	public CsTypeMapping() : base(typeof(OutputMode)) {
	}
}

internal sealed class B6TypeMapping : EnumMapping {
	public B6TypeMapping() : base(typeof(EncryptionLevel)) {
	}
}

internal sealed class BuTypeMapping : EnumMapping {
	public BuTypeMapping() : base(typeof(ColumnDataKind)) {
	}
}

} // namespace JalroNia.DB2
