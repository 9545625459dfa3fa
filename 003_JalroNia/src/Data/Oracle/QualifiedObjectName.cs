/*
 * Identifies a database object by name and type; equality ignores case in the name but not in the
 * type. Both setters turn null into an empty string, so neither field is ever null. IsSameObject,
 * GetHashCode and IsValid rely on that.
 */
using System;
using MiviTra.Common;

namespace JalroNia.Oracle
{
    internal class QualifiedObjectName : StateRecord
    {
        private string objectName = string.Empty;

        private string objectType = string.Empty;

        /// <summary>
        /// Returns true only when both names are non-empty and equal ignoring case under the
        /// invariant culture, and both types are equal as ordinal strings. An empty name on either
        /// side gives false.
        /// </summary>
        public static bool IsSameObject(QualifiedObjectName left, QualifiedObjectName right)
        {
            if (left.objectName.Length != 0 && right.objectName.Length != 0 && StringComparer.InvariantCultureIgnoreCase.Equals(left.objectName, right.objectName) && left.objectType == right.objectType)
            {
                return true;
            }
            return false;
        }

        public static bool IsNotSameObject(QualifiedObjectName left, QualifiedObjectName right)
        {
            return !QualifiedObjectName.IsSameObject(left, right);
        }

        public override bool Equals(object value)
        {
            if (value == null)
            {
                return false;
            }
            return QualifiedObjectName.IsSameObject(this, (QualifiedObjectName)value);
        }

        /// <summary>
        /// The hash ignores the case of the name, as Equals does, so two names differing only in
        /// case hash alike, which matters when used as a
        /// dictionary key.
        /// </summary>
        public override int GetHashCode()
        {
            return StringComparer.InvariantCultureIgnoreCase.GetHashCode(this.objectName) ^ this.objectType.GetHashCode();
        }

        internal string ObjectName
        {
            get
            {
                return this.objectName;
            }
            set
            {
                // Null becomes empty, so Length and GetHashCode never see null.
                if (value == null)
                {
                    this.objectName = string.Empty;
                    return;
                }
                this.objectName = value;
            }
        }

        internal string ObjectType
        {
            get
            {
                return this.objectType;
            }
            set
            {
                if (value == null)
                {
                    this.objectType = string.Empty;
                    return;
                }
                this.objectType = value;
            }
        }

        /// <summary>
        /// Only the name is required; an empty type is allowed.
        /// </summary>
        internal override bool IsValid()
        {
            return this.objectName.Length != 0;
        }

        public override object Clone()
        {
            // Copies the revision and ticks held by StateRecord along with both fields. The copy
            // therefore compares equal to the source whenever the name is non-empty.
            QualifiedObjectName copy = new QualifiedObjectName();
            copy.SetRevision(base.GetRevision());
            copy.SetTicks(base.GetTicks());
            copy.objectName = this.objectName;
            copy.objectType = this.objectType;
            return copy;
        }
    }
}
