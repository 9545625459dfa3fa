using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

using JalroNia.SQLServer.Tds;
using MiviTra.Common;
using MiviTra.Parser;

namespace JalroNia.SQLServer
{
	internal sealed class BatchBuffer
	{
		internal const string RevisionTag = "$Revision:   1.10.4.0  $";
		private System.Globalization.CompareInfo compareInfo;
		private List<string> columnNames;
		internal readonly ColumnValue[] items;
		private Hashtable lookup;
		private int itemCount;
		private bool isDisposed;
		/// <summary>
		/// items is sized once, to capacity. SetItemCount must not exceed capacity, or DisposeItems
		/// will index out of range.
		/// </summary>
		internal BatchBuffer(int capacity)
		{
			items = new ColumnValue[capacity];
		}
		internal bool IsDisposed
		{
			get
			{
				return this.isDisposed;
			}
		}

		internal void SetItemCount(int count)
		{
			this.itemCount = count;
		}

		internal int ItemCount
		{
			get
			{
				return this.itemCount;
			}
		}

		internal List<string> ColumnNames
		{
			get
			{
				return columnNames;
			}
			set
			{
				columnNames = value;
			}
		}

		internal void DisposeItems()
		{
			if (!this.isDisposed)
			{
				// Only the first itemCount entries are disposed. isDisposed makes repeated calls
				// do nothing.
				for (int index = 0; index < this.itemCount; index++)
				{
					ColumnValue item = items[index];
					item.ad();
				}
				this.isDisposed = true;
			}
		}
	}
}
