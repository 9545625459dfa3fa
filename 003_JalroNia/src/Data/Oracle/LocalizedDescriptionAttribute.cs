/*
 * Description attribute that localizes lazily. On the first read of Description, it replaces the
 * stored text with the result of CharsetHelper.GetLocalizedString applied to that text, then
 * returns the cached value on that and every later read.
 */
using System;
using MiviTra.Common;

namespace JalroNia.Oracle
{
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class LocalizedDescriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        private bool localized;

        public LocalizedDescriptionAttribute(string description)
            : base(description)
        {
        }

        public override string Description
        {
            get
            {
                if (!this.localized)
                {
                    this.localized = true;
                    this.DescriptionValue = CharsetHelper.GetLocalizedString(base.Description);
                }
                return base.Description;
            }
        }
    }
}
