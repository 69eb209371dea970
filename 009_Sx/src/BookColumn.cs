using System;
using System.Collections.Generic;
using System.Linq;
using EvriRio;

namespace Sx {
	/// <summary>
	/// Helper class for book columns
	/// </summary>
	public class BookColumn {

		private int width = 0;
		private int decimals = 0;
		/// <summary>
		/// Auxiliary columns never reach the period totals or the printed rows.
		/// </summary>
		public bool IsAuxiliary = false;

		/// <summary>
		/// Column total for the previous periods (Numeric columns only)
		/// </summary>
		private decimal previousTotal = 0;

		/// <summary>
		/// Column total for the reported period (Numeric columns only)
		/// </summary>
		private decimal periodTotal = 0;

		private string title = string.Empty;
		private List<string> headerLines = new List<string>();
		private string pic = string.Empty;
		public string PseudoFD = string.Empty;
		public string Categories = string.Empty;
		public string TaxCodes = string.Empty;
		public string Conditions = string.Empty;

		public BookColumn() { }

		/// <summary>
		/// Header columns are built this way. For example, pic "999999999999.99" gives width 15 and
		/// 2 decimals.
		/// </summary>
		public BookColumn(string title, string pic) {
			Title = title;
			Pic = pic;
		}

		public BookColumn(BookBaseRec bookRec) {
			Title = bookRec.Title;
			Pic = bookRec.Pic;
			IsAuxiliary = bookRec.IsAuxiliary;
			PseudoFD = bookRec.PseudoFD;
			Categories = bookRec.Categories;
			TaxCodes = bookRec.TaxCodes;
			Conditions = bookRec.Conditions;
		}

		public string Title {
			get { return title; }
			set {
				// Changing the title rewraps the header lines and recomputes the width. Setting
				// Pic later recomputes it again.
				title = value;
				wordWrapTitle(value);
				width = calculateWidth();
			}
		}
		public List<string> HeaderLines {
			get { return headerLines; }
		}

		public string Pic {
			get { return pic; }
			set {
				pic = value;
				width = calculateWidth();
				decimals = calculateDecimals();
			}
		}

		public int Width {
			get { return width; }
		}

		public int Decimals {
			get { return decimals; }
		}

		public bool IsNumeric {
			// A pic with '/' or '-' is treated as a date or code even when it has digits, so it
			// never gets totals.
			get { return Pic.Contains("9") && !Pic.Contains("/") && !Pic.Contains("-"); }
		}

		/// <summary>
		/// Splits the title so it can fit in smaller space
		/// </summary>
		/// <param name="title"></param>
		protected void wordWrapTitle(string title) {
			headerLines.Clear();
			int i = 0;
			while (i < title.Length) {
				int n = title.IndexOf(' ', i);
				if (n == -1) {
					headerLines.Add(title.Substring(i));
					return;
				}
				// This branch only triggers for a space at position 0. For a space later in the
				// title, Substring yields an empty header line.
				if (n == 0) {
					i++;
				} else {
					headerLines.Add(title.Substring(i, n - i));
					i = n + 1;
				}
			}
		}

		/// <summary>
		/// Calculates the width required to show this column as header.
		/// </summary>
		/// <returns></returns>
		private int calculateWidth() {
			int r = 0;
			foreach (string s in headerLines)
				r = Math.Max(r, s.Length);
			// The width is the longest header word or the pic, whichever is larger. For example,
			// title "Από μεταφορά" with a 15-character pic gives 15.
			r = Math.Max(r, pic.Length);
			return r;
		}

		/// <summary>
		/// Calculates the decimals for this column
		/// </summary>
		/// <returns></returns>
		private int calculateDecimals() {
			int r = 0;
			if (pic.Contains("9")) {
				// Counts the characters after the first '.', or failing that the first ','. For
				// example, "9,999.99" gives 2.
				if (pic.Contains('.'))
					r = pic.Length - pic.IndexOf('.') - 1;
				else if (pic.Contains(','))
					r = pic.Length - pic.IndexOf(',') - 1;
			}
			return r;
		}

		#region Total calculation interface

		/// <summary>
		/// Previous period total
		/// </summary>
		public decimal PreviousTotal { get { return previousTotal; }}

		/// <summary>
		/// Current period total
		/// </summary>
		public decimal PeriodTotal { get { return periodTotal; }}

		/// <summary>
		/// Reset this column totals to zero.
		/// The previous total can be seen as the "metafora" value.
		/// </summary>
		public void ResetTotal() {
			previousTotal = 0;
			periodTotal = 0;
		}

		/// <summary>
		/// Updates a total (for a period or metafora)
		/// </summary>
		/// <param name="value"></param>
		/// <param name="isPrevious">True if this is for previous period</param>
		public void UpdateTotal(decimal value, bool isPrevious = false) {
			// The two sums are kept apart so each can be printed alone and then added together.
			if (isPrevious)
				previousTotal += value;
			else
				periodTotal += value;
		}

		#endregion

	}

}
