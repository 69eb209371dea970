/*
 * Base for transaction master records such as receipts. Virtual members give neutral defaults that
 * each transaction kind overrides: its type pin, captions, print form prefix, and the code,
 * series, number, date and time that identify it. Comments live in the ArNotes table, keyed by a
 * per-kind file flag plus code, series and number, and are loaded, saved or deleted through that
 * key. Printing reads the form, copy count, printer and tray from the transaction type's print
 * form text, builds macros for the header and each line, and hands them to the print form
 * executor; PRNFLAG records that a document was printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvriRio;
using EvriRio.Gsis;
using EvriRio.XML;
using EvriRio.PrintForms;
using System.IO;
using Em.Artabl.Records;
using Em.Artabl;
using Em.Strategies;


namespace Em
{
	public class TransactionMasterRec: MasterDetailMasterRec
	{
		public TransactionMasterRec(Table table)
			: base(table)
		{}
		
		// ==================================================================================================
		//  Virtual abstract methods
		// ==================================================================================================
		public virtual Artabl.Pin InvCodePin { get { return Artabl.Pin.None; } }
		public virtual string GreekCaptionSingular { get { return "Κίνηση"; } }
		public virtual string GreekCaptionPlural { get { return "Κινήσεις"; } }
		public virtual string PrintFormsPrefix { get { return "XXX"; } }

		public virtual string Caption
		{ get { return this.InvCode + " " + this.InvSeira + "-" + this.InvNo; } }
		
		/// <summary>
		/// These defaults return empty or zero values and ignore assignments, so a subclass that
		/// does not override them identifies as an empty code with series 0 and number 0.
		/// </summary>
		public virtual string InvCode { get { return String.Empty; } set { } }
		public virtual int InvSeira { get { return 0; } set { } }
		public virtual int InvNo { get { return 0; } set { } }
		public virtual DateTime InvDate { get { return DateTime.MinValue; } set { } }
		public virtual string InvTime { get { return String.Empty; } set { } }
		public virtual string GetFriendlyIdentification() { return String.Empty; }
		
		/// <summary>
		/// Throws until a subclass supplies its flag, so the comment methods below work only for
		/// kinds that override it.
		/// </summary>
		protected virtual int ArnoteFileFlag { get { throw new NotImplementedException("Unknown arnote file flag"); } }

		public string LoadComment()
		{
			// The four key parts must match what SaveComment writes, or saved comments would not
			// be found again.
			var pk = new PrimaryKey();
			pk["FILEFLAG"] = this.ArnoteFileFlag;
			pk["INVCODE"] = this.InvCode;
			pk["SEIRA"] = this.InvSeira;
			pk["INVNO"] = this.InvNo;

			var arnoteRec = (ArNoteRec) ((EmDatabase) this.table.Database).ArNotes.LoadRec(pk);

			// A missing note row means no comment, returned as an empty string.
			if (arnoteRec == null)
				return string.Empty;

			return arnoteRec.Notes;
		}
		
		public void SaveComment(string comment)
		{
			var pk = new PrimaryKey();
			pk["FILEFLAG"] = this.ArnoteFileFlag;
			pk["INVCODE"] = this.InvCode;
			pk["SEIRA"] = this.InvSeira;
			pk["INVNO"] = this.InvNo;

            var arnoteRec = (ArNoteRec) ((EmDatabase) this.table.Database).ArNotes.LoadRec(pk);

			// Creates the note row on the first save and sets every key field from this
			// transaction; later saves only replace the text.
			if (arnoteRec == null)
			{
				arnoteRec = (ArNoteRec) ((EmDatabase) this.table.Database).ArNotes.Create();
				
				arnoteRec.FileFlag = this.ArnoteFileFlag;
				arnoteRec.InvCode = this.InvCode;
				arnoteRec.Seira = this.InvSeira;
				arnoteRec.InvNo = this.InvNo;
				arnoteRec.Notes = comment;
				arnoteRec.Insert();
			}
			else
			{
				arnoteRec.Notes = comment;
				arnoteRec.Update();
			}
		}
		
		public virtual void DeleteComment()
		{
			var pk = new PrimaryKey();
			pk["FILEFLAG"] = this.ArnoteFileFlag;
			pk["INVCODE"] = this.InvCode;
			pk["SEIRA"] = this.InvSeira;
			pk["INVNO"] = this.InvNo;

            var arnoteRec = (ArNoteRec) ((EmDatabase) this.table.Database).ArNotes.LoadRec(pk);

			// Deleting when no note exists does nothing.
			if (arnoteRec != null)
				arnoteRec.Delete();
		}

		override public FastText ToFastText()
		{
			var ft = base.ToFastText();
			// Adds bridge information to the text that the base produces.
			EmLogic.AddBridgeInfo(this, ft);
			return ft;
		}

		virtual public void Post(bool forwards)
		{}
		
		virtual public ElineData GetElineData()
		{
			return null;
		}

		virtual public void PostToBridge(BridgeChangeType changeType)
		{}

		// ==================================================================================================
		//  Printing
		// ==================================================================================================
		public bool Print(bool onlyIfNeeded)
		{
			string abbreviation, printFormCode, printerName, isKaysimo;
			int trayNum, copies;
			this.findPrintingParameters(
				out abbreviation, out printFormCode, out printerName, out trayNum, out copies, out isKaysimo);

			// With onlyIfNeeded, a missing form or printer returns false quietly; otherwise each
			// case throws.
			if (printFormCode == null || printFormCode.Length == 0)
			{
				if (onlyIfNeeded)
					return false;
					throw new Exception("Δεν έχει οριστεί φόρμα εκτύπωσης");
			}
			
			if (printerName == null || printerName.Length == 0)
			{
				if (onlyIfNeeded)
					return false;
				else
					throw new Exception("Δεν βρέθηκε εκτυπωτής");
			}

			// Falls back to the code when the type has no abbreviation.
			if (abbreviation == null || abbreviation.Length == 0)
				abbreviation = this.InvCode;
			
			// The job caption is the date as yyyyMMdd, then code, number and series joined by
			// underscores, for example date_AB_17_1.
			string jobCaption = this.InvDate.ToString("yyyyMMdd") + "_"
				+ this.InvCode + "_" + this.InvNo + "_" + this.InvSeira;

			PrinterInfo printerInfo = PrinterManager.GetPrinterInfo(printerName);


			// Lines are loaded only when none are present, so lines already in memory are printed
			// as they are.
			if (this.RelatedModelList("Lines") == null || this.RelatedModelList("Lines").Count == 0)
				this.LoadLines();


			CompanyData companyData = ((EmDatabase) this.table.Database).CompanySettings.GetCompanyData();
			
			PrintFormMacros macros = new PrintFormMacros();
			// Header macros get the full line list and the printer's tax machine type.
			EmPrintFormMacros.GeneratePrintFormMacros(macros, this.table, this, null, this.RelatedModelList("Lines"), printerInfo.TaxMachineType);
			
			List<PrintFormMacros> macrosForLines = new List<PrintFormMacros>();
			ModelList lines = this.RelatedModelList("Lines");
			
			if (lines != null)
			{
				foreach (Record rec in lines)
				{
					PrintFormMacros lineMacros = new PrintFormMacros();
					// Each line gets its own macro set, built with this master record and the full
					// line list passed in.
					EmPrintFormMacros.GeneratePrintFormMacros(lineMacros, rec.Table, rec, this,  this.RelatedModelList("Lines"), printerInfo.TaxMachineType);
					macrosForLines.Add(lineMacros);
				}
			}

			ExecutorParams exP = new ExecutorParams(this.table.Database.Environment.RootTables);
			exP.PrinterName = printerName;
			exP.TrayNum = trayNum;
			exP.PrintFormDomain = this.PrintFormsPrefix;
			exP.PrintFormCode = printFormCode;
			exP.JobCaption = jobCaption;
			exP.Copies = copies;

			Executor exe = new Executor();
			exe.PrintAsForm(exP, companyData, macros, macrosForLines);

			return true;
		}
		
		protected void findPrintingParameters(out string abbreviation, out string printFormCode, out string printerName, out int trayNum, out int copies, out string isKaysimo)
		{
			abbreviation = null;
			printFormCode = null;
			printerName = null;
			isKaysimo = "";
			trayNum = 0;
			copies = 1;

			// The pin selects the type subtable and InvCode selects the row within it; without a
			// subtable, printing throws.
			SubTable subTable = ((EmDatabase) this.table.Database).Artabl.FindSubTableByPinValue(this.InvCodePin);
			
			if (subTable == null)
				throw new Exception("Cannot find subtable for " + this.InvCodePin.ToString());
			
			ArtablRec artablRec = (ArtablRec) subTable.LoadRec(this.InvCode);
			
			string printFormInfo = string.Empty;
			
			// Each listed type record carries PrintFormInfo and Abbreviation; a record of any
			// other type throws.
			if (artablRec is SalesTypeArtablRec)
			{
				printFormInfo = ((SalesTypeArtablRec) artablRec).PrintFormInfo;
				abbreviation = ((SalesTypeArtablRec) artablRec).Abbreviation;
			}
			else if (artablRec is PurchTypeArtablRec)
			{
				printFormInfo = ((PurchTypeArtablRec) artablRec).PrintFormInfo;
				abbreviation = ((PurchTypeArtablRec) artablRec).Abbreviation;
			}
			else if (artablRec is IncomeTypeArtablRec)
			{
				printFormInfo = ((IncomeTypeArtablRec) artablRec).PrintFormInfo;
				abbreviation = ((IncomeTypeArtablRec) artablRec).Abbreviation;
			}
			else if (artablRec is PaymentTypeArtablRec)
			{
				printFormInfo = ((PaymentTypeArtablRec) artablRec).PrintFormInfo;
				abbreviation = ((PaymentTypeArtablRec) artablRec).Abbreviation;
			}
			else if (artablRec is DiakinisiTypeArtablRec)
			{
				printFormInfo = ((DiakinisiTypeArtablRec) artablRec).PrintFormInfo;
				abbreviation = ((DiakinisiTypeArtablRec) artablRec).Abbreviation;
			}
			else if (artablRec is ParagogiTypeArtablRec)
			{
				printFormInfo = ((ParagogiTypeArtablRec) artablRec).PrintFormInfo;
				abbreviation = ((ParagogiTypeArtablRec) artablRec).Abbreviation;
			}
			else if (artablRec is AxiogrTxnTypeArtablRec)
			{
				printFormInfo = ((AxiogrTxnTypeArtablRec) artablRec).PrintFormInfo;
				abbreviation = ((AxiogrTxnTypeArtablRec) artablRec).Abbreviation;
			}
			else if (artablRec is EconomicTxnArtablRec)
			{
				printFormInfo = ((EconomicTxnArtablRec) artablRec).PrintFormInfo;
                abbreviation = ((EconomicTxnArtablRec) artablRec).Abbreviation;
			}
			else if (artablRec is WorkNoteTypeArtablRec)
			{
				printFormInfo = ((WorkNoteTypeArtablRec) artablRec).PrintFormInfo;
				abbreviation = ((WorkNoteTypeArtablRec) artablRec).Abbreviation;
			}
			else if(artablRec is CorrectionTypeArtablRec)
			{
				printFormInfo = ((CorrectionTypeArtablRec) artablRec).PrintFormInfo;
				abbreviation = ((CorrectionTypeArtablRec) artablRec).Abbreviation;
			}
			else
			{
                throw new Exception("Αγνωστος τύπος παραμέτρων κίνησης: " + artablRec.GetType().ToString());
			}
			
			// PrintFormInfo is fixed-position text: the first four characters are the form code,
			// the character at index 5 is the copy count, and the rest from index 6 names the
			// printer, optionally followed by > and a tray. For "FRM1 2Laser>2" this yields form
			// FRM1, 2 copies, printer prefix Laser and tray 1.
			printFormCode = printFormInfo.SubStr(0, 4).Trim();
			
			if (printFormCode.Length == 0)
			{
				// A blank form code returns here with the printer still null, so Print reports
				// that no form is set.
				return;
			}
			
			copies = printFormInfo.SubStr(5, 1).ToInteger();
			// A copy count below 1 becomes 1.
			copies = Math.Max(copies, 1);

			string printerStr = printFormInfo.SubStr(6, 999).Trim();
			trayNum = 0;

			int greaterThanPos = printerStr.IndexOf(">");
			if (greaterThanPos != -1)
			{
				trayNum = printerStr.SubStr(greaterThanPos + 1, 999).Trim().ToInteger();
				// Trays are written starting at 1 but stored starting at 0, so >2 gives 1; without
				// > the tray stays 0.
				trayNum -= 1;
				
				printerStr = printerStr.SubStr(0, greaterThanPos);
			}

			// Printer choice falls through three steps: a printer whose name starts with the given
			// prefix, then the environment's default printer, then the Windows default.
			printerName = string.Empty;

			if (printerStr.Length > 0)
				printerName = PrinterManager.FindPrinterByPrefix(printerStr);

			if (printerName == null || printerName.Length == 0)
				printerName = this.table.Database.Environment.DefaultPrinter;
			
			if (printerName == null || printerName.Length == 0)
				printerName = PrinterManager.GetWindowsDefaultPrinter();
		}
		// ==================================================================================================
		//  End: Printing
		// ==================================================================================================

		// ==================================================================================================
		//  Printed Flag
		// ==================================================================================================
		public bool IsPrinted()
		{
			// Any non-zero PRNFLAG counts as printed.
			return this.intField("PRNFLAG") != 0;
		}
		
		public void MarkAsPrinted()
		{
			// Sets the flag to 1 and saves it at once through Update with just that field name, so
			// the caller needs no separate save.
			this.setField("PRNFLAG", 1);
			this.Update("PRNFLAG");
		}
		// ==================================================================================================
		//  End: Printed Flag
		// ==================================================================================================
	}
}
