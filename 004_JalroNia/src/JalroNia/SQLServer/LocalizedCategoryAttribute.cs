/*
 * A Category attribute whose shown text is the given tag looked up through ResourceLookup.Localize
 * instead of the tag itself.
 */
namespace JalroNia.SQLServer
{
    using System;
    using System.ComponentModel;

    [AttributeUsage(AttributeTargets.All)]
    internal sealed class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string strCategory) : base(strCategory)
        {
        }

        protected override string GetLocalizedString(string categoryTag)
        {
            return ResourceLookup.Localize(categoryTag);
        }
    }
}
