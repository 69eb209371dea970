/*
 * Typed record for one row of the parameters table. PIN_CODE selects the sub-table, PA_CODE the
 * parameter, and fifteen string slots, PA_PAR01 to PA_PAR15, hold values whose meaning depends on
 * the sub-table. Each named property reads or writes one column through the base Record helpers.
 * PaParGet and PaParSet reach the same slots by number.
 */
using EvriRio;
using Gl.Gltabl;

namespace Gl
{
	public class GltablRec : Record
	{
		public GltablRec(Table table) : base(table) { this.Clear(); }

		public string PinCode   { get { return strField("PIN_CODE"); } set { setField("PIN_CODE",value); } }
		public string PaCode    { get { return strField("PA_CODE"); }  set { setField("PA_CODE" ,value); } }
		public string PaDescr   { get { return strField("PA_DESCR"); } set { setField("PA_DESCR",value); } }

		public string PaPar01   { get { return strField("PA_PAR01"); } set { setField("PA_PAR01",value); } }
		public string PaPar02   { get { return strField("PA_PAR02"); } set { setField("PA_PAR02",value); } }
		public string PaPar03   { get { return strField("PA_PAR03"); } set { setField("PA_PAR03",value); } }
		public string PaPar04   { get { return strField("PA_PAR04"); } set { setField("PA_PAR04",value); } }
		public string PaPar05   { get { return strField("PA_PAR05"); } set { setField("PA_PAR05",value); } }
		public string PaPar06   { get { return strField("PA_PAR06"); } set { setField("PA_PAR06",value); } }
		public string PaPar07   { get { return strField("PA_PAR07"); } set { setField("PA_PAR07",value); } }
		public string PaPar08   { get { return strField("PA_PAR08"); } set { setField("PA_PAR08",value); } }
		public string PaPar09   { get { return strField("PA_PAR09"); } set { setField("PA_PAR09",value); } }
		public string PaPar10   { get { return strField("PA_PAR10"); } set { setField("PA_PAR10",value); } }
		public string PaPar11   { get { return strField("PA_PAR11"); } set { setField("PA_PAR11",value); } }
		public string PaPar12   { get { return strField("PA_PAR12"); } set { setField("PA_PAR12",value); } }
		public string PaPar13   { get { return strField("PA_PAR13"); } set { setField("PA_PAR13",value); } }
		public string PaPar14   { get { return strField("PA_PAR14"); } set { setField("PA_PAR14",value); } }
		public string PaPar15   { get { return strField("PA_PAR15"); } set { setField("PA_PAR15",value); } }

		/// <summary>
		/// Builds the column name from a 1-based index padded to two digits, so 3 gives "PA_PAR03"
		/// and 12 gives "PA_PAR12". Only 1 to 15 name columns that GltablTable defines.
		/// </summary>
		public string PaParGet(int num_one_based)
		{
			string num = num_one_based.ToString().PadLeft(2,'0');
			return strField("PA_PAR" + num);
		}

		/// <summary>
		/// Uses the same naming as PaParGet, so a value set with index n is read back with the same
		/// n.
		/// </summary>
		public void PaParSet(int num_one_based, string value)
		{
			string num = num_one_based.ToString().PadLeft(2,'0');
			setField("PA_PAR" + num,value);
		}
	}
}
