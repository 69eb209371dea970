/*
 * A Windows Forms editor for purchase documents, with a header bound to purchRec, a grid of
 * purchase lines, footer totals and popups for extra data, markups, comments, lots and serial
 * numbers. Field handlers check each entry, copy vendor and item data into purchRec and its lines,
 * and call recalculateTotals so the shown totals follow every edit. purchRec is the copy being
 * edited, while originalPurchRec is the stored version that onLoadRec reads. updateBg and deleteBg
 * reverse and delete that stored version, and a conversion writes the converted quantities back
 * into it. Saving first recalculates the blank lines, the totals and the eline text, then runs a
 * background step inside a database transaction, then the optional printing and markup popup
 * outside it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using Em.Artabl;
using Em.Artabl.Records;

namespace Em
{
    public partial class PurchForm : StatefulModelForm
    {
        /// <summary>
        /// Source of tables, company settings, flags and license options; every lookup, load and
        /// save in the form goes through it.
        /// </summary>
        EmDatabase database;
        /// <summary>
        /// The document being shown or edited. The header controls, the grid (through its "Lines"
        /// list) and the footer bind to it, and the save callbacks insert it. Display-only keys
        /// such as "INVCODE-DESCR" or "SUB-TOTAL" are also stored on it by index.
        /// </summary>
        PurchRec purchRec;
        /// <summary>
        /// Second copy of the same document, loaded from the database in onLoadRec. updateBg and
        /// deleteBg reverse its posting and delete it, and updateConvertedRec writes the converted
        /// quantities and status back to it. No screen control binds to it.
        /// </summary>
        PurchRec originalPurchRec;
        /// <summary>
        /// Vendor of the document. The header handlers load it, vendRecToPurchRec copies it into
        /// purchRec, and isVendorSelected reads its VendNo before any grid entry is accepted.
        /// </summary>
        VendorRec vendRec;

        /// <summary>
        /// Recreated by onDoRecordGets or onDoRecordShows on each redraw; its CurrentRowNo picks
        /// the line used by the F7, F8, F9 and line-comment actions.
        /// </summary>
        QuarofenGrid grid;
        /// <summary>
        /// Header discount box in the footer, kept so that F6 (focusOnFooter) can move the focus
        /// there.
        /// </summary>
        QuarofenTextBox discountTextBox;
        /// <summary>
        /// Built once in prepareGridColumns and reused by both drawing methods. The first four
        /// columns are always ITEM, DESCRIP, TAXCODE and QTY, which advanceCell relies on when it
        /// skips cells.
        /// </summary>
        QuarofenGridColumnCollection gridColumns;

        /// <summary>
        /// Null until the form is first drawn, so every use checks for null before the icon is
        /// changed.
        /// </summary>
        QuarofenButton commentsButton;

        /// <summary>
        /// Set in onStartConversion from the conversion setup of the chosen target code;
        /// updateConvertedRec deletes the source document only when this is true and the source is
        /// fully converted.
        /// </summary>
        bool originalDelete = false;

        /// <summary>
        /// True once a save callback has called ConvertPricesForDatabase on purchRec. The save
        /// methods reset it before the callback and, on failure, call ConvertPricesForScreen only
        /// when it is true, so the screen prices are turned back only if they were converted.
        /// </summary>
        bool pricesConvertedForDatabase = false;

        /// <summary>
        /// Model bound to the markup popup: ITEM and DESCRIP of the focused row plus the "Lines"
        /// list of markup rows. popupGrid_Navigated writes to it while the popup is open.
        /// </summary>
        IModel popupPrices_Variables;

        public PurchForm( EmDatabase database )
        {
            this.database = database;
            // 25 rows by 130 columns fits the layout of onDrawScreen, which uses rows 1 to 25 and
            // rules 130 wide.
            SetSize( 25, 130 );
            this.Caption = "Κοστολόγηση";

            //### setup all operations
            this.allowConversion = true;
            // Three inherited switches; they are set before drawing and are not read again in this
            // form.
            this.requireF10forReads = true;
            this.validateReadsCancelation = true;

            //### draw the form
            prepareGridColumns();
            // The order matters: the columns built just above must exist before the screen is
            // drawn, because the record-drawing methods hand gridColumns to the grid.
            onDrawScreen();

            //### create objects
            purchRec = (PurchRec) this.database.Purchases.Create();
            // The records must exist before onClearRec, which clears them and fills in the
            // defaults. originalPurchRec stays cleared until a document is loaded.
            originalPurchRec = (PurchRec) this.database.Purchases.Create();
            vendRec = (VendorRec) this.database.Vendors.Create();
            
            onClearRec();
        }

        /// <summary>
        /// Columns are added in display order. Optional columns depend on flags, and some also on a
        /// license option; with ShowDisc2Columns off, for example, DISC is followed directly by
        /// DISCAMT. PRICE, EXTPRICE and FPITEM use the company's price decimal digits, QTY uses 3,
        /// and the percent and discount amount columns use 2. FPITEM and REFERENCE have no
        /// validator.
        /// </summary>
        private void prepareGridColumns()
        {
            gridColumns = new QuarofenGridColumnCollection();
            gridColumns.Add( new QuarofenGridColumn( "ITEM", "Κωδικός", 18, itemCodeValid ) );
            gridColumns.Add( new QuarofenGridColumn( "DESCRIP", "Περιγραφή", 25, itemDescripValid ) );
            gridColumns.Add( new QuarofenGridColumn( "TAXCODE", "ΦΠΑ", 3, itemTaxCodeValid ) );
            gridColumns.Add( new QuarofenGridColumn( "QTY", "Ποσότητα", 12, 3, HorizontalAlignment.Right, itemQtyValid ) );
            gridColumns.Add( new QuarofenGridColumn( "PRICE", "Τιμή", 12, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, itemPriceValid ) );
            gridColumns.Add( new QuarofenGridColumn( "DISC", "Εκπτ%", 7, 2, HorizontalAlignment.Right, itemDiscValid ) );
            if( database.Environment.Flags.IsOn( EmFlags.ShowDisc2Columns ) ) gridColumns.Add( new QuarofenGridColumn( "DISC2", "Εκπτ2%", 7, 2, HorizontalAlignment.Right, itemDisc2Valid ) );
            gridColumns.Add( new QuarofenGridColumn( "DISCAMT", "Ποσό εκπ.", 12, 2, HorizontalAlignment.Right, itemDiscAmtValid ) );
            gridColumns.Add( new QuarofenGridColumn( "EXTPRICE", "Καθαρή αξία", 15, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, itemExtPriceValid ) );
            if( database.Environment.Flags.IsOn( EmFlags.ShowFpaAmountColumn ) ) gridColumns.Add( new QuarofenGridColumn( "FPITEM", "Αξία ΦΠΑ", 12, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, null ) );
            // The warehouse column needs both the ManyWarehouses license option and the
            // ShowWarehouseColumn flag; the dimension and lot columns below likewise need their
            // flag and their license option together.
            if( database.Environment.License.Special_ManyWarehouses && database.Environment.Flags.IsOn( EmFlags.ShowWarehouseColumn ) ) gridColumns.Add( new QuarofenGridColumn( "APXVROS", "Χώρος", 5, itemXvrosValid ) );
            if( database.Environment.Flags.IsOn( EmFlags.ShowDimensionsColumns ) && database.Environment.License.Special_ItemDimensions ) {
                gridColumns.Add( new QuarofenGridColumn( "DIM_COLOR", "Χρώμα", 4, itemDimColorValid ) );
                gridColumns.Add( new QuarofenGridColumn( "DIM_SIZE", "Μέγεθος", 4, itemDimSizeValid ) );
                gridColumns.Add( new QuarofenGridColumn( "DIM_3D", "Δ.3", 4, itemDim3DValid ) );
            }
            if( database.Environment.Flags.IsOn( EmFlags.ShowLotColumns ) && database.Environment.License.Special_ItemLots ) gridColumns.Add( new QuarofenGridColumn( "LOT_ID", "Αρ. Παρτίδας", 18, itemLotValid ) );
            if( database.Environment.Flags.IsOn( EmFlags.ShowRefColumns ) ) gridColumns.Add( new QuarofenGridColumn( "REFERENCE", "Αναφορά", 30, -1, HorizontalAlignment.Left, null ) );
        }

        #region basic operations

        /// <summary>
        /// The model the base form works on is the edited purchRec, not the stored
        /// originalPurchRec.
        /// </summary>
        public override IModel IModel
        {
            get { return purchRec; }
        }

        /// <summary>
        /// Offers the target document types allowed by the current type's conversion setup. With no
        /// related type, or with an empty PaCode, codes and captions are left as they were passed
        /// in.
        /// </summary>
        protected override void onGetConversions( ref string[] codes, ref string[] captions )
        {
            if( purchRec.RelatedInvCode == null ) return;
            if( purchRec.RelatedInvCode.PaCode.Length == 0 ) return;
            ConversionStrategy convStrategy = new ConversionStrategy( database, purchRec.RelatedInvCode.ConversionInfo, Pin.PurchTypes );
            convStrategy.GetConversions( ref codes, ref captions );
        }

        /// <summary>
        /// Turns the loaded document into a new one of type code. The lines keep only the quantity
        /// not yet converted, the old identity moves into the PO_* related-document fields, and a
        /// new number is taken for the target type in the same series.
        /// </summary>
        protected override void onStartConversion( string code, string caption )
        {
            //### build the conversion object (which is based on the conversons setup of the starting document)
            ConversionStrategy convStrategy = new ConversionStrategy( database, purchRec.RelatedInvCode.ConversionInfo, Pin.PurchTypes );
            // Read here while RelatedInvCode still points at the source type, because InvCode is
            // overwritten below with the target code.
            this.originalDelete = convStrategy.GetDeleteOriginal( code );

            //### at conversion time only unconverted quantities will move in the converted
            foreach( IModel line in purchRec.RelatedModelList( "Lines" ) ) {
                // Example: QTY 10 with QTY1 4 gives QTY 6 and QTY1 0; QTY 5 with QTY1 7 gives QTY
                // 0, since Math.Max keeps the result from going negative.
                decimal totalQty = Cv.ToDecimal( line["QTY"] );
                decimal convQty = Cv.ToDecimal( line["QTY1"] );
                decimal nonConvQty = totalQty - convQty;
                line["QTY"] = Math.Max( nonConvQty, 0 );
                line["QTY1"] = 0m;
            }

            //### setup
            purchRec.PoCode = purchRec.InvCode;
            // The PO_* fields must be filled before InvCode, InvSeira and InvNo change, because
            // they carry the source's type, series, number and date into the converted document.
            purchRec.PoSeira = purchRec.InvSeira;
            purchRec.PoNum = purchRec.InvNo;
            purchRec.PoDate = purchRec.InvDate;

            purchRec.InvCode = code;
            purchRec["INVCODE-DESCR"] = caption;
            purchRec.InvSeira = purchRec.InvSeira;
            // The next number per type and series is suggested. The insert still skips numbers already taken.
            purchRec.InvNo = EmLogic.GetNextInvoiceNum( database, Pin.PurchTypes, purchRec.RelatedInvCode, purchRec.InvSeira );
            // PrnFlag 0 makes the converted document count as unprinted, so print asks its
            // first-print question.
            purchRec.PrnFlag = 0;
            // The balance is refreshed from the vendor that was loaded with the source document.
            purchRec.PrevBalance = vendRec.Ypoloipo;
        }

        /// <summary>
        /// Copies the selected vendor into the header: identity, balance, price code, discount, VAT
        /// exemption, payment terms, territory, representative, agency, route, shipping party and
        /// addresses, each code with its looked-up description. After vendRec.Clear the same copies
        /// put the cleared values into the header.
        /// </summary>
        private void vendRecToPurchRec()
        {
            purchRec.VendNo = vendRec.VendNo;
            purchRec.Company = vendRec.Company;
            purchRec["VEND-AFM"] = vendRec.Afm;
            purchRec["VEND-PHONE"] = vendRec.Phone1;
            purchRec.PrevBalance = vendRec.Ypoloipo;
            purchRec.PriceCode = vendRec.PrPlhr;
            purchRec.DiscPerCent = vendRec.Discount;
            purchRec.VatExemption = vendRec.VatExemption;

            //### payment
            purchRec.PayTerms = vendRec.PaymentTerms;
            // The description keys are filled beside each code so that the Show boxes next to them
            // have text without another lookup.
            purchRec["PTERMS-DESCR"] = database.Artabl.PaymentTerms.GetDescription( purchRec.PayTerms );

            purchRec.Territory = vendRec.Territory;
            purchRec.SalesMan = vendRec.Antiprosopos;

            purchRec["SALESMN-DESCR"] = database.Artabl.Antiprosopoi.GetDescription( purchRec.SalesMan );
            purchRec.Praktoreio = vendRec.Praktoreio;
            purchRec["PRAKTOREIO-DESCR"] = database.Artabl.Praktoreia.GetDescription( purchRec.Praktoreio );
            purchRec.Dromologio = vendRec.Dromologio;
            purchRec["DROM-DESCR"] = database.Artabl.Dromologia.GetDescription( purchRec.Dromologio );

            // The shipping party (FOB) defaults to the vendor itself; showExtraData lets the user
            // pick a different vendor for it.
            purchRec.Fob = vendRec.VendNo;
            purchRec["FOB-COMPANY"] = vendRec.Company;
            purchRec["FOB-ADDRESS"] = vendRec.Address1;
            purchRec["FOB-AREA"] = vendRec.Address2;
            purchRec["FOB-CITY"] = vendRec.City;
            purchRec["FOB-ZIP"] = vendRec.Zip;
            purchRec["FOB-AFM"] = vendRec.Afm;
            // DA_APO joins address, city and zip with one space between each, so empty parts leave
            // doubled or trailing spaces. DA_PROS takes the company's own first address line.
            purchRec["DA_APO"] = vendRec.Address1 + " " + vendRec.City + " " + vendRec.Zip;
            purchRec["DA_PROS"] = database.CompanySettings.CompanyAddress1;
            purchRec["DA_SKOPOS"] = "Πώληση";

            // Each existing line gets its tax code recomputed through UpdateInvoiceLineTaxCode
            // with the new vendor and the document type. Changing the vendor after lines are
            // entered can therefore change their VAT, and the totals are recalculated right after.
            foreach( PurchLineRec line in (ModelList) purchRec["Lines"] ) {
                ItemRec itemRec = line.RelatedItem;
                EmLogic.UpdateInvoiceLineTaxCode( false, purchRec, line, purchRec.RelatedInvCode, vendRec, itemRec );
            }

            recalculateTotals();
            // Vendor notes pop up only when the ShowComments flag is on and the notes are not
            // blank after Trim.
            if( database.Environment.Flags.IsOn( EmFlags.ShowComments ) && vendRec.Notes.Trim().Length > 0 ) Quest.Inform( vendRec.Notes, this, "Σχόλιο προμηθευτή" );
        }

        /// <summary>
        /// Fills one line from an item and the chosen dimension codes through
        /// EmLogic.ItemRecToInvoiceLineRec, which also gets the document, its type and vendRec. The
        /// item's notes are then shown under the same rule as vendor notes.
        /// </summary>
        private void itemRecToPurchLineRec( ItemRec itemRec, string dimColorCode, string dimSizeCode, string dim3dCode, IModel invLine )
        {
            EmLogic.ItemRecToInvoiceLineRec( false, purchRec, invLine, purchRec.RelatedInvCode, vendRec, itemRec, dimColorCode, dimSizeCode, dim3dCode );
            if( database.Environment.Flags.IsOn( EmFlags.ShowComments ) && itemRec.Notes.Trim().Length > 0 ) Quest.Inform( itemRec.Notes, this, "Σχόλιο είδους" );
        }

        protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
        {
            // Editing keys work only in Inserting, ConvertEditing and Editing. Viewing keys also work
            // in Showing. Printing works only in Editing or Showing.
            bool state1or4or5 = (state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing || state == ModelFormState.Editing);
            // The three booleans combine states so that each shortcut below tests its allowed
            // states in one expression.
            bool state2 =  (state == ModelFormState.Showing);
            bool state5or2 = (state == ModelFormState.Editing || state == ModelFormState.Showing);
            // Alt+S and Ctrl+Alt+S open comments in any state; the memo methods decide for
            // themselves whether editing is allowed.
            if( keyData == (Keys.S | Keys.Alt) ) { showSxolia(); return true; }
            if( keyData == (Keys.S | Keys.Control | Keys.Alt) ) { showLineSxolia(); return true; }
            if( state1or4or5 && keyData == (Keys.E | Keys.Control) ) { recalculateBlanks(); return true; }
            // F5, F7 and Shift+F7 also work in Showing, so a stored document opened for viewing
            // can still show its extra data and its item and vendor cards.
            if( (state1or4or5 | state2) && keyData == Keys.F5 ) { showExtraData(); return true; }
            if( state1or4or5 && keyData == Keys.F6 ) { focusOnFooter(); return true; }
            if( (state1or4or5 | state2) && keyData == Keys.F7 ) { showEntity(); return true; }
            if( (state1or4or5 | state2) && keyData == (Keys.F7 | Keys.Shift) ) { showPerson(); return true; }
            if( state1or4or5 && keyData == Keys.F8 ) { newLot(); return true; }
            if( (state1or4or5 | state2) && keyData == (Keys.F8 | Keys.Shift) ) { serialNumbers(); return true; }
            if( state1or4or5 && keyData == Keys.F9) { showLastPurch(); return true; }
            // Ctrl+P needs a stored document: Editing or Showing, never Inserting. A handled key
            // returns true, so neither the base form nor the focused control sees it; every other
            // key falls through to base.ProcessCmdKey.
            if( state5or2 && keyData == (Keys.P | Keys.Control) ) { print(); return true; }
            return base.ProcessCmdKey( ref msg, keyData );
        }
        #endregion

        #region header controls validation
        /// <summary>
        /// Refuses any non-empty code that sorts at or after "Ω" by ordinal comparison, the same
        /// limit the lookup filter applies, so deposit-range codes are refused before any lookup.
        /// Empty text is replaced by "?" and passed to the lookup as the search text.
        /// </summary>
        private bool invCodeHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            if( text.Length > 0 && String.CompareOrdinal( text, "Ω" ) >= 0 ) return false; //### where "Ω" is the alphabetically last cap greek character
            if( text.Length == 0 ) text = "?";
            string additionalFilter = "PA_CODE < 'Ω'"; //### this is necessary to avoid deposit type records (which are also located in Artabl table PA). These begin from "ω"
            PurchTypeArtablRec selection = (PurchTypeArtablRec) database.Artabl.PurchTypes.UserLookup( text, additionalFilter, this );
            if( selection == null ) return false;

            // On a pick the box shows the selected code and its description is stored for the Show
            // box beside it.
            text = selection.PaCode;
            purchRec["INVCODE-DESCR"] = selection.PaDescr;

            //### per pinakas 
            purchRec.InvSeira = System.Math.Max( selection.SuggestedSeries, 1 );
            // The series defaults to the type's suggested series, raised to 1 when it is 0 or
            // below; SuggestedSeries 0 gives series 1. The Intrastat transaction type follows the
            // document type.
            purchRec.IntrastatTxnType = selection.IntrastatTxnType;
            return true;
        }

        /// <summary>
        /// Empty text becomes series "1" and is accepted without fetching a new number.
        /// </summary>
        private bool seiraHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            if( text.Length == 0 ) {
                text = "1";
                return true;
            }
            // Values outside 1 to 15 are refused, so "0" and "16" fail. Example: in Inserting,
            // changing the series from 1 to 3 replaces InvNo with the next number for the current
            // type and series 3; in Editing the number stays as it is.
            int seiraNumeric = Cv.ToInteger( text );
            if( seiraNumeric < 1 || seiraNumeric > 15 ) return false;

            //### if we are at New mode, invalidate the suggested number - it may not be valid for the selected combination
            if( state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing ) purchRec.InvNo = EmLogic.GetNextInvoiceNum( database, Pin.PurchTypes, purchRec.RelatedInvCode, seiraNumeric );

            return true;
        }

        /// <summary>
        /// onDoRecordGets lets this box be edited only in Inserting, and the state check here keeps
        /// the same rule.
        /// </summary>
        private bool invNoHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            if( state != ModelFormState.Inserting ) return false;

            // The number is unique per type and series, so without a two-character type there is
            // nothing to check it against; the message is shown and the text is left as typed.
            if( purchRec.InvCode.Length != 2 || purchRec.RelatedInvCode == null ) {
                Quest.Inform( "Πρέπει πρώτα να συμπληρώσετε κωδικό παραστατικού.", this );
                return true;
            }
            int number = Cv.ToInteger( text );
            if( number == 0 ) return false;
            // The key INVCODE plus SEIRA plus INVNO must be free; a stored document with that key
            // refuses the number.
            PrimaryKey ids = new PrimaryKey();
            ids["INVCODE"] = purchRec.InvCode;
            ids["SEIRA"] = purchRec.InvSeira;
            ids["INVNO"] = number;
            if( purchRec.Table.RecExists( ids ) ) {
                Quest.Inform( "Το παραστατικό με αυτόν τον αριθμό υπάρχει ήδη.", this );
                return false;
            }
            // Example: the next free number is 57. Typing 57 passes silently, typing 60 asks for
            // confirmation, and typing 1 passes without asking, because only numbers above 1 are
            // compared with the suggestion.
            if( number > 1 ) { //### δηλαδη εχουμε καταχωρησει ''μικτο''
                int suggestedNumber = EmLogic.GetNextInvoiceNum( database, Pin.PurchTypes, purchRec.RelatedInvCode, purchRec.InvSeira );
                if( number != suggestedNumber ) {
                    if( !Quest.Confirm( "Ο αριθμός θα έπρεπε να είναι " + suggestedNumber + "\r\n\r\nΕίστε σίγουρος;", this ) ) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Empty text detaches the vendor: vendRec is cleared and the cleared values are copied
        /// into the header. Text equal to the current VendNo is accepted without a search, so
        /// tabbing through the box neither reloads the vendor nor resets the header fields.
        /// </summary>
        private bool vendNoHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            if( text.Length == 0 ) {
                vendRec.Clear();
                vendRecToPurchRec();
                return true;
            }
            if( text != purchRec.VendNo ) {
                // SearchingFor returns the key of the picked vendor, or null when nothing is
                // picked, which refuses the text.
                PrimaryKey ids = SearchStrategy.SearchingFor( vendRec.Table, "VENDNO", text, this );
                if( ids == null ) return false;
                vendRec.LoadRec( ids );
                // A blocked vendor is refused and vendRec is cleared, so isVendorSelected stops
                // grid entry until another vendor is chosen.
                if( QuarofenStr.Yes( vendRec.Blocked ) ) {
                    Quest.Inform( "Ο προμηθευτής είναι μπλοκαρισμένος", this );
                    vendRec.Clear();
                    return false;
                }
                //### ok, we are accepting the change
                vendRecToPurchRec();
                //### very important: make visible in control. 
                text = vendRec.VendNo;
            }
            // On acceptance the box shows the stored VendNo rather than the search text.
            return true;
        }

        /// <summary>
        /// A company name is searched only while no vendor code is set; once VENDNO has a value,
        /// any company text is accepted unchanged. Otherwise the search and the blocked check run
        /// as in vendNoHandler, and the box then shows the stored company.
        /// </summary>
        private bool companyHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            if( text.Length == 0 ) {
                vendRec.Clear();
                vendRecToPurchRec();
                return true;
            }
            if( purchRec.VendNo.Length > 0 ) return true;
            PrimaryKey ids = SearchStrategy.SearchingFor( vendRec.Table, "COMPANY", text, this );
            if( ids == null ) return false;

            vendRec.LoadRec( ids );
            if( QuarofenStr.Yes( vendRec.Blocked ) ) {
                Quest.Inform( "Ο προμηθευτής είναι μπλοκαρισμένος", this );
                vendRec.Clear();
                return false;
            }
            //### ok, we are accepting the change
            vendRecToPurchRec();
            //### very important: make visible in control. 
            text = vendRec.Company;
            return true;
        }

        /// <summary>
        /// Same pattern on the vendor's AFM: empty text and an already chosen vendor both skip the
        /// search. Unlike the other two vendor boxes, empty text here does not clear the vendor.
        /// </summary>
        private bool afmHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            if( text.Length == 0 ) return true;
            if( purchRec.VendNo.Length > 0 ) return true;
            PrimaryKey ids = SearchStrategy.SearchingFor( vendRec.Table, "AFM", text, this );
            if( ids == null ) return false;
            vendRec.LoadRec( ids );

            if( QuarofenStr.Yes( vendRec.Blocked ) ) {
                Quest.Inform( "Ο προμηθευτής είναι μπλοκαρισμένος", this );
                vendRec.Clear();
                return false;
            }
            vendRecToPurchRec();
            text = vendRec.Afm;
            return true;
        }

        /// <summary>
        /// Dates equal to DateTime.MinValue are refused. Dates after the license expiry are refused
        /// with a message. Dates outside the working year are refused unless the document type is
        /// an offer or an order.
        /// </summary>
        private bool invDateHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            DateTime date = Cv.ToDateTime( text );
            if( date == DateTime.MinValue ) return false;
            if( date > database.Environment.License.Expires ) {
                Quest.Inform( "Η Άδεια Χρήσης επιτρέπει εγγραφές έως τις " + Cv.ToString( database.Environment.License.Expires ), this );
                return false;
            }
            if( !database.Year.Contains( date ) ) {
                if( !purchRec.RelatedInvCode.IsOffer && !purchRec.RelatedInvCode.IsOrder ) {
                    Quest.Inform( "Ημερομηνία εκτός χρήσης", this );
                    return false;
                }
            }
            // These are warnings only, shown only when the date differs from the current one: a
            // later day warns of a future date, an earlier day of a past date, and the date is
            // still accepted.
            if( date.Date != purchRec.InvDate.Date ) {
                if( date.Date > DateTime.Today ) Quest.Inform( "Προσοχή! Μελλοντική ημερομηνία", this );
                else if( date.Date < DateTime.Today ) Quest.Inform( "Προσοχή! Η ημερομηνία έχει παρέλθει", this );
            }
            // CheckMyfDate gets the accepted date, the database and the form, and its result is
            // not used here.
            EmLogic.CheckMyfDate( date, database, this );
            // The Intrastat date is set only while it is still DateTime.MinValue, so later changes
            // of the document date keep the first one.
            if( purchRec.IntrastatDate == DateTime.MinValue ) purchRec.IntrastatDate = date;
            text = Cv.ToString( date );
            return true;
        }

        /// <summary>
        /// An empty code is refused. Otherwise the lookup checks the code and writes its
        /// description to PTERMS-DESCR.
        /// </summary>
        private bool payTermsHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            if( text.Length == 0 ) return false;
            return database.Artabl.PaymentTerms.UserLookupValidate( ref text, purchRec, "PTERMS-DESCR", false, this );
        }

        /// <summary>
        /// Runs only when the box was changed, so tabbing through keeps the stored percent. Accepts
        /// 0 up to but not including 100: 99.99 passes and 100 is refused. Focus returns to the
        /// grid after the totals are refreshed.
        /// </summary>
        private bool totalsDiscHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            if( !sender.Modified ) return true;
            decimal discPerCent = Cv.ToDecimal( text );
            if( discPerCent < 0 || discPerCent >= 100 ) return false;
            purchRec.DiscPerCent = discPerCent;
            recalculateTotals();
            text = Cv.ToString( discPerCent );
            grid.Focus();
            return true;
        }

        /// <summary>
        /// Runs only on a change. The typed amount is the total discount wanted over all lines.
        /// </summary>
        private bool totalsDiscAmtHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            if( !sender.Modified ) return true;

            //### discAmt is the target value
            decimal discAmt = Cv.ToDecimal( text );
            // Negative amounts are refused; get_DiscountPercent_BasedOn_DiscountAmount turns the
            // rest into the header percent and returns -1 when the amount is below the discounts
            // already in the lines.
            if( discAmt < 0 ) return false;

            decimal discPerCent = get_DiscountPercent_BasedOn_DiscountAmount( discAmt );
            if( discPerCent == -1 ) return false;

            purchRec.DiscPerCent = discPerCent;
            recalculateTotals();
            text = Cv.ToString( discAmt );
            grid.Focus();
            return true;
        }

        /// <summary>
        /// Runs only on a change. A negative value is refused, and
        /// get_DiscountPercent_BasedOn_CleanAmount turns the typed net value into a header percent,
        /// with -1 meaning that the value exceeded the discounted line sum.
        /// </summary>
        private bool totalsCleanValueHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            if( !sender.Modified ) return true;
            decimal cleanAmount = Cv.ToDecimal( text );
            if( cleanAmount < 0 ) return false;
 
            decimal discPerCent = get_DiscountPercent_BasedOn_CleanAmount( cleanAmount );
            if( discPerCent == -1 ) return false;

            purchRec.DiscPerCent = discPerCent;
            recalculateTotals();
            text = Cv.ToString( cleanAmount );
            grid.Focus();
            return true;
        }
        
        /// <summary>
        /// Solves the header percent from the invoice amount wanted: the totals are first
        /// recomputed with no header discount, and then percent = (1 - target / amount) * 100.
        /// </summary>
        private bool totalsFinalHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        { 
            if( !sender.Modified ) return true;
            decimal finalAmount = Cv.ToDecimal( text );
            if( finalAmount < 0 ) return false;
            purchRec.DiscPerCent = 0; //### clear any dscount
            recalculateTotals();
            //### inverse how discPerCent is derived from finalvalue
            //### in fact we are doing here a gross, approximate overestimation using just algebra
            decimal ratio = ( purchRec.InvoiceAmount == 0 ) ? 0 : finalAmount / purchRec.InvoiceAmount;
            // Example: an amount of 124 with no discount and a target of 100 give a ratio of about
            // 0.8065 and a percent of about 19.35, and the totals are recalculated with that
            // percent.
            purchRec.DiscPerCent = (1 - ratio) * 100;
            recalculateTotals();
            text = Cv.ToString( finalAmount );
            grid.Focus();
            return true;
        }

        /// <summary>
        /// Every grid validator first requires a vendor, because the line helpers here get vendRec.
        /// An empty code is refused. The popup search returns the chosen code and up to three
        /// dimension codes, and these are copied into the line together with the item.
        /// </summary>
        private bool itemCodeValid( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            PurchLineRec lineRec = (PurchLineRec) boundObj;
            if( !isVendorSelected() ) return false;
            if( text.Length == 0 ) return false;  //### empty items are not allowed

            var strategy = new ItemCodeSearchStrategy( this.database );
            string selectedCode = "";
            string selectedDimColor = "";
            string selectedDimSize = "";
            string selectedDim3D = "";
            if( !strategy.SearchWithPopup( text, ref selectedCode, ref selectedDimColor, ref selectedDimSize, ref selectedDim3D, this ) ) return false;

            ItemRec itemRec = database.Items.LoadRec( selectedCode );
            // The code returned by the popup is loaded again; a missing item is reported by its
            // code and a blocked item is refused.
            if( itemRec == null ) { Quest.Inform( "Το είδος '" + selectedCode + "' δεν βρέθηκε", this ); return false; }
            if( QuarofenStr.Yes( itemRec.Blocked ) ) { Quest.Inform( "Το είδος είναι μπλοκαρισμένο", this ); return false; }

            itemRecToPurchLineRec( itemRec, selectedDimColor, selectedDimSize, selectedDim3D, lineRec );
            text = itemRec.Item;
            recalculateTotals();
            return true;
        }

        /// <summary>
        /// Searches only when the text begins or ends with "?"; any other text is kept as a free
        /// description and the line keeps its item. A search fills the line without dimension
        /// codes.
        /// </summary>
        private bool itemDescripValid( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            PurchLineRec lineRec = (PurchLineRec) boundObj;
            if( !isVendorSelected() ) return false;

            if( text.Length > 0 ) {
                if( text.StartsWith( "?" ) || text.EndsWith( "?" ) ) {
                    //### startsWith is used to minimize users typing
                    //### endsWith provides the option to use a star to stream a (400 records long) list
                    PrimaryKey ids = SearchStrategy.SearchingFor( database.Items, "DESCRIP", text, this );
                    // A cancelled search, or an item key that does not load, refuses the text.
                    if( ids == null ) return false;
                    ItemRec itemRec = (ItemRec) database.Items.LoadRec( ids );
                    if( itemRec == null ) return false;
                    if( QuarofenStr.Yes( itemRec.Blocked ) ) { Quest.Inform( "Το είδος είναι μπλοκαρισμένο", this ); return false; }

                    itemRecToPurchLineRec( itemRec, "", "", "", lineRec );
                    text = itemRec.Descrip;
                    return true; //### text has been modified. return true ensures accobying code is executed
                }
            }
            //### user has not started wild searching, so the client system uses description as an external id
            //### in this case we dont search. advancing is the item code
            recalculateTotals();
            return true;
        }

        private bool itemTaxCodeValid( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            PurchLineRec lineRec = (PurchLineRec) boundObj;

            if( !isVendorSelected() ) return false;
            if( text.Length == 0 ) return false;

            //### zero-padding of Artabl PA-01..PA-08
            string lookupText = text;
            // Example: typing "3" looks up "03", while "12" is looked up as typed.
            if( lookupText.Length == 1 ) lookupText = "0" + lookupText;

            //### we lookup the VAT category code in the 01..08 FpaCat Artabl range.
            ArtablRec selection = (ArtablRec) database.Artabl.FpaCategories.UserLookup( lookupText, this );
            if( selection == null ) return false;

            //### but we store the unpadded code
            string fpaCatCode = selection.PaCode;
            // Example: a selection of "03" is stored and shown as "3", while "12" is kept as
            // returned.
            if( fpaCatCode.Length > 1 && fpaCatCode.StartsWith( "0" ) ) fpaCatCode = fpaCatCode.Substring( 1, 1 );
            lineRec.TaxCode = fpaCatCode;

            //### fill the control with the unpadded code
            text = fpaCatCode;

            //### grid reads and displays from the above
            recalculateTotals();
            return true;
        }

        /// <summary>
        /// A vendor must be set; no range check is made on the quantity before it is stored on the
        /// line.
        /// </summary>
        private bool itemQtyValid( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            PurchLineRec lineRec = (PurchLineRec) boundObj;

            if( !isVendorSelected() ) return false;

            decimal qty = Cv.ToDecimal( text );
            lineRec.Qty = qty;
            text = Cv.ToString( qty );

            //### Entity development for Recipies is unlikely but it is purely accessible from Grid (others may use Sales).
            if( database.Environment.License.Special_Recipes ) {
                // With the recipes license, CheckForCookedItem gets the document, the line, its
                // row number, the vendor and the quantity. An exception from it is shown in a
                // message and the quantity stays accepted.
                try {
                    if( EmLogic.CheckForCookedItem( false, purchRec, lineRec, grid.CurrentRowNo, vendRec, qty, this ) ) recalculateTotals();
                }
                catch( Exception ex ) {
                    Quest.Inform( "Παρουσιάστηκε σφάλμα κατά την ανάπτυξη του σύνθετου είδους:\r\n" + ex.Message, this );
                }
            }
            recalculateTotals();
            return true;
        }

        /// <summary>
        /// Stores the typed price on the line with no range check and refreshes the totals.
        /// </summary>
        private bool itemPriceValid( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            PurchLineRec lineRec = (PurchLineRec) boundObj;
            if( !isVendorSelected() ) return false;

            decimal price = Cv.ToDecimal( text );
            lineRec.Price = price;
            text = Cv.ToString( price );
            recalculateTotals();
            return true;
        }

        /// <summary>
        /// Line discounts accept 0 to 100 inclusive, unlike the header discount, which refuses 100.
        /// </summary>
        private bool itemDiscValid( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            PurchLineRec lineRec = (PurchLineRec) boundObj;
            if( !isVendorSelected() ) return false;

            decimal disc = Cv.ToDecimal( text );
            if( disc < 0 || disc > 100 ) return false;
            lineRec.Disc = disc;
            text = Cv.ToString( disc );
            recalculateTotals();
            return true;
        }

        /// <summary>
        /// Same range and flow as DISC, for the second line discount shown only with
        /// ShowDisc2Columns.
        /// </summary>
        private bool itemDisc2Valid( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            PurchLineRec lineRec = (PurchLineRec) boundObj;
            if( !isVendorSelected() ) return false;

            decimal disc2 = Cv.ToDecimal( text );
            if( disc2 < 0 || disc2 > 100 ) return false;
            lineRec.Disc2 = disc2;
            text = Cv.ToString( disc2 );
            recalculateTotals();
            return true;
        }

        /// <summary>
        /// Turns a discount amount into the line percent. The base is ApplyDiscount(Qty * Price,
        /// header percent), and Disc = 100 * amount / base. Disc2 is reset to 0, so only the first
        /// percent carries the amount.
        /// </summary>
        private bool itemDiscAmtValid( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            PurchLineRec lineRec = (PurchLineRec) boundObj;
            if( !isVendorSelected() ) return false;

            decimal discAmt = Cv.ToDecimal( text );
            if( discAmt < 0 ) return false;
            lineRec.DiscAmt = discAmt;
            text = Cv.ToString( discAmt );

            decimal beforeDisc = QuarofenMath.ApplyDiscount( lineRec.Qty * lineRec.Price, purchRec.DiscPerCent );
            // A zero base, from a missing price or quantity, is refused before the division.
            // Example: a base of 50 and an amount of 5 give Disc 10.
            if( beforeDisc == 0 ) { Quest.Inform( "Δώστε πρώτα την τιμή του είδους", this ); return false; }

            decimal discPerCent = 100 * ( discAmt / beforeDisc );
            lineRec.Disc = discPerCent;
            lineRec.Disc2 = 0;
            recalculateTotals();
            return true;
        }

        /// <summary>
        /// Works the unit price back from a wanted net value: the header discount is taken out with
        /// UnapplyDiscount, the result is divided by Qty, and all line discounts are set to zero.
        /// </summary>
        private bool itemExtPriceValid( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            PurchLineRec lineRec = (PurchLineRec) boundObj;
            if( !isVendorSelected() ) return false;

            decimal extPrice = Cv.ToDecimal( text );
            // A zero quantity is refused before the division. Example: if UnapplyDiscount returns
            // 120 and Qty is 4, Price becomes 30.
            if( lineRec.Qty == 0 ) { Quest.Inform( "Δώστε πρώτα ποσότητα στο είδος", this ); return false; }
            decimal beforeDisc = QuarofenMath.UnapplyDiscount( extPrice, purchRec.DiscPerCent );
            lineRec.Price = beforeDisc / lineRec.Qty;
            lineRec.Disc = 0;
            lineRec.Disc2 = 0;
            lineRec.DiscAmt = 0;
            lineRec.ExtPrice = extPrice; //### enforce this value
            recalculateTotals();
            return true;
        }

        /// <summary>
        /// Checked against the warehouse table; no description key is filled, so String.Empty is
        /// passed for it.
        /// </summary>
        private bool itemXvrosValid( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            PurchLineRec lineRec = (PurchLineRec) boundObj;
            if( !isVendorSelected() ) return false;
            return database.Artabl.Warehouses.UserLookupValidate( ref text, lineRec, String.Empty, false, this );
        }

        /// <summary>
        /// An empty lot is accepted. Otherwise the search covers only lots of the line's item,
        /// through a filter built with the driver's string formatting, and the box then shows the
        /// LotId that was found.
        /// </summary>
        private bool itemLotValid( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            PurchLineRec lineRec = (PurchLineRec) boundObj;
            if( !isVendorSelected() ) return false;
            if( text.Length == 0 ) return true; //ok, empty is accepted, store ""

            string filter = "ITEM = " + database.Driver.FormatString( lineRec.Item );
            PrimaryKey ids = SearchStrategy.SearchingFor( database.ItemLots, "LOT_ID", text, filter, this );
            if( ids == null ) return false; //### we may want to hint user to look for lot using F10
            ItemLotRec lotRec = (ItemLotRec) database.ItemLots.LoadRec( ids );
            text = lotRec.LotId;
            return true;
        }

        /// <summary>
        /// The three dimension validators differ only in the index passed to
        /// ValidateItemDimensionEntry: 1 for color, 2 for size and 3 for the third dimension.
        /// </summary>
        private bool itemDimColorValid( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            PurchLineRec lineRec = (PurchLineRec) boundObj;
            if( !isVendorSelected() ) return false;
            return EmLogic.ValidateItemDimensionEntry( database, lineRec.Item, 1, ref text, ownerForm );
        }

        private bool itemDimSizeValid( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            PurchLineRec lineRec = (PurchLineRec) boundObj;
            if( !isVendorSelected() ) return false;
            return EmLogic.ValidateItemDimensionEntry( database, lineRec.Item, 2, ref text, ownerForm );
        }

        private bool itemDim3DValid( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            PurchLineRec lineRec = (PurchLineRec) boundObj;
            if( !isVendorSelected() ) return false;
            return EmLogic.ValidateItemDimensionEntry( database, lineRec.Item, 3, ref text, ownerForm );
        }

        /// <summary>
        /// Returning false stops the edit. Only the FPITEM column is locked, and that column exists
        /// only when ShowFpaAmountColumn is on.
        /// </summary>
        private bool grid_BeforeEdit( QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, Form ownerForm )
        {
            //### prevent editing of fpaitem column. The user should calculate it (using popup) if required
            if( sender.Columns[sender.CurrentColNo].AttributeName == "FPITEM" ) return false;
            return true;
        }

        /// <summary>
        /// Refreshes the totals after every cell edit, then moves the cursor by the exit mode: Down
        /// and Up move one row, Default goes through advanceCell, and any other mode leaves the
        /// cursor in place.
        /// </summary>
        private bool grid_AfterEdit( QuarofenGrid sender, object rowModel, QuarofenControlExitMode exitMode, Form ownerForm )
        {
            recalculateTotals();

            if( exitMode == QuarofenControlExitMode.Down) sender.GoDown( 1 );
            else if( exitMode == QuarofenControlExitMode.Up ) sender.GoUp( 1 );
            else if( exitMode == QuarofenControlExitMode.Default ) advanceCell( sender, (IModel) rowModel );
            return true;
        }

        /// <summary>
        /// Removing a row changes the line set, so the totals are computed again.
        /// </summary>
        private bool grid_AfterDelete( QuarofenGrid sender, Form ownerForm )
        {
            recalculateTotals();
            return true;
        }

        //### Επιπλέον στοιχεία
        private void showExtraData()
        {
            // Intrastat fields are locked in Showing, DeleteViewing and ConvertViewing. The other popup
            // fields are locked only in Showing.
            bool readTime = state == ModelFormState.Showing || state == ModelFormState.DeleteViewing || state == ModelFormState.ConvertViewing;
            // Builds and shows the extra-data popup bound to purchRec: billing vendor, shipping
            // party, totals mode, price and route codes, related documents, Intrastat, comments
            // and custom fields. In Showing the sections switch to Show boxes, while the Intrastat
            // boxes stay Get boxes and are made read-only through readTime. On OK the four
            // related-document boxes are joined back into SxetikaParastatika.
            QuarofenForm form = new QuarofenForm();
            form.SetSize( 27, 130 );
            form.Text = "Επιπλέον Στοιχεία";

            int col2 = 48;

            form.Say( 2, 1, "Κωδικός" );
            form.Say( 3, 1, "Επωνυμία" );
            form.Say( 4, 1, "Διεύθυνση" );
            form.Say( 5, 1, "Περιοχή" );
            form.Say( 6, 1, "Πόλη/TK" );
            form.Say( 7, 1, "ΑΦΜ" );
            form.Say( 1, 15, 20, "Χρέωση", true );
            form.Show( 2, 15, 10, "VENDNO" );
            form.Show( 3, 15, 30, "COMPANY" );
            form.Show( 4, 15, 30, "SELL-ADDRESS" );
            form.Show( 5, 15, 30, "SELL-AREA" );
            form.Show( 6, 15, 20, "SELL-CITY" );
            form.Show( 6, 15 + 22, 5, "SELL-ZIP" );
            form.Show( 7, 15, 12, "SELL-AFM" );
            // The billing block copies the vendor's address and AFM into the SELL-* fields each
            // time the popup opens, so they follow the current vendRec.
            if( vendRec == null ) {
                purchRec["SELL-ADDRESS"] = "";
                purchRec["SELL-AREA"] = "";
                purchRec["SELL-CITY"] = "";
                purchRec["SELL-ZIP"] = "";
                purchRec["SELL-AFM"] = "";
            } else {
                purchRec["SELL-ADDRESS"] = vendRec.Address1;
                purchRec["SELL-AREA"] = vendRec.Address2;
                purchRec["SELL-CITY"] = vendRec.City;
                purchRec["SELL-ZIP"] = vendRec.Zip;
                purchRec["SELL-AFM"] = vendRec.Afm;
            }
            VendorRec fobRec = null;
            // The shipping party is reloaded by code each time. When FOB is empty or not found,
            // its fields are blanked and DA_APO falls back to the billing vendor's address;
            // otherwise DA_APO takes the shipping party's address.
            if( purchRec.Fob.Trim().Length > 0 ) fobRec = database.Vendors.LoadRec( purchRec.Fob );
            if( fobRec == null ) {
                purchRec["FOB-COMPANY"] = "";
                purchRec["FOB-ADDRESS"] = "";
                purchRec["FOB-AREA"] = "";
                purchRec["FOB-CITY"] = "";
                purchRec["FOB-ZIP"] = "";
                purchRec["FOB-AFM"] = "";
                purchRec["DA_APO"] = vendRec.Address1 + " " + vendRec.City + " " + vendRec.Zip;
            } else {
                purchRec["FOB-COMPANY"] = fobRec.Company;
                purchRec["FOB-ADDRESS"] = fobRec.Address1;
                purchRec["FOB-AREA"] = fobRec.Address2;
                purchRec["FOB-CITY"] = fobRec.City;
                purchRec["FOB-ZIP"] = fobRec.Zip;
                purchRec["FOB-AFM"] = fobRec.Afm;
                purchRec["DA_APO"] = fobRec.Address1 + " " + fobRec.City + " " + fobRec.Zip;
            }

            form.Say( 1, col2, 20, "Αποστολή", true );
            //### the following means "users may change the shipping vendor unless the record is being read"
            if( state == ModelFormState.Showing ) {
                // In Showing the shipping party is display-only; in every other state it can be
                // changed by code, company or AFM, and the company and AFM boxes search only while
                // FOB is empty.
                form.Show( 2, col2, 10, "FOB" );
                form.Show( 3, col2, 30, "FOB-COMPANY" );
                form.Show( 7, col2, 15, "FOB-AFM" );
            } else {
                form.Get( 2, col2, 10, "FOB", vendorPopup_FobVendNoHandler );
                form.Get( 3, col2, 30, "FOB-COMPANY", vendorPopup_FobCompanyHandler );
                form.Get( 7, col2, 15, "FOB-AFM", vendorPopup_FobAfmHandler );
            }
            form.Show( 4, col2, 30, "FOB-ADDRESS" );
            form.Show( 5, col2, 30, "FOB-AREA" );
            form.Show( 6, col2, 20, "FOB-CITY" );
            form.Show( 6, col2 + 22, 5, "FOB-ZIP" );

            //### THIS IS THE IMPORTANT ONE
            form.CheckBox( 1, 85, "MANUAL_TOTALS", "Υπολογισμός συνόλων από χρήστη", true ).Enabled = (state == ModelFormState.Inserting || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing);

            // The MANUAL_TOTALS checkbox above can be changed only in Inserting, Editing and
            // ConvertEditing; the save methods open the manual totals window when it is set.
            form.Line( 8, 1, 130 );
            form.Say( 9, 1, "Ζώνη τιμών" );
            form.Say( 10, 1, "Δρομολόγιο" );
            form.Say( 11, 1, "Μετφ. μέσον" );
            form.Say( 12, 1, "Πρακτορείο" );
            form.Say( 13, 1, "Αντιπρόσωπος" );
            form.Say( 14, 1, "Ημ/νία εκτέλ." );
            form.Say( 15, 1, "Απαλλαγή ΦΠΑ" );
            if( state == ModelFormState.Showing ) {
                form.Show( 9, 15, 1, "PRICECODE" );
                form.Show( 10, 15, 4, "DROM" );
                form.Show( 11, 15, 4, "SHIPVIA" );
                form.Show( 12, 15, 4, "PRAKTOREIO" );
                form.Show( 13, 15, 4, "SALESMN" );
                form.Show( 14, 15, 10, "ORDATE" );
                form.Show( 15, 15, 10, "VAT_EXEMPTION" );
            } else {
                form.Get( 9, 15, 1, "PRICECODE", vendorPopup_PriceCodeHandler );
                form.Get( 10, 15, 4, "DROM", vendorPopup_DromHandler );
                form.Get( 11, 15, 4, "SHIPVIA", vendorPopup_ShipViaHandler );
                form.Get( 12, 15, 4, "PRAKTOREIO", vendorPopup_PraktoreioHandler );
                form.Get( 13, 15, 4, "SALESMN", vendorPopup_SalesManHandler );
                form.Get( 14, 15, 10, "ORDATE" );
                form.Get( 15, 15, 10, "VAT_EXEMPTION" );
            }
            form.Show( 10, 21, 22, "DROM-DESCR" );
            form.Show( 11, 21, 22, "SHIPVIA-DESCR" );
            form.Show( 12, 21, 22, "PRAKTOREIO-DESCR" );
            form.Show( 13, 21, 22, "SALESMN-DESCR" );
            // Descriptions are refreshed from the stored codes before the popup shows, so the text
            // beside each code matches it.
            purchRec["DROM-DESCR"] = database.Artabl.Dromologia.GetDescription( purchRec.Dromologio );
            purchRec["PTERMS-DESCR"] = database.Artabl.PaymentTerms.GetDescription( purchRec.PayTerms );
            purchRec["SHIPVIA-DESCR"] = database.Artabl.ShippingMeans.GetDescription( purchRec.ShipVia );
            purchRec["PRAKTOREIO-DESCR"] = database.Artabl.Praktoreia.GetDescription( purchRec.Praktoreio );
            purchRec["SALESMN-DESCR"] = database.Artabl.Salesmen.GetDescription( purchRec.SalesMan );

            form.Say( 9, 48, "Σχετικό παραστατικό" );
            form.Say( 9, 73, "Σρ" );
            form.Say( 9, 77, "Αριθμός" );
            form.Say( 9, 87, "Ημ/νία" );
            if( state == ModelFormState.Showing ) {
                form.Show( 10, 48, 4, "PO_CODE" );
                form.Show( 10, 54, 17, "PO_CODE-DESCR" );
                form.Show( 10, 73, 2, "PO_SEIRA" );
                form.Show( 10, 77, 8, "PO_NUM" );
                form.Show( 10, 87, 10, "PO_DATE" );
            } else {
                form.Get( 10, 48, 4, "PO_CODE", vendorPopup_PoCodeHandler );
                form.Show( 10, 54, 17, "PO_CODE-DESCR" );
                form.Get( 10, 73, 2, "PO_SEIRA" );
                form.Get( 10, 77, 8, "PO_NUM" );
                form.Get( 10, 87, 10, "PO_DATE" );
            }
            // The related-document description is looked up for PO_CODE, which onStartConversion
            // may have filled with the source type.
            purchRec["PO_CODE-DESCR"] = database.Artabl.PurchTypes.GetDescription( purchRec.PoCode );

            form.Say( 11, 48, "Σχετικά παραστατικά" );
            // The text is split into four 40-character pieces, one per box. A 55-character text
            // fills SX_PAR_1 with characters 0 to 39 and SX_PAR_2 with 40 to 54; the boxes hold
            // 160 characters in all.
            purchRec["SX_PAR_1"] = QuarofenStr.SubStr( purchRec.SxetikaParastatika, 0, 40 );
            purchRec["SX_PAR_2"] = QuarofenStr.SubStr( purchRec.SxetikaParastatika, 40, 40 );
            purchRec["SX_PAR_3"] = QuarofenStr.SubStr( purchRec.SxetikaParastatika, 80, 40 );
            purchRec["SX_PAR_4"] = QuarofenStr.SubStr( purchRec.SxetikaParastatika, 120, 40 );
            if( state == ModelFormState.Showing ) {
                form.Show( 12, 48, 40, "SX_PAR_1" );
                form.Show( 13, 48, 40, "SX_PAR_2" );
                form.Show( 14, 48, 40, "SX_PAR_3" );
                form.Show( 15, 48, 40, "SX_PAR_4" );
            } else {
                form.Get( 12, 48, 40, "SX_PAR_1" );
                form.Get( 13, 48, 40, "SX_PAR_2" );
                form.Get( 14, 48, 40, "SX_PAR_3" );
                form.Get( 15, 48, 40, "SX_PAR_4" );
            }

            form.Say( 9, 100, 10, "Intrastat", true );
            form.Say( 10, 100, "Κωδ. Κίνησης" );
            form.Say( 11, 100, "Κωδ. Μεταφοράς" );
            form.Say( 12, 100, "Ημ/νία" );
            form.Say( 13, 100, "Εξοδα" );
            form.Say( 14, 100, "Στατιστική αξία" );
            QuarofenTextBox intrastatTxnType = form.Get( 10, 115, 2, "INTRASTAT_TXN_TYPE" );
            QuarofenTextBox intrastatTransferType = form.Get( 11, 115, 1, "INTRASTAT_TRANSFER_TYPE" ); //ο κωδικός στο αρχείο διαφέρει
            QuarofenTextBox intrastatDate = form.Get( 12, 115, 10, "INTRASTAT_DATE" );
            QuarofenTextBox intrastatExpenses = form.Get( 13, 115, 12, 2, "INTRASTAT_EXPENSES", null ); //τα τροχαία
            QuarofenTextBox intrastatStatisticValue = form.Get( 14, 115, 12, 2, "INTRASTAT_STATISTIC_VALUE", null );
            // Get returns the boxes so that ReadOnly can be set on each of them, instead of
            // switching between Show and Get as the other sections do.
            intrastatTxnType.ReadOnly = readTime;
            intrastatTransferType.ReadOnly = readTime;
            intrastatDate.ReadOnly = readTime;
            intrastatExpenses.ReadOnly = readTime;
            intrastatStatisticValue.ReadOnly = readTime;

            form.Line( 16, 1, 130 );
            form.Say( 17, 1, "Σχόλιο" );
            form.Say( 18, 1, "Γραμμή 1" );
            form.Say( 19, 1, "Γραμμή 2" );
            form.Say( 20, 1, "Γραμμή 3" );
            form.Say( 21, 1, "Γραμμή 4" );
            if( state == ModelFormState.Showing ) {
                form.Show( 17, 15, 10, "COMMENT-CODE" );
                form.Show( 18, 15, 68, "COMMENT1" );
                form.Show( 19, 15, 68, "COMMENT2" );
                form.Show( 20, 15, 68, "COMMENT3" );
                form.Show( 21, 15, 68, "COMMENT4" );
            } else {
                form.Get( 17, 15, 10, "COMMENT-CODE", vendorPopup_CommentCodeHandler );
                form.Get( 18, 15, 68, "COMMENT1" );
                form.Get( 19, 15, 68, "COMMENT2" );
                form.Get( 20, 15, 68, "COMMENT3" );
                form.Get( 21, 15, 68, "COMMENT4" );
            }

            form.Line( 22, 1, 130 );

            //### the user custom fields for invoices
            Strategies.CustomFieldsStrategy.AddCustomFieldsToForm( database, CustomFieldDomain.Purchases, form, state == ModelFormState.Showing, 23, 1, 15, 58, 73, 4, 2, 2 );

            // Binding happens after all controls are placed. Cancel returns before the
            // related-documents text is rebuilt.
            form.Bind( purchRec );
            if( form.ShowDialog( this ) == DialogResult.Cancel ) return;

            //### for stored procedure don't forget to pad back to lines
            string fullcomment =
                Cv.ToString( purchRec["SX_PAR_1"] ).PadRight( 40 ) +
                Cv.ToString( purchRec["SX_PAR_2"] ).PadRight( 40 ) +
                Cv.ToString( purchRec["SX_PAR_3"] ).PadRight( 40 ) +
                Cv.ToString( purchRec["SX_PAR_4"] ).PadRight( 40 );
            // Each box is padded to 40 before joining, so the pieces land on the same offsets used
            // when splitting, and TrimEnd drops the padding of empty trailing boxes. Example: "A"
            // and "B" in the first two boxes give "A", 39 spaces, then "B".
            purchRec.SxetikaParastatika = fullcomment.TrimEnd();
        }

        /// <summary>
        /// The same code is accepted without a search; any other text, including empty text, goes
        /// to vendorPopup_SearchFOB.
        /// </summary>
        private bool vendorPopup_FobVendNoHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            Control me = sender;
            if( text == purchRec.Fob ) return true; //### no change  
            return vendorPopup_SearchFOB( ref text, "VENDNO", me.FindForm() );
        }

        /// <summary>
        /// Company text is searched only while no shipping code is set; with a code set, it is
        /// accepted unchanged.
        /// </summary>
        private bool vendorPopup_FobCompanyHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            if( purchRec.Fob.Length > 0 ) return true;
            Control me = sender;
            return vendorPopup_SearchFOB( ref text, "COMPANY", me.FindForm() );
        }

        /// <summary>
        /// AFM text follows the same rule as company text.
        /// </summary>
        private bool vendorPopup_FobAfmHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            if( purchRec.Fob.Length > 0 ) return true;
            Control me = sender;
            return vendorPopup_SearchFOB( ref text, "AFM", me.FindForm() );
        }

        /// <summary>
        /// Shared by the three FOB boxes: fieldName is both the vendor column searched and the
        /// column written back to the box. Empty text clears FOB and every FOB-* field. A cancelled
        /// search refuses the text and leaves the fields as they were.
        /// </summary>
        private bool vendorPopup_SearchFOB( ref string text, string fieldName, Form ownerForm )
        {
            VendorRec fobRec = null;
            if( text.Length > 0 ) {
                PrimaryKey ids = SearchStrategy.SearchingFor( vendRec.Table, fieldName, text, null, ownerForm );
                if( ids == null ) return false;
                fobRec = (VendorRec) vendRec.Table.LoadRec( ids );
            }

            if( fobRec == null ) {
                purchRec.Fob = String.Empty;
                purchRec["FOB-COMPANY"] = String.Empty;
                purchRec["FOB-ADDRESS"] = String.Empty;
                purchRec["FOB-AREA"] = String.Empty;
                purchRec["FOB-CITY"] = String.Empty;
                purchRec["FOB-ZIP"] = String.Empty;
                purchRec["FOB-AFM"] = String.Empty;
                text = String.Empty;
            } else {
                purchRec.Fob = fobRec.VendNo;
                purchRec["FOB-COMPANY"] = fobRec.Company;
                purchRec["FOB-ADDRESS"] = fobRec.Address1;
                purchRec["FOB-AREA"] = fobRec.Address2;
                purchRec["FOB-CITY"] = fobRec.City;
                purchRec["FOB-ZIP"] = fobRec.Zip;
                purchRec["FOB-AFM"] = fobRec.Afm;
                text = Cv.ToString( fobRec[fieldName] );
            }

            return true;
        }

        /// <summary>
        /// Only a single character from "0123459" is accepted: "5" passes, while "6" and "12" are
        /// refused.
        /// </summary>
        private bool vendorPopup_PriceCodeHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            if( text.Length != 1 ) return false;
            return ( "0123459".IndexOf( text ) != -1 );
        }

        /// <summary>
        /// The route lookup validates the code and writes DROM-DESCR; the popup form that owns the
        /// box is passed as the owner.
        /// </summary>
        private bool vendorPopup_DromHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            Form me = ( (Control) sender ).FindForm();
            return database.Artabl.Dromologia.UserLookupValidate( ref text, purchRec, "DROM-DESCR", true, me );
        }

        private bool vendorPopup_PTermsHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            Form me = ( (Control) sender ).FindForm();
            return database.Artabl.PaymentTerms.UserLookupValidate( ref text, purchRec, "PTERMS-DESCR", false, me );
        }

        /// <summary>
        /// The shipping means also sets the Intrastat transfer type. Empty text clears the
        /// description and the transfer type and leaves ShipVia to the bound box.
        /// </summary>
        private bool vendorPopup_ShipViaHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            if( text.Length == 0 ) {
                purchRec["SHIPVIA-DESCR"] = string.Empty;
                purchRec.IntrastatTransferType = string.Empty;
                return true;
            }
            Form me = ( (Control) sender ).FindForm();
            ShippingArtablRec selection = (ShippingArtablRec) database.Artabl.ShippingMeans.UserLookup( text, me );
            if( selection == null ) return false;

            purchRec.ShipVia = selection.PaCode;
            purchRec["SHIPVIA-DESCR"] = selection.PaDescr;
            purchRec.IntrastatTransferType = selection.IntrastatTransferType;

            //### the display
            text = selection.PaCode;
            return true;
        }

        /// <summary>
        /// The agency and representative lookups below follow the same pattern as the route lookup,
        /// each with its own description key.
        /// </summary>
        private bool vendorPopup_PraktoreioHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            Form me = ( (Control) sender ).FindForm();
            return database.Artabl.Praktoreia.UserLookupValidate( ref text, purchRec, "PRAKTOREIO-DESCR", true, me );
        }

        private bool vendorPopup_SalesManHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            Form me = ( (Control) sender ).FindForm();
            return database.Artabl.Antiprosopoi.UserLookupValidate( ref text, purchRec, "SALESMN-DESCR", true, me );
        }

        /// <summary>
        /// Validates the related document type and fills PO_CODE-DESCR.
        /// </summary>
        private bool vendorPopup_PoCodeHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            Form me = ( (Control) sender ).FindForm();
            return database.Artabl.PurchTypes.UserLookupValidate( ref text, purchRec, "PO_CODE-DESCR", true, me );
        }

        /// <summary>
        /// A comment code acts as a template: its notes are split into COMMENT1 to COMMENT4 with
        /// GetNote indexes 0 to 3, and then the box is emptied, so the code itself is not kept.
        /// </summary>
        private bool vendorPopup_CommentCodeHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            Form me = ( (Control) sender ).FindForm();
            if( text.Length == 0 ) return true;
            PrimaryKey ids = SearchStrategy.SearchingFor( database.Comments, "NCODE", text, me );
            if( ids == null ) return false;

            CommentRec commentRec = (CommentRec) database.Comments.LoadRec( ids );
            purchRec["COMMENT1"] = QuarofenStr.GetNote( commentRec.Notes, 0 );
            purchRec["COMMENT2"] = QuarofenStr.GetNote( commentRec.Notes, 1 );
            purchRec["COMMENT3"] = QuarofenStr.GetNote( commentRec.Notes, 2 );
            purchRec["COMMENT4"] = QuarofenStr.GetNote( commentRec.Notes, 3 );
            text = string.Empty;
            return true;
        }

        private void focusOnFooter()
        {
            discountTextBox.Focus();
        }

        /// <summary>
        /// Opens the vendor card in PresentationMode for the header's VendNo; nothing happens
        /// without a vendor.
        /// </summary>
        private void showPerson()
        {
            if( purchRec.VendNo.Length == 0 ) return;
            PersonForm form = new PersonForm( false, database );
            PrimaryKey ids = new PrimaryKey();
            ids["VENDNO"] = purchRec.VendNo;
            form.PresentationMode( ids );
            form.ShowDialog( this );
        }

        /// <summary>
        /// Shows the item of the grid's current row. A row index outside the line list, or an empty
        /// item code, does nothing.
        /// </summary>
        private void showEntity()
        {
            int lineIndex = grid.CurrentRowNo;
            ModelList lines = purchRec.RelatedModelList( "Lines" );
            if( lineIndex < 0 || lineIndex >= lines.Count ) return;
            string code = Cv.ToString( lines[lineIndex]["ITEM"] );
            if( code.Length == 0 ) return;
            ItemForm form = new ItemForm( database );
            PrimaryKey ids = new PrimaryKey();
            ids["ITEM"] = code;
            form.PresentationMode( ids );
            form.ShowDialog( this );
        }

        /// <summary>
        /// Looks up earlier purchases of the current row's item from this vendor. A false Search
        /// result ends quietly, while an empty result list gets a message instead of an empty
        /// window.
        /// </summary>
        private void showLastPurch()
        {
            if( purchRec.VendNo.Length == 0 ) return;
            int lineIndex = grid.CurrentRowNo;
            ModelList lines = purchRec.RelatedModelList( "Lines" );
            if( lineIndex < 0 || lineIndex >= lines.Count ) return;
            string code = Cv.ToString( lines[lineIndex]["ITEM"] );
            var strategy = new FindLastTxnStrategy( database, false, code, purchRec.VendNo );
            if( !strategy.Search( this, 10 ) ) return;
            if( strategy.Results.Count == 0 ) {
                Quest.Inform( "Δεν βρέθηκε προηγούμενη αγορά του είδους στον προμηθευτή", this );
                return;
            }
            strategy.Present( this );
        }

        /// <summary>
        /// Creates a lot for the current line's item through the lot popup, dated today, and on
        /// success puts its LotId on the line. No other line field and no total is touched.
        /// </summary>
        private void newLot()
        {
            ModelList lines = purchRec.RelatedModelList( "Lines" );
            if( grid.CurrentRowNo < 0 || grid.CurrentRowNo >= lines.Count ) return;
            var lineRec = (PurchLineRec) lines[grid.CurrentRowNo];
            if( lineRec.Item.Length == 0 ) {
                Quest.Inform( "Πρέπει πρώτα να επιλέξετε είδος", this );
                return;
            }
            var newLotRec = (ItemLotRec) database.ItemLots.Create();
            newLotRec.Creation = DateTime.Today;
            if( !database.ItemLots.PopupNewLot( this, lineRec.Item, lineRec.Descrip, ref newLotRec ) ) return;
            lineRec.LotId = newLotRec.LotId;
        }

		//### NOTE Common code with sale form
        private void checkWithBarCodeScanner()
        {
			//prepare the fake rows
            ModelList lines = new ModelList();
            // The check form gets new rows built from the line values (item, description, quantity
            // and its decimal digits), not the lines themselves.
            foreach( IModel purchLine in purchRec.RelatedModelList( "Lines" ) ) {
                var checkLine = new BarCodeCheckItem( Cv.ToString( purchLine["ITEM"] ), Cv.ToString( purchLine["DESCRIP"] ), Cv.ToDecimal( purchLine["QTY"] ), Cv.ToInteger( purchLine["QTY_DECIMAL_DIGITS"] ) );
                lines.Add( checkLine );
            }

            var form = new BarCodeCheckForm( database, lines );
            form.ShowDialog( this );
        }

        /// <summary>
        /// Needs a current row with an item; the line's list is handed to the form before it opens.
        /// </summary>
        private void serialNumbers()
        {
            ModelList lines = purchRec.RelatedModelList( "Lines" );
            if( grid.CurrentRowNo < 0 || grid.CurrentRowNo >= lines.Count ) return;
            var lineRec = (PurchLineRec) lines[grid.CurrentRowNo];
            if( lineRec.Item.Length == 0 ) {
                Quest.Inform( "Πρέπει πρώτα να επιλέξετε είδος", this );
                return;
            }
            var form = new ItemLineSerialNumbersForm( database, lineRec.Item, state == ModelFormState.Showing );
            form.SerialNumbersList = lineRec.SerialNumsList;
            // Serial numbers are kept only on OK. In Showing the form opens read-only.
            if( form.ShowDialog( this ) != DialogResult.OK ) return;
            lineRec.SerialNumsList = form.SerialNumbersList;
        }

        /// <summary>
        /// Builds a read-only VAT breakdown: one row for each VAT category 1 to 8 whose net or VAT
        /// is non-zero, then the same for surcharges (the Ep values), then guarantee (Kena) and
        /// withholding (Parakrat) rows when they are non-zero. MIXED is net plus VAT, so net 100
        /// and VAT 24 give 124.
        /// </summary>
        private void vatAnalysis()
        {
            var columns = new QuarofenGridColumnCollection();
            columns.Add( new QuarofenGridColumn( "CAPTION", "Κατηγορία", 20 ) );
            columns.Add( new QuarofenGridColumn( "CLEAN", "Καθ. Αξία", 15, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right ) );
            columns.Add( new QuarofenGridColumn( "VAT", "Αξία ΦΠΑ", 15, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right ) );
            columns.Add( new QuarofenGridColumn( "MIXED", "Σύνολο", 15, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right ) );
            var lines = new ModelList();
            for( int i = 1; i <= 8; i++ ) {
                if( purchRec.GetSub( i ) == 0 && purchRec.GetTax( i ) == 0 ) continue;
                var line = new ModelBase();
                line["CAPTION"] = database.VatCategories.GetTitle( i.ToString() );
                line["CLEAN"] = purchRec.GetSub( i );
                line["VAT"] = purchRec.GetTax( i );
                line["MIXED"] = purchRec.GetSub( i ) + purchRec.GetTax( i );
                lines.Add( line );
            }
            for( int i = 1; i <= 8; i++ ) {
                if( purchRec.GetEpSub( i ) == 0 && purchRec.GetEpTax( i ) == 0 ) continue;
                var line = new ModelBase();
                line["CAPTION"] = "Επιβαρύνσεις " + database.VatCategories.GetTitle( i.ToString() );
                line["CLEAN"] = purchRec.GetEpSub( i );
                line["VAT"] = purchRec.GetEpTax( i );
                line["MIXED"] = purchRec.GetEpSub( i ) + purchRec.GetEpTax( i );
                lines.Add( line );
            }
            if( purchRec.KenaSub != 0 || purchRec.KenaTax != 0 ) {
                var line = new ModelBase();
                line["CAPTION"] = "Εγγυοδοσία";
                line["CLEAN"] = purchRec.KenaSub;
                line["VAT"] = purchRec.KenaTax;
                line["MIXED"] = purchRec.KenaSub + purchRec.KenaTax;
                lines.Add( line );
            }
            if( purchRec.ParakratSub != 0 || purchRec.ParakratTax != 0 ) {
                var line = new ModelBase();
                line["CAPTION"] = "Παρακράτηση";
                line["CLEAN"] = purchRec.ParakratSub;
                line["VAT"] = purchRec.ParakratTax;
                line["MIXED"] = purchRec.ParakratSub + purchRec.ParakratTax;
                lines.Add( line );
            }
            var form = new ShowModelListForm( "Ανάλυση ΦΠΑ", lines, columns );
            form.ShowDialog( this );
        }
        #endregion

        #region totals/recalculation/discounts
        /// <summary>
        /// Every line is recalculated with the header percent first. With ManualTotals off,
        /// purchRec.Recalculate then builds the header totals from the lines. With it on, the
        /// stored totals stay, and the manual VAT totals window opens only when
        /// allowUserManualEntry is true, which only the save methods pass.
        /// </summary>
        private void recalculateTotals( bool allowUserManualEntry = false )
        {
            foreach( PurchLineRec lineRec in purchRec.RelatedModelList( "Lines" ) ) {
                lineRec.Recalculate( purchRec.DiscPerCent );
            }
            if( purchRec.ManualTotals ){
                if( allowUserManualEntry ) {
                    var form = new ManualVatTotalsForm( database, purchRec );
                    form.ShowDialog( this );
                }
            }
            else {
                 purchRec.Recalculate();
            }
            // Display fields are copied last; for example, SubsTotal 100 and EpSubsTotal 5 make
            // SUB-EPSUB-TOTAL 105.
            purchRec["SUB-TOTAL"] = purchRec.SubsTotal;
            purchRec["TAX-TOTAL"] = purchRec.TaxsTotal;
            purchRec["EPSUB-TOTAL"] = purchRec.EpSubsTotal;
            purchRec["EPTAX-TOTAL"] = purchRec.EpTaxsTotal;
            purchRec["SUB-EPSUB-TOTAL"] = purchRec.SubsTotal + purchRec.EpSubsTotal;
            purchRec["TAX-EPTAX-TOTAL"] = purchRec.TaxsTotal + purchRec.EpTaxsTotal;
        }

        /// <summary>
        /// A vendor counts only when VendNo has non-blank text, so whitespace alone counts as none.
        /// The message is shown on every refused entry.
        /// </summary>
        private bool isVendorSelected()
        {
            if( vendRec == null || vendRec.VendNo.Trim().Length == 0 ) {
                Quest.Inform( "Πρέπει να ορίσετε προμηθευτή", this );
                return false;
            }
            return true;
        }

        /// <summary>
        /// Picks the next cell after a Default exit. The barcode scanner flag comes before every
        /// other rule, then the Serial flag, then the rules per column.
        /// </summary>
        private void advanceCell( QuarofenGrid sender, IModel lineRec )
        {
            string colName = sender.Columns[sender.CurrentColNo].AttributeName;
            if( database.Environment.Flags.IsOn( EmFlags.UsingBarCodeScanner ) ) {
                //### Regardless of current activeColumn, go FirstColumn,LastRow
                //### insert at same place
                sender.GoHome();
                // GoHome then GoBottom reaches column one of the last row, and GoDown(1) from
                // there moves below it.
                sender.GoBottom();
                sender.GoDown( 1 );  //insert a row below
            }
            else if( database.Environment.Flags.IsOn( EmFlags.Serial ) ) {
                sender.GoRightOrNewLine();
            }
            else if( colName == "ITEM" ) {
                //### skip description and tax code so we are at "QTY"
                sender.GoRight();
                // Three moves from ITEM reach QTY, and two from DESCRIP, because
                // prepareGridColumns always adds ITEM, DESCRIP, TAXCODE and QTY first.
                sender.GoRight();
                sender.GoRight();
            }
            else if( colName == "DESCRIP" ) {
                //### skip tax code so we are at "QTY"
                sender.GoRight();
                sender.GoRight();
            }
            else if( colName == "QTY" ) {
                // With NavigateToDiscount off, a non-zero PRICE after QTY jumps to the next row;
                // with the flag on, or with a price of 0, the cursor moves to PRICE.
                if( Cv.ToDecimal( lineRec["PRICE"] ) != 0 && !database.Environment.Flags.IsOn( EmFlags.NavigateToDiscount ) ) {
                    //### we have obtained the right price from a price lookup so go to next line
                    sender.GoHome();
                    sender.GoDown( 1 );
                } else {
                    //### we have typed a wild zero and tab, so place cursor to enter price
                    sender.GoRight();
                }
            }
            else if( colName == "PRICE" ) {
                // With NavigateToDiscount on, PRICE leads to DISC and DISC then to the next row;
                // with it off, PRICE ends the row.
                if( database.Environment.Flags.IsOn( EmFlags.NavigateToDiscount ) ) {
                    sender.GoRight();
                } else {
                    sender.GoHome();
                    sender.GoDown( 1 );
                }
            }
            else if( colName == "DISC" ) {
                if( database.Environment.Flags.IsOn( EmFlags.NavigateToDiscount ) ) {
                    sender.GoHome();
                    sender.GoDown( 1 );
                } else {
                    sender.GoRightOrNewLine();
                }
            }
            else {
                sender.GoRightOrNewLine();
            }
        }

        /// <summary>
        /// Sum over the lines of GetDiscAmount(QTY * PRICE, DISC); only the line DISC is used, not
        /// DISC2 or the header percent.
        /// </summary>
        private decimal sumLinesDiscAmts()
        {
            ModelList purchLines = purchRec.RelatedModelList( "Lines" );
            decimal result = 0;
            foreach( IModel refLine in purchLines ) {
                var qty = Cv.ToDecimal( refLine["QTY"] );
                var price = Cv.ToDecimal( refLine["PRICE"] );
                var discPerCent = Cv.ToDecimal( refLine["DISC"] );
                result += QuarofenMath.GetDiscAmount( qty * price, discPerCent );
            }
            return result;
        }

        /// <summary>
        /// Gross sum of QTY * PRICE; lines of 2 x 10 and 1 x 5 give 25.
        /// </summary>
        private decimal sumLinesExclDisc()
        {
            ModelList purchLines = purchRec.RelatedModelList( "Lines" );
            decimal result = 0;
            foreach( IModel refLine in purchLines ) {
                var qty = Cv.ToDecimal( refLine["QTY"] );
                var price = Cv.ToDecimal( refLine["PRICE"] );
                result += qty * price;
            }
            return result;
        }

        /// <summary>
        /// Sum of ApplyDiscount(QTY * PRICE, DISC): the line values after the first line discount
        /// only.
        /// </summary>
        private decimal sumLinesInclDisc()
        {
            ModelList purchLines = purchRec.RelatedModelList( "Lines" );
            decimal result = 0;
            foreach( IModel refLine in purchLines ) {
                var qty = Cv.ToDecimal( refLine["QTY"] );
                var price = Cv.ToDecimal( refLine["PRICE"] );
                var discPerCent = Cv.ToDecimal( refLine["DISC"] );
                result += QuarofenMath.ApplyDiscount( qty * price, discPerCent );
            }
            return result;
        }

        /// <summary>
        /// Header percent for a wanted total discount. The discount already in the lines is the
        /// gross sum minus the discounted sum, and the header takes the rest as a share of the
        /// discounted sum.
        /// </summary>
        decimal get_DiscountPercent_BasedOn_DiscountAmount( decimal target_discount_amount )
        {
            decimal sumLinesDiscAmt = sumLinesExclDisc();
            decimal sumLines = sumLinesInclDisc();
            decimal currentInvoiceDiscAmt = sumLinesDiscAmt - sumLines;

            // Example: gross 1000 and discounted 900 leave 100 already taken, so a target of 145
            // gives (145 - 100) / 900 * 100 = 5. A target under 100 is refused with -1, and a zero
            // discounted sum gives 0.
            if( target_discount_amount < currentInvoiceDiscAmt ) {
                Quest.Inform( "Το ποσό έκπτωσης πρέπει να είναι τουλάχιστον " + Cv.ToString( currentInvoiceDiscAmt, 2 ), this );
                return -1;
            }
            if( sumLines == 0 ) return 0;
            return ( ( target_discount_amount - currentInvoiceDiscAmt ) / sumLines ) * 100;
        }
            
        /// <summary>
        /// Header percent for a wanted net value: (discounted sum - target) / discounted sum * 100.
        /// A sum of 200 and a target of 150 give 25. A target above the sum returns -1 after a
        /// message, and a zero sum gives 0.
        /// </summary>
        decimal get_DiscountPercent_BasedOn_CleanAmount( decimal target_clean_amount )
        {
            decimal sumLines = sumLinesInclDisc();

            if( target_clean_amount > sumLines ) {
                Quest.Inform( "Το ποσό δεν μπορεί να ξεπερνά το " + Cv.ToString( sumLines, 2 ), this );
                return -1;
            }

            if( sumLines == 0 ) return 0;
            return ( ( sumLines  - target_clean_amount) / sumLines ) * 100;
        }
        #endregion

        #region markup
        /// <summary>
        /// Shows each line's unit cost with the markup of every item price over it and lets the
        /// user edit the rounding digits, the markups or the prices. On OK it writes the cost and
        /// all seven prices back to the item records. Surcharge and VAT items are skipped, and
        /// missing items are reported and skipped.
        /// </summary>
        private void popupPricesWindow()
        {
            QuarofenForm form = new QuarofenForm();
            form.Text = "Markup";
            form.SetSize( 20, 100 );
            popupPrices_Variables = new ModelBase();
            
            ModelList popupList = new ModelList();
            foreach( PurchLineRec lineRec in purchRec.RelatedModelList( "Lines" ) ) {

                //### prepare
                ItemRec item = lineRec.RelatedItem;
                if( item == null ) {
                    Quest.Inform( "Το είδος \"" + lineRec.Item + "\" δεν βρέθηκε", this );
                    continue;
                }
                if( item.ItemType == ItemType.Epivar || item.ItemType == ItemType.FPA ) continue; //### i have no idea about what are their prices

                //### find the purchase cost.
                decimal costFpa = lineRec.Qty == 0 ? lineRec.Price : QuarofenMath.ApplyEpibar( lineRec.ExtPrice, purchRec.SubsTotal, purchRec.EpSubsTotal ) / lineRec.Qty;
                decimal price1 = item.Price;
                decimal price2 = item.Price2;
                decimal price3 = item.Price3;
                decimal price4 = item.Price4;
                decimal price5 = item.Price5;
                decimal priceRetail = item.RetailPrice;
                decimal priceInternet = item.InternetPrice;

                //### Prices may include VAT.  I need to wipe out the VAT so that the (magnified) cost can be matched
                if( database.CompanySettings.PricesInclVat ) {
                    // Only the price matching LianikiPriceCode has its VAT taken out, so that it
                    // compares with the cost; popupPrices_RecalcLine adds VAT back to the same
                    // price.
                    decimal vatPerCent = database.VatCategories.GetPercentageOrZero( lineRec.TaxCode );
                    if( database.CompanySettings.LianikiPriceCode == "1" ) price1 = QuarofenMath.RemoveVat( price1, vatPerCent );
                    else if( database.CompanySettings.LianikiPriceCode == "2" ) price2 = QuarofenMath.RemoveVat( price2, vatPerCent );
                    else if( database.CompanySettings.LianikiPriceCode == "3" ) price3 = QuarofenMath.RemoveVat( price3, vatPerCent );
                    else if( database.CompanySettings.LianikiPriceCode == "4" ) price4 = QuarofenMath.RemoveVat( price4, vatPerCent );
                    else if( database.CompanySettings.LianikiPriceCode == "5" ) price5 = QuarofenMath.RemoveVat( price5, vatPerCent );
                }

                //### calculate margins
                decimal markup1, markup2, markup3, markup4, markup5, markupRetail, markupInternet;
                // Markup = (price - cost) / cost * 100, and 0 when the cost is 0. Cost 10 and
                // price 13 give 30.
                markup1 = costFpa == 0 ? 0 : ( ( price1 - costFpa ) / costFpa * 100 );
                markup2 = costFpa == 0 ? 0 : ( ( price2 - costFpa ) / costFpa * 100 );
                markup3 = costFpa == 0 ? 0 : ( ( price3 - costFpa ) / costFpa * 100 );
                markup4 = costFpa == 0 ? 0 : ( ( price4 - costFpa ) / costFpa * 100 );
                markup5 = costFpa == 0 ? 0 : ( ( price5 - costFpa ) / costFpa * 100 );
                markupRetail = costFpa == 0 ? 0 : ( ( priceRetail - costFpa ) / costFpa * 100 );
                markupInternet = costFpa == 0 ? 0 : ( ( priceInternet - costFpa ) / costFpa * 100 );

                //### cap the margins
                markup1 = Math.Max( -999.99m, Math.Min( markup1, 9999.99m ) );
                // Markups are held within -999.99 to 9999.99; cost 0.01 and price 200 give
                // 1999900, which becomes 9999.99.
                markup2 = Math.Max( -999.99m, Math.Min( markup2, 9999.99m ) );
                markup3 = Math.Max( -999.99m, Math.Min( markup3, 9999.99m ) );
                markup4 = Math.Max( -999.99m, Math.Min( markup4, 9999.99m ) );
                markup5 = Math.Max( -999.99m, Math.Min( markup5, 9999.99m ) );
                markupRetail = Math.Max( -999.99m, Math.Min( markupRetail, 9999.99m ) );
                markupInternet = Math.Max( -999.99m, Math.Min( markupInternet, 9999.99m ) );

                //### init the itemline for the popup grid
                IModel markupLine = new ModelBase();
                markupLine["ITEM"] = lineRec.Item;
                markupLine["DESCRIP"] = lineRec.Descrip;
                markupLine["TAXCODE"] = lineRec.TaxCode;
                markupLine["COST"] = costFpa;
                // DEC starts at the company's price digits, and each row can change it to round
                // only its own prices.
                markupLine["DEC"] = database.CompanySettings.PriceDecimalDigits;
                markupLine["MK1"] = markup1;
                markupLine["MK2"] = markup2;
                markupLine["MK3"] = markup3;
                markupLine["MK4"] = markup4;
                markupLine["MK5"] = markup5;
                markupLine["MKR"] = markupRetail;
                markupLine["MKI"] = markupInternet;
                // The computed prices replace the item's prices in the row from the start, so
                // accepting without edits still writes prices rebuilt from the markups after
                // rounding.
                popupPrices_RecalcLine( markupLine );
                popupList.Add( markupLine );
            }


            //### create Variables model. Start by default to real items
            if( popupList.Count > 0 ) {
                // The header starts on the first row's item; popupGrid_Navigated updates it as the
                // cursor moves.
                popupPrices_Variables["ITEM"] = Cv.ToString( popupList[0]["ITEM"] );
                popupPrices_Variables["DESCRIP"] = Cv.ToString( popupList[0]["DESCRIP"] );
            } else {
                popupPrices_Variables["ITEM"] = String.Empty;
                popupPrices_Variables["DESCRIP"] = String.Empty;
            }
            popupPrices_Variables["Lines"] = popupList;

            //### prepare Grid columns
            QuarofenGridColumnCollection gridColumns = new QuarofenGridColumnCollection();
            // The popup grid has its own column set, separate from the form's gridColumns field of
            // the same name. Column 0 is COST, which popupGrid_BeforeEdit locks.
            gridColumns.Add( new QuarofenGridColumn( "COST", "Νέο κόστος", 10, 2, HorizontalAlignment.Right ) );
            gridColumns.Add( new QuarofenGridColumn( "DEC", "ΑΔ", 2, 0, HorizontalAlignment.Right, popupGrid_validateDecimals ) );
            gridColumns.Add( new QuarofenGridColumn( "MK1", "ΜΚ1%", 6, 2, HorizontalAlignment.Right, popupGrid_validateMargin ) );
            gridColumns.Add( new QuarofenGridColumn( "PRICE1", "Τιμή 1", 10, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, popupGrid_validatePrice ) );
            gridColumns.Add( new QuarofenGridColumn( "MK2", "ΜΚ2%", 6, 2, HorizontalAlignment.Right, popupGrid_validateMargin ) );
            gridColumns.Add( new QuarofenGridColumn( "PRICE2", "Τιμή 2", 10, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, popupGrid_validatePrice ) );
            gridColumns.Add( new QuarofenGridColumn( "MK3", "ΜΚ3%", 6, 2, HorizontalAlignment.Right, popupGrid_validateMargin ) );
            gridColumns.Add( new QuarofenGridColumn( "PRICE3", "Τιμή 3", 10, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, popupGrid_validatePrice ) );
            gridColumns.Add( new QuarofenGridColumn( "MK4", "ΜΚ4%", 6, 2, HorizontalAlignment.Right, popupGrid_validateMargin ) );
            gridColumns.Add( new QuarofenGridColumn( "PRICE4", "Τιμή 4", 10, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, popupGrid_validatePrice ) );
            gridColumns.Add( new QuarofenGridColumn( "MK5", "ΜΚ5%", 6, 2, HorizontalAlignment.Right, popupGrid_validateMargin ) );
            gridColumns.Add( new QuarofenGridColumn( "PRICE5", "Τιμή 5", 10, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, popupGrid_validatePrice ) );
            gridColumns.Add( new QuarofenGridColumn( "MKR", "ΜΚΛ%", 6, 2, HorizontalAlignment.Right, popupGrid_validateMargin ) );
            gridColumns.Add( new QuarofenGridColumn( "PRICER", "Λιανικής", 10, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, popupGrid_validatePrice ) );
            gridColumns.Add( new QuarofenGridColumn( "MKI", "ΜΚΙ%", 6, 2, HorizontalAlignment.Right, popupGrid_validateMargin ) );
            gridColumns.Add( new QuarofenGridColumn( "PRICEI", "Internet", 10, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, popupGrid_validatePrice ) );

            form.Say( 1, 1, "Είδος" );
            form.Show( 1, 12, 18, "ITEM" );
            form.Say( 2, 1, "Περιγραφή" );
            form.Show( 2, 12, 35, "DESCRIP" );
            form.Line( 3, 1, 100 );
            QuarofenGrid popupGrid = form.Grid( 4, 1, 17, 100, "Lines", gridColumns, ModelBase.DefaultFactory );
            // Rows can only be edited, with no append, delete or move, so the row numbers stay
            // aligned with popupList for popupGrid_Navigated.
            popupGrid.AllowAppend = false;
            popupGrid.AllowDelete = false;
            popupGrid.AllowMoveRow = false;
            popupGrid.AllowEdit = true;
            popupGrid.BeforeEdit += popupGrid_BeforeEdit;
            popupGrid.Navigated += popupGrid_Navigated;
            form.Bind( popupPrices_Variables );
            if( form.ShowDialog( this ) != DialogResult.OK ) return;

            // Each item is reloaded by code before writing, rather than reusing the record read at
            // the start. Every shown price is written, changed or not.
            foreach( IModel markupLine in popupList ) {
                string itemCode = Cv.ToString( markupLine["ITEM"] );
                decimal itemCost = Cv.ToDecimal( markupLine["COST"] );
                decimal itemPrice1 = Cv.ToDecimal( markupLine["PRICE1"] );
                decimal itemPrice2 = Cv.ToDecimal( markupLine["PRICE2"] );
                decimal itemPrice3 = Cv.ToDecimal( markupLine["PRICE3"] );
                decimal itemPrice4 = Cv.ToDecimal( markupLine["PRICE4"] );
                decimal itemPrice5 = Cv.ToDecimal( markupLine["PRICE5"] );
                decimal itemPriceRetail = Cv.ToDecimal( markupLine["PRICER"] );
                decimal itemPriceInternet = Cv.ToDecimal( markupLine["PRICEI"] );

                ItemRec itemRec = database.Items.LoadRec( itemCode );
                if( itemRec == null ) {
                    Quest.Inform( "Το είδος \"" + itemCode + "\" δεν βρέθηκε", this );
                    continue;
                }
                itemRec.Cost = itemCost;
                itemRec.Price = itemPrice1;
                itemRec.Price2 = itemPrice2;
                itemRec.Price3 = itemPrice3;
                itemRec.Price4 = itemPrice4;
                itemRec.Price5 = itemPrice5;
                itemRec.RetailPrice = itemPriceRetail;
                itemRec.InternetPrice = itemPriceInternet;
                itemRec.Update();
            }
            // The model is dropped after the write-back; the next popup builds a new one.
            popupPrices_Variables = null;
        }

        /// <summary>
        /// Column 0 is COST; every other column, DEC included, can be edited.
        /// </summary>
        private bool popupGrid_BeforeEdit( QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, Form ownerForm )
        {
            return sender.CurrentColNo > 0; //### cost is not editable
        }

        /// <summary>
        /// Uses CurrentRowNo as an index into the Lines list; with append and delete disabled the
        /// grid and the list keep the same rows.
        /// </summary>
        private bool popupGrid_Navigated( QuarofenGrid sender, object rowModel, Form ownerForm )
        {
            ModelList ml = popupPrices_Variables.RelatedModelList( "Lines" );
            int rowNo = sender.CurrentRowNo;
            IModel line = ml[rowNo];
            popupPrices_Variables["ITEM"] = line["ITEM"];
            popupPrices_Variables["DESCRIP"] = line["DESCRIP"];
            return true;
        }

        /// <summary>
        /// Accepts 0 to 4 digits, so "2" passes and "5" is refused, then recomputes the row's
        /// prices with the new rounding.
        /// </summary>
        private bool popupGrid_validateDecimals( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            IModel line = boundObj as IModel;
            int dec = Cv.ToInteger( text );
            if( dec < 0 || dec > 4 ) return false;
            line[sender.AttributeName] = dec;
            popupPrices_RecalcLine( line );
            text = dec.ToString();
            return true;
        }

        /// <summary>
        /// Accepts markups from -999 to 999 and rebuilds the row's prices from them.
        /// </summary>
        private bool popupGrid_validateMargin( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            IModel line = boundObj as IModel;
            decimal margin = Cv.ToDecimal( text );
            if( margin < -999 || margin > 999 ) return false;
            line[sender.AttributeName] = margin;
            popupPrices_RecalcLine( line );
            text = margin.ToString();
            return true;
        }

        /// <summary>
        /// Turns a typed price back into its markup and lets popupPrices_RecalcLine rebuild the
        /// price, so the box shows the rebuilt value. The last character of the column name picks
        /// the markup: PRICE3 gives MK3, PRICER gives MKR and PRICEI gives MKI.
        /// </summary>
        private bool popupGrid_validatePrice( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
        {
            IModel line = boundObj as IModel;
            decimal price = Cv.ToDecimal( text );
            if( price < 0 ) return false;
            string pricenum = sender.AttributeName.Substring( sender.AttributeName.Length - 1 );
            string taxcode = Cv.ToString( line["TAXCODE"] );
            decimal vatpercent = database.VatCategories.GetPercentageOrZero( taxcode );
            decimal cost = Cv.ToDecimal( line["COST"] );
            // VAT is taken out only for the price whose number equals LianikiPriceCode, as in the
            // first markup calculation.
            if( database.CompanySettings.PricesInclVat && database.CompanySettings.LianikiPriceCode == pricenum ) price = QuarofenMath.RemoveVat( price, vatpercent );
            decimal margin = cost == 0 ? 0 : ( ( price - cost ) / cost * 100 );
            // Example: cost 1 and price 20 give 1900, held at 999.99, and the price is rebuilt
            // from that markup and rounded with DEC.
            margin = Math.Max( -999.99m, Math.Min( margin, 999.99m ) );
            line["MK" + pricenum] = margin;
            popupPrices_RecalcLine( line );
            text = Cv.ToString( line[sender.AttributeName] );
            return true;
        }

        /// <summary>
        /// Rebuilds all seven prices of a row from COST and the markups: price = cost + cost *
        /// markup / 100, rounded with DEC, then VAT is added to the LianikiPriceCode price when
        /// prices include VAT. Cost 10, markup 30 and DEC 2 give 13.00. COST itself is never
        /// changed here.
        /// </summary>
        private void popupPrices_RecalcLine( IModel markupLine )
        {
            int dec = Cv.ToInteger( markupLine["DEC"] );
            string taxCode = Cv.ToString( markupLine["TAXCODE"] );

            decimal cost = Cv.ToDecimal( markupLine["COST"] );
            decimal markup1 = Cv.ToDecimal( markupLine["MK1"] );
            decimal markup2 = Cv.ToDecimal( markupLine["MK2"] );
            decimal markup3 = Cv.ToDecimal( markupLine["MK3"] );
            decimal markup4 = Cv.ToDecimal( markupLine["MK4"] );
            decimal markup5 = Cv.ToDecimal( markupLine["MK5"] );
            decimal markupRetail = Cv.ToDecimal( markupLine["MKR"] );
            decimal markupInternet = Cv.ToDecimal( markupLine["MKI"] );

            decimal price1 = cost + ( cost * ( markup1 / 100 ) );
            decimal price2 = cost + ( cost * ( markup2 / 100 ) );
            decimal price3 = cost + ( cost * ( markup3 / 100 ) );
            decimal price4 = cost + ( cost * ( markup4 / 100 ) );
            decimal price5 = cost + ( cost * ( markup5 / 100 ) );
            decimal priceRetail = cost + ( cost * ( markupRetail / 100 ) );
            decimal priceInternet = cost + ( cost * ( markupInternet / 100 ) );

            price1 = QuarofenMath.Round( price1, dec );
            price2 = QuarofenMath.Round( price2, dec );
            price3 = QuarofenMath.Round( price3, dec );
            price4 = QuarofenMath.Round( price4, dec );
            price5 = QuarofenMath.Round( price5, dec );
            priceRetail = QuarofenMath.Round( priceRetail, dec );
            priceInternet = QuarofenMath.Round( priceInternet, dec );

            if( database.CompanySettings.PricesInclVat ) {
                decimal vatPercent = database.VatCategories.GetPercentageOrZero( taxCode );
                //add back to display prices with VAT
                if( database.CompanySettings.LianikiPriceCode == "1" ) price1 = QuarofenMath.AddVat( price1, vatPercent );
                else if( database.CompanySettings.LianikiPriceCode == "2" ) price2 = QuarofenMath.AddVat( price2, vatPercent );
                else if( database.CompanySettings.LianikiPriceCode == "3" ) price3 = QuarofenMath.AddVat( price3, vatPercent );
                else if( database.CompanySettings.LianikiPriceCode == "4" ) price4 = QuarofenMath.AddVat( price4, vatPercent );
                else if( database.CompanySettings.LianikiPriceCode == "5" ) price5 = QuarofenMath.AddVat( price5, vatPercent );
            }

            markupLine["PRICE1"] = price1;
            markupLine["PRICE2"] = price2;
            markupLine["PRICE3"] = price3;
            markupLine["PRICE4"] = price4;
            markupLine["PRICE5"] = price5;
            markupLine["PRICER"] = priceRetail;
            markupLine["PRICEI"] = priceInternet;
        }
        #endregion

        #region comments and footnotes
        private void commentsButtonHandler( QuarofenButton sender, Form ownerForm )
        {
            showSxolia();
        }

        /// <summary>
        /// Opens the document notes, which can be edited only in Inserting, Editing and
        /// ConvertEditing. Cancel keeps the old notes; on OK the comments button icon shows whether
        /// any notes exist.
        /// </summary>
        private void showSxolia()
        {
            string windowCaption = "Σχόλια - " + purchRec.GetCaption();
            string text = purchRec.Notes;
            bool readTime = state != ModelFormState.Inserting && state != ModelFormState.Editing && state != ModelFormState.ConvertEditing;
            if( !Quest.MemoEdit( windowCaption, ref text, this, readTime ) ) return;
            purchRec.Notes = text;
            if( commentsButton != null ) commentsButton.SetIcon( purchRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil );
        }

        /// <summary>
        /// Same flow for the current row's notes, with the same state rule; a row index outside the
        /// line list does nothing.
        /// </summary>
        private void showLineSxolia()
        {
            if( grid.CurrentRowNo < 0 || grid.CurrentRowNo >= purchRec.RelatedModelList( "Lines" ).Count ) return;
            PurchLineRec lineRec = (PurchLineRec) purchRec.RelatedModelList( "Lines" )[grid.CurrentRowNo];
            string windowCaption = "Σχόλια Γραμμής - " + lineRec.GetCaption();
            string text = lineRec.Notes;
            bool readTime = state != ModelFormState.Inserting && state != ModelFormState.Editing && state != ModelFormState.ConvertEditing;
            if( !Quest.MemoEdit( windowCaption, ref text, this, readTime ) ) return;
            lineRec.Notes = text;
        }

        /// <summary>
        /// Runs the label strategy of the given type over every line of the document.
        /// </summary>
        private void printLineLabels( Strategies.ItemLinesToLabelsStrategy.LabelsType type )
        {
            var lines = purchRec.RelatedModelList( "Lines" );
            var strategy = Strategies.ItemLinesToLabelsStrategy.CreateStrategy( type, database.Environment, lines );
            strategy.Run( this );
        }
        #endregion

        #region other controls
        /// <summary>
        /// Menu entries call the same methods as the shortcut keys but skip the keys' state checks.
        /// Only the new-lot and blanks entries are disabled outside the edit states, and both also
        /// need their license option.
        /// </summary>
        protected override void getPopupMenuItems( Menu.MenuItemCollection items )
        {
            MenuItem shoXtra = new MenuItem( "Επιπλέον στοιχεία\tF5", (o,a) => { showExtraData(); } );
            MenuItem newLot = new MenuItem( "Νέα παρτίδα\tF8", (o, a) => { this.newLot(); } );
            MenuItem serialNumbersItem = new MenuItem( "Serial Numbers\tShift+F8", (o, a) => { serialNumbers(); } );
            MenuItem kavaBlanksCheck = new MenuItem( "Υπολογισμός κενών Κάβας\tCtrl+E", (o,a) => { recalculateBlanks(); } );
            MenuItem barCodeCheck = new MenuItem( "Ελεγχος με Barcode Scanner", (o,a) => { checkWithBarCodeScanner(); } );
            MenuItem showItem = new MenuItem( "Εμφάνιση είδους\tF7", (o, a) => { showEntity(); } );
            MenuItem showVendor = new MenuItem( "Εμφάνιση προμηθευτή\tShift+F7", (o, a) => { showPerson(); } );
            MenuItem showSxolia = new MenuItem( "Σχόλια\tAlt+S", (o, a) => { this.showSxolia(); } );
            MenuItem showSxoliaOfLine = new MenuItem( "Σχόλια γραμμής\tCtrl+Alt+S", (o, a) => { showLineSxolia(); } );
            MenuItem showLastPurch = new MenuItem( "Τελευταία αγορά\tF9", (o, a) => { this.showLastPurch(); } );
            MenuItem print = new MenuItem( "Εκτύπωση\tCtrl+P", (o, a) => { this.print(); } );
            MenuItem vatAnalysis = new MenuItem( "Ανάλυση ΦΠΑ", (o, a) => { this.vatAnalysis(); } );
            
            MenuItem printLineLabels = new MenuItem( "Εκτύπωση ετικεττών" );
            printLineLabels.MenuItems.Add( new MenuItem( "Ειδών", (o, a) => { this.printLineLabels( Strategies.ItemLinesToLabelsStrategy.LabelsType.Items ); } ) );
            printLineLabels.MenuItems.Add( new MenuItem( "Παρτίδων", (o, a) => { this.printLineLabels( Strategies.ItemLinesToLabelsStrategy.LabelsType.Lots ); } ) );
            printLineLabels.MenuItems.Add( new MenuItem( "Διαστάσεων", (o, a) => { this.printLineLabels( Strategies.ItemLinesToLabelsStrategy.LabelsType.Dimensions ); } ) );

            bool editTime = state == ModelFormState.Inserting || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing;
            newLot.Enabled = database.Environment.License.Special_ItemLots && editTime;
            kavaBlanksCheck.Enabled = database.Environment.License.Special_ItemKavaBlanks && editTime;

            items.Add( shoXtra );
            items.Add( newLot );
            items.Add( serialNumbersItem );
            items.Add( kavaBlanksCheck );
            items.Add( barCodeCheck );
            items.Add( vatAnalysis );
            items.Add( showSxolia );
            items.Add( showSxoliaOfLine );
            items.Add( "-" );
            items.Add( showItem );
            items.Add( showVendor );
            items.Add( showLastPurch );
            items.Add( "-" );
            items.Add( print );
            items.Add( printLineLabels );
        }
        /// <summary>
        /// Asks first, with a different question once PrnFlag is above 0. A failed print shows the
        /// error and returns before MarkAsPrinted, so the flag changes only after Print returns
        /// normally.
        /// </summary>
        private void print()
        {
            if( !Quest.Confirm( purchRec.PrnFlag > 0 ? "Το παραστατικό έχει εκτυπωθεί ήδη\r\nΝα εκτυπωθεί πάλι;" : "Να εκτυπωθεί το παραστατικό;", this ) ) return;
            try { 
                purchRec.Print( false );
            } catch( Exception ex ) {
                Quest.Inform( ex.Message, this, "Εκτύπωση" );
                return;
            }
            purchRec.MarkAsPrinted();
        }
        #endregion

        #region dmls
        /// <summary>
        /// Resets the form to an empty new document: both records with their lines, the vendor,
        /// today's date and the current time, series 1, blank descriptions, totals and comment
        /// lines, automatic totals and the company's default shipping means.
        /// </summary>
        protected override void onClearRec()
        {
            //### prepare headered record
            purchRec.Clear();
            purchRec.ClearLines();
            // originalPurchRec is cleared too, so a new document does not carry the stored state
            // of one loaded earlier.
            originalPurchRec.Clear();
            originalPurchRec.ClearLines();
            vendRec.Clear();
            purchRec.InvSeira = 1;
            purchRec.InvDate = DateTime.Today;
            // INVTIME is stored as text in 24-hour HH:mm form, for example "14:05".
            purchRec["INVTIME"] = DateTime.Now.ToString( "HH:mm" );
            purchRec["INVCODE-DESCR"] = "";
            purchRec["VEND-AFM"] = "";
            purchRec["VEND-PHONE"] = "";
            purchRec["PTERMS-DESCR"] = "";

            //### totals
            purchRec["SUB-TOTAL"] = 0;
            purchRec["TAX-TOTAL"] = 0;
            purchRec["EPSUB-TOTAL"] = 0;
            purchRec["EPTAX-TOTAL"] = 0;
            purchRec["SUB-EPSUB-TOTAL"] = 0;
            purchRec["TAX-EPTAX-TOTAL"] = 0;

            //### blank comments
            purchRec["COMMENT-CODE"] = "";
            purchRec["COMMENT1"] = "";
            purchRec["COMMENT2"] = "";
            purchRec["COMMENT3"] = "";
            purchRec["COMMENT4"] = "";
            
            //### default shipvia
            purchRec.ManualTotals = false;
            // Totals start as automatic, and the shipping means starts from the purchases default
            // in company settings, with its description looked up.
            purchRec.ShipVia = database.CompanySettings.PurchasesDefaultShipVia;
            purchRec["SHIPVIA-DESCR"] = database.Artabl.ShippingMeans.GetDescription( purchRec.ShipVia );

            if( commentsButton != null ) commentsButton.SetIcon( ButtonIcon.Pencil );
        }

        /// <summary>
        /// Loads the document twice: into purchRec for the screen, and into originalPurchRec as the
        /// stored state used by update, delete and conversion. A missing document throws, while a
        /// missing vendor only warns and blanks the AFM and phone.
        /// </summary>
        protected override void onLoadRec( PrimaryKey idValues )
        {
            if( !purchRec.LoadRec( idValues ) ) throw new Exception( "Το παραστατικό δεν βρέθηκε!" );

            purchRec.LoadLines();
            originalPurchRec.LoadRec( idValues );
            originalPurchRec.LoadLines();

            //### sup
            VendorRec vendRec = database.Vendors.LoadRec( purchRec.VendNo );
            // The local vendRec hides the field of the same name: the found vendor is copied into
            // the field with CopyFrom, while AFM and phone are read from the local.
            if( vendRec == null ) {
                Quest.Inform( "Ο προμηθευτής \"" + purchRec.VendNo + "\" δεν βρέθηκε!", this );
                purchRec["VEND-AFM"] = String.Empty;
                purchRec["VEND-PHONE"] = String.Empty;
            } else {
                this.vendRec.CopyFrom( vendRec );
                purchRec["VEND-AFM"] = vendRec.Afm;
                purchRec["VEND-PHONE"] = vendRec.Phone1;
            }
            purchRec["INVCODE-DESCR"] = database.Artabl.PurchTypes.GetDescription( purchRec.InvCode );
            purchRec["PTERMS-DESCR"] = database.Artabl.PaymentTerms.GetDescription( purchRec.PayTerms );

            //### comments + footnote
            string fullcomment = purchRec.LoadComment();
            // The stored comment is split into four lines with GetNote. The comment code is
            // blanked, as vendorPopup_CommentCodeHandler never keeps one.
            purchRec["COMMENT-CODE"] = string.Empty;
            purchRec["COMMENT1"] = QuarofenStr.GetNote( fullcomment, 0 );
            purchRec["COMMENT2"] = QuarofenStr.GetNote( fullcomment, 1 );
            purchRec["COMMENT3"] = QuarofenStr.GetNote( fullcomment, 2 );
            purchRec["COMMENT4"] = QuarofenStr.GetNote( fullcomment, 3 );

            //### SXETIKA I.  2 control hack
            purchRec["SX_PAR_1"] = QuarofenStr.SubStr( purchRec.SxetikaParastatika, 0, 40 );
            // The related-documents text is split into the same four 40-character pieces that
            // showExtraData uses.
            purchRec["SX_PAR_2"] = QuarofenStr.SubStr( purchRec.SxetikaParastatika, 40, 40 );
            purchRec["SX_PAR_3"] = QuarofenStr.SubStr( purchRec.SxetikaParastatika, 80, 40 );
            purchRec["SX_PAR_4"] = QuarofenStr.SubStr( purchRec.SxetikaParastatika, 120, 40 );

            // Prices are converted for the screen after loading, and the save callbacks convert
            // them back with ConvertPricesForDatabase; the totals are computed on the screen
            // values.
            purchRec.ConvertPricesForScreen();
            recalculateTotals();
            
            if( commentsButton != null ) commentsButton.SetIcon( purchRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil );
        }

        /// <summary>
        /// Save steps in order: the fuel-type check, the blank lines, the totals (with the manual
        /// totals window when enabled), the eline text, then insertBg inside a transaction. Direct
        /// printing and the markup popup run after the commit, and their errors are shown without
        /// undoing the save.
        /// </summary>
        protected override void onInsertRec()
        {
            // When checkIsKaysimo holds for the type, FUEL_CODE must be non-blank; the exception
            // stops the save before anything is written.
            if( checkIsKaysimo( purchRec.InvCode ) && purchRec["FUEL_CODE"].ToString().Trim() == "" ) {
                throw new Exception( "Στο παραστατικό καυσίμων απαιτείται η εισαγωγή σχετικού παραστατικού κασίμων" );
            }

            recalculateBlanks();
            recalculateTotals( true );
            calculateEline();

            database.Driver.BeginTransaction();
            try {
                // Reset before each attempt, so an earlier failure cannot trigger the screen
                // conversion on this one.
                pricesConvertedForDatabase = false;
                Quest.Progress( "Καταχώρηση...", insertBg, null, this );
                database.Driver.CommitTransaction();
            } catch( Exception ex ) {
                database.Driver.RollbackTransaction();
                // The rollback undoes the database writes but not purchRec in memory, and turning
                // the prices back leaves the screen values ready for another try.
                if( pricesConvertedForDatabase ) purchRec.ConvertPricesForScreen();
                throw ex;
            }

            try {
                // Printing runs only with DirectPrint on, and MarkAsPrinted only when Print(true)
                // returns true.
                if( database.Environment.Flags.IsOn( EmFlags.DirectPrint ) ) {
                    if( purchRec.Print( true ) ) purchRec.MarkAsPrinted();
                    EmLogic.PrintPossibleCashTransaction( this.purchRec );
                }
            } catch( Exception ex ) {
                Quest.Inform( "Η εγγραφή καταχωρήθηκε, αλλά παρουσιάστηκε σφάλμα κατά την εκτύπωση:\r\n" + ex.Message, this );
            }

            if( database.CompanySettings.MarkupAfterPurchase ) {
                try {
                    popupPricesWindow();
                } catch( Exception e ) {
                    Quest.Inform( "Σφάλμα κατά την διαδικασία:\r\n" + e.Message, this );
                }
            }
        }

        /// <summary>
        /// Same sequence as onInsertRec but with saveConvertedBg, which also updates the source
        /// document inside the same transaction.
        /// </summary>
        protected override void onSaveConvertedRec()
        {
            if( checkIsKaysimo( purchRec.InvCode ) && purchRec["FUEL_CODE"].ToString().Trim() == "" ) {
                throw new Exception( "Στο παραστατικό καυσίμων απαιτείται η εισαγωγή σχετικού παραστατικού κασίμων" );
            }

            recalculateBlanks();
            recalculateTotals( true );
            calculateEline();

            database.Driver.BeginTransaction();
            try {
                pricesConvertedForDatabase = false;
                Quest.Progress( "Καταχώρηση...", saveConvertedBg, null, this );
                database.Driver.CommitTransaction();
            } catch( Exception ex ) {
                database.Driver.RollbackTransaction();
                if( pricesConvertedForDatabase ) purchRec.ConvertPricesForScreen();
                throw ex;
            }

            try {
                if( database.Environment.Flags.IsOn( EmFlags.DirectPrint ) ) {
                    if( purchRec.Print( true ) ) purchRec.MarkAsPrinted();
                    EmLogic.PrintPossibleCashTransaction( this.purchRec );
                }
            } catch( Exception ex ) { 
                Quest.Inform( "Η εγγραφή καταχωρήθηκε, αλλά παρουσιάστηκε σφάλμα κατά την εκτύπωση:\r\n" + ex.Message, this ); 
            }

            if( database.CompanySettings.MarkupAfterPurchase ) {
                try {
                    popupPricesWindow();
                } catch( Exception e ) {
                    Quest.Inform( "Σφάλμα κατά την διαδικασία:\r\n" + e.Message, this );
                }
            }
        }

        /// <summary>
        /// Same checks and preparation as an insert, then updateBg replaces the stored document.
        /// There is no direct printing after an update, but the markup popup still runs when
        /// enabled.
        /// </summary>
        protected override void onUpdateRec()
        {
            if( checkIsKaysimo( purchRec.InvCode ) && purchRec["FUEL_CODE"].ToString().Trim()=="" ) {
                throw new Exception( "Στο παραστατικό καυσίμων απαιτείται η εισαγωγή σχετικού παραστατικού κασίμων" );
            }

            recalculateBlanks();
            recalculateTotals( true );
            calculateEline();
            database.Driver.BeginTransaction();
            try {
                pricesConvertedForDatabase = false;
                Quest.Progress( "Καταχώρηση...", updateBg, null, this );
                database.Driver.CommitTransaction();
            } catch( Exception ex ) {
                database.Driver.RollbackTransaction();
                if( pricesConvertedForDatabase ) purchRec.ConvertPricesForScreen();
                throw ex;
            }
            if( database.CompanySettings.MarkupAfterPurchase ) {
                try {
                    popupPricesWindow();
                } catch( Exception e ) {
                    Quest.Inform( "Σφάλμα κατά την διαδικασία:\r\n" + e.Message, this );
                }
            }
        }

        /// <summary>
        /// Only the transaction and deleteBg; no price conversion is involved, so the flag is not
        /// touched.
        /// </summary>
        protected override void onDeleteRec()
        {
            database.Driver.BeginTransaction();
            try {
                Quest.Progress( "Καταχώρηση...", deleteBg, null, this );
                database.Driver.CommitTransaction();
            } catch( Exception ex ) {
                database.Driver.RollbackTransaction();
                throw ex;
            }
        }

        /// <summary>
        /// Runs as the progress worker's DoWork handler while the transaction is open. Its four
        /// steps report 0, 25, 50 and 75 percent (step * 100 / 4).
        /// </summary>
        private void insertBg( object sender, System.ComponentModel.DoWorkEventArgs e )
        {
            System.ComponentModel.BackgroundWorker worker = (System.ComponentModel.BackgroundWorker) sender;
            int stepCount = 4;
            int step = 0;
            worker.ReportProgress( step++ * 100 / stepCount, "Αποθήκευση" );

            purchRec.ConvertPricesForDatabase();
            // From here on a failure must turn the screen prices back; see the rollback path in
            // onInsertRec.
            pricesConvertedForDatabase = true;
            while( EmLogic.InvoiceExists( database, Pin.PurchTypes, purchRec.RelatedInvCode, purchRec.InvSeira, purchRec.InvNo ) ) purchRec.InvNo++;
            // The number is raised past every stored document of the same type and series, so with
            // 57 and 58 taken InvNo ends at 59, and that number is saved as the last one used.
            EmLogic.SetLastInvoiceNum( database, Pin.PurchTypes, purchRec.RelatedInvCode, purchRec.InvSeira, purchRec.InvNo );
            purchRec.Insert();
            purchRec.InsertLines();

            //### full comment... and footnote
            string fullcomment =
                Cv.ToString( purchRec["COMMENT1"] ).PadRight( 68 ) +
                Cv.ToString( purchRec["COMMENT2"] ).PadRight( 68 ) +
                Cv.ToString( purchRec["COMMENT3"] ).PadRight( 68 ) +
                Cv.ToString( purchRec["COMMENT4"] ).PadRight( 68 );
            // The four comment lines are joined at 68-character offsets, and the comment is stored
            // only when it has non-space text.
            if( fullcomment.Trim().Length > 0 ) purchRec.SaveComment( fullcomment );

            worker.ReportProgress( step++ * 100 / stepCount, "Ενημέρωση αποθήκης" );
            // Post(true) is the warehouse update step; the update and delete paths undo it with
            // Post(false) on the original.
            purchRec.Post( true );

            worker.ReportProgress( step++ * 100 / stepCount, "Ενημέρωση γέφυρας" );
            // The bridge post runs only when the type's PaPar08 passes QuarofenStr.Yes with
            // argument 2.
            if( QuarofenStr.Yes( purchRec.RelatedInvCode.PaPar08, 2 ) ) purchRec.PostToBridge( BridgeChangeType.Inserted );

            worker.ReportProgress( step++ * 100 / stepCount, "Δημιουργία εξόφλησης" );
            EmLogic.PerformPossibleCashTransaction( database, purchRec, true );
        }

        /// <summary>
        /// Same steps as insertBg plus a fifth, so progress reads 0, 20, 40, 60 and 80 percent; the
        /// last step writes the conversion result into the source document.
        /// </summary>
        private void saveConvertedBg( object sender, System.ComponentModel.DoWorkEventArgs e )
        {
            System.ComponentModel.BackgroundWorker worker = (System.ComponentModel.BackgroundWorker) sender;
            int stepCount = 5;
            int step = 0;
            worker.ReportProgress( step++ * 100 / stepCount, "Αποθήκευση" );

            purchRec.ConvertPricesForDatabase();
            pricesConvertedForDatabase = true;
            while( EmLogic.InvoiceExists( database, Pin.PurchTypes, purchRec.RelatedInvCode, purchRec.InvSeira, purchRec.InvNo ) ) purchRec.InvNo++;
            EmLogic.SetLastInvoiceNum( database, Pin.PurchTypes, purchRec.RelatedInvCode, purchRec.InvSeira, purchRec.InvNo );
            purchRec.Insert();
            purchRec.InsertLines();

            //### full comment... and footnote
            string fullcomment =
                Cv.ToString( purchRec["COMMENT1"] ).PadRight( 68 ) +
                Cv.ToString( purchRec["COMMENT2"] ).PadRight( 68 ) +
                Cv.ToString( purchRec["COMMENT3"] ).PadRight( 68 ) +
                Cv.ToString( purchRec["COMMENT4"] ).PadRight( 68 );
            if( fullcomment.Trim().Length > 0 ) purchRec.SaveComment( fullcomment );

            worker.ReportProgress( step++ * 100 / stepCount, "Ενημέρωση αποθήκης" );
            purchRec.Post( true );

            worker.ReportProgress( step++ * 100 / stepCount, "Ενημέρωση γέφυρας" );
            if( QuarofenStr.Yes( purchRec.RelatedInvCode.PaPar08, 2 ) ) purchRec.PostToBridge( BridgeChangeType.Inserted );

            worker.ReportProgress( step++ * 100 / stepCount, "Δημιουργία εξόφλησης" );
            EmLogic.PerformPossibleCashTransaction( database, purchRec, true );

            worker.ReportProgress( step++ * 100 / stepCount, "Ενημέρωση αρχικού" );
            updateConvertedRec();
        }

        /// <summary>
        /// Replaces the stored document by deleting the original and inserting purchRec. The
        /// original's posting is reversed, its header, lines and comment are deleted and its cash
        /// transaction is undone; purchRec is then inserted, posted, bridged and paid as in
        /// insertBg. Seven steps report 0, 14, 28, 42, 57, 71 and 85 percent.
        /// </summary>
        private void updateBg( object sender, System.ComponentModel.DoWorkEventArgs e )
        {
            System.ComponentModel.BackgroundWorker worker = (System.ComponentModel.BackgroundWorker) sender;

            int stepCount = 7;
            int step = 0;

            if( originalPurchRec == null ) throw new Exception( "Το αυθεντικό παραστατικό δεν βρέθηκε!" );
            // The printed-document rule is checked before anything is written, so a refusal leaves
            // the database unchanged after the rollback.
            verifyModificationAllowed();

            worker.ReportProgress( step++ * 100 / stepCount, "Αναίρεση ενημέρωσης" );
            // The posting is reversed while the original still exists, so this comes before
            // Delete.
            originalPurchRec.Post( false );

            //### delete original..
            worker.ReportProgress( step++ * 100 / stepCount, "Διαγραφή αρχικού" );
            originalPurchRec.Delete();
            originalPurchRec.DeleteLines();
            originalPurchRec.DeleteComment();

            //### clear possible cash tranasaction and reset the related invoice state
            worker.ReportProgress( step++ * 100 / stepCount, "Ακύρωση εξόφλησης" );
            EmLogic.PerformPossibleCashTransaction( database, originalPurchRec, false );

            //### ...and insert new
            purchRec.ConvertPricesForDatabase();
            // No number search is needed here: type, series and number cannot be changed in
            // Editing, and deleting the original frees its key for the insert.
            pricesConvertedForDatabase = true;
            worker.ReportProgress( step++ * 100 / stepCount, "Αποθήκευση" );
            purchRec.Insert();
            purchRec.InsertLines();

            //### full comment... and footnote
            string fullcomment =
                Cv.ToString( purchRec["COMMENT1"] ).PadRight( 68 ) +
                Cv.ToString( purchRec["COMMENT2"] ).PadRight( 68 ) +
                Cv.ToString( purchRec["COMMENT3"] ).PadRight( 68 ) +
                Cv.ToString( purchRec["COMMENT4"] ).PadRight( 68 );
            if( fullcomment.Trim().Length > 0 ) purchRec.SaveComment( fullcomment );

            worker.ReportProgress( step++ * 100 / stepCount, "Ενημέρωση αποθήκης" );
            purchRec.Post( true );

            worker.ReportProgress( step++ * 100 / stepCount, "Ενημέρωση γέφυρας" );
            // An update posts to the bridge as Updated, under the same PaPar08 rule as an insert.
            if( QuarofenStr.Yes( purchRec.RelatedInvCode.PaPar08, 2 ) ) purchRec.PostToBridge( BridgeChangeType.Updated );

            worker.ReportProgress( step++ * 100 / stepCount, "Δημιουργία εξόφλησης" );
            EmLogic.PerformPossibleCashTransaction( database, purchRec, true );
        }

        /// <summary>
        /// Follows the first half of the update path: the rule check, the posting reversal, the
        /// deletion, the cash undo, then a Deleted bridge post. Four steps report 0, 25, 50 and 75
        /// percent.
        /// </summary>
        private void deleteBg( object sender, System.ComponentModel.DoWorkEventArgs e )
        {
            System.ComponentModel.BackgroundWorker worker = (System.ComponentModel.BackgroundWorker) sender;

            int stepCount = 4;
            int step = 0;

            if( originalPurchRec == null ) throw new Exception( "Το αυθεντικό παραστατικό δεν βρέθηκε!" );
            verifyModificationAllowed();

            //### delete original...
            worker.ReportProgress( step++ * 100 / stepCount, "Ακύρωση ενημέρωσης" );
            originalPurchRec.Post( false );

            worker.ReportProgress( step++ * 100 / stepCount, "Διαγραφή αρχικού" );
            originalPurchRec.Delete();
            originalPurchRec.DeleteLines();
            originalPurchRec.DeleteComment();

            worker.ReportProgress( step++ * 100 / stepCount, "Διαγραφή εξόφλησης" );
            EmLogic.PerformPossibleCashTransaction( database, originalPurchRec, false );

            worker.ReportProgress( step++ * 100 / stepCount, "Ενημέρωση γέφυρας" );
            originalPurchRec.PostToBridge( BridgeChangeType.Deleted );
        }
        #endregion

        /// <summary>
        /// Printed documents may be changed unless the document type forbids it. Types that allow
        /// it always pass. Otherwise the user must be an administrator or hold the
        /// Em_Txns_Purchases_Update_Printed right. Unprinted documents always pass. The exception aborts the
        /// transaction.
        /// </summary>
        private void verifyModificationAllowed()
        {
            //### the day requirement for making invoices read only has passed away
            //### the user may always update as long as it has the rights for that
            if( originalPurchRec.PrnFlag == 0 ) return;
            //### in case the rule is defined in the Pinakas, apply it with validation in DML
            var pinakas = (PurchTypeArtablRec) database.Artabl.PurchTypes.LoadRec( originalPurchRec.InvCode );
            // A missing type throws, which rolls the transaction back. Never is checked before
            // Always, so a type with both set is refused.
            if( pinakas == null ) throw new Exception( "Δεν βρέθηκε ο κωδικός παραστατικού " + originalPurchRec.InvCode );
            if( pinakas.ModificationAllowed_Never ) throw new Exception( "Απαγορεύεται η μεταβολή του εκτυπωμένου παραστατικού" );
            if( pinakas.ModificationAllowed_Always ) return;
            // In the remaining case administrators pass and everyone else needs the update-printed
            // right.
            if( !database.Environment.User.Administrator && !UserRightsMapper.HasRight( database.Environment.User.Rights, EvriRio.UserRight.Em_Txns_Purchases_Update_Printed ) ) throw new Exception( "Δεν έχετε δικαίωμα μεταβολής του εκτυπωμένου παραστατικού" );
        }

        /// <summary>
        /// Records on the source document what was converted: the quantity of each new line is
        /// passed to ConvertQty by item, and the source's PO_* fields then point to the new
        /// document.
        /// </summary>
        private void updateConvertedRec()
        {
            //### setup some stuff
            foreach( PurchLineRec lineRec in purchRec.RelatedModelList( "Lines" ) ) {
                // Example: a source whose quantities are all covered gets Signature 2 and EKREMEI
                // 1, while one only partly covered gets 1 and 0.
                originalPurchRec.ConvertQty( lineRec.Item, lineRec.Qty );
            }
            bool hasFullyConverted = originalPurchRec.IsFullyConverted();

            originalPurchRec.PoCode = purchRec.InvCode;
            originalPurchRec.PoSeira = purchRec.InvSeira;
            originalPurchRec.PoNum = purchRec.InvNo;
            originalPurchRec.PoDate = purchRec.InvDate;
            originalPurchRec.Signature = (hasFullyConverted ? 2 : 1);
            originalPurchRec.Ekkremei = hasFullyConverted ? 1 : 0;
            // Only the listed columns are updated; the lines are then deleted and inserted again
            // so that their converted quantities are stored.
            originalPurchRec.Update( "PO_CODE", "PO_SEIRA", "PO_NUM", "PO_DATE", "SIGNATURE", "EKREMEI" );

            //### rewrite the lines of the original
            originalPurchRec.DeleteLines();
            originalPurchRec.InsertLines();

            // The source is removed only when the conversion setup asked for it and nothing is
            // left to convert; its posting is reversed first, as in deleteBg.
            if( this.originalDelete && hasFullyConverted ) {
                originalPurchRec.Post( false );
                originalPurchRec.Delete();
                originalPurchRec.DeleteLines();
                originalPurchRec.DeleteComment();
                originalPurchRec.PostToBridge( BridgeChangeType.Deleted );
                EmLogic.PerformPossibleCashTransaction( database, originalPurchRec, false );
            }
        }

        #region form drawing and filling
        protected override void onDrawScreen()
        {
            // Labels and rules only; the boxes come from onDoRecordGets or onDoRecordShows at
            // matching row and column pairs.
            Say( 1, 1, "Παραστ." );
            Say( 1, 46, "Α/Α Προμ" );
            Say( 1, 72, "Σειρά" );
            Say( 1, 81, "Α/Α" );
            Line( 2, 1, 130 );
            Say( 3, 1, "Κωδικός" );
            Say( 4, 1, "Επωνυμία" );
            Say( 3, 28, "ΑΦΜ" );
            Say( 5, 1, "Ημ/νία" );
            Say( 6, 1, "Πληρωμή" );
            Say( 4, 64, "Τηλ." );
            Say( 5, 64, "Τόπος αποστ." );
            Say( 6, 64, "Τόπος προορ." );
            Say( 7, 64, "Σκοπός διακ." );
            Line( 8, 1, 130 );
            //### grid is at rows 9..22
            Line( 23, 1, 130 );
            Say( 24, 1, "Εκπτωση" );
            Say( 24, 47, "Αξία εκπτ" );
            Say( 24, 92, "Καθαρή Αξία" );
            Say( 25, 1, "Αξία ΦΠΑ" );
            Say( 25, 47, "Επιβάρυνση" );
            Say( 25, 92, "Σύνολο" );
        }

        protected override void onDoRecordGets( ModelFormState state )
        {
            //### create controls
            QuarofenTextBox invCodeTextBox = this.Get( 1, 10, 4, "INVCODE", invCodeHandler );
            // Edit rights by state: type and number only in Inserting; the series also in
            // ConvertEditing; the vendor fields in Inserting and Editing; grid editing, append,
            // move and delete in Inserting, Editing and ConvertEditing.
            Show( 1, 16, 28, "INVCODE-DESCR" );
            this.Get( 1, 54, 16, "VPNUM" );
            QuarofenTextBox invSeiraTextBox = this.Get( 1, 77, 2, "SEIRA", seiraHandler );
            QuarofenTextBox invNoTextBox = this.Get( 1, 85, 8, "INVNO", invNoHandler );
            commentsButton = this.Button( 1, 95, 3, String.Empty, false, commentsButtonHandler );
            commentsButton.TabStop = false;
            // commentsButton is recreated on each draw, which is why the icon is set here and why
            // other uses check the field for null.
            commentsButton.SetIcon( purchRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil );
            PopupMenuButton( 1, 99, 12, "Επιλογές" );

            //### applying editing limitations
            invCodeTextBox.AllowEdit = state == ModelFormState.Inserting;
            invSeiraTextBox.AllowEdit = (state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing);
            invNoTextBox.AllowEdit = state == ModelFormState.Inserting;

            QuarofenTextBox vendNoTextBox = Get( 3, 10, 10, "VENDNO", vendNoHandler );
            QuarofenTextBox companyTextBox = Get( 4, 10, 35, "COMPANY", companyHandler );
            QuarofenTextBox afmTextBox = Get( 3, 33, 12, "VEND-AFM", afmHandler );
            vendNoTextBox.AllowEdit = (state == ModelFormState.Inserting || state == ModelFormState.Editing);
            companyTextBox.AllowEdit = (state == ModelFormState.Inserting || state == ModelFormState.Editing);
            afmTextBox.AllowEdit = (state == ModelFormState.Inserting || state == ModelFormState.Editing);

            this.Get( 5, 10, 10, "INVDTE", invDateHandler );
            this.Get( 6, 10, 2, "PTERMS", payTermsHandler );
            Show( 6, 14, 30, "PTERMS-DESCR" );

            //### right hand side
            Show( 4, 80, 15, "VEND-PHONE" );
            this.Get( 5, 80, 30, "DA_APO" );
            this.Get( 6, 80, 30, "DA_PROS" );
            this.Get( 7, 80, 30, "DA_SKOPOS" );

            //### grid is at rows 9..22
            this.grid = Grid( 9, 1, 14, 130, "Lines", gridColumns, database.PurchaseLines );
            grid.AllowAppend = (state == ModelFormState.Inserting || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing);
            grid.AllowEdit = (state == ModelFormState.Inserting || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing);
            grid.AllowMoveRow = (state == ModelFormState.Inserting || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing);
            grid.AllowDelete = (state == ModelFormState.Inserting || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing);
            grid.BeforeEdit += grid_BeforeEdit;
            grid.AfterEdit += grid_AfterEdit;
            grid.AfterDelete += grid_AfterDelete;
            grid.ShowRowNumbers = true;

            //### totals
            discountTextBox = Get( 24, 21, 5, 2, "DISC", totalsDiscHandler );
            // DISCSUM, SUB-EPSUB-TOTAL and INVAMT can be edited, and each handler turns the typed
            // target into a header percent; the VAT and surcharge totals are display-only.
            Get( 24, 58, 15, 2, "DISCSUM", totalsDiscAmtHandler );
            Get( 24, 105, 15, 2, "SUB-EPSUB-TOTAL", totalsCleanValueHandler );
            Show( 25, 11, 15, "TAX-EPTAX-TOTAL" ,2, HorizontalAlignment.Right );
            Show( 25, 58, 15, "EPSUB-TOTAL",2, HorizontalAlignment.Right );
            Get( 25, 105, 15, 2, "INVAMT", totalsFinalHandler );
        }
        protected override void onDoRecordShows()
        {
            // Read-only layout at the same positions as onDoRecordGets, with a read-only grid; the
            // comments button and the options menu stay active.
            Show( 1, 10, 4, "INVCODE" );
            Show( 1, 16, 28, "INVCODE-DESCR" );
            Show( 1, 54, 16, "VPNUM" );
            Show( 1, 77, 2, "SEIRA" );
            Show( 1, 85, 8, "INVNO" , 0, HorizontalAlignment.Right );
            commentsButton = this.Button( 1, 95, 3, String.Empty, false, commentsButtonHandler );
            commentsButton.TabStop = false;
            commentsButton.SetIcon( purchRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil );
            PopupMenuButton( 1, 99, 12, "Επιλογές" );

            Show( 4, 80, 15, "VEND-PHONE" );
            Show( 6, 14, 30, "PTERMS-DESCR" );

            Show( 3, 10, 10, "VENDNO" );
            Show( 4, 10, 35, "COMPANY" );
            Show( 3, 33, 12, "VEND-AFM" );
            Show( 5, 10, 10, "INVDTE" );
            Show( 6, 10, 2, "PTERMS" );
            Show( 5, 80, 30, "DA_APO" );
            Show( 6, 80, 30, "DA_PROS" );
            Show( 7, 80, 30, "DA_SKOPOS" );

            //### grid is at rows 9..22
            this.grid = Grid( 9, 1, 14, 130, "Lines", gridColumns, database.PurchaseLines );
            grid.ReadOnly = true;
            grid.ShowRowNumbers = true;

            Show( 24, 21, 5, "DISC", 2, HorizontalAlignment.Right );
            Show( 24, 58, 15, "DISCSUM", 2, HorizontalAlignment.Right );
            Show( 24, 105, 15, "SUB-EPSUB-TOTAL", 2, HorizontalAlignment.Right );
            Show( 25, 11, 15, "TAX-EPTAX-TOTAL", 2, HorizontalAlignment.Right );
            Show( 25, 58, 15, "EPSUB-TOTAL", 2, HorizontalAlignment.Right );
            Show( 25, 105, 15, "INVAMT", 2, HorizontalAlignment.Right );
        }
        #endregion

        #region blanks
        /// <summary>
        /// Adds a line for each blank code found on the item lines, with the summed quantity. It
        /// then moves the separator and all blank lines to the end. A blank code that is already
        /// present as a line is marked as a blank, and its quantity is set to the sum as well.
        /// </summary>
        private void recalculateBlanks()
        {
            // Lines whose item is missing or has no blank code add nothing. Quantities with the
            // same code add up, so 6 and 4 for one code give 10.
            ModelList purchLines = purchRec.RelatedModelList( "Lines" );
            var blanksCost = new Dictionary<string, decimal>();
            foreach( PurchLineRec line in purchLines ) {
                ItemRec itemRec = line.RelatedItem;
                if( itemRec == null ) continue;
                if( itemRec.BlankCode == null ) continue;
                if( itemRec.BlankCode.Length == 0 ) continue;
                if( blanksCost.ContainsKey( itemRec.BlankCode ) == false ) blanksCost[itemRec.BlankCode] = 0;
                blanksCost[itemRec.BlankCode] += line.Qty;
            }

            if( blanksCost.Count > 0 ) {
                foreach( string blankCode in blanksCost.Keys ) {
                    // An existing line with that code becomes a blank line and takes the summed
                    // quantity; its earlier quantity is overwritten, not added to.
                    PurchLineRec blankLine = (PurchLineRec) purchLines.FindModelHaving( "ITEM", blankCode );
                    if( blankLine != null ) {
                        blankLine.IsKeno = true;
                        blankLine.Qty = blanksCost[blankCode];
                        continue;
                    }
                    ItemRec itemRec = database.Items.LoadRec( blankCode );
                    // A blank code without an item stops the whole method: lines already added
                    // stay, but nothing is reordered and the totals are not refreshed here.
                    if( itemRec == null ) {
                        Quest.Inform( "Ο κωδικός \"" + blankCode + "\" που αναφέρεται ως κενό είδος δεν βρέθηκε", this );
                        return;
                    }
                    blankLine = (PurchLineRec) database.PurchaseLines.Create();
                    itemRecToPurchLineRec( itemRec, "", "", "", blankLine );
                    blankLine.Qty = blanksCost[blankCode];
                    blankLine.IsKeno = true;
                    blankLine.Recalculate( purchRec.DiscPerCent );
                    purchLines.Add( blankLine );
                }

                // The separator item code comes from company settings, with "-" when that setting
                // is empty.
                string blanksSeparator = database.CompanySettings.PurchasesSeparatorItem.Length > 0 ? database.CompanySettings.PurchasesSeparatorItem : "-";
                //### move the separator and the blank lines to the end of the list
                var blankLineSelected = new List<IModel>();
                // One pass removes the separators and lifts the blank lines out; i-- after
                // RemoveAt keeps the next row from being skipped.
                for( int i = 0; i < purchLines.Count; i++ ) {
                    if( ((PurchLineRec) purchLines[i]).Item == blanksSeparator ) {
                        purchLines.RemoveAt( i );
                        i--;
                        continue;
                    }
                    if( ((PurchLineRec) purchLines[i]).IsKeno ) {
                        blankLineSelected.Add( purchLines[i] );
                        purchLines.RemoveAt( i );
                        i--;
                    }
                }
                if( blankLineSelected.Count > 0 ) {
                    // A separator line with quantity 0 is added only when its item exists, and the
                    // blank lines follow in their previous relative order.
                    ItemRec blankSep = database.Items.LoadRec( blanksSeparator );
                    if( blankSep != null ) {
                        PurchLineRec sepLine = (PurchLineRec) database.PurchaseLines.Create();
                        itemRecToPurchLineRec( blankSep, "", "", "", sepLine );
                        sepLine.Qty = 0;
                        purchLines.Add( sepLine );
                    }
                    foreach( var line in blankLineSelected ) purchLines.Add( line );
                }
                recalculateTotals();
            }
        }
        #endregion

        #region taxation
        /// <summary>
        /// Reads FHMCode of the code from the sales types table with the same "Ω" filter; no match
        /// gives an empty string.
        /// </summary>
        private string getFHMCode( string parastCode )
        {
            string additionalFilter = "PA_CODE < 'Ω'"; //this is necessary to avoid deposit type records (which are also located in Artabl table PA). These begin from "ω"
            SalesTypeArtablRec parast = (SalesTypeArtablRec) database.Artabl.SaleTypes.UserLookup( parastCode, additionalFilter, this );
            if( parast != null ) {
                return parast.FHMCode;
            }
            else {
                return "";
            }
        }
        /// <summary>
        /// True only when the purchase type is found and its IsKaysimo value passes
        /// QuarofenStr.Yes; a type that is not found gives false.
        /// </summary>
        private bool checkIsKaysimo( string parastCode)
        {

            string additionalFilter = "PA_CODE < 'Ω'"; //this is necessary to avoid deposit type records (which are also located in Artabl table PA). These begin from "ω"
            PurchTypeArtablRec parast = (PurchTypeArtablRec) database.Artabl.PurchTypes.UserLookup( parastCode, additionalFilter, this );
            if( parast != null ) {
                if( QuarofenStr.Yes( parast.IsKaysimo ) ) {
                    return true;
                }
                else {
                    return false;
                }
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Looks up the code in the sales types table and returns its GsisInvCode, or an empty
        /// string when nothing is found.
        /// </summary>
        private string getGsisCodeFromQuarofenCode( string parastCode )
        {
            string additionalFilter = "PA_CODE < 'Ω'"; //this is necessary to avoid deposit type records (which are also located in Artabl table PA). These begin from "ω"
            SalesTypeArtablRec parast = (SalesTypeArtablRec) database.Artabl.SaleTypes.UserLookup( parastCode, additionalFilter, this );
            if( parast != null ) {
                return parast.GsisInvCode;
            }
            else {
                return "";
            }
        }

        /// <summary>
        /// Same lookup as above, returning GsisSeira.
        /// </summary>
        private string getGsisSeriaFromQuarofenCode( string parastCode )
        {
            string additionalFilter = "PA_CODE < 'Ω'"; //this is necessary to avoid deposit type records (which are also located in Artabl table PA). These begin from "ω"
            SalesTypeArtablRec parast = (SalesTypeArtablRec) database.Artabl.SaleTypes.UserLookup( parastCode, additionalFilter, this );
            if( parast != null ) {
                return parast.GsisSeira;
            }
            else {
                return "";
            }
        }

        private string getKaysimoCode()
        {
            // Only the first line's item is read; an empty document or an unknown item gives an
            // empty code.
            ModelList lines = purchRec.RelatedModelList("Lines");
            if (lines.Count < 1)
                return "";
            PurchLineRec txnLine = (PurchLineRec)lines[0];
            ItemRec item = database.Items.LoadRec(txnLine.Item);
            if( item==null)
                return "";
            return item.KaysimoCode;
        }

        private decimal getKaysimoQty()
        {
            // Quantity of the first line, or 0 when there are no lines.
            ModelList lines = purchRec.RelatedModelList("Lines");
            if (lines.Count < 1)
                return 0;
            PurchLineRec txnLine = (PurchLineRec)lines[0];
            return txnLine.Qty;
        }


        /// <summary>
        /// Fills the eline data from purchRec and stores its text in purchRec.Eline, which becomes
        /// empty when GetElineData gives null. The issuer is the company AFM and the counterpart is
        /// the header's VEND-AFM.
        /// </summary>
        private void calculateEline()
         {
            EvriRio.Gsis.ElineData eline= new EvriRio.Gsis.ElineData();
            eline=purchRec.GetElineData();
            if (eline != null)
            {
                eline.IssuerAfm = database.CompanySettings.CompanyAfm;
                eline.PersonAfm = purchRec["VEND-AFM"].ToString();
                eline.EsdType = getFHMCode(purchRec.InvCode);
                if (checkIsKaysimo(purchRec.InvCode))
                {
                    string kaysimoCode = getKaysimoCode();
                    decimal kaysimoQty = getKaysimoQty();
                    // Example: a qty of 12.5 formats as "12.5", or "12,5" under a comma-decimal
                    // culture, which Replace turns into "12.5"; the card number is then "?", the
                    // code, "!" and "12.5". A qty of 0 formats as an empty string.
                    string kaysimoQtyString = kaysimoQty.ToString("#####.###");
                    eline.PersonCardNumber = "?" + kaysimoCode + "!" + kaysimoQtyString.Replace(",",".");
                }
                else
                {
                    eline.PersonCardNumber = "";
                    // Only when the code returned for InvCode equals "215" are the voided-invoice
                    // fields filled from the related PO_* document.
                    if (getGsisCodeFromQuarofenCode(purchRec.InvCode) == "215" )
                    {
                        eline.VoidedInvoiceType = getGsisCodeFromQuarofenCode(purchRec.PoCode);
                        eline.VoidedInvoiceNumber = purchRec.PoNum;
                        eline.VoidedInvoiceSeries =  getGsisSeriaFromQuarofenCode(purchRec.PoCode) ;
                    }
                }
            }
            purchRec.Eline = eline == null ? "" : eline.GetEline();
        }
        #endregion
    }

}
