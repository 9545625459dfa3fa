/*
 * Holds the in-memory definitions of a table's columns and keys. Each object starts in
 * StateOfObject.New, and the key types refer to their columns through Column objects. ForeignKey
 * pairs columns through KeyMap entries. Column can be copied with Clone. Its Equals compares name,
 * data type and nullability, and compares length, precision and scale only where the matching
 * Is...Field flag is set. ToString returns the name, so list and combo-box controls show the name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace JalroNia.VisualStudio.DataTools.Wizards
{
    #region Columns
    /// <summary>
    /// Column class contains all methods and properties related
    /// to the Column.
    /// </summary>
    class Column : ICloneable
    {
        internal string ColumnName;
        internal DataType ColumnDataType;
        internal uint Scale;
        internal uint Precision;
        internal uint Length;
        internal bool IsAllowNull;
        /// <summary>
        /// Clone copies this value, but Equals does not compare it.
        /// </summary>
        internal bool ExistingIsAllowNull;
        /// <summary>
        /// These three flags decide whether Length, Precision and Scale take part in Equals. When a
        /// flag is false on both columns, the matching value is ignored.
        /// </summary>
        internal bool IsLengthField;
        internal bool IsPrecisionField;
        internal bool IsScaleField;
        internal StateOfObject State;
        internal string DefaultValue;

        internal Column()
        {
            // Set the State of Object to New
            this.State = StateOfObject.New;
            // Starts empty rather than null. Equals never looks at the default value.
            DefaultValue = string.Empty;
        }

        /// <summary>
        /// Copies every field, one by one. Cloning a column therefore also keeps its State.
        /// </summary>
        private Column(Column source)
        {
            ColumnName = source.ColumnName;
            ColumnDataType = source.ColumnDataType;
            DefaultValue = source.DefaultValue;
            ExistingIsAllowNull = source.ExistingIsAllowNull;
            IsAllowNull = source.IsAllowNull;
            IsLengthField = source.IsLengthField;
            IsPrecisionField = source.IsPrecisionField;
            IsScaleField = source.IsScaleField;
            Length = source.Length;
            Precision = source.Precision;
            Scale = source.Scale;
            State = source.State;
        }

        /// <summary>
        /// Reads and writes the same ColumnName field, under a public property name.
        /// </summary>
        public string ComboBoxColumnName
        {
            get { return this.ColumnName; }
            set { this.ColumnName = value; }
        }

        public override string ToString()
        {
            return this.ColumnName;
        }

        public object Clone()
        {
            return new Column(this);
        }

        /// <summary>
        /// Example: two columns both have IsLengthField false, and their Length is 10 and 20. They
        /// are still equal if name, type and IsAllowNull match. If only one has IsLengthField true,
        /// the result is false. DefaultValue, State and ExistingIsAllowNull never affect the
        /// result.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null && obj is Column)
            {
                Column col = (Column)obj;
                // Check for Length
                if (this.IsLengthField == col.IsLengthField)
                {
                    if ((this.IsLengthField) && (this.Length != col.Length))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

                // Check for Precision
                if (this.IsPrecisionField == col.IsPrecisionField)
                {
                    if ((this.IsPrecisionField) && (this.Precision != col.Precision))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

                // Check for Scale
                if (this.IsScaleField == col.IsScaleField)
                {
                    if ((this.IsScaleField) && (this.Scale != col.Scale))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

                // check for other properties
                if (this.ColumnName.Equals(col.ColumnName)
                    && this.ColumnDataType.Equals(col.ColumnDataType)
                    && (this.IsAllowNull == col.IsAllowNull))
                {
                    return true;
                }
            }

            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    } 
    #endregion

    #region Primary Key
    /// <summary>
    /// This class is used to create the primary key
    /// in the CreateTable operation
    /// </summary>
    class PrimaryKey
    {
        internal string PrimaryKeyName;
        /// <summary>
        /// Holds Column objects, not strings, even though the field is named ColumnNames.
        /// </summary>
        internal List<Column> ColumnNames;
        internal StateOfObject State;

        //Constructor
        internal PrimaryKey()
        {
            //Set the State of Object to New
            State = StateOfObject.New;
            // Created empty, so callers can add columns without a null check.
            ColumnNames = new List<Column>();
        }

        public override string ToString()
        {
            return this.PrimaryKeyName;
        }
    }
    #endregion
    
    #region Unique Key
    /// <summary>
    /// This class is used to create the unique key
    /// in the CreateTable operation
    /// </summary>
    class UniqueKey
    {
        internal string UniqueKeyName;
        internal List<Column> ColumnNames;
        internal StateOfObject State;

        //Constructor
        internal UniqueKey()
        {
            //Set the State of Object to New
            State = StateOfObject.New;
            ColumnNames = new List<Column>();
        }

        public override string ToString()
        {
            return this.UniqueKeyName;
        }
    }
    #endregion

    #region Foreign Key
    class ForeignKey
    {
        internal string ForeignKeyName;
        internal string TableSchemaName;
        internal string ReferencedTableName;
        /// <summary>
        /// Each entry links one column of this table to a column of ReferencedTableName.
        /// </summary>
        internal List<KeyMap> KeyMaps;
        internal StateOfObject State;

        internal ForeignKey()
        {
            this.State = StateOfObject.New;
            KeyMaps = new List<KeyMap>();
        }

        public override string ToString()
        {
            return this.ForeignKeyName;
        }
    }

    class KeyMap
    {
        /// <summary>
        /// Holds the full column definition. The two string fields beside it hold only the column
        /// names on each side.
        /// </summary>
        internal Column ForeignColumn;
        internal string ForeignKeyColumnName;
        internal string ParentKeyColumnName;

        public KeyMap()
        {
            // Starts as a new Column in the New state, so ForeignColumn is never null after
            // construction.
            ForeignColumn = new Column();
        }
    }
    #endregion
}
