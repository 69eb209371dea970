/*
 * Describes one positioned item of a dot-matrix form, a collection of such items, and a text
 * buffer that lays them out in columns. Each entry can be filled from a DBF record, a FastText or
 * a model with the same six fields. When printing, the collection is split into header, line and
 * footer areas. Each entry turns its Variable into text through a literal, a printer control, a
 * macro value or a small '+' expression. The buffer pads to the entry's column and counts only
 * visible characters, then sends the whole text raw to the printer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace EvriRio
{
	///<summary>
	/// Αναπαριστά μια ΓΡΑΜΜΗ της μορφής εκτύπωσης
	///</summary>
	public class DosFormEntry
	{
		/// <summary>
		/// XPos is the column; a negative value marks an entry of the repeated line area, and its
		/// absolute value is still the column. LF above 0 starts a new line before the entry, and
		/// Pic gives width and decimals.
		/// </summary>
		public string KeyStr;
		public int LF;
		public int XPos;
		public string Variable;
		public string Name;
		public string Pic;

		public void FromDbfRecord(IModel dbfRec)
		{
			KeyStr = Cv.ToString(dbfRec["KEYSTR"]);
			LF = Cv.ToInteger(dbfRec["LF"]);
			XPos = Cv.ToInteger(dbfRec["XPOS"]);
			Variable = Cv.ToString(dbfRec["VARIABLE"]);
			Name = Cv.ToString(dbfRec["NAME"]);
			Pic = Cv.ToString(dbfRec["PIC"]);
		}

		public FastText ToFastText()
		{
			FastText s = new FastText();
			s.Set("KeyStr", KeyStr);
			s.Set("LF", LF);
			s.Set("XPos", XPos);
			s.Set("Variable", Variable);
			s.Set("Name", Name);
			s.Set("Pic", Pic);
			return s;
		}

		public void FromFastText(FastText ft)
		{
			KeyStr = ft.Get("KeyStr", string.Empty);
			LF = ft.Get("LF", 0);
			XPos = ft.Get("XPos", 0);
			Variable = ft.Get("Variable", string.Empty);
			Name = ft.Get("Name", string.Empty);
			Pic = ft.Get("Pic", string.Empty);
		}

		public IModel ToModel()
		{
			IModel m = new ModelBase();
			m["KEYSTR"] = KeyStr;
			m["LF"] = LF;
			m["XPOS"] = XPos;
			m["VARIABLE"] = Variable;
			m["NAME"] = Name;
			m["PIC"] = Pic;
			return m;
		}

		public void FromModel(IModel m)
		{
			KeyStr = Cv.ToString(m["KEYSTR"]);
			LF = Cv.ToInteger(m["LF"]);
			XPos = Cv.ToInteger(m["XPOS"]);
			Variable = Cv.ToString(m["VARIABLE"]);
			Name = Cv.ToString(m["NAME"]);
			Pic = Cv.ToString(m["PIC"]);
		}

		///<summary>
		/// Επιστρέφει το κείμενο που πρέπει να εμφανιστεί, έχοντας εφαρμόσει τις μακροεντολές που πρέπει
		///</summary>
		public string GetPrintableString(PrintFormMacros macros, ref int visibleWidth)
		{
			// Checks run in order and the first match wins; visibleWidth receives the number of
			// printed columns, so control codes report 0.
			if(Variable.Length == 0)
			{
				visibleWidth = 0;
				return string.Empty;
			}
			// A quoted literal such as 'Total' is printed without its quotes, with width 5.
			if(Variable.Length >= 2 && Variable.StartsWith("\"") && Variable.EndsWith("\""))
			{
				visibleWidth = Variable.Length - 2;
				return Variable.Substring(1, Variable.Length - 2);
			}
			if(Variable.Length >= 2 && Variable.StartsWith("'") && Variable.EndsWith("'"))
			{
				visibleWidth = Variable.Length - 2;
				return Variable.Substring(1, Variable.Length - 2);
			}
			if(Variable == "chr ( 0 )")
			{
				visibleWidth = 0;
				return string.Empty;
			}
			if(Variable == "chr ( 12 )")
			{
				visibleWidth = 0;
				return string.Empty + "\u000C";
			}
			// An @ name maps to a fixed printer control sequence; an unknown name is printed as
			// written, still with width 0.
			if(Variable.Length > 2 && Variable.StartsWith("@"))
			{
				visibleWidth = 0;
				string ctrl = Variable.Substring(1).ToLower();
				switch(ctrl)
				{
					case "bold": return string.Empty + "\u001BE";
					case "nobold": return string.Empty + "\u001BF";
					case "nlq": return string.Empty + "\u001Bx\u0001";
					case "nonlq": return string.Empty + "\u001Bx\0";
					case "cond": return string.Empty + "\u000F";
					case "nocond": return string.Empty + "\u0012";
					case "big": return string.Empty + "\u001BW\u0001";
					case "nobig": return string.Empty + "\u001BW\0";
					default: return Variable;
				}
			}
			// A Variable naming a macro prints that macro's value formatted by Pic. Anything else
			// is parsed as an expression; on a parse error the error is logged and the raw
			// Variable is returned, with visibleWidth left as the caller passed it.
			if(macros[Variable] != null)
			{
				object v = macros[Variable].Value;
				string formatted = formatValue(v, Pic);
				visibleWidth = formatted.Length;
				return formatted;
			}

			try
			{
				bool isMacro = false;
				object res = simpleParser(Variable, macros, ref isMacro);
				string resFormatted = formatValue(res, Pic);
				// Expressions starting with chr( report width 0, so control characters do not move
				// the column.
				visibleWidth = isMacro ? 0 : resFormatted.Length;
				return resFormatted;
			}
			catch(Exception ex)
			{
				QuarofenLog.Error("DosFormEntry: Cannot expand text: [" + Variable + "]" + "\r\n" + ex, null);
				return Variable;
			}
		}

		private string formatValue(object value, string picture)
		{
			string ret = string.Empty;

			// Numbers get as many decimals as Pic has characters after its dot and are
			// right-aligned to Pic's length, so Pic 9999.99 gives 2 decimals in 7 columns. Other
			// values are left-aligned and cut to Pic's length, so ABCDE with Pic XXX becomes ABC.
			// An empty Pic leaves the converted text unchanged.
			if(value is decimal || value is int || value is double || value is float || value is long)
			{
				int ndx = picture.IndexOf('.');
				int nDecs = ndx == -1 ? 0 : picture.Length - (ndx + 1);
				ret = Cv.ToString(Cv.ToDecimal(value), nDecs);
				if(picture.Length > 0)
					ret = ret.PadLeft(picture.Length);
			}
			else
			{
				ret = Cv.ToString(value);
				if(picture.Length > 0)
				{
					ret = ret.PadRight(picture.Length);
					if(ret.Length > picture.Length)
						ret = ret.Substring(0, picture.Length);
				}
			}
			return ret;
		}

		#region ersatz parser
		///<summary>
		/// Ersatz parser
		///</summary>
		private object simpleParser(string text, PrintFormMacros macros, ref bool isMacro)
		{
			ArrayList prods = new ArrayList();

			text = text.Trim();
			isMacro = text.Replace(" ", "").ToLower().StartsWith("chr(");
			// Terms are split on '+' and trimmed, and empty terms are skipped. Each term must be a
			// quoted string, chr(n), a number or a macro name, or an exception is thrown.
			foreach(string txtprod0 in text.Split(new char[] { '+' }))
			{
				string txtprod = txtprod0;
				txtprod = txtprod.Trim();
				if(txtprod.Length == 0)
					continue;
				if(txtprod.StartsWith("\"") && txtprod.EndsWith("\""))
				{
					prods.Add(txtprod.Substring(1, txtprod.Length - 2)); // text
					continue;
				}
				if(txtprod.Replace(" ", "").ToLower().StartsWith("chr(") && txtprod.EndsWith(")"))
				{
					txtprod = txtprod.Replace(" ", "");
					// chr(n) becomes the single character with code n.
					int chrAscii = Cv.ToInteger(txtprod.Substring(4, txtprod.Length - 5));
					prods.Add((char) chrAscii + "");
					continue;
				}
				if(simpleParser_isNum(txtprod))
				{
					prods.Add(Cv.ToDecimal(txtprod));
					continue;
				}
				if(macros[txtprod] != null)
				{
					PrintFormMacro macro = macros[txtprod];
					prods.Add(macro.Value);
					continue;
				}
				throw new Exception("simpleParser(): Cannot parse expression \"" + txtprod + "\"");
			}

			// With no terms the result is empty text. Otherwise the first term decides the result:
			// a string concatenates all terms, so "A" + 5 gives A5. A number adds them as
			// decimals, so 4 + 1 gives 5, and any other first value yields null.
			if(prods.Count == 0)
				return string.Empty;
			if(prods[0] is string)
			{
				string concatenated = string.Empty;
				for(int j = 0; j < prods.Count; j++)
					concatenated += Cv.ToString(prods[j]);
				QuarofenLog.Debug("simpleParser(): \"" + text + "\" ==> \"" + concatenated + "\"");
				return concatenated;
			}
			if(prods[0] is int || prods[0] is decimal || prods[0] is double || prods[0] is float || prods[0] is long)
			{
				decimal sum = 0m;
				for(int j = 0; j < prods.Count; j++)
					sum += Cv.ToDecimal(prods[j]);
				QuarofenLog.Debug("simpleParser(): \"" + text + "\" ==> " + Cv.ToString(sum));
				return sum;
			}
			return null;
		}
		private bool simpleParser_isString(string s)
		{
			s = s.Trim();
			return s.StartsWith("\"") && s.EndsWith("\"");
		}

		/// <summary>
		/// Accepts strings made only of digits, minus signs and dots; an empty string also returns
		/// true.
		/// </summary>
		private bool simpleParser_isNum(string s)
		{
			foreach(char c in s)
				if(!Char.IsNumber(c) && c != '-' && c != '.')
					return false;
			return true;
		}

		/// <summary>
		/// True for chr(n) with a numeric argument, ignoring case and spaces.
		/// </summary>
		private bool simpleParser_isChar(string s)
		{
			s = s.ToLower().Replace(" ", "");
			return s.ToLower().StartsWith("chr(") && s.EndsWith(")") && simpleParser_isNum(s.Substring(4, s.Length - 5));
		}
		#endregion
	}

	///<summary>
	/// Συλλογή από μορφές εκτύπωσης
	///</summary>
	public class DosFormEntriesCollection : CollectionBase
	{
		public void Add(DosFormEntry item)
		{
			List.Add(item);
		}

		public DosFormEntry this[int index]
		{
			get { return (DosFormEntry) List[index]; }
		}

		public FastTextCollection ToFastTextCollection()
		{
			FastTextCollection res = new FastTextCollection();
			foreach(DosFormEntry entry in List)
				res.Add(entry.ToFastText());
			return res;
		}

		public void FromFastTextCollection(FastTextCollection col)
		{
			Clear();
			foreach(FastText st in col)
			{
				DosFormEntry entry = new DosFormEntry();
				entry.FromFastText(st);
				Add(entry);
			}
		}

		public ModelList ToModelList()
		{
			ModelList res = new ModelList();
			foreach(DosFormEntry entry in this)
				res.Add(entry.ToModel());
			return res;
		}

		public void FromModelList(ModelList list)
		{
			Clear();
			foreach(IModel m in list)
			{
				DosFormEntry entry = new DosFormEntry();
				entry.FromModel(m);
				Add(entry);
			}
		}

		/// <summary>
		/// Entries with the maxlinenum marker are left out. Entries before the first negative XPos
		/// form the header, negative ones form the line area, and any non-negative entry after the
		/// first negative one goes to the footer. For example, XPos 5, -1, 3, -10 gives header [5],
		/// lines [-1, -10] and footer [3].
		/// </summary>
		public void SplitInfoAreas(DosFormEntriesCollection headerEntries, DosFormEntriesCollection linesEntries, DosFormEntriesCollection footerEntries)
		{
			bool printingLines_currentArea = false;

			headerEntries.Clear();
			linesEntries.Clear();
			footerEntries.Clear();

			for(int i = 0; i < Count; i++)
			{
				DosFormEntry entry = this[i];
				if (entry.Variable.ToLower() == "maxlinenum")
					continue;

				if(entry.XPos < 0)
				{
					linesEntries.Add(entry);
					printingLines_currentArea = true;
				}
				else if(!printingLines_currentArea)
					headerEntries.Add(entry); // πριν τις γραμμές
				else
					footerEntries.Add(entry); // μετά τις γραμμές
			}
		}

		public int GetAvailableLines()
		{
			// The first maxlinenum entry, matched case-insensitively, holds the per-page line
			// count in its Pic; the result is 0 when there is none.
			for(int i = 0; i < Count; i++)
			{
				DosFormEntry entry = this[i];
				if(entry.Variable.ToLower() == "maxlinenum")
					return Cv.ToInteger(entry.Pic);
			}
			return 0;
		}

		public void PrintPartialForm(PrintFormMacros macros, DosFormBuffer buffer, bool printingLines = false, bool isLastLine = false)
		{
			for(int i = 0; i < Count; i++)
			{
				DosFormEntry entry = this[i];

				// While the last detail row is printed, LF is ignored, so that row's entries stay
				// on the current line.
				if(entry.LF > 0 && !(printingLines && isLastLine))
					buffer.NewLine();

				// Negative line-area positions become columns; with the buffer at column 1, XPos
				// -12 appends 11 spaces.
				buffer.GotoCol(Math.Abs(entry.XPos));
				int visibleWidth = 0;
				string text = entry.GetPrintableString(macros, ref visibleWidth);
				buffer.Print(text, visibleWidth);
			}
		}
	}

	public class DosFormBuffer
	{
		StringBuilder printBuffer = new StringBuilder();
		/// <summary>
		/// One-based column of the next printed character; only visible widths advance it.
		/// </summary>
		int printBufferCol = 1;

		public void GotoCol(int col)
		{
			// The column only moves forward: if it is already past col, nothing is added and the
			// text follows directly.
			while(printBufferCol < col)
			{
				printBuffer.Append(' ');
				printBufferCol++;
			}
		}

		public void NewLine()
		{
			printBuffer.Append(RawPrinter.NewLine);
			printBufferCol = 1;
		}

		public void Eject()
		{
			printBuffer.Append(RawPrinter.FormFeed);
			printBufferCol = 1;
		}

		public void Print(string data, int visibleWidth)
		{
			printBuffer.Append(data);
			printBufferCol += visibleWidth;
		}

		public void Send(string printerName, string jobName)
		{
			// The whole form is logged, then handed to RawPrinter as one job encoded with code
			// page 737.
			string allText = printBuffer.ToString();
			QuarofenLog.Debug("----- Form Begins -----");
			QuarofenLog.Debug(allText);
			QuarofenLog.Debug("----- Form Finished -----");
			RawPrinter.Start();
			RawPrinter.Print(allText);
			RawPrinter.Flush(printerName, jobName, Encoding.GetEncoding(737));
		}
	}

}
