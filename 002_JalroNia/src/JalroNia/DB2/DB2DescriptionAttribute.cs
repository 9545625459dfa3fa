/*
 * Description attribute whose text serves as a key: on the first read of Description it is
 * replaced by what DB2Utility.GetLocalizedString returns for it, and later reads return that
 * stored value.
 */
using System;
using System.ComponentModel;
using System.Resources;

using MiviTra.Common;
using JalroNia.DB2;

namespace JalroNia.DB2
{
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class DB2DescriptionAttribute : DescriptionAttribute {
        private bool replaced;

        public DB2DescriptionAttribute(string description) : base(description) {}
        
        public override string Description {
            get {
                if (!replaced) {
                    replaced = true;
                    DescriptionValue = DB2Utility.GetLocalizedString(base.Description);
                }
                return base.Description;
            }
        }
    }
}
