/*
 * Describes one result-set column through an abstract base that holds catalog, schema, table and
 * column names, size, precision, scale, the exposed .NET type and a set of CommonTertiary flags,
 * while the value itself comes from the abstract getData that each subclass supplies. The typed
 * getters, getString and the chunked getChars and GetBytes all start from getData and then cast or
 * slice its result. CommonColumnCollection wraps an array of such columns, which subclasses fill
 * through m_columnArray. It resolves names to positions with a hash built on first use, falling
 * back to culture-aware, case-insensitive searches.
 */
namespace MiviTra.Common {
  using MiviTra.Utility;

  using System;

#region CommonColumn
/// <summary>
/// Subclasses supply the value and null state for the current row; the metadata properties are
/// plain field accessors with no validation.
/// </summary>
internal abstract class CommonColumn
{
    internal const string footprint = "$Revision:   1.14  $";

    /* public interface implementation */
    internal CommonColumn ()
    {
    }

    internal string BaseCatalogName
    {
        get { return m_baseCatalogName ; }
        set { m_baseCatalogName = value ; }
    }

    internal string BaseSchemaName
    {
        get { return m_baseSchemaName ; }
        set { m_baseSchemaName = value ; }
    }

    internal string BaseTableName
    {
        get { return m_baseTableName ; }
        set { m_baseTableName = value ; }
    }

    internal string BaseColumnName
    {
        get { return m_baseColumnName ; }
        set { m_baseColumnName = value ; }
    }

    internal string ColumnName
    {
        get { return m_columnName ; }
        set { m_columnName = value ; }
    }

    internal string NativeTypeName
    {
        get { return m_sNativeTypeName; }
        set { m_sNativeTypeName = value; }
    }

    internal int ColumnSize
    {
        get { return m_columnSize ; }
        set { m_columnSize = value ; }
    }

    internal byte Precision
    {
        get { return m_precision ; }
        set { m_precision = value ; }
    }

    internal short Scale
    {
        get { return m_scale ; }
        set { m_scale = value ; }
    }

    internal Type ExposedType
    {
        get { return m_exposedType ; }
        set { m_exposedType = value ; }
    }

    /// <summary>
    /// Each CommonTertiary flag starts as CommonTertiary.NULL and keeps it until something assigns
    /// a value, so code reading these flags must allow for NULL as well as whatever a setter
    /// stored.
    /// </summary>
    internal CommonTertiary IsUnique
    {
        get { return m_isUnique ; }
        set { m_isUnique = value ; }
    }

    internal CommonTertiary IsKeyColumn
    {
        get { return m_isKeyColumn ; }
        set { m_isKeyColumn = value ; }
    }

    internal CommonTertiary AllowDBNull
    {
        get { return m_allowDBNull ; }
        set { m_allowDBNull = value ; }
    }

    internal CommonTertiary IsAliased
    {
        get { return m_isAliased ; }
        set { m_isAliased = value ; }
    }

    internal CommonTertiary IsExpression
    {
        get { return m_isExpression ; }
        set { m_isExpression = value ; }
    }

    internal CommonTertiary IsIdentity
    {
        get { return m_isIdentity ; }
        set { m_isIdentity = value ; }
    }

    internal CommonTertiary IsAutoIncrement
    {
        get { return m_isAutoIncrement ; }
        set { m_isAutoIncrement = value ; }
    }

    internal CommonTertiary IsRowVersion
    {
        get { return m_isRowVersion ; }
        set { m_isRowVersion = value ; }
    }

    internal CommonTertiary IsHidden
    {
        get { return m_isHidden ; }
        set { m_isHidden = value ; }
    }

    internal CommonTertiary IsLong
    {
        get { return m_isLong ; }
        set { m_isLong = value ; }
    }

    internal CommonTertiary IsReadOnly
    {
        get { return m_isReadOnly ; }
        set { m_isReadOnly = value ; }
    }

    /* public CommonColumn methods */
    internal virtual long getChars (long fieldOffset,
                                           char [] buffer, 
                                           int bufferOffset, 
                                           int length)
    {
        // getData must return a string here, otherwise the cast throws InvalidCastException.
        string s = (string) getData () ;

        // With no buffer the call only reports the full length in characters, ignoring fieldOffset
        // and length.
        if (buffer == null)
            length = s.Length ;
        else {
            // An offset equal to the length is allowed and yields a zero-length copy; only a
            // larger offset throws.
            if (fieldOffset > s.Length)
                throw new ArgumentException ("Field offset is greater than " +
                                             "length") ;

            // Clamp the request to the characters left after the offset: for a 10-character value,
            // fieldOffset 4 and length 20 become length 6, copying characters 4 through 9.
            if (length > s.Length - (int) fieldOffset)
                length = (int) (s.Length - fieldOffset) ;

            s.CopyTo ((int) fieldOffset, buffer, bufferOffset, length) ;
        }

        // Returns the number of characters copied, or the total length when buffer is null.
        return length ;
    }

    internal virtual long GetBytes (long fieldOffset,
                                           byte [] buffer,
                                           int bufferOffset,
                                           int length)
    {
        byte[] b = null;
        // Same contract as getChars but over a byte array: getData must return byte[], a null
        // buffer returns the whole length, and the copy is clamped to what remains after
        // fieldOffset, so 8 bytes read from offset 6 with length 5 copy 2.
        b = (byte []) getData () ;

        if (buffer == null)
            return b.Length ;

        if (fieldOffset > b.Length)
            throw new ArgumentException ("Field offset is greater than length") ;

        if (length > b.Length - (int) fieldOffset)
            length = (int) (b.Length - fieldOffset) ;

        Array.Copy (b, (int) fieldOffset, buffer, bufferOffset, length) ;

        return length ;
    }

    /// <summary>
    /// These casts unbox, so the stored object must be exactly the target type: a boxed int read
    /// through getInt64 throws InvalidCastException; they are virtual so a subclass can convert
    /// instead.
    /// </summary>
    internal virtual decimal   getDecimal()                        { return (decimal) getData(); }
    internal virtual double    getDouble()                         { return (double)  getData(); }
    internal virtual float     getFloat()                          { return (float)   getData(); }
    internal virtual long      getInt64()                          { return (long)    getData(); }
    internal virtual int       getInt32()                          { return (int)     getData(); }
    internal virtual short     getInt16()                          { return (short)   getData(); }
    internal virtual string    getString()
    {
        string rc;
        // Strings pass through unchanged, byte arrays become text prefixed with "0x" from
        // UtilDataConversions.bytesToString, a DBNull value is refused with an
        // InvalidCastException-typed error, and anything else uses its own ToString.
        object o = getData();
        Type t = o.GetType();
        if (t == typeof(string))
           rc = (string)o;
        else if (t == typeof(byte[]))
        {
           byte[] bytes = (byte[])o;
           rc = "0x" + (UtilDataConversions.bytesToString(bytes, bytes.Length));
        }
        else if (t == typeof(DBNull))
           throw CEM.CreateExceptionByType(typeof(InvalidCastException));
        else
           rc = o.ToString();

        return rc;
    }

    /* abstract methods */
    internal abstract object getData ();

    /// <summary>
    /// Along with getData, these are what a concrete column must implement; getData is the single
    /// source for every getter above.
    /// </summary>
    internal abstract bool isNull();

    internal abstract int getProviderType();

    /* protected CommonColumn fields */
    protected string m_baseCatalogName = null;
    protected string m_baseSchemaName = null;
    protected string m_baseTableName = null;
    protected string m_baseColumnName = null;
    protected string m_columnName = null;
    protected string m_sNativeTypeName = null;

    /// <summary>
    /// Until a subclass sets them, the exposed type is object and the size is 0, while precision
    /// and scale start at 255.
    /// </summary>
    protected Type m_exposedType = typeof(object) ;

    protected int m_columnSize = 0 ;
    protected byte m_precision = 255 ;
    protected short m_scale = 255 ;

    protected CommonTertiary m_isUnique         = CommonTertiary.NULL ;
    protected CommonTertiary m_isKeyColumn      = CommonTertiary.NULL ;
    protected CommonTertiary m_allowDBNull      = CommonTertiary.NULL ;
    protected CommonTertiary m_isAliased        = CommonTertiary.NULL ;
    protected CommonTertiary m_isExpression     = CommonTertiary.NULL ;
    protected CommonTertiary m_isIdentity       = CommonTertiary.NULL ;
    protected CommonTertiary m_isAutoIncrement  = CommonTertiary.NULL ;
    protected CommonTertiary m_isRowVersion     = CommonTertiary.NULL ;
    protected CommonTertiary m_isHidden         = CommonTertiary.NULL ;
    protected CommonTertiary m_isLong           = CommonTertiary.NULL ;
    protected CommonTertiary m_isReadOnly       = CommonTertiary.NULL ;
}
#endregion // CommonColumn class

#region CommonColumnCollection
/// <summary>
/// This class will keep track of all columns that are members of a CommonResultSet
/// </summary>
internal class CommonColumnCollection
{
   internal const string footprint = "$Revision:   1.13  $";

   /// <summary>
   /// The array starts null, and until a subclass assigns m_columnArray, Count reports 0, the int
   /// indexer throws and IndexOf returns -1.
   /// </summary>
   internal CommonColumnCollection() { }

   internal int Count
   {
      get
      {
         if(m_columnArray == null)
            return 0;

         return  m_columnArray.Length;
      }
   }

   /// <summary>
   /// Returns the backing array itself, so changes made through it reach this collection, and it
   /// can be null.
   /// </summary>
   internal CommonColumn[] Array
   {
      get { return  m_columnArray; }
   }

   internal CommonColumn this[int index]
   {
      get
      {
         // Rejects negative and too-large indexes, and any index while no array exists, which also
         // covers the -1 that IndexOf returns for an unknown name.
         if ((index < 0) || (m_columnArray == null) || (index >= m_columnArray.Length))
            throw CEM.create(CEMR.INVALID_COLUMN_INDEX);

         return (m_columnArray[index]);
      }

      set { m_columnArray[index] = value; }
   }

   internal CommonColumn this[string index]
   {
      // An unknown name comes back from IndexOf as -1 and so fails the range check of the int
      // indexer.
      get { return this[IndexOf(index)]; }
      set { this[IndexOf(index)] = value; }
   }

   internal int IndexOf(string columnName)
   {
      if(m_columnArray == null)
         return -1;

      // The name list and hash are built once, on the first lookup, from the ColumnName of each
      // column at that time.
      if(m_nameHash == null)
      {
         int num_columns = m_columnArray.Length;
         m_names = new string [num_columns];
         m_nameHash = new System.Collections.Hashtable(num_columns);
         for(int i = 0; i < num_columns; i++)
         {
            m_names[i] = m_columnArray[i].ColumnName;
            // With duplicate names the later position overwrites the earlier one, so an exact
            // match finds the last such column.
            m_nameHash[m_names[i]] = i;
         }
      }

      // The Hashtable compares string keys by exact equality, so this hit needs the exact
      // spelling.
      if(m_nameHash.ContainsKey(columnName))
         return (int)m_nameHash[columnName];

      // Fallbacks are first a case-insensitive comparison in the current culture, then one that
      // also ignores kana type and character width; for columns "ID" and "Name", IndexOf("name")
      // misses the hash and the first pass returns 1.
      int index = this.linearIndexOf(columnName, System.Globalization.CompareOptions.IgnoreCase);
      if(index == -1)
         index = this.linearIndexOf(columnName, (System.Globalization.CompareOptions.IgnoreCase | System.Globalization.CompareOptions.IgnoreKanaType | System.Globalization.CompareOptions.IgnoreWidth));
      return index;
   }

   private int linearIndexOf(string name, System.Globalization.CompareOptions options)
   {
      int num = m_names.Length;
      // Results depend on the culture of the current thread.
      System.Globalization.CompareInfo info = System.Globalization.CultureInfo.CurrentCulture.CompareInfo;
      for(int i = 0; i < num; i++)
         if(info.Compare(m_names[i], name, options) == 0)
         {
            // Caches the requested spelling so the next lookup of it hits the hash directly;
            // m_names must already exist, which IndexOf ensures before calling.
            m_nameHash[name] = i;
            return i;
         }
      return -1;
   }

   /* protected fields */
   protected CommonColumn [] m_columnArray = null;

   private System.Collections.Hashtable m_nameHash;
   private string[] m_names;
}
#endregion CommonColumnCollection class
}
