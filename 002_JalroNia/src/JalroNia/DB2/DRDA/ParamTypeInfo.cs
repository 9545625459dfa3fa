namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// How one parameter goes on the wire: its DB2 type, its FD:OCA descriptor, the length (or
	/// precision) and scale written into the descriptor, and the number of data bytes. The value
	/// handlers fill it in WriteParameter; DrdaRequest then writes the descriptor from it.
	/// </summary>
	internal sealed class ParamTypeInfo
	{
		internal DB2DbType DbType;
		internal DescriptorType Descriptor;
		internal int Length;
		internal int Scale;
		internal int DataLength;
		internal bool IsVariableLength;
		internal bool IsLocator;
		// DrdaTextRequest reads the extended data of those that have HasExtendedData set and
		// ExtendedDataRead not set once a reply brings no columns.
		internal bool HasExtendedData;
		internal bool ExtendedDataRead;
		private object state;

		/// <summary>
		/// The double-byte types (graphic and DBCLOB) measure their length in characters, the
		/// others in bytes.
		/// </summary>
		internal bool IsCharacterLength
		{
			get
			{
				return DbType == DB2DbType.DbClob || DbType == DB2DbType.Graphic
					|| DbType == DB2DbType.VarGraphic || DbType == DB2DbType.LongVarGraphic;
			}
		}

		// The type starts as the parameter's own DB2 type; the handler works out the rest.
		internal ParamTypeInfo(DB2Parameter parameter)
		{
			this.DbType = parameter.DB2DbType;
		}

		internal ParamTypeInfo(DB2Parameter parameter, DescriptorType descriptor, int length, int scale, bool isVariableLength, object state)
			: this(parameter)
		{
			this.Descriptor = descriptor;
			this.Length = length;
			this.Scale = scale;
			this.IsVariableLength = isVariableLength;
			this.state = state;
		}
	}
}
