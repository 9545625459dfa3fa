namespace JalroNia.DB2
{
    using System;
    using System.ComponentModel;
    using System.Resources;

    // ----DB2CategoryAttribute----------------------------------------------
    // Common category attribute class. This relates to a strongly typed
    // resource item in the DB2Resource class.
    // --------------------------------------------------------------------
    [AttributeUsage(AttributeTargets.All)]
    sealed class DB2CategoryAttribute : CategoryAttribute
    {
        public DB2CategoryAttribute(string category)
            : base (category)
        {
        }

        // ----GetLocalizedString------------------------------------------------
        // Gets the strongly typed resource item matching the string passed and
        // returns it.
        // --------------------------------------------------------------------
        protected override string GetLocalizedString(string categoryTag)
        {
            // The category tag is looked up as a resource key, so the name shown in designers is
            // localized.
            return DB2Utility.GetLocalizedString(categoryTag);
        }
    }
}
