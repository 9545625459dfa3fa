/*
 * Windows Forms helpers for editing rows in a DataGrid. A ComboBox subclass drops key-up messages
 * and reads an item's value or display text by briefly selecting that item. A column style paints
 * text supplied by an event handler instead of the bound value. BindingList wraps an ArrayList and
 * implements IBindingList, raising ListChanged on each change and acting as its own IComparer.
 * ApplySort stores the property and direction and then calls ArrayList.Sort, which calls back into
 * Compare.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace JalroNia.VisualStudio.DataTools.Wizards
{
  public class DataGridComboBox : ComboBox
  {
    /// <summary>
    /// Windows message number for a key release.
    /// </summary>
    const int WM_KEYUP = 257;

    protected override void WndProc(ref Message message)
    {
      // We don't want the WM_KEYUP because it selects the item if 
      // the keyboard is used. So, we skip it.
      if (message.Msg == WM_KEYUP)
        return;
      base.WndProc(ref message);
    }

    /// <summary>
    /// Reads the ValueMember value of the item at a particular index.
    /// </summary>
    public string GetValueText(int index)
    {
      if (index < 0 && index >= Items.Count)
        throw new IndexOutOfRangeException("Invalid index.");

      string text = string.Empty;
      int previousIndex = -1;

      try
      {
        // BeginUpdate suspends redrawing while the selection is moved and put back, and the
        // finally block always calls EndUpdate. Selection-change handlers still see each temporary
        // change.
        this.BeginUpdate();

        previousIndex = this.SelectedIndex;
        this.SelectedIndex = index;
        // SelectedValue is the ValueMember of the selected item; any failure is swallowed and the
        // empty string is returned.
        text = this.SelectedValue.ToString();
        this.SelectedIndex = previousIndex;
      }
      catch { }
      finally
      {
        this.EndUpdate();
      }
      return text;
    }

    /// <summary>
    /// The text is read by reflection from a property named by DisplayMember on the item's runtime
    /// type, called with no index arguments. On any failure it returns the value text of item 0.
    /// </summary>
    public string GetDisplayText(int index)
    {
      if (index < 0 && index >= Items.Count)
        throw new IndexOutOfRangeException("Invalid index.");

      string text = string.Empty;
      int previousIndex = -1;

      try
      {
        this.BeginUpdate();

        previousIndex = this.SelectedIndex;
        this.SelectedIndex = index;
        text = (this.SelectedItem.GetType().GetProperty(this.DisplayMember).
          GetValue(this.SelectedItem, new object[0])).ToString();
        this.SelectedIndex = previousIndex;
      }
      catch
      {
        return GetValueText(0);
      }
      finally
      {
        this.EndUpdate();
      }
      return text;
    }

    public string GetDisplayText(object value)
    {
      string text = string.Empty;
      int previousIndex = -1;

      try
      {
        this.BeginUpdate();

        previousIndex = this.SelectedIndex;
        // Selects by value rather than by index, and the finally block restores the previous index
        // even when the lookup or the read throws.
        this.SelectedValue = value;
        text = (this.SelectedItem.GetType().GetProperty(this.DisplayMember).
          GetValue(this.SelectedItem, new object[0])).ToString();
      }
      catch { }
      finally
      {
        this.SelectedIndex = previousIndex;
        this.EndUpdate();
      }
      return text;
    }
    /// <summary>
    /// The array is sized to Items.Count before the loop, so a failure partway leaves the rest
    /// null: with three items and a failure at item 1, the result is [text0, null, null].
    /// </summary>
    public string[] GetDisplayText()
    {
      string[] text = new string[this.Items.Count];

      int previousIndex = -1;

      try
      {
        this.BeginUpdate();

        previousIndex = this.SelectedIndex;
        for (int i = 0; i < this.Items.Count; i++)
        {
          this.SelectedIndex = i;
          text[i] = (this.SelectedItem.GetType().GetProperty(this.DisplayMember).
            GetValue(this.SelectedItem, new object[0])).ToString();
        }
      }
      catch { }
      finally
      {
        this.SelectedIndex = previousIndex;
        this.EndUpdate();
      }
      return text;
    }
  }

  /// <summary>
  /// Paints cells with text obtained from EventGetText subscribers. Abort and Edit do nothing and
  /// Commit always reports success, so cells are never edited in place.
  /// </summary>
  public class DataGridEventColumn : DataGridColumnStyle
  {
    public DataGridEventColumn()
    {
    }

    /// <summary>
    /// Backing delegate for EventGetText; it is null until a handler subscribes.
    /// </summary>
    private event DataGridEventColumnEvent eGetText;

    public event DataGridEventColumnEvent EventGetText
    {
      add
      {
        eGetText += value;
      }
      remove
      {
        eGetText -= value;
      }
    }

    /// <summary>
    /// With no subscriber, invoking the null delegate throws and the catch returns the empty
    /// string; exceptions from handlers also yield the empty string. With several subscribers, the
    /// last handler's return value is used.
    /// </summary>
    private string OnGetText(CurrencyManager rowSource, int rowNum, Object rowData)
    {
      try
      {
        return eGetText(rowSource, rowNum, rowData);
      }
      catch
      {
        return string.Empty;
      }
    }
    #region Abstract methods - must implement
    protected override void Abort(int rowNum)
    {
    }

    protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds,
      bool readOnly, string instantText, bool cellIsVisible)
    {
    }

    protected override bool Commit(CurrencyManager source, int rowNum)
    {
      return true; // Success
    }

    protected override int GetMinimumHeight()
    {
      return 2;
    }

    protected override int GetPreferredHeight(Graphics g, object val)
    {
      // Two pixels taller than the font, matching the 2-pixel offset applied in Paint.
      return FontHeight + 2;
    }

    protected override Size GetPreferredSize(Graphics g, object val)
    {
      return new Size(50, FontHeight + 2);
    }

    protected override void Paint(Graphics g, Rectangle bounds,
      CurrencyManager source, int rowNum)
    {
      // The shorter overload paints left-to-right.
      Paint(g, bounds, source, rowNum, false);
    }

    protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source,
      int rowNum, bool alignToRight)
    {
      // The raw bound value of the row is passed to the handler as rowData.
      string str = OnGetText(source, rowNum, GetColumnValueAtRow(source, rowNum));

      Brush backBrush = new SolidBrush(DataGridTableStyle.BackColor);
      Brush foreBrush = new SolidBrush(DataGridTableStyle.ForeColor);
      Rectangle rect = bounds;

      StringFormat format = new StringFormat();
      // Selected rows take the table style's selection colours instead of its normal colours.
      if (DataGridTableStyle.DataGrid.IsSelected(rowNum))
      {
        backBrush = new SolidBrush(DataGridTableStyle.SelectionBackColor);
        foreBrush = new SolidBrush(DataGridTableStyle.SelectionForeColor);
      }

      if (alignToRight)
        format.FormatFlags = StringFormatFlags.DirectionRightToLeft;

      // Maps the column's HorizontalAlignment onto the equivalent StringAlignment.
      switch (this.Alignment)
      {
        case HorizontalAlignment.Left:
          format.Alignment = StringAlignment.Near;
          break;

        case HorizontalAlignment.Right:
          format.Alignment = StringAlignment.Far;
          break;

        case HorizontalAlignment.Center:
          format.Alignment = StringAlignment.Center;
          break;
      }
      format.FormatFlags = StringFormatFlags.NoWrap;
      g.FillRectangle(backBrush, rect);

      // The text starts 2 pixels below the cell top: for bounds 20 high, the text rectangle begins
      // at y + 2 and is 18 high.
      rect.Offset(0, 2);
      rect.Height -= 2;
      g.DrawString(str, DataGridTableStyle.DataGrid.Font, foreBrush, rect, format);
      format.Dispose();
    }
    #endregion
  }

  public class BindingList : IBindingList, IComparer
  {
    /// <summary>
    /// Item storage; every IList and ICollection member delegates to it.
    /// </summary>
    private ArrayList list = new ArrayList();
    /// <summary>
    /// Maps a property name to the IComparer that Compare uses for that property.
    /// </summary>
    private Hashtable comparers = new Hashtable();
    private DataGrid datagrid;
    private event ListChangedEventHandler eListChanged;
    /// <summary>
    /// Null means unsorted, which IsSorted reports.
    /// </summary>
    private PropertyDescriptor sortProperty;
    private ListSortDirection sortDirection;
    /// <summary>
    /// Prototype whose Clone supplies each row created by AddNew.
    /// </summary>
    private ICloneable addNewClone;

    public BindingList(DataGrid datagrid, ICloneable addNewClone)
    {
      this.datagrid = datagrid;
      this.addNewClone = addNewClone;
    }

    public BindingList(DataGrid datagrid, ICloneable addNewClone,
      ICollection collection)
    {
      this.datagrid = datagrid;
      this.addNewClone = addNewClone;
      this.list.AddRange(collection);
    }

    /// <summary>
    /// Replaces any comparer already registered under the name; a null comparer only removes the
    /// existing entry.
    /// </summary>
    public void SetComparer(IComparer comparer, string propertyName)
    {
      if (this.comparers.ContainsKey(propertyName))
        this.comparers.Remove(propertyName);

      if (comparer != null)
        this.comparers.Add(propertyName, comparer);
    }

    public event ListChangedEventHandler ListChanged
    {
      add
      {
        eListChanged += value;
      }
      remove
      {
        eListChanged -= value;
      }
    }

    /// <summary>
    /// Handler exceptions are swallowed, but one that throws stops the remaining subscribers of the
    /// multicast delegate from being called.
    /// </summary>
    private void OnListChanged(ListChangedEventArgs e)
    {
      try
      {
        if (this.eListChanged != null)
          this.eListChanged(this, e);
      }
      catch { } //Eat the exception when updating the callers.
    }

    /// <summary>
    /// Only records the property as the sort key; the items are not reordered and no event is
    /// raised.
    /// </summary>
    public void AddIndex(PropertyDescriptor property)
    {
      sortProperty = property;
      sortDirection = ListSortDirection.Ascending;
    }

    public void RemoveIndex(PropertyDescriptor property)
    {
      sortProperty = null;
      sortDirection = ListSortDirection.Ascending;
    }

    #region IBindingList Members
    public bool AllowNew
    {
      get
      {
        return true;
      }
    }

    public bool AllowEdit
    {
      get
      {
        return true;
      }
    }

    public bool AllowRemove
    {
      get
      {
        return true;
      }
    }

    public bool SupportsSorting
    {
      get
      {
        return true;
      }
    }

    public bool SupportsSearching
    {
      get
      {
        return true;
      }
    }

    public bool SupportsChangeNotification
    {
      get
      {
        return true;
      }
    }

    public bool IsSorted
    {
      get
      {
        return sortProperty != null;
      }
    }

    public PropertyDescriptor SortProperty
    {
      get
      {
        return sortProperty;
      }
    }

    public ListSortDirection SortDirection
    {
      get
      {
        return sortDirection;
      }
    }

    /// <summary>
    /// The items are sorted in place through Compare, and a Reset is raised because any position
    /// may have changed.
    /// </summary>
    public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
    {
      sortProperty = property;
      sortDirection = direction;

      this.list.Sort(this);
      OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
    }

    /// <summary>
    /// Clears the sort state but keeps the current item order; listeners still receive a Reset.
    /// </summary>
    public void RemoveSort()
    {
      sortProperty = null;
      sortDirection = ListSortDirection.Ascending;

      OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
    }

    /// <summary>
    /// Matching compares the given property's value on each item with key. Returns the first
    /// matching index, or -1.
    /// </summary>
    public int Find(PropertyDescriptor property, Object key)
    {
      // Object.Equals treats null on either side, so a null key matches items whose property value
      // is null.
      foreach (object o in this.list)
      {
        if (Object.Equals(property.GetValue(o), key))
          return this.list.IndexOf(o);
      }
      return -1;
    }

    /// <summary>
    /// Clears the sort state because the new item is appended at the end rather than at its sorted
    /// position.
    /// </summary>
    public Object AddNew()
    {
      this.sortProperty = null;
      this.sortDirection = ListSortDirection.Ascending;

      Object result = this.addNewClone.Clone();
      int index = this.list.Add(result);
      OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));

      // For items that are not IEditableObject, a PropertyDescriptorChanged event is raised after
      // ItemAdded. The grid's current cell is saved before it and set back afterwards, undoing any
      // move the grid makes while handling the event.
      if (result is IEditableObject == false)
      {
        DataGridCell dataGridCell = datagrid.CurrentCell;
        OnListChanged(new ListChangedEventArgs(
          ListChangedType.PropertyDescriptorChanged, -1));
        datagrid.CurrentCell = dataGridCell;
      }

      return result;
    }
    #endregion

    #region IList Members
    public bool IsReadOnly
    {
      get
      {
        return this.list.IsReadOnly;
      }
    }

    public bool IsFixedSize
    {
      get
      {
        return this.list.IsFixedSize;
      }
    }

    public void Clear()
    {
      this.list.Clear();
      OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
    }

    public bool Contains(object value)
    {
      return this.list.Contains(value);
    }

    public int IndexOf(object value)
    {
      return this.list.IndexOf(value);
    }

    public object this[int index]
    {
      get
      {
        return this.list[index];
      }
      set
      {
        // Replacing an item raises ItemChanged at its index.
        this.list[index] = value;
        OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index));
      }
    }

    public int Add(object value)
    {
      int index = list.Add(value);
      OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
      return index;
    }

    public void AddRange(ICollection c)
    {
      // A range raises one Reset rather than an ItemAdded event for each item.
      this.list.AddRange(c);
      OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
    }

    public void Insert(int index, object value)
    {
      this.list.Insert(index, value);
      OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
    }

    public void Remove(object value)
    {
      // The index is taken before removal so the ItemDeleted event can report where the item was;
      // an absent value raises nothing.
      int index = this.list.IndexOf(value);
      if (index > -1)
      {
        this.list.Remove(value);
        OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
      }
    }

    public void RemoveAt(int index)
    {
      // ArrayList throws on an invalid index before any event is raised.
      this.list.RemoveAt(index);
      OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
    }
    #endregion

    #region ICollection Members
    public bool IsSynchronized
    {
      get
      {
        return this.list.IsSynchronized;
      }
    }

    public int Count
    {
      get
      {
        return list.Count;
      }
    }

    public void CopyTo(Array array, int index)
    {
      this.list.CopyTo(array, index);
    }

    public object SyncRoot
    {
      get
      {
        return this.list.SyncRoot;
      }
    }
    #endregion

    #region IEnumerable Members
    public IEnumerator GetEnumerator()
    {
      return this.list.GetEnumerator();
    }
    #endregion

    #region IComparer Members
    /// <summary>
    /// Null property values sort before non-null ones. Otherwise a comparer registered under the
    /// property's Name is used first, then IComparable on the first value, then a comparison of
    /// both ToString results. Descending negates the result: 3 against null gives 1, so descending
    /// gives -1 and the null moves after 3.
    /// </summary>
    public int Compare(Object x, Object y)
    {
      int result = 0;
      IComparer comparer;
      IComparable comparable;

      Object o1 = this.sortProperty.GetValue(x);
      Object o2 = this.sortProperty.GetValue(y);

      if (o1 == null && o2 == null)
        result = 0;
      else
      {
        if (o1 == null)
          result = -1;
        else
        {
          if (o2 == null)
            result = 1;
          else
          {
            if (this.comparers.ContainsKey(this.sortProperty.Name))
            {
              comparer = (IComparer)this.comparers[this.sortProperty.Name];
              result = comparer.Compare(o1, o2);
            }
            else
            {
              if (o1 is IComparable)
              {
                comparable = (IComparable)o1;
                result = comparable.CompareTo(o2);
              }
              else
              {
                // String.Compare with two arguments is culture-sensitive and case-sensitive.
                result = String.Compare(o1.ToString(), o2.ToString());
              }
            }
          }
        }
      }

      if (sortDirection == ListSortDirection.Descending)
        result = -result;

      return result;
    }
    #endregion
  }
}
