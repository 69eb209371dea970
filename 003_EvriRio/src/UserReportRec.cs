/*
 * Typed record over a userReports row, mapping properties to the CODE, CAPTION, IN_MENU and
 * CONTENT fields.
 */
namespace EvriRio
{
	public class UserReportRec : Record
	{
		public UserReportRec(Table table) : base(table)
		{
			Clear();
		}

		public string Code
		{
			get { return strField("CODE"); }
			set { setField("CODE", value); onPropertyChanged("Code"); }
		}
		public string Caption
		{
			get { return strField("CAPTION"); }
			set { setField("CAPTION", value); onPropertyChanged("Caption"); }
		}
		public bool InMenu
		{
			// IN_MENU is numeric: any value above zero reads as true, and the setter writes 1 or
			// 0.
			get { return intField("IN_MENU") > 0; }
			set { setField("IN_MENU", value ? 1 : 0); }
		}
		public string Content
		{
			// CONTENT is a blob field, converted to a string on read.
			get { return Cv.ToString(blobField("CONTENT")); }
			set { setField("CONTENT", value); }
		}

	}
}
