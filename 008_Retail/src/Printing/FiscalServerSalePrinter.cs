using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Em;
using EvriRio;
using Retail.AppModel;

namespace Retail.Printing
{
    // Για να τυπώσει μια ήδη αποθηκευμένη απόδειξη:
    // 1) Δημιουργείται ένα .txt αρχείο με όλα τα σχετικά στοιχεία για την εκτύπωση 
    // 2) To  .txt αρχείο μεταφέρεται στον φάκελο που ελέγχει η βάση FISCALSERVER
    // 3) O FiscalServer βρίσκει το .txt και εκτυπώνει την απόδειξη όπως το έδωσε το ERP
    // 4) O FiscalServer μεταφέρει το .txt στον υποφάκελο ΟΚ ή ΑΤΕΛΗ
    // 5) O FiscalServer εντυπώνει τον ΚΑΤΑΧΩΡΗΤΙΚΟ ΑΡΙΘΜΟ ΦΟΡΟΛΟΓΙΑΣ στο .txt στο πεδίο 16
    // 6) To ERP ελέγχει το αποτέλεσμα στη βάση SALETS.FISCALINF [για να τυπωθεί η απόδειξη] 
    //    και στο πεδίο TXT_POS_CONTENT_OUT [για να πάρει τον κατ.ΑΦ.] 

    

    class FiscalServerSalePrinter : ISalePrinter
    {
        private EvriRio.QuarofenEnvironment environment;
        private RetailRegisterRec register = null;

        public FiscalServerSalePrinter(EvriRio.QuarofenEnvironment environment, RetailRegisterRec register)
        {
            this.environment = environment;
            this.register = register;
        }

        public void Print(RetailSaleRec sale)
        {
            // File name is unique per register, invoice, date and time; the invoice number is
            // padded to 8 digits and colons are replaced because they are not allowed in Windows
            // file names. Example: retail_01_00000042_2024-03-05_14-07-09.txt.
            string fname = "retail_" + sale.RegNo + "_" + sale.InvNo.ToString().PadLeft(8, '0') + "_" + sale.InvDate.ToString("yyyy-MM-dd") + "_" + sale.InvTime.Replace(':', '-') + ".txt";
            
            
            // The file is created straight in the watched folder, so the server may see it before
            // it is fully written.
            using (StreamWriter writer = File.CreateText(Path.Combine(register.FiscalServerFolder, fname)))
            {
                printHeader(sale, writer);

                foreach (RetailSaleLineRec line in sale.Lines)
                    printLine(sale, line, writer);

                printFooter(sale, writer);

                writer.Close();
            }
        }

        private void printHeader(RetailSaleRec sale, StreamWriter writer)
        {
            // Record type 0 is the slip header; its six fields keep fixed positions.
            printFields(new string[]{
					"0",			// 0.1 Not used
					"1",  			// 0.2 Number of copies 
					"1",  			// 0.3 Only 1 slip printer in the list
					sale.Cashier,				// 0.4 Name of operator
					string.Empty,	// 0.5 Ημερομηνία από F13 View απόδειξης - Απλώς σκαρτάρεται από το material.dll
					string.Empty	// 0.6 Ώρα από F13 View απόδειξης - Απλώς σκαρτάρεται από το material.dll
				}, writer);
        }

        private void printLine(RetailSaleRec sale, RetailSaleLineRec line, StreamWriter writer)
        {
            // Upper-cased, and '/' is replaced by '-' before writing into the '^'-separated
            // record.
            string descrip = line.Descrip.ToUpper().Replace('/','-');
            string qty = Cv.ToString(line.Qty, 3, string.Empty, ".");
            string unitprice = Cv.ToString(line.MixedUnitPrice, 2, string.Empty, ".");
            // The VAT percentage is sent, not the tax code itself, with '.' as the decimal
            // separator.
            string taxCode = Cv.ToString(((EmDatabase)sale.Table.Database).VatCategories.GetPercentageOrZero(line.TaxCode), 2, string.Empty, ".");

            printFields(new string[]{
					"1", 
					"S", 
					descrip,
					string.Empty, 
					qty, 
					unitprice, 
					"0",
					taxCode
			}, writer);


            // A discount goes on its own type 2 record right after the item it applies to.
            if (line.DiscountAmount != 0)
            {
                string discount = Cv.ToString(line.DiscountAmount, 2, string.Empty, ".");
                printFields(new string[]{
					"2", 
					"1", 
					discount,
					"0", 
					string.Empty, 
					string.Empty 
				}, writer);
            }
        }

        private void printFooter(RetailSaleRec sale, StreamWriter writer)
        {
            // Type 3 payment records: code 2 is card, code 1 is cash; only positive amounts are
            // written.
            if (sale.PaidCard > 0)
            {
                string payment = Cv.ToString(sale.PaidCard, 2, string.Empty, ".");
                printFields(new string[]{
					"3", 
					payment, 
					"2",
					string.Empty, 
					"1", 
					string.Empty 
				}, writer);
            }

            if (sale.PaidCash > 0)
            {
                string payment = Cv.ToString(sale.PaidCash, 2, string.Empty, ".");
                printFields(new string[]{
					"3", 
					payment, 
					"1",
					string.Empty, 
					"1", 
					string.Empty 
				}, writer);
            }
        }

        private void printFields(IEnumerable<string> fields, StreamWriter writer)
        {
            // Every field, the last one too, ends with '^'.
            writer.WriteLine(String.Join("^", fields) + "^");
        }
    }
}
