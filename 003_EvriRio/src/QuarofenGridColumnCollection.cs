/*
 * Holds a typed, ordered list of grid columns and raises ListChanged on clear, insert, remove and
 * replace, as well as whenever a contained column fires Changed. It subscribes to a column's
 * Changed event when the column enters through insert or set, and unsubscribes on remove or set.
 * StretchToWidth stores pixel offsets and widths on the visible columns. GetFrozenRuntimeWidth,
 * GetUnfrozenRuntimeWidth and IndexOfMouseX read those stored values, so it must run after columns
 * or the viewport change. The visibility navigation helpers return -1 when no visible column is
 * found.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace EvriRio
{
	/// <summary>
	/// Συλλογή κελιών μίας στήλης ενός πλέγματος
	/// </summary>
	public class QuarofenGridColumnCollection : CollectionBase
	{
		/// <summary>
		/// Διεύθυνση κελιού ανά ευρετήριο
		/// </summary>
		public QuarofenGridColumn this[int index]
		{
			get { return (QuarofenGridColumn)this.List[index]; }
		}

		/// <summary>
		/// Προσθήκη νέου κελιού
		/// </summary>
		/// <param name="column">Το κελί</param>
		public void Add(QuarofenGridColumn column)
		{
			this.List.Add(column);
		}

		/// <summary>
		/// Προσθήκη μίας ομάδας κελιών
		/// </summary>
		/// <param name="collection">Η συλλογή κελιών προς προσθήκη</param>
		public void AddRange(QuarofenGridColumnCollection collection)
		{
			// Each column goes through Add, so ListChanged fires once per added column rather than
			// once for the whole range.
			foreach (QuarofenGridColumn column in collection)
			{
				this.Add(column);
			}
		}

		/// <summary>
		/// Ευρετήριο ενός κελιού
		/// </summary>
		/// <param name="column">Το κελί</param>
		/// <returns>Το ευρετήριο του συλλογής</returns>
		public int IndexOf(QuarofenGridColumn column)
		{
			return List.IndexOf(column);
		}

		/// <summary>
		/// Sees if the collection contains the indicated object.
		/// </summary>
		/// <param name="column">Desired QuarofenGridColumn object.</param>
		/// <returns></returns>
		public bool Contains(QuarofenGridColumn column)
		{
			return this.List.Contains(column);
		}

		/// <summary>
		/// Remove the indicated QuarofenGridColumn from the collection.
		/// </summary>
		/// <param name="column"></param>
		public void Remove(QuarofenGridColumn column)
		{
			this.List.Remove(column);
		}

		/// <summary>
		/// Insert the indicated QuarofenGridColumn into the collection
		/// at the designated index.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="column"></param>
		public void Insert(int index, QuarofenGridColumn column)
		{
			this.List.Insert(index, column);
		}

		/// <summary>
		/// Raised with the collection as its only argument; listeners are not told which column or
		/// operation caused it.
		/// </summary>
		public event QuarofenGridColumnListChangedEventHandler ListChanged;

		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			onListChanged();
		}

		/// <summary>
		/// Hooks the new column's Changed event so that edits to a column surface as ListChanged on
		/// the collection.
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			((QuarofenGridColumn)value).Changed += modelGridColumn_Changed;
			onListChanged();
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			((QuarofenGridColumn)value).Changed -= modelGridColumn_Changed;
			onListChanged();
		}

		/// <summary>
		/// On replacement, the old column's handler is detached before the new one is attached, so
		/// the old column no longer triggers ListChanged.
		/// </summary>
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			((QuarofenGridColumn)oldValue).Changed -= modelGridColumn_Changed;
			((QuarofenGridColumn)newValue).Changed += modelGridColumn_Changed;
			onListChanged();
		}

		/// <summary>
		/// Virtual so subclasses can react before or instead of notifying; the null check covers
		/// the case of no subscribers.
		/// </summary>
		protected virtual void onListChanged()
		{
			if (ListChanged != null)
				ListChanged(this);
		}

		private void modelGridColumn_Changed(object sender, EventArgs e)
		{
			onListChanged();
		}

		/// <summary>
		/// Υπολογίζει το μεγαλύτερο ύψος επικεφαλίδας στηλών από γραμμές κειμένου
		/// </summary>
		/// <returns></returns>
		public int GetCaptionHeightLines()
		{
			// Lines are split on CRLF only, so a caption without CRLF counts as one line; an empty
			// collection returns 0.
			int maxLines = 0;
			foreach (QuarofenGridColumn col in this)
			{
				string[] lines = col.Caption.Split(new string[] { "\r\n" }, StringSplitOptions.None);
				maxLines = Math.Max(maxLines, lines.Length);
			}
			return maxLines;
		}

		/// <summary>
		/// Sums the typical widths of visible columns. If the viewport is not wider, columns keep
		/// their typical widths, laid out left to right. Otherwise every width is scaled up by
		/// viewport/typical and truncated, and the pixels lost to truncation go to the column at
		/// the last index. Example: typical widths 100 and 50 with viewport 400 give scale 2.67 and
		/// widths 266 and 133; the total is 399, so 1 pixel goes to the last column. Hidden columns
		/// keep whatever runtime values they had.
		/// </summary>
		public void StretchToWidth(int viewportWidth, int charWidth)
		{
			int typicalWidth = 0;
			foreach (QuarofenGridColumn col in this)
			{
				if (col.Visible)
				{
					typicalWidth += getTypicalColumnWidth(col, charWidth);
				}
			}
			if (viewportWidth <= typicalWidth)
			{
				int offset = 0;
				foreach (QuarofenGridColumn col in this)
				{
					if (col.Visible)
					{
						col.RunTime_OffsetPixels = offset;
						col.RunTime_WidthPixels = getTypicalColumnWidth(col, charWidth);
						offset += col.RunTime_WidthPixels;
					}
				}
			}
			else
			{
				float scale = (float)viewportWidth / (float)typicalWidth;
				int totalWidth = 0;
				int offset = 0;
				foreach (QuarofenGridColumn col in this)
				{
					if (col.Visible)
					{
						col.RunTime_OffsetPixels = offset;
						col.RunTime_WidthPixels = (int)(getTypicalColumnWidth(col, charWidth) * scale);
						offset += col.RunTime_WidthPixels;
						totalWidth += col.RunTime_WidthPixels;
					}
				}
				if (totalWidth < viewportWidth && this.Count > 0)
				{
					int extra = viewportWidth - totalWidth;
					this[this.Count - 1].RunTime_WidthPixels += extra;
				}
			}
		}

		/// <summary>
		/// Width is in characters; narrow columns get proportionally more padding. Example with
		/// charWidth 7: Width 10 gives 70 + 7 = 77, and Width 1 gives 7 + (int)14.7 = 21.
		/// </summary>
		private int getTypicalColumnWidth(QuarofenGridColumn col, int charWidth)
		{
			double extraCharsFactor;
			if (col.Width <= 1)
				extraCharsFactor = 2.1;
			else if (col.Width < 4)
				extraCharsFactor = 1.7;
			else
				extraCharsFactor = 1.0;
			return (col.Width * charWidth) + (int)(extraCharsFactor * (double)charWidth);
		}

		/// <summary>
		/// Sums stored widths of visible columns among the first frozenColumns; frozenColumns must
		/// not exceed Count, or the indexer throws.
		/// </summary>
		public int GetFrozenRuntimeWidth(int frozenColumns)
		{
			int width = 0;
			for (int i = 0; i < frozenColumns; i++)
			{
				if (this[i].Visible)
					width += this[i].RunTime_WidthPixels;
			}
			return width;
		}

		/// <summary>
		/// Counterpart for the scrolling part: visible columns from index frozenColumns to the end.
		/// </summary>
		public int GetUnfrozenRuntimeWidth(int frozenColumns)
		{
			int width = 0;
			for (int i = frozenColumns; i < this.Count; i++)
			{
				if (this[i].Visible)
					width += this[i].RunTime_WidthPixels;
			}
			return width;
		}

		/// <summary>
		/// Determines which column (in relative coords) a mouse click has occured on.
		/// </summary>
		/// <param name="mouseX">pixels</param>
		/// <param name="frozenColumns"></param>
		/// <param name="viewportOffset">pixels</param>
		/// <returns></returns>
		public int IndexOfMouseX(int mouseX, int frozenColumns, int viewportOffset)
		{
			// Frozen columns do not scroll, so mouseX is compared with their stored offsets
			// unchanged. Both bounds are inclusive, so a pixel on a shared border matches the
			// earlier column.
			for (int i = 0; i < frozenColumns; i++)
			{
				QuarofenGridColumn column = this[i];
				if (column.Visible &&
					mouseX >= column.RunTime_OffsetPixels &&
					mouseX <= column.RunTime_OffsetPixels + column.RunTime_WidthPixels)
				{
					return i;
				}
			}
			// Scrolling columns are shifted left by viewportOffset. Example: offset 300, width 80
			// and viewportOffset 250 cover mouseX 50 to 130.
			for (int i = frozenColumns; i < this.Count; i++)
			{
				QuarofenGridColumn column = this[i];
				if (column.Visible &&
					mouseX >= column.RunTime_OffsetPixels - viewportOffset &&
					mouseX <= column.RunTime_OffsetPixels - viewportOffset + column.RunTime_WidthPixels)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// The four helpers below scan by index and skip hidden columns.
		/// </summary>
		public int GetFirstVisible()
		{
			for (int i = 0; i < this.Count; i++)
			{
				if (this[i].Visible)
					return i;
			}
			return -1;
		}

		public int GetLastVisible()
		{
			for (int i = this.Count - 1; i >= 0; i--)
			{
				if (this[i].Visible)
					return i;
			}
			return -1;
		}
		/// <summary>
		/// Starts at current + 1, so passing -1 finds the first visible column.
		/// </summary>
		public int GetNextVisible(int current)
		{
			for (int i = current + 1; i < this.Count; i++)
			{
				if (this[i].Visible)
					return i;
			}
			return -1;
		}
		public int GetPrevVisible(int current)
		{
			for (int i = current - 1; i >= 0; i--)
			{
				if (this[i].Visible)
					return i;
			}
			return -1;
		}
	}
}
