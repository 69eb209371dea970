using System;
using System.Text;
using System.Windows.Forms;

namespace EvriRio
{
	/// <summary>
	/// Return version information.
	/// </summary>
	
	public class Version
	{
		/// <summary>
		/// Show the version information box.
		/// </summary>

		public static void Show(QuarofenProgram program, Form ownerForm)
		{
			StringBuilder text = new StringBuilder();
			text.Append("ΦΟΙΝΙΞ Windows\r\n");

			// A program value with no case adds no line, so the blank separator follows the header
			// directly.
			switch (program)
			{
				case QuarofenProgram.Em:
					text.Append("Εμπορική Διαχείριση\r\n");
					break;

				case QuarofenProgram.Gl:
					text.Append("Γενική Λογιστική\r\n");
					break;

				case QuarofenProgram.Sx:
					text.Append("Εσοδα - Εξοδα\r\n");
					break;

				case QuarofenProgram.Kepyo:
					text.Append("Συγκεντρωτικές ΚΕΠΥΟ\r\n");
					break;

				case QuarofenProgram.Management:
					text.Append("Διαχείριση Εγκατάστασης\r\n");
					break;

				case QuarofenProgram.WebServer:
					text.Append("Web Server\r\n");
					break;
			}

			text.Append("\r\n");
			text.Append("Εφαρμογή συμβατή με τον Κ.Β.Σ.\r\n");
			text.Append("(Π.Δ. 186/92 - Ν.2214/94)\r\n");
			text.Append("\r\n");
			System.IO.FileInfo fileInfo = new System.IO.FileInfo(Application.ExecutablePath);
			text.Append("Εκδοση " + VersionString + ", " + fileInfo.LastWriteTime.ToString("dd-MM-yy, HH:mm") + "\r\n");
			// The end year is read from the clock on each call.
			text.Append("Copyright (C) 2011 - " + DateTime.Today.Year.ToString() + " Sample Software Ltd\r\n");

			Quest.Inform(text.ToString(), ownerForm);
		}

		/// <summary>
		/// Show reads this public field each time it runs, so any reassignment shows in later
		/// boxes.
		/// </summary>
		public static string VersionString = "4.3 (Fox III)";
	}
}
