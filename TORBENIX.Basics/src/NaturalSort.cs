using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TORBENIX.Basics
{
	/// <summary>
	/// Sort a ListViewItemCollection using Listview Row-Objects and "Natural Sort"
	/// </summary>
	public class NaturalSort : IComparer<object>
	{
		#region member variables

		string sortColumn;
		System.Text.RegularExpressions.Regex tokenize;

		#endregion

		#region constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="NaturalSort"/> class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public NaturalSort()
		{
			// default sort column
			sortColumn = "Filename";

			// format: abc_123x
			// match  = abc
			//          _
			//          123
			//             x
			tokenize = new Regex(@"([^\d]*)([\d]*)([^\d]{0,1}).*");
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NaturalSort"/> class.
		/// </summary>
		/// <param name="newSortColumn">The new sort column.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public NaturalSort(string newSortColumn)
			: this()
		{
			// The key must match a column name of the ListView sub items, or Compare throws.
			sortColumn = newSortColumn;
		}

		#endregion

		#region public methods

		/// <summary>
		/// Compares the specified object.
		/// </summary>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int Compare(object x, object y)
		{
			// Declare strings for comparison
			string a;
			string b;

			// check that each object is actually a ListViewItem
			if (!(x.GetType().ToString().Contains("ListViewItem")))
				return 0;
			// Objects that are not list items compare as equal, so their relative order is left to
			// the sort routine.
			if (!(y.GetType().ToString().Contains("ListViewItem")))
				return 0;

			// Cast the objects back to ListViewItems
			ListViewItem itemx = (ListViewItem)x;
			ListViewItem itemy = (ListViewItem)y;

			// cast the values to Strings if objects are not directory
			if (itemx.Tag == null || !(itemx.Tag is TreeViewItemTag.FilebrowserRowTag))
				a = (itemx.SubItems[sortColumn].Text);
			else
				a = (itemx.Text);

			// Directories compare by item text; files compare by the text of the sort column,
			// which throws if the column key is missing.
			if (itemy.Tag == null || !(itemy.Tag is TreeViewItemTag.FilebrowserRowTag))
				b = (itemy.SubItems[sortColumn].Text);
			else
				b = ((ListViewItem)y).Text;

			// if both items are directories return string comparison result
			if ((itemx.Tag != null && itemx.Tag is TreeViewItemTag.FilebrowserRowTag) &&
				(itemy.Tag != null && itemy.Tag is TreeViewItemTag.FilebrowserRowTag))
			{
				// For two directories sorted by any column other than "Type", the names are
				// compared in the list's current order.
				if (sortColumn != "Type")
				{
					if (itemx.ListView.Sorting == SortOrder.Ascending)
						return CompareToken(a.ToUpper(), b.ToUpper());
					else
						return CompareToken(b.ToUpper(), a.ToUpper());
				}
				else
				{
					// For "Type" the sort order is flipped only while comparing and then restored,
					// so directories end up in the opposite order to the files.
					SortOrder oldOrder = itemx.ListView.Sorting;
					if (oldOrder == SortOrder.Ascending)
						itemx.ListView.Sorting = SortOrder.Descending;
					else
						itemx.ListView.Sorting = SortOrder.Ascending;
					int reval = 0;
					if (itemx.ListView.Sorting == SortOrder.Ascending)
						reval = CompareToken(a.ToUpper(), b.ToUpper());
					else
						reval = CompareToken(b.ToUpper(), a.ToUpper());
					itemx.ListView.Sorting = oldOrder;
					return reval;
				}
			}

			// if x is a directory return -1
			if (itemx.Tag is TreeViewItemTag.FilebrowserRowTag)
				return -1;

			// if y is a directory return 1
			if (itemy.Tag is TreeViewItemTag.FilebrowserRowTag)
				return 1;

			// return string comparison result if order is Ascending
			if (itemx.ListView.Sorting == SortOrder.Ascending)
				return CompareToken(a.ToUpper(), b.ToUpper());
			else
				return CompareToken(b.ToUpper(), a.ToUpper());
		}

		#endregion

		/// <summary>
		/// Compares the token.
		/// </summary>
		/// <param name="a">A.</param>
		/// <param name="b">The b.</param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int CompareToken(string a, string b)
		{
			// first fill empty strings
			if (a.Length == 0)
				return b.Length == 0 ? 0 : 1;
			// Empty strings sort after non-empty ones, e.g. ("", "A") gives 1 and ("A", "") gives
			// -1.
			if (b.Length == 0)
				return -1;

			// use only main comparison
			return a.CompareTo(b);
		}
	}
}
