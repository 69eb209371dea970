/*
 * Loads a dot-matrix form from a pair of DBF and TXT files, saves and restores it as FastText, and
 * prints it as raw text. Print splits the entries into header, line and footer areas and repeats
 * the header on every page. Each page gets at most the available number of detail rows, padded
 * with blank lines, and the footer is added once after the last page before the buffer is sent.
 */
using System;
using System.IO;
using System.Drawing.Printing;
using System.Collections.Generic;
using System.Text;

namespace EvriRio
{
	///<summary>
	/// Αναπαριστά μια μορφή εκτύπωσης για dot-matrix εκτυπωτές.
	/// Η μορφή χωρίζεται σε ενότητες: κεφαλίδα, γραμμές και υποσέλιδο.
	///</summary>
	public class DosForm
	{
		public string FreeText = string.Empty;

		private DosFormEntriesCollection dbfEntries = new DosFormEntriesCollection();
		public DosFormEntriesCollection DbfEntries
		{
			get { return dbfEntries; }
		}

		///<summary>
		/// Φορτώνει μια φόρμα από τα αρχεία DBF και TXT του Quarofen
		///</summary>
		public bool ImportFromQuarofen(string formName, string rootPath)
		{
			// Both files must exist under rootPath with the same base name; otherwise nothing is
			// loaded and false is returned.
			string dbfFile = rootPath + "\\" + formName + ".DBF";
			string txtFile = rootPath + "\\" + formName + ".TXT";
			if(!System.IO.File.Exists(dbfFile) || !System.IO.File.Exists(txtFile))
				return false;

			// ------ Φόρτωμα του DBF
			DbfReader reader = new DbfReader();
			StreamReader stReader = new StreamReader(txtFile, Encoding.GetEncoding(737));
			FreeText = stReader.ReadToEnd();
			stReader.Close();

			// A new collection object replaces the old one, so a collection taken earlier from
			// DbfEntries keeps the previous entries. The method returns true only when at least
			// one record was read.
			dbfEntries = new DosFormEntriesCollection();
			reader.Open(dbfFile);
			IModel rec = reader.Read();
			while(rec != null)
			{
				DosFormEntry ob = new DosFormEntry();
				ob.FromDbfRecord(rec);
				dbfEntries.Add(ob);
				rec = reader.Read();
			}
			reader.Close();
			return dbfEntries.Count > 0;
		}

		public FastText ToFastText()
		{
			FastText s = new FastText();
			// The DOS flag is written here, but FromFastText does not read it back.
			s.Set("DOS", true);
			s.Set("FreeText", FreeText);
			s.Set("DbfEntries", dbfEntries.ToFastTextCollection());
			return s;
		}

		public void FromFastText(FastText ft)
		{
			FreeText = ft.Get("FreeText", string.Empty);
			dbfEntries.FromFastTextCollection(ft.GetCollection("DbfEntries"));
		}

		///<summary>
		/// Εκτυπώνει αυτή τη φόρμα.
		/// </summary>
		public void Print(PrintFormMacros mainMacros, List<PrintFormMacros> detailsMacros, string printerName, string jobName, bool isDuplicate, bool isTest)
		{
			DosFormBuffer buffer = new DosFormBuffer();
			DosFormEntriesCollection headerEntries = new DosFormEntriesCollection();
			DosFormEntriesCollection linesEntries = new DosFormEntriesCollection();
			DosFormEntriesCollection footerEntries = new DosFormEntriesCollection();
			dbfEntries.SplitInfoAreas(headerEntries, linesEntries, footerEntries);
			int currentLine = 0;
			// GetAvailableLines returns 0 when there is no maxlinenum entry, and getPages divides
			// by this value, so printing requires such an entry with a nonzero count.
			int availableLines = dbfEntries.GetAvailableLines();
			int numPages = getPages(detailsMacros, availableLines);
			mainMacros.Set("npages", numPages);
			mainMacros.Set("copy_num_str", isDuplicate ? "ΑΝΤΙΓΡΑΦΟ" : "ΠΡΩΤΟΤΥΠΟ");

			// With no detail rows numPages is 0, so the page loop never runs and only the footer
			// is printed.
			for(int currPage_noZero = 1; currPage_noZero <= numPages; currPage_noZero++)
			{
				mainMacros.Set("npage", currPage_noZero);
				buffer.NewLine();
				headerEntries.PrintPartialForm(mainMacros, buffer);
				int l = 0;
				while(currentLine < detailsMacros.Count && l < availableLines)
				{
					PrintFormMacros rowMacros = detailsMacros[currentLine];
					bool isLastLine = currentLine == detailsMacros.Count - 1;
					linesEntries.PrintPartialForm(rowMacros, buffer, true, isLastLine);
					currentLine++;
					l++;
				}
				while(l < availableLines)
				{
					buffer.NewLine();
					l++;
				}
				// A form feed separates pages but is not added after the last page, where the
				// footer follows.
				if(currPage_noZero < numPages)
					buffer.Eject();
			}
			footerEntries.PrintPartialForm(mainMacros, buffer);
			
			buffer.Send(printerName, jobName);
		}

		///<summary>
		/// Βρίσκει πόσες σελίδες αποτελείται η εκτύπωση με δεδομένα αυτής της φόρμας
		///</summary>
		private int getPages(List<PrintFormMacros> linesMacros, int availableLines)
		{
			// The division rounds up: 25 rows with 10 lines per page give 25/10 = 2.5, so 3 pages.
			decimal linesCnt = (decimal) linesMacros.Count;
			decimal availLines = (decimal)availableLines;
			return (int) Math.Ceiling(linesCnt / availLines);
		}

	}
}
