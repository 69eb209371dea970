/*
 * Drives the sales document screen. It lets the user create, view, edit, delete and convert one
 * sales document (saleRec) with its item lines, keeping a customer record (custRec) and an
 * untouched copy of the loaded document (originalSaleRec) beside it. Validate handlers on the
 * header fields, the grid cells and the footer totals fill the record from lookups, then
 * recalculateTotals rebuilds line and document totals after each change. Saving runs
 * recalculateBlanks, recalculateTotals(true) and calculateEline first, then a background worker
 * inside one database transaction. For an update or delete, that worker first reverses the
 * postings of originalSaleRec, then writes, posts and bridges the new state.
 */
namespace Em
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using EvriRio;

    using Em.Artabl;
    using Em.Artabl.Records;
    using EvriRio.Gsis;

    using Em.Strategies;

    /// <summary>
    /// A modal, state-driven form: the base class moves it between states such as Inserting,
    /// Editing, ConvertEditing, Showing and DeleteViewing, and calls the on* overrides below. Most
    /// handlers test that state to decide what may be edited.
    /// </summary>
    public class SaleForm : StatefulModelForm
    {
        /// <summary>
        /// The data source for every table, lookup, flag, license check and transaction used by the
        /// form.
        /// </summary>
        private EmDatabase database;
        /// <summary>
        /// The document being edited. Every grid row and header field is bound to it or to its
        /// "Lines" list, and every save writes it.
        /// </summary>
        private SaleRec saleRec;
        /// <summary>
        /// The document exactly as it was loaded. Update, delete and conversion use it to reverse
        /// the old postings, cash transaction and comment before the new state is written, so it
        /// must not be altered by editing.
        /// </summary>
        private SaleRec originalSaleRec;
        /// <summary>
        /// The customer of the document, kept as a separate record so its balance, limit, notes and
        /// addresses stay at hand. Handlers copy its fields into saleRec through custRecToSaleRec.
        /// </summary>
        private CustomerRec custRec;

        /// <summary>
        /// Set in onDoRecordGets or onDoRecordShows. Its CurrentRowNo is what the line commands
        /// (F7, F8, F9, line notes) act on.
        /// </summary>
        private QuarofenGrid grid;
        /// <summary>
        /// The footer discount percent box; F6 moves focus here through focusOnFooter.
        /// </summary>
        private QuarofenTextBox discountTextBox;
        /// <summary>
        /// Built once in prepareGridColumns and passed to every Grid call, so flag changes take
        /// effect only for a new form.
        /// </summary>
        private QuarofenGridColumnCollection gridColumns;
        /// <summary>
        /// Created only when the header is drawn, so the methods that set its icon check it for
        /// null first.
        /// </summary>
        private QuarofenButton commentsButton;

        /// <summary>
        /// Set in onStartConversion from the conversion strategy and read in updateConvertedRec:
        /// when true and the original is fully converted, the original document is deleted.
        /// </summary>
        private bool originalDelete;

        /// <summary>
        /// Marks that the background save has already converted saleRec prices to database form, so
        /// a rollback knows to convert them back with ConvertPricesForScreen before the user sees
        /// the screen again.
        /// </summary>
        private bool pricesConvertedForDatabase;

        /// <summary>
        /// Builds the columns, draws the static labels, creates the three working records, then
        /// clears them to defaults. The records must exist before onClearRec, which writes into all
        /// three.
        /// </summary>
        public SaleForm(EmDatabase database)
        {
            this.database = database;
            SetSize(25, 130);
            Caption = "Τιμολόγηση";
            // These three flags tell the base form to offer conversion, to require F10 for reads
            // and to confirm cancelled reads.
            this.allowConversion = true;
            this.requireF10forReads = true;
            this.validateReadsCancelation = true;
            // Columns come first because the grid they feed is built later, when the base form
            // asks for gets or shows.
            prepareGridColumns();
            this.onDrawScreen();
            this.saleRec = (SaleRec)this.database.Sales.Create();
            this.originalSaleRec = (SaleRec)this.database.Sales.Create();
            this.custRec = (CustomerRec)this.database.Customers.Create();
            // Fills in the defaults for a blank document: series 1, today's date, the current time
            // and the default shipping means.
            this.onClearRec();
        }

        /// <summary>
        /// Builds the grid columns. ITEM, DESCRIP, TAXCODE, QTY, PRICE and DISC always come first
        /// and in that order, which advanceCell relies on when it steps right a fixed number of
        /// times. The other columns are added only when their company flag, and for some also a
        /// license option, is on.
        /// </summary>
        private void prepareGridColumns()
        {
            gridColumns = new QuarofenGridColumnCollection();
            gridColumns.Add(new QuarofenGridColumn("ITEM", "Κωδικός", 18, new QuarofenTextBoxValidateHandler(itemCodeValid)));
            gridColumns.Add(new QuarofenGridColumn("DESCRIP", "Περιγραφή", 35, new QuarofenTextBoxValidateHandler(itemDescripValid)));
            gridColumns.Add(new QuarofenGridColumn("TAXCODE", "ΦΠΑ", 3, new QuarofenTextBoxValidateHandler(itemTaxCodeValid)));
            gridColumns.Add(new QuarofenGridColumn("QTY", "Ποσότητα", 12, 3, HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler(itemQtyValid)));
            // Price-like columns use the company's price precision, while QTY uses 3 decimals and
            // the discount columns 2.
            gridColumns.Add(new QuarofenGridColumn("PRICE", "Τιμή", 12, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler(itemPriceValid)));
            gridColumns.Add(new QuarofenGridColumn("DISC", "Εκπτ%", 7, 2, HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler(itemDiscValid)));

            // DISC2 is the second line discount. ShowDisc2Columns only controls whether it can be
            // seen and typed into; itemExtPriceValid still applies Disc2 either way.
            if (database.Environment.Flags.IsOn(EmFlags.ShowDisc2Columns))
            {
                gridColumns.Add(new QuarofenGridColumn("DISC2", "Εκπτ2%", 7, 2, HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler(itemDisc2Valid)));
            }

            if (database.Environment.Flags.IsOn(EmFlags.ShowDiscAmountColumn))
            {
                // DISCAMT has no validate handler and grid_BeforeEdit also refuses to open it, so
                // it only displays a value computed by the line.
                gridColumns.Add(new QuarofenGridColumn("DISCAMT", "Ποσό εκπ.", 12, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, null));
            }

            // EXTPRICE is editable: typing a line total here makes itemExtPriceValid derive the
            // line discount from it.
            gridColumns.Add(new QuarofenGridColumn("EXTPRICE", "Συν. αξία", 15, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler(itemExtPriceValid)));

            if (database.Environment.Flags.IsOn(EmFlags.ShowFpaAmountColumn))
            {
                // FPITEM, like DISCAMT, is display-only and blocked in grid_BeforeEdit.
                gridColumns.Add(new QuarofenGridColumn("FPITEM", "Αξία ΦΠΑ", 12, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, null));
            }

            // The warehouse column needs both the many-warehouses license option and the
            // ShowWarehouseColumn flag.
            if (database.Environment.License.Special_ManyWarehouses && database.Environment.Flags.IsOn(EmFlags.ShowWarehouseColumn))
            {
                gridColumns.Add(new QuarofenGridColumn("APXVROS", "Χώρος", 5, new QuarofenTextBoxValidateHandler(itemXvrosValid)));
            }

            // The three dimension columns are added together; each one's validator passes its own
            // dimension number (1, 2 or 3) to EmLogic.ValidateItemDimensionEntry.
            if (database.Environment.Flags.IsOn(EmFlags.ShowDimensionsColumns) && database.Environment.License.Special_ItemDimensions)
            {
                gridColumns.Add(new QuarofenGridColumn("DIM_COLOR", "Χρώμα", 4, new QuarofenTextBoxValidateHandler(itemDimColorValid)));
                gridColumns.Add(new QuarofenGridColumn("DIM_SIZE", "Μέγεθος", 4, new QuarofenTextBoxValidateHandler(itemDimSizeValid)));
                gridColumns.Add(new QuarofenGridColumn("DIM_3D", "Δ.3", 4, new QuarofenTextBoxValidateHandler(itemDim3DValid)));
            }

            if (database.Environment.Flags.IsOn(EmFlags.ShowLotColumns) && database.Environment.License.Special_ItemLots)
            {
                gridColumns.Add(new QuarofenGridColumn("LOT_ID", "Αρ. Παρτίδας", 18, new QuarofenTextBoxValidateHandler(itemLotValid)));
            }

            if (database.Environment.Flags.IsOn(EmFlags.ShowRefColumns))
            {
                // REFERENCE has no validate handler, so whatever is typed is stored as is.
                gridColumns.Add(new QuarofenGridColumn("REFERENCE", "Αναφορά", 30, -1, HorizontalAlignment.Left, null));
            }
        }

        /// <summary>
        /// Exposes the edited document to the base form, which binds its controls to it.
        /// </summary>
        public override EvriRio.IModel IModel
        {
            get { return saleRec; }
        }

        /// <summary>
        /// Supplies the target document types offered for conversion. If the current document has
        /// no resolved type, or its code is empty, the arrays are returned unchanged.
        /// </summary>
        protected override void onGetConversions(ref string[] codes, ref string[] captions)
        {
            if (saleRec.RelatedInvCode == null || saleRec.RelatedInvCode.PaCode.Length == 0)
            {
                return;
            }

            // The strategy reads the conversion settings of the current document type within the
            // sales type table.
            ConversionStrategy strategy = new ConversionStrategy(database, saleRec.RelatedInvCode.ConversionInfo,
                Em.Artabl.Pin.SaleTypes);
            strategy.GetConversions(ref codes, ref captions);
        }

        /// <summary>
        /// Turns the loaded document into a new document of type code before the user edits it. The
        /// old identity becomes the related document (PO fields), each line keeps only its
        /// unconverted quantity, and the number is left at 0 so the save assigns one.
        /// </summary>
        protected override void onStartConversion(string code, string caption)
        {
            // The PO fields must be copied before InvCode, InvSeira and InvNo are overwritten
            // below, or they would point at the new document.
            saleRec.PoCode = saleRec.InvCode;
            saleRec.PoSeira = saleRec.InvSeira;
            saleRec.PoNum = saleRec.InvNo;
            saleRec.PoDate = saleRec.InvDate;

            // For a document type flagged as Kaysimo, the old identity is also stored in the FUEL
            // fields, which calculateEline later appends to the e-line series.
            if (checkIsKaysimo(saleRec.InvCode)) // 20110720 - Fuel code convertion
            {
                saleRec.FuelCode = saleRec.InvCode;
                saleRec.FuelSeira = EvriRio.Cv.ToString(saleRec.InvSeira);
                saleRec.FuelNum = saleRec.InvNo;
            }

            ConversionStrategy strategy = new ConversionStrategy(database, saleRec.RelatedInvCode.ConversionInfo,
                Em.Artabl.Pin.SaleTypes);

            // Remembers whether this conversion should delete the original once it is fully
            // converted; updateConvertedRec acts on it after saving.
            originalDelete = strategy.GetDeleteOriginal(code);

            // QTY1 holds the quantity already converted from each line. The new document takes the
            // remainder, for example QTY 10 with QTY1 4 gives 6, and QTY 3 with QTY1 5 gives 0
            // instead of -2.
            foreach (IModel line in saleRec.RelatedModelList("Lines"))
            {
                decimal originalQty = EvriRio.Cv.ToDecimal(line["QTY"]);
                decimal convertedQty = EvriRio.Cv.ToDecimal(line["QTY1"]);

                decimal newQty = originalQty - convertedQty;
                line["QTY"] = Math.Max(newQty, 0);
                // The new document starts with nothing converted from its own lines.
                line["QTY1"] = 0m;
            }

            // The description is set by hand because the code is assigned directly here and not
            // through invCodeHandler.
            saleRec.InvCode = code;
            saleRec["INVCODE-DESCR"] = caption;
            saleRec.InvSeira = saleRec.InvSeira;   // strategy may alter this, so we need a notification
            saleRec.InvNo = 0; // indeterminate

            // The new document counts as unprinted, so verifyModificationAllowed will not restrict
            // changes to it.
            saleRec.PrnFlag = 0;
            // The previous balance shown on the new document is the customer's current balance,
            // not the balance stored on the original.
            saleRec.PrevBalance = custRec.Ypoloipo;
        }

        /// <summary>
        /// Copies the selected customer into the document header: identity, balance, pricing, VAT
        /// exemption, sales routing, the delivery customer and the movement note fields. When
        /// custRec has just been cleared it copies empty values, which resets the header.
        /// </summary>
        private void custRecToSaleRec()
        {
            saleRec.CustNo = custRec.CustNo;
            saleRec.Company = custRec.Company;

            // CUST-AFM and CUST-PHONE are display-only fields of the screen and are filled again
            // on load from the customer record.
            saleRec["CUST-AFM"] = custRec.Afm;
            
            saleRec["CUST-PHONE"] = custRec.Phone1;

            // PREV_BAL on the screen shows this value.
            saleRec.PrevBalance = custRec.Ypoloipo;

            saleRec.PayTerms = custRec.PaymentTerms;
            saleRec["PTERMS-DESCR"] = database.Artabl.PaymentTerms.GetDescription(saleRec.PayTerms);

            saleRec.PriceCode = custRec.PriceCode;
            // The customer's discount becomes the document discount, which every line applies
            // through Recalculate(DiscPerCent).
            saleRec.DiscPerCent = custRec.Discount;
            // A change in VAT exemption can change the tax code of every line, so the loop below
            // re-evaluates them.
            saleRec.VatExemption = custRec.VatExemption;

            saleRec.Territory = custRec.Territory;

            saleRec.SalesMan = custRec.SalesMan;
            saleRec["SALESMN-DESCR"] = database.Artabl.Salesmen.GetDescription(saleRec.SalesMan);

            saleRec.Dromologio = custRec.Dromologio;
            saleRec["DROM-DESCR"] = database.Artabl.Dromologia.GetDescription(saleRec.Dromologio);

            saleRec.Praktoreio = custRec.Praktoreio;
            saleRec["PRAKTOREIO-DESCR"] = database.Artabl.Praktoreia.GetDescription(saleRec.Praktoreio);

            // By default the goods go to the billing customer; showExtraData and the FOB handlers
            // can point Fob at another customer.
            saleRec.Fob = custRec.CustNo;
            saleRec["FOB-COMPANY"] = custRec.Company;
            saleRec["FOB-ADDRESS"] = custRec.Address1;           
            saleRec["FOB-AREA"] = custRec.Address2;
            saleRec["FOB-CITY"] = custRec.City;
            saleRec["FOB-ZIP"] = custRec.Zip;
            saleRec["FOB-AFM"] = custRec.Afm;

            saleRec["DA_APO"] = database.CompanySettings.CompanyAddress1;
            // The destination text joins address, city and zip with single spaces, for example
            // "Main 5 Athens 10431". customerPopup_SearchFOB rebuilds it from the delivery
            // customer.
            saleRec["DA_PROS"] = custRec.Address1 + " " + custRec.City + " " + custRec.Zip;
            saleRec["DA_SKOPOS"] = "Πώληση";

            // Each existing line gets a tax code for the new customer, since a new VAT exemption
            // or customer can change the rate.
            foreach (SaleLineRec line in (ModelList)saleRec["Lines"])
            {
                ItemRec itemRec = line.RelatedItem;
                EmLogic.UpdateInvoiceLineTaxCode(true, saleRec, line, saleRec.RelatedInvCode, custRec, itemRec);
            }

            // Totals and the credit checks depend on the new discount and tax codes, so they are
            // rebuilt here.
            recalculateTotals();

            // Customer notes appear only when ShowComments is on and the notes are not blank.
            if (database.Environment.Flags.IsOn(EmFlags.ShowComments) && custRec.Notes.Trim().Length>0)
            {
                Quest.Inform(custRec.Notes, this, "Σχόλιο πελάτη");
            }
        }

        /// <summary>
        /// Fills one line from an item through EmLogic.ItemRecToInvoiceLineRec, using the document,
        /// its type and the customer for pricing and tax, and the three dimension codes the user
        /// chose. Empty strings mean no dimension.
        /// </summary>
        private void itemRecToSaleLineRec(ItemRec itemRec, string dimColorCode, string dimSizeCode, string dim3dCode, IModel invLine)
        {
            EmLogic.ItemRecToInvoiceLineRec(true, saleRec, invLine, saleRec.RelatedInvCode, custRec, itemRec,
                dimColorCode, dimSizeCode, dim3dCode);

            // Item notes pop up on every pick while ShowComments is on.
            if (database.Environment.Flags.IsOn(EmFlags.ShowComments) && itemRec.Notes.Trim().Length > 0)
            {
                Quest.Inform(itemRec.Notes, this, "Σχόλιο είδους");
            }
        }

        /// <summary>
        /// Returns true if the character was processed, or false to pass it to the control.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Editable states accept changes to lines and header; Showing is read-only viewing.
            // Printing is allowed only for Editing and Showing, that is, for a document that
            // already exists.
            bool editable = (state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing || state == ModelFormState.Editing);
            bool viewing = (state == ModelFormState.Showing);
            bool updateOrView = (state == ModelFormState.Editing || state == ModelFormState.Showing);

            // Alt+S and Ctrl+Alt+S work in any state; the notes editors themselves switch to
            // read-only outside the editing states.
            if (keyData == (Keys.S | Keys.Alt))
            {
                showSxolia();
                return true;
            }

            if (keyData == (Keys.S | Keys.Control | Keys.Alt))
            {
                showLineSxolia();
                return true;
            }

            // Ctrl+E rebuilds the blank lines at once instead of waiting for the save.
            if (editable && keyData == (Keys.E | Keys.Control))
            {
                recalculateBlanks();
                return true;
            }

            if ((editable || viewing) && keyData == Keys.F5)
            {
                showExtraData();
                return true;
            }

            if (editable && keyData == Keys.F6)
            {
                focusOnFooter();
                return true;
            }

            if ((editable || viewing) && keyData == Keys.F7)
            {
                showEntity();
                return true;
            }

            // Keys compare exactly, so Shift+F7 does not match the plain F7 test above and reaches
            // this branch.
            if ((editable || viewing) && keyData == (Keys.F7 | Keys.Shift))
            {
                showPerson();
                return true;
            }

            if ((editable) && keyData == Keys.F8)
            {
                newLot();
                return true;
            }

            if ((editable || viewing) && keyData == (Keys.F8 | Keys.Shift))
            {
                serialNumbers();
                return true;
            }

            if ((editable || viewing) && keyData == Keys.F9)
            {
                showLastSale();
                return true;
            }

            // Printing needs a saved document, so Inserting and ConvertEditing are left out.
            if (updateOrView && keyData == (Keys.P | Keys.Control))
            {
                print();
                return true;
            }

            // Any other key goes to the base form's own handling.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Validates the document type code. It accepts only a non-empty code that sorts ordinally
        /// below "Ω" and is chosen through the sales type lookup, then fills the description, the
        /// suggested series and the Intrastat transaction type.
        /// </summary>
        private bool invCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text.Length > 0)
            {
                // The ordinal test matches the lookup condition below, which limits the choice to
                // codes below "Ω".
                if (String.CompareOrdinal(text, "Ω") < 0)
                {
                    string lookupCond = "PA_CODE < 'Ω'";
                    SalesTypeArtablRec artabl = (SalesTypeArtablRec)database.Artabl.SaleTypes.UserLookup(text, lookupCond, this);

                    if (artabl == null)
                    {
                        return false;
                    }

                    // text is replaced with the code found, so a partial entry becomes the full
                    // code.
                    text = artabl.PaCode;
                    saleRec["INVCODE-DESCR"] = artabl.PaDescr;
                    // A type whose suggested series is 0 or negative still gets series 1, the
                    // lowest value seiraHandler accepts.
                    saleRec.InvSeira = Math.Max(artabl.SuggestedSeries, 1);
                    saleRec.IntrastatTxnType = artabl.IntrastatTxnType;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates the series. An empty entry becomes "1"; anything outside 1 to 15 is refused.
        /// </summary>
        private bool seiraHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text.Length == 0)
            {
                text = "1";
                return true;
            }

            int newSeira = EvriRio.Cv.ToInteger(text);

            if (newSeira < 1 || newSeira > 15)
            {
                return false;
            }

            // While a number is still being chosen (inserting or converting), changing the series
            // fetches the next free number in that series; in Editing the number stays.
            if (state==ModelFormState.Inserting || state == ModelFormState.ConvertEditing)
            {
                // For example, if series 2 of this type last used 57, InvNo is set from
                // EmLogic.GetNextInvoiceNum for series 2, while series 1 keeps its own counter.
                saleRec.InvNo = EmLogic.GetNextInvoiceNum(database, Pin.SaleTypes, saleRec.RelatedInvCode, newSeira);
            }

            return true;
        }

        /// <summary>
        /// Validates a hand-typed document number. It is editable only while inserting; in any
        /// other state the entry is refused.
        /// </summary>
        private bool invNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (state == ModelFormState.Inserting)
            {
                // Without a two-character type code that resolves to a document type, no number
                // can be checked, so the user is told and the entry is let through.
                if (saleRec.InvCode.Length != 2 || saleRec.RelatedInvCode == null)
                {
                    Quest.Inform("Πρέπει πρώτα να συμπληρώσετε κωδικό παραστατικού.", this);
                    return true;
                }

                int invno = EvriRio.Cv.ToInteger(text);

                // A non-numeric or zero entry converts to 0, which is refused.
                if (invno == 0)
                {
                    return false;
                }

                // A document is identified by type code, series and number; an entry that matches
                // an existing key is refused.
                PrimaryKey key = new PrimaryKey();

                key["INVCODE"] = saleRec.InvCode;
                key["SEIRA"] = saleRec.InvSeira;
                key["INVNO"] = invno;

                if (saleRec.Table.RecExists(key))
                {
                    Quest.Inform("Το παραστατικό με αυτόν τον αριθμό υπάρχει ήδη.", this);
                    return false;
                }

                // Number 1 is always accepted. Any other number that differs from the next
                // expected one, for example 45 when 43 is next, needs the user's confirmation.
                if (invno > 1)
                {
                    int seems = EmLogic.GetNextInvoiceNum(database, Pin.SaleTypes, saleRec.RelatedInvCode, saleRec.InvSeira);

                    if (invno != seems)
                    {
                        bool doit = Quest.Confirm("Ο αριθμός θα έπρεπε να είναι " + seems + "\r\n\r\nΕίστε σίγουρος;", this);

                        if (!doit)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Validates the customer code. Empty clears the customer and the copied header fields; an
        /// unchanged code keeps everything as is; a new code is searched, loaded and checked before
        /// being copied in.
        /// </summary>
        private bool custNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text.Length == 0)
            {
                custRec.Clear();
                custRecToSaleRec();
                return true;
            }

            if (text != saleRec.CustNo)
            {
                // SearchingFor resolves the typed text to one customer key, letting the user
                // choose among matches; null means nothing was chosen.
                PrimaryKey key = SearchStrategy.SearchingFor(custRec.Table, "CUSTNO", text, this);

                if (key == null)
                {
                    return false;
                }

                CustomerRec rec = (CustomerRec)database.Customers.LoadRec(key);

                if (rec != null)
                {
                    // The loaded customer is copied into the existing custRec object instead of
                    // replacing it, so code holding custRec keeps the same record.
                    custRec.CopyFrom(rec);
                }

                // A customer counts as blocked when Blocked reads as yes, or when it holds one of
                // the characters in "ΠπPp".
                if (QuarofenStr.Yes(custRec.Blocked) || QuarofenStr.CharClass(custRec.Blocked, "ΠπPp"))
                {
                    Quest.Inform("Ο πελάτης είναι μπλοκαρισμένος", this);
                    custRec.Clear();
                    return false;
                }

                // Document types that demand a tax number refuse customers whose AFM is blank.
                if (checkAfmNeeded(saleRec.InvCode))
                {
                    if (custRec.Afm.Trim() == "")
                    {
                        Quest.Inform("Απαιτείται ΑΦΜ", this);
                        return false;
                    }
                }

                custRecToSaleRec();
                // Replaces the search text with the customer's full code.
                text = custRec.CustNo;
            }

            return true;
        }

        /// <summary>
        /// Finds the customer by company name, but only while no customer code is set; once a code
        /// is set, any edit of the name is accepted without a search.
        /// </summary>
        private bool companyHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text.Length == 0)
            {
                custRec.Clear();
                custRecToSaleRec();
                return true;
            }

            // When a customer is already selected, the name field is free text and is not checked
            // against the customer table.
            if (saleRec.CustNo.Length > 0)
            {
                return true;
            }

            PrimaryKey key = SearchStrategy.SearchingFor(custRec.Table, "COMPANY", text, this);

            if (key == null)
            {
                return false;
            }

            // Unlike custNoHandler, this loads straight into custRec rather than copying from a
            // separate record.
            custRec.LoadRec(key);

            if (QuarofenStr.Yes(custRec.Blocked) || QuarofenStr.CharClass(custRec.Blocked, "ΠπPp"))
            {
                Quest.Inform("Ο πελάτης είναι μπλοκαρισμένος", this);
                custRec.Clear();
                return false;
            }

            custRecToSaleRec();
            text = custRec.Company;

            return true;
        }

        /// <summary>
        /// Finds the customer by tax number when no customer is selected yet. An empty entry is
        /// accepted and changes nothing.
        /// </summary>
        private bool afmHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text.Length == 0)
            {
                return true;
            }

            if (saleRec.CustNo.Length > 0)
            {
                return true;
            }

            PrimaryKey key = SearchStrategy.SearchingFor(custRec.Table, "AFM", text, this);

            if (key == null)
            {
                return false;
            }

            custRec.LoadRec(key);

            if (QuarofenStr.Yes(custRec.Blocked) || QuarofenStr.CharClass(custRec.Blocked, "ΠπPp"))
            {
                Quest.Inform("Ο πελάτης είναι μπλοκαρισμένος", this);
                custRec.Clear();
                return false;
            }

            custRecToSaleRec();
            text = custRec.Afm;

            return true;
        }

        /// <summary>
        /// Validates the document date: it must parse, fall within the license, and fall within the
        /// open year unless the type is an offer or an order. A past or future date only warns.
        /// </summary>
        private bool invDateHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            DateTime date = EvriRio.Cv.ToDateTime(text);

            // DateTime.MinValue is what the converter gives for text it cannot read as a date.
            if (date == DateTime.MinValue)
            {
                return false;
            }

            // No document may be dated after the license's expiry date.
            if (date > database.Environment.License.Expires)
            {
                Quest.Inform("Η Άδεια Χρήσης επιτρέπει εγγραφές έως τις " +
                    EvriRio.Cv.ToString(database.Environment.License.Expires),
                    this);
                return false;
            }

            // Offers and orders may carry dates outside the current year; other types may not.
            if (!database.Year.Contains(date) && !saleRec.RelatedInvCode.IsOffer && !saleRec.RelatedInvCode.IsOrder)
            {
                Quest.Inform("Ημερομηνία εκτός χρήσης", this);
                return false;
            }

            // The past and future warnings appear only when the date actually changes, so
            // confirming an old document's date stays silent.
            if (date.Date != saleRec.InvDate.Date)
            {
                if (date.Date > DateTime.Today)
                {
                    Quest.Inform("Προσοχή! Μελλοντική ημερομηνία", this);
                }
                else if (date.Date < DateTime.Today)
                {
                    Quest.Inform("Προσοχή! Η ημερομηνία έχει παρέλθει", this);
                }
            }

            // EmLogic.CheckMyfDate runs an extra date check against the database's settings,
            // reporting to the user through this form.
            EmLogic.CheckMyfDate(date, database, this);

            // Alter Intrastat date only if it has not been marked previously:
            if (saleRec.IntrastatDate == DateTime.MinValue)
            {
                saleRec.IntrastatDate = date;
            }

            // The text is rewritten in the standard date format, so short entries are shown
            // expanded.
            text = EvriRio.Cv.ToString(date);
            return true;
        }

        /// <summary>
        /// Payment terms are mandatory: an empty code is refused, and otherwise the lookup
        /// validates the code and fills PTERMS-DESCR.
        /// </summary>
        private bool payTermsHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text.Length == 0)
            {
                return false;
            }

            return database.Artabl.PaymentTerms.UserLookupValidate(ref text, saleRec,
                "PTERMS-DESCR", false, this);
        }

        /// <summary>
        /// Footer discount percent. It applies only to a real edit, accepts 0 to just under 100,
        /// then recalculates every line and moves focus back to the grid.
        /// </summary>
        private bool totalsDiscHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // Leaving the box without a change accepts it without recalculating.
            if (!sender.Modified) return true;

            decimal discount = EvriRio.Cv.ToDecimal(text);

            if (discount < 0 || discount >= 100)
            {
                return false;
            }

            saleRec.DiscPerCent = discount;
            recalculateTotals();
            text = EvriRio.Cv.ToString(discount);
            grid.Focus();
            return true;
        }

        /// <summary>
        /// Footer discount amount. The amount is turned into a document discount percent through
        /// get_DiscountPercent_BasedOn_DiscountAmount; -1 from that helper means the amount was
        /// refused and the user already told.
        /// </summary>
        private bool totalsDiscAmtHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (!sender.Modified) return true;

            decimal discount_amount = EvriRio.Cv.ToDecimal(text);

            if (discount_amount < 0)
            {
                return false;
            }

            // The footer amount includes the line discounts, so the helper removes them before
            // working out the percent.
            decimal discount_percent = get_DiscountPercent_BasedOn_DiscountAmount(discount_amount);

            if (discount_percent == (-1))
            {
                return false;
            }

            saleRec.DiscPerCent = discount_percent;
            recalculateTotals();
            // The box keeps the amount typed rather than the percent derived from it.
            text = EvriRio.Cv.ToString(discount_amount);
            grid.Focus();

            return true;
        }

        /// <summary>
        /// Footer net value. The user types the desired net amount and a document discount percent
        /// is derived so the lines come to that amount.
        /// </summary>
        private bool totalsCleanValueHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (!sender.Modified) return true;

            decimal clean_amount = EvriRio.Cv.ToDecimal(text);

            if (clean_amount < 0)
            {
                return false;
            }

            // The helper returns -1 when the amount exceeds the lines' discounted sum.
            decimal discount_percent = get_DiscountPercent_BasedOn_CleanAmount(clean_amount);

            if (discount_percent == (-1))
            {
                return false;
            }

            saleRec.DiscPerCent = discount_percent;
            recalculateTotals();
            text = EvriRio.Cv.ToString(clean_amount);
            grid.Focus();

            return true;
        }

        /// <summary>
        /// Footer final total. The user types the payable total, and the document discount percent
        /// is chosen to reach it.
        /// </summary>
        private bool totalsFinalHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (!sender.Modified) return true;

            decimal total = EvriRio.Cv.ToDecimal(text);

            if (total < 0)
            {
                return false;
            }

            // The discount is zeroed and the totals rebuilt first, so InvoiceAmount holds the
            // undiscounted total that the ratio is taken from.
            saleRec.DiscPerCent = 0;
            recalculateTotals();

            // A zero invoice amount gives a ratio of 0, which sets a 100 percent discount below.
            decimal ratio = saleRec.InvoiceAmount == 0 ? 0 : total / saleRec.InvoiceAmount;

            // For example, an undiscounted total of 1240 and a typed total of 1116 give a ratio of
            // 0.9 and a discount of 10 percent; totals are recalculated to apply it.
            saleRec.DiscPerCent = (1 - ratio) * 100;
            recalculateTotals();

            text = EvriRio.Cv.ToString(total);
            grid.Focus();

            return true;
        }

        /// <summary>
        /// Validates the item code of a grid row. It needs a chosen customer, resolves the code
        /// (with dimensions) through ItemCodeSearchStrategy, rejects blocked items, enforces the
        /// Kaysimo rules, merges barcode duplicates, and finally fills the line and runs the stock
        /// and profit warnings.
        /// </summary>
        private bool itemCodeValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // boundObj is the grid row's line record, the one being edited.
            SaleLineRec lineRec = (SaleLineRec)boundObj;

            // Every line handler requires a customer first, because pricing and tax depend on it.
            if (!isCustomerSelected())
            {
                return false;
            }

            if (text.Length == 0)
            {
                return false;
            }

            string code = string.Empty, dimColor = string.Empty, dimSize = string.Empty, dim3D = string.Empty;

            ItemCodeSearchStrategy strat = new ItemCodeSearchStrategy(database);

            // The search may split a combined code into item code and dimension codes; false means
            // nothing was chosen.
            if (!strat.SearchWithPopup(text, ref code, ref dimColor, ref dimSize, ref dim3D, this))
            {
                return false;
            }

            // The item is loaded again by its resolved code so that a code the search returned but
            // the table lacks is reported by name.
            ItemRec itemRec = (ItemRec)database.Items.LoadRec(code);

            if (itemRec == null)
            {
                Quest.Inform("Το είδος '" + code + "' δεν βρέθηκε", this);
                return false;
            }

            // Unlike itemDescripValid, only a plain yes in Blocked blocks the item here.
            if (QuarofenStr.Yes(itemRec.Blocked))
            {
                Quest.Inform("Το είδος είναι μπλοκαρισμένο", this);
                return false;
            }

            // 20110720 - Kaysima Code checks

            string tmpItemKCode = getKaysimoCode(code);
            // A Kaysimo document type accepts only items with a Kaysimo code, and only one line;
            // any other type refuses items that have one.
            if (checkIsKaysimo(saleRec.InvCode))
            {

                if (tmpItemKCode.Trim() == "")
                {
                    Quest.Inform("Μόνο Καύσιμα επιτρέπονται", this); return false;
                }

                // LineNo 0 is read as a row not yet stored: it passes only when the list is still
                // empty. A row whose LineNo is 1 is the first line and may be changed; any other
                // row is refused.
                bool moreThanOneKaysima = true;

                if (lineRec.LineNo == 0)
                {
                    if (saleRec.RelatedModelList("Lines").Count == 0)
                        moreThanOneKaysima = false;
                }
                else if (lineRec.LineNo == 1)
                    moreThanOneKaysima = false;

                if (moreThanOneKaysima)
                {
                    Quest.Inform("Στο παραστατικό καυσίμων μόνο ένα είδος επιτρέπεται", this); return false;
                }
            }
            else if (tmpItemKCode != "")
            {
                Quest.Inform("Δέν επιτρέπονται Καύσιμα", this);
                return false;
            }

            // Check for duplicate in a 'BarCode Scanner' environment
            if (database.Environment.Flags.IsOn(EmFlags.UsingBarCodeScanner))
            {
                // With a barcode scanner, scanning an item already on the document adds 1 to that
                // line instead of creating a second line.
                SaleLineRec existing = findSaleLineForItem(itemRec.Item);

                if (existing != null)
                {
                    // Duplicate! Update by one and exit
                    existing.Qty = existing.Qty + 1;
                    recalculateTotals();

                    // Sending Esc abandons the new row the scan started, and returning false stops
                    // its code from being accepted.
                    System.Windows.Forms.SendKeys.Send("{Esc}");

                    return false;
                }
            }

            // The line is filled before the checks, since checkStock and checkProfit read its
            // quantity and total.
            itemRecToSaleLineRec(itemRec, dimColor, dimSize, dim3D, lineRec);
            checkStock(lineRec);
            checkProfit(lineRec);

            text = itemRec.Item;
            return true;
        }

        /// <summary>
        /// Returns the first line whose item code equals itemCode exactly, or null. Matching is by
        /// code only, so lines differing in dimensions count as the same item.
        /// </summary>
        private SaleLineRec findSaleLineForItem(string itemCode)
        {
            foreach (SaleLineRec line in saleRec.RelatedModelList("Lines"))
            {
                if (line.Item == itemCode)
                {
                    return line;
                }
            }

            return null;
        }

        /// <summary>
        /// Lets the user pick an item by description. Only text that starts or ends with "?" starts
        /// a search; any other text is accepted as a free description for the line.
        /// </summary>
        private bool itemDescripValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            SaleLineRec lineRec = (SaleLineRec)boundObj;

            if (!isCustomerSelected())
            {
                return false;
            }

            if (text.Length > 0)
            {
                // The "?" marker passes the text on to SearchingFor on the DESCRIP field.
                if (text.StartsWith("?") || text.EndsWith("?"))
                {
                    PrimaryKey key = SearchStrategy.SearchingFor(database.Items, "DESCRIP", text, this);

                    if (key == null)
                    {
                        return false;
                    }

                    ItemRec itemRec = (ItemRec)database.Items.LoadRec(key);

                    if (itemRec == null)
                    {
                        return false;
                    }

                    // Here an item is also refused when Blocked holds one of "PpΠπ", the same rule
                    // used for customers.
                    if (QuarofenStr.Yes(itemRec.Blocked) || QuarofenStr.CharClass(itemRec.Blocked, "PpΠπ"))
                    {
                        Quest.Inform("Το είδος είναι μπλοκαρισμένο", this);
                        return false;
                    }

                    // A description pick carries no dimensions, so empty codes are passed.
                    itemRecToSaleLineRec(itemRec, string.Empty, string.Empty, string.Empty, lineRec);
                    checkStock(lineRec);
                    checkProfit(lineRec);

                    text = itemRec.Descrip;
                    return true;
                }
            }

            // Plain text descriptions are accepted unchanged.
            return true;
        }

        /// <summary>
        /// Validates a line's tax category. The category table holds two-character codes, while the
        /// line stores them without a leading zero.
        /// </summary>
        private bool itemTaxCodeValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            SaleLineRec lineRec = (SaleLineRec)boundObj;

            if (!isCustomerSelected())
            {
                return false;
            }

            if (text.Length == 0)
            {
                return false;
            }

            // A single character is padded for the lookup: "3" is looked up as "03".
            string code = text;

            if (code.Length == 1)
            {
                code = "0" + code;
            }

            ArtablRec artablRec = (ArtablRec)database.Artabl.FpaCategories.UserLookup(code, this);

            if (artablRec == null)
            {
                return false;
            }

            string theCode = artablRec.PaCode;

            // The leading zero is dropped again, so "03" is stored as "3", while "13" stays "13".
            if (theCode.Length > 1 && theCode.StartsWith("0"))
            {
                theCode = theCode.Substring(1, 1);
            }

            lineRec.TaxCode = theCode;
            text = theCode;

            return true;
        }

        /// <summary>
        /// Sets the line quantity. Any number is accepted, including 0 and negatives; stock and
        /// profit only warn.
        /// </summary>
        private bool itemQtyValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            SaleLineRec lineRec = (SaleLineRec)boundObj;

            if (!isCustomerSelected())
            {
                return false;
            }

            decimal qty = EvriRio.Cv.ToDecimal(text);

            // The quantity is stored before the checks, which read it back from the line.
            lineRec.Qty = qty;

            text = EvriRio.Cv.ToString(qty);

            checkStock(lineRec);
            checkProfit(lineRec);

            // Check for Cooked Item

            if (database.Environment.License.Special_Recipes)
            {
                // When the recipes license option is on, EmLogic.CheckForCookedItem may expand a
                // composite item into further lines at the current row; totals are rebuilt only if
                // it did.
                try
                {
                    if (EmLogic.CheckForCookedItem(true, saleRec,
                        lineRec, grid.CurrentRowNo, custRec, qty, this))
                    {
                        recalculateTotals();
                    }
                }
                catch (Exception ex)
                {
                    // A failed expansion is reported but the quantity is still accepted.
                    Quest.Inform("Παρουσιάστηκε σφάλμα κατά την ανάπτυξη του σύνθετου είδους:\r\n" + ex.Message, this);
                }
            }

            return true;
        }

        /// <summary>
        /// Sets the unit price and recalculates the line with the document discount, so the line
        /// total and the profit check see the new price.
        /// </summary>
        private bool itemPriceValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            SaleLineRec lineRec = (SaleLineRec)boundObj;

            if (!isCustomerSelected())
            {
                return false;
            }

            decimal price = EvriRio.Cv.ToDecimal(text);

            lineRec.Price = price;
            // Recalculate takes the header discount, so line totals already include it.
            lineRec.Recalculate(saleRec.DiscPerCent);
            checkProfit(lineRec);

            text = EvriRio.Cv.ToString(price);
            return true;
        }

        /// <summary>
        /// Sets the first line discount, from 0 to 100 inclusive; the line total itself is rebuilt
        /// later in recalculateTotals through grid_AfterEdit.
        /// </summary>
        private bool itemDiscValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            SaleLineRec lineRec = (SaleLineRec)boundObj;

            if (!isCustomerSelected())
            {
                return false;
            }

            decimal disc = EvriRio.Cv.ToDecimal(text);

            // Unlike the footer discount, 100 percent is allowed on a line.
            if (disc < 0 || disc > 100)
            {
                return false;
            }

            lineRec.Disc = disc;
            checkProfit(lineRec);

            text = EvriRio.Cv.ToString(disc);
            return true;
        }

        /// <summary>
        /// Same rules as itemDiscValid, for the second line discount.
        /// </summary>
        private bool itemDisc2Valid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            SaleLineRec lineRec = (SaleLineRec)boundObj;

            if (!isCustomerSelected())
            {
                return false;
            }

            decimal disc = EvriRio.Cv.ToDecimal(text);

            if (disc < 0 || disc > 100)
            {
                return false;
            }

            lineRec.Disc2 = disc;
            checkProfit(lineRec);

            text = EvriRio.Cv.ToString(disc);
            return true;
        }

        /// <summary>
        /// Lets the user type a line total and turns it into the line's first discount. The gross
        /// is quantity times price after the document discount and the second line discount; the
        /// entered total may not exceed it.
        /// </summary>
        private bool itemExtPriceValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            SaleLineRec lineRec = (SaleLineRec)boundObj;

            if (!isCustomerSelected())
            {
                return false;
            }

            decimal extprice = EvriRio.Cv.ToDecimal(text);

            // For example, quantity 2 at price 50 gives 100 before the document discount and Disc2
            // are applied.
            decimal dummy = lineRec.Qty * lineRec.Price;
            dummy = QuarofenMath.ApplyDiscount(dummy, saleRec.DiscPerCent);
            dummy = QuarofenMath.ApplyDiscount(dummy, lineRec.Disc2);

            // Without a price there is no gross to take a percentage of.
            if (dummy == 0)
            {
                Quest.Inform("Δώστε πρώτα την τιμή του είδους", this);
                return false;
            }

            // A total above the gross would need a negative discount, so it is refused.
            if (dummy - extprice < 0)
            {
                Quest.Inform("Το ποσό ξεπερνάει την τιμή προ έκπτωσης", this);
                return false;
            }

            // QuarofenMath.GetDiscPercentage derives the Disc percent from the gross and the typed
            // total; the typed text itself is not rewritten.
            lineRec.Disc = QuarofenMath.GetDiscPercentage(dummy, extprice);
            checkProfit(lineRec);

            return true;
        }

        /// <summary>
        /// Validates the warehouse code against the warehouse table, with no description field to
        /// fill.
        /// </summary>
        private bool itemXvrosValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            SaleLineRec lineRec = (SaleLineRec)boundObj;

            if (!isCustomerSelected())
            {
                return false;
            }

            return database.Artabl.Warehouses.UserLookupValidate(ref text, lineRec,
                string.Empty, false, this);
        }

        /// <summary>
        /// Validates a lot number, limited to the lots of the line's own item.
        /// </summary>
        private bool itemLotValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            SaleLineRec lineRec = (SaleLineRec)boundObj;

            if (!isCustomerSelected())
            {
                return false;
            }

            // An empty lot is accepted without search.
            if (text.Length == 0)
            {
                // Allow empty lot, because maybe the article doesn't have lots specified.
                return true;
            }

            // The driver formats the item code as a literal for the search condition, so only that
            // item's lots appear.
            string preCriterion = "ITEM = " + database.Driver.FormatString(lineRec.Item);

            PrimaryKey key = SearchStrategy.SearchingFor(database.ItemLots, "LOT_ID", text, preCriterion, this);

            if (key == null)
            {
                return false;
            }

            // The lot is reloaded to replace the typed text with its exact LotId.
            ItemLotRec rec = (ItemLotRec)database.ItemLots.LoadRec(key);

            text = rec.LotId;

            return true;
        }

        /// <summary>
        /// Color is dimension 1 of the item, passed to the shared dimension check.
        /// </summary>
        private bool itemDimColorValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            SaleLineRec lineRec = (SaleLineRec)boundObj;

            if (!isCustomerSelected())
            {
                return false;
            }

            // The check runs against the line's current item, so the item must be chosen before
            // its dimensions.
            return EmLogic.ValidateItemDimensionEntry(database, lineRec.Item, 1, ref text, ownerForm);
        }

        private bool itemDimSizeValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            SaleLineRec lineRec = (SaleLineRec)boundObj;

            if (!isCustomerSelected())
            {
                return false;
            }

            return EmLogic.ValidateItemDimensionEntry(database, lineRec.Item, 2, ref text, ownerForm);
        }

        private bool itemDim3DValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            SaleLineRec lineRec = (SaleLineRec)boundObj;

            if (!isCustomerSelected())
            {
                return false;
            }

            return EmLogic.ValidateItemDimensionEntry(database, lineRec.Item, 3, ref text, ownerForm);
        }

        /// <summary>
        /// Refuses to open the two computed display columns; every other column may be edited.
        /// </summary>
        private bool grid_BeforeEdit(QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, Form ownerForm)
        {
            QuarofenGridColumn col = sender.Columns[sender.CurrentColNo];

            if (col.AttributeName == "DISCAMT" || col.AttributeName == "FPITEM")
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// After each cell edit, totals are rebuilt and the cursor moves by how the edit ended: up,
        /// down, or by the default rules in advanceCell.
        /// </summary>
        private bool grid_AfterEdit(QuarofenGrid sender, object rowModel, QuarofenControlExitMode exitMode, Form ownerForm)
        {
            // Totals are rebuilt for every edit, even when the cell value did not change.
            recalculateTotals();

            if (exitMode == QuarofenControlExitMode.Down)
            {
                sender.GoDown(1);
            }
            else if (exitMode == QuarofenControlExitMode.Up)
            {
                sender.GoUp(1);
            }
            else if (exitMode == QuarofenControlExitMode.Default)
            {
                advanceCell(sender, (IModel)rowModel);
            }

            return true;
        }

        /// <summary>
        /// Deleting a row changes the totals, so they are rebuilt.
        /// </summary>
        private bool grid_AfterDelete(QuarofenGrid sender, Form ownerForm)
        {
            recalculateTotals();
            return true;
        }

        /// <summary>
        /// This opens the extra data form: billing and delivery address, routing, related
        /// documents, Intrastat, comments, fuel reference and custom fields. Fields are read-only
        /// in Showing, DeleteViewing and ConvertViewing.
        /// </summary>
        private void showExtraData()
        {
            // These three states only look at the document, so the delivery, routing and Intrastat
            // boxes are locked.
            bool readOnly = (state == ModelFormState.Showing || state == ModelFormState.DeleteViewing || state == ModelFormState.ConvertViewing);

            QuarofenForm form = new QuarofenForm();
            form.SetSize(27, 130);
            form.Text = "Επιπλέον Στοιχεία";

            // x1 is the column where the delivery block starts, to the right of the billing block.
            int x1 = 48;

            form.Say(2, 1, "Κωδικός");
            form.Say(3, 1, "Επωνυμία");
            form.Say(4, 1, "Διεύθυνση");
            form.Say(5, 1, "Περιοχή");
            form.Say(6, 1, "Πόλη/TK");
            form.Say(7, 1, "ΑΦΜ");

            form.Say(1, 15, 20, "Χρέωση", true);

            form.Show(2, 15, 10, "CUSTNO", -1, HorizontalAlignment.Left);
            form.Show(3, 15, 30, "COMPANY", -1, HorizontalAlignment.Left);
            form.Show(4, 15, 30, "SELL-ADDRESS", -1, HorizontalAlignment.Left);
            form.Show(5, 15, 30, "SELL-AREA", -1, HorizontalAlignment.Left);
            form.Show(6, 15, 20, "SELL-CITY", -1, HorizontalAlignment.Left);
            form.Show(6, 37, 5, "SELL-ZIP", -1, HorizontalAlignment.Left);
            form.Show(7, 15, 12, "SELL-AFM", -1, HorizontalAlignment.Left);

            // The billing address fields are refreshed from the current customer each time the
            // dialog opens.
            if (custRec == null)
            {
                saleRec["SELL-ADDRESS"] = string.Empty;
                saleRec["SELL-AREA"] = string.Empty;
                saleRec["SELL-CITY"] = string.Empty;
                saleRec["SELL-ZIP"] = string.Empty;
                saleRec["SELL-AFM"] = string.Empty;
            }
            else
            {
                saleRec["SELL-ADDRESS"] = custRec.Address1;
                saleRec["SELL-AREA"] = custRec.Address2;
                saleRec["SELL-CITY"] = custRec.City;
                saleRec["SELL-ZIP"] = custRec.Zip;
                saleRec["SELL-AFM"] = custRec.Afm;
            }

            CustomerRec fobRec = null;

            // The delivery customer is reloaded from the Fob code, so its address shows current
            // data; a blank or unknown code clears the block.
            if (saleRec.Fob.Trim().Length > 0)
            {
                fobRec = database.Customers.LoadRec(saleRec.Fob);
            }

            if (fobRec == null)
            {
                saleRec["FOB-COMPANY"] = string.Empty;
                saleRec["FOB-ADDRESS"] = string.Empty;
                saleRec["FOB-AREA"] = string.Empty;
                saleRec["FOB-CITY"] = string.Empty;
                saleRec["FOB-ZIP"] = string.Empty;
                saleRec["FOB-AFM"] = string.Empty;
            }
            else
            {
                saleRec["FOB-COMPANY"] = fobRec.Company;
                saleRec["FOB-ADDRESS"] = fobRec.Address1;
                saleRec["FOB-AREA"] = fobRec.Address2;
                saleRec["FOB-CITY"] = fobRec.City;
                saleRec["FOB-ZIP"] = fobRec.Zip;
                saleRec["FOB-AFM"] = fobRec.Afm;
            }

            form.Say(1, x1, 20, "Αποστολή", true);

            // Only code, name and tax number are editable; each runs a search that fills the rest
            // of the delivery block.
            QuarofenTextBox fobCustNoTextBox = form.Get(2, x1, 10, "FOB", new QuarofenTextBoxValidateHandler(customerPopup_FobCustNoHandler));
            QuarofenTextBox fobCompanyTextBox = form.Get(3, x1, 30, "FOB-COMPANY", new QuarofenTextBoxValidateHandler(customerPopup_FobCompanyHandler));
            QuarofenTextBox fobAfmTextBox = form.Get(7, x1, 15, "FOB-AFM", new QuarofenTextBoxValidateHandler(customerPopup_FobAfmHandler));
            form.Show(4, x1, 30, "FOB-ADDRESS", -1, HorizontalAlignment.Left);
            form.Show(5, x1, 30, "FOB-AREA", -1, HorizontalAlignment.Left);
            form.Show(6, x1, 20, "FOB-CITY", -1, HorizontalAlignment.Left);
            form.Show(6, x1 + 22, 5, "FOB-ZIP", -1, HorizontalAlignment.Left);

            fobCustNoTextBox.ReadOnly = readOnly;
            fobCompanyTextBox.ReadOnly = readOnly;
            fobAfmTextBox.ReadOnly = readOnly;

            // Manual totals can be switched only in the editing states; with it on,
            // recalculateTotals leaves document totals alone and the save opens
            // ManualVatTotalsForm.
            form.CheckBox(1, 85, "MANUAL_TOTALS", "Υπολογισμός συνόλων από χρήστη", true, null).Enabled =
                state == ModelFormState.Inserting || state==ModelFormState.ConvertEditing || state==ModelFormState.Editing;

            form.Line(8, 1, 130);

            form.Say(9, 1, "Ζώνη τιμών");
            form.Say(10, 1, "Δρομολόγιο");
            form.Say(11, 1, "Μετφ. μέσον");
            form.Say(12, 1, "Πρακτορείο");
            form.Say(13, 1, "Πωλητής");
            form.Say(14, 1, "Ημ/νία εκτέλ.");
            form.Say(15, 1, "Απαλλαγή ΦΠΑ");

            QuarofenTextBox priceCodeTextBox = form.Get(9, 15, 1, "PRICECODE", new QuarofenTextBoxValidateHandler(customerPopup_PriceCodeHandler));
            QuarofenTextBox dromTextBox = form.Get(10, 15, 4, "DROM", new QuarofenTextBoxValidateHandler(customerPopup_DromHandler));
            QuarofenTextBox shipViaTextBox = form.Get(11, 15, 4, "SHIPVIA", new QuarofenTextBoxValidateHandler(customerPopup_ShipViaHandler));
            QuarofenTextBox praktoreioTextBox = form.Get(12, 15, 4, "PRAKTOREIO", new QuarofenTextBoxValidateHandler(customerPopup_PraktoreioHandler));
            QuarofenTextBox salesmanTextBox = form.Get(13, 15, 4, "SALESMN", new QuarofenTextBoxValidateHandler(customerPopup_SalesManHandler));
            QuarofenTextBox ordateTextBox = form.Get(14, 15, 10, "ORDATE", -1, HorizontalAlignment.Left, null);
            QuarofenTextBox vatexCodeTextBox = form.Get(15, 15, 10, "VAT_EXEMPTION", -1, HorizontalAlignment.Left, null);

            priceCodeTextBox.ReadOnly = readOnly;
            dromTextBox.ReadOnly = readOnly;
            shipViaTextBox.ReadOnly = readOnly;
            praktoreioTextBox.ReadOnly = readOnly;
            salesmanTextBox.ReadOnly = readOnly;
            ordateTextBox.ReadOnly = readOnly;
            vatexCodeTextBox.ReadOnly = readOnly;

            form.Show(10, 21, 22, "DROM-DESCR", -1, HorizontalAlignment.Left);
            form.Show(11, 21, 22, "SHIPVIA-DESCR", -1, HorizontalAlignment.Left);
            form.Show(12, 21, 22, "PRAKTOREIO-DESCR", -1, HorizontalAlignment.Left);
            form.Show(13, 21, 22, "SALESMN-DESCR", -1, HorizontalAlignment.Left);

            // Description fields are filled from the current codes each time the dialog opens.
            saleRec["DROM-DESCR"] = database.Artabl.Dromologia.GetDescription(saleRec.Dromologio);
            saleRec["SHIPVIA-DESCR"] = database.Artabl.ShippingMeans.GetDescription(saleRec.ShipVia);
            saleRec["PRAKTOREIO-DESCR"] = database.Artabl.Praktoreia.GetDescription(saleRec.Praktoreio);
            saleRec["SALESMN-DESCR"] = database.Artabl.Salesmen.GetDescription(saleRec.SalesMan);

            form.Say(9, 48, "Σχετικό παραστατικό");
            form.Say(9, 73, "Σρ");
            form.Say(9, 77, "Αριθμός");
            form.Say(9, 87, "Ημ/νία");

            // The related document fields are read-only only in Showing; in other states they are
            // editable.
            if (state == ModelFormState.Showing)
            {
                form.Show(10, 48, 4, "PO_CODE", -1, HorizontalAlignment.Left);
                form.Show(10, 54, 17, "PO_CODE-DESCR", -1, HorizontalAlignment.Left);
                form.Show(10, 73, 2, "PO_SEIRA", 0, HorizontalAlignment.Right);
                form.Show(10, 77, 8, "PO_NUM", 0, HorizontalAlignment.Right);
                form.Show(10, 87, 10, "PO_DATE", -1, HorizontalAlignment.Left);
            }
            else
            {
                form.Get(10, 48, 4, "PO_CODE", new QuarofenTextBoxValidateHandler(customerPopup_PoCodeHandler));
                form.Show(10, 54, 17, "PO_CODE-DESCR", -1, HorizontalAlignment.Left);
                form.Get(10, 73, 2, "PO_SEIRA", 0, HorizontalAlignment.Right, null);
                form.Get(10, 77, 8, "PO_NUM", 0, HorizontalAlignment.Right, null);
                form.Get(10, 87, 10, "PO_DATE", -1, HorizontalAlignment.Left, null);
            }

            // The description of the related document type is refreshed for display.
            saleRec["PO_CODE-DESCR"] = database.Artabl.SaleTypes.GetDescription(saleRec.PoCode);

            form.Say(11, 48, "Σχετικά παραστατικά");

            // SxetikaParastatika is one long string shown as four 40-character lines: characters 0
            // to 39, 40 to 79, 80 to 119 and 120 to 159.
            saleRec["SX_PAR_1"] = QuarofenStr.SubStr(saleRec.SxetikaParastatika, 0, 40);
            saleRec["SX_PAR_2"] = QuarofenStr.SubStr(saleRec.SxetikaParastatika, 40, 40);
            saleRec["SX_PAR_3"] = QuarofenStr.SubStr(saleRec.SxetikaParastatika, 80, 40);
            saleRec["SX_PAR_4"] = QuarofenStr.SubStr(saleRec.SxetikaParastatika, 120, 40);

            if (state == ModelFormState.Showing)
            {
                form.Show(12, 48, 40, "SX_PAR_1", -1, HorizontalAlignment.Left);
                form.Show(13, 48, 40, "SX_PAR_2", -1, HorizontalAlignment.Left);
                form.Show(14, 48, 40, "SX_PAR_3", -1, HorizontalAlignment.Left);
                form.Show(15, 48, 40, "SX_PAR_4", -1, HorizontalAlignment.Left);
            }
            else
            {
                form.Get(12, 48, 40, "SX_PAR_1", -1, HorizontalAlignment.Left, null);
                form.Get(13, 48, 40, "SX_PAR_2", -1, HorizontalAlignment.Left, null);
                form.Get(14, 48, 40, "SX_PAR_3", -1, HorizontalAlignment.Left, null);
                form.Get(15, 48, 40, "SX_PAR_4", -1, HorizontalAlignment.Left, null);
            }

            form.Say(9, 100, 10, "Intrastat", true);
            form.Say(10, 100, "Κωδ. Κίνησης");
            form.Say(11, 100, "Κωδ. Μεταφοράς");
            form.Say(12, 100, "Ημ/νία");
            form.Say(13, 100, "Εξοδα");
            form.Say(14, 100, "Στατιστική αξία");

            QuarofenTextBox intrastatType = form.Get(10, 115, 2, "INTRASTAT_TXN_TYPE", null);
            QuarofenTextBox intrastatMeans = form.Get(11, 115, 1, "INTRASTAT_TRANSFER_TYPE", null);
            QuarofenTextBox intrastatDate = form.Get(12, 115, 10, "INTRASTAT_DATE", null);
            QuarofenTextBox intrastatExpes = form.Get(13, 115, 12, 2, "INTRASTAT_EXPENSES", null);
            QuarofenTextBox intrastatValue = form.Get(14, 115, 12, 2, "INTRASTAT_STATISTIC_VALUE", null);

            intrastatType.ReadOnly = readOnly;
            intrastatMeans.ReadOnly = readOnly;
            intrastatDate.ReadOnly = readOnly;
            intrastatExpes.ReadOnly = readOnly;
            intrastatValue.ReadOnly = readOnly;

            form.Line(16, 1, 130);
            form.Say(17, 1, "Σχόλιο");
            form.Say(18, 1, "Γραμμή 1");
            form.Say(19, 1, "Γραμμή 2");
            form.Say(20, 1, "Γραμμή 3");
            form.Say(21, 1, "Γραμμή 4");

            if (state == ModelFormState.Showing)
            {
                form.Show(17, 15, 10, "COMMENT-CODE", -1, HorizontalAlignment.Left);
                form.Show(18, 15, 68, "COMMENT1", -1, HorizontalAlignment.Left);
                form.Show(19, 15, 68, "COMMENT2", -1, HorizontalAlignment.Left);
                form.Show(20, 15, 68, "COMMENT3", -1, HorizontalAlignment.Left);
                form.Show(21, 15, 68, "COMMENT4", -1, HorizontalAlignment.Left);
            }
            else
            {
                form.Get(17, 15, 10, "COMMENT-CODE", new QuarofenTextBoxValidateHandler(vendorPopup_CommentCodeHandler));
                form.Get(18, 15, 68, "COMMENT1", -1, HorizontalAlignment.Left, null);
                form.Get(19, 15, 68, "COMMENT2", -1, HorizontalAlignment.Left, null);
                form.Get(20, 15, 68, "COMMENT3", -1, HorizontalAlignment.Left, null);
                form.Get(21, 15, 68, "COMMENT4", -1, HorizontalAlignment.Left, null);
            }

            form.Say(17, 90, "Σχετικό Παραστατικό Αντικατάστασης Καυσίμων");
            form.Say(18, 90, "Παραστατικό");
            form.Say(19, 90, "Σειρά");
            form.Say(20, 90, "Αριθμός");

            if (state == ModelFormState.Showing)
            {
                form.Show(18, 105, 4, "FUEL_CODE", -1, HorizontalAlignment.Left);
                form.Show(18, 111, 17, "FUEL_CODE-DESCR", -1, HorizontalAlignment.Left);
                form.Show(19, 105, 4, "FUEL_SEIRA", -1, HorizontalAlignment.Left);
                form.Show(20, 105, 8, "FUEL_NUM", 0, HorizontalAlignment.Right);
            }
            else
            {
                // A new document gets default fuel document code and series from the current
                // type's replacement settings.
                if (state == ModelFormState.Inserting)
                {
                    saleRec["FUEL_CODE"] = getDefaultFuelCode(saleRec.InvCode);
                    saleRec["FUEL_SEIRA"] = getDefaultFuelSeira(saleRec.InvCode);
                }

                form.Get(18, 105, 4, "FUEL_CODE", new QuarofenTextBoxValidateHandler(customerPopup_FuelCodeHandler));
                form.Show(18, 111, 17, "FUEL_CODE-DESCR", -1, HorizontalAlignment.Left);
                form.Get(19, 105, 4, "FUEL_SEIRA", -1, HorizontalAlignment.Left, null);
                form.Get(20, 105, 8, "FUEL_NUM", 0, HorizontalAlignment.Right, null);
            }

            // The description of the fuel document type is refreshed for display.
            saleRec["FUEL_CODE-DESCR"] = database.Artabl.SaleTypes.GetDescription(saleRec.FuelCode);

            form.Line(22, 1, 130);

            // Custom sales fields are placed from row 23 on, read-only in Showing.
            Em.Strategies.CustomFieldsStrategy.AddCustomFieldsToForm(database, CustomFieldDomain.Sales, form,
                (state == ModelFormState.Showing), 23, 1, 15, 58, 73, 4, 2, 2);

            // Binding is done last, after every field the dialog shows has been set on saleRec.
            form.Bind(saleRec);

            DialogResult result = form.ShowDialog(this);

            // On Cancel the four related-document lines are not joined back into
            // SxetikaParastatika.
            if (result == DialogResult.Cancel)
            {
                return;
            }

            // Each line is padded to 40 characters before joining, so a short first line does not
            // shift the next line's text, and the 160-character result keeps each part at its
            // offset.
            string sxparTemp = EvriRio.Cv.ToString(saleRec["SX_PAR_1"]).PadRight(40)
                + EvriRio.Cv.ToString(saleRec["SX_PAR_2"]).PadRight(40)
                + EvriRio.Cv.ToString(saleRec["SX_PAR_3"]).PadRight(40)
                + EvriRio.Cv.ToString(saleRec["SX_PAR_4"]).PadRight(40);

            // Trailing spaces are removed, so four empty lines store an empty string.
            saleRec.SxetikaParastatika = sxparTemp.TrimEnd();
        }

        /// <summary>
        /// Searches for a new delivery customer by code, but only when the code differs from the
        /// current Fob; an unchanged code is accepted as is.
        /// </summary>
        private bool customerPopup_FobCustNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            Control control = sender;

            if (text != saleRec.Fob)
            {
                return customerPopup_SearchFOB(ref text, "CUSTNO", control.FindForm());
            }
            else
            {
                // Didn't change, so ignore
            }

            return true;
        }

        /// <summary>
        /// Searching by name only applies while no delivery customer code is set.
        /// </summary>
        private bool customerPopup_FobCompanyHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (saleRec.Fob.Length > 0)
            {
                return true;
            }

            Control control = sender;

            return customerPopup_SearchFOB(ref text, "COMPANY", control.FindForm());
        }

        /// <summary>
        /// Searching by tax number only applies while no delivery customer code is set.
        /// </summary>
        private bool customerPopup_FobAfmHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (saleRec.Fob.Length > 0)
            {
                return true;
            }

            Control control = sender;

            return customerPopup_SearchFOB(ref text, "AFM", control.FindForm());
        }

        /// <summary>
        /// Sets or clears the delivery customer. Empty text clears it; otherwise the search must
        /// find a customer, whose address goes into the FOB fields and into the destination text.
        /// </summary>
        private bool customerPopup_SearchFOB(ref string text, string fieldName, Form ownerForm)
        {
            CustomerRec fobRec = null;

            // The search uses the customer table itself, through custRec.Table, with no extra
            // condition.
            if (text.Length != 0)
            {
                PrimaryKey key = SearchStrategy.SearchingFor(custRec.Table, fieldName, text, null,
                    ownerForm);

                if (key == null)
                {
                    return false;
                }

                fobRec = (CustomerRec)custRec.Table.LoadRec(key);
            }

            // With no delivery customer, the destination falls back to the billing customer's
            // address.
            if (fobRec == null)
            {
                saleRec.Fob = string.Empty;
                saleRec["FOB-COMPANY"] = string.Empty;
                saleRec["FOB-ADDRESS"] = string.Empty;
                saleRec["FOB-AREA"] = string.Empty;
                saleRec["FOB-CITY"] = string.Empty;
                saleRec["FOB-ZIP"] = string.Empty;
                saleRec["FOB-AFM"] = string.Empty;

                text = string.Empty;
                // The destination text is built the same way as in custRecToSaleRec.
                saleRec["DA_PROS"] = custRec.Address1 + " " + custRec.City + " " + custRec.Zip;
            }
            else
            {
                saleRec.Fob = fobRec.CustNo;
                saleRec["FOB-COMPANY"] = fobRec.Company;
                saleRec["FOB-ADDRESS"] = fobRec.Address1;
                saleRec["FOB-AREA"] = fobRec.Address2;
                saleRec["FOB-CITY"] = fobRec.City;
                saleRec["FOB-ZIP"] = fobRec.Zip;
                saleRec["FOB-AFM"] = fobRec.Afm;

                // The box shows the found value of the field that was searched, for example the
                // full company name after a name search.
                text = EvriRio.Cv.ToString(fobRec[fieldName]);
                saleRec["DA_PROS"] = fobRec.Address1 + " " + fobRec.City + " " + fobRec.Zip;
            }

            return true;
        }

        /// <summary>
        /// A price zone must be exactly one of the characters "0123459".
        /// </summary>
        private bool customerPopup_PriceCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text.Length != 1)
            {
                return false;
            }

            if ("0123459".IndexOf(text) == -1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates the route code and fills DROM-DESCR.
        /// </summary>
        private bool customerPopup_DromHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            Form dummy = sender.FindForm();

            return database.Artabl.Dromologia.UserLookupValidate(ref text, saleRec,
                "DROM-DESCR", true, dummy);
        }

        /// <summary>
        /// Validates the payment terms code and fills PTERMS-DESCR, searching from the dialog that
        /// holds the box.
        /// </summary>
        private bool customerPopup_PTermsHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            Form dummy = sender.FindForm();

            return database.Artabl.PaymentTerms.UserLookupValidate(ref text, saleRec,
                "PTERMS-DESCR", false, dummy);
        }

        /// <summary>
        /// Validates the shipping means. The chosen means also sets the Intrastat transfer type,
        /// and clearing it clears both.
        /// </summary>
        private bool customerPopup_ShipViaHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text.Length == 0)
            {
                saleRec["SHIPVIA-DESCR"] = string.Empty;
                // An empty shipping means leaves no transfer type to report.
                saleRec.IntrastatTransferType = string.Empty;

                return true;
            }

            Form dummy = sender.FindForm();

            ShippingArtablRec temp = (ShippingArtablRec)database.Artabl.ShippingMeans.UserLookup(text, dummy);

            if (temp == null)
            {
                return false;
            }

            saleRec.ShipVia = temp.PaCode;
            saleRec["SHIPVIA-DESCR"] = temp.PaDescr;
            saleRec.IntrastatTransferType = temp.IntrastatTransferType;
            text = temp.PaCode;

            return true;
        }

        private bool customerPopup_PraktoreioHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            Form dummy = sender.FindForm();

            return database.Artabl.Praktoreia.UserLookupValidate(ref text, saleRec,
                "PRAKTOREIO-DESCR", true, dummy);
        }

        private bool customerPopup_SalesManHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            Form dummy = sender.FindForm();

            return database.Artabl.Salesmen.UserLookupValidate(ref text, saleRec,
                "SALESMN-DESCR", true, dummy);
        }

        /// <summary>
        /// Validates the related document type. It cannot be filled while a fuel replacement
        /// document is already set, unless the code typed is itself a Kaysimo type.
        /// </summary>
        private bool customerPopup_PoCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // An empty code is always allowed, so the field can be cleared.
            if (!checkIsKaysimo(text.Trim()) && saleRec.FuelCode.Trim()!="" && text.Trim()!="")
            {
                Quest.Inform("Έχει συμπληρωθεί ήδη σχετικό παραστατικό αντικατάστασης καυσίμου", this);
                return false;
            }

            Form dummy = sender.FindForm();

            return database.Artabl.SaleTypes.UserLookupValidate(ref text, saleRec,
                "PO_CODE-DESCR", true, dummy);
        }

        /// <summary>
        /// The mirror of the related-document rule: a fuel document type cannot be set while a
        /// related document is set, unless the code is a Kaysimo type.
        /// </summary>
        private bool customerPopup_FuelCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (!checkIsKaysimo(text.Trim()) && saleRec.PoCode.Trim() != "" && text.Trim() != "")
            {
                Quest.Inform("Έχει συμπληρωθεί ήδη σχετικό παραστατικό", this);
                return false; 
            }

            Form dummy = sender.FindForm();

            return database.Artabl.SaleTypes.UserLookupValidate(ref text, saleRec,
                "FUEL_CODE-DESCR", true, dummy);
        }

        /// <summary>
        /// Picks a stored comment by code and copies its first four note lines into COMMENT1 to
        /// COMMENT4.
        /// </summary>
        private bool vendorPopup_CommentCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            Form dummy = sender.FindForm();

            if (text.Length == 0)
            {
                return true;
            }

            // An empty code leaves the comment lines as they are.
            PrimaryKey key = SearchStrategy.SearchingFor(database.Comments, "NCODE", text, dummy);

            if (key == null)
            {
                return false;
            }

            CommentRec commentRec = (CommentRec)database.Comments.LoadRec(key);

            saleRec["COMMENT1"] = QuarofenStr.GetNote(commentRec.Notes, 0);
            saleRec["COMMENT2"] = QuarofenStr.GetNote(commentRec.Notes, 1);
            saleRec["COMMENT3"] = QuarofenStr.GetNote(commentRec.Notes, 2);
            saleRec["COMMENT4"] = QuarofenStr.GetNote(commentRec.Notes, 3);

            // The code box is emptied after loading, so the code itself is not kept; only the
            // copied lines are saved.
            text = string.Empty;
            return true;
        }

        /// <summary>
        /// Jumps straight to the footer discount box.
        /// </summary>
        private void focusOnFooter()
        {
            discountTextBox.Focus();
        }

        /// <summary>
        /// Opens the customer's card read-only; nothing happens with no customer selected.
        /// </summary>
        private void showPerson()
        {
            if (saleRec.CustNo.Length == 0)
            {
                return;
            }

            PersonForm form = new PersonForm(true, database);

            PrimaryKey key = new PrimaryKey();
            key["CUSTNO"] = saleRec.CustNo;

            form.PresentationMode(key);
            form.ShowDialog(this);
        }

        /// <summary>
        /// Opens the item card of the current grid row; rows outside the list or without an item
        /// are ignored.
        /// </summary>
        private void showEntity()
        {
            int rowNo = grid.CurrentRowNo;
            ModelList lines = saleRec.RelatedModelList("Lines");

            // The grid may stand on the empty append row, which has no line in the list.
            if (rowNo < 0 || rowNo >= lines.Count)
            {
                return;
            }

            string item = EvriRio.Cv.ToString(lines[rowNo]["ITEM"]);

            if (item.Length == 0)
            {
                return;
            }

            ItemForm form = new ItemForm(database);

            PrimaryKey key = new PrimaryKey();
            key["ITEM"] = item;

            form.PresentationMode(key);
            form.ShowDialog(this);
        }

        /// <summary>
        /// Lists the customer's last sales of the current row's item, up to 10. Both a customer and
        /// a valid row are needed.
        /// </summary>
        private void showLastSale()
        {
            if (saleRec.CustNo.Length == 0)
            {
                return;
            }

            int rowNo = grid.CurrentRowNo;
            ModelList lines = saleRec.RelatedModelList("Lines");

            if (rowNo < 0 || rowNo >= lines.Count)
            {
                return;
            }

            string item = lines[rowNo]["ITEM"].ToString();

            FindLastTxnStrategy strategy
                = new FindLastTxnStrategy(database, true, item, saleRec.CustNo);

            // False from Search means the user cancelled, so nothing is shown.
            if (!strategy.Search(this, 10 /*show last 10*/))
            {
                return;
            }

            if (strategy.Results.Count == 0)
            {
                Quest.Inform("Δεν βρέθηκε προηγούμενη πώληση του είδους στον πελάτη", this);
                return;
            }

            strategy.Present(this);
        }

        /// <summary>
        /// Creates a new lot for the current line's item through a popup and sets its LotId on the
        /// line.
        /// </summary>
        private void newLot()
        {
            ModelList lines = saleRec.RelatedModelList("Lines");

            if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= lines.Count)
            {
                return;
            }

            SaleLineRec line = (SaleLineRec)lines[grid.CurrentRowNo];

            if (line.Item.Length == 0)
            {
                Quest.Inform("Πρέπει πρώτα να επιλέξετε είδος", this);
                return;
            }

            ItemLotRec lotrec = (ItemLotRec)database.ItemLots.Create();
            // The lot's creation date defaults to today; the popup may change it.
            lotrec.Creation = DateTime.Today;

            // Only a confirmed popup changes the line.
            if (!database.ItemLots.PopupNewLot(this, line.Item, line.Descrip, ref lotrec))
            {
                return;
            }

            line.LotId = lotrec.LotId;
        }

        /// <summary>
        /// Opens the barcode check dialog over a snapshot of the lines, so scanning there does not
        /// change the document's quantities.
        /// </summary>
        private void checkWithBarCodeScanner()
        {
            // We first build a different type of object-list, so that we don't score the
            // same object twice by ourselves and the BarCodeCheckForm.
            ModelList list = new ModelList();

            // Each check item carries code, description, quantity and the quantity's decimal
            // digits.
            foreach (IModel line in saleRec.RelatedModelList("Lines"))
            {
                BarCodeCheckItem notifier = new BarCodeCheckItem(
                    EvriRio.Cv.ToString(line["ITEM"]),
                    EvriRio.Cv.ToString(line["DESCRIP"]),
                    EvriRio.Cv.ToDecimal(line["QTY"]),
                    EvriRio.Cv.ToInteger(line["QTY_DECIMAL_DIGITS"])
                );

                list.Add(notifier);
            }

            BarCodeCheckForm form = new BarCodeCheckForm(database, list);
            form.ShowDialog(this);
        }

        /// <summary>
        /// Edits the serial numbers of the current line. The dialog is read-only in Showing, and
        /// the list is kept only when it closes with OK.
        /// </summary>
        private void serialNumbers()
        {
            ModelList lines = saleRec.RelatedModelList("Lines");

            if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= lines.Count)
            {
                return;
            }

            SaleLineRec line = (SaleLineRec)lines[grid.CurrentRowNo];

            if (line.Item.Length == 0)
            {
                Quest.Inform("Πρέπει πρώτα να επιλέξετε είδος", this);
                return;
            }

            ItemLineSerialNumbersForm form = new ItemLineSerialNumbersForm(database, line.Item,
                (state == ModelFormState.Showing));

            // The dialog starts from the line's current list.
            form.SerialNumbersList = line.SerialNumsList;

            if (form.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            line.SerialNumsList = form.SerialNumbersList;
        }

        /// <summary>
        /// Shows a table of net, VAT and total per VAT category, then per surcharge category, then
        /// deposit and withholding amounts.
        /// </summary>
        private void vatAnalysis()
        {
            QuarofenGridColumnCollection cols = new QuarofenGridColumnCollection();

            cols.Add(new QuarofenGridColumn("CAPTION", "Κατηγορία", 20, -1, HorizontalAlignment.Left, null));
            cols.Add(new QuarofenGridColumn("CLEAN", "Καθ. Αξία", 15, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, null));
            cols.Add(new QuarofenGridColumn("VAT", "Αξία ΦΠΑ", 15, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, null));
            cols.Add(new QuarofenGridColumn("MIXED", "Σύνολο", 15, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, null));

            ModelList list = new ModelList();

            // VAT categories run from 1 to 8. A category appears only when both net and VAT are
            // nonzero, so a category with net but no VAT is left out.
            for (int i = 1; i <= 8; i++)
            {
                 if (saleRec.GetSub(i) != 0 && saleRec.GetTax(i) != 0)
                 {
                     ModelBase modelRec = new ModelBase();

                     modelRec["CAPTION"] = database.VatCategories.GetTitle(i.ToString());
                     modelRec["CLEAN"] = saleRec.GetSub(i);
                     modelRec["VAT"] = saleRec.GetTax(i);
                     modelRec["MIXED"] = saleRec.GetSub(i) + saleRec.GetTax(i);

                     list.Add(modelRec);
                 }
            }

            // Surcharge rows follow the same rule, with "Επιβαρύνσεις" before the category title.
            for (int i = 1; i <= 8; i++)
            {
                if (saleRec.GetEpSub(i) != 0 && saleRec.GetEpTax(i) != 0)
                {
                    ModelBase modelRec = new ModelBase();

                    modelRec["CAPTION"] = "Επιβαρύνσεις " + database.VatCategories.GetTitle(i.ToString());
                    modelRec["CLEAN"] = saleRec.GetEpSub(i);
                    modelRec["VAT"] = saleRec.GetEpTax(i);
                    modelRec["MIXED"] = saleRec.GetEpSub(i) + saleRec.GetEpTax(i);

                    list.Add(modelRec);
                }
            }

            // The deposit and withholding rows appear when either their net or their VAT is
            // nonzero.
            if (saleRec.KenaSub != 0 || saleRec.KenaTax != 0)
            {
                ModelBase modelRec = new ModelBase();

                modelRec["CAPTION"] = "Εγγυοδοσία";
                modelRec["CLEAN"] = saleRec.KenaSub;
                modelRec["VAT"] = saleRec.KenaTax;
                modelRec["MIXED"] = saleRec.KenaSub + saleRec.KenaTax;

                list.Add(modelRec);
            }

            if (saleRec.ParakratSub != 0 || saleRec.ParakratTax != 0)
            {
                ModelBase modelRec = new ModelBase();

                modelRec["CAPTION"] = "Παρακράτηση";
                modelRec["CLEAN"] = saleRec.ParakratSub;
                modelRec["VAT"] = saleRec.ParakratTax;
                modelRec["MIXED"] = saleRec.ParakratSub + saleRec.ParakratTax;

                list.Add(modelRec);
            }

            ShowModelListForm form = new ShowModelListForm("Ανάλυση ΦΠΑ", list, cols);
            form.ShowDialog(this);
        }

        /// <summary>
        /// Rebuilds every line with the document discount, then the document totals, then the
        /// display totals and the credit and invoice-limit warnings. allowUserManualEntry is true
        /// only from the save paths, so the manual totals dialog appears once per save and not on
        /// every edit.
        /// </summary>
        private void recalculateTotals(bool allowUserManualEntry=false)
        {
            foreach (SaleLineRec line in saleRec.RelatedModelList("Lines"))
            {
                line.Recalculate(saleRec.DiscPerCent);
            }

            // With manual totals on, the stored VAT totals are left as the user entered them.
            if (saleRec.ManualTotals)
            {
                if (allowUserManualEntry)
                {
                    ManualVatTotalsForm form = new ManualVatTotalsForm(database, saleRec);
                    form.ShowDialog(this);
                }
            }
            else
            {
                saleRec.Recalculate();
            }

            // These display fields combine goods and surcharges, for example net 500 plus
            // surcharges 20 shows 520 in SUB-EPSUB-TOTAL.
            saleRec["SUB-TOTAL"] = saleRec.SubsTotal;
            saleRec["TAX-TOTAL"] = saleRec.TaxsTotal;
            saleRec["EPSUB-TOTAL"] = saleRec.EpSubsTotal;
            saleRec["EPTAX-TOTAL"] = saleRec.EpTaxsTotal;
            saleRec["SUB-EPSUB-TOTAL"] = saleRec.SubsTotal + saleRec.EpSubsTotal;
            saleRec["TAX-EPTAX-TOTAL"] = saleRec.TaxsTotal + saleRec.EpTaxsTotal;

            // Both warnings follow every recalculation and only inform, never block.
            checkPlafon();
            checkInvoiceLimit();
        }

        /// <summary>
        /// Tells whether the document type code is flagged Kaysimo. It looks up the sales type with
        /// codes below "Ω"; an unknown code gives false.
        /// </summary>
        private bool checkIsKaysimo(string parastCode)
        {
            string lookupCond = "PA_CODE < 'Ω'";

            SalesTypeArtablRec artabl = (SalesTypeArtablRec)database.Artabl.SaleTypes.UserLookup(parastCode, lookupCond, this);

            if (artabl != null)
            {
                if (QuarofenStr.Yes(artabl.IsKaysimo))
                {
                    return true;
                }
                else
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Tells whether the document type demands a customer tax number; an unknown code gives
        /// false.
        /// </summary>
        private bool checkAfmNeeded(string parastCode)
        {
            string lookupCond = "PA_CODE < 'Ω'";

            SalesTypeArtablRec artabl = (SalesTypeArtablRec)database.Artabl.SaleTypes.UserLookup(parastCode, lookupCond, this);

            if (artabl != null)
            {
                if (QuarofenStr.Yes(artabl.AfmNeeded))
                {
                    return true;
                }
                else
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Returns the replacement document code set on the type, or "" for an unknown code.
        /// </summary>
        private string getDefaultFuelCode(string parastCode)
        {
            string lookupCond = "PA_CODE < 'Ω'";

            SalesTypeArtablRec artabl = (SalesTypeArtablRec)database.Artabl.SaleTypes.UserLookup(parastCode, lookupCond, this);

            if (artabl != null)
            {
                return artabl.ReplaceCode;
            }
            return "";
        }

        /// <summary>
        /// Returns the replacement series set on the type, or "" for an unknown code.
        /// </summary>
        private string getDefaultFuelSeira(string parastCode)
        {
            string lookupCond = "PA_CODE < 'Ω'";

            SalesTypeArtablRec artabl = (SalesTypeArtablRec)database.Artabl.SaleTypes.UserLookup(parastCode, lookupCond, this);

            if (artabl != null)
            {
                return artabl.ReplaceSeira;
            }
            return "";
        }

        /// <summary>
        /// Returns the GSIS document code mapped to the type, or "" for an unknown code.
        /// </summary>
        private string getGsisCodeFromQuarofenCode(string parastCode)
        {
            string lookupCond = "PA_CODE < 'Ω'";

            SalesTypeArtablRec artabl = (SalesTypeArtablRec)database.Artabl.SaleTypes.UserLookup(parastCode, lookupCond, this);

            if (artabl != null)
            {
                return artabl.GsisInvCode;
            }
            return "";
        }

        /// <summary>
        /// Returns the GSIS series mapped to the type, or "" for an unknown code.
        /// </summary>
        private string getGsisSeriaFromQuarofenCode(string parastCode)
        {
            string lookupCond = "PA_CODE < 'Ω'";

            SalesTypeArtablRec artabl = (SalesTypeArtablRec)database.Artabl.SaleTypes.UserLookup(parastCode, lookupCond, this);

            if (artabl != null)
            {
                return artabl.GsisSeira;
            }
            return "";
        }

        /// <summary>
        /// Returns the Kaysimo code of the first line's item; "" when there are no lines or the
        /// item is missing. A Kaysimo document has one line, which itemCodeValid enforces.
        /// </summary>
        private string getKaysimoCode()
        {
            ModelList lines = saleRec.RelatedModelList("Lines");

            if (lines.Count < 1) { return ""; }

            SaleLineRec lineRec_first = (SaleLineRec)lines[0];


            ItemRec tempitemRec = database.Items.LoadRec(lineRec_first.Item);

            if (tempitemRec == null) { return ""; }

            string kc = tempitemRec.KaysimoCode;

            return kc;
        }

        /// <summary>
        /// Returns the item's Kaysimo code, or "" when the item does not exist.
        /// </summary>
        private string getKaysimoCode(string itemCode)
        {
            ItemRec tempitemRec = database.Items.LoadRec(itemCode);

            if (tempitemRec == null) { return ""; }

            string kc = tempitemRec.KaysimoCode;

            return kc;
        }

        /// <summary>
        /// Quantity of the first line, or 0 with no lines; paired with getKaysimoCode for the
        /// e-line.
        /// </summary>
        private decimal getKaysimoQty()
        {
            ModelList lines = saleRec.RelatedModelList("Lines");

            if (lines.Count < 1) { return 0; }

            SaleLineRec lineRec_first = (SaleLineRec)lines[0];

            return lineRec_first.Qty;
        }

        /// <summary>
        /// Returns the FHM code of the document type, or "" for an unknown code.
        /// </summary>
        private string getFHMCode(string parastCode)
        {
            string lookupCond = "PA_CODE < 'Ω'";

            SalesTypeArtablRec artabl = (SalesTypeArtablRec)database.Artabl.SaleTypes.UserLookup(parastCode, lookupCond, this);

            if (artabl != null)
            {
                return artabl.FHMCode;
            }
            return "";
        }


        /// <summary>
        /// Every line handler calls this first. With no customer code it tells the user and returns
        /// false, which refuses the cell.
        /// </summary>
        private bool isCustomerSelected()
        {
            if (custRec == null || custRec.CustNo.Trim().Length == 0)
            {
                Quest.Inform("Πρέπει να ορίσετε πελάτη", this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Credit warning when CheckLimit is on: the new document plus the customer's balance may
        /// not exceed the limit. For example a 300 invoice on a 900 balance warns against a 1000
        /// limit.
        /// </summary>
        private void checkPlafon()
        {
            if (!database.Environment.Flags.IsOn(EmFlags.CheckLimit))
                return;

            if (custRec == null)
                return;

            if (saleRec.InvoiceAmount + custRec.Ypoloipo > custRec.Limit)
            {
                Quest.Inform("Ξεπεράστηκε το όριο πίστωσης του πελάτη", this);
            }
        }
        

        /// <summary>
        /// Stock warning while CheckStock or CheckOrderedStock is on. Only positive quantities
        /// above the available stock warn.
        /// </summary>
        private void checkStock(SaleLineRec lineRec)
        {
            if (!database.Environment.Flags.IsOn(EmFlags.CheckStock) && !database.Environment.Flags.IsOn(EmFlags.CheckOrderedStock))
                return;

            ItemRec itemRec = lineRec.RelatedItem;

            if (itemRec == null)
                return;

            decimal invQty = EvriRio.Cv.ToDecimal(lineRec["QTY"]);
            // Available stock is the item's balance quantity.
            decimal availQty = itemRec.YpoloipoQty;

            // With ordered stock on, pending orders count: balance 10, vendor orders 5, customer
            // orders 8 give 7, so a quantity of 8 warns.
            if (database.Environment.Flags.IsOn(EmFlags.CheckOrderedStock))
            {
                availQty = availQty + itemRec.VOrderQty - itemRec.COrderQty;
            }

            if (invQty > 0 && invQty > availQty)
            {
                Quest.Inform("Δεν υπάρχει αρκετή ποσότητα στην αποθήκη\r\n\r\n" + itemRec.Item
                    + "\r\n" + itemRec.Descrip
                    + "\r\nΥπόλοιπο: " + EvriRio.Cv.ToString(availQty, itemRec.Dekadika),
                    this);
            }
        }

        /// <summary>
        /// Below-cost warning while CheckProfit is on, using the line's discounted unit price.
        /// </summary>
        private void checkProfit(SaleLineRec lineRec)
        {
            if (!database.Environment.Flags.IsOn(EmFlags.CheckProfit))
                return;

            ItemRec itemRec = lineRec.RelatedItem;

            if (itemRec == null)
                return;

            decimal invQty = EvriRio.Cv.ToDecimal(lineRec["QTY"]);
            decimal extPrice = EvriRio.Cv.ToDecimal(lineRec["EXTPRICE"]);
            // The unit price is the line total divided by quantity, for example 90 over 10 gives
            // 9; zero quantity gives 0.
            decimal unitPrice = invQty == 0 ? 0 : extPrice / invQty;

            // Cost 9.5 against that unit price of 9 warns; lines with no positive quantity never
            // warn.
            if (invQty > 0 && itemRec.Cost > unitPrice)
            {
                Quest.Inform("Προσοχή! Η τιμή πώλησης είναι μικρότερη του κόστους\r\n\r\n"
                    + itemRec.Item
                    + "\r\n" + itemRec.Descrip
                    + "\r\nΚόστος: " + EvriRio.Cv.ToString(itemRec.Cost, 2),
                    this);
            }
        }
        
        /// <summary>
        /// Warns when the document total reaches or passes the company's warning limit, while
        /// CheckInvoiceLimit is on.
        /// </summary>
        private void checkInvoiceLimit()
        {
            if (!database.Environment.Flags.IsOn(EmFlags.CheckInvoiceLimit))
                return;

            if (saleRec.InvoiceAmount >= database.CompanySettings.InvoiceWarnLimit)
                Quest.Inform("Το σύνολο του παραστατικού ξεπερνά το "
                    + EvriRio.Cv.ToString(database.CompanySettings.InvoiceWarnLimit, 2),
                    this, "Ειδοποίηση");
        }

        /// <summary>
        /// Decides where the cursor goes after a cell is confirmed. The barcode mode parks at the
        /// bottom; the Serial flag just moves right or to a new line; otherwise the path skips
        /// columns that are usually filled by the item pick.
        /// </summary>
        private void advanceCell(QuarofenGrid sender, IModel lineRec)
        {
            string colName = sender.Columns[sender.CurrentColNo].AttributeName;

            if (database.Environment.Flags.IsOn(EmFlags.UsingBarCodeScanner))
            {
                // We don't want the grid to be at all in edit mode, and that's
                // set the moment the user adds an article. We handle this
                // with a trick: we navigate away from the empty lines, then
                // cycle back to the bottom-most row.
                sender.GoHome();
                sender.GoBottom();
                sender.GoDown(1);

                return;
            }

            // In Serial mode every cell is visited in order.
            if (database.Environment.Flags.IsOn(EmFlags.Serial))
            {
                sender.GoRightOrNewLine();
            }
            else
            {
                // From the code, three steps right skip description and tax code and land on
                // quantity.
                if (colName == "ITEM")
                {
                    sender.GoRight();
                    sender.GoRight();
                    sender.GoRight();
                }
                else if (colName == "DESCRIP")
                {
                    // From the description, two steps right skip the tax code and land on
                    // quantity.
                    sender.GoRight();
                    sender.GoRight();
                }
                else if (colName == "QTY")
                {
                    // When the item pick already set a price and discounts are not part of the
                    // path, the next row starts after the quantity; otherwise the cursor goes on
                    // to the price.
                    if (EvriRio.Cv.ToDecimal(lineRec["PRICE"]) != 0
                        && !database.Environment.Flags.IsOn(EmFlags.NavigateToDiscount))
                    {
                        sender.GoHome();
                        sender.GoDown(1);
                    }
                    else
                    {
                        sender.GoRight();
                    }
                }
                else if (colName == "PRICE")
                {                    
                    // After the price, the cursor goes to the discount only when
                    // NavigateToDiscount is on.
                    if (database.Environment.Flags.IsOn(EmFlags.NavigateToDiscount))
                    {
                        sender.GoRight();
                    }
                    else
                    {
                        sender.GoHome();
                        sender.GoDown(1);
                    }
                }
                else if (colName == "DISC"
                    && database.Environment.Flags.IsOn(EmFlags.NavigateToDiscount))
                {
                    sender.GoHome();
                    sender.GoDown(1);
                }
                else
                {
                    // Any other column just moves right, or to a new row at the end.
                    sender.GoRightOrNewLine();
                }
            }
        }

        /// <summary>
        /// Sum of quantity times price over all lines, before any discount.
        /// </summary>
        private decimal sumLinesExclDisc()
        {
            ModelList lines = saleRec.RelatedModelList("Lines");

            decimal sumLinesExclDisc = 0;

            foreach (IModel line in lines)
            {
                decimal qty = EvriRio.Cv.ToDecimal(line["QTY"]);
                decimal price = EvriRio.Cv.ToDecimal(line["PRICE"]);

                sumLinesExclDisc += (qty * price);
            }

            return sumLinesExclDisc;
        }

        /// <summary>
        /// Sum of quantity times price after each line's first discount, without the document
        /// discount or Disc2.
        /// </summary>
        private decimal sumLinesInclDisc()
        {
            ModelList lines = saleRec.RelatedModelList("Lines");

            decimal sumLinesInclDisc = 0;

            foreach (IModel line in lines)
            {
                decimal qty = EvriRio.Cv.ToDecimal(line["QTY"]);
                decimal price = EvriRio.Cv.ToDecimal(line["PRICE"]);
                decimal disc = EvriRio.Cv.ToDecimal(line["DISC"]);

                sumLinesInclDisc += (QuarofenMath.ApplyDiscount(qty * price, disc));
            }

            return sumLinesInclDisc;
        }

        /// <summary>
        /// Turns a footer discount amount into a document discount percent. The amount must at
        /// least cover the line discounts already given; the rest is spread as a percent of the
        /// discounted line sum.
        /// </summary>
        private decimal get_DiscountPercent_BasedOn_DiscountAmount(decimal target_discount_amount)
        {
            decimal sumL_NoDiscount = sumLinesExclDisc();

            decimal sumL_Discount = sumLinesInclDisc();

            // The line discounts alone: undiscounted sum 1000 and discounted sum 900 give 100.
            decimal maxDiscountAmount = sumL_NoDiscount - sumL_Discount;

            // An amount below the line discounts cannot be reached by a document discount, so it
            // is refused with -1.
            if (target_discount_amount < maxDiscountAmount)
            {
                Quest.Inform("Το ποσό έκπτωσης πρέπει να είναι τουλάχιστον "
                    + EvriRio.Cv.ToString(maxDiscountAmount, 2),
                    this);

                return -1;
            }

            // A zero discounted line sum leaves no base for a percentage, so it gives 0.
            if (sumL_Discount == 0)
            {
                return 0;
            }

            // For example, a target of 190 leaves 90 over the 100 in line discounts, and 90 / 900
            // * 100 gives 10 percent.
            return ((target_discount_amount - maxDiscountAmount) / sumL_Discount * 100);
        }

        /// <summary>
        /// Turns a footer net value into a document discount percent of the discounted line sum;
        /// the value may not exceed that sum.
        /// </summary>
        private decimal get_DiscountPercent_BasedOn_CleanAmount(decimal target_clean_amount)
        {
            decimal sumL_Discount = sumLinesInclDisc();

            // A net above the sum would need a negative discount, so it is refused with -1.
            if (target_clean_amount > sumL_Discount)
            {
                Quest.Inform("Το ποσό δεν μπορεί να ξεπερνά το " + EvriRio.Cv.ToString(sumL_Discount, 2), this);
                return -1;
            }

            if (sumL_Discount == 0)
            {
                return 0;
            }

            // For example, a discounted sum of 900 and a target of 810 give (900 - 810) / 900 *
            // 100 = 10 percent.
            return ((sumL_Discount - target_clean_amount) / sumL_Discount * 100);
        }

        /// <summary>
        /// The pencil button opens the document notes.
        /// </summary>
        private void commentsButtonHandler(QuarofenButton sender, Form ownerForm)
        {
            showSxolia();
        }

        /// <summary>
        /// Edits the document notes in a memo box, read-only outside the editing states; a change
        /// updates the pencil icon to show whether notes exist.
        /// </summary>
        private void showSxolia()
        {
            string caption = "Σχόλια - " + saleRec.GetCaption();
            string text = saleRec.Notes;

            bool readOnly = (state != ModelFormState.Inserting && state != ModelFormState.Editing && state != ModelFormState.ConvertEditing);

            // MemoEdit reports whether the text changed, so an unchanged close leaves the record
            // alone.
            bool hasChanged = Quest.MemoEdit(caption, ref text, this, readOnly);

            if (!hasChanged)
            {
                return;
            }

            saleRec.Notes = text;

            if (commentsButton != null)
            {
                commentsButton.SetIcon((saleRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil));
            }
        }

        /// <summary>
        /// Edits the notes of the current grid line, with the same read-only rule; rows outside the
        /// list are ignored.
        /// </summary>
        private void showLineSxolia()
        {

            if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= saleRec.RelatedModelList("Lines").Count)
            {
                return;
            }

            SaleLineRec currentLine = (SaleLineRec)saleRec.RelatedModelList("Lines")[grid.CurrentRowNo];

            string caption = "Σχόλια Γραμμής - " + currentLine.GetCaption();
            string text = currentLine.Notes;

            bool readOnly = (state != ModelFormState.Inserting && state != ModelFormState.Editing && state != ModelFormState.ConvertEditing);

            bool hasChanged = Quest.MemoEdit(caption, ref text, this, readOnly);

            if (!hasChanged)
            {
                return;
            }

            currentLine.Notes = text;
        }

        /// <summary>
        /// Prints labels for all lines, by item, lot or dimension, through the strategy made for
        /// the chosen type.
        /// </summary>
        private void printLineLabels(Em.Strategies.ItemLinesToLabelsStrategy.LabelsType type)
        {
            ModelList lines = saleRec.RelatedModelList("Lines");

            ItemLinesToLabelsStrategy.CreateStrategy(type, database.Environment, lines).Run(this);
        }

        /// <summary>
        /// Builds the options menu. Each entry calls the same method as its shortcut key, and some
        /// entries are disabled by state or license.
        /// </summary>
        protected override void getPopupMenuItems(Menu.MenuItemCollection items)
        {
            MenuItem itemGetExtraData = new MenuItem("Επιπλέον στοιχεία\tF5", delegate(object o, EventArgs a)
            {
                showExtraData();
            });

            MenuItem itemNewLotData = new MenuItem("Νέα παρτίδα\tF8", delegate (object o, EventArgs a)
            {
                newLot();
            });

            MenuItem itemSerialData = new MenuItem("Serial Numbers\tShift+F8", delegate(object o, EventArgs a)
            {
                serialNumbers();
            });

            MenuItem itemBlankData = new MenuItem("Υπολογισμός κενών Κάβας\tCtrl+E", delegate(object o, EventArgs a)
            {
                recalculateBlanks();
            });

            MenuItem itemHandheldData = new MenuItem("Ελεγχος με Barcode Scanner", delegate(object o, EventArgs a)
            {
                checkWithBarCodeScanner();
            });

            MenuItem itemGetEntity = new MenuItem("Εμφάνιση είδους\tF7", delegate(object o, EventArgs a)
            {
                showEntity();
            });

            MenuItem itemGetPerson = new MenuItem("Εμφάνιση πελάτη\tShift+F7", delegate(object o, EventArgs a)
            {
                showPerson();
            });

            MenuItem itemGetSxolia = new MenuItem("Σχόλια\tAlt+S", delegate(object o, EventArgs a)
            {
                showSxolia();
            });

            MenuItem itemGetLineSxolia = new MenuItem("Σχόλια γραμμής\tCtrl+Alt+S", delegate(object o, EventArgs a)
            {
                showLineSxolia();
            });

            MenuItem itemGetLastSale = new MenuItem("Τελευταία πώληση\tF9", delegate(object o, EventArgs a)
            {
                showLastSale();
            });

            MenuItem printMenuItem = new MenuItem("Εκτύπωση\tCtrl+P", delegate(object o, EventArgs a)
            {
                print();
            });

            MenuItem itemGetVatAnalysis = new MenuItem("Ανάλυση ΦΠΑ", delegate(object o, EventArgs a)
            {
                vatAnalysis();
            });

            // The label entry is a submenu with one choice per label type.
            MenuItem itemPrintLineLabels = new MenuItem("Εκτύπωση ετικεττών");
            itemPrintLineLabels.MenuItems.Add(new MenuItem("Ειδών", delegate(object o, EventArgs a)
            {
                printLineLabels(ItemLinesToLabelsStrategy.LabelsType.Items);
            }));
            itemPrintLineLabels.MenuItems.Add(new MenuItem("Παρτίδων", delegate(object o, EventArgs a)
            {
                printLineLabels(ItemLinesToLabelsStrategy.LabelsType.Lots);
            }));
            itemPrintLineLabels.MenuItems.Add(new MenuItem("Διαστάσεων", delegate(object o, EventArgs a)
            {
                printLineLabels(ItemLinesToLabelsStrategy.LabelsType.Dimensions);
            }));

            // The same editable states used by ProcessCmdKey.
            bool editable = state == ModelFormState.Inserting
                || state == ModelFormState.Editing
                || state == ModelFormState.ConvertEditing;

            // New lots need the lots license option; blank lines need the blank-items license
            // option; both need an editable state.
            itemNewLotData.Enabled = (database.Environment.License.Special_ItemLots && editable);
            itemBlankData.Enabled = (database.Environment.License.Special_ItemKavaBlanks && editable);

            // Printing is offered only for a saved document.
            bool printable = state == ModelFormState.Editing || state == ModelFormState.Showing;

            printMenuItem.Enabled = printable;

            items.Add(itemGetExtraData);
            items.Add(itemNewLotData);
            items.Add(itemSerialData);
            items.Add(itemBlankData);
            items.Add(itemHandheldData);
            items.Add(itemGetVatAnalysis);
            items.Add(itemGetSxolia);
            items.Add(itemGetLineSxolia);
            items.Add("-");

            items.Add(itemGetEntity);
            items.Add(itemGetPerson);
            items.Add(itemGetLastSale);
            items.Add("-");

            items.Add(printMenuItem);
            items.Add(itemPrintLineLabels);
        }

        /// <summary>
        /// Prints the saved document after a confirmation. The question changes when it has already
        /// been printed; a print error is shown and the document is then not marked printed.
        /// </summary>
        private void print()
        {
            // PrnFlag above zero means printed at least once.
            bool doit = Quest.Confirm(saleRec.PrnFlag > 0
                ? "Το παραστατικό έχει εκτυπωθεί ήδη\r\nΝα εκτυπωθεί πάλι;"
                : "Να εκτυπωθεί το παραστατικό;",
                this);

            if (!doit)
            {
                return;
            }

            // The exception is kept and handled outside the catch, so the message and the early
            // return sit together.
            Exception exc = null;

            try
            {
                saleRec.Print(false);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            if (exc != null)
            {
                Quest.Inform(exc.Message, this, "Εκτύπωση");
                return;
            }

            // Marking as printed sets PrnFlag, which verifyModificationAllowed checks on later
            // changes.
            saleRec.MarkAsPrinted();
        }

        /// <summary>
        /// Resets all three working records and the screen-only fields to a blank document. It runs
        /// from the constructor and from the base form whenever a new document starts.
        /// </summary>
        protected override void onClearRec()
        {
            saleRec.Clear();
            saleRec.ClearLines();

            originalSaleRec.Clear();
            originalSaleRec.ClearLines();

            custRec.Clear();

            // Series 1 matches the lowest series seiraHandler accepts.
            saleRec.InvSeira = 1;
            saleRec.InvDate = DateTime.Today;
            // The time is kept as "HH:mm", for example "14:05".
            saleRec.InvTime = DateTime.Now.ToString("HH:mm");
            saleRec["INVCODE-DESCR"] = string.Empty;

            saleRec["CUST-AFM"]  = "";
          

            saleRec["PREV_BAL"] = 0;

            saleRec["CUST-PHONE"] = "";

            saleRec["PTERMS-DESCR"] = string.Empty;

            saleRec["SUB-TOTAL"] = 0;
            saleRec["TAX-TOTAL"] = 0;
            saleRec["EPSUB-TOTAL"] = 0;
            saleRec["EPTAX-TOTAL"] = 0;
            saleRec["SUB-EPSUB-TOTAL"] = 0;
            saleRec["TAX-EPTAX-TOTAL"] = 0;

            saleRec["COMMENT-CODE"] = string.Empty;

            saleRec["COMMENT1"] = string.Empty;
            saleRec["COMMENT2"] = string.Empty;
            saleRec["COMMENT3"] = string.Empty;
            saleRec["COMMENT4"] = string.Empty;

            // Manual totals start off, so recalculateTotals computes totals itself.
            saleRec.ManualTotals = false;

            // New documents take the company's default shipping means and show its description.
            saleRec.ShipVia = database.CompanySettings.SalesDefaultShipVia; 
            saleRec["SHIPVIA-DESCR"] = database.Artabl.ShippingMeans.GetDescription(saleRec.ShipVia);

            // The pencil is shown without text, since a cleared document has no notes.
            if (commentsButton != null)
            {
                commentsButton.SetIcon(ButtonIcon.Pencil);
            }
        }

        /// <summary>
        /// Loads a saved document and its lines twice: into saleRec for editing and into
        /// originalSaleRec, which update and delete use to undo the old postings.
        /// </summary>
        protected override void onLoadRec(PrimaryKey idValues)
        {
            // A missing document stops the load with an exception the base form receives.
            if (!saleRec.LoadRec(idValues))
            {
                throw new Exception("Το παραστατικό δεν βρέθηκε!");
            }

            saleRec.LoadLines();

            saleRec["FUEL_CODE-DESCR"] = database.Artabl.SaleTypes.GetDescription(saleRec.FuelCode);

            // The copy is loaded from the database, not copied from saleRec, so later edits do not
            // touch it.
            originalSaleRec.LoadRec(idValues);
            originalSaleRec.LoadLines();

            // Customer Record
            CustomerRec crec = database.Customers.LoadRec(saleRec.CustNo);

            // A missing customer is reported but the document still opens, with blank tax number
            // and phone.
            if (crec == null)
            {
                Quest.Inform("Ο πελάτης \"" + saleRec.CustNo + "\" δεν βρέθηκε!", this);
                saleRec["CUST-AFM"] = string.Empty;
                saleRec["CUST-PHONE"] = string.Empty;
            }
            else
            {
                custRec.CopyFrom(crec);
                saleRec["CUST-AFM"] = custRec.Afm;
                saleRec["CUST-PHONE"] = custRec.Phone1;
            }

            saleRec["INVCODE-DESCR"] = database.Artabl.SaleTypes.GetDescription(saleRec.InvCode);
            saleRec["PTERMS-DESCR"] = database.Artabl.PaymentTerms.GetDescription(saleRec.PayTerms);

            // The saved comment is split into its first four note lines for the COMMENT fields.
            string commentText = saleRec.LoadComment();

            saleRec["COMMENT-CODE"] = string.Empty;
            saleRec["COMMENT1"] = QuarofenStr.GetNote(commentText, 0);
            saleRec["COMMENT2"] = QuarofenStr.GetNote(commentText, 1);
            saleRec["COMMENT3"] = QuarofenStr.GetNote(commentText, 2);
            saleRec["COMMENT4"] = QuarofenStr.GetNote(commentText, 3);

            saleRec["SX_PAR_1"] = QuarofenStr.SubStr(saleRec.SxetikaParastatika, 0, 40);
            saleRec["SX_PAR_2"] = QuarofenStr.SubStr(saleRec.SxetikaParastatika, 40, 40);
            saleRec["SX_PAR_3"] = QuarofenStr.SubStr(saleRec.SxetikaParastatika, 80, 40);
            saleRec["SX_PAR_4"] = QuarofenStr.SubStr(saleRec.SxetikaParastatika, 120, 40);

            // Stored prices are converted to their screen form before totals are rebuilt; saving
            // converts them back with ConvertPricesForDatabase.
            saleRec.ConvertPricesForScreen();
            recalculateTotals();

            if (commentsButton != null)
            {
                commentsButton.SetIcon((saleRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil));
            }
        }

        /// <summary>
        /// Saves a new document. Checks and recalculations run first, the background insert runs in
        /// one transaction, and direct printing follows only after the commit.
        /// </summary>
        protected override void onInsertRec()
        {
            // A Kaysimo document cannot be saved without a fuel document code.
            if (checkIsKaysimo(saleRec.InvCode))
            {
                // 20110720 - KAYSIMA ELINE
                if (saleRec["FUEL_CODE"].ToString().Trim() == "")
                    throw new Exception("Στο παραστατικό καυσίμων απαιτείται η εισαγωγή σχετικού παραστατικού κασίμων");
            }

            // Blank lines are placed before totals, so totals include them, and the e-line is
            // built last from the final totals.
            recalculateBlanks();
            recalculateTotals(true);
            calculateEline();

            // Everything insertBg writes, including numbering and posting, shares this
            // transaction.
            database.Driver.BeginTransaction();

            try
            {
                // Reset before the worker runs so a rollback converts prices back only if the
                // worker got that far.
                pricesConvertedForDatabase = false;
                // Quest.Progress runs insertBg as a background job and shows its progress
                // messages.
                Quest.Progress("Καταχώρηση...", new DoWorkEventHandler(insertBg), null, this);
                database.Driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                // After rollback the in-memory prices are restored to screen form, so the user can
                // correct and save again.
                database.Driver.RollbackTransaction();
                if (pricesConvertedForDatabase)
                {
                    saleRec.ConvertPricesForScreen();
                }
                throw ex;
            }

            // A print failure does not undo the saved document; the user is told it was saved but
            // not printed.
            try
            {
                if (database.Environment.Flags.IsOn(EmFlags.DirectPrint))
                {
                    if (saleRec.Print(true))
                    {
                        saleRec.MarkAsPrinted();
                    }

                    EmLogic.PrintPossibleCashTransaction(saleRec);
                }
            }
            catch (Exception ex)
            {
                Quest.Inform("Η εγγραφή καταχωρήθηκε, αλλά παρουσιάστηκε σφάλμα κατά την εκτύπωση:\r\n" + ex.Message, this);
            }
        }

        /// <summary>
        /// Saves a document created by conversion the same way as an insert, then the worker also
        /// updates or deletes the original.
        /// </summary>
        protected override void onSaveConvertedRec()
        {
            recalculateBlanks();
            recalculateTotals(true);
            calculateEline();

            database.Driver.BeginTransaction();

            try
            {
                pricesConvertedForDatabase = false;
                Quest.Progress("Καταχώρηση...", new DoWorkEventHandler(saveConvertedBg), null, this);
                database.Driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                database.Driver.RollbackTransaction();
                if (pricesConvertedForDatabase)
                {
                    saleRec.ConvertPricesForScreen();
                }
                throw ex;
            }

            try
            {
                if (database.Environment.Flags.IsOn(EmFlags.DirectPrint))
                {
                    if (saleRec.Print(true))
                    {
                        saleRec.MarkAsPrinted();
                    }

                    EmLogic.PrintPossibleCashTransaction(saleRec);
                }
            }
            catch (Exception ex)
            {
                Quest.Inform("Η εγγραφή καταχωρήθηκε, αλλά παρουσιάστηκε σφάλμα κατά την εκτύπωση:\r\n" + ex.Message, this);
            }
        }

        /// <summary>
        /// Saves changes to an existing document by undoing the original and writing the edited
        /// version in one transaction. No printing follows.
        /// </summary>
        protected override void onUpdateRec()
        {
            if (checkIsKaysimo(saleRec.InvCode))
            {
                // 20110720 - KAYSIMA ELINE
                if (saleRec["FUEL_CODE"].ToString().Trim() == "")
                    throw new Exception("Στο παραστατικό καυσίμων απαιτείται η εισαγωγή σχετικού παραστατικού κασίμων");
            }
         
            recalculateBlanks();
            recalculateTotals(true);
            calculateEline();

            database.Driver.BeginTransaction();

            try
            {
                pricesConvertedForDatabase = false;
                Quest.Progress("Καταχώρηση...", new DoWorkEventHandler(updateBg), null, this);
                database.Driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                database.Driver.RollbackTransaction();
                if (pricesConvertedForDatabase)
                {
                    saleRec.ConvertPricesForScreen();
                }
                throw ex;
            }
        }

        /// <summary>
        /// Deletes the loaded document inside one transaction; deleteBg does the work.
        /// </summary>
        protected override void onDeleteRec()
        {
            database.Driver.BeginTransaction();

            try
            {
                Quest.Progress("Καταχώρηση...", new DoWorkEventHandler(deleteBg), null, this);
                database.Driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                database.Driver.RollbackTransaction();
                throw ex;
            }
        }

        /// <summary>
        /// Background insert: numbering, document and lines, comment, stock posting, bridge and
        /// cash transaction, reported in five progress steps.
        /// </summary>
        private void insertBg(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            int totalSteps = 5;
            int step = 0;

            // Progress is step*100/totalSteps with integer division, so five steps show 0, 20, 40,
            // 60 and 80 percent.
            worker.ReportProgress((step * 100) / totalSteps, "Επανυπολογισμός"); step++;

            recalculateBlanks();
            recalculateTotals();
            // Prices must be in database form before Insert writes them; the flag lets a rollback
            // undo this.
            saleRec.ConvertPricesForDatabase();
            pricesConvertedForDatabase = true;

            // The number is bumped until it is free, so a number taken since it was chosen is not
            // reused: if 120 and 121 exist, 122 is used.
            while (EmLogic.InvoiceExists(database, Em.Artabl.Pin.SaleTypes, saleRec.RelatedInvCode, saleRec.InvSeira, saleRec.InvNo))
            {
                saleRec.InvNo++;
            }

            // Records the number used as the last number of this type and series.
            EmLogic.SetLastInvoiceNum(database, Em.Artabl.Pin.SaleTypes, saleRec.RelatedInvCode, saleRec.InvSeira, saleRec.InvNo);

            worker.ReportProgress((step * 100) / totalSteps, "Εισαγωγή παραστατικού"); step++;

            // Header and lines are written separately; the lines follow the header.
            saleRec.Insert();
            saleRec.InsertLines();

            // Save comment, if any
            string text = EvriRio.Cv.ToString(saleRec["COMMENT1"]).PadRight(68)
                + EvriRio.Cv.ToString(saleRec["COMMENT2"]).PadRight(68)
                + EvriRio.Cv.ToString(saleRec["COMMENT3"]).PadRight(68)
                + EvriRio.Cv.ToString(saleRec["COMMENT4"]).PadRight(68);

            // The four comment lines are padded to 68 characters each, so the saved text keeps
            // each line at its offset; an all-blank comment is not saved.
            if (text.Trim().Length > 0)
            {
                saleRec.SaveComment(text);
            }

            worker.ReportProgress((step * 100) / totalSteps, "Ενημέρωση αποθήκης"); step++;

            // Post(true) applies the document's effect on stock and balances; Post(false) undoes
            // it on update and delete.
            saleRec.Post(true);

            worker.ReportProgress((step * 100) / totalSteps, "Ενημέρωση γέφυρας"); step++;

            // The bridge is updated only when the type's PaPar08 setting reads yes at position 2.
            if (QuarofenStr.Yes(saleRec.RelatedInvCode.PaPar08, 2))
            {
                saleRec.PostToBridge(BridgeChangeType.Inserted);
            }

            worker.ReportProgress((step * 100) / totalSteps, "Παραγωγή εξόφλησης"); step++;

            // EmLogic.PerformPossibleCashTransaction runs with true for the new document; the
            // false calls on update and delete reverse it.
            EmLogic.PerformPossibleCashTransaction(database, saleRec, true);
        }

        /// <summary>
        /// Same as insertBg, but we need to update the original rec after we've inserted the new.
        /// </summary>
        private void saveConvertedBg(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            int totalSteps = 6;
            int step = 0;

            worker.ReportProgress((step * 100) / totalSteps, "Επανυπολογισμός"); step++;

            recalculateBlanks();
            recalculateTotals();
            // Prices are converted for the database as in insertBg, but pricesConvertedForDatabase
            // stays unchanged here.
            saleRec.ConvertPricesForDatabase();

            while (EmLogic.InvoiceExists(database, Em.Artabl.Pin.SaleTypes, saleRec.RelatedInvCode, saleRec.InvSeira, saleRec.InvNo))
            {
                saleRec.InvNo++;
            }

            EmLogic.SetLastInvoiceNum(database, Em.Artabl.Pin.SaleTypes, saleRec.RelatedInvCode, saleRec.InvSeira, saleRec.InvNo);

            worker.ReportProgress((step * 100) / totalSteps, "Εισαγωγή παραστατικού"); step++;

            saleRec.Insert();
            saleRec.InsertLines();

            // Save comment, if any
            string text = EvriRio.Cv.ToString(saleRec["COMMENT1"]).PadRight(68)
                + EvriRio.Cv.ToString(saleRec["COMMENT2"]).PadRight(68)
                + EvriRio.Cv.ToString(saleRec["COMMENT3"]).PadRight(68)
                + EvriRio.Cv.ToString(saleRec["COMMENT4"]).PadRight(68);

            if (text.Trim().Length > 0)
            {
                saleRec.SaveComment(text);
            }

            worker.ReportProgress((step * 100) / totalSteps, "Ενημέρωση αποθήκης"); step++;

            saleRec.Post(true);

            worker.ReportProgress((step * 100) / totalSteps, "Ενημέρωση αρχικού"); step++;

            // The original is updated only after the new document is written and posted, because
            // updateConvertedRec uses its final number and lines.
            updateConvertedRec();

            worker.ReportProgress((step * 100) / totalSteps, "Ενημέρωση γέφυρας"); step++;

            if (QuarofenStr.Yes(saleRec.RelatedInvCode.PaPar08, 2))
            {
                saleRec.PostToBridge(BridgeChangeType.Inserted);
            }

            worker.ReportProgress((step * 100) / totalSteps, "Παραγωγή εξόφλησης"); step++;

            EmLogic.PerformPossibleCashTransaction(database, saleRec, true);
        }

        /// <summary>
        /// Background update in eight steps: reverse and delete the original, then recalculate and
        /// insert the edited document as new rows with the same key.
        /// </summary>
        private void updateBg(object sender, DoWorkEventArgs e)
        {
            // Both the reversal and the delete below need the loaded original.
            if (originalSaleRec == null)
            {
                throw new Exception("Το αυθεντικό παραστατικό δεν βρέθηκε!");
            }

            BackgroundWorker worker = (BackgroundWorker)sender;
            int totalSteps = 8;
            int step = 0;

            // Printed documents may be refused here, before anything is written.
            verifyModificationAllowed();

            worker.ReportProgress((step * 100) / totalSteps, "Ακύρωση ενημέρωσης"); step++;

            // The original's postings are undone first, so stock and balances are not counted
            // twice after reinsertion.
            originalSaleRec.Post(false);

            worker.ReportProgress((step * 100) / totalSteps, "Διαγραφή παραστατικού"); step++;

            // Header, lines and comment of the original are removed before the edited version is
            // inserted again.
            originalSaleRec.Delete();
            originalSaleRec.DeleteLines();

            // Delete old comment first, if any
            originalSaleRec.DeleteComment();

            worker.ReportProgress((step * 100) / totalSteps, "Διαγραφή εξόφλησης"); step++;

            // The original's cash transaction is reversed before the new one is made at the end.
            EmLogic.PerformPossibleCashTransaction(database, originalSaleRec, false);

            worker.ReportProgress((step * 100) / totalSteps, "Επανυπολογισμός"); step++;

            // Recalculation repeats inside the transaction so the saved values match the lines
            // exactly.
            recalculateBlanks();
            recalculateTotals();
            saleRec.ConvertPricesForDatabase();
            pricesConvertedForDatabase = true;

            worker.ReportProgress((step * 100) / totalSteps, "Εισαγωγή παραστατικού"); step++;

            // The edited document is written as a fresh insert, with the number it already has.
            saleRec.Insert();
            saleRec.InsertLines();

            // Save comment, if any
            string text = EvriRio.Cv.ToString(saleRec["COMMENT1"]).PadRight(68)
                + EvriRio.Cv.ToString(saleRec["COMMENT2"]).PadRight(68)
                + EvriRio.Cv.ToString(saleRec["COMMENT3"]).PadRight(68)
                + EvriRio.Cv.ToString(saleRec["COMMENT4"]).PadRight(68);

            if (text.Trim().Length > 0)
            {
                saleRec.SaveComment(text);
            }

            worker.ReportProgress((step * 100) / totalSteps, "Ενημέρωση αποθήκης"); step++;

            saleRec.Post(true);

            worker.ReportProgress((step * 100) / totalSteps, "Ενημέρωση γέφυρας"); step++;

            if (QuarofenStr.Yes(saleRec.RelatedInvCode.PaPar08, 2))
            {
                // The bridge receives Updated instead of Inserted for this path.
                saleRec.PostToBridge(BridgeChangeType.Updated);
            }

            worker.ReportProgress((step * 100) / totalSteps, "Παραγωγή εξόφλησης"); step++;

            EmLogic.PerformPossibleCashTransaction(database, saleRec, true);
        }

        /// <summary>
        /// Background delete in four steps: permission check, undo postings, delete records and
        /// comment, reverse cash, then notify the bridge.
        /// </summary>
        private void deleteBg(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            int totalSteps = 4;
            int step = 0;

            if (originalSaleRec == null)
            {
                throw new Exception("Το αυθεντικό παραστατικό δεν βρέθηκε!");
            }

            // A printed document may be refused before anything is deleted.
            verifyModificationAllowed();

            worker.ReportProgress((step * 100) / totalSteps, "Ακύρωση αποθήκης"); step++;

            // Postings are undone before the records are deleted.
            originalSaleRec.Post(false);

            worker.ReportProgress((step * 100) / totalSteps, "Διαγραφή παραστατικού"); step++;

            originalSaleRec.Delete();
            originalSaleRec.DeleteLines();

            // Delete old comment as well
            originalSaleRec.DeleteComment();

            worker.ReportProgress((step * 100) / totalSteps, "Διαγραφή εξόφλησης"); step++;

            EmLogic.PerformPossibleCashTransaction(database, originalSaleRec, false);

            worker.ReportProgress((step * 100) / totalSteps, "Ενημέρωση γέφυρας"); step++;

            // NOTE: we pass the current rec (not the original!), because the original
            // has no lines, yielding no effect to the bridge.
            saleRec.PostToBridge(BridgeChangeType.Deleted);
        }

        /// <summary>
        /// An unprinted original (PrnFlag 0) may always be changed. A printed one follows the
        /// document type's setting: never, always, or only for administrators and users with the
        /// Em_Txns_Sales_Update_Printed right. A missing document type blocks the change.
        /// </summary>
        private void verifyModificationAllowed()
        {
            if (originalSaleRec.PrnFlag == 0)
            {
                return;
            }

            SalesTypeArtablRec salesType = originalSaleRec.RelatedInvCode;

            if (salesType == null)
            {
                throw new Exception("Δεν βρέθηκε ο κωδικός παραστατικού " + originalSaleRec.InvCode);
            }

            if (salesType.ModificationAllowed_Never)
            {
                throw new Exception("Απαγορεύεται η μεταβολή του εκτυπωμένου παραστατικού");
            }

            if (salesType.ModificationAllowed_Always)
            {
                return;
            }

            if (database.Environment.User.Administrator
                || UserRightsMapper.HasRight(database.Environment.User.Rights, UserRight.Em_Txns_Sales_Update_Printed))
            {
                return;
            }

            throw new Exception("Δεν έχετε δικαίωμα μεταβολής του εκτυπωμένου παραστατικού");
        }

        /// <summary>
        /// Records in the original how much of it this conversion used. Each new line converts its
        /// quantity from the original, the link and status fields are updated, and the original's
        /// lines are rewritten to store the new QTY1 values.
        /// </summary>
        private void updateConvertedRec()
        {
            ModelList lines = saleRec.RelatedModelList("Lines");

            foreach (SaleLineRec line in lines)
            {
                // This only modifies QTY1 on the lines, which we're about to update anyway.
                originalSaleRec.ConvertQty(line.Item, line.Qty);
            }

            // Fully converted means no unconverted quantity is left on the original.
            bool fullyConverted = originalSaleRec.IsFullyConverted();

            originalSaleRec.PoCode = saleRec.InvCode;
            originalSaleRec.PoSeira = saleRec.InvSeira;
            originalSaleRec.PoNum = saleRec.InvNo;
            originalSaleRec.PoDate = saleRec.InvDate;

            // Signature becomes 2 for a full conversion and 1 for a partial one; Ekkremei becomes
            // 1 and 0 in the same cases.
            originalSaleRec.Signature = fullyConverted ? 2 : 1;

            originalSaleRec.Ekkremei = fullyConverted ? 1 : 0;

            // Only the listed columns are updated, so the rest of the original header keeps its
            // stored values.
            originalSaleRec.Update(new string[] {
                "PO_CODE", "PO_SEIRA", "PO_NUM", "PO_DATE",
                "SIGNATURE", "EKREMEI" });

            // Update lines's QTY1....
            originalSaleRec.DeleteLines();
            // Lines are rewritten by delete and insert rather than updated one by one.
            originalSaleRec.InsertLines();

            // Now, if conversion has asked for it, and the entire doc has been converted,
            // delete the original
            if (originalDelete && fullyConverted)
            {
                // Deleting the original follows the same order as deleteBg: undo postings, delete
                // header and lines, delete comment, notify the bridge, reverse cash.
                originalSaleRec.Post(false);
                originalSaleRec.Delete();
                originalSaleRec.DeleteLines();

                // Delete old comment as well
                originalSaleRec.DeleteComment();

                originalSaleRec.PostToBridge(BridgeChangeType.Deleted);
                EmLogic.PerformPossibleCashTransaction(database, originalSaleRec, false);
            }
        }

        /// <summary>
        /// Draws the fixed labels; their row and column positions match the boxes placed in
        /// onDoRecordGets and onDoRecordShows.
        /// </summary>
        protected override void onDrawScreen()
        {
            Say(1, 1, "Παραστ.");
            Say(1, 47, "Σειρά");
            Say(1, 58, "Α/Α");
            Line(2, 1, 130);

            Say(3, 1, "Κωδικός");
            Say(4, 1, "Επωνυμία");
            Say(3, 28, "ΑΦΜ");
            Say(5, 1, "Ημ/νία");
            Say(6, 1, "Πληρωμή");

            Say(3, 64, "Πρ.Υπολ.");
            Say(4, 64, "Τηλ.");
            Say(5, 64, "Τόπος αποστολής");
            Say(6, 64, "Τόπος προορισμού");
            Say(7, 64, "Σκοπός διακ/σης");
            Line(8, 1, 130);

            Line (23, 1, 130);

            Say(24, 1, "Εκπτωση");
            Say(24, 47, "Αξία εκπτ");
            Say(24, 92, "Καθαρή Αξία");

            Say(25, 1, "Αξία ΦΠΑ");
            Say(25, 47, "Επιβάρυνση");
            Say(25, 92, "Σύνολο");
        }

        /// <summary>
        /// Places the editable header, grid and footer for the given state. Edit rights differ per
        /// field: type and number only while inserting, series while inserting or converting,
        /// customer fields while inserting or editing.
        /// </summary>
        protected override void onDoRecordGets(ModelFormState state)
        {
            // The type code is validated first, since the series and number checks read its
            // result.
            QuarofenTextBox invCodeTextBox = Get(1, 10, 4, "INVCODE", new QuarofenTextBoxValidateHandler(invCodeHandler));
            Show(1, 16, 28, "INVCODE-DESCR", -1, HorizontalAlignment.Left);

            QuarofenTextBox seiraTextBox = Get(1, 53, 2, 0, "SEIRA", new QuarofenTextBoxValidateHandler(seiraHandler));
            QuarofenTextBox numTextBox = Get(1, 62, 8, 0, "INVNO", new QuarofenTextBoxValidateHandler(invNoHandler));

            // The pencil button is rebuilt with the form, and its icon reflects whether notes
            // exist.
            commentsButton = Button(1, 74, 3, string.Empty, false, new QuarofenButtonClickHandler(commentsButtonHandler));
            commentsButton.TabStop = false;
            commentsButton.SetIcon(saleRec.Notes.Length > 0
                ? ButtonIcon.PencilWithText
                : ButtonIcon.Pencil);
            
            PopupMenuButton(1, 78, 12, "Επιλογές");

            // After creation the type and number are fixed, because they form the document's key.
            invCodeTextBox.AllowEdit = (state == ModelFormState.Inserting);
            seiraTextBox.AllowEdit = (state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing);
            numTextBox.AllowEdit = (state == ModelFormState.Inserting);

            QuarofenTextBox custNoTextBox = Get(3, 10, 10, "CUSTNO", new QuarofenTextBoxValidateHandler(custNoHandler));
            QuarofenTextBox companyTextBox = Get(4, 10, 35, "COMPANY", new QuarofenTextBoxValidateHandler(companyHandler));
            QuarofenTextBox afmTextBox = Get(3, 33, 12, "CUST-AFM", new QuarofenTextBoxValidateHandler(afmHandler));
            // Customer fields are locked during conversion, so a converted document keeps the
            // original customer.
            custNoTextBox.AllowEdit = (state == ModelFormState.Inserting || state == ModelFormState.Editing);
            companyTextBox.AllowEdit = (state == ModelFormState.Inserting || state == ModelFormState.Editing);
            afmTextBox.AllowEdit = (state == ModelFormState.Inserting || state == ModelFormState.Editing);

            QuarofenTextBox dateTextBox = Get(5, 10, 10, "INVDTE", new QuarofenTextBoxValidateHandler(invDateHandler));
            QuarofenTextBox payTermsTextBox = Get(6, 10, 4, "PTERMS", new QuarofenTextBoxValidateHandler(payTermsHandler));
            Show(6, 16, 28, "PTERMS-DESCR", -1, HorizontalAlignment.Left);

            Show(3, 80, 13, "PREV_BAL", 2, HorizontalAlignment.Right);
            Show(4, 80, 15, "CUST-PHONE", -1, HorizontalAlignment.Left);
            Get(5, 80, 30, "DA_APO", -1, HorizontalAlignment.Left, null);
            Get(6, 80, 30, "DA_PROS", -1, HorizontalAlignment.Left, null);
            Get(7, 80, 30, "DA_SKOPOS", -1, HorizontalAlignment.Left, null);
         
            // The grid is bound to the "Lines" list of saleRec and uses the sale lines table for
            // new rows.
            grid = Grid(9, 1, 14, 130, "Lines", gridColumns, database.SaleLines);

            // Appending, editing, moving and deleting rows are all tied to the same three editing
            // states.
            grid.AllowAppend = (state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing || state == ModelFormState.Editing);
            grid.AllowEdit = (state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing || state == ModelFormState.Editing);

            grid.AllowMoveRow = (state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing || state == ModelFormState.Editing);
            grid.AllowDelete = (state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing || state == ModelFormState.Editing);

            // The handlers are attached each time the gets are placed.
            grid.BeforeEdit += new QuarofenGridBeforeEditHandler(grid_BeforeEdit);
            grid.AfterEdit += new QuarofenGridAfterEditHandler(grid_AfterEdit);
            grid.AfterDelete += new QuarofenGridAfterDeleteHandler(grid_AfterDelete);

            grid.ShowRowNumbers = true;

            // The footer boxes are editable and each one recomputes the document discount from
            // what is typed.
            discountTextBox = Get(24, 21, 5, 2, "DISC", new QuarofenTextBoxValidateHandler(totalsDiscHandler));
            // DISCSUM is the total discount amount, including line discounts.
            Get(24, 58, 15, 2, "DISCSUM", new QuarofenTextBoxValidateHandler(totalsDiscAmtHandler));
            // Typing the net value sets the discount through totalsCleanValueHandler.
            Get(24, 105, 15, 2, "SUB-EPSUB-TOTAL", new QuarofenTextBoxValidateHandler(totalsCleanValueHandler));

            Show(25, 11, 15, "TAX-EPTAX-TOTAL", 2, HorizontalAlignment.Right);
            Show(25, 58, 15, "EPSUB-TOTAL", 2, HorizontalAlignment.Right);
            // Typing the final total sets the discount through totalsFinalHandler.
            Get(25, 105, 15, 2, "INVAMT", new QuarofenTextBoxValidateHandler(totalsFinalHandler));
        }

        /// <summary>
        /// Places a read-only version of the same layout, with a read-only grid, for states that
        /// only show the document.
        /// </summary>
        protected override void onDoRecordShows()
        {
            Show(1, 10, 4, "INVCODE", -1, HorizontalAlignment.Left);
            Show(1, 16, 28, "INVCODE-DESCR", -1, HorizontalAlignment.Left);          
            Show(1, 53, 2, "SEIRA", -1, HorizontalAlignment.Left);
            Show(1, 62, 8, "INVNO", 0, HorizontalAlignment.Right);

            commentsButton = Button(1, 74, 3, string.Empty, false, new QuarofenButtonClickHandler(commentsButtonHandler));
            commentsButton.TabStop = false;
            commentsButton.SetIcon(saleRec.Notes.Length > 0
                ? ButtonIcon.PencilWithText
                : ButtonIcon.Pencil);
            
            PopupMenuButton(1, 78, 12, "Επιλογές");

            Show(3, 80, 13, "PREV_BAL", 2, HorizontalAlignment.Right);
            Show(4, 80, 15, "CUST-PHONE", -1, HorizontalAlignment.Left);
            Show(6, 14, 30, "PTERMS-DESCR", -1, HorizontalAlignment.Left);
            Show(3, 10, 10, "CUSTNO", -1, HorizontalAlignment.Left);
            Show(4, 10, 35, "COMPANY", -1, HorizontalAlignment.Left);
            Show(3, 33, 12, "CUST-AFM", -1, HorizontalAlignment.Left);
            Show(5, 10, 10, "INVDTE", -1, HorizontalAlignment.Left);
            Show(6, 10, 4, "PTERMS", -1, HorizontalAlignment.Left);
            Show(6, 16, 28, "PTERMS-DESCR", -1, HorizontalAlignment.Left);
            Show(5, 80, 30, "DA_APO", -1, HorizontalAlignment.Left);
            Show(6, 80, 30, "DA_PROS", -1, HorizontalAlignment.Left);
            Show(7, 80, 30, "DA_SKOPOS", -1, HorizontalAlignment.Left);

            // Same columns as the editable grid, but locked.
            grid = Grid(9, 1, 14, 130, "Lines", gridColumns, database.SaleLines);
            grid.ReadOnly = true;
            grid.ShowRowNumbers = true;

            Show(24, 21, 5, "DISC", 2, HorizontalAlignment.Right);
            Show(24, 58, 15, "DISCSUM", 2, HorizontalAlignment.Right);
            Show(24, 105, 15, "SUB-EPSUB-TOTAL", 2, HorizontalAlignment.Right);

            Show(25, 11, 15, "TAX-EPTAX-TOTAL", 2, HorizontalAlignment.Right);
            Show(25, 58, 15, "EPSUB-TOTAL", 2, HorizontalAlignment.Right);
            Show(25, 105, 15, "INVAMT", 2, HorizontalAlignment.Right);
        }



        /// <summary>
        /// Builds the blank lines: for every item with a BlankCode, a line of that blank item is
        /// kept whose quantity is the sum of the quantities of all lines pointing to it. Blank
        /// lines are then moved to the end, after a separator line.
        /// </summary>
        private void recalculateBlanks()
        {
            ModelList lines = saleRec.RelatedModelList("Lines");

            // Keyed by blank item code, summing line quantities: lines of 6 and 4 for items
            // sharing one blank code give 10.
            Dictionary<string, decimal> blanksFound = new Dictionary<string, decimal>();

            // First phase - detect all blanks required
            foreach (SaleLineRec line in lines)
            {
                ItemRec itemRec = line.RelatedItem;

                if (itemRec == null || itemRec.BlankCode == null || itemRec.BlankCode.Length == 0)
                {
                    continue;
                }

                if (!blanksFound.ContainsKey(itemRec.BlankCode))
                {
                    blanksFound[itemRec.BlankCode] = 0;
                }

                // Negative quantities reduce the sum as well.
                blanksFound[itemRec.BlankCode] += line.Qty;
            }

            // Second phase - verify that all blanks are present and revise quantity
            if (blanksFound.Count > 0)
            {
                // Each needed blank either updates an existing line of that item or gets a new
                // line.
                foreach (string code in blanksFound.Keys)
                {
                    // A blank item already on the document is marked and gets the summed amount,
                    // as a newly added blank line does.
                    SaleLineRec line = (SaleLineRec)lines.FindModelHaving("ITEM", code);

                    if (line != null)
                    {
                        // Mark it...
                        line.IsKeno = true;
                        line.Qty = blanksFound[code];
                    }
                    else
                    {
                        // Add it...
                        ItemRec itemRec = database.Items.LoadRec(code);

                        // A blank code that is not an item stops the whole rebuild, leaving lines
                        // unmoved and totals not recalculated.
                        if (itemRec == null)
                        {
                            Quest.Inform("Ο κωδικός \"" + code + "\" που αναφέρεται ως κενό είδος δεν βρέθηκε", this);
                            return;
                        }

                        // The new line is created from the sale lines table so it has the same
                        // shape as grid rows.
                        line = (SaleLineRec)database.SaleLines.Create();

                        itemRecToSaleLineRec(itemRec, string.Empty, string.Empty, string.Empty, line);                        
                        line.Qty = blanksFound[code];
                        line.IsKeno = true;

                        // The new line is recalculated with the document discount before it joins
                        // the list.
                        line.Recalculate(saleRec.DiscPerCent);
                        lines.Add(line);
                    }
                }

                // Third phase - reposition them at the end, just after the separator, if any
                string useSeparatorCode = (database.CompanySettings.SalesSeparatorItem.Length > 0 ? database.CompanySettings.SalesSeparatorItem : "-");

                // Holds the blank lines while they are taken out of the list, so they can be added
                // back in their original order.
                List<IModel> kenaTemp = new List<IModel>();

                // All separator lines and all blank lines are removed; i-- keeps the index on the
                // next line after each removal.
                for (int i = 0; i < lines.Count; i++)
                {
                    if (((SaleLineRec)lines[i]).Item == useSeparatorCode)
                    {
                        // get rid of it
                        lines.RemoveAt(i);
                        // Stepping back one index keeps the loop from skipping the line that moved
                        // into this position.
                        i--;
                    }
                    else if (((SaleLineRec)lines[i]).IsKeno)
                    {
                        // remove it and remember it for later positioning
                        kenaTemp.Add(lines[i]);

                        lines.RemoveAt(i);
                        i--;
                    }
                }

                // Add the separator first
                if (kenaTemp.Count > 0)
                {
                    // The separator is added only when the separator item exists; the blanks are
                    // appended either way.
                    ItemRec itemRec = database.Items.LoadRec(useSeparatorCode);

                    if (itemRec != null)
                    {
                        SaleLineRec line = (SaleLineRec)database.SaleLines.Create();

                        itemRecToSaleLineRec(itemRec, string.Empty, string.Empty, string.Empty, line);
                        // The separator carries no quantity, so it adds nothing to totals.
                        line.Qty = 0;

                        lines.Add(line);
                    }

                    // Reposition the kena lines
                    for (int i = 0; i < kenaTemp.Count; i++)
                    {
                        lines.Add(kenaTemp[i]);
                    }
                }

                // Totals are rebuilt because blank quantities and new lines change them.
                recalculateTotals();
            }
        }

        /// <summary>
        /// Builds the e-line string of the document from saleRec.GetElineData, adding the issuer
        /// and customer tax numbers, the FHM code, and either the Kaysimo data or the
        /// voided-document data.
        /// </summary>
        private void calculateEline()
        {
            // 20110720 -Eline - Kaysima Elements

            ElineData eline1 = new ElineData();
            string RC = "";
            
            // GetElineData may return null, in which case the e-line is stored empty.
            eline1 = saleRec.GetElineData();

            if (eline1 != null)
            {
                eline1.IssuerAfm = database.CompanySettings.CompanyAfm;
                eline1.PersonAfm = saleRec["CUST-AFM"].ToString();
                // The customer tax number is read from the screen field CUST-AFM.
                eline1.EsdType = getFHMCode(saleRec.InvCode);

                if (checkIsKaysimo(saleRec.InvCode)) // Promithseia kaysimwn
                {
                    // A Kaysimo document has one line, so its code and quantity describe the whole
                    // document.
                    string ik = getKaysimoCode();
                    decimal iq = getKaysimoQty();
                    string iqs = iq.ToString("#####.###");

                    // RC is "R" when a fuel replacement document is set, and empty otherwise.
                    if (saleRec.FuelCode.Trim() != "")
                    { RC = "R"; }

                    // PersonCardNumber is RC, "?", the code, "!" and the quantity with a dot as
                    // decimal mark: item code "A1" with 1500.5 and a fuel document gives
                    // "R?A1!1500.5", whatever the culture's separator.
                    eline1.PersonCardNumber = RC + "?" + ik + "!" + iqs.Replace(",", ".");

                    // The fuel document's type is mapped to its GSIS code; without one, the series
                    // field is left unchanged.
                    string code_new = getGsisCodeFromQuarofenCode(saleRec.FuelCode);

                    if (code_new != "")
                    {
                        string theoriseseries = eline1.TheorisiSeries;

                        // Appends "#code#number#series" of the fuel document to the existing
                        // series text.
                        theoriseseries = theoriseseries + "#" + code_new + "#" + saleRec.FuelNum.ToString().Trim() + "#" + saleRec.FuelSeira;

                        eline1.TheorisiSeries = theoriseseries;
                    }
                }
                else
                {
                    eline1.PersonCardNumber = "";
                    // When the document's GSIS code is "215", the related document's GSIS type,
                    // number and series fill the voided-invoice fields.
                    if (getGsisCodeFromQuarofenCode(saleRec.InvCode) == "215") // pistwtiko timologio
                    {
                        eline1.VoidedInvoiceType = getGsisCodeFromQuarofenCode(saleRec.PoCode);
                        eline1.VoidedInvoiceNumber = saleRec.PoNum;
                        eline1.VoidedInvoiceSeries = getGsisSeriaFromQuarofenCode(saleRec.PoCode);
                    }
                }
            }
            

            // The finished data is rendered to a string by GetEline and stored on the document
            // before the save writes it.
            saleRec.Eline = eline1 == null ? string.Empty : eline1.GetEline();
        }
    }
}
