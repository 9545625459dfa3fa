namespace Sybase.Client
{
    /// <summary>
    /// The object-definition half of MetaDataCommandBase.
    /// </summary>
    internal abstract partial class MetaDataCommandBase
    {
        /// <summary>
        /// Reads the definition GetParameterDirection scans: the text of the named object.
        /// </summary>
        protected void ReadObjectDefinition(string objectName)
        {
            _objectDef = GetProcedureText(objectName);
        }
    }
}
