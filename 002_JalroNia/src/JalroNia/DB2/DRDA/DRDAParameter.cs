using JalroNia.DB2;

namespace JalroNia.DB2.DRDA
{
	/// <summary>
    /// DRDAParameter class used to hold the description of a parameter as returned by a DRDA server.
    /// This class is used to exchange parameter descriptions between the DRDA protocol handling classes and ADO.NET.
	/// </summary>
	internal class DRDAParameter
	{
		internal const string footprint = "$Revision:   1.7  $";

		/// <summary>
		/// FDOCA type as returned by DRDA server.
		/// Possible values are defined in SQLTypes FDOCA class.
		/// Expect .NET Types of SQLTypes.FDOCA.* already converted.
		/// </summary>
		internal int fdocaType;

        /// <summary>
        /// Multiplied by 2 if input sent to server takes up 2 bytes
        /// </summary>
        internal int fdocaLen;

        /// <summary>
        /// Scale.  Only applies to BigDecimal and zoned decimal FDOCA types.
        /// </summary>
        internal int fdocaScale;

        /// <summary>
        /// If true, parameter is an output parameter.
        /// </summary>
        internal bool isOutParam;

        /// <summary>
        /// Set only outside this constructor; it starts false.
        /// </summary>
        internal bool isLobLocator;

        internal long lobLength;

        /// <summary>
        /// True if the parameter can be null.
        /// </summary>
        internal bool isNullable;

        /// <summary>
        /// True if the character parameter is mixed data.
        /// Used to identify mixed data chars which are not known by length and have to be read dynamically.
        /// Default is false.
        /// </summary>
        internal bool isMixedData;

        /// <summary>
        /// True if character type data is graphic.
        /// used to identify complete LOBs of graphic data.
        /// </summary>
        internal bool isGraphicData;

        /// <summary>
        /// hasExtendedData is set when the value comes in a separate EXTDTA object;
        /// readExtendedData keeps that object from being read twice.
        /// </summary>
        internal bool hasExtendedData;

        internal bool readExtendedData;

		/// <summary>
        /// Reference to host client DB2 Parameter.
		/// </summary>
		internal DB2Parameter db2Param;

		/// <summary>
		/// Per column conversion table
		/// </summary>
		internal System.Text.Encoding enc;
		
		/// <summary>
		/// Initializes the DRDAParameter and parses the FDOCA and marks it as either input or output.
		/// </summary>
		/// <param name="fdocaType">The FDOCA type.</param>
		/// <param name="fdocaLen">The original length, not stated in the FDOCA.</param>
		/// <param name="isOutParam">True if it is an output parameter.</param>
		internal DRDAParameter(DB2Parameter param, int fdocaType, int fdocaLen, int fdocaScale, bool isOutParam, System.Text.Encoding enc)
		{
			db2Param = param;
			this.fdocaType = fdocaType;
			// Odd FDOCA type codes are the nullable variants and even codes the non-nullable ones,
			// e.g. 0x11 is nullable while 0x10 is not.
			if ((fdocaType % 2) == 0)
				this.isNullable = false;
			else
				this.isNullable = true;

            this.fdocaScale = fdocaScale;
			this.fdocaLen = fdocaLen;
			this.isOutParam = isOutParam;
			this.isMixedData = DRDAUtil.IsMixedCharType((DRDAType)fdocaType);
			this.isGraphicData = DRDAUtil.IsGraphicType((DRDAType)fdocaType);
            this.lobLength = 0;
            this.hasExtendedData = false;
            this.readExtendedData = false;
			this.enc = enc;
		}

	}
}
