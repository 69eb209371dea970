/*
 * Fills a PrintFormMacros collection with named values that an electronic print form can
 * substitute, taken from one record of a known table together with related lookups, totals and
 * formatted strings. GeneratePrintFormMacros is the single public entry point: it tests the
 * runtime type of the table in a fixed order and hands off to exactly one private generator, then
 * returns. Each generator calls macros.Set with a Greek caption, a macro name and either a
 * computed value or a record-and-column pair, so the same macro names appear whether a record was
 * passed or not. Header generators can also receive the detail lines to total them, and line
 * generators can receive the parent header to reuse its discount. A table type with no matching
 * branch ends in an exception instead of an empty macro set.
 */
using System;
using EvriRio;
using Gsis = EvriRio.Gsis;
using Strats = Em.Strategies;
using Em.Artabl.Records;

namespace Em
{
    //Stores macros for use in Electronic Forms
    public class EmPrintFormMacros
    {
        /// <summary>
        /// Chooses the generator from the table's runtime type, not from the record's type. The
        /// first matching test wins, so if one table class ever derives from another, the branch
        /// order decides which generator runs. rec may be null, and each generator then still
        /// registers every macro with blank or zero values, which lets a caller list the available
        /// macros without a record. possibleParentRecord is passed only to the line generators and
        /// possibleDetailRecords only to header generators; taxMachineType is forwarded to several
        /// header generators, none of which reads it in their shown bodies.
        /// </summary>
        public static void GeneratePrintFormMacros(PrintFormMacros macros, Table table, Record rec = null, Record possibleParentRecord = null, ModelList possibleDetailRecords = null, Gsis.TaxMachineType taxMachineType = Gsis.TaxMachineType.None)
        {
            EmDatabase em = (EmDatabase)table.Database;

            // Sales and purchases share one generator, which then checks again whether the table
            // is a SaleTable to pick customer or vendor tables, key columns and type lists.
            if ((table is SaleTable) || (table is PurchTable))
            {
                generateSalesPurchasesMacros(macros, table, rec, possibleDetailRecords, taxMachineType);
                // Each branch returns right after its generator, so one call never mixes macros
                // from two table kinds.
                return;
            }

            if ((table is SaleLineTable) || (table is PurchLineTable))
            {
                generateSalesPurchasesLinesMacros(macros, table, rec, possibleParentRecord);
                return;
            }

            if ((table is IncomeTable) || (table is PaymentTable))
            {
                generateIncomePaymentMacros(macros, table, rec);
                return;
            }

            if (table is AxiogrTxnsTable)
            {
                generateAxiogrTxnsMacros(macros, table, rec);
                return;
            }

            if (table is EcoTransactionsTable)
            {
                generateEconomicTransactionsMacros(macros, table, rec);
                return;
            }

            if (table is AxiogrLineTable)
            {
                generateAxiogrLineMacros(macros, table, rec);
                return;
            }

            if (table is ItemTable)
            {
                generateItemMacros(macros, table, rec);
                return;
            }

            if (table is ItemLotTable)
            {
                generateItemLotMacros(macros, table, rec);
                return;
            }

            if (table is ItemSerialNumsTable)
            {
                generateItemSerialNumberMacros(macros, table, rec);
                return;
            }

            if (table is ItemDimensionsTable)
            {
                generateItemDimensionMacros(macros, table, rec);
                return;
            }

            if ((table is CustomerTable) || (table is VendorTable))
            {
                generateCustomerVendorMacros(macros, table, rec);
                return;
            }

            if (table is DiakinisiTable)
            {
                generateDiakinisiMacros(macros, table, rec, possibleDetailRecords, taxMachineType);
                return;
            }

            if (table is ParagogiTable)
            {
                generateParagogiMacros(macros, table, rec, possibleDetailRecords);
                return;
            }

            if (table is DiakinisiLineTable)
            {
                generateDiakinisiLineMacros(macros, table, rec);
                return;
            }

            if (table is ParagogiLineTable)
            {
                generateParagogiLineMacros(macros, table, rec);
                return;
            }

            if (table is CorrectionsTable)
            {
                // From here on several branches cast rec to the concrete record class before the
                // call; a null rec casts without error, but a record of another class raises
                // InvalidCastException before any macro is set.
                generateCorrectionMacros(macros, table, (CorrectionRec)rec, possibleDetailRecords, taxMachineType);
                return;
            }

            if (table is CorrectionLinesTable)
            {
                generateCorrectionLineMacros(macros, table, (CorrectionLineRec)rec);
                return;
            }

            if (table is WarrantiesTable)
            {
                generateWarrantyMacros(macros, table, rec);
                return;
            }

            if (table is InstallationsTable)
            {
                generateInstallationMacros(macros, table, (InstallationRec)rec);
                return;
            }

            if (table is InstallationItemsTable)
            {
                generateInstallationLineMacros(macros, table, (InstallationItemRec)rec, possibleParentRecord);
                return;
            }

            if (table is WorkNotesTable)
            {
                generateWorkNoteMacros(macros, table, (WorkNoteRec)rec, possibleDetailRecords);
                return;
            }

            if (table is WorkNoteItemsTable)
            {
                generateWorkNoteLinesMacros(macros, table, (WorkNoteItemRec)rec, possibleParentRecord);
                return;
            }

            if (table is RetailSalesTable)
            {
                generateRetailSaleMacros(macros, table, (RetailSaleRec)rec, possibleDetailRecords, taxMachineType);
                return;
            }

            if (table is RetailSaleLinesTable)
            {
                generateRetailSaleLineMacros(macros, table, (RetailSaleLineRec)rec, possibleParentRecord);
                return;
            }

            // Reached only when no branch matched; the message carries the full type name of the
            // table so the unsupported table can be identified.
            throw new Exception("Cannot Generate PrintFormMacros for table of type \"" + table.GetType().ToString() + "\"");
        }

        /// <summary>
        /// Builds header macros for a sale or purchase document: document identity, dates, shipping
        /// and payment lookups, agency, related order, the customer or vendor and the delivery
        /// party, per-VAT-category values, discount and balance figures, several totals with and
        /// without the lines flagged by IS_KENO, related-document text, note lines, e-line data and
        /// the user name. Lookups into other tables run only when rec is not null, so with a null
        /// rec every computed macro falls back to an empty string or zero. The detail lines, when
        /// given, feed the quantity, discount and IS_KENO sums.
        /// </summary>
        private static void generateSalesPurchasesMacros(PrintFormMacros macros, Table table, Record rec, ModelList possibleDetailRecords, Gsis.TaxMachineType taxMachineType)
        {
            EmDatabase em = (EmDatabase)table.Database;

            // The Greek word is appended to the code caption further down, giving "Κωδ. πελάτη"
            // for sales and "Κωδ. προμηθευτή" for purchases.
            string strCustVend = (table is SaleTable) ? "πελάτη" : "προμηθευτή";
            // This column name is used both to read the partner code from the document and as the
            // key column when loading the partner, so the partner table must be keyed on the same
            // column name.
            string strCustVendColumn = (table is SaleTable) ? "CUSTNO" : "VENDNO";

            // The conditional needs the cast to Table because the two branches return different
            // table classes.
            Table tblCustVend = (table is SaleTable) ? (Table)em.Customers : em.Vendors;
            // The same document-type list serves both the document's own INVCODE title and the
            // related order's PO_CODE title below.
            SubTable stInvCodes = (table is SaleTable) ? em.Artabl.SaleTypes : em.Artabl.PurchTypes;
            SubTable stSalesmen = (table is SaleTable) ? em.Artabl.Salesmen : em.Artabl.Antiprosopoi;

            macros.Set("Κωδ. παρ/κού", "mcodpar", rec, "INVCODE");
            string s_mparname = string.Empty;
            // The title is looked up in the type list by the INVCODE text; when rec is null the
            // title stays empty while the code macro above is still registered.
            if (rec != null)
                s_mparname = stInvCodes.GetDescription(Cv.ToString(rec["INVCODE"]));
            macros.Set("Τίτλος παρ/κού", "mparname", s_mparname);
            macros.Set("Σειρά (num)", "mseira", rec, "SEIRA");
            // With no record the series number 0 is formatted, so mseirastr holds whatever
            // GetSeiraStr returns for 0.
            string s_mseirastr = EmLogic.GetSeiraStr(rec == null ? 0 : Cv.ToInteger(rec["SEIRA"]));
            macros.Set("Σειρά (γράμμα)", "mseirastr", s_mseirastr);
            macros.Set("Α/Α", "minvno", rec, "INVNO");
            string txnid = string.Empty;
            if (rec != null)
            {
                // Composite key: the code text, the series padded to two digits and the number
                // padded to eight. For INVCODE "A1", SEIRA 3 and INVNO 125 this gives "A1" + "03"
                // + "00000125" = "A10300000125". PadLeft never truncates, so a series of 100 or
                // more adds a third digit and the key gets longer.
                txnid = Cv.ToString(rec["INVCODE"]) + Cv.ToInteger(rec["SEIRA"]).ToString().PadLeft(2, '0') + Cv.ToInteger(rec["INVNO"]).ToString().PadLeft(8, '0');
            }
            macros.Set("Σύνθετο κλειδί κίνησης", "txnid", txnid);
            macros.Set("Ημ/νία παρ/κού", "minvdte", rec, "INVDTE");
            // The same INVDTE column is exposed under two macro names, so forms using either name
            // keep working.
            macros.Set("Ημ/νία παρ/κού", "m0invdte", rec, "INVDTE");
            // Taken from the clock at generation time, not from the document, in 24-hour form such
            // as "14:05"; printing the same document twice can show two different times.
            macros.Set("Ωρα (τρέχουσα)", "time", DateTime.Now.ToString("HH:mm"));
            macros.Set("ΔΑ Τόπος αποστολής", "mda_apo", rec, "DA_APO");
            macros.Set("ΔΑ Τόπος προορισμού", "mda_pros", rec, "DA_PROS");
            macros.Set("ΔΑ Σκοπός διακίνησης", "mda_skopos", rec, "DA_SKOPOS");
            macros.Set("Ημ/νία εκτέλεσης", "mordate", rec, "ORDATE");
            string s_mshipvia = string.Empty;
            string s_mpterms = string.Empty;
            string s_msalesmn = string.Empty;
            string s_mdrom = string.Empty;
            if (rec != null)
            {
                // Each code is turned into its title through its own lookup list; the salesman
                // list differs for sales and purchases and was chosen above.
                s_mshipvia = em.Artabl.ShippingMeans.GetDescription(Cv.ToString(rec["SHIPVIA"]));
                s_mpterms = em.Artabl.PaymentTerms.GetDescription(Cv.ToString(rec["PTERMS"]));
                s_msalesmn = stSalesmen.GetDescription(Cv.ToString(rec["SALESMN"]));
                s_mdrom = em.Artabl.Dromologia.GetDescription(Cv.ToString(rec["DROM"]));
            }
            macros.Set("Μεταφορικό μέσο (κωδ)", "mshipvia", rec, "SHIPVIA");
            macros.Set("Μεταφορικό μέσο (τίτλος)", "strship", s_mshipvia);
            macros.Set("Τρόπος πληρωμής (κωδ)", "mpterms", rec, "PTERMS");
            macros.Set("Τρόπος πληρωμής (τίτλος)", "strterms", s_mpterms);
            macros.Set("Πωλητής (κωδ)", "msalesmn", rec, "SALESMN");
            macros.Set("Πωλητής (τίτλος)", "strsales", s_msalesmn);
            macros.Set("Δρομολόγιο (κωδ)", "mdrom", rec, "DROM");
            macros.Set("Δρομολόγιο (τίτλος)", "strdrom", s_mdrom);
            string mprakteio1 = string.Empty;
            string mprakteio2 = string.Empty;
            string mprakteio3 = string.Empty;
            if (rec != null)
            {
                // Loads the agency entry by the PRAKTOREIO code; if none is found the three agency
                // macros stay empty.
                PraktoreioArtablRec ipr = (PraktoreioArtablRec)em.Artabl.Praktoreia.LoadRec(Cv.ToString(rec["PRAKTOREIO"]));
                if (ipr != null)
                {
                    mprakteio1 = ipr.PaDescr;
                    mprakteio2 = ipr.Address;
                    mprakteio3 = ipr.Notes;
                }
            }
            macros.Set("Πρακτορείο περιγραφή", "prakt1", mprakteio1);
            macros.Set("Πρακτορείο διεύθυνση", "prakt2", mprakteio2);
            macros.Set("Πρακτορείο σημειώσεις", "prakt3", mprakteio3);
            string s_mordname = string.Empty;
            string s_morder2 = string.Empty;
            if (rec != null)
            {
                // The related order's title is looked up in the same type list as the document's
                // own type.
                s_mordname = stInvCodes.GetDescription(Cv.ToString(rec["PO_CODE"]));
                s_morder2 = EmLogic.GetSeiraStr(Cv.ToInteger(rec["PO_SEIRA"]));
            }
            macros.Set("Σχ.Παρ/κό κωδικός", "mpocode", rec, "PO_CODE");
            macros.Set("Σχ.Παρ/κό τίτλος", "mordname", s_mordname);
            macros.Set("Σχ.Παρ/κό σειρά (αριθμός)", "mposeira", rec, "PO_SEIRA");
            macros.Set("Σχ.Παρ/κό σειρά (γραμμα)", "mposeirastr", s_morder2);
            macros.Set("Σχ.Παρ/κό Α/Α", "mponum", rec, "PO_NUM");
            macros.Set("Σχ.Παρ/κό Ημ/νία", "morderdte", rec, "PO_DATE");
            string s_morder = string.Empty;
            if (rec != null)
            {
                // Joins the related order's code, series letter and number with single spaces, for
                // example "A1", the series string for PO_SEIRA and "77" become "A1 <series> 77".
                // When rec is null the macro is an empty string, not two spaces.
                s_morder += Cv.ToString(rec["PO_CODE"]);
                s_morder += " " + EmLogic.GetSeiraStr(Cv.ToInteger(rec["PO_SEIRA"]));
                s_morder += " " + Cv.ToString(rec["PO_NUM"]);
            }
            macros.Set("Σχ.Παρ/κό Κ+Σ+Α", "morder", s_morder);
            // "FUEL_CODE-DESCR" is passed as a column name as it stands; the value it yields
            // depends on how the record resolves that name.
            macros.Set("Σχ.Παρ/κο Καυσίμων Τίτλος", "fuelname", rec, "FUEL_CODE-DESCR");
            macros.Set("Σχ.Παρ/κο Καυσίμων Σειρά", "fuelseira", rec, "FUEL_SEIRA");
            macros.Set("Σχ.Παρ/κο Καυσίμων A/A", "fuelnum", rec, "FUEL_NUM");
            Record icustvend = null;
            // The partner is loaded through a PrimaryKey built from the key column and the
            // document's value in it; without a record, or when nothing is found, icustvend stays
            // null and all partner macros below are set from a null record.
            if (rec != null)
                icustvend = (Record)tblCustVend.LoadRec(new PrimaryKey(strCustVendColumn, rec[strCustVendColumn]));
            // The caption is built at run time, so sale and purchase forms list the code under
            // different captions while sharing the macro name mcustno.
            macros.Set("Κωδ. " + strCustVend, "mcustno", rec, strCustVendColumn);
            macros.Set("Επωνυμία", "mcompany1", icustvend, "COMPANY");
            macros.Set("Διεύθυνση", "maddress1", icustvend, "ADDRESS1");
            macros.Set("Περιοχή", "mstate1", icustvend, "ADDRESS2");
            macros.Set("Πόλη", "mcity1", icustvend, "CITY");
            macros.Set("Τ.Κ.", "mzip1", icustvend, "ZIP");
            macros.Set("ΑΦΜ", "mafm", icustvend, "AFM");
            macros.Set("Χώρα ΑΦΜ", "mafmct", icustvend, "AFMCNT");
            macros.Set("ΔΟΥ", "mdoy", icustvend, "GLLINK");
            macros.Set("Τηλ. 1", "mphone1", icustvend, "PHONE1");
            macros.Set("Τηλ. 2", "mphone2", icustvend, "PHONE2");
            macros.Set("Fax", "mfax", icustvend, "FAX");
            macros.Set("Email", "email", icustvend, "EMAIL");
            macros.Set("Website", "website", icustvend, "WEB_URL");
            macros.Set("Υπεύθυνος 1", "mcontact1", icustvend, "CONTACT1");
            macros.Set("Υπεύθυνος 2", "mcontact2", icustvend, "CONTACT2");
            macros.Set("statcode", "mstatcode", icustvend, "STATCODE");
            macros.Set("Επάγγελμα (κωδ)", "mjob", icustvend, "JOB");
            // The job title needs a second lookup by the partner's JOB code and is done only when
            // a partner was loaded.
            string mjob = string.Empty;
            if (icustvend != null)
                mjob = em.Artabl.Jobs.GetDescription(Cv.ToString(icustvend["JOB"]));
            macros.Set("Επάγγελμα (τίτλος)", "strjob", mjob);
            decimal mbalance = 0;
            // The balance comes from the Ypoloipo property of whichever partner class was loaded;
            // any other record class leaves it at zero.
            if ((icustvend != null) && (icustvend is CustomerRec))
                mbalance = ((CustomerRec)icustvend).Ypoloipo;
            else if ((icustvend != null) && (icustvend is VendorRec))
                mbalance = ((VendorRec)icustvend).Ypoloipo;
            macros.Set("Τρέχον Υπόλοιπο", "mbalance", mbalance);
            Record icustvend2 = null;
            if (rec != null)
                icustvend2 = (Record)tblCustVend.LoadRec(new PrimaryKey(strCustVendColumn, rec["FOB"]));

            // When no delivery party is found, the main partner stands in, so the delivery address
            // macros repeat the billing address instead of printing blank.
            if (icustvend2 == null)
                icustvend2 = icustvend;

            macros.Set("Κωδ. " + strCustVend + " παράδοσης", "mfob", rec, "FOB");
            macros.Set("Επωνυμία παρ/σης", "mcompany2", icustvend2, "COMPANY");
            macros.Set("Διεύθυνση παρ/σης", "maddress2", icustvend2, "ADDRESS1");
            macros.Set("Περιοχή παρ/σης", "mstate2", icustvend2, "ADDRESS2");
            macros.Set("Πόλη παρ/σης", "mcity2", icustvend2, "CITY");
            macros.Set("Τ.Κ. παρ/σης", "mzip2", icustvend2, "ZIP");
            macros.Set("ΑΦΜ παρ/σης", "mafm2", icustvend2, "AFM");
            macros.Set("Χώρα ΑΦΜ παρ/σης", "mafmcnt2", icustvend2, "AFMCNT");
            macros.Set("ΔΟΥ παρ/σης", "mdoy2", icustvend2, "GLLINK");

            // Eight slots, one per VAT category; both arrays stay all zero unless rec is a
            // SalePurchaseBaseRec.
            decimal[] msubs = new decimal[8];
            decimal[] mtaxs = new decimal[8];
            if ((rec != null) && (rec is SalePurchaseBaseRec))
            {
                SalePurchaseBaseRec egspRec = (SalePurchaseBaseRec)rec;
                // Category numbers run 1 to 8 while the arrays are 0-based, hence index i - 1.
                for (int i = 1; i <= 8; i++)
                {
                    // Each slot adds the plain amount and the Ep amount of the same category, so
                    // msub1 is GetSub(1) + GetEpSub(1); for 100 and 5 it prints 105, and the tax
                    // slot is built the same way.
                    msubs[i - 1] = egspRec.GetSub(i) + egspRec.GetEpSub(i);
                    mtaxs[i - 1] = egspRec.GetTax(i) + egspRec.GetEpTax(i);
                }
            }

            for (int i = 1; i <= 8; i++)
                macros.Set("% ΦΠΑ " + i.ToString(), "mfpa" + i.ToString(), ((EmDatabase)table.Database).VatCategories.GetPercentageOrZero(i.ToString()));

            for (int i = 1; i <= 8; i++)
                macros.Set("Καθ. αξία " + i.ToString(), "msub" + i.ToString(), msubs[i - 1]);

            for (int i = 1; i <= 8; i++)
                macros.Set("Αξία ΦΠΑ " + i.ToString(), "mtax" + i.ToString(), mtaxs[i - 1]);

            macros.Set("Σύνολο παραστατικού", "mtotal", rec, "INVAMT");
            // DISCSUM is registered twice under msumd and vsumdisc so either macro name finds the
            // same value.
            macros.Set("Ποσό έκπτωσης", "msumd", rec, "DISCSUM");
            macros.Set("Ποσό έκπτωσης", "vsumdisc", rec, "DISCSUM");
            macros.Set("Εκπτωση % ", "disc", rec, "DISC");

            decimal qtySum = 0;
            decimal discSum = 0;
            decimal dispDisk = 0;
            // Requires both a record and a line list; each line adds its QTY to the quantity total
            // and its line-discounted value to discSum.
            if ((rec != null) && (possibleDetailRecords != null))
            {
                foreach (Record hdr in possibleDetailRecords)
                {
                    ModelBase liRec = (ModelBase)hdr;

                    decimal qty = Cv.ToDecimal(liRec["QTY"]);
                    decimal disc = Cv.ToDecimal(liRec["DISC"]);
                    decimal disc2 = Cv.ToDecimal(liRec["DISC2"]);
                    decimal price = Cv.ToDecimal(liRec["PRICE"]);

                    qtySum += qty;
                    // The gross line value price * qty goes through ApplyDiscount with the line's
                    // two discounts only; the header discount is applied later on the total.
                    discSum += QuarofenMath.ApplyDiscount(price * qty, disc, disc2);
                }
            }
            macros.Set("Σύνολο ποσότητας", "total_qty", qtySum);
            macros.Set("Σύνολο αξίας γραμμών με έκπτωση γραμμής χωρίς ΦΠΑ", "sagme", discSum);
            decimal siskDisc = rec == null ? 0 : Cv.ToDecimal(rec["DISC"]);
            // GetDiscAmount is given the line-discounted total and the header DISC, so spep is the
            // customer discount amount on top of line discounts; with no record the header
            // discount is taken as zero.
            dispDisk = QuarofenMath.GetDiscAmount(discSum, siskDisc);
            macros.Set("Ποσό έκπτωσης πελάτη στο σύνολο αξιών με έκπτωση γραμμών", "spep", dispDisk);

            decimal mpbal = 0;
            decimal mcbal = 0;
            // Computes the previous and new balance printed on the document. mcbal is PREV_BAL
            // plus INVAMT times a sign taken from the document type; the sign stays 0 when the
            // payment terms mark the document with a Yes in PaPar01, when the type is not found,
            // or when its PaPar08 does not pass the Yes test, and then the new balance equals the
            // previous one.
            if (rec != null)
            {
                mpbal = Cv.ToDecimal(rec["PREV_BAL"]);
                bool isKoinopraktika = false;
                int invcodeAxionSign = 0;

                string terms = Cv.ToString(rec["PTERMS"]);
                // Only a non-blank PTERMS code is looked up; a blank code leaves isKoinopraktika
                // false.
                if (terms.Trim().Length > 0)
                {
                    ArtablRec term = (ArtablRec)em.Artabl.PaymentTerms.LoadRec(terms);
                    if (term != null)
                        isKoinopraktika = QuarofenStr.Yes(term.PaPar01);
                }
                if (!isKoinopraktika)
                {
                    //find whether invcode takes money or gives money
                    SubTable st = table is SaleTable ? em.Artabl.SaleTypes : em.Artabl.PurchTypes;
                    string invcode = Cv.ToString(rec["INVCODE"]);
                    ArtablRec ir = (ArtablRec)st.LoadRec(invcode);
                    if (ir != null)
                    {
                        // Both the Yes test and the sign are read from the same PaPar08 parameter
                        // of the document type entry.
                        if (QuarofenStr.Yes(ir.PaPar08, 2))
                            invcodeAxionSign = QuarofenStr.Sign(ir.PaPar08, 0, 1);
                    }
                }

                decimal documentValue = Cv.ToDecimal(rec["INVAMT"]);
                // Example: PREV_BAL 100, INVAMT 50 and a sign of -1 give 100 + 50 * -1 = 50; a
                // sign of 1 gives 150 and a sign of 0 gives 100.
                mcbal = mpbal + documentValue * invcodeAxionSign;
            }
            macros.Set("Προηγ. υπόλοιπο", "prev_bal", mpbal);
            macros.Set("Νέο υπόλοιπο", "curr_bal", mcbal);

            decimal msubtot = 0;
            decimal msubtax = 0;
            decimal epsub = 0;
            decimal eptax = 0;
            decimal discval = 0;
            // Picks the totals from the concrete record class; any other class with a non-null rec
            // also leaves all five at zero.
            if (rec == null)
            {
                msubtot = 0;
                msubtax = 0;
                epsub = 0;
                eptax = 0;
                discval = 0;
            }
            else if (table is SaleTable)
            {
                // SubsTotal and TaxsTotal are the plain totals, the Ep pair are the charge totals
                // and DiscAmount is the discount taken off, all read from the record's own
                // properties.
                msubtot = ((SaleRec)rec).SubsTotal;
                msubtax = ((SaleRec)rec).TaxsTotal;
                epsub = ((SaleRec)rec).EpSubsTotal;
                eptax = ((SaleRec)rec).EpTaxsTotal;
                discval = ((SaleRec)rec).DiscAmount;
            }
            else if (table is PurchTable)
            {
                msubtot = ((PurchRec)rec).SubsTotal;
                msubtax = ((PurchRec)rec).TaxsTotal;
                epsub = ((PurchRec)rec).EpSubsTotal;
                eptax = ((PurchRec)rec).EpTaxsTotal;
                discval = ((PurchRec)rec).DiscAmount;
            }
            macros.Set("Συν. καθαρής αξίας μη επιβαρύνσεων", "msubtot", msubtot);
            macros.Set("Συν. αξίας ΦΠΑ μη επιβαρύνσεων", "mtaxtot", msubtax);
            macros.Set("Συν. καθαρής αξίας επιβαρύνσεων", "mepsubtot", epsub);
            macros.Set("Συν. αξίας ΦΠΑ επιβαρύνσεων", "meptaxtot", eptax);

            // The undiscounted value adds the discount back: DiscAmount 10, SubsTotal 90 and
            // EpSubsTotal 5 give 105; with TaxsTotal 20 and EpTaxsTotal 1 the VAT-inclusive
            // variant gives 126.
            macros.Set("Σύνολο Αξίας Χωρίς Εκπτωση", "saxe", discval + msubtot + epsub);
            macros.Set("Σύνολο Αξίας Χωρίς Εκπτωση Με ΦΠΑ", "saxemf", discval + msubtot + epsub + msubtax + eptax);
            // Only the plain net and plain VAT totals, leaving out the charges: 90 + 20 = 110 in
            // the example above.
            macros.Set("Γενικό Σύνολο Χωρίς Επιβαρύνσεις", "gsxe", msubtot + msubtax);

            macros.Set("Σύνολο κρατήσεων", "kratiseis", rec, "KRATISEIS_SUB");

            decimal qtyKenaSum = 0;
            decimal subKenaSum = 0;
            // Unlike the quantity loop above, this loop does not check rec, so line totals are
            // summed even when the header is null.
            if (possibleDetailRecords != null)
            {
                foreach (IModel recb in possibleDetailRecords)
                {
                    // A line counts when IS_KENO converts to a positive integer; its EXTPRICE and
                    // QTY are gathered separately from the other lines.
                    if (Cv.ToInteger(recb["IS_KENO"]) > 0)//mporei na einai null
                    {
                        subKenaSum += Cv.ToDecimal(recb["EXTPRICE"]);
                        qtyKenaSum += Cv.ToDecimal(recb["QTY"]);
                    }
                }
            }

            // These totals subtract the IS_KENO lines' EXTPRICE from the figures above: with saxe
            // 105 and IS_KENO lines worth 15, kava_saxe_no_kena is 90.
            macros.Set("ΚΑΒΑ: Συν. καθ. αξίας χωρίς εκπτωση χωρίς κενά", "kava_saxe_no_kena", discval + msubtot + epsub - subKenaSum);
            macros.Set("ΚΑΒΑ: Συν. καθ. αξίας με εκπτωση χωρίς κενά", "kava_same_no_kena", msubtot + epsub - subKenaSum);
            macros.Set("ΚΑΒΑ: Γεν. συν. χωρίς επιβαρύνσεις χωρίς κενά", "kava_sub_tax_no_kena", msubtot + msubtax - subKenaSum);
            macros.Set("ΚΑΒΑ: Σύνολο καθαρής αξίας κενών", "kava_kena_sub", subKenaSum);
            macros.Set("ΚΑΒΑ: Σύνολο ποσότητας κενών", "kava_kena_qty", qtyKenaSum);
            // qtySum comes from the first line loop, which needs rec; with a null rec but a line
            // list this gives the IS_KENO quantity negated.
            macros.Set("ΚΑΒΑ: Σύνολο ποσότητας μη κενών", "kava_non_kena_qty", qtySum - qtyKenaSum);
            macros.Set("Βάρος παραστατικού", "weight", rec, "TOTAL_WEIGHT");
            macros.Set("Ογκος παραστατικού", "volume", rec, "TOTAL_VOLUME");

            // The document total is passed to GetOlografos to produce the amount in words; with no
            // record the total is 0.
            string molo = QuarofenStr.GetOlografos(rec == null ? 0 : Cv.ToDecimal(rec["INVAMT"]), false, true);
            macros.Set("Ποσό ολογράφως", "olograf", molo);
            macros.Set("Απαλλαγή ΦΠΑ", "vat_exemption", rec, "VAT_EXEMPTION");
            string s1 = string.Empty;
            if (rec != null)
                s1 = Cv.ToString(rec["SX_PARAST"]);
            // SX_PARAST is cut into four 40-character pieces at offsets 0, 40, 80 and 120, so only
            // its first 160 characters can reach the form.
            macros.Set("Σχετ. παρ/κά γρ. 1", "sxpar1", QuarofenStr.SubStr(s1, 0, 40));
            macros.Set("Σχετ. παρ/κά γρ. 2", "sxpar2", QuarofenStr.SubStr(s1, 40, 40));
            macros.Set("Σχετ. παρ/κά γρ. 3", "sxpar3", QuarofenStr.SubStr(s1, 80, 40));
            macros.Set("Σχετ. παρ/κά γρ. 4", "sxpar4", QuarofenStr.SubStr(s1, 120, 40));

            ArNoteRec armasthdr = null;
            if (rec != null)
            {
                // Notes are keyed by a record type (1 for sales, 2 otherwise) plus the document's
                // code, series and number.
                int rectype = (table is SaleTable) ? 1 : 2;
                string invcode = Cv.ToString(rec["INVCODE"]);
                int seira = Cv.ToInteger(rec["SEIRA"]);
                int invno = Cv.ToInteger(rec["INVNO"]);
                armasthdr = em.ArNotes.LoadRec(rectype, invcode, seira, invno);
            }
            // Four note lines are taken with GetNote at indexes 0 to 3; a missing note record
            // gives four empty lines.
            string remline1 = (armasthdr == null) ? string.Empty : QuarofenStr.GetNote(armasthdr.Notes, 0);
            string remline2 = (armasthdr == null) ? string.Empty : QuarofenStr.GetNote(armasthdr.Notes, 1);
            string remline3 = (armasthdr == null) ? string.Empty : QuarofenStr.GetNote(armasthdr.Notes, 2);
            string remline4 = (armasthdr == null) ? string.Empty : QuarofenStr.GetNote(armasthdr.Notes, 3);

            // PadRight(68) pads each note line to at least 68 characters so fixed-width layouts
            // line up; longer lines stay as they are.
            macros.Set("Γραμμή σχολίων 1", "remline1", remline1.PadRight(68));
            macros.Set("Γραμμή σχολίων 2", "remline2", remline2.PadRight(68));
            macros.Set("Γραμμή σχολίων 3", "remline3", remline3.PadRight(68));
            macros.Set("Γραμμή σχολίων 4", "remline4", remline4.PadRight(68));

            string eline = "";
            if (rec != null)
            {
                // The e-line string comes from the Eline property of the concrete record class;
                // other classes leave it empty.
                if (rec is SaleRec)
                    eline = ((SaleRec)rec).Eline;
                else if (rec is PurchRec)
                    eline = ((PurchRec)rec).Eline;
            }
            macros.Set("E-line πληροφορίες για ΕΑΦΔΣΣ", "eline", eline);
            string s_username = string.Empty;
            if (rec != null && rec is SalePurchaseBaseRec)
            {
                // The last updater is preferred; an empty UpdatedBy falls back to CreatedBy, so a
                // never-edited document shows its creator.
                s_username = ((SalePurchaseBaseRec)rec).UpdatedBy;
                if (s_username.Length == 0)
                {
                    s_username = ((SalePurchaseBaseRec)rec).CreatedBy;
                }
            }

            macros.Set("Χρήστης (Δημιουργίας/Διόρθωσης)", "username_ins_upd", s_username);
            // Custom field macros are added after all fixed ones; the numeric arguments are passed
            // through as they stand.
            Strats.CustomFieldsStrategy.AddCustomFieldsMacros(macros, table, rec, 4, 2, 2);
        }

        /// <summary>
        /// Builds macros for one sale or purchase line: item data from the item master, quantity
        /// and prices, many discount and VAT variants, dimension titles, item packaging fields, the
        /// price zone of the parent document and a serial number list. The header discount comes
        /// from possibleParentRecord, so a caller that omits the parent gets line values computed
        /// without it. All computed figures start from the line's QTY, PRICE, DISC, DISC2 and
        /// TAXCODE, each taken as zero when rec is null.
        /// </summary>
        private static void generateSalesPurchasesLinesMacros(PrintFormMacros macros, Table table, Record rec, Record possibleParentRecord)
        {
            EmDatabase em = (EmDatabase)table.Database;
            ItemRec item = null;
            // The item is loaded by the line's ITEM code and drives the barcode, customs class,
            // unit, package, shelf and page macros; if it is not found those macros are set from a
            // null record.
            if (rec != null)
                item = em.Items.LoadRec(Cv.ToString(rec["ITEM"]));
            macros.Set("Κωδ. είδους", "item", rec, "ITEM");
            macros.Set("Κωδ. είδους 2", "item2", rec, "ITEM2");
            macros.Set("BarCode είδους", "barcode", item, "BARCODE");
            macros.Set("Δασμολογική κλάση", "hscode", item, "DASM_CLASS");
            macros.Set("Περιγραφή", "descrip", rec, "DESCRIP");
            macros.Set("Περιγραφή 2", "descrip2", rec, "DESCRIP2");
            macros.Set("Τιμή μονάδος", "price", rec, "PRICE");
            macros.Set("Εκπτωση γραμμής %", "disc", rec, "DISC");
            macros.Set("Εκπτωση 2 γραμμής %", "disc2", rec, "DISC2");
            macros.Set("Σύνολο γραμμής (extprice)", "extprice", rec, "EXTPRICE");

            decimal qty = rec == null ? 0 : Cv.ToDecimal(rec["QTY"]);
            decimal price = rec == null ? 0 : Cv.ToDecimal(rec["PRICE"]);
            decimal disc = rec == null ? 0 : Cv.ToDecimal(rec["DISC"]);
            decimal disc2 = rec == null ? 0 : Cv.ToDecimal(rec["DISC2"]);
            decimal extprice = rec == null ? 0 : Cv.ToDecimal(rec["EXTPRICE"]);
            // Read from the passed parent and not reloaded, so it is zero when the caller gives no
            // parent.
            decimal headDisc = possibleParentRecord == null ? 0 : Cv.ToDecimal(possibleParentRecord["DISC"]);
            // The line's TAXCODE is turned into a VAT percentage; an unknown code yields zero, as
            // the method name states.
            decimal tax = (rec == null) ? 0 : ((EmDatabase)table.Database).VatCategories.GetPercentageOrZero(Cv.ToString(rec["TAXCODE"]));

            decimal s0001;
            // Unit weight is the line weight divided by quantity, for example WEIGHT 12 and QTY 4
            // give 3; a zero quantity gives 0 instead of dividing by zero.
            if (qty != 0)
                s0001 = rec == null ? 0 : Cv.ToDecimal(rec["WEIGHT"]) / qty;
            else
                s0001 = 0;
            macros.Set("Ποσότητα", "qty", qty);
            macros.Set("Ποσότητα x Τιμή μονάδος", "prxqty", price * qty);
            macros.Set("Βάρος είδους", "unitwei", s0001);

            // Gross value with VAT before any discount, from qty * price and the line's VAT rate.
            macros.Set("Αξία είδους με ΦΠΑ προ εκτπωσης", "$amel", QuarofenMath.AddVat(qty * price, tax));

            string strBox = string.Empty;
            if (item != null)
            {
                string unitms = item.UnitMeasurement;
                strBox = em.Artabl.MeasurementUnits.GetDescription(unitms);
            }
            macros.Set("Μονάδα μέτρησης", "$box", strBox);

            // The VAT-inclusive gross value is discounted with header, line and second line
            // discount; the macro is the amount taken off, so 124 discounted to 111.60 prints
            // 12.40.
            decimal dt = QuarofenMath.AddVat(qty * price, tax);
            decimal d1 = QuarofenMath.ApplyDiscount(dt, headDisc, disc, disc2);
            macros.Set("Ποσό έκπτωσης είδους με ΦΠΑ", "$discfpa", dt - d1);

            // Same difference without VAT: gross qty * price minus the value after all three
            // discounts.
            decimal d2 = qty * price;
            decimal d3 = QuarofenMath.ApplyDiscount(d2, headDisc, disc, disc2);
            macros.Set("Ποσό έκπτωσης είδους χωρίς ΦΠΑ", "$discq", d2 - d3);

            macros.Set("% Εκπτωση πελάτη τιμολογίου", "$dp", headDisc);
            macros.Set("% Συντελεστής ΦΠΑ είδους", "$fpa", tax);

            // Discount first, then add VAT, giving the line value with VAT after all discounts.
            decimal dspip = QuarofenMath.ApplyDiscount(price * qty, headDisc, disc, disc2);
            dspip = QuarofenMath.AddVat(dspip, tax);
            macros.Set("Αξία είδους με ΦΠΑ μετά την έκπτωση", "$ka&fpa", dspip);

            // The VAT amount on the discounted net value, from GetVatFromClean with the line's
            // rate.
            decimal s13 = QuarofenMath.ApplyDiscount(qty * price, headDisc, disc, disc2);
            s13 = QuarofenMath.GetVatFromClean(s13, tax);
            macros.Set("Αξία ΦΠΑ του είδους μετά την έκπτωση", "$kafpa", s13);

            // Unit price after header and both line discounts, without VAT; the next macro adds
            // VAT to this value.
            decimal tmxfme = QuarofenMath.ApplyDiscount(price, headDisc, disc, disc2);
            macros.Set("Τιμή μονάδος χωρίς ΦΠΑ μετά την έκπτωση", "tmxfme", tmxfme);

            decimal qkafpa = QuarofenMath.AddVat(tmxfme, tax);
            macros.Set("Τιμή μονάδος με ΦΠΑ μετά την έκπτωση", "$qkafpa", qkafpa);

            // Unit price with VAT and no discount at all.
            decimal unitfpa = QuarofenMath.AddVat(price, tax);
            macros.Set("Τιμή μονάδος με ΦΠΑ προ έκπτωσης", "$unitfpa", unitfpa);

            // Unlike tmxfme, this price and the line value below use only the two line discounts
            // and leave out the header discount.
            decimal tmeg = QuarofenMath.ApplyDiscount(price, disc, disc2);
            macros.Set("Τιμή μονάδος χωρίς ΦΠΑ με έκπτωση γραμμής", "tmeg", tmeg);

            // The line-discounted unit price is multiplied by quantity here, whereas elsewhere the
            // discount is applied to qty * price.
            decimal agme = qty * QuarofenMath.ApplyDiscount(price, disc, disc2);
            macros.Set("Αξία γραμμής χωρίς ΦΠΑ με έκπτωση γραμμής", "agme", agme);

            macros.Set("Αναφορά", "reference", rec, "REFERENCE");
            macros.Set("Παρτίδα", "lot_id", rec, "LOT_ID");
            string strColor = string.Empty;
            string strSize = string.Empty;
            string str3D = string.Empty;
            if (rec != null)
            {
                // Each dimension code is replaced by its title from its own list; the raw codes
                // are also set below.
                strColor = em.Artabl.ItemColors.GetDescription(Cv.ToString(rec["DIM_COLOR"]));
                strSize = em.Artabl.ItemSizes.GetDescription(Cv.ToString(rec["DIM_SIZE"]));
                str3D = em.Artabl.Item3dDim.GetDescription(Cv.ToString(rec["DIM_3D"]));
            }
            macros.Set("Χρώμα (κωδ)", "dimcolor", rec, "DIM_COLOR");
            macros.Set("Χρώμα (τίτλος)", "strdimcolor", strColor);
            macros.Set("Μέγεθος (κωδ)", "dimsize", rec, "DIM_SIZE");
            macros.Set("Μέγεθος (τίτλος)", "strdimsize", strSize);
            macros.Set("Διαστ.3 (κωδ)", "dim3d", rec, "DIM_3D");
            macros.Set("Διαστ.3 (τίτλος)", "strdim3d", str3D);
            macros.Set("Συσκευασία είδους", "package", item, "PACKAGE");
            macros.Set("Ράφι είδους", "itemshelf", item, "SHELF");
            macros.Set("Σελίδα είδους", "itempage", item, "PAGENO");
            macros.Set("Βάρος γραμμής", "weight", rec, "WEIGHT");
            macros.Set("Ογκος γραμμής", "volume", rec, "VOLUME");
            string p_code = "";
            if (rec != null)
            {
                // The parent header is loaded again through the table found by caption ("armast"
                // for sale lines, "apmast" otherwise) using a key built from the line's INVCODE,
                // SEIRA and INVNO.
                string caption = (table is SaleLineTable) ? "armast" : "apmast";
                Table tblParent = em.GetTable(caption);
                PrimaryKey firstPk = new PrimaryKey();
                firstPk["INVCODE"] = Cv.ToString(rec["INVCODE"]);
                firstPk["SEIRA"] = Cv.ToInteger(rec["SEIRA"]);
                firstPk["INVNO"] = Cv.ToInteger(rec["INVNO"]);
                Record rparent = tblParent.LoadRec(firstPk);
                if (rparent != null)
                {
                    // Only the PRICECODE of the loaded header is used; when no header is found the
                    // price zone macro is empty.
                    p_code = Cv.ToString(rparent["PRICECODE"]);
                }
            }
            macros.Set("Ζώνη τιμών πελάτη/προμηθ.", "pricecode", p_code);

            macros.Set("Σχόλια γραμμής", "notes", rec, "NOTES");

            string strSNs = string.Empty;
            if (rec != null)
            {
                // Formats the comma-separated SERIALNUMS_LIST; a blank list leaves the macro empty
                // rather than printing "S/N: " alone.
                string snList = Cv.ToString(rec["SERIALNUMS_LIST"]).Trim();
                if (snList.Length > 0)
                {
                    string[] sns = snList.Split(new char[] { ',' });
                    strSNs = "S/N: ";

                    foreach (string sn in sns)
                    {
                        // Empty entries from doubled or trailing commas are skipped: "A1, ,B2,"
                        // splits into "A1", " ", "B2" and "", and only A1 and B2 are kept.
                        if (sn.Trim().Length == 0)
                            continue;
                        strSNs += sn.Trim() + ", ";
                    }
                    // Removes the trailing ", " left by the loop, so the example ends as "S/N: A1,
                    // B2".
                    strSNs = strSNs.TrimEnd(new char[] { ',', ' ' });
                }
            }
            macros.Set("Λίστα S/N γραμμής", "sn_list", strSNs);
        }

        /// <summary>
        /// Builds macros for an income or payment document from its own columns: code and title,
        /// series, number, composite key, dates, the partner code chosen by table kind, amounts and
        /// the total in words. Unlike the sales generator it loads no other records; the company
        /// name is taken from the document's own COMPANY column.
        /// </summary>
        private static void generateIncomePaymentMacros(PrintFormMacros macros, Table table, Record rec)
        {
            EmDatabase em = (EmDatabase)table.Database;

            macros.Set("Παρ/κό", "cashcode", rec, "CASHCODE");
            macros.Set("Τίτλος", "cashdesc", rec, "CASHDESC");
            macros.Set("Σειρά (num)", "mseira", rec, "SEIRA");
            string strSeira = EmLogic.GetSeiraStr(rec == null ? 0 : Cv.ToInteger(rec["SEIRA"]));
            macros.Set("Σειρά (γράμμα)", "mseirastr", strSeira);
            macros.Set("Αριθμός", "number", rec, "NUMBER");
            string txnid = string.Empty;
            if (rec != null)
            {
                // Same composite key layout as for sales, but from CASHCODE and NUMBER: "C1", 2
                // and 40 give "C10200000040".
                txnid = Cv.ToString(rec["CASHCODE"]) + Cv.ToInteger(rec["SEIRA"]).ToString().PadLeft(2, '0') + Cv.ToInteger(rec["NUMBER"]).ToString().PadLeft(8, '0');
            }
            macros.Set("Σύνθετο κλειδί κίνησης", "txnid", txnid);
            macros.Set("Ημερομηνία", "cashdate", rec, "CASHDATE");
            macros.Set("Ωρα (τρέχουσα)", "time", DateTime.Now.ToString("HH:mm"));

            // Income documents expose the customer code and payments the vendor code; only one of
            // the two macros exists for a given table.
            if (table is IncomeTable)
                macros.Set("Κωδ.Πελάτη", "custno", rec, "CUSTNO");
            else if (table is PaymentTable)
                macros.Set("Κωδ.Προμηθευτή", "vendno", rec, "VENDNO");

            macros.Set("Επωνυμία", "company", rec, "COMPANY");
            macros.Set("Αιτιολογία", "reference", rec, "REFERENCE");
            macros.Set("Ημ/νία λήξης", "enddate", rec, "ENDDATE");
            macros.Set("Ποσό (μετρητά)", "cash_amount", rec, "CASH_AMOUNT");
            macros.Set("Ποσό (αξ/φα)", "axiogr_amount", rec, "AXIOGR_AMOUNT");
            macros.Set("Ποσό (σύνολο)", "total_amount", rec, "TOTAL_AMOUNT");
            macros.Set("Αιτιολογία 2", "reference2", rec, "REFERENCE2");
            // The amount in words is based on TOTAL_AMOUNT, the combined cash and AXIOGR amount.
            string molo = QuarofenStr.GetOlografos(rec == null ? 0 : Cv.ToDecimal(rec["TOTAL_AMOUNT"]), false, true);
            macros.Set("Ποσό ολογράφως", "olograf", molo);
            Strats.CustomFieldsStrategy.AddCustomFieldsMacros(macros, table, rec, 4, 2, 2);
        }

        /// <summary>
        /// Builds macros for a document of the AXIOGR transactions table: document identity and
        /// composite key, the type title, the account's name, address and contact fields loaded by
        /// ACNTNO, the total and the total in words.
        /// </summary>
        private static void generateAxiogrTxnsMacros(PrintFormMacros macros, Table table, Record rec)
        {
            EmDatabase em = (EmDatabase)table.Database;
            macros.Set("Κωδ. παρ/κού", "mcodpar", rec, "INVCODE");
            string s_mparname = string.Empty;
            if (rec != null)
                s_mparname = em.Artabl.AxiogrTxnTypes.GetDescription(Cv.ToString(rec["INVCODE"]));
            macros.Set("Τίτλος παρ/κού", "mparname", s_mparname);
            macros.Set("Σειρά (num)", "mseira", rec, "SEIRA");
            string s_mseirastr = EmLogic.GetSeiraStr(rec == null ? 0 : Cv.ToInteger(rec["SEIRA"]));
            macros.Set("Σειρά (γράμμα)", "mseirastr", s_mseirastr);
            macros.Set("Α/Α", "minvno", rec, "INVNO");
            string txnid = string.Empty;
            if (rec != null)
            {
                txnid = Cv.ToString(rec["INVCODE"]) + Cv.ToInteger(rec["SEIRA"]).ToString().PadLeft(2, '0') + Cv.ToInteger(rec["INVNO"]).ToString().PadLeft(8, '0');
            }
            macros.Set("Σύνθετο κλειδί κίνησης", "txnid", txnid);
            macros.Set("Ημ/νία παρ/κού", "minvdte", rec, "INVDTE");
            macros.Set("Ωρα (τρέχουσα)", "time", DateTime.Now.ToString("HH:mm"));
            AccountRec acct = null;
            if (rec != null)
                acct = em.Accounts.LoadRec(Cv.ToString(rec["ACNTNO"]));
            macros.Set("Κωδ. Λογ/σμού", "macntno", rec, "ACNTNO");
            macros.Set("Επωνυμία", "mcompany1", acct, "COMPANY");
            macros.Set("Διεύθυνση", "maddress1", acct, "ADDRESS1");
            macros.Set("Περιοχή", "mstate1", acct, "ADDRESS2");
            macros.Set("Πόλη", "mcity1", acct, "CITY");
            macros.Set("Τ.Κ.", "mzip1", acct, "ZIP");
            macros.Set("ΑΦΜ", "mafm", acct, "AFM");
            macros.Set("Χώρα ΑΦΜ", "mafmct", acct, "AFMCNT");
            macros.Set("ΔΟΥ", "mdoy", acct, "GLLINK");
            macros.Set("Τηλ. 1", "mphone1", acct, "PHONE1");
            macros.Set("Τηλ. 2", "mphone2", acct, "PHONE2");
            macros.Set("Υπεύθυνος 1", "mcontact1", acct, "CONTACT1");
            macros.Set("Υπεύθυνος 2", "mcontact2", acct, "CONTACT2");
            macros.Set("statcode", "mstatcode", acct, "STATCODE");
            macros.Set("Σύνολο παραστατικού", "mtotal", rec, "INVAMT");
            // With no record the amount in words is produced for 0.
            string molo = QuarofenStr.GetOlografos(rec == null ? 0 : Cv.ToDecimal(rec["INVAMT"]), false, true);
            macros.Set("Ποσό ολογράφως", "olograf", molo);
            Strats.CustomFieldsStrategy.AddCustomFieldsMacros(macros, table, rec, 4, 2, 2);
        }

        /// <summary>
        /// Builds macros for an economic transaction from its own columns: document identity with a
        /// CASHCODE-based composite key, date, account code, company, reference, amount and the
        /// amount in words. No other record is loaded.
        /// </summary>
        private static void generateEconomicTransactionsMacros(PrintFormMacros macros, Table table, Record rec)
        {
            EmDatabase em = (EmDatabase)table.Database;

            macros.Set("Παρ/κό", "cashcode", rec, "CASHCODE");
            macros.Set("Τίτλος", "cashdesc", rec, "CASHDESC");
            macros.Set("Σειρά (num)", "mseira", rec, "SEIRA");
            string strSeira = EmLogic.GetSeiraStr(rec == null ? 0 : Cv.ToInteger(rec["SEIRA"]));
            macros.Set("Σειρά (γράμμα)", "mseirastr", strSeira);
            macros.Set("Αριθμός", "number", rec, "NUMBER");
            string txnid = string.Empty;
            if (rec != null)
            {
                txnid = Cv.ToString(rec["CASHCODE"]) + Cv.ToInteger(rec["SEIRA"]).ToString().PadLeft(2, '0') + Cv.ToInteger(rec["NUMBER"]).ToString().PadLeft(8, '0');
            }
            macros.Set("Σύνθετο κλειδί κίνησης", "txnid", txnid);
            macros.Set("Ημερομηνία", "cashdate", rec, "CASHDATE");
            macros.Set("Ωρα (τρέχουσα)", "time", DateTime.Now.ToString("HH:mm"));
            macros.Set("Κωδ.Λογ/σμού", "acntno", rec, "ACNTNO");
            macros.Set("Επωνυμία", "company", rec, "COMPANY");
            macros.Set("Αιτιολογία", "reference", rec, "REFERENCE");
            macros.Set("Ποσό", "amount", rec, "AMOUNT");
            // The amount in words is based on AMOUNT, the single amount column of this table.
            string molo = QuarofenStr.GetOlografos(rec == null ? 0 : Cv.ToDecimal(rec["AMOUNT"]), false, true);
            macros.Set("Ποσό ολογράφως", "olograf", molo);
            Strats.CustomFieldsStrategy.AddCustomFieldsMacros(macros, table, rec, 4, 2, 2);
        }

        /// <summary>
        /// Builds macros for one AXIOGR line: type, bank, number, amount and expiry from the line,
        /// and issuer, branch, account and the linked customer and vendor from the AXIOGR record
        /// loaded by AX_ID. No custom field macros are added for this table.
        /// </summary>
        private static void generateAxiogrLineMacros(PrintFormMacros macros, Table table, Record rec)
        {
            EmDatabase em = (EmDatabase)table.Database;
            macros.Set("Τύπος (κωδ)", "type_code", rec, "TYPE_CODE");
            macros.Set("Τύπος (περιγρ)", "type_descr", rec, "TYPE_DESCR");
            macros.Set("Τράπεζα (κωδ)", "bank_code", rec, "BANK_CODE");
            macros.Set("Τράπεζα (περιγρ)", "bank_descr", rec, "BANK_DESCR");
            macros.Set("Αριθμός", "number", rec, "NUMBER");
            macros.Set("Ποσό", "amount", rec, "AMOUNT");
            macros.Set("Λήξη", "expiration", rec, "EXPIRATION");
            AxiogrRec ar = null;
            if (rec != null)
                ar = em.Axiogrs.LoadRec(Cv.ToInteger(rec["AX_ID"]));
            macros.Set("Εκδότης", "issuer_name", ar, "ISSUER_NAME");
            macros.Set("ΑΦΜ Εκδότη", "issuer_afm", ar, "ISSUER_AFM");
            macros.Set("Τηλ. Εκδότης", "issuer_phone", ar, "ISSUER_PHONE");
            macros.Set("Κατάστημα έκδοσης", "issuer_branch", ar, "ISSUER_BRANCH");
            macros.Set("Αριθμός λογ/σμού", "issuer_account", ar, "ISSUER_ACCOUNT");
            macros.Set("Πελάτης αξ/φου (κωδ)", "custno", ar, "CUSTNO");
            macros.Set("Πελάτης αξ/φου (επωνυμία)", "cust_company", ar, "CUST_COMPANY");
            macros.Set("Προμηθευτής αξ/φου (κωδ)", "vendno", ar, "VENDNO");
            macros.Set("Προμηθευτής αξ/φου (επωνυμία)", "vend_company", ar, "VEND_COMPANY");
            string molo = QuarofenStr.GetOlografos(rec == null ? 0 : Cv.ToDecimal(rec["AMOUNT"]), false, true);
            macros.Set("Ποσό ολογράφως", "olograf", molo);
        }

        /// <summary>
        /// Builds macros for an item master record: codes, barcode, descriptions, the five price
        /// columns, the unit code and its title, then the custom fields.
        /// </summary>
        private static void generateItemMacros(PrintFormMacros macros, Table table, Record rec)
        {
            EmDatabase em = (EmDatabase)table.Database;
            macros.Set("Κωδ. είδους", "item", rec, "ITEM");
            macros.Set("Κωδ. είδους 2", "item2", rec, "ITEM2");
            macros.Set("Bar Code", "barcode", rec, "BARCODE");
            macros.Set("Περιγραφή", "descrip", rec, "DESCRIP");
            macros.Set("Περιγραφή 2 (Αγγλ)", "descrip2", rec, "DESCRIP2");
            macros.Set("Τιμή μονάδος", "price", rec, "PRICE");
            macros.Set("Τιμή μονάδος 2", "price2", rec, "PRICE2");
            macros.Set("Τιμή μονάδος 3", "price3", rec, "PRICE3");
            macros.Set("Τιμή μονάδος 4", "price4", rec, "PRICE4");
            macros.Set("Τιμή μονάδος 5", "price5", rec, "PRICE5");
            macros.Set("Μον.μέτρησης (κωδ)", "unitms", rec, "UNITMS");
            string s_unitms = string.Empty;
            if (rec != null)
            {
                // The unit title is looked up by the UNITMS code only when a record exists.
                s_unitms = em.Artabl.MeasurementUnits.GetDescription(Cv.ToString(rec["UNITMS"]));
            }
            macros.Set("Μον.μέτρησης (τίτλος)", "strunitms", s_unitms);
            Strats.CustomFieldsStrategy.AddCustomFieldsMacros(macros, table, rec, 4, 2, 2);
        }

        /// <summary>
        /// Builds macros for an item lot: the lot id and dates from the record and the item
        /// description and barcode from the item master, loaded by ITEM.
        /// </summary>
        private static void generateItemLotMacros(PrintFormMacros macros, Table table, Record rec)
        {
            EmDatabase em = (EmDatabase)table.Database;
            ItemRec item = null;
            // The database is checked for null before loading; either missing value leaves the
            // item description and barcode empty.
            if ((rec != null) && (em != null))
                item = em.Items.LoadRec(Cv.ToString(rec["ITEM"]));

            string s_item_descr = string.Empty;
            string s_item_barcode = string.Empty;
            if (item != null)
            {
                s_item_descr = item.Descrip;
                s_item_barcode = item.BarCode;
            }
            macros.Set("Κωδ. είδους", "item", rec, "ITEM");
            macros.Set("Περιγραφή", "descr", s_item_descr);
            macros.Set("BarCode είδους", "item_barcode", s_item_barcode);
            macros.Set("Αρ. Παρτίδας", "lot_id", rec, "LOT_ID");
            macros.Set("Ημ/νία Δημιουργίας", "creation", rec, "CREATION");
            macros.Set("Ημ/νία Λήξης", "expiration", rec, "EXPIRATION");
        }

        /// <summary>
        /// Builds macros for an item serial number: the SN from the record and the item description
        /// and barcode loaded from the item master by ITEM.
        /// </summary>
        private static void generateItemSerialNumberMacros(PrintFormMacros macros, Table table, Record rec)
        {
            EmDatabase em = (EmDatabase)table.Database;
            ItemRec item = null;
            if ((rec != null) && (em != null))
                item = em.Items.LoadRec(Cv.ToString(rec["ITEM"]));

            string s_item_descr = string.Empty;
            string s_item_barcode = string.Empty;
            if (item != null)
            {
                s_item_descr = item.Descrip;
                s_item_barcode = item.BarCode;
            }
            macros.Set("Κωδ. είδους", "item", rec, "ITEM");
            macros.Set("Περιγραφή", "descr", s_item_descr);
            macros.Set("BarCode είδους", "item_barcode", s_item_barcode);
            macros.Set("Serial Number", "sn", rec, "SN");
        }

        /// <summary>
        /// Builds macros for an item dimension combination: the three dimension codes with their
        /// titles, the item's description and five prices, and three barcode strings made by
        /// joining the item barcode and the non-empty dimension codes with dots, dashes or slashes.
        /// </summary>
        private static void generateItemDimensionMacros(PrintFormMacros macros, Table table, Record rec)
        {
            EmDatabase em = (EmDatabase)table.Database;

            string dim_color = string.Empty;
            string dim_size = string.Empty;
            string dim_3d = string.Empty;
            string dim_color_str = string.Empty;
            string dim_size_str = string.Empty;
            string dim_3d_str = string.Empty;

            // Codes and titles are read only when rec exists; otherwise they stay empty and the
            // barcode suffixes below are skipped.
            if (rec != null)
            {
                dim_color = Cv.ToString(rec["DIM_COLOR"]);
                dim_size = Cv.ToString(rec["DIM_SIZE"]);
                dim_3d = Cv.ToString(rec["DIM_3D"]);
                dim_color_str = em.Artabl.ItemColors.GetDescription(dim_color);
                dim_size_str = em.Artabl.ItemSizes.GetDescription(dim_size);
                dim_3d_str = em.Artabl.Item3dDim.GetDescription(dim_3d);
            }

            ItemRec item = null;
            if ((rec != null) && (em != null))
                item = em.Items.LoadRec(Cv.ToString(rec["ITEM"]));

            string s_item_descr = string.Empty;
            decimal item_price1 = 0;
            decimal item_price2 = 0;
            decimal item_price3 = 0;
            decimal item_price4 = 0;
            decimal item_price5 = 0;

            string barcode = string.Empty;
            string dims_barcode = string.Empty;
            string dims_barcode_dash = string.Empty;
            string dims_barcode_slash = string.Empty;

            // All prices and barcodes depend on the item being found; when it is not, the
            // dimension codes are still printed but every barcode macro is empty.
            if (item != null)
            {
                s_item_descr = item.Descrip;
                item_price1 = item.Price;
                item_price2 = item.Price2;
                item_price3 = item.Price3;
                item_price4 = item.Price4;
                item_price5 = item.Price5;

                barcode = item.BarCode;
                dims_barcode = item.BarCode;
                dims_barcode_dash = item.BarCode;
                dims_barcode_slash = item.BarCode;

                // Each non-empty dimension adds one part in a fixed order (color, size, third
                // dimension). Example: barcode "520123", color "RED", empty size and third
                // dimension "L" give "520123.RED.L", "520123-RED-L" and "520123/RED/L".
                if (dim_color.Length > 0)
                {
                    dims_barcode = dims_barcode + "." + dim_color;
                    dims_barcode_dash = dims_barcode_dash + "-" + dim_color;
                    dims_barcode_slash = dims_barcode_slash + "/" + dim_color;
                }
                if (dim_size.Length > 0)
                {
                    dims_barcode = dims_barcode + "." + dim_size;
                    dims_barcode_dash = dims_barcode_dash + "-" + dim_size;
                    dims_barcode_slash = dims_barcode_slash + "/" + dim_size;
                }
                if (dim_3d.Length > 0)
                {
                    dims_barcode = dims_barcode + "." + dim_3d;
                    dims_barcode_dash = dims_barcode_dash + "-" + dim_3d;
                    dims_barcode_slash = dims_barcode_slash + "/" + dim_3d;
                }
            }
            macros.Set("Κωδ. είδους", "item", rec, "ITEM");
            macros.Set("Περιγραφή", "descr", s_item_descr);
            macros.Set("Χρώμα (κωδ)", "dim_color", dim_color);
            macros.Set("Χρώμα (τίτλος)", "dim_color_str", dim_color_str);
            macros.Set("Μέγεθος (κωδ)", "dim_size", dim_size);
            macros.Set("Μέγεθος (τίτλος)", "dim_size_str", dim_size_str);
            macros.Set("3η διάσταση (κωδ)", "dim_3d", dim_3d);
            macros.Set("3ε διάσταση (τίτλος)", "dim_3d_str", dim_3d_str);

            macros.Set("Τιμή 1", "price1", item_price1);
            macros.Set("Τιμή 2", "price2", item_price2);
            macros.Set("Τιμή 3", "price3", item_price3);
            macros.Set("Τιμή 4", "price4", item_price4);
            macros.Set("Τιμή 5", "price5", item_price5);
            macros.Set("BarCode είδους", "item_barcode", barcode);
            macros.Set("BarCode διαστάσεων (με τελείες)", "dims_barcode", dims_barcode);
            macros.Set("BarCode διαστάσεων (με παύλες)", "dims_barcode_dashes", dims_barcode_dash);
            macros.Set("BarCode διαστάσεων (με καθέτους)", "dims_barcode_slashes", dims_barcode_slash);
        }

        /// <summary>
        /// Builds macros for a customer or vendor record: the code, with a macro name that differs
        /// by table, contact and address columns, three contact persons and the job code with its
        /// title, then the custom fields.
        /// </summary>
        private static void generateCustomerVendorMacros(PrintFormMacros macros, Table table, Record rec)
        {
            EmDatabase em = (EmDatabase)table.Database;
            // Customers and vendors expose their code under different macro names and key columns;
            // only one exists for a given table.
            if (table is CustomerTable)
                macros.Set("Κωδικός", "custno", rec, "CUSTNO");
            else if (table is VendorTable)
                macros.Set("Κωδικός", "vendtno", rec, "VENDNO");
            macros.Set("Επωνυμία", "company", rec, "COMPANY");
            macros.Set("Διεύθυνση", "address1", rec, "ADDRESS1");
            macros.Set("Περιοχή", "address2", rec, "ADDRESS2");
            macros.Set("Πόλη", "city", rec, "CITY");
            macros.Set("Τ.Κ.", "zip", rec, "ZIP");
            macros.Set("Τηλ. 1", "phone1", rec, "PHONE1");
            macros.Set("Τηλ. 2", "phone2", rec, "PHONE2");
            macros.Set("FAX", "fax", rec, "FAX");
            macros.Set("Email", "email", rec, "EMAIL");
            macros.Set("Url", "url", rec, "WEB_URL");
            macros.Set("Υπεύθυνος 1", "title", rec, "TITLE");
            macros.Set("Υπεύθυνος 2", "contact1", rec, "CONTACT1");
            macros.Set("Υπεύθυνος 3", "contact2", rec, "CONTACT2");
            macros.Set("Επάγγελμα (κωδ)", "mjob", rec, "JOB");
            string mjob = string.Empty;
            // The job title is looked up by the record's JOB code only when a record exists.
            if (rec != null)
                mjob = em.Artabl.Jobs.GetDescription(Cv.ToString(rec["JOB"]));
            macros.Set("Επάγγελμα (τίτλος)", "strjob", mjob);
            Strats.CustomFieldsStrategy.AddCustomFieldsMacros(macros, table, rec, 4, 2, 2);
        }

        /// <summary>
        /// Builds macros for a movement document: identity, dates, goods movement fields, the
        /// warehouse details from the warehouse list, total and amount in words, total quantity of
        /// the lines, weight and volume, shipping and route titles, the related order,
        /// related-document text, note lines, e-line data and the user name. Code, series and
        /// warehouse are read through DiakinisiRec properties, so rec must be of that class.
        /// </summary>
        private static void generateDiakinisiMacros(PrintFormMacros macros, Table table, Record rec, ModelList possibleDetailRecords, Gsis.TaxMachineType taxMachineType)
        {
            EmDatabase em = (EmDatabase)table.Database;

            string mparname = string.Empty;
            string strSeira = string.Empty;
            if (rec != null)
            {
                // The type title and series letter use the record's InvCode and InvSeira
                // properties rather than its columns.
                mparname = em.Artabl.DiakinisiTypes.GetDescription(((DiakinisiRec)rec).InvCode);
                strSeira = EmLogic.GetSeiraStr(((DiakinisiRec)rec).InvSeira);
            }
            macros.Set("Κωδ. παρ/κού", "mcodpar", rec, "INVCODE");
            macros.Set("Τίτλος παρ/κού", "mparname", mparname);
            macros.Set("Σειρά (num)", "mseira", rec, "SEIRA");
            macros.Set("Σειρά (γράμμα)", "mseirastr", strSeira);
            macros.Set("Α/Α", "minvno", rec, "INVNO");
            string txnid = string.Empty;
            if (rec != null)
            {
                txnid = Cv.ToString(rec["INVCODE"]) + Cv.ToInteger(rec["SEIRA"]).ToString().PadLeft(2, '0') + Cv.ToInteger(rec["INVNO"]).ToString().PadLeft(8, '0');
            }
            macros.Set("Σύνθετο κλειδί κίνησης", "txnid", txnid);
            macros.Set("Ημ/νία παρ/κού", "minvdte", rec, "INVDTE");
            macros.Set("Ημ/νία παρ/κού", "m0invdte", rec, "INVDTE");
            macros.Set("Ωρα (τρέχουσα)", "time", DateTime.Now.ToString("HH:mm"));
            macros.Set("ΔΑ Τόπος αποστολής", "mda_apo", rec, "DA_APO");
            macros.Set("ΔΑ Τόπος προορισμού", "mda_pros", rec, "DA_PROS");
            macros.Set("ΔΑ Σκοπός διακίνησης", "mda_skopos", rec, "DA_SKOPOS");
            macros.Set("Ημ/νία εκτέλεσης", "mordate", rec, "ORDATE");
            macros.Set("Αναφορά", "reference", rec, "REFERENCE");
            ArtablRec isw = null;
            if (rec != null)
                isw = (ArtablRec)em.Artabl.Warehouses.LoadRec(((DiakinisiRec)rec).DiakApXvros);
            macros.Set("Κωδ. Αποθήκης Διακ.", "diakapx", isw, "PA_CODE");
            macros.Set("Επωνυμία", "diakname", isw, "PA_DESCR");
            macros.Set("Διεύθυνση 1", "diakaddress1", isw, "PA_PAR01");
            macros.Set("Διεύθυνση 2", "diakaddress2", isw, "PA_PAR02");
            macros.Set("Περιοχή", "diakarea", isw, "PA_PAR03");
            macros.Set("Πόλη", "diakcity", isw, "PA_PAR04");
            macros.Set("Τ.Κ.", "diakzip", isw, "PA_PAR05");
            macros.Set("Α.Φ.Μ.", "diakafm", isw, "PA_PAR06");
            macros.Set("Δ.Ο.Υ.", "diakdoy", isw, "PA_PAR07");
            macros.Set("Τηλ. 1", "diakphone1", isw, "PA_PAR08");
            macros.Set("Τηλ. 2", "diakphone2", isw, "PA_PAR09");
            macros.Set("Υπεύθυνος", "diakcontact", isw, "PA_PAR10");
            macros.Set("Σύνολο παραστατικού", "mtotal", rec, "INVAMT");
            string molo = QuarofenStr.GetOlografos(rec == null ? 0 : Cv.ToDecimal(rec["INVAMT"]), false, true);
            macros.Set("Ποσό ολογράφως", "olograf", molo);

            //compute total qty
            decimal dsum = 0;
            // Adds each line's QTY when both a header and a line list are given; otherwise
            // total_qty is 0.
            if ((rec != null) && (possibleDetailRecords != null))
            {
                foreach (Record hdr in possibleDetailRecords)
                {
                    ModelBase liRec = (ModelBase)hdr;
                    decimal qty = Cv.ToDecimal(liRec["QTY"]);
                    dsum = dsum + qty;
                }
            }
            macros.Set("Σύνολο ποσότητας", "total_qty", dsum);

            macros.Set("Βάρος παραστατικού", "weight", rec, "TOTAL_WEIGHT");
            macros.Set("Ογκος παραστατικού", "volume", rec, "TOTAL_VOLUME");

            string strmeans = string.Empty;
            string strdrom = string.Empty;
            if (rec != null)
            {
                strmeans = em.Artabl.ShippingMeans.GetDescription(Cv.ToString(rec["SHIPVIA"]));
                strdrom = em.Artabl.Dromologia.GetDescription(Cv.ToString(rec["DROM"]));
            }
            macros.Set("Μεταφορικό μέσο (κωδ)", "mshipvia", rec, "SHIPVIA");
            macros.Set("Μεταφορικό μέσο (τίτλος)", "strship", strmeans);
            macros.Set("Δρομολόγιο (κωδ)", "mdrom", rec, "DROM");
            macros.Set("Δρομολόγιο (τίτλος)", "strdrom", strdrom);

            string mordname = string.Empty;
            string morder2 = string.Empty;
            if (rec != null)
            {
                // The related order's title is looked up in the movement type list.
                mordname = em.Artabl.DiakinisiTypes.GetDescription(Cv.ToString(rec["PO_CODE"]));
                morder2 = EmLogic.GetSeiraStr(Cv.ToInteger(rec["PO_SEIRA"]));
            }
            macros.Set("Σχ.Παρ/κό κωδικός", "mpocode", rec, "PO_CODE");
            macros.Set("Σχ.Παρ/κό τίτλος", "mordname", mordname);
            macros.Set("Σχ.Παρ/κό σειρά (αριθμός)", "mposeira", rec, "PO_SEIRA");
            macros.Set("Σχ.Παρ/κό σειρά (γραμμα)", "mposeirastr", morder2);
            macros.Set("Σχ.Παρ/κό Α/Α", "mponum", rec, "PO_NUM");
            macros.Set("Σχ.Παρ/κό Ημ/νία", "morderdte", rec, "PO_DATE");
            string s_morder = string.Empty;
            if (rec != null)
            {
                s_morder += Cv.ToString(rec["PO_CODE"]);
                s_morder += " " + EmLogic.GetSeiraStr(Cv.ToInteger(rec["PO_SEIRA"]));
                s_morder += " " + Cv.ToString(rec["PO_NUM"]);
            }
            macros.Set("Σχ.Παρ/κό Κ+Σ+Α", "morder", s_morder);

            string s1 = string.Empty;
            if (rec != null)
                s1 = Cv.ToString(rec["SX_PARAST"]);
            macros.Set("Σχετ. παρ/κά γρ. 1", "sxpar1", QuarofenStr.SubStr(s1, 0, 40));
            macros.Set("Σχετ. παρ/κά γρ. 2", "sxpar2", QuarofenStr.SubStr(s1, 40, 40));
            macros.Set("Σχετ. παρ/κά γρ. 3", "sxpar3", QuarofenStr.SubStr(s1, 80, 40));
            macros.Set("Σχετ. παρ/κά γρ. 4", "sxpar4", QuarofenStr.SubStr(s1, 120, 40));

            // Note lines are loaded from the same notes table and with the same key layout as for
            // sale and purchase documents.
            ArNoteRec armasthdr = null;
            if (rec != null)
            {
                int rectype = (table is SaleTable) ? 1 : 2;
                string invcode = Cv.ToString(rec["INVCODE"]);
                int seira = Cv.ToInteger(rec["SEIRA"]);
                int invno = Cv.ToInteger(rec["INVNO"]);
                armasthdr = em.ArNotes.LoadRec(rectype, invcode, seira, invno);
            }
            string remline1 = (armasthdr == null) ? string.Empty : QuarofenStr.GetNote(armasthdr.Notes, 0);
            string remline2 = (armasthdr == null) ? string.Empty : QuarofenStr.GetNote(armasthdr.Notes, 1);
            string remline3 = (armasthdr == null) ? string.Empty : QuarofenStr.GetNote(armasthdr.Notes, 2);
            string remline4 = (armasthdr == null) ? string.Empty : QuarofenStr.GetNote(armasthdr.Notes, 3);

            macros.Set("Γραμμή σχολίων 1", "remline1", remline1.PadRight(68));
            macros.Set("Γραμμή σχολίων 2", "remline2", remline2.PadRight(68));
            macros.Set("Γραμμή σχολίων 3", "remline3", remline3.PadRight(68));
            macros.Set("Γραμμή σχολίων 4", "remline4", remline4.PadRight(68));

            Gsis.ElineData eline_data = null;
            // The e-line string is produced by GetElineData and then GetEline; with no record, or
            // a record of another class, it stays empty.
            if ((rec != null) && (rec is DiakinisiRec))
                eline_data = ((DiakinisiRec)rec).GetElineData();

            string eline = (eline_data == null) ? string.Empty : eline_data.GetEline();

            macros.Set("E-line πληροφορίες για ΕΑΦΔΣΣ", "eline", eline);

            string s_username = String.Empty;
            if ((rec != null) && (rec is DiakinisiRec))
            {
                // As for sales, UpdatedBy is preferred and CreatedBy is used when it is empty.
                s_username = ((DiakinisiRec)rec).UpdatedBy;
                if (s_username.Length == 0)
                {
                    s_username = ((DiakinisiRec)rec).CreatedBy;
                }
            }

            macros.Set("Χρήστης (Δημιουργίας/Διόρθωσης)", "username_ins_upd", s_username);
            Strats.CustomFieldsStrategy.AddCustomFieldsMacros(macros, table, rec, 4, 2, 2);
        }

        /// <summary>
        /// Builds macros for a production document with the same layout as the movement generator,
        /// but with titles from the production type list, a lot id from PAR_LOT_ID and no
        /// warehouse, e-line or document total macros; the amount in words is still computed from
        /// INVAMT.
        /// </summary>
        private static void generateParagogiMacros(PrintFormMacros macros, Table table, Record rec, ModelList possibleDetailRecords)
        {
            EmDatabase em = (EmDatabase)table.Database;

            string mparname = string.Empty;
            string strSeira = string.Empty;
            if (rec != null)
            {
                // Requires a ParagogiRec; title and series letter come from its InvCode and
                // InvSeira properties.
                mparname = em.Artabl.ParagogiTypes.GetDescription(((ParagogiRec)rec).InvCode);
                strSeira = EmLogic.GetSeiraStr(((ParagogiRec)rec).InvSeira);
            }
            macros.Set("Κωδ. παρ/κού", "mcodpar", rec, "INVCODE");
            macros.Set("Τίτλος παρ/κού", "mparname", mparname);
            macros.Set("Σειρά (num)", "mseira", rec, "SEIRA");
            macros.Set("Σειρά (γράμμα)", "mseirastr", strSeira);
            macros.Set("Α/Α", "minvno", rec, "INVNO");
            string txnid = string.Empty;
            if (rec != null)
            {
                txnid = Cv.ToString(rec["INVCODE"]) + Cv.ToInteger(rec["SEIRA"]).ToString().PadLeft(2, '0') + Cv.ToInteger(rec["INVNO"]).ToString().PadLeft(8, '0');
            }
            macros.Set("Σύνθετο κλειδί κίνησης", "txnid", txnid);
            macros.Set("Ημ/νία παρ/κού", "minvdte", rec, "INVDTE");
            macros.Set("Ημ/νία παρ/κού", "m0invdte", rec, "INVDTE");
            macros.Set("Ωρα (τρέχουσα)", "time", DateTime.Now.ToString("HH:mm"));
            macros.Set("ΔΑ Τόπος αποστολής", "mda_apo", rec, "DA_APO");
            macros.Set("ΔΑ Τόπος προορισμού", "mda_pros", rec, "DA_PROS");
            macros.Set("ΔΑ Σκοπός διακίνησης", "mda_skopos", rec, "DA_SKOPOS");
            macros.Set("Ημ/νία εκτέλεσης", "mordate", rec, "ORDATE");
            macros.Set("Αναφορά", "reference", rec, "REFERENCE");
            // The document's lot is read from PAR_LOT_ID but published under the same lot_id macro
            // name the line generators use.
            macros.Set("Παρτίδα", "lot_id", rec, "PAR_LOT_ID");

            string molo = QuarofenStr.GetOlografos(rec == null ? 0 : Cv.ToDecimal(rec["INVAMT"]), false, true);
            macros.Set("Ποσό ολογράφως", "olograf", molo);

            //compute total qty
            decimal dsum = 0;
            // Adds each line's QTY when both a header and a line list are given; otherwise
            // total_qty is 0.
            if ((rec != null) && (possibleDetailRecords != null))
            {
                foreach (Record hdr in possibleDetailRecords)
                {
                    ModelBase liRec = (ModelBase)hdr;
                    decimal qty = Cv.ToDecimal(liRec["QTY"]);
                    dsum = dsum + qty;
                }
            }
            macros.Set("Σύνολο ποσότητας", "total_qty", dsum);

            macros.Set("Βάρος παραστατικού", "weight", rec, "TOTAL_WEIGHT");
            macros.Set("Ογκος παραστατικού", "volume", rec, "TOTAL_VOLUME");

            string strmeans = string.Empty;
            string strdrom = string.Empty;
            if (rec != null)
            {
                strmeans = em.Artabl.ShippingMeans.GetDescription(Cv.ToString(rec["SHIPVIA"]));
                strdrom = em.Artabl.Dromologia.GetDescription(Cv.ToString(rec["DROM"]));
            }
            macros.Set("Μεταφορικό μέσο (κωδ)", "mshipvia", rec, "SHIPVIA");
            macros.Set("Μεταφορικό μέσο (τίτλος)", "strship", strmeans);
            macros.Set("Δρομολόγιο (κωδ)", "mdrom", rec, "DROM");
            macros.Set("Δρομολόγιο (τίτλος)", "strdrom", strdrom);

            string mordname = string.Empty;
            string morder2 = string.Empty;
            if (rec != null)
            {
                // The related order's title is looked up in the production type list.
                mordname = em.Artabl.ParagogiTypes.GetDescription(Cv.ToString(rec["PO_CODE"]));
                morder2 = EmLogic.GetSeiraStr(Cv.ToInteger(rec["PO_SEIRA"]));
            }
            macros.Set("Σχ.Παρ/κό κωδικός", "mpocode", rec, "PO_CODE");
            macros.Set("Σχ.Παρ/κό τίτλος", "mordname", mordname);
            macros.Set("Σχ.Παρ/κό σειρά (αριθμός)", "mposeira", rec, "PO_SEIRA");
            macros.Set("Σχ.Παρ/κό σειρά (γραμμα)", "mposeirastr", morder2);
            macros.Set("Σχ.Παρ/κό Α/Α", "mponum", rec, "PO_NUM");
            macros.Set("Σχ.Παρ/κό Ημ/νία", "morderdte", rec, "PO_DATE");
            string s_morder = string.Empty;
            if (rec != null)
            {
                s_morder += Cv.ToString(rec["PO_CODE"]);
                s_morder += " " + EmLogic.GetSeiraStr(Cv.ToInteger(rec["PO_SEIRA"]));
                s_morder += " " + Cv.ToString(rec["PO_NUM"]);
            }
            macros.Set("Σχ.Παρ/κό Κ+Σ+Α", "morder", s_morder);

            string s1 = string.Empty;
            if (rec != null)
                s1 = Cv.ToString(rec["SX_PARAST"]);
            macros.Set("Σχετ. παρ/κά γρ. 1", "sxpar1", QuarofenStr.SubStr(s1, 0, 40));
            macros.Set("Σχετ. παρ/κά γρ. 2", "sxpar2", QuarofenStr.SubStr(s1, 40, 40));
            macros.Set("Σχετ. παρ/κά γρ. 3", "sxpar3", QuarofenStr.SubStr(s1, 80, 40));
            macros.Set("Σχετ. παρ/κά γρ. 4", "sxpar4", QuarofenStr.SubStr(s1, 120, 40));

            // Note lines use the same notes key layout as the other document headers.
            ArNoteRec armasthdr = null;
            if (rec != null)
            {
                int rectype = (table is SaleTable) ? 1 : 2;
                string invcode = Cv.ToString(rec["INVCODE"]);
                int seira = Cv.ToInteger(rec["SEIRA"]);
                int invno = Cv.ToInteger(rec["INVNO"]);
                armasthdr = em.ArNotes.LoadRec(rectype, invcode, seira, invno);
            }
            string remline1 = (armasthdr == null) ? string.Empty : QuarofenStr.GetNote(armasthdr.Notes, 0);
            string remline2 = (armasthdr == null) ? string.Empty : QuarofenStr.GetNote(armasthdr.Notes, 1);
            string remline3 = (armasthdr == null) ? string.Empty : QuarofenStr.GetNote(armasthdr.Notes, 2);
            string remline4 = (armasthdr == null) ? string.Empty : QuarofenStr.GetNote(armasthdr.Notes, 3);

            macros.Set("Γραμμή σχολίων 1", "remline1", remline1.PadRight(68));
            macros.Set("Γραμμή σχολίων 2", "remline2", remline2.PadRight(68));
            macros.Set("Γραμμή σχολίων 3", "remline3", remline3.PadRight(68));
            macros.Set("Γραμμή σχολίων 4", "remline4", remline4.PadRight(68));

            string s_username = String.Empty;
            if ((rec != null) && (rec is ParagogiRec))
            {
                // UpdatedBy is preferred; an empty value falls back to CreatedBy.
                s_username = ((ParagogiRec)rec).UpdatedBy;
                if (s_username.Length == 0)
                {
                    s_username = ((ParagogiRec)rec).CreatedBy;
                }
            }

            macros.Set("Χρήστης (Δημιουργίας/Διόρθωσης)", "username_ins_upd", s_username);
            Strats.CustomFieldsStrategy.AddCustomFieldsMacros(macros, table, rec, 4, 2, 2);
        }

        /// <summary>
        /// Builds macros for one movement line: item, description, quantity, unit title, price,
        /// line total, lot, dimension codes and titles, notes, a formatted serial number list,
        /// weight and volume. Quantity and amounts are published as stored; nothing is recomputed
        /// here.
        /// </summary>
        private static void generateDiakinisiLineMacros(PrintFormMacros macros, Table table, Record rec)
        {
            EmDatabase em = (EmDatabase)table.Database;
            macros.Set("Κωδ. είδους", "item", rec, "ITEM");
            macros.Set("Περιγραφή", "descrip", rec, "DESCRIP");
            macros.Set("Ποσότητα", "qty", rec, "QTY");
            string strBox = string.Empty;
            if (rec != null)
            {
                // The item is loaded only to get its unit code; a missing item leaves an empty
                // code for the unit title lookup.
                ItemRec item = em.Items.LoadRec(Cv.ToString(rec["ITEM"]));
                string unitms = (item == null) ? string.Empty : item.UnitMeasurement;
                strBox = em.Artabl.MeasurementUnits.GetDescription(unitms);
            }
            macros.Set("Μονάδα μέτρησης", "$box", strBox);
            macros.Set("Τιμή μονάδος", "price", rec, "PRICE");
            macros.Set("Σύνολο γραμμής", "extprice", rec, "EXTPRICE");
            macros.Set("Αναφορά", "reference", rec, "REFERENCE");
            macros.Set("Παρτίδα", "lot_id", rec, "LOT_ID");
            string strColor = string.Empty;
            string strSize = string.Empty;
            string str3D = string.Empty;
            if (rec != null)
            {
                strColor = em.Artabl.ItemColors.GetDescription(Cv.ToString(rec["DIM_COLOR"]));
                strSize = em.Artabl.ItemSizes.GetDescription(Cv.ToString(rec["DIM_SIZE"]));
                str3D = em.Artabl.Item3dDim.GetDescription(Cv.ToString(rec["DIM_3D"]));
            }
            macros.Set("Χρώμα (κωδ)", "dimcolor", rec, "DIM_COLOR");
            macros.Set("Χρώμα (τίτλος)", "strdimcolor", strColor);
            macros.Set("Μέγεθος (κωδ)", "dimsize", rec, "DIM_SIZE");
            macros.Set("Μέγεθος (τίτλος)", "strdimsize", strSize);
            macros.Set("Διαστ.3 (κωδ)", "dim3d", rec, "DIM_3D");
            macros.Set("Διαστ.3 (τίτλος)", "strdim3d", str3D);

            macros.Set("Σχόλια γραμμής", "notes", rec, "NOTES");

            string strSNs = string.Empty;
            if (rec != null)
            {
                // Same formatting as for sale lines: blank entries are dropped and the list
                // becomes "S/N: A1, B2" without a trailing comma.
                string snList = Cv.ToString(rec["SERIALNUMS_LIST"]).Trim();
                if (snList.Length > 0)
                {
                    string[] sns = snList.Split(new char[] { ',' });
                    strSNs = "S/N: ";

                    foreach (string sn in sns)
                    {
                        if (sn.Trim().Length == 0)
                            continue;
                        strSNs += sn.Trim() + ", ";
                    }
                    strSNs = strSNs.TrimEnd(new char[] { ',', ' ' });
                }
            }
            macros.Set("Λίστα S/N γραμμής", "sn_list", strSNs);

            macros.Set("Βάρος γραμμής", "weight", rec, "WEIGHT");
            macros.Set("Ογκος γραμμής", "volume", rec, "VOLUME");
        }

        /// <summary>
        /// Builds macros for one production line with the same set and order as movement lines:
        /// item, quantity, unit title, price, total, lot, dimensions, notes, serial numbers, weight
        /// and volume.
        /// </summary>
        private static void generateParagogiLineMacros(PrintFormMacros macros, Table table, Record rec)
        {
            EmDatabase em = (EmDatabase)table.Database;
            macros.Set("Κωδ. είδους", "item", rec, "ITEM");
            macros.Set("Περιγραφή", "descrip", rec, "DESCRIP");
            macros.Set("Ποσότητα", "qty", rec, "QTY");
            string strBox = string.Empty;
            if (rec != null)
            {
                // The item is loaded only for its unit code; a missing item gives an empty code to
                // the lookup.
                ItemRec item = em.Items.LoadRec(Cv.ToString(rec["ITEM"]));
                string unitms = (item == null) ? string.Empty : item.UnitMeasurement;
                strBox = em.Artabl.MeasurementUnits.GetDescription(unitms);
            }
            macros.Set("Μονάδα μέτρησης", "$box", strBox);
            macros.Set("Τιμή μονάδος", "price", rec, "PRICE");
            macros.Set("Σύνολο γραμμής", "extprice", rec, "EXTPRICE");
            macros.Set("Αναφορά", "reference", rec, "REFERENCE");
            macros.Set("Παρτίδα", "lot_id", rec, "LOT_ID");
            string strColor = string.Empty;
            string strSize = string.Empty;
            string str3D = string.Empty;
            if (rec != null)
            {
                strColor = em.Artabl.ItemColors.GetDescription(Cv.ToString(rec["DIM_COLOR"]));
                strSize = em.Artabl.ItemSizes.GetDescription(Cv.ToString(rec["DIM_SIZE"]));
                str3D = em.Artabl.Item3dDim.GetDescription(Cv.ToString(rec["DIM_3D"]));
            }
            macros.Set("Χρώμα (κωδ)", "dimcolor", rec, "DIM_COLOR");
            macros.Set("Χρώμα (τίτλος)", "strdimcolor", strColor);
            macros.Set("Μέγεθος (κωδ)", "dimsize", rec, "DIM_SIZE");
            macros.Set("Μέγεθος (τίτλος)", "strdimsize", strSize);
            macros.Set("Διαστ.3 (κωδ)", "dim3d", rec, "DIM_3D");
            macros.Set("Διαστ.3 (τίτλος)", "strdim3d", str3D);

            macros.Set("Σχόλια γραμμής", "notes", rec, "NOTES");

            string strSNs = string.Empty;
            if (rec != null)
            {
                // Blank entries are dropped and the trailing ", " is removed, as in the other line
                // generators.
                string snList = Cv.ToString(rec["SERIALNUMS_LIST"]).Trim();
                if (snList.Length > 0)
                {
                    string[] sns = snList.Split(new char[] { ',' });
                    strSNs = "S/N: ";

                    foreach (string sn in sns)
                    {
                        if (sn.Trim().Length == 0)
                            continue;
                        strSNs += sn.Trim() + ", ";
                    }
                    strSNs = strSNs.TrimEnd(new char[] { ',', ' ' });
                }
            }
            macros.Set("Λίστα S/N γραμμής", "sn_list", strSNs);

            macros.Set("Βάρος γραμμής", "weight", rec, "WEIGHT");
            macros.Set("Ογκος γραμμής", "volume", rec, "VOLUME");
        }

        /// <summary>
        /// Builds macros for a correction document: identity and composite key, dates, reference,
        /// total, amount in words, the total quantity of the given lines and the user name, then
        /// the custom fields. rec arrives already typed as CorrectionRec, so its properties are
        /// used without further casts.
        /// </summary>
        private static void generateCorrectionMacros(PrintFormMacros macros, Table table, CorrectionRec rec, ModelList possibleDetailRecords, Gsis.TaxMachineType taxMachineType)
        {
            EmDatabase em = (EmDatabase)table.Database;

            string mparname = string.Empty;
            string strSeira = string.Empty;
            if (rec != null)
            {
                mparname = em.Artabl.CorrectionTypes.GetDescription(rec.InvCode);
                strSeira = EmLogic.GetSeiraStr(rec.InvSeira);
            }
            macros.Set("Κωδ. παρ/κού", "mcodpar", rec, "INVCODE");
            macros.Set("Τίτλος παρ/κού", "mparname", mparname);
            macros.Set("Σειρά (num)", "mseira", rec, "SEIRA");
            macros.Set("Σειρά (γράμμα)", "mseirastr", strSeira);
            macros.Set("Α/Α", "minvno", rec, "INVNO");
            string txnid = string.Empty;
            if (rec != null)
            {
                txnid = Cv.ToString(rec["INVCODE"]) + Cv.ToInteger(rec["SEIRA"]).ToString().PadLeft(2, '0') + Cv.ToInteger(rec["INVNO"]).ToString().PadLeft(8, '0');
            }
            macros.Set("Σύνθετο κλειδί κίνησης", "txnid", txnid);
            macros.Set("Ημ/νία παρ/κού", "minvdte", rec, "INVDTE");
            macros.Set("Ημ/νία παρ/κού", "m0invdte", rec, "INVDTE");
            macros.Set("Ωρα (τρέχουσα)", "time", DateTime.Now.ToString("HH:mm"));
            macros.Set("Αναφορά", "reference", rec, "REFERENCE");
            macros.Set("Σύνολο παραστατικού", "mtotal", rec, "INVAMT");
            string molo = QuarofenStr.GetOlografos(rec == null ? 0 : Cv.ToDecimal(rec["INVAMT"]), false, true);
            macros.Set("Ποσό ολογράφως", "olograf", molo);

            //compute total qty
            decimal dsum = 0;
            // Adds each line's QTY when both a header and a line list are given; otherwise
            // total_qty is 0.
            if ((rec != null) && (possibleDetailRecords != null))
            {
                foreach (Record hdr in possibleDetailRecords)
                {
                    ModelBase liRec = (ModelBase)hdr;
                    decimal qty = Cv.ToDecimal(liRec["QTY"]);
                    dsum = dsum + qty;
                }
            }
            macros.Set("Σύνολο ποσότητας", "total_qty", dsum);

            string s_username = String.Empty;
            if (rec != null)
            {
                // UpdatedBy is preferred; an empty value falls back to CreatedBy.
                s_username = rec.UpdatedBy;
                if (s_username.Length == 0)
                {
                    s_username = rec.CreatedBy;
                }
            }

            macros.Set("Χρήστης (Δημιουργίας/Διόρθωσης)", "username_ins_upd", s_username);
            Strats.CustomFieldsStrategy.AddCustomFieldsMacros(macros, table, rec, 4, 2, 2);
        }

        /// <summary>
        /// Builds macros for one correction line: item, description, quantity, unit title, price,
        /// total, lot, dimension codes and titles, notes and the formatted serial number list.
        /// Unlike the movement and production lines it sets no weight or volume macros.
        /// </summary>
        private static void generateCorrectionLineMacros(PrintFormMacros macros, Table table, CorrectionLineRec rec)
        {
            EmDatabase em = (EmDatabase)table.Database;

            macros.Set("Κωδ. είδους", "item", rec, "ITEM");
            macros.Set("Περιγραφή", "descrip", rec, "DESCRIP");
            macros.Set("Ποσότητα", "qty", rec, "QTY");
            string strBox = string.Empty;
            if (rec != null)
            {
                // The item is loaded only for its unit code; a missing item gives an empty code.
                ItemRec item = em.Items.LoadRec(Cv.ToString(rec["ITEM"]));
                string unitms = (item == null) ? string.Empty : item.UnitMeasurement;
                strBox = em.Artabl.MeasurementUnits.GetDescription(unitms);
            }
            macros.Set("Μονάδα μέτρησης", "$box", strBox);
            macros.Set("Τιμή μονάδος", "price", rec, "PRICE");
            macros.Set("Σύνολο γραμμής", "extprice", rec, "EXTPRICE");
            macros.Set("Αναφορά", "reference", rec, "REFERENCE");
            macros.Set("Παρτίδα", "lot_id", rec, "LOT_ID");
            string strColor = string.Empty;
            string strSize = string.Empty;
            string str3D = string.Empty;
            if (rec != null)
            {
                strColor = em.Artabl.ItemColors.GetDescription(Cv.ToString(rec["DIM_COLOR"]));
                strSize = em.Artabl.ItemSizes.GetDescription(Cv.ToString(rec["DIM_SIZE"]));
                str3D = em.Artabl.Item3dDim.GetDescription(Cv.ToString(rec["DIM_3D"]));
            }
            macros.Set("Χρώμα (κωδ)", "dimcolor", rec, "DIM_COLOR");
            macros.Set("Χρώμα (τίτλος)", "strdimcolor", strColor);
            macros.Set("Μέγεθος (κωδ)", "dimsize", rec, "DIM_SIZE");
            macros.Set("Μέγεθος (τίτλος)", "strdimsize", strSize);
            macros.Set("Διαστ.3 (κωδ)", "dim3d", rec, "DIM_3D");
            macros.Set("Διαστ.3 (τίτλος)", "strdim3d", str3D);

            macros.Set("Σχόλια γραμμής", "notes", rec, "NOTES");

            string strSNs = string.Empty;
            if (rec != null)
            {
                // Blank serial entries are dropped and the trailing separator removed, as in the
                // other line generators.
                string snList = Cv.ToString(rec["SERIALNUMS_LIST"]).Trim();
                if (snList.Length > 0)
                {
                    string[] sns = snList.Split(new char[] { ',' });
                    strSNs = "S/N: ";

                    foreach (string sn in sns)
                    {
                        if (sn.Trim().Length == 0)
                            continue;
                        strSNs += sn.Trim() + ", ";
                    }
                    strSNs = strSNs.TrimEnd(new char[] { ',', ' ' });
                }
            }
            macros.Set("Λίστα S/N γραμμής", "sn_list", strSNs);
        }

        /// <summary>
        /// Builds macros for a warranty record straight from its own columns: item and serial
        /// number, period, customer and address, the linked sale and purchase documents and the
        /// vendor, then the custom fields. No lookups are made.
        /// </summary>
        private static void generateWarrantyMacros(PrintFormMacros macros, Table table, Record rec)
        {
            EmDatabase em = (EmDatabase)table.Database;

            macros.Set("Κωδ. είδους", "item", rec, "ITEM");
            macros.Set("Περιγραφή", "descrip", rec, "DESCRIP");
            macros.Set("Serial Number", "sn", rec, "SN");
            macros.Set("Εναρξη", "start", rec, "START");
            macros.Set("Λήξη", "end", rec, "END");
            macros.Set("Κωδ. Πελάτη", "custno", rec, "CUSTNO");
            macros.Set("Επωνυμία", "cust_company", rec, "CUST_COMPANY");
            macros.Set("Διεύθυνση 1", "cust_address1", rec, "CUST_ADDRESS1");
            macros.Set("Διεύθυνση 2", "cust_address2", rec, "CUST_ADDRESS2");
            macros.Set("Πόλη", "cust_city", rec, "CUST_CITY");
            macros.Set("Τ.Κ.", "cust_zip", rec, "CUST_ZIP");
            macros.Set("Τηλ. 1", "cust_phone1", rec, "CUST_PHONE1");
            macros.Set("Τηλ. 2", "cust_phone2", rec, "CUST_PHONE2");
            macros.Set("Παρ/κό πώλησης (Κωδ)", "sale_invcode", rec, "SALE_INVCODE");
            macros.Set("Παρ/κό πώλησης (Σειρά)", "sale_seira", rec, "SALE_SEIRA");
            macros.Set("Παρ/κό πώλησης (Αριθμός)", "sale_invno", rec, "SALE_INVNO");
            macros.Set("Παρ/κό πώλησης (Ημ/νία)", "sale_invdte", rec, "SALE_INVDTE");
            macros.Set("Κωδ. Προμηθευτή", "vendno", rec, "VENDNO");
            macros.Set("Επωνυμία", "vend_company", rec, "VEND_COMPANY");
            macros.Set("Παρ/κό αγοράς (Κωδ)", "purch_invcode", rec, "PURCH_INVCODE");
            macros.Set("Παρ/κό αγοράς (Σειρά)", "purch_seira", rec, "PURCH_SEIRA");
            macros.Set("Παρ/κό αγοράς (Αριθμός)", "purch_invno", rec, "PURCH_INVNO");
            macros.Set("Παρ/κό αγοράς (Ημ/νία)", "purch_invdte", rec, "PURCH_INVDTE");
            macros.Set("Σχόλια", "notes", rec, "NOTES");
            Strats.CustomFieldsStrategy.AddCustomFieldsMacros(macros, table, rec, 4, 2, 2);
        }

        /// <summary>
        /// Builds macros for an installation record: its own customer and address columns, dates,
        /// and titles for category, technician, route and shipping means looked up from their
        /// lists, then the custom fields.
        /// </summary>
        private static void generateInstallationMacros(PrintFormMacros macros, Table table, InstallationRec rec)
        {
            EmDatabase em = (EmDatabase)table.Database;

            macros.Set("Κωδικός", "instno", rec, "INSTNO");
            macros.Set("Περιγραφή", "descrip", rec, "DESCRIP");
            macros.Set("Πελάτης", "custno", rec, "CUSTNO");
            macros.Set("Επωνυμία", "cust_company", rec, "CUST_COMPANY");
            macros.Set("Διεύθυνση 1", "cust_address1", rec, "CUST_ADDRESS1");
            macros.Set("Διεύθυνση 2", "cust_address2", rec, "CUST_ADDRESS2");
            macros.Set("Πόλη", "cust_city", rec, "CUST_CITY");
            macros.Set("Τ.Κ.", "cust_zip", rec, "CUST_ZIP");
            macros.Set("Τηλ. 1", "cust_phone1", rec, "CUST_PHONE1");
            macros.Set("Τηλ. 2", "cust_phone2", rec, "CUST_PHONE2");
            // One descr variable is reused for each title; each assignment comes right before the
            // Set that reads it, so moving a Set above its lookup would publish the previous
            // title.
            string descr = (rec == null) ? string.Empty : em.Artabl.InstallationCategories.GetDescription(rec.Category);
            macros.Set("Κατηγορία (Κωδ)", "category", rec, "CATEGORY");
            macros.Set("Κατηγορία (Τίτλος)", "category_descr", descr);
            macros.Set("Ενεργοποίηση", "activation", rec, "ACTIVATION");
            macros.Set("Διακοπή", "termination", rec, "TERMINATION");
            macros.Set("Εναρξη εγγύησης", "warranty_start", rec, "WARRANTY_START");
            macros.Set("Λήξη εγγύησης", "warranty_end", rec, "WARRANTY_END");
            descr = (rec == null) ? string.Empty : em.Artabl.Technicians.GetDescription(rec.Technician);
            macros.Set("Τεχνικός (Κωδ)", "technician", rec, "TECHNICIAN");
            macros.Set("Τεχνικός (Τίτλος)", "technician_descr", descr);
            descr = (rec == null) ? string.Empty : em.Artabl.Dromologia.GetDescription(rec.Dromologio);
            macros.Set("Δρομολόγιο (Κωδ)", "drom", rec, "DROM");
            macros.Set("Δρομολόγιο (Τίτλος)", "drom_descr", descr);
            descr = (rec == null) ? string.Empty : em.Artabl.ShippingMeans.GetDescription(rec.ShipVia);
            macros.Set("Μεταφορικό μέσο (Κωδ)", "shipvia", rec, "SHIPVIA");
            macros.Set("Μεταφορικό μέσο (Τίτλος)", "shipvia_descr", descr);
            macros.Set("Σχόλια", "notes", rec, "NOTES");
            Strats.CustomFieldsStrategy.AddCustomFieldsMacros(macros, table, rec, 4, 2, 2);
        }

        /// <summary>
        /// Builds macros for one installation line from its own columns: item, price, quantity,
        /// discount, value, period, reference, notes and the formatted serial number list.
        /// possibleParentRecord is accepted but not read.
        /// </summary>
        private static void generateInstallationLineMacros(PrintFormMacros macros, Table table, InstallationItemRec rec, Record possibleParentRecord)
        {
            EmDatabase em = (EmDatabase)table.Database;

            macros.Set("Κωδικός Είδους", "item", rec, "ITEM");
            macros.Set("Περιγραφή", "item_descrip", rec, "ITEM_DESCRIP");
            macros.Set("Τιμή", "price", rec, "PRICE");
            macros.Set("Ποσότητα", "qty", rec, "QTY");
            macros.Set("Εκπτωση", "disc", rec, "DISC");
            macros.Set("Αξία", "extprice", rec, "EXTPRICE");
            macros.Set("Εναρξη", "start", rec, "START");
            macros.Set("Λήξη", "end", rec, "END");
            macros.Set("Αναφορά", "reference", rec, "REFERENCE");
            macros.Set("Σχόλια γραμμής", "notes", rec, "NOTES");
            string strSNs = string.Empty;
            if (rec != null)
            {
                // Blank serial entries are dropped and the trailing ", " removed, giving for
                // example "S/N: A1, B2".
                string snList = Cv.ToString(rec["SERIALNUMS_LIST"]).Trim();
                if (snList.Length > 0)
                {
                    string[] sns = snList.Split(new char[] { ',' });
                    strSNs = "S/N: ";

                    foreach (string sn in sns)
                    {
                        if (sn.Trim().Length == 0)
                            continue;
                        strSNs += sn.Trim() + ", ";
                    }
                    strSNs = strSNs.TrimEnd(new char[] { ',', ' ' });
                }
            }
            macros.Set("Λίστα S/N γραμμής", "sn_list", strSNs);
        }

        /// <summary>
        /// Builds macros for a work note: identity and composite key, the customer loaded by CUSTNO
        /// with job, payment terms and agency titles, the installation loaded by INSTNO,
        /// technician, route and shipping titles, appointment and work fields, completion as a
        /// word, the related document, VAT rates by category and the totals. One string variable
        /// mparname is reused for many titles, each set just before its macro.
        /// </summary>
        private static void generateWorkNoteMacros(PrintFormMacros macros, Table table, WorkNoteRec rec, ModelList possibleDetailRecords)
        {
            EmDatabase em = (EmDatabase)table.Database;

            string mparname = (rec == null) ? string.Empty : em.Artabl.WorkNoteTypes.GetDescription(rec.InvCode);
            macros.Set("Κωδ. παρ/κού", "invcode", rec, "INVCODE");
            macros.Set("Κωδ. παρ/κού (Τίτλος)", "invcode_descr", mparname);
            mparname = (rec == null) ? string.Empty : EmLogic.GetSeiraStr(rec.InvSeira);
            macros.Set("Σειρά (Αριθμός)", "seira_num", rec, "SEIRA");
            macros.Set("Σειρά (Γράμμα)", "seira_descr", mparname);
            macros.Set("Αριθμός", "invno", rec, "INVNO");
            string txnid = string.Empty;
            if (rec != null)
                txnid = Cv.ToString(rec["INVCODE"]) + Cv.ToInteger(rec["SEIRA"]).ToString().PadLeft(2, '0') + Cv.ToInteger(rec["INVNO"]).ToString().PadLeft(8, '0');
            macros.Set("Σύνθετο κλειδί κίνησης", "txnid", txnid);
            macros.Set("Ημ/νία", "invdte", rec, "INVDTE");
            macros.Set("Ώρα", "invtime", rec, "INVTIME");
            macros.Set("Πελάτης, Κωδικός", "custno", rec, "CUSTNO");
            macros.Set("Πελάτης, Επωνυμία", "company", rec, "COMPANY");
            CustomerRec cust = null;
            // The customer is loaded through a PrimaryKey on CUSTNO; if none is found all customer
            // macros are set from a null record and the three title lookups are skipped.
            if (rec != null)
                cust = (CustomerRec)(em.Customers.LoadRec(new PrimaryKey("CUSTNO", rec["CUSTNO"])));
            macros.Set("Πελάτης, Διεύθυνση", "cust.address", cust, "ADDRESS1");
            macros.Set("Πελάτης, Περιοχή", "cust.state", cust, "ADDRESS2");
            macros.Set("Πελάτης, Πόλη", "cust.city", cust, "CITY");
            macros.Set("Πελάτης, Τ.Κ.", "cust.zip", cust, "ZIP");
            macros.Set("Πελάτης, ΑΦΜ", "cust.afm", cust, "AFM");
            macros.Set("Πελάτης, Χώρα ΑΦΜ", "cust.afmct", cust, "AFMCNT");
            macros.Set("Πελάτης, ΔΟΥ", "cust.doy", cust, "GLLINK");
            macros.Set("Πελάτης, Τηλ. 1", "cust.phone1", cust, "PHONE1");
            macros.Set("Πελάτης, Τηλ. 2", "cust.phone2", cust, "PHONE2");
            macros.Set("Πελάτης, Fax", "cust.fax", cust, "FAX");
            macros.Set("Πελάτης, Email", "cust.mail", cust, "EMAIL");
            macros.Set("Πελάτης, Website", "cust.website", cust, "WEB_URL");
            macros.Set("Πελάτης, Υπεύθυνος 1", "cust.contact1", cust, "CONTACT1");
            macros.Set("Πελάτης, Υπεύθυνος 2", "cust.contact2", cust, "CONTACT2");
            macros.Set("Πελάτης, Επάγγελμα (κωδ)", "mjob", cust, "JOB");
            string mjob = string.Empty;
            if (cust != null)
                mjob = em.Artabl.Jobs.GetDescription(Cv.ToString(cust["JOB"]));
            macros.Set("Πελάτης, Επάγγελμα (τίτλος)", "strjob", mjob);
            macros.Set("Πελάτης, Τρόπος πληρωμής (κωδ)", "mpterms", cust, "PTERMS");
            string mpterms = string.Empty;
            // Uses the customer's PaymentTerms property, not the work note's own columns.
            if (cust != null)
                mpterms = em.Artabl.PaymentTerms.GetDescription(cust.PaymentTerms);
            macros.Set("Πελάτης, Τρόπος πληρωμής (τίτλος)", "strpterms", mpterms);
            string prakt = string.Empty, prakt1 = string.Empty, prakt2 = string.Empty, prakt3 = string.Empty;
            if (cust != null)
            {
                // The agency code is printed as stored on the customer even when no agency entry
                // is found for it; only the three detail macros depend on the lookup.
                prakt = cust.Praktoreio;
                PraktoreioArtablRec ipr = (PraktoreioArtablRec)em.Artabl.Praktoreia.LoadRec(cust.Praktoreio);
                if (ipr != null)
                {
                    prakt1 = ipr.PaDescr;
                    prakt2 = ipr.Address;
                    prakt3 = ipr.Notes;
                }
            }
            macros.Set("Πελάτης, Πρακτορείο (κωδ)", "mprakt", prakt);
            macros.Set("Πελάτης, Πρακτορείο περιγραφή", "prakt1", prakt1);
            macros.Set("Πελάτης, Πρακτορείο διεύθυνση", "prakt2", prakt2);
            macros.Set("Πελάτης, Πρακτορείο σημειώσεις", "prakt3", prakt3);
            macros.Set("Εγκατάσταση, Κωδικός", "instno", rec, "INSTNO");
            // Starts from a newly created installation record so the installation macros read from
            // an empty record when rec is null; with a record it is replaced by the result of
            // loading rec.InstallationNo.
            InstallationRec inst = (InstallationRec)em.Installations.Create();
            if (rec != null)
                inst = em.Installations.LoadRec(rec.InstallationNo);
            macros.Set("Εγκατάσταση, Πελάτης", "inst.descrip", inst, "DESCRIP");
            macros.Set("Εγκατάσταση, Επωνυμία", "inst.cust_company", inst, "CUST_COMPANY");
            macros.Set("Εγκατάσταση, Διεύθυνση 1", "inst.cust_address1", inst, "CUST_ADDRESS1");
            macros.Set("Εγκατάσταση, Διεύθυνση 2", "inst.cust_address2", inst, "CUST_ADDRESS2");
            macros.Set("Εγκατάσταση, Πόλη", "inst.cust_city", inst, "CUST_CITY");
            macros.Set("Εγκατάσταση, Τ.Κ.", "inst.cust_zip", inst, "CUST_ZIP");
            macros.Set("Εγκατάσταση, Τηλ. 1", "inst.cust_phone1", inst, "CUST_PHONE1");
            macros.Set("Εγκατάσταση, Τηλ. 2", "inst.cust_phone2", inst, "CUST_PHONE2");
            macros.Set("Εγκατάσταση, Ενεργοποίηση", "inst.activation", inst, "ACTIVATION");
            macros.Set("Εγκατάσταση, Διακοπή", "inst.termination", inst, "TERMINATION");
            macros.Set("Εγκατάσταση, Εναρξη εγγύησης", "inst.warranty_start", inst, "WARRANTY_START");
            macros.Set("Εγκατάσταση, Λήξη εγγύησης", "inst.warranty_end", inst, "WARRANTY_END");
            macros.Set("Εγκατάσταση, Σχόλια", "inst.notes", inst, "NOTES");
            mparname = (rec == null) ? string.Empty : em.Artabl.Technicians.GetDescription(rec.Technician);
            macros.Set("Τεχνικός (Κωδ)", "technician", rec, "TECHNICIAN");
            macros.Set("Τεχνικός (Τίτλος)", "technician_descr", mparname);
            mparname = (rec == null) ? string.Empty : em.Artabl.Dromologia.GetDescription(rec.Dromologio);
            macros.Set("Δρομολόγιο (Κωδ)", "drom", rec, "DROM");
            macros.Set("Δρομολόγιο (Τίτλος)", "drom_descr", mparname);
            mparname = (rec == null) ? string.Empty : em.Artabl.ShippingMeans.GetDescription(rec.ShipVia);
            macros.Set("Μεταφορικό μέσο (Κωδ)", "shipvia", rec, "SHIPVIA");
            macros.Set("Μεταφορικό μέσο (Τίτλος)", "shipvia_descr", mparname);
            macros.Set("Ημ/νία ραντεβού", "appointment_date", rec, "APPOINTMENT_DATE");
            macros.Set("Ωρα ραντεβού", "appointment_time", rec, "APPOINTMENT_TIME");
            macros.Set("Τοποθεσία ραντεβού", "appointment_location", rec, "APPOINTMENT_LOCATION");
            macros.Set("Είδος", "item", rec, "ITEM");
            macros.Set("Περιγραφή", "descrip", rec, "DESCRIP");
            macros.Set("Σειριακός αριθμός είδους", "serialno", rec, "SERIALNO");
            macros.Set("Παρατηρήσεις πελάτη", "notes_by_cust", rec, "NOTES_BY_CUST");
            macros.Set("Παρατηρήσεις τεχνικού", "notes_by_tech", rec, "NOTES_BY_TECH");
            macros.Set("Ημ/νία έναρξης", "date_started", rec, "DATE_STARTED");
            macros.Set("Ημ/νία ολοκλήρωσης", "date_completed", rec, "DATE_COMPLETED");
            // Completed is turned into "Ναι" when it passes the Yes test and "Οχι" otherwise; with
            // no record the macro is empty.
            mparname = (rec == null) ? string.Empty : QuarofenStr.Yes(rec.Completed) ? "Ναι" : "Οχι";
            macros.Set("Ολοκληρώθηκε (Nαι/Oχι)", "completed", mparname);
            // The related document's title is looked up in the work note type list by PoCode.
            mparname = (rec == null) ? string.Empty : em.Artabl.WorkNoteTypes.GetDescription(rec.PoCode);
            macros.Set("Κωδικός σχετ. παρ/κού (Κωδ)", "po_code", rec, "PO_CODE");
            macros.Set("Κωδικός σχετ. παρ/κού (Τίτλος)", "po_code_descr", mparname);
            macros.Set("Σειρά σχετ. παρ/κού", "po_seira", rec, "PO_SEIRA");
            macros.Set("Αριθμός σχετ. παρ/κού", "po_num", rec, "PO_NUM");
            macros.Set("Ημ/νία σχετ. παρ/κού", "po_date", rec, "PO_DATE");
            // VAT rates for categories "1" to "8" are read from the database regardless of the
            // record.
            for (int i = 1; i <= 8; i++)
                macros.Set("% ΦΠΑ " + i.ToString(), "mfpa" + i.ToString(), ((EmDatabase)table.Database).VatCategories.GetPercentageOrZero(i.ToString()));
            macros.Set("Τιμοκατάλογος", "pricecode", rec, "PRICECODE");
            macros.Set("Εκπτ% πελάτη", "disc", rec, "DISC");
            macros.Set("Ποσό έκπτωσης", "discsum", rec, "DISCSUM");
            decimal saxe = 0;
            if (rec != null)
            {
                // Adds the tax back in: DiscAmount 10, SubTotal 90 and TaxTotal 20 give 120, so
                // here saxe includes VAT, unlike the sales saxe macro.
                saxe = rec.DiscAmount + rec.SubTotal + rec.TaxTotal;
            }
            macros.Set("Σύνολο Αξίας Χωρίς Εκπτωση", "saxe", saxe);
            macros.Set("Καθ. Αξία", "subtotal", rec, "SUBTOTAL");
            macros.Set("Αξία ΦΠΑ", "taxtotal", rec, "TAXTOTAL");
            macros.Set("Συνολο", "invamt", rec, "INVAMT");

            Strats.CustomFieldsStrategy.AddCustomFieldsMacros(macros, table, rec, 4, 2, 2);
        }

        /// <summary>
        /// Builds macros for one work note line: item, VAT category and its percentage, price,
        /// quantity, discount, value, reference, storage, category, lot, raw dimension codes, notes
        /// and the formatted serial number list. Dimension codes are printed without titles.
        /// </summary>
        private static void generateWorkNoteLinesMacros(PrintFormMacros macros, Table table, Record rec, Record possibleParentRecord)
        {
            EmDatabase em = (EmDatabase)table.Database;

            macros.Set("Κωδικός είδους", "item", rec, "ITEM");
            macros.Set("Περιγραφή", "descrip", rec, "DESCRIP");
            macros.Set("Κατ. ΦΠΑ", "taxcode", rec, "TAXCODE");
            macros.Set("Τιμή μονάδος", "price", rec, "PRICE");
            macros.Set("Ποσότητα", "qty", rec, "QTY");
            macros.Set("Εκπτ %", "disc", rec, "DISC");
            // rec is cast to WorkNoteItemRec to read TaxCode, so a non-null record of another
            // class raises InvalidCastException here.
            decimal tax = (rec == null) ? 0 : ((EmDatabase)table.Database).VatCategories.GetPercentageOrZero(((WorkNoteItemRec)rec).TaxCode);
            macros.Set("% Συντελεστής ΦΠΑ είδους", "$fpa", tax);
            macros.Set("Αξία", "extprice", rec, "EXTPRICE");
            macros.Set("Αναφορά", "reference", rec, "REFERENCE");
            macros.Set("Αποθηκευτικός χώρος", "apxvros", rec, "APXVROS");
            macros.Set("Κατηγορία είδους", "category", rec, "CATEGORY");
            macros.Set("Αρ. Παρτίδας", "lot_id", rec, "LOT_ID");
            macros.Set("Χρώμα", "dim_color", rec, "DIM_COLOR");
            macros.Set("Μέγεθος", "dim_size", rec, "DIM_SIZE");
            macros.Set("Διαστ.3", "dim_3d", rec, "DIM_3D");

            macros.Set("Σχόλια γραμμής", "notes", rec, "NOTES");
            string strSNs = string.Empty;
            if (rec != null)
            {
                // Blank serial entries are dropped and the trailing ", " removed, as for the other
                // line tables.
                string snList = Cv.ToString(rec["SERIALNUMS_LIST"]).Trim();
                if (snList.Length > 0)
                {
                    string[] sns = snList.Split(new char[] { ',' });
                    strSNs = "S/N: ";

                    foreach (string sn in sns)
                    {
                        if (sn.Trim().Length == 0)
                            continue;
                        strSNs += sn.Trim() + ", ";
                    }
                    strSNs = strSNs.TrimEnd(new char[] { ',', ' ' });
                }
            }
            macros.Set("Λίστα S/N γραμμής", "sn_list", strSNs);
        }

        /// <summary>
        /// Builds macros for a retail receipt: register, receipt and batch numbers, cashier, date
        /// and time, VAT rates and the stored mixed, net and VAT amounts for categories 1 to 8,
        /// then the payable amount and totals. Amounts are read from the record's columns and
        /// properties, with no custom field macros.
        /// </summary>
        private static void generateRetailSaleMacros(PrintFormMacros macros, Table table, RetailSaleRec rec, ModelList possibleDetailRecords, Gsis.TaxMachineType taxMachineType)
        {
            EmDatabase em = (EmDatabase)table.Database;

            macros.Set("Κωδ. ταμειακής", "regno", rec, "REGNO");
            macros.Set("Αριθμός απόδειξης", "invno", rec, "INVNO");
            macros.Set("Αριθμός πακέτου Ζ", "batchno", rec, "BATCHNO");
            macros.Set("Κωδικός ταμία", "cashier", rec, "CASHIER");
            macros.Set("Ημ/νία", "invdte", rec, "INVDTE");
            macros.Set("Ωρα", "invtime", rec, "INVTIME");

            for (int i = 1; i <= 8; i++)
                macros.Set("% ΦΠΑ " + i.ToString(), "vat" + i.ToString(), ((EmDatabase)table.Database).VatCategories.GetPercentageOrZero(i.ToString()));

            // Per-category values are read straight from columns MIXED1 to MIXED8, SUB1 to SUB8
            // and TAX1 to TAX8 by building the column name from the loop index.
            for (int i = 1; i <= 8; i++)
                macros.Set("Μεικτή αξία " + i.ToString(), "mixed" + i.ToString(), rec, "MIXED" + i.ToString());

            for (int i = 1; i <= 8; i++)
                macros.Set("Καθ. αξία " + i.ToString(), "sub" + i.ToString(), rec, "SUB" + i.ToString());

            for (int i = 1; i <= 8; i++)
                macros.Set("Αξία ΦΠΑ " + i.ToString(), "tax" + i.ToString(), rec, "TAX" + i.ToString());

            decimal inv_amt = rec == null ? 0 : rec.InvoiceAmount;
            decimal tot_sub = rec == null ? 0 : rec.TotalSub;
            decimal tot_tax = rec == null ? 0 : rec.TotalTax;
            // The final total is recomputed from the net and VAT totals, for example 100 + 24 =
            // 124, and is published separately from the stored payable amount in invamt.
            decimal gr_tot = tot_sub + tot_tax;

            macros.Set("Πληρωτέο", "invamt", inv_amt);
            macros.Set("Σύνολο καθ.αξίας", "totsub", tot_sub);
            macros.Set("Σύνολο αξίας ΦΠΑ", "tottax", tot_tax);
            macros.Set("Τελικό Σύνολο", "grtotal", gr_tot);
        }

        /// <summary>
        /// Builds macros for one retail receipt line: item, description, dimension codes with
        /// titles, VAT category and percentage, mixed unit price before and after discount,
        /// quantity, quantity times price, discount and line total. possibleParentRecord is
        /// accepted but not read.
        /// </summary>
        private static void generateRetailSaleLineMacros(PrintFormMacros macros, Table table, RetailSaleLineRec rec, Record possibleParentRecord)
        {
            EmDatabase em = (EmDatabase)table.Database;
            macros.Set("Κωδ. είδους", "item", rec, "ITEM");
            macros.Set("Περιγραφή", "descrip", rec, "DESCRIP");
            string color_str = string.Empty;
            string size_str = string.Empty;
            string dim3d_str = string.Empty;
            if (rec != null)
            {
                color_str = em.Artabl.ItemColors.GetDescription(rec.DimColor);
                size_str = em.Artabl.ItemSizes.GetDescription(rec.DimSize);
                dim3d_str = em.Artabl.Item3dDim.GetDescription(rec.Dim3D);
            }
            macros.Set("Χρώμα (κωδ)", "dimcolor", rec, "DIM_COLOR");
            macros.Set("Χρώμα (τίτλος)", "strdimcolor", color_str);
            macros.Set("Μέγεθος (κωδ)", "dimsize", rec, "DIM_SIZE");
            macros.Set("Μέγεθος (τίτλος)", "strdimsize", size_str);
            macros.Set("Διαστ.3 (κωδ)", "dim3d", rec, "DIM_3D");
            macros.Set("Διαστ.3 (τίτλος)", "strdim3d", dim3d_str);
            macros.Set("Κατηγορία ΦΠΑ", "taxcode", rec, "TAXCODE");
            // The percentage is looked up by the line's TAXCODE; an unknown code yields zero.
            decimal tax = (rec == null) ? 0 : ((EmDatabase)table.Database).VatCategories.GetPercentageOrZero(Cv.ToString(rec["TAXCODE"]));
            macros.Set("% Συντελεστής ΦΠΑ είδους", "$fpa", tax);
            macros.Set("Μικτή τιμή μονάδος", "mixedunitprice", rec, "MIXED_UNIT_PRICE");
            // The discounted mixed unit price comes from ApplyDiscount with the line's
            // DiscountPerCent only; with no record it is 0.
            decimal d_disc_mixed_unit_price = rec == null ? 0 : QuarofenMath.ApplyDiscount(rec.MixedUnitPrice, rec.DiscountPerCent);
            macros.Set("Μικτή τιμή μονάδος μετά έκπτωσης", "disc_mixed_unit_price", d_disc_mixed_unit_price);
            macros.Set("Ποσότητα", "qty", rec, "QTY");
            // Uses the undiscounted mixed unit price, for example Qty 3 and MixedUnitPrice 2.50
            // give 7.50.
            decimal prxqty = rec == null ? 0 : rec.Qty * rec.MixedUnitPrice;
            macros.Set("Ποσότητα x Τιμή μονάδος", "prxqty", prxqty);
            macros.Set("Εκπτωση %", "disc", rec, "DISC");
            macros.Set("Ποσό έκπτωσης", "discamt", rec, "DISCAMT");
            macros.Set("Σύνολο γραμμής", "mixedextprice", rec, "MIXED_EXT_PRICE");
        }
    }
}
