/*
 * Typed accessors over a print-form record's fields, each read and written through the Record base
 * by field name. IsDos is stored as 1 or 0, and CodeTitle joins code and title as 'CODE, TITLE'
 * for display.
 */
using System.Windows.Forms;

namespace EvriRio
{
	public class PrintFormRec : Record
	{				
		public PrintFormRec(Table table) : base(table)
		{
			this.Clear();
		}
		
		public string Prefix { get { return this.strField("PREFIX"); } set { this.setField("PREFIX", value); } }
		
		public string Code { get { return this.strField("CODE"); } set { this.setField("CODE", value); } }
		
		public string Title { get { return this.strField("TITLE"); } set { this.setField("TITLE", value); } }
		
		public string CodeTitle { get { return this.Code + ", " + this.Title; } }
		
		public bool IsDos { get { return this.intField("ISDOS") != 0; } set { this.setField("ISDOS", value ? 1 : 0); } }
		
		public string Content { get { return Cv.ToString(this.blobField("CONTENT")); } set { this.setField("CONTENT", value); } }
	}
}
