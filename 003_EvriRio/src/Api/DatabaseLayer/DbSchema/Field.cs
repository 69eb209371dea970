using System;

namespace EvriRio.Api.DatabaseLayer.DbSchema {
	public class Field {
		private string name = string.Empty;
		private string caption = string.Empty;
		private FieldType type;
		private int length;
		private int decimals;
		private bool autoIncremented;

		public Field() {

		}


		/// <summary>
		/// The length counts digits before the decimal point only, so Decimal(5, 2) allows values
		/// up to 99999.99.
		/// </summary>
		public Field(string name, string caption, FieldType type, int length, int decimals = 0, bool autoIncremented = false) {
			this.name = name;
			this.caption = caption;
			this.type = type;
			this.length = length;
			this.decimals = decimals;
			this.autoIncremented = autoIncremented;
		}

		public string Name {
			get { return name; }
			set { name = value; }
		}

		public string Caption {
			get { return caption; }
			set { caption = value; }
		}

		/// <summary>
		/// Type of the field.
		/// <para>See also <seealso cref="EvriRio.Api.DatabaseLayer.DbSchema.FieldType"/></para>
		/// </summary>
		public FieldType Type {
			get { return type; }
			set { type = value; }
		}

		/// <summary>
		/// Length of the field in characters (for string fields) or in digits (for numeric fields).
		/// <para>In numeric fields, this is the field's length without any decimals and any decimal separators.
		/// See also <seealso cref="Decimals"/></para>
		/// </summary>
		public int Length {
			get { return length; }
			set { length = value; }
		}

		/// <summary>
		/// Defines the number of decimal digits a numeric field has, when <see cref="Length">Length &gt; 0</see>.
		/// </summary>
		public int Decimals {
			get { return decimals; }
			set { decimals = value; }
		}

		/// <summary>
		/// An auto-incremented field gets its value from the database. GetAutoIncrementedValue is
		/// meant to read it back after an insert.
		/// </summary>
		public bool AutoIncremented {
			get { return autoIncremented; }
			set { autoIncremented = value; }
		}

		/// <summary>
		/// The caption followed by the name in parentheses, for display in lists.
		/// </summary>
		public override string ToString() {
			return Caption + " (" + Name + ")";
		}
	}
}
