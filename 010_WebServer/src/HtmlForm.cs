using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Text;

namespace WebServer
{
	/// <summary>
	/// Generic class for rendering a HTML form, i.e
	///	
	///     <form method="...method..." action="...action...">
	///     ...controls...
	///     </form>
	///     
	/// </summary>
	class HtmlForm
	{
		/// <summary>
		/// List of HtmlFormElementBase-derived objects this form contains
		/// </summary>
		protected List<HtmlFormElementBase> elements = new List<HtmlFormElementBase>();

		/// <summary>
		/// HTML method for this form - default is empty - set to "GET" or "POST" if you wish
		/// </summary>
		public string Method = string.Empty;

		/// <summary>
		/// HTML action for the form when submitted - default is empty, i.e. post back to this page
		/// </summary>
		public string Action = string.Empty;

        /// <summary>
        /// Flag for disabling jQuery Mobile Ajax for this form.
        /// </summary>
        public bool DisableJQMobileAjax = false;
        
        #region Add element to form

        /// <summary>
        /// Add a single-line text entry element to the form. The user can write values there
        /// which then will scatter from the form onto objects in the result view.
        /// 
        /// Optionally, the width in number of characters can be specified. You can use this even
        /// if you are using style="width:100%" for the control.
        /// </summary>
        /// <param name="caption">Value to display on the caption of the input control</param>
        /// <param name="varname">Variable name</param>
        /// <param name="width">Width in characters of the single-line text entry</param>
        public void Get(string caption, string varname, int width)
		{
			// Passes decimals -1 and no right alignment, so HtmlFormElementText.ScatterValue takes
			// its plain string branch.
			Get(caption, varname, width, false, -1);
		}

		/// <summary>
		/// Add a single-line text entry element to the form, same as above - but used when you need
		/// to specifiy number of decimal places for a numeric value, that the control should have.
		/// </summary>
		/// <param name="caption">Value to display on the caption of the input control</param>
		/// <param name="varname">Variable name</param>
		/// <param name="width">Width in characters of the single-line text entry</param>
		/// <param name="decimals">Number of decimal places to use for double values assigned to **value**</param>
		public void Get(string caption, string varname, int width, int decimals)
		{
			// Asking for decimals also turns on right alignment. Either setting makes ScatterValue
			// convert through decimal.
			Get(caption, varname, width, true, decimals);
		}

        /// <summary>
        /// Similar to above, however this call has ability to specify both decimal places,
        /// and alignment.
        /// </summary>
        /// <param name="caption">Value to display on the caption of the input control</param>
        /// <param name="varname">Variable name</param>
        /// <param name="width">Width in characters for input element</param>
        /// <param name="alignRight">True if you wish the text box alignment to the right</param>
        /// <param name="decimals">Number of decimal places to initiallya ssign to text box</param>
        public void Get(string caption, string varname, int width, bool alignRight, int decimals)
		{
			// Each call appends a new element. Visible elements become table rows in the order
			// they were added, so call order sets row order.
			HtmlFormElementText textval = new HtmlFormElementText();
			textval.Caption = caption;
			textval.Name = varname;
			textval.Size = width;
            textval.Decimals = decimals;
            textval.AlignRight = alignRight;
			elements.Add(textval);
		}

        /// <summary>
        /// Add a single-line text search-entry element to the form. The user can write values there
        /// which then will scatter from the form onto objects in the result view.
        /// </summary>
        /// <param name="caption">Value to display on the caption of the input control</param>
        /// <param name="varname">Variable name</param>
        public void Search(string caption, string varname)
        {
            // Size is not set and stays 0, so no size attribute is rendered. IsSearch takes
            // precedence over IsPassword when the input type is chosen.
            HtmlFormElementText textval = new HtmlFormElementText();
            textval.Caption = caption;
            textval.Name = varname;
            textval.IsSearch = true;
            elements.Add(textval);
        }

        /// <summary>
        /// Similar to %Get%
        /// </summary>
        /// <param name="caption"></param>
        /// <param name="varname"></param>
        /// <param name="width"></param>
        public void Show(string caption, string varname, int width)
		{
			// The argument order differs from Get: here decimals comes before alignRight.
			Show(caption, varname, width, -1, false);
		}

		/// <summary>
		/// Similar to %Get%, except the user shouldn't write anything here, it's only for showing information.
		/// Note that the generated control is disabled, so anything written there will not scatter onto any
		/// objects on the result view, even if the control has the same name.
		/// </summary>
		/// <param name="caption">Value to display on the caption of the input control</param>
		/// <param name="varname">Variable name</param>
		/// <param name="width">Width in characters of the single-line text entry</param>
		/// <param name="decimals">Number of decimal places to use for double values assigned to **value**</param>
		public void Show(string caption, string varname, int width, int decimals)
		{
			// As with Get, giving decimals also aligns the text right.
			Show(caption, varname, width, decimals, true);
		}

        /// <summary>
        /// Similar to %Get%, except the user shouldn't write anything here, it's only for showing information.
        /// Note that the generated control is disabled, so anything written there will not scatter onto any
        /// objects on the result view, even if the control has the same name.
        /// </summary>
        /// <param name="caption">Value to display on the caption of the input control</param>
        /// <param name="varname">Variable name</param>
        /// <param name="width">Width in characters of the single-line text entry</param>
        /// <param name="decimals">Number of decimal places to use for double values assigned to **value**</param>
        /// <param name="alignRight">Decimals -2 and alignRight false, means don't rather round to double value 2, just convert to string naturally</param>
        public void Show(string caption, string varname, int width, int decimals, bool alignRight)
        {
            HtmlFormElementText textval = new HtmlFormElementText();
            textval.Caption = caption;
            textval.Name = varname;
            textval.Size = width;
            textval.Decimals = decimals;
            // IsReadOnly renders as "disabled". Browsers do not submit disabled controls, so
            // GatherValues finds no request variable for this name and stores null under it.
            textval.IsReadOnly = true;
            textval.AlignRight = alignRight;
            elements.Add(textval);
        }

        /// <summary>
        /// Add a special invisible element to the form.
        /// </summary>
        /// <param name="name">Name of hidden element</param>
        public void Hidden(string name)
		{
			// An empty string rather than null, so the hidden input renders with value="".
			Hidden(name, string.Empty);
		}

		/// <summary>
		/// Add a special invisible element to the form - with an initial value
		/// </summary>
		/// <param name="name">Name of hidden element</param>
		public void Hidden(string name, string initial_value)
		{
			HtmlFormElementHidden hide = new HtmlFormElementHidden();
			hide.Name = name;
			hide.Value = initial_value;
			elements.Add(hide);
		}

        /// <summary>
        /// Add a password according to %Get%
        /// </summary>
        /// <param name="caption"></param>
        /// <param name="varname"></param>
        /// <param name="width"></param>
		public void Password(string caption, string varname, int width)
		{
			HtmlFormElementText textval = new HtmlFormElementText();
			textval.Caption = caption;
			textval.Name = varname;
			textval.Size = width;
			textval.IsPassword = true;
			elements.Add(textval);
		}

		/// <summary>
		/// Add a text area (multiline plain text element) to the form
		/// </summary>
		/// <param name="caption">Value to display on the caption of the input control</param>
		/// <param name="varname">Variable name</param>
		/// <param name="rows">Height in rows for the text area</param>
		public void TextArea(string caption, string varname, int rows)
		{
			HtmlFormElementTextArea textarea = new HtmlFormElementTextArea();
			textarea.Caption = caption;
			textarea.Name = varname;
			textarea.Rows = rows;
			elements.Add(textarea);
		}

        /// <summary>
        /// Add a dropdown select box.
        /// </summary>
        /// <param name="caption">Value to display on the caption of the input control</param>
        /// <param name="varname">Variable name</param>
        /// <param name="options">Data set needed for the display of the dropdown entries. Keys contains the Value, Values contains the displayed text.</param>
		public void Select(string caption, string varname, Dictionary<string, string> options)
		{
			// -1 is not above 1, so no size attribute is rendered and the control stays a
			// single-line dropdown.
			Select(caption, varname, options, -1);
		}

		/// <summary>
		/// Add a dropdown select box.
		/// </summary>
		/// <param name="caption">Value to display on the caption of the input control</param>
		/// <param name="varname">Variable name</param>
		/// <param name="options">Data set needed for the display of the dropdown entries. Keys contains the Value, Values contains the displayed text.</param>
		public void Select(string caption, string varname, Dictionary<string, string> options, int visibleRows)
		{
			HtmlFormElementSelect select = new HtmlFormElementSelect();
			select.Caption = caption;
			select.Name = varname;
			// The dictionary is stored by reference. Changes the caller makes to it before Render
			// appear in the rendered options.
			select.Options = options;
			select.VisibleRows = visibleRows;
			elements.Add(select);
		}

        /// <summary>
        /// Add a checkbox, which can be checked or not
        /// </summary>
        /// <param name="caption">Value to display on the caption of the input control</param>
        /// <param name="varname">Variable name</param>
		public void Checkbox(string caption, string varname)
		{
			HtmlFormElementCheckbox cb = new HtmlFormElementCheckbox();
			cb.Caption = caption;
			cb.Name = varname;
			elements.Add(cb);
		}

		/// <summary>
		/// Add a HTML ruler / horisontal line. Reason is that when you are using full-width forms,
		/// placing a horisontal ruler has other HTML tag parameters than if you are using ordinary forms.
		/// The ordinary form usually needs 2 columns, for rendering each control, while the wide-mode
		/// form usually needs only 1 column. That's why you have to sue this class method when you
		/// want a horisontal ruler, to get this correct.
		/// </summary>
		public void Line()
		{
			// A line has no Name, so GatherValues and ScatterValues skip it. ScatterErrors still
			// resets its ErrorMessage to empty.
			HtmlFormElementLine line = new HtmlFormElementLine();
			elements.Add(line);
		}

		/// <summary>
		/// Add a submit button to bottom of the form, which submits the form when hit.
		/// </summary>
		/// <param name="caption"></param>
		public void Submit(string caption)
		{
			HtmlFormElementButton submit = new HtmlFormElementButton();
            // Every button gets the fixed name "_submit_", so GatherValues always has a "_submit_"
            // entry. It holds the caption when the browser submitted the button, null otherwise.
            // Two Submit calls share the one key.
            submit.Name = "_submit_";
			submit.Caption = caption;
			elements.Add(submit);
		}
		#endregion

		/// <summary>
		/// All elements this form contains.
		/// </summary>
		public List<HtmlFormElementBase> Elements
		{
			// Returns the live list, so callers can add or remove elements after the Add methods.
			get { return elements; }
		}

		/// <summary>
		/// Call when you're done configuring your form - and want to render it
		/// </summary>
		/// <returns>HTML code for the form and its elements</returns>
		public string Render(bool wide_mode)
		{
			StringBuilder sb = new StringBuilder();
			
			sb.Append("<form");
			// An empty Method or Action leaves the attribute out, and the browser falls back to
			// GET and the current URL.
			if (Method.Length > 0)
			{
				sb.Append(" method=\"" + Method + "\"");
			}
			if (Action.Length > 0)
			{
				sb.Append(" action=\"" + Action + "\"");
			}
			sb.Append(">\r\n");

			// Dummy placeholders used whenever we call upon the Render() methods
			string caption_part = string.Empty;
			// Both strings are reused for every element. Every Render shown assigns both ref
			// parameters, so nothing carries over from the previous element.
			string control_part = string.Empty;

			// First, search through all generted form controls, and insert all the hidden form controls
			// on the outside of the big table, where they don't disturb anyone ;-)
			foreach(HtmlFormElementBase e in elements)
			{
				// First of two passes: hidden inputs always go before the table, outside it,
				// whatever order they were added in.
				if (e is HtmlFormElementHidden)
				{
					e.Render(false, ref caption_part, ref control_part);
					sb.Append(caption_part + control_part + "\r\n");
				}
			}

			// Then, gather all non-hidden elements into the HTML table
			HtmlTable table = new HtmlTable();
			foreach(HtmlFormElementBase e in elements)
			{
				if (!(e is HtmlFormElementHidden))
				{
					// One row per visible element. NewRow must come before Add, or the cells would
					// be appended to the previous element's row.
					table.NewRow();
					e.Render(wide_mode, ref caption_part, ref control_part);

					// If we're using "wide" format, then place some of the control in the caption part, and
					// some in the control part - and don't create any caption
					if (wide_mode)
					{
						string wide_mode_col = string.Empty;
						if (caption_part.Length > 0)
						{
							// In wide mode the caption sits above the control in one cell.
							// Elements with an empty caption (checkbox, button, line) get no
							// leading break.
							wide_mode_col += caption_part + "<br />";
						}
						wide_mode_col += control_part;
						table.Add(wide_mode_col);
					}
					else
					{
						// Special rendering for horisontal rulers, spanning both columns
						if (e is HtmlFormElementLine)
						{
							// colspan 2 lets the rule span both the caption and control columns. '
							// ' matches neither 'r' nor 'c', so the cell gets no align attribute.
							table.Add(control_part, ' ', false, 0, 2);
						}
						else
						{
							// Use two columns for each control, working on wide-mode gives the impression that
							// the width of the table is only 50%.
							table.Add(caption_part, 25);
							table.Add(control_part, 75);
						}
					}
				}
			}

			sb.Append(table.Render());

			sb.Append("</form>\r\n");

			return sb.ToString();
		}

		/// <summary>
		/// Gathers values from the HTTP request, from a GET query or a POST form alike.
		///
		/// Only gathers values from non-empty named controls.
		/// </summary> 
		/// <param name="request">The HTTP request</param>
		/// <returns>Table of gathered server side values</returns>
		public Hashtable GatherValues(ServerRequest request)
		{
			// Names missing from the request are stored as null rather than left out. Elements
			// sharing a name overwrite each other, and the last one wins.
			Hashtable htbl = new Hashtable();
			foreach(HtmlFormElementBase e in elements)
			{
				if (e.Name != null && e.Name.Length > 0)
				{
					string name = e.Name;
					
					object o = e.GatherValue (request.Variables);
					htbl[name] = o;
				}
			}
			return htbl;
		}

		/// <summary>
		/// Scatters some values onto the various elements of the form - based upon their ID attribute
		/// </summary>
		/// <param name="values">Table of values</param>
		public void ScatterValues(Hashtable values)
		{
			foreach(HtmlFormElementBase e in elements)
			{
				string name = e.Name;
				if (name != null && name.Length > 0)
				{
					// A Hashtable returns null for a missing key. Elements whose name is absent
					// from values are therefore scattered with null, which replaces any earlier
					// Value.
					object o = values[name];
					e.ScatterValue(o);
				}
			}
		}

		/// <summary>
		/// Scatters error-messages onto controls
		/// </summary>
		/// <param name="errorMessages"></param>
		public void ScatterErrors(Hashtable errorMessages)
		{
			foreach(HtmlFormElementBase e in elements)
			{
				string name = e.Name;
				// Every element's ErrorMessage is reset, including those without an entry, so
				// messages from an earlier pass do not remain. The null check keeps
				// Hashtable.ContainsKey from throwing on an unnamed element.
				string errorMessage = string.Empty;
				if (name != null && errorMessages.ContainsKey(name))
				{
					// The cast throws if a stored message is not a string.
					errorMessage = (string)errorMessages[name];
				}
				e.ErrorMessage = errorMessage;
			}
		}
	}
}
