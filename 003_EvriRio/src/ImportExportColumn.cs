/*
 * Describes one fixed-width column of a text import or export layout, and converts between a
 * record field and that column's text. Each setting lives in a ModelBase field and is saved to, or
 * restored from, a FastText by ToFastText and FromFastText. GenerateToken turns a record value
 * into a token padded or cut to ColumnWidth for export. ParseToken reads up to ColumnWidth
 * characters from a line at a running offset and stores the converted value in the record. Columns
 * are applied left to right over one line, each starting where the previous one stopped.
 */
using System;

namespace EvriRio
{
	public class ImportExportColumn : ModelBase
	{
		public string FieldName
		{
			get
			{
				return strField("FIELDNAME");
			}
			set
			{
				setField("FIELDNAME", value);
			}
		}

		public int ColumnWidth
		{
			get
			{
				return intField("COLUMN_WIDTH");
			}
			set
			{
				setField("COLUMN_WIDTH", value);
			}
		}

        public string DefaultValue
        {
            get
            {
                return strField("DEFAULT_VALUE");
            }
            set
            {
                setField("DEFAULT_VALUE", value);
            }
        }

		public string DecimalPoint
		{
			get
			{
				return strField("DECIMAL_POINT");
			}
			set
			{
				setField("DECIMAL_POINT", value);
			}
		}

		public int DecimalDigits
		{
			get
			{
				return intField("DECIMAL_DIGITS");
			}
			set
			{
				setField("DECIMAL_DIGITS", value);
			}
		}

		public string DateFormat
		{
			get
			{
				return strField("DATE_FORMAT");
			}
			set
			{
				setField("DATE_FORMAT", value);
			}
		}
		




        public override FastText ToFastText()
        {
            FastText ft = new FastText();

            ft.Set("FieldName", this.FieldName );
            ft.Set("ColumnWidth", this.ColumnWidth );
            ft.Set("DefaultValue", this.DefaultValue );
            ft.Set("DecimalPoint", this.DecimalPoint );
            ft.Set("DecimalDigits", this.DecimalDigits );
            ft.Set("DateFormat", this.DateFormat );

            return ft;
        }

        public override void FromFastText(FastText ft)
        {
            this.FieldName = ft.Get("FieldName", string.Empty );
            this.ColumnWidth = ft.Get("ColumnWidth", 0 );
            this.DefaultValue = ft.Get("DefaultValue", string.Empty );
            this.DecimalPoint = ft.Get("DecimalPoint", string.Empty );
            // A missing DecimalDigits loads as -1, which GenerateToken treats as no fixed digit
            // count; 0 would instead be passed on as a digit count.
            this.DecimalDigits = ft.Get("DecimalDigits", -1 );
            this.DateFormat = ft.Get("DateFormat", string.Empty);
        }

		/// <summary>
		/// Pads or cuts the name to exactly ColumnWidth, so a header line lines up with the data:
		/// at width 5, "AMOUNT" becomes "AMOUN".
		/// </summary>
		public string GenerateFieldName()
		{
			string result = this.FieldName;
			if( result.Length < this.ColumnWidth )
				result = result.PadRight(this.ColumnWidth );
			else
			if( result.Length > this.ColumnWidth )
				result = result.Substring(0, this.ColumnWidth );

			return result;
		}

		public string GenerateToken(Record rec)
		{
			object value;
			FieldType type;

			bool numberMustBeFlushedRight;
            string result;

            // A column with no field name exports its DefaultValue as text, giving a constant
            // filler column.
            if (this.FieldName == null || this.FieldName.Length == 0)
            {
                value = this.DefaultValue;
                type = FieldType.String;
                numberMustBeFlushedRight = false;
            }
            else
			{
			    Field fld = rec.Table.Fields[this.FieldName];
                // A field name that the record's table does not have exports as blanks instead of
                // failing.
                if (fld == null)
                {
                    value = string.Empty;
                    type = FieldType.String;
                    numberMustBeFlushedRight = false;
                }
                else
                {
                    value = rec[this.FieldName];
                    type = fld.Type;

                    // Only numeric fields are right-aligned and, when too long, keep their
                    // rightmost characters.
                    numberMustBeFlushedRight = type == FieldType.Numeric;
                }
			}


			// Convert record value to formatted string
			result = string.Empty;
			if (type == FieldType.String)
			{
				result = Cv.ToString(value);
			}
			else
			if (type == FieldType.Numeric)
			{
				decimal d = Cv.ToDecimal(value);
				if (this.DecimalDigits < 0)
					result = Cv.ToString(d);
				else
					result = Cv.ToString(d, this.DecimalDigits);

				// Every '.' in the formatted number is swapped for the configured mark, so with
				// DecimalPoint ',' the text 12.50 becomes 12,50.
				if (this.DecimalPoint != null && this.DecimalPoint.Length > 0)
					result = result.Replace(".", this.DecimalPoint);
			}
			else
			if (type == FieldType.Date && value is DateTime)
			{
				if (this.DateFormat == null || this.DateFormat.Length == 0)
					result = Cv.ToString( (DateTime)value );
				else
					result = ((DateTime)value).ToString( this.DateFormat );
			}


			// Fit result to column width
			if (result.Length > this.ColumnWidth )
			{
				if (numberMustBeFlushedRight)
					result = result.Substring(result.Length - this.ColumnWidth );
				else
					result = result.Substring(0, this.ColumnWidth );
			}
			else
			if (result.Length < this.ColumnWidth)
			{
				if (numberMustBeFlushedRight)
					result = result.PadLeft(this.ColumnWidth);
				else
					result = result.PadRight(this.ColumnWidth);
			}


			return result;
		}



		public void ParseToken(string line, ref int start, Record rec)
		{
			// A column of zero or negative width consumes nothing and leaves the record unchanged.
			if (this.ColumnWidth <= 0)
				return;

			string thisToken = QuarofenStr.SubStr(line, start, this.ColumnWidth );

			// start moves by the length actually taken, and the next column begins from there.
			start += thisToken.Length;

			// Handle empty fieldname
            if (this.FieldName == null || this.FieldName.Length == 0)
                return;

            Field fld = rec.Table.Fields[this.FieldName];

			// A name the table does not have is treated as text and still assigned to the record
			// by that name.
			FieldType type = (fld == null) ? FieldType.String : fld.Type;

			
			// Assign string field as is (trimmed)
			if (type == FieldType.String)
			{
				string str = thisToken.Trim();
				rec[this.FieldName] = str;
				return;
			}
			
			// Convert number
			if (type == FieldType.Numeric)
			{
				// The untrimmed token is handed to Cv.ToDecimal.
				decimal d = Cv.ToDecimal(thisToken);
				rec[this.FieldName] = d;
				return;
			}
			
			// Convert date
			if (type == FieldType.Date)
			{
				DateTime date;
				if (this.DateFormat == null || this.DateFormat.Length == 0)
				{
					date = Cv.ToDateTime(thisToken);
				}
				else
				try
				{
					System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture; 
					date = DateTime.ParseExact( thisToken.Trim(), this.DateFormat, ci);
				}
				catch
				{
					date = DateTime.MinValue;
				}
                rec[this.FieldName] = date;
				return;
			}
		}

	}
}
