/*
 * Wraps any object for a combo box together with an optional display text, and falls back to the
 * object's own text when no display text is set.
 */
namespace EvriRio
{
	public class ComboBoxBindableData
	{
		private object value;
		private string customDisplayString;

		public ComboBoxBindableData()
		{
			this.value = null;
			this.customDisplayString = string.Empty;
		}

		/// <summary>
		/// This constructor leaves customDisplayString null, so DisplayString falls back to
		/// value.ToString(). The parameterless constructor instead sets it empty, which yields an
		/// empty display.
		/// </summary>
		public ComboBoxBindableData(object value)
		{
			this.value = value;
		}

		public ComboBoxBindableData(object value, string customDisplayString)
		{
			this.value = value;
			this.customDisplayString = customDisplayString;
		}

		public object ValueObject
		{
			get { return value; }
		}

		public string DisplayString
		{
			get
			{
				// A non-null custom string wins even when it is empty. Passing null to the
				// two-argument constructor falls back to the value.
				if (customDisplayString != null)
					return customDisplayString;
				if (value == null)
					return string.Empty;
				return value.ToString();
			}
		}

		/// <summary>
		/// Gives a diagnostic form: strings are quoted, and other values show the display text,
		/// type name and raw text, e.g. "Five (Int32: 5)".
		/// </summary>
		public override string ToString()
		{
			if (value == null)
				return "(null)";
			if (value is string)
				return "\"" + (string)(value) + "\"";
			return DisplayString + " (" + value.GetType().Name + ": " + value.ToString() + ")";
		}
	}
}
