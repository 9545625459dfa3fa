using System;
using System.ComponentModel;

namespace JalroNia.Oracle
{
    /// <include file='doc\OracleCategoryAttribute.uex' path='docs/doc[@for="OracleCategoryAttribute"]/*' />
    [AttributeUsage (AttributeTargets.All)]
    sealed internal class OracleCategoryAttribute : CategoryAttribute
    {
        /// <include file='doc\OracleCategoryAttribute.uex' path='docs/doc[@for="OracleCategoryAttribute.OracleCategoryAttribute"]/*' />
        public OracleCategoryAttribute(string category) : base(category)
        {
            // picks up category provided via the System.ComponentModel.CategoryAttribute base class
            // and otherwise does nothing
        }
    
        /// <include file='doc\OracleCategoryAttribute.uex' path='docs/doc[@for="OracleCategoryAttribute.GetLocalizedString"]/*' />
        protected override string GetLocalizedString(string categoryTag)
        {
            // uses the library localization
            return OracleUtility.GetLocalizedString(categoryTag);
        }
    }
}
