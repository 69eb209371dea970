using System;

namespace EvriRio
{
	/// <summary>
	/// Used to order methods returned by reflection into
	/// logical categories.
	/// </summary>

	[AttributeUsage(AttributeTargets.Field)]
	public class UiInfoAttribute : Attribute
	{
		/// <summary>
		/// Constructor.
		/// </summary>

		public UiInfoAttribute()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>

		public UiInfoAttribute(string description)
		{
			// Arguments not supplied stay null, and UiInfoManager checks Code, AcceptableChars and
			// Description for null to choose its fallbacks.
			this.description = description;
		}

		/// <summary>
		/// Constructor.
		/// </summary>

		public UiInfoAttribute(string code, string description)
		{
			this.code = code;
			this.description = description;
		}

		/// <summary>
		/// Constructor.
		/// </summary>

		public UiInfoAttribute(string code, string acceptableChars, string description)
		{
			this.code = code;
			// StringToEnum tests AcceptableChars against the first character of the input only.
			this.acceptableChars = acceptableChars;
			this.description = description;
		}

		private string code;
		private string acceptableChars;
		private string description;

		/// <summary>
		/// Code. Could be a single character.
		/// </summary>

		public string Code
		{
			get { return code; }
		}

		/// <summary>
		/// Further acceptable alternative characters.
		/// </summary>

		public string AcceptableChars
		{
			get { return acceptableChars; }
		}

		/// <summary>
		/// Descriptive characters.
		/// </summary>

		public string Description
		{
			get { return description; }
		}
	}
}
