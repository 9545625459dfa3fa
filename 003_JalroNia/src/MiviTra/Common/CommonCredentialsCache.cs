/*
 * Reads a Kerberos credentials cache file into memory and pulls out the ticket-granting-ticket
 * principal and a session key for a given service principal. Open must come first: it opens the
 * file for shared reading and resets the cached copy. Refresh, called by both public readers,
 * rereads the whole file only when its last write time has moved forward. GetTicketGrantingTicket
 * parses and checks the header and first credential, then records the minor version and where that
 * credential ends. GetSessionKey relies on both values to scan later credentials. All integers in
 * the file are read big-endian.
 */
namespace MiviTra.Common
{
  using System;
  using System.IO;
  using System.Security.Principal;
  using System.Text;
  
  internal sealed class CommonCredentialsCache : IDisposable
  {
    internal const int JALRONIA_DES_CBC_CRC = 1;
    internal const int JALRONIA_DES_CBC_MD4 = 2;
    internal const int JALRONIA_DES_CBC_MD5 = 3;
    internal const int JALRONIA_DES_CBC_RAW = 4;
    internal const int JALRONIA_DES3_CBC_SHA = 5;
    internal const int JALRONIA_DES3_CBC_RAW = 6;
    internal const int JALRONIA_DES_HMAC_SHA1 = 8;
    internal const int JALRONIA_DES3_CBC_SHA1 = 16;
    internal const int JALRONIA_AES128_CTS_HMAC_SHA1_96 = 17;
    internal const int JALRONIA_AES256_CTS_HMAC_SHA1_96 = 18;
    internal const int JALRONIA_ARCFOUR_HMAC = 23;
    internal const int JALRONIA_ARCFOUR_HMAC_EXP = 24;

    private const int TraceKerberos = 999;

    /// <summary>
    /// Whole-file copy kept between calls; every Read helper indexes into it and CheckLength
    /// bounds-checks against its length.
    /// </summary>
    private byte[] m_buffer = null;
    private int m_fileLength = 0;
    private readonly String m_fileName;
    private FileStream m_fileStream = null;
    /// <summary>
    /// Last write time in UTC ticks at the last successful read; zero forces the next Refresh to
    /// read.
    /// </summary>
    private Int64 m_lastModified = 0;
    /// <summary>
    /// Offset just past the first credential, set by GetTicketGrantingTicket; GetSessionKey starts
    /// its search here, so the first credential is never matched there.
    /// </summary>
    private int m_endTGT = 0;
    /// <summary>
    /// Second byte of the file, set by GetTicketGrantingTicket; it changes the layout that the
    /// header, component-count and key-type parsing expect.
    /// </summary>
    private byte m_minorVersion = 0;
    private readonly Encoding m_encoding = System.Text.Encoding.Default;

    internal CommonCredentialsCache(String cacheName)
    {
      this.m_fileName = cacheName;
    }
    /// <summary>
    /// Closes the stream and clears the field, so a second call does nothing.
    /// </summary>
    public void Dispose()
    {
      if (null != this.m_fileStream)
      {
        this.m_fileStream.Close();
        this.m_fileStream = null;
      }
    }

    internal void Open()
    {
      if (CommonTrace.EnableTrace > TraceKerberos) CommonTrace.WriteLine("Credential Cache File Name: {0}", this.m_fileName);
      try
      {
        this.m_fileStream = File.Open(this.m_fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
      }
      catch (Exception ex)
      {
        throw CredentialCacheError("Open of credentials cache failed.", ex);
      }
      // Zeroing the time makes the next Refresh read the newly opened file, whatever was cached
      // before.
      this.m_fileLength = 0;
      this.m_buffer = null;
      this.m_lastModified = 0;
    }

    /// <summary>
    /// Returns the 8-byte key of the first credential after the first credential whose two
    /// principal strings match and whose key type equals encryption, or of the first such
    /// credential at all when encryption is 0. If validTimes is not null it receives four 32-bit
    /// times. Any principal that can't be found throws; once a credential with the wrong key type
    /// has been passed over, that error reads as a wrong encryption type.
    /// </summary>
    internal byte[] GetSessionKey(String principal1Str, String principal2Str, int encryption, Int64[] validTimes)
    {
      Refresh();
      int hd = this.m_endTGT;
      bool triedOne = false;

      int encType;
      byte[] principal1 = this.m_encoding.GetBytes(principal1Str);
      byte[] principal2 = this.m_encoding.GetBytes(principal2Str);
      while (true)
      {
        // Plain byte search; a hit only counts if the byte before it equals the string length,
        // which is the low byte of the 32-bit length prefix, so a match inside a longer string is
        // skipped.
        int principalFound = CommonUtility.ByteArrayFind(this.m_buffer, hd, principal1, principal1.Length);
        if (-1 == principalFound)
        {
          if (triedOne)
            throw CredentialCacheError("wrong encryption type");
          throw CredentialCacheError("unable to find: {0}", principal1Str);
        }
        if (this.m_buffer[principalFound - 1] == principal1.Length)
        {
          principalFound += principal1.Length;
          hd = principalFound;
          while (true)
          {
            principalFound = CommonUtility.ByteArrayFind(this.m_buffer, hd, principal2, principal2.Length);
            if (-1 == principalFound)
            {
              if (triedOne)
                throw CredentialCacheError("wrong encryption type");
              throw CredentialCacheError("unable to find: {0}", principal2Str);
            }
            if (this.m_buffer[principalFound - 1] == principal2.Length)
              break;
            hd += principal2.Length;
          }
          principalFound += principal2.Length;
          hd = principalFound;

          encType = ReadInt16(ref hd);
          // Minor version 3 stores two extra bytes after the key type, which are skipped.
          if (this.m_minorVersion == 3)
            hd += 2;
          byte[] key = ReadBytes(ref hd);

          if (key.Length != 8)
            throw CredentialCacheError("Wrong encryption key size");

          if (null != validTimes)
          {
            validTimes[0] = ReadInt32(ref hd);
            validTimes[1] = ReadInt32(ref hd);
            validTimes[2] = ReadInt32(ref hd);
            validTimes[3] = ReadInt32(ref hd);
          }
          else
          {
            hd += 16;
          }
          // Wrong key type: skip the 5 bytes after the times, the two counted sections and the
          // ticket data, then search again from there.
          if (0 == encryption || encryption == encType)
            return key;
          triedOne = true;
          hd += 5;
          SkipSection(ref hd);
          SkipSection(ref hd);
          ReadBytes(ref hd);
        }
        else
          hd += principal1.Length;
      }
    }

    /// <summary>
    /// Checks that the file is version 5, that the first credential's client matches the default
    /// principal, and that its server is krbtgt/realm@realm. Returns realm and user, fills tgtKey
    /// and validTimes, and sets m_endTGT. Only key types 1 and 3 are accepted, with an 8-byte key.
    /// </summary>
    internal byte[] GetTicketGrantingTicket(out String realm, out String user, out byte[] tgtKey, Int64[] validTimes)
    {
      Refresh();
      CheckLength(2);

      int buffHead;
      byte versionNumber = this.m_buffer[0];
      if (5 != versionNumber)
      {
        throw CredentialCacheError("File version wrong");
      }
      this.m_minorVersion = this.m_buffer[1];
      buffHead = 2;
      // From minor version 4 on, a header with a 16-bit length follows the version bytes, and it
      // is skipped whole.
      if (this.m_minorVersion >= 4)
      {
        int headLen = ReadInt16(ref buffHead);
        buffHead += headLen;
      }
      // First the default principal, then the client of the first credential; both must name one
      // component, and the realm and user must match exactly.
      ProcessComponentCount(1, ref buffHead);
      realm = ReadString(ref buffHead);
      user = ReadString(ref buffHead);

      ProcessComponentCount(1, ref buffHead);
      String realmTest = ReadString(ref buffHead);
      String userTest = ReadString(ref buffHead);
      if (!StringComparer.InvariantCulture.Equals(realm, realmTest))
      {
        throw CredentialCacheError("Principle names don't match");
      }
      if (!StringComparer.InvariantCulture.Equals(user, userTest))
      {
        throw CredentialCacheError("Principle names don't match");
      }

      // The server principal must have two components, "krbtgt" and the realm, in a realm that
      // matches too.
      ProcessComponentCount(2, ref buffHead);
      String realmTest2 = ReadString(ref buffHead);
      String name1 = ReadString(ref buffHead);
      if (!StringComparer.InvariantCulture.Equals(realm, realmTest2))
      {
        throw CredentialCacheError("Principle names don't match");
      }
      if (!StringComparer.InvariantCulture.Equals("krbtgt", name1))
      {
        throw CredentialCacheError("Principle names don't match");
      }
      String realmTest3 = ReadString(ref buffHead);
      if (!StringComparer.InvariantCulture.Equals(realm, realmTest3))
      {
        throw CredentialCacheError("Principle names don't match");
      }

      int encryptionType = ReadInt16(ref buffHead);
      if (this.m_minorVersion == 3)
        buffHead += 2;
      switch (encryptionType)
      {
        case JALRONIA_DES_CBC_CRC:
        case 3:
          {
            tgtKey = ReadBytes(ref buffHead);
            if (tgtKey.Length != 8)
              throw CredentialCacheError("Wrong encryption key size");

            if (null != validTimes)
            {
              validTimes[0] = ReadInt32(ref buffHead);
              validTimes[1] = ReadInt32(ref buffHead);
              validTimes[2] = ReadInt32(ref buffHead);
              validTimes[3] = ReadInt32(ref buffHead);
            }
            else
            {
              buffHead += 16;
            }
            // The 5 skipped bytes follow the times; the high bit of the byte three back from the
            // new offset is checked, and a set bit throws.
            buffHead += 5;
            CheckLength(buffHead + 4);
            if (0 != (this.m_buffer[buffHead - 3] & 0x80))
            {
              throw CredentialCacheError("renewable tickets not supported by Oracle");
            }

            SkipSection(ref buffHead);
            SkipSection(ref buffHead);
            ReadBytes(ref buffHead);
            // Saved for GetSessionKey so that its scan starts after this credential.
            this.m_endTGT = buffHead;
            return null;
          }
        default:
          {
            throw CredentialCacheError("Unsupported encryption type");
          }
      }
    }

    /// <summary>
    /// Rereads only when the file's last write time is later than the stored one, so an unchanged
    /// file costs just a file-info lookup.
    /// </summary>
    private void Refresh()
    {
      FileInfo fileStat = new FileInfo(this.m_fileName);
      int fileLen = (int)fileStat.Length;
      Int64 lastModified = fileStat.LastWriteTimeUtc.Ticks;
      if (CommonTrace.EnableTrace > TraceKerberos) CommonTrace.WriteLine("Credential Cache File Time: {0} last: {1}",
        lastModified, this.m_lastModified);
      if (lastModified > this.m_lastModified)
      {
        if (CommonTrace.EnableTrace > TraceKerberos) CommonTrace.WriteLine("Credential Cache File Size: {0} last: {1}", fileLen, this.m_fileLength);
        // The buffer is reallocated whenever the file size changes, so its length always matches
        // the file and CheckLength measures against the current file contents.
        if (null == this.m_buffer || fileLen != this.m_buffer.Length)
        {
          this.m_buffer = new Byte[fileLen];
        }
        int lenRead = 0;
        try
        {
          // The stream was read by earlier calls, so it is rewound before a full reread.
          this.m_fileStream.Position = 0;
          lenRead = this.m_fileStream.Read(this.m_buffer, 0, fileLen);
        }
        catch (Exception ex)
        {
          throw CredentialCacheError("File read failed", ex);
        }
        // A short read, e.g. 100 of 120 bytes, throws, so a partly filled buffer is never parsed.
        if (lenRead != fileLen)
        {
          throw CredentialCacheError("File Read failed");
        }
        if (CommonTrace.EnableTrace > TraceKerberos)
        {
          CommonTrace.WriteLine("Cache Cache File");
          CommonTrace.WriteLine(CommonUtility.BytesToString(this.m_buffer, 0, this.m_buffer.Length, true));
        }
        this.m_fileLength = fileLen;
        this.m_lastModified = lastModified;
      }
    }

    /// <summary>
    /// Reads a 32-bit length, then that many bytes decoded with the default encoding; offset ends
    /// past the string.
    /// </summary>
    private String ReadString(ref int offset)
    {
      int strLen = ReadInt32(ref offset);
      CheckLength(offset + strLen);
      String retVal = this.m_encoding.GetString(this.m_buffer, offset, strLen);
      offset += strLen;
      return retVal;
    }

    /// <summary>
    /// Big-endian: bytes 00 00 01 02 give 258, and offset grows by 4.
    /// </summary>
    private int ReadInt32(ref int offset)
    {
      CheckLength(offset + 4);
      int retVal = (this.m_buffer[offset] << 24) | (this.m_buffer[offset + 1] << 16) |
        (this.m_buffer[offset + 2] << 8) | (this.m_buffer[offset + 3]);
      offset += 4;
      return retVal;
    }

    /// <summary>
    /// Big-endian 16-bit: bytes 00 11 give 17, and offset grows by 2.
    /// </summary>
    private int ReadInt16(ref int offset)
    {
      CheckLength(offset + 2);
      int retVal = (this.m_buffer[offset] << 8) | (this.m_buffer[offset + 1]);
      offset += 2;
      return retVal;
    }

    /// <summary>
    /// Copies a 32-bit-length-prefixed block out of the buffer and moves offset past it.
    /// </summary>
    private byte[] ReadBytes(ref int offset)
    {
      int length = ReadInt32(ref offset);
      CheckLength(offset + length);
      byte[] retVal = new byte[length];
      Array.Copy(this.m_buffer, offset, retVal, 0, length);
      offset += length;
      return retVal;
    }

    /// <summary>
    /// After minor version 1 a 4-byte value comes before the component count; it is skipped. A
    /// count that differs from expectedCount throws.
    /// </summary>
    private void ProcessComponentCount(int expectedCount, ref int offset)
    {
      if (this.m_minorVersion > 1)
        offset += 4;
      int realCount = ReadInt32(ref offset);
      if (expectedCount != realCount)
      {
        throw CredentialCacheError("Unexpected component count");
      }
    }

    /// <summary>
    /// Throws unless futureOffset is less than the buffer length.
    /// </summary>
    private void CheckLength(int futureOffset)
    {
      if (this.m_buffer.Length <= futureOffset)
      {
        throw CredentialCacheError("File length too small");
      }
    }

    /// <summary>
    /// Skips a counted list: each entry is a 2-byte value followed by 32-bit-length-prefixed data.
    /// A count of 2 with lengths 4 and 0 moves offset 4 + (2+4+4) + (2+4+0) = 20.
    /// </summary>
    private void SkipSection(ref int offset)
    {
      int nSkips = ReadInt32(ref offset);
      for (int ii = 0; ii < nSkips; ++ii)
      {
        offset += 2;
        int skipBy = ReadInt32(ref offset);
        offset += skipBy;
      }
    }

    /// <summary>
    /// Every error from this class is an InvalidOperationException with the same message prefix.
    /// </summary>
    private static Exception CredentialCacheError(String message)
    {
      return new System.InvalidOperationException("Credential Cache Error:" + message);
    }

    private static Exception CredentialCacheError(String message, String argument)
    {
      return new System.InvalidOperationException("Credential Cache Error:" + String.Format(message, argument));
    }

    private static Exception CredentialCacheError(String message, Exception innerException)
    {
      return new System.InvalidOperationException("Credential Cache Error:" + message, innerException);
    }

  }
}
