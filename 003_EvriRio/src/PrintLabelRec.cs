/*
 * Typed accessors for a label record's prefix, code, title and content, each read and written
 * through the Record base by field name; content is a blob returned as a string.
 */
using System.Windows.Forms;

namespace EvriRio
{
	public class PrintLabelRec : Record
	{				
		public PrintLabelRec(Table table) : base(table)
		{
			this.Clear();
		}
		
		public string Prefix { get { return this.strField("PREFIX"); } set { this.setField("PREFIX", value); } }
		
		public string Code { get { return this.strField("CODE"); } set { this.setField("CODE", value); } }
		
		public string Title { get { return this.strField("TITLE"); } set { this.setField("TITLE", value); } }
		
		public string Content { get { return Cv.ToString(this.blobField("CONTENT")); } set { this.setField("CONTENT", value); } }
	}
}
