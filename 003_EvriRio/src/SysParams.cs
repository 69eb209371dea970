/*
 * Stores, for each program code and table code, whether each of thirty numbered entries may be
 * edited. SysParamsEditsTable defines the table, with a PROGRAM and PIN_CODE key and thirty
 * one-character EDIT_PAPARnn columns, and it creates SysParamsEditsRec records. Those records read
 * and write the columns by a one-based number.
 */
using System;

namespace EvriRio
{
	public class SysParamsEditsRec : Record
	{
		public SysParamsEditsRec(Table table)
			: base(table)
		{
			this.Clear();
		}



		public string Program
		{
			get
			{
				return strField("PROGRAM");
			}
			set
			{
				setField("PROGRAM", value);
			}
		}

		public string PinCode
		{
			get
			{
				return strField("PIN_CODE");
			}
			set
			{
				setField("PIN_CODE", value);
			}
		}


		public bool EditGet(int papar_one_based)
		{
			// The number is padded to two digits, so 3 reads EDIT_PAPAR03; an empty column counts
			// as editable.
			string field = "EDIT_PAPAR" + papar_one_based.ToString().PadLeft(2, '0');
			if (strField(field).Length == 0)
				return true;

			return QuarofenStr.Yes(strField(field));
		}



		/// <summary>
		/// Writes "N" when editing is allowed and "O" when it is not. EditGet reads this back
		/// through QuarofenStr.Yes, so these two letters must stay in step with it.
		/// </summary>
		public void EditSet(int papar_one_based, bool allow_edit)
		{
			string field = "EDIT_PAPAR" + papar_one_based.ToString().PadLeft(2, '0');
			setField(field, allow_edit ? "N" : "O");
		}
	}
    //------------------------------------------------------------------------



	public class SysParamsEditsTable : Table
	{
		public SysParamsEditsTable( DatabaseWithTables database ) : base(database)
		{
			name = "sysParamsEdits";

			fields.Add("PROGRAM", "Πρόγραμμα", FieldType.String, 2, 0);
			fields.Add("PIN_CODE", "Κωδ. Πίνακα", FieldType.String, 3, 0);
		
			// Columns are numbered 1 to 30 with the same two-digit padding used by EditGet and
			// EditSet.
			for (int i = 1; i <= 30; i++)
			{
				string field = "EDIT_PAPAR" + i.ToString().PadLeft(2, '0');
				string caption = "Διορθ. " + i;
				fields.Add(field, caption, FieldType.String, 1, 0);
			}

			indexes.Add("pk", new string[] { "PROGRAM", "PIN_CODE" }, true);

			lookupColumns.Add(new QuarofenGridColumn("PIN_CODE", "Κωδ. Πίνακα", 3, -1, System.Windows.Forms.HorizontalAlignment.Left, null));
			lookupOrder = "PIN_CODE";
		}

		public override object Create()
		{
			return new SysParamsEditsRec(this);
		}



		public SysParamsEditsRec LoadRec(QuarofenProgram program, string pinCode)
		{
			PrimaryKey key = new PrimaryKey();
			// The program part of the key is the ToString() text of program in upper case.
			key["PROGRAM"] = program.ToString().ToUpper();
			key["PIN_CODE"] = pinCode;
			return (SysParamsEditsRec)LoadRec(key);
		}


	}
}
