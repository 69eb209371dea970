/*
 * Gives typed access to one arnote row, three numeric key parts, a document code and the note
 * text, each read and written by column name through the Record base.
 */
using EvriRio;

namespace Em
{
	public class ArNoteRec : Record
	{
		public ArNoteRec(Table table) : base(table)
		{
			Clear ();
		}

		public int FileFlag
		{
			get {return intField("FILEFLAG");}
			set {setField("FILEFLAG",value);}
		}

		public string InvCode
		{
			get {return strField("INVCODE");}
			set {setField("INVCODE",value);}
		}

		public int Seira
		{
			get {return intField("SEIRA");}
			set {setField("SEIRA",value);}
		}

		public int InvNo
		{
			get {return intField("INVNO");}
			set {setField("INVNO",value);}
		}

		public string Notes
		{
			get {return strField("NOTES");}
			set {setField("NOTES",value);}
		}
	}
}
