/*
 * Category attribute whose displayed text comes from passing the given tag to
 * StringResolver.ResolveString, not from the tag itself.
 */
using System.ComponentModel;
using System.Security;

namespace JalroNia.DB2 {

[System.AttributeUsage(System.AttributeTargets.All)]
sealed class LocalizedCategoryAttribute : CategoryAttribute {
        public LocalizedCategoryAttribute(string category)
                : base(category)
        {
        }

        protected override string GetLocalizedString(string categoryTag) {
                return StringResolver.ResolveString(categoryTag);
        }
}
}
