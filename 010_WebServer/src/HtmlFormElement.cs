using System.Web;
using EvriRio;
using System.Collections.Generic;

namespace WebServer
{
	/// <summary>
	/// Base class inherited by all HTML4 form elements rendered by **HtmlForm** instances. This
	/// class because it implements most functionality that is not element specific - however you
	/// can choose to implement any specific form element in case you wish by overriding the virtual
	/// Render() method.
	/// </summary>
	class HtmlFormElementBase
	{
		/// <summary>
		/// Name of control - to use for gathering values during POST back.
		/// </summary>
		public string Name;

		/// <summary>
		/// Value of control - if ONLY containing text. Should only be used for gathering this after
		/// a postback of some sort has happened.
		/// </summary>
		public string Value;
		
		/// <summary>
		/// Caption of control - used when rendering the "normal" form layout, due to inserting the caption to
		/// the left in a separate cell, almost in any control will be displayed along with some caption.
		/// </summary>
		public string Caption;

		/// <summary>
		/// Whatever error message this control might have. This is caused by Scatter() for objects when they
		/// are being validated, and objects are not receiving acceptible values. Be sure to have assigned empty
		/// error string objects to all controls before starting scattering an object, or else this one wont be
		/// handled, and will have error messages from the previous rendering.
		/// </summary>
		public string ErrorMessage;

		/// <summary>
		/// This method needs to be overrided by inherited class, to deliver specialized presentation of the HTML
		/// form element.
		/// </summary>
		public virtual void Render (bool wide_mode, ref string caption_part, ref string control_part)
		{
			// Both parts are always assigned, because HtmlForm reuses the same two strings across
			// elements. An element type that does not override Render still gets an empty table
			// row.
			caption_part = string.Empty;
			control_part = string.Empty;
		}

        /// <summary>
        /// Renders any possible error messages to control
        /// </summary>
		public string RenderError()
		{
			// Returns an empty string when there is no message, so every Render can append the
			// result unconditionally.
			if (ErrorMessage == null || ErrorMessage.Length == 0)
				return string.Empty;
			return "<span class=\"form-error-message\">" + ErrorMessage + "</span>";
		}

        /// <summary>
        /// Renders caption label to control
        /// </summary>
		public string RenderLabel()
		{
			// The label's for attribute uses Name, which the text, textarea and checkbox inputs
			// also render as their id.
			if (Caption != null && Caption.Length > 0)
                return "<label for=\"" + Name + "\">" + Caption + "</label>";
			return string.Empty;
		}

		/// <summary>
		/// Gathers value from specific control - override this if you inherit your own specialized control
		/// </summary>
		/// <returns></returns>
        public virtual object GatherValue(Dictionary<string, string> requestVariables)
		{
            // Sanity checking input, can't gather value if control is not named
            if (Name == null || Name.Length == 0)
                return null;
            
			// Returning a BLOB or some other object back to caller
			// Useful for complex controls among other things
			if (!requestVariables.ContainsKey(Name))
				return null;
			// Returns the raw request string. Returns null for an unnamed control, or when the
			// browser sent no variable with this name (unchecked checkboxes, disabled inputs).
			return requestVariables[Name];
		}

		/// <summary>
		/// Scatters a value onto the control - override this in case you're inheriting your own specialized control
		/// </summary>
		/// <param name="value"></param>
		public virtual void ScatterValue(object value)
		{
			Value = Cv.ToString(value);
		}
	}

	/// <summary>
	/// A hidden HTML form elmement, which can't be seen or touched by the user viewing the form. It is, however,
	/// regarded as an input control to gather values from (by HtmlForm::GatherValues)
	/// </summary>
	class HtmlFormElementHidden : HtmlFormElementBase
	{
		public override void Render (bool wide_mode, ref string caption_part, ref string control_part)
		{
			caption_part = string.Empty;
			// HtmlEncode keeps quotes in the value from ending the attribute early.
			control_part = "<input type=\"hidden\" name=\"" + Name + "\" value=\"" + HttpUtility.HtmlEncode(Value) + "\" />";
		}
	}

	/// <summary>
	/// An HTML horisontal line element - however you should as a rule of thumb avoid this element, since if you're
	/// using "normal" form layout, two columns - and the "wide-mode" layout where only a single column is used, must
	/// be catered for differently when rendering this element. HtmlForm::Line therefor exist, for such needs, rather
	/// than using this specific control directly.
	/// </summary>
	class HtmlFormElementLine : HtmlFormElementBase
	{
		public override void Render (bool wide_mode, ref string caption_part, ref string control_part)
		{
			caption_part = string.Empty;
			control_part = "<hr />";
		}
	}

	/// <summary>
	/// An HTML single-entry text form element (input type="text").
	/// </summary>
	class HtmlFormElementText : HtmlFormElementBase
	{
		/// <summary>
		/// Width of the text input element
		/// </summary>
		public int Size;

		/// <summary>
		/// Number of decimal places to use when assigning scattered values - defaults to -1, which means "no decimals set"
		/// </summary>
		public int Decimals = -1;
		
		/// <summary>
		/// Whether or not textual content of this control should be aligned to the right.
		/// </summary>
		public bool AlignRight;

		/// <summary>
		/// Whether or not control will have disabled="true" property, which makes it read-only. Useful for when the
		/// server needs to tell the user something which the user isn't supposed to change, such as the user name or such.
		/// </summary>
		public bool IsReadOnly;

		/// <summary>
		/// Whether or not control will automatically mask the password, by having its type="password" set.
		/// </summary>
		public bool IsPassword;
        
        /// <summary>
        /// Wheter or not we should set type="search" - for search controls
        /// </summary>
        public bool IsSearch;

        /// <summary>
		/// Renders control to HTML
		/// </summary>
		public override void Render (bool wide_mode, ref string caption_part, ref string control_part)
		{
			caption_part = RenderLabel();
			control_part = string.Empty;

            // When both flags are set, IsSearch wins over IsPassword.
            string controlType = IsPassword ? "password" : "text";
            if (IsSearch)
                controlType = "search";
            
			control_part += RenderError();

			control_part += "<input type=\"" + controlType + "\" name=\"" + Name + "\" id=\"" + Name + "\"";
			if (wide_mode)
				control_part += " class=\"full-width\"";
			if (AlignRight)
				control_part += " style=\"text-align: right;\"";
			// A Size of 0 or less (Search leaves it at 0) leaves out the size attribute.
			if (Size > 0)
				control_part += " size=\"" + Size + "\"";
			// A disabled input is not posted back, so a read-only field never overwrites a
			// gathered value.
			if (IsReadOnly)
				control_part += " disabled";
			control_part += " value=\"" + HttpUtility.HtmlEncode(Value) + "\" />";
		}
        
        /// <summary>
        /// Scatters  a value onto the control
        /// </summary>
		public override void ScatterValue(object value)
		{
			// A Decimals value of 0 or more, or AlignRight, routes through decimal conversion.
			// AlignRight with Decimals -1 converts without a fixed number of places. Show with
			// decimals -2 and alignRight false takes the plain branch.
			if (Decimals >= 0 || AlignRight)
			{
				decimal d = Cv.ToDecimal(value);
				if (Decimals >= 0)
					Value = Cv.ToString(d, Decimals);
				else
					Value = Cv.ToString(d);
			}
			else
            {
                // Means ordinary scatter
                Value = Cv.ToString(value);
            }
		}
	}

	/// <summary>
	/// An HTML multi-line entry plain text input element (textarea).
	/// </summary>
	class HtmlFormElementTextArea : HtmlFormElementBase
	{
		/// <summary>
		/// Height in rows - measured in characters.
		/// </summary>
		public int Rows;

		/// <summary>
        /// Renders control to HTML
		/// </summary>
		public override void Render (bool wide_mode, ref string caption_part, ref string control_part)
		{
			caption_part = RenderLabel();
			control_part = string.Empty;

			control_part += RenderError();
			control_part += "<textarea";
			control_part += " name=\"" + Name + "\" id=\"" + Name + "\"";
			if (Rows > 0)
				control_part += " rows=\"" + Rows + "\"";
			if (wide_mode)
				control_part += " class=\"full-width\"";
			control_part += ">" + HttpUtility.HtmlEncode(Value) + "</textarea>";
		}
	}

	/// <summary>
	/// An HTML checkbox on/off input control
	/// </summary>
	class HtmlFormElementCheckbox : HtmlFormElementBase
	{
		/// <summary>
		/// Render control to HTML
		/// </summary>
		public override void Render (bool wide_mode, ref string caption_part, ref string control_part)
		{
			caption_part = string.Empty;
			control_part = string.Empty;

			control_part += RenderError();
			// Checked when Value is exactly "on" (what this checkbox posts) or "true" in any case.
			// An unchecked box is not posted, so it gathers null and renders unchecked.
			string chk = (Value == "on" || string.Compare(Value, "true", true) == 0) ? " checked" : string.Empty;
			// value="on" makes a checked box post "on", which round-trips through Value into the
			// checked test above.
			control_part += "<input type=\"checkbox\" name=\"" + Name + "\"  id=\"" + Name + "\" value=\"on\"" + chk + " />";
			control_part += RenderLabel();
		}
	}

	/// <summary>
	/// An HTML dropdown select input element.
	/// </summary>
	class HtmlFormElementSelect : HtmlFormElementBase
	{
		/// <summary>
		/// The dropdown entries it should be populated with - the static list of dropdown elements. Keys contains **value**
		/// parameters, while the values of **options** contains the strings of the dropdown elements.
		/// </summary>
        private Dictionary<string, string> options = new Dictionary<string, string>();

        /// <summary>
        /// Number of rows visible at the same time. For "normal" dropdowns this should be 0 or 1,
        /// however, sometimes you wish to show at least, say, 5 rows. Then this should be set to 5 or more.
        /// </summary>
        public int VisibleRows = 1;
        
        public Dictionary<string, string> Options
        {
            get { return options; }
            set { options = value; }
        }

        public override void Render (bool wide_mode, ref string caption_part, ref string control_part)
		{
			caption_part = RenderLabel();
			control_part = string.Empty;

			control_part += RenderError();
			control_part += "<select name=\"" + Name + "\"";

			if (wide_mode) control_part += " class=\"full-width\"";
			// VisibleRows of 1 or less (0, 1, -1) leaves out size, giving a normal dropdown.
			if (VisibleRows > 1) control_part += " size=\"" + VisibleRows + "\"";
			control_part += ">";

			// Options appear in Dictionary enumeration order, which .NET does not guarantee to be
			// insertion order.
			foreach(string k in options.Keys)
			{
				// Selected only on an exact, case-sensitive key match. If Value matches no key,
				// nothing is marked selected.
				string attr = k == Value ? " selected" : string.Empty;
				control_part += "\t<option value=\"" + k + "\"" + attr + ">" + options[k] + "</option>\r\n";
			}

			control_part += "</select>";
		}
	}

	/// <summary>
	/// The submit button, which is responsible for initiating the submitting of the entire form.
	/// Typically named "_submit_" in your HTML.
	/// </summary>
	class HtmlFormElementButton : HtmlFormElementBase
	{
		/// <summary>
		/// Renders control to HTML.
		/// </summary>
		public override void Render (bool wide_mode, ref string caption_part, ref string control_part)
		{
			caption_part = string.Empty;
			control_part = string.Empty;

			control_part += RenderError();
			// The button shows Caption, and the browser posts the caption as the button's value.
			// Value is not used here.
			control_part += "<input type=\"submit\" name=\"" + Name + "\" value=\"" + Caption + "\" />";
		}
	}
}
