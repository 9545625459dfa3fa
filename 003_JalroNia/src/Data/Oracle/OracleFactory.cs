/*
 * Exposes one shared provider factory that hands ADO.NET callers fresh Oracle commands,
 * connections, adapters, parameters, builders and permissions, plus a shared data-source
 * enumerator. As an IServiceProvider it loads one extra service object from a separate assembly
 * the first time DbProviderServices is asked for, then reuses it. The same file holds an internal
 * text encoding that tags each character with a one-byte length code. Its encode and decode counts
 * agree with each other.
 */
using System;
using System.Text;
using System.Security.Permissions;

using System.Data.Common;

using MiviTra.Common;

namespace JalroNia.Oracle
{
    /// <summary>
    /// OracleFactory defines the factory methods to retrieve Oracle data source implementations.
    /// </summary>
    public sealed class OracleFactory : DbProviderFactory, IServiceProvider 
    {
        /// <summary>
        /// Provides singleton instance for <see cref="JalroNia.Oracle.OracleFactory"/> objects.
        /// </summary>
        public static readonly OracleFactory Instance;

        /// <summary>
        /// The static constructor runs once, before first use of the class, so every reader of
        /// Instance sees the same object; the private constructor keeps other code from making
        /// more.
        /// </summary>
        static OracleFactory() 
        {
            // Construct singleton instance here
            Instance = new OracleFactory();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        private OracleFactory() 
        {        
        }

        /// <summary>
        /// Create command MSDN documentation
        /// </summary>
        public override DbCommand CreateCommand() 
        {
            return new OracleCommand();
        }

        /// <summary>
        /// Create permission MSDN documentation
        /// </summary>
        public override System.Security.CodeAccessPermission CreatePermission(System.Security.Permissions.PermissionState state) 
        {
            return new OraclePermission(state);
        }

        /// <summary>
        /// Create DbCommandBuilder MSDN documentation
        /// </summary>
        public override DbCommandBuilder CreateCommandBuilder()
        {
            return new OracleCommandBuilder();
        }

        /// <summary>
        /// Create DbConnection MSDN documentation
        /// </summary>
        public override DbConnection CreateConnection() 
        {
            return new OracleConnection();
        }

        /// <summary>
        /// Create DbDataAdapter MSDN documentation
        /// </summary>
        public override DbDataAdapter CreateDataAdapter() 
        {
            return new OracleDataAdapter();
        }

        /// <summary>
        /// Create DataConnectionStringBuilder MSDN documentation
        /// </summary>
        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new OracleConnectionStringBuilder();
        }

        /// <summary>
        /// Create DbDataSourceEnumerator MSDN documentation
        /// </summary>
        public override DbDataSourceEnumerator CreateDataSourceEnumerator() 
        {
            // Unlike the other Create methods, this hands back the enumerator's shared instance
            // rather than a new object.
            return OracleDataSourceEnumerator.Instance;
        }

        /// <summary>
        /// Create DbParameter MSDN documentation
        /// </summary>
        public override DbParameter CreateParameter() 
        {
            return new OracleParameter();
        }

        /// <summary>
        /// GetService MSDN documentation
        /// </summary>
        object IServiceProvider.GetService(System.Type serviceType)
        {
            // Matching is done on the type's full name as a string, so only that exact name
            // reaches the loader.
            String serviceName = serviceType.ToString();

            if (serviceName == "System.Data.Common.DbProviderServices")
            {
                // The service is loaded lazily and cached in serviceProvider_, so the loader runs
                // only until it first returns non-null; a null result is not cached and will be
                // retried on the next request.
                if (serviceProvider_ == null)
                    serviceProvider_ = Database.Common.SecurityServiceLoader.LoadInstance("JalroNia.Oracle.Entity", "c84cd5c63851e072", "JalroNia.Oracle.Entity.OracleProviderServices");

                return serviceProvider_;
            }
            // Any other requested service type yields null, the usual IServiceProvider answer for
            // an unsupported service.
            return null;
        }

        private Object serviceProvider_;
    }    

    /// <summary>
    /// Length-tagged Unicode encoding.
    /// </summary>
    internal sealed class CompactUnicodeEncoding : System.Text.Encoding
    {
        /// <summary>
        /// Only the constructor sets this, always to true, so two-byte characters are written and
        /// read high byte first.
        /// </summary>
        private Boolean bigEndian;

        internal static CompactUnicodeEncoding Instance = new CompactUnicodeEncoding();

        private CompactUnicodeEncoding()
        { 
            bigEndian = true;
        }

        public override Int32 GetByteCount(char[] chars, Int32 index, Int32 count)
        {
            int total = 0;
            int end = index + count;
            while (index < end)
            {
                int ch = chars[index++];
                byte high = (byte) (ch >> 8);
                if (high != (byte) 0)
                    total += 3;
                else
                    total += 2;
            }
            return total;
        }
        
        /// <summary>
        /// Each character becomes a tag byte and its payload, e.g. 'A' (0x41) gives 01 41 and
        /// U+0416 gives 02 04 16; the caller's array must hold GetByteCount bytes from byteIndex.
        /// </summary>
        public override Int32 GetBytes(char[] chars, Int32 charIndex, Int32 charCount, byte[] bytes, Int32 byteIndex)
        {
            int start = byteIndex;
            int end = charIndex + charCount;
            while (charIndex < end)
            {
                int ch = chars[charIndex++];
                byte low = (byte) (ch & (int) byte.MaxValue);
                byte high = (byte) (ch >> 8);
                if (high != (byte) 0)
                {
                    bytes[byteIndex++] = (byte) 2;
                    if (this.bigEndian)
                    {
                        bytes[byteIndex++] = high;
                        bytes[byteIndex++] = low;
                    }
                    else
                    {
                        bytes[byteIndex++] = low;
                        bytes[byteIndex++] = high;
                    }
                }
                else
                {
                    // A NUL character also takes this branch, so GetBytes never emits the
                    // single-byte tag 0 form that GetChars accepts.
                    bytes[byteIndex++] = (byte) 1;
                    bytes[byteIndex++] = low;
                }
            }
            // The count written equals GetByteCount over the same characters.
            return byteIndex - start;
        }
        
        /// <summary>
        /// Walks tag bytes and consumes each tag's payload inside the loop body, so the loop's own
        /// increment only moves past the last byte read.
        /// </summary>
        public override Int32 GetChars(byte[] bytes, Int32 byteIndex, Int32 byteCount, char[] chars, Int32 charIndex)
        {
            int start = charIndex;
            int end = byteIndex + byteCount;
            for (; byteIndex < end; byteIndex++)
            {
                switch (bytes[byteIndex])
                {
                    case (byte) 0:
                        chars[charIndex++] = char.MinValue;
                        continue;
                    case (byte) 1:
                        // Pre-increment steps onto the payload byte; the loop increment then moves
                        // to the next tag.
                        chars[charIndex++] = (char) bytes[++byteIndex];
                        continue;
                    case (byte) 2:
                        int value;
                        if (this.bigEndian)
                            value = ((int) bytes[byteIndex + 1] << 8) + (int) bytes[byteIndex + 2];
                        else
                            value = ((int) bytes[byteIndex + 2] << 8) + (int) bytes[byteIndex + 1];
                        chars[charIndex++] = (char) value;
                        // Skips the two payload bytes read above so the next iteration lands on
                        // the following tag.
                        byteIndex += 2;
                        continue;
                    default:
                        // Any tag other than 0, 1 or 2 means the byte stream is not in this
                        // format, so decoding stops with a protocol error.
                        throw OEM.WireProtocolError();
                }
            }
            return charIndex - start;
        }
        
        public override Int32 GetMaxCharCount(Int32 byteCount)
        {
            // Half the byte count rounded up, the two-byte GetBytes form being the shortest; 5
            // bytes gives 2 + 1 = 3.
            return byteCount / 2 + byteCount % 2;
        }
        
        public override Int32 GetMaxByteCount(Int32 charCount)
        {
            // Zero characters still report room for one three-byte character.
            if (charCount == 0)
                return 3;
            return charCount * 3;
        }
        
        /// <summary>
        /// Mirrors GetChars' tag walk but only counts: one character per tag, skipping 0, 1 or 2
        /// payload bytes, with the same error on an unknown tag.
        /// </summary>
        public override Int32 GetCharCount(byte[] bytes, Int32 index, Int32 count)
        {
            int num = 0;
            int length = index + count;
            for (; index < length; index++)
            {
                switch (bytes[index])
                {
                    case (byte) 0:
                        ++num;
                        continue;
                    case (byte) 1:
                        ++index;
                        ++num;
                        continue;
                    case (byte) 2:
                        index += 2;
                        ++num;
                        continue;
                    default:                        
                        throw OEM.WireProtocolError();
                }
            }
            return num;
        }
    }
}
