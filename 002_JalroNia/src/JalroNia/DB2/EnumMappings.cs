/*
 * Ties four enum types, one of them the certificate store location, to the common enum mapping
 * base, with one sealed subclass per enum that passes only its type.
 */
namespace JalroNia.DB2
{
using System.Security.Cryptography.X509Certificates;
using Database.Common;

internal sealed class StoreLocationMapping : EnumMapping {
	public StoreLocationMapping() : base(typeof(StoreLocation)) {
	}
}

internal sealed class OutputModeMapping : EnumMapping {
	public OutputModeMapping() : base(typeof(OutputMode)) {
	}
}

internal sealed class EncryptionLevelMapping : EnumMapping {
	public EncryptionLevelMapping() : base(typeof(EncryptionLevel)) {
	}
}

internal sealed class ColumnDataKindMapping : EnumMapping {
	public ColumnDataKindMapping() : base(typeof(ColumnDataKind)) {
	}
}

} // namespace JalroNia.DB2
