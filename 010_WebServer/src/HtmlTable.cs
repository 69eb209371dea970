using System.Text;
using System.Collections.Generic;

namespace WebServer
{
	/// <summary>
	/// Helper class, to ease the creation of HTML tables
	/// </summary>
	class HtmlTable
	{
		/// <summary>
		/// Internal representation of a HTML row
		/// </summary>
		private class HtmlTableRow
		{
			// Each HTML cell is just a string somewhat formatted already
			private List<string> cells = new List<string>();
			public List<string> Cells
			{
				get { return cells; }
			}

			// Renders this row of the table
			public void Render(StringBuilder sb, bool odd)
			{
				sb.Append ("\t");
				// Rows alternate class "odd" and "even", starting with "odd" for the first row.
				string rowClass = odd ? "odd" : "even";
				sb.Append("<tr class=\"" + rowClass + "\">");
				foreach(string cell in cells)
				{
					sb.Append(cell);
				}
				sb.Append("</tr>");
				sb.Append("\r\n");
			}
		}

		/// <summary>
		/// Private representation of table
		/// </summary>
		private List<HtmlTableRow> rows = new List<WebServer.HtmlTable.HtmlTableRow> ();

		/// <summary>
		/// Adds one blank cell
		/// </summary>
		public void Add ()
		{
			// A non-breaking space keeps an empty cell from collapsing in the browser.
			Add ("&nbsp;");
		}

		/// <summary>
		/// Adds a single cell, and specifies only the content of the cell to create
		/// </summary>
		/// <param name="cell">Text content of the cell</param>
		public void Add (string cell)
		{
			// 'l' produces no align attribute, so left alignment comes from the browser default.
			Add (cell, 'l', false, 0);
		}

		/// <summary>
		/// Same as above, but should be used when there's a need to specify cell width
		/// as a percentage value
		/// </summary>
		/// <param name="cell">Text content of cell to create</param>
		/// <param name="width_percent">Width of cell in percentage. One should always use 100% for single celled HTML tables</param>
		public void Add (string cell, int width_percent)
		{
			Add (cell, 'l', false, width_percent);
		}

		// Same as above - but should be used when one needs to specify whether or not the content of the
		// cell should be rendered with a bold style.
		public void Add (string cell, bool bold)
		{
			Add (cell, 'l', bold, 0);
		}

		// Same as above plus ability to additionally specify cell width
		public void Add (string cell, bool bold, int width_percent)
		{
			Add (cell, 'l', bold, width_percent);
		}

		// Same as above - should be used when one needs to specify HTML alignment of a cell by
		// using any of the "l"(eft), "r"(ight) and "c"(enter) values for cell alignment.
		public void Add (string cell, char align)
		{
			Add (cell, align, false, 0);
		}

		// As above, plus width
		public void Add (string cell, char align, int width_percent)
		{
			Add (cell, align, false, width_percent);
		}

		// As above, plus bold content
		public void Add (string cell, char align, bool bold)
		{
			Add (cell, align, bold, 0);
		}

		/// <summary>
		/// One way of generating HTML to add single cell.
		/// </summary>
		/// <param name="cell">Text content of cell to add</param>
		/// <param name="align">One of the characters 'l', 'r' or 'c' (either case)</param>
		/// <param name="bold">Whether or not the text content should be rendered bold</param>
		/// <param name="width_percent">Optional, specify width of cell as a percentage - like 45 or something.</param>
		public void Add (string cell, char align, bool bold, int width_percent)
		{
			Add (cell, align, bold, width_percent, 1);
		}

		public void Add (string cell, char align, bool bold, int width_percent, int colspan)
		{
			string starttag = string.Empty;
			string endtag = string.Empty;

			starttag = "<td";
			endtag = "</td>";

			// Only 'r'/'R' and 'c'/'C' are recognised. Any other character renders without an
			// align attribute.
			if (align == 'r' || align == 'R') {
				starttag += " align=\"right\"";
			} else if (align == 'c' || align == 'C') {
				starttag += " align=\"center\"";
			}
            
			starttag += " valign=\"top\"";

			// A width of 0 or less leaves out the width attribute. For example, 25 renders
			// width="25%".
			if (width_percent > 0) {
				starttag += " width=\"" + width_percent + "%\"";
			}
			// A colspan of 1 or less leaves out the attribute, so the plain overloads render
			// single cells.
			if (colspan > 1) {
				starttag += " colspan=\"" + colspan + "\"";
			}
			starttag += ">";

			// The bold tags sit inside the cell, so they close in the order </b></td>.
			if (bold) {
				starttag += "<b>";
				endtag = "</b>" + endtag;
			}

			// A cell added before any NewRow creates the first row implicitly. Without NewRow
			// calls, all cells land in one row.
			if (rows.Count == 0)
				rows.Add (new HtmlTableRow ());

			rows [rows.Count - 1].Cells.Add (starttag + cell + endtag);
		}

		// Creates a new row
		public void NewRow ()
		{
			rows.Add (new HtmlTableRow ());
		}

		/// <summary>
		/// Call when you're done configuring, so the table can be rendered - but without an associated CSS className - see overload for specifying CSS class.
		/// </summary>
		/// <returns>HTML code for table that need to be rendered to output stream</returns>
		public string Render ()
		{
			return Render(null);
		}

		/// <summary>
		/// see above - but can specify a CSS className for the table
		/// </summary>
		/// <returns>HTML code for table that need to be rendered to output stream</returns>
		public string Render (string className)
		{
			StringBuilder sb = new StringBuilder ();

			sb.Append ("<table");
			// A null or empty className leaves out the class attribute.
			if (className != null && className.Length > 0)
				sb.Append (" class=\"" + className + "\"");
			sb.Append (">");
			sb.Append ("\r\n");

			bool odd = true;
			foreach (HtmlTableRow row in rows) {
				row.Render (sb, odd);
				odd = !odd;
			}

			sb.Append ("</table>");
			sb.Append ("\r\n");
			return sb.ToString ();
		}
	}
}
