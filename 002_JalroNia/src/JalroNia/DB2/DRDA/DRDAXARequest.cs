using System;
using System.Collections;
using MiviTra.Utility;

namespace JalroNia.DB2.DRDA
{
  /// <summary>
  /// Represents a DRDA request for the XA Manager
  /// </summary>
  internal class DRDAXARequest : DRDARequest
  {
    private const string footprint = "$Revision:   1.6  $";

    ///////////////////////////////////////////////////////////////////
    // BEGIN Service Synchronization Member Variables
    ///////////////////////////////////////////////////////////////////

    /// <summary>
    /// XID for this XA Transaction
    /// </summary>
    private DB2Xid m_xid;

    /// <summary>
    /// DB2 xaFlags for this XA Transaction
    /// </summary>
    private int m_xaflags;

    /// <summary>
    /// Syncpoint Manager Call type to execute.
    /// </summary>
    private DRDASyncType m_type;

    /// <summary>
    /// XAStart timeout 
    /// </summary>
    private long m_timeout;

    /// <summary>
    /// XA RetrunValue code. Returned by the DB2 Server
    /// </summary>
    private XA_ReturnValue m_xarc;

    /// <summary>
    /// if m_type = NO_XAID,  result of the xa-recover request from the server is returned in this attribute.
    /// </summary>
    private System.Collections.ArrayList m_xidList = null;

    /// <summary>
    /// The XID strucutrue attribute
    /// </summary>
    internal DB2Xid Xid
    {
      get { return m_xid; }
      set { m_xid = value; }
    }

    /// <summary>
    /// The XA flas atrribute
    /// </summary>
    internal Int32 XAflags
    {
      get { return m_xaflags; }
      set { m_xaflags = value; }
    }

    /// <summary>
    /// Sync Request type
    /// </summary>
    internal DRDASyncType RequestType
    {
      get { return m_type; }
      set { m_type = value; }
    }
    /// <summary>
    /// Time out attribute
    /// </summary>
    internal Int64 TimeOut
    {
      get { return m_timeout; }
      set { m_timeout = value; }
    }

    /// <summary>
    /// XA ReturnValue atribute
    /// </summary>
    internal XA_ReturnValue XArc
    {
      get { return m_xarc; }
    }
    /// <summary>
    /// List of XIDs for recover result
    /// </summary>
    internal System.Collections.ArrayList XIDList
    {
      get { return m_xidList; }
    }

    ///////////////////////////////////////////////////////////////////
    // END Service Synchronization Member Variables
    ///////////////////////////////////////////////////////////////////

    /// <summary>
    /// XA Request constructor
    /// </summary>
    internal DRDAXARequest (
      DB2ConnectionImpl connImpl, 
      DRDACommunication commObj,
      DRDAByteOrderedDataReader reader,
      DRDAByteOrderedDataWriter writer) : base(connImpl, commObj, reader, writer)
    {
      m_xid = null;
      m_xaflags = 0;
      // With NONE, submitRequest sends without writing a request body, so RequestType must be set
      // before use.
      m_type = DRDASyncType.NONE;
    }
    /// <summary>
    /// XA Request constructor
    /// </summary>
    internal DRDAXARequest (
      DB2ConnectionImpl connImpl, 
      DRDACommunication commObj,
      DRDAByteOrderedDataReader reader,
      DRDAByteOrderedDataWriter writer,
      DRDASyncType rqType,
      DB2Xid rXid,
      Int32 rXAFlags ) : base(connImpl, commObj, reader, writer)
    {
      m_xid = rXid;
      m_xaflags = rXAFlags;
      m_type = rqType;
    }
    
    /// <summary>
    /// submitRequest
    /// </summary>
    internal override bool submitRequest(int timeout)
    {
      int currentTimeOut = 0;
      try
      {
        // Leftover input is cleared so the reply read below belongs only to this request.
        reader.empty();
        // A negative timeout selects the default of 90, in whatever unit the reader uses.
        if (timeout < 0)
          timeout = 90;
        
        currentTimeOut = reader.TimeOutValue;
        if (currentTimeOut != timeout)
          reader.TimeOutValue = timeout;

        //send the processing instructions to the server
        // depending on the type of syncpoint called
        switch (m_type)
        {
          case DRDASyncType.PREPARE_TO_COMMIT:
            writeXIDcp();
            break;

          case DRDASyncType.UOW_COMMITED:
            writeXIDcp();
            break;

          case DRDASyncType.UOW_ROLLEDBACK:
            writeXIDcp();
            break;

          case DRDASyncType.FORGET_UOW:
            writeXIDcp();
            break;

          case DRDASyncType.NEW_UOW:
            writeXIDcp();
            break;

          case DRDASyncType.END_ASSOC_WITH_UOW:
            writeXIDcp();
            break;

          case DRDASyncType.LIST_XIDS_TO_RECOVER:
            writeNOXIDcp();
            break;
        }
        writer.send();
        reader.receive();
      }
      catch (UtilException utilExc) 
      {
        throw utilExc;
      }
      finally
      {
        // This runs in finally, so the reader's own timeout comes back even when sending or
        // receiving throws. The comparison uses the timeout after a negative value has become 90.
        if (currentTimeOut != timeout)
          reader.TimeOutValue = currentTimeOut;
      }
      return true; // Successful
    }

    /// <summary>
    /// Given a XID, write the XID code points
    /// </summary>
    protected void writeXIDcp ()
    {
      int dssStart = writer.writePacketHeader(1, 0);
      int ddmStart = writer.writeCodePoint(0x1055);

      // Set XA_TYPE
      writer.writeInt16(5);
      writer.writeInt16((short) 0x1187);
      writer.writeInt8((sbyte)m_type);

      // put XID in the sqlam
      writer.writeXID(m_xid); 
      
      // Set XAFLAGS
      writer.writeInt16(8);
      writer.writeInt16((short) 0x1903);
      writer.writeInt32(m_xaflags);

      // The lengths can only be filled in after the body is written, inner code point first and
      // then the packet.
      writer.writeCodePointLength(ddmStart);
      writer.writePacketLength(dssStart);
    }
    /// <summary>
    /// Given a XID, write the XID code points
    /// </summary>
    protected void writeNOXIDcp ()
    {
      // The same layout is used as for writeXIDcp, including the XID and the flags.
      int dssStart = writer.writePacketHeader(1, 0);
      int ddmStart = writer.writeCodePoint(0x1055);

      // Set XA_TYPE
      writer.writeInt16(5);
      writer.writeInt16((short) 0x1187);
      writer.writeInt8((sbyte)m_type);

      // put XID in the sqlam
      writer.writeXID(m_xid); 
      
      // Set XAFLAGS
      writer.writeInt16(8);
      writer.writeInt16((short) 0x1903);
      writer.writeInt32(m_xaflags);

      writer.writeCodePointLength(ddmStart);
      writer.writePacketLength(dssStart);
    }

    internal override bool processCodePoint (short length, short codePoint)
    {
      try
      {
        switch (codePoint)
        {
          case 0x1248 :
            break;

          // XARC
          case 0x1904 :
            // The server's result code stays in XArc for the caller to check. It is not turned
            // into an exception here.
            m_xarc = (XA_ReturnValue)reader.readInt32();
            break;

          // XID list
          case 0x1905 :
          {
            int   len = reader.readInt16();
            // remaining starts at the code point length, and each entry's gtrid and bqual sizes
            // are taken from it. For example, with length 100, an entry of 20 and 30 leaves 50,
            // and a next entry of 40 and 20 throws because 20 exceeds 10.
            int   remaining = (ushort)length;
            // The count comes from the reply, and each call replaces any list kept from an earlier
            // reply.
            m_xidList = new ArrayList(len);
            /* initialize the list of XIDs */
            for (int l, f1, f2, i = 0; (i < len); ++i)
            {
              l = reader.readInt32();
              // An entry whose format ID is -1 carries no gtrid or bqual lengths, so it is stored
              // with null parts and nothing more is read for it.
              if (l != -1)
              {
                f1 = reader.readInt32();
                f2 = reader.readInt32();
                // gtrid and bqual must fit inside the XID list code point
                if (f1 < 0 || f2 < 0 || f1 > remaining || f2 > remaining - f1)
                  throw new OverflowException();
                remaining -= f1 + f2;
                byte[] gtrid = new byte[(int)checked((uint)f1)];
                byte[] bqual = new byte[(int)checked((uint)f2)];
                reader.readBytes(gtrid, 0, f1);
                reader.readBytes(bqual, 0, f2);
                DB2Xid newXid = new DB2Xid(l, gtrid, bqual);
                m_xidList.Add(newXid);
              }
              else
              {
                DB2Xid newXid = new DB2Xid(l, null, null);
                m_xidList.Add(newXid);
              }
            }
            break;
          }
          
          default: 
            // Every code point not handled here is left to the base request.
            return base.processCodePoint(length, codePoint);
        }
      }
      catch (UtilException utilExc) 
      {
        throw utilExc;
      }
      return true;
    }

  }
}
