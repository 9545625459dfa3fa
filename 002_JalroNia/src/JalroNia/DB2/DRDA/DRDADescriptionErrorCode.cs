using System;

namespace JalroNia.DB2.DRDA
{
    /// <summary>
	/// DRDADescriptionErrorCode.
	/// Description of the Error Code certain DRDA messages.
	/// </summary>
	/// <remarks>
	/// This is a 20-value enumeration, integer type,
	/// semantically equivalent to a Java int.
	/// </remarks>
	internal enum DRDADescriptionErrorCode
	{
        /// <summary>
        /// Values are explicit and sparse, grouped as 0–7, 17–19, 33–34, 50–54 and 65–66. A number
        /// outside these, cast to this type, keeps its value but has no name, and ToString gives
        /// its digits.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Only Unknown is 0, so a default-initialized value reads as Unknown.
        /// </summary>
        TypeCodeInvalid = 1, //Data Type Code is invalid or not supported
        TripletSequenceError = 2, //Incorrect triplet sequence
        ArrayDescriptionRequired = 3, //Missing required array descriptor
        RowDescriptionRequired = 4, //Missing required row descriptor
        LateEnvironmentDescriptor = 5, //Environment descriptor was not found or was found after other descriptors
        MalformedTriplet = 6, //More triplets or tuples found than were specified
        ParamValueNotAcceptable = 7, //Specified parameter is not accepted
        MDDNotSQL = 17, //Type C must be SQL.
        MDDNotValidSQLClass = 18, //Type Class must be one of the valid SQL Data type classes.
        MDDNotValidSQLType = 19, //Data Type must be one of the SQL Data Types associated with class
        IncompatibleWithSQLType = 33, //Type not compatible with SQL Type Code, Seg Code, Class, or Length
        CCSIDNotSupported = 34, //CCSID not supported
        GDAReferencesNonSDAorGDA = 50, //Group descriptor item references non-SDA or non-GDA.
        GDALenghtExceedsLimits = 51, //Value specified in Length field of GDA is to large.
        GDAPrecisionExceedsLimits = 52, //Value specified in Precision field of GDA is to large
        GDAScaleInvalid = 53, //SQL Type is Decimal or float and Scale is not in proper range .
        GDAInvalidLength = 54, //Process failed because the length of the SDA, MDA, or RLO in the GDA different then the size of the object that it describes.
        RLOReferencesInvalidLID = 65, //RLO references undefined LID
        RLOMissingGDAOrRLOReference = 66 //Lid value given but no GDA or RLO reference present -OR - GDA or RLO reference given but no LID value.
	}
}
