/*
 * Identifies a server and user by three strings, with placeholder defaults for unset names.
 * Equality needs a non-empty server guid on both sides, and GetHashCode reads the same three
 * fields, so equal sets hash alike.
 */
namespace JalroNia.DB2
{
    internal class CredentialSet : MiviTra.Common.CloneableRecord
    {
        private string serverGuid = string.Empty; //server guid
        private string serverName = "#USER#"; //server name
        private string userName = "#USER#"; //server user name

        public static bool AreEqual(CredentialSet first, CredentialSet second)
        {
            // An empty guid on either side makes the sets unequal, so an unset set never matches
            // anything, not even itself through Equals.
            if (first.serverGuid.Length == 0 || second.serverGuid.Length == 0)
                return false;
            if (first.serverGuid == second.serverGuid && first.serverName == second.serverName && first.userName == second.userName)
                return true;
            return false;
        }

        public static bool AreDifferent(CredentialSet first, CredentialSet second)
        {
            return !AreEqual(first, second);
        }

        public override bool Equals(object value)
        {
            CredentialSet other = value as CredentialSet;
            if (other == null)
                return false;
            return AreEqual(this, other);
        }

        public override int GetHashCode()
        {
            // Equal sets give equal strings and so equal hashes; splits such as "ab"+"c" and
            // "a"+"bc" can collide, which AreEqual then tells apart.
            return (serverGuid + serverName + userName).GetHashCode();
        }

        internal string ServerGuid
        {
            get { return serverGuid; }
            // Null becomes empty, which HasValue then treats as unset.
            set { if (value == null) serverGuid = string.Empty; else serverGuid = value; }
        }

        public string ServerName
        {
            get { return serverName; }
            // Null restores the default instead of being stored, so AreEqual and GetHashCode never
            // meet a null server name.
            set { if (value == null) serverName = "#USER#"; else serverName = value; }
        }

        //Check if value is set.
        internal override bool HasValue
        {
            get
            {
                if (serverGuid.Length == 0)
                    return false;
                return true;
            }
        }

        // The pool keeps a copy of the set it was handed as the key of its connections.
        public override object Clone()
        {
            // MemberwiseClone copies the three string references; strings are immutable, so later
            // setter calls on either set leave the other unchanged.
            return MemberwiseClone();
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}: \"{1}\", \"{2}\", \"{3}\"",
                                         GetHashCode().ToString(), serverGuid, serverName, userName);
        }
    }
}
