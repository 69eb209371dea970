/*
 * Builds a tabbed dialog for editing the single settings record held by the database, then saves
 * it when the user commits. The constructor lays out all eighteen tab pages and loads or creates
 * the record. It fills the description companions of the lookup codes and only then binds the
 * record to the controls by attribute name. Lookup fields check typed codes against their
 * sub-tables through the validate methods, which also write the matching "-DESCR" key. Most pages
 * carry a "Παράμετροι" button that opens a drop-down menu of sub-tables, each editable in its own
 * modal list form. onCommit writes the record back and closes the dialog only when saving
 * succeeds.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using EvriRio;

namespace Em {
    /// <summary>
    /// Every page is drawn on a character grid: the first coordinate is the row, the second the
    /// column, and widths are counted in columns.
    /// </summary>
    public class SettingsForm : QuarofenForm {
        /// <summary>
        /// Source of the settings table, of the sub-tables used for lookups and parameter menus,
        /// and of the system parameter records read when a sub-table editor opens.
        /// </summary>
        private EmDatabase database;
        /// <summary>
        /// The single record edited by the form; it is loaded in the constructor and passed to
        /// Settings.Save on commit.
        /// </summary>
        private SettingsRec settingsRec;
        /// <summary>
        /// Size of the form and of the tab control in grid units; drawScreen passes the same values
        /// to SetSize and Tabs, so both stay the same size.
        /// </summary>
        private int cols = 107;
        private int rows = 21;
        /// <summary>
        /// col1 and col2 hold the label and input of the left block, col3 and col4 the label and
        /// input of the right block, which holds the parameter button and the custom-field
        /// captions.
        /// </summary>
        private int col1 = 1;
        private int col2 = 17;
        private int col3 = 55;
        private int col4 = 72;
        /// <summary>
        /// Width of every custom-field caption input created by addCustomFieldCaptions.
        /// </summary>
        private int customFieldsCaptionWidth = 20;
        /// <summary>
        /// The order matters: the controls must exist before Bind, and afterLoad must fill the
        /// "-DESCR" keys before Bind, or the description boxes would open empty.
        /// </summary>
        public SettingsForm(EmDatabase database) {
            this.database = database;
            drawScreen();
            settingsRec = database.Settings.LoadOrCreate();
            afterLoad();
            Bind(settingsRec);
        }
        /// <summary>
        /// The order of the Add calls is the order of the tabs on screen; adding a page means
        /// writing a create method and adding it here.
        /// </summary>
        private void drawScreen() {
            List<QuarofenTabPage> pages = new List<QuarofenTabPage>();
            pages.Add(createGeneralPage());
            pages.Add(createItemsPage());
            pages.Add(createCustomersPage());
            pages.Add(createVendorsPage());
            pages.Add(createAxiogrsPage());
            pages.Add(createAccountsPage());
            pages.Add(createWarrantiesPage());
            pages.Add(createInstallationsPage());
            pages.Add(createSalesPage());
            pages.Add(createPurchasesPage());
            pages.Add(createIncomesPage());
            pages.Add(createPaymentsPage());
            pages.Add(createDiakinisiPage());
            pages.Add(createParagogiPage());
            pages.Add(createCorrectionsPage());
            pages.Add(createAxTxnsPage());
            pages.Add(createEcoTxnsPage());
            pages.Add(createWorkNotesPage());
            // Sets the window caption.
            Text = "Εταιρία";
            SetSize(rows, cols);
            // The tab control starts at row 1, column 1 and spans the same rows and columns as the
            // form. The cast is needed to reach the WinForms tab properties below.
            TabControl tabControl = (TabControl)Tabs(1, 1, rows, cols, pages.ToArray());
            // With eighteen pages the tabs do not fit on one line. Multiline wraps them onto
            // several rows, and FillToRight stretches each row to the full width.
            tabControl.SizeMode = System.Windows.Forms.TabSizeMode.FillToRight;
            tabControl.Multiline = true;
        }
        /// <summary>
        /// Company details on the left, numeric and yes/no options with credentials on the right,
        /// and four report header lines below a separator.
        /// </summary>
        private QuarofenTabPage createGeneralPage() {
            QuarofenTabPage page = new QuarofenTabPage("Γενικά");
            page.Say(1, col1, "Επωνυμία");
            page.Say(2, col1, "Εμπορικός τίτλος");
            page.Say(3, col1, "Επάγγελμα");
            page.Say(4, col1, "Α.Φ.Μ.");
            page.Say(5, col1, "Δ.Ο.Υ.");
            page.Say(6, col1, "Διεύθυνση");
            page.Say(7, col1, "Περιοχή");
            page.Say(8, col1, "Πόλη");
            page.Say(9, col1, "Τ.Κ.");
            page.Say(10, col1, "Τηλέφωνο");
            page.Say(11, col1, "Fax");
            page.Say(12, col1, "Email");
            page.Say(13, col1, "Website");
            // Plain text inputs pass -1 as the fifth argument and no validator, so whatever is
            // typed is stored under the attribute name as it stands.
            page.Get(1, col2, 30, "COMPANY_NAME", -1, HorizontalAlignment.Left, null);
            page.Get(2, col2, 30, "COMPANY_TITLE", -1, HorizontalAlignment.Left, null);
            page.Get(3, col2, 30, "COMPANY_INDUSTRY", -1, HorizontalAlignment.Left, null);
            // Widths differ by field (15 for the tax number, 7 for the postal code, 30 for names
            // and addresses) and set the size of the input box.
            page.Get(4, col2, 15, "COMPANY_AFM", -1, HorizontalAlignment.Left, null);
            page.Get(5, col2, 20, "COMPANY_DOY", -1, HorizontalAlignment.Left, null);
            page.Get(6, col2, 30, "COMPANY_ADDRESS1", -1, HorizontalAlignment.Left, null);
            page.Get(7, col2, 30, "COMPANY_ADDRESS2", -1, HorizontalAlignment.Left, null);
            page.Get(8, col2, 20, "COMPANY_CITY", -1, HorizontalAlignment.Left, null);
            page.Get(9, col2, 7, "COMPANY_ZIP", -1, HorizontalAlignment.Left, null);
            page.Get(10, col2, 15, "COMPANY_PHONE", -1, HorizontalAlignment.Left, null);
            page.Get(11, col2, 15, "COMPANY_FAX", -1, HorizontalAlignment.Left, null);
            page.Get(12, col2, 30, "COMPANY_EMAIL", -1, HorizontalAlignment.Left, null);
            page.Get(13, col2, 30, "COMPANY_WEBSITE", -1, HorizontalAlignment.Left, null);
            page.Say(1, col3, "Δεκαδικά τιμής");
            page.Say(2, col3, "Δεκαδικά αξίας");
            page.Say(3, col3, "Τιμές με ΦΠΑ");
            page.Say(4, col3, "Τιμοκ/γος λιανικής");
            page.Say(5, col3, "Οριο ΚΕΠΥΟ");
            page.Say(6, col3, "Οριο Τιμολογίων");
            page.Say(7, col3, "Κενές γρ. θεωρημ.");
            page.Say(8, col3, "Ημ/νία τελ. ΜΥΦ");
            page.Say(9, col3, "Κωδικός ΜΥΦ");
            page.Say(10, col3, "Συνθηματικό ΜΥΦ");
            page.Say(11, col3, "Κωδ. Ελέγχου ΑΦΜ");
            page.Say(12, col3, "Συνθ. Ελέγχου ΑΦΜ");
            // Single-column fields with a range validator. The hint text three columns to the
            // right repeats the range the validator applies.
            page.Get(1, col4, 1, "PRICE_DEC_DIGITS", 0, HorizontalAlignment.Right, validateRange06);
            page.Say(1, col4 + 3, "(0-6)");
            page.Get(2, col4, 1, "VALUE_DEC_DIGITS", 0, HorizontalAlignment.Right, validateRange06);
            page.Say(2, col4 + 3, "(0-6)");
            // The validator rewrites the answer to one of the two letters in the "(N/O)" hint, so
            // this field never holds anything else.
            page.Get(3, col4, 1, "PRICES_INCL_VAT", -1, HorizontalAlignment.Left, validateYesNo);
            page.Say(3, col4 + 3, "(N/O)");
            page.Get(4, col4, 1, "LIANIKI_PRICE_CODE", -1, HorizontalAlignment.Left, validateRange15);
            page.Say(4, col4 + 3, "(1-5)");
            // Right-aligned numeric inputs pass 0 as the fifth argument, where the text fields
            // pass -1.
            page.Get(5, col4, 6, "KEPYO_LIMIT", 0, HorizontalAlignment.Right, null);
            page.Get(6, col4, 6, "INVOICE_WARN_LIMIT", 0, HorizontalAlignment.Right, null);
            page.Get(7, col4, 2, "THEOR_BLANK_LINES", 0, HorizontalAlignment.Right, null);
            // Placed with Show, the same call used for lookup descriptions, not with Get, so no
            // validator is attached to this date.
            page.Show(8, col4, 10, "LAST_MYF_TXN_DATE", -1, HorizontalAlignment.Left);
            page.Get(9, col4, 30, "MYFUSERNAME", -1, HorizontalAlignment.Left, null);
            page.Get(10, col4, 30, "MYFPASSWORD", -1, HorizontalAlignment.Left, null);
            page.Get(11, col4, 30, "CHECKVATUSERNAME", -1, HorizontalAlignment.Left, null);
            page.Get(12, col4, 30, "CHECKVATPASSWORD", -1, HorizontalAlignment.Left, null);
            
            // Horizontal rule at row 14 across 98 columns, between the upper blocks (rows 1 to 13)
            // and the report headers.
            page.Line(14, 1, 98);
            page.Say(15, 1, "Επικεφ. εκτυπ. 1");
            page.Say(16, 1, "Επικεφ. εκτυπ. 2");
            page.Say(17, 1, "Επικεφ. εκτυπ. 3");
            page.Say(18, 1, "Επικεφ. εκτυπ. 4");
            // Header inputs are 80 columns wide starting at col2 (17), so they reach column 96,
            // inside the 98-column rule above.
            page.Get(15, col2, 80, "REPORTS_HEADER_1", -1, HorizontalAlignment.Left, null);
            page.Get(16, col2, 80, "REPORTS_HEADER_2", -1, HorizontalAlignment.Left, null);
            page.Get(17, col2, 80, "REPORTS_HEADER_3", -1, HorizontalAlignment.Left, null);
            page.Get(18, col2, 80, "REPORTS_HEADER_4", -1, HorizontalAlignment.Left, null);
            return page;
        }
        /// <summary>
        /// Left block of default values for new items, right block with the parameter button and
        /// custom-field captions, laid out from row 1 again.
        /// </summary>
        private QuarofenTabPage createItemsPage() {
            QuarofenTabPage page = new QuarofenTabPage("Αποθήκη");
            int row = 1;
            // Heading 50 columns wide at the top of the left block; the field rows follow from row
            // 2.
            page.Say(row, col1, 50, "Προεπιλεγμένες τιμές", true);
            ++row;
            page.Say(row, col1, "Κατηγ. ΦΠΑ 1");
            // Lookup pattern used on most pages: a narrow code input at col2 and, four columns to
            // its right, a Show box bound to the same attribute name plus "-DESCR". The validator
            // fills that box.
            page.Get(row, col2, 1, "ITEMS_DEFAULT_TAXCODE1", validateTaxCode);
            page.Show(row, col2 + 4, 25, "ITEMS_DEFAULT_TAXCODE1-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            page.Say(row, col1, "Κατηγ. ΦΠΑ 2");
            page.Get(row, col2, 1, "ITEMS_DEFAULT_TAXCODE2", validateTaxCode);
            page.Show(row, col2 + 4, 25, "ITEMS_DEFAULT_TAXCODE2-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            page.Say(row, col1, "Ομάδα");
            page.Get(row, col2, 2, "ITEMS_DEFAULT_CLASS", validateItemsClass);
            page.Show(row, col2 + 4, 25, "ITEMS_DEFAULT_CLASS-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            page.Say(row, col1, "Κατηγορία");
            page.Get(row, col2, 2, "ITEMS_DEFAULT_CATEGORY", validateItemsCategory);
            page.Show(row, col2 + 4, 25, "ITEMS_DEFAULT_CATEGORY-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            page.Say(row, col1, "Μον. μέτρησης");
            page.Get(row, col2, 2, "ITEMS_DEFAULT_UNITMS", validateUnitMs);
            page.Show(row, col2 + 4, 25, "ITEMS_DEFAULT_UNITMS-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            page.Say(row, col1, "Λογιστ. Αγορές");
            // Ledger link fields take free text with no lookup, so they have no description box.
            page.Get(row, col2, 20, "ITEMS_DEFAULT_GLLINKAG", -1, HorizontalAlignment.Left, null); ++row;
            page.Say(row, col1, "Λογιστ. Πωλήσεις");
            page.Get(row, col2, 20, "ITEMS_DEFAULT_GLLINKPV", -1, HorizontalAlignment.Left, null); ++row;
            // row goes back to 1 so the right block starts at the top of the page, level with the
            // left block's heading.
            row = 1;
            paramsButton(page, ref row, col3, itemsParameters);
            // Trace with four strings, two numbers and two dates: paramsButton leaves row at 3, so
            // the heading sits on row 3, string captions on rows 4 to 7, number captions on 8 and
            // 9, and date captions on 10 and 11.
            addCustomFieldCaptions(page, ref row, col3, col4, customFieldsCaptionWidth, CustomFieldDomain.Items, 4, 2, 2);
            return page;
        }
        /// <summary>
        /// Default values for new customers, drawn with the same lookup pattern as the items page,
        /// followed by numeric and free-text defaults.
        /// </summary>
        private QuarofenTabPage createCustomersPage() {
            QuarofenTabPage page = new QuarofenTabPage("Πελάτες");
            int row = 1;
            page.Say(row, col1, 50, "Προεπιλεγμένες τιμές", true);
            ++row;
            page.Say(row, col1, "Επάγγελμα");
            page.Get(row, col2, 2, "CUSTS_DEFAULT_JOB", validateJob);
            page.Show(row, col2 + 4, 25, "CUSTS_DEFAULT_JOB-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            page.Say(row, col1, "Τρόπος πληρωμής");
            page.Get(row, col2, 2, "CUSTS_DEFAULT_PTERMS", validatePayTerms);
            page.Show(row, col2 + 4, 25, "CUSTS_DEFAULT_PTERMS-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            page.Say(row, col1, "Δρομολόγιο");
            page.Get(row, col2, 2, "CUSTS_DEFAULT_DROM", validateDrom);
            page.Show(row, col2 + 4, 25, "CUSTS_DEFAULT_DROM-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            page.Say(row, col1, "Περιοχή");
            page.Get(row, col2, 2, "CUSTS_DEFAULT_TERR", validateTerr);
            page.Show(row, col2 + 4, 25, "CUSTS_DEFAULT_TERR-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            page.Say(row, col1, "Πωλητής");
            page.Get(row, col2, 2, "CUSTS_DEFAULT_SALESMN", validateSalesMan);
            page.Show(row, col2 + 4, 25, "CUSTS_DEFAULT_SALESMN-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            page.Say(row, col1, "Χαρακτ/σμός");
            page.Get(row, col2, 2, "CUSTS_DEFAULT_FEATURE", validateFeature);
            page.Show(row, col2 + 4, 25, "CUSTS_DEFAULT_FEATURE-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            page.Say(row, col1, "Πρακτορείο");
            page.Get(row, col2, 2, "CUSTS_DEFAULT_PRAKTOREIO", validatePraktoreio);
            page.Show(row, col2 + 4, 25, "CUSTS_DEFAULT_PRAKTOREIO-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            page.Say(row, col1, "Ομάδα");
            page.Get(row, col2, 2, "CUSTS_DEFAULT_GROUP", validateCustGroup);
            page.Show(row, col2 + 4, 25, "CUSTS_DEFAULT_GROUP-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            page.Say(row, col1, "Πλαφόν");
            // Limit and discount are right-aligned with 2 as the fifth argument, where the other
            // numeric fields use 0 and text fields use -1.
            page.Get(row, col2, 12, "CUSTS_DEFAULT_LIMIT", 2, HorizontalAlignment.Right, null);
            ++row;
            page.Say(row, col1, "Εκπτ%");
            page.Get(row, col2, 6, "CUSTS_DEFAULT_DISC", 2, HorizontalAlignment.Right, null);
            ++row;
            page.Say(row, col1, "Ζώνη τιμών");
            // The range hints next to the price and zone codes are text only. No validator is
            // attached, so the single character is stored as typed.
            page.Get(row, col2, 1, "CUSTS_DEFAULT_PRICECODE", -1, HorizontalAlignment.Left, null);
            page.Say(row, col2 + 4, "(1-5, 9, 0)");
            ++row;
            page.Say(row, col1, "Ζώνη ομάδας");
            page.Get(row, col2, 1, "CUSTS_DEFAULT_ZONH_OMD", -1, HorizontalAlignment.Left, null);
            page.Say(row, col2 + 4, "(1-9, 0)");
            ++row;
            page.Say(row, col1, "Προθ. λογιστικής");
            page.Get(row, col2, 15, "CUSTS_DEFAULT_STATCODE", -1, HorizontalAlignment.Left, null);
            ++row;
            page.Say(row, col1, "Κωδ. Γέφυρας");
            page.Get(row, col2, 15, "CUSTS_DEFAULT_BRIDGECODE", -1, HorizontalAlignment.Left, null);
            ++row;
            // Return to row 1 for the right block, as on the items page. The increment just above
            // has no effect after this.
            row = 1;
            paramsButton(page, ref row, col3, custsParameters);
            addCustomFieldCaptions(page, ref row, col3, col4, customFieldsCaptionWidth, CustomFieldDomain.Customers, 4, 2, 2);
            return page;
        }
        /// <summary>
        /// Same layout as the customers page with the VENDS_ attribute prefix. A representative
        /// lookup and a payment zone take the place of salesman, price code and zone group.
        /// </summary>
        private QuarofenTabPage createVendorsPage() {
            QuarofenTabPage page = new QuarofenTabPage("Προμηθευτές");
            int row = 1;
            page.Say(row, col1, 50, "Προεπιλεγμένες τιμές", true);
            ++row;
            page.Say(row, col1, "Επάγγελμα");
            page.Get(row, col2, 2, "VENDS_DEFAULT_JOB", validateJob);
            page.Show(row, col2 + 4, 25, "VENDS_DEFAULT_JOB-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            page.Say(row, col1, "Τρόπος πληρωμής");
            page.Get(row, col2, 2, "VENDS_DEFAULT_PTERMS", validatePayTerms);
            page.Show(row, col2 + 4, 25, "VENDS_DEFAULT_PTERMS-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            page.Say(row, col1, "Δρομολόγιο");
            page.Get(row, col2, 2, "VENDS_DEFAULT_DROM", validateDrom);
            page.Show(row, col2 + 4, 25, "VENDS_DEFAULT_DROM-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            page.Say(row, col1, "Περιοχή");
            page.Get(row, col2, 2, "VENDS_DEFAULT_TERR", validateTerr);
            page.Show(row, col2 + 4, 25, "VENDS_DEFAULT_TERR-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            page.Say(row, col1, "Αντιπρόσωπος");
            page.Get(row, col2, 2, "VENDS_DEFAULT_ANTIPR", validateAntipr);
            page.Show(row, col2 + 4, 25, "VENDS_DEFAULT_ANTIPR-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            page.Say(row, col1, "Χαρακτ/σμός");
            page.Get(row, col2, 2, "VENDS_DEFAULT_FEATURE", validateFeature);
            page.Show(row, col2 + 4, 25, "VENDS_DEFAULT_FEATURE-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            page.Say(row, col1, "Πρακτορείο");
            page.Get(row, col2, 2, "VENDS_DEFAULT_PRAKTOREIO", validatePraktoreio);
            page.Show(row, col2 + 4, 25, "VENDS_DEFAULT_PRAKTOREIO-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            page.Say(row, col1, "Ομάδα");
            page.Get(row, col2, 2, "VENDS_DEFAULT_GROUP", validateVendGroup);
            page.Show(row, col2 + 4, 25, "VENDS_DEFAULT_GROUP-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            // Label and input share a line here. The result is the same as the two-line form used
            // on the customers page.
            page.Say(row, col1, "Πλαφόν");    page.Get(row, col2, 12, "VENDS_DEFAULT_LIMIT", 2, HorizontalAlignment.Right, null);
            ++row;
            page.Say(row, col1, "Εκπτ%");     page.Get(row, col2, 6, "VENDS_DEFAULT_DISC", 2, HorizontalAlignment.Right, null);
            ++row;
            page.Say(row, col1, "Ζώνη πληρ."); page.Get(row, col2, 1, "VENDS_DEFAULT_PRPLHR", -1, HorizontalAlignment.Left, null);
            page.Say(row, col2 + 4, "(1-9)");
            ++row;
            page.Say(row, col1, "Προθ. λογιστικής"); page.Get(row, col2, 15, "VENDS_DEFAULT_STATCODE", -1, HorizontalAlignment.Left, null);
            ++row;
            page.Say(row, col1, "Κωδ. Γέφυρας");     page.Get(row, col2, 15, "VENDS_DEFAULT_BRIDGECODE", -1, HorizontalAlignment.Left, null);
            ++row;
            row = 1;
            paramsButton(page, ref row, col3, vendsParameters);
            addCustomFieldCaptions(page, ref row, col3, col4, customFieldsCaptionWidth, CustomFieldDomain.Vendors, 4, 2, 2);
            return page;
        }
        /// <summary>
        /// Pages from here on mostly have no defaults block, only the parameter button and the
        /// custom-field captions in the right block.
        /// </summary>
        private QuarofenTabPage createAxiogrsPage() {
            QuarofenTabPage page = new QuarofenTabPage("Αξιόγραφα");
            int row = 1;            
            paramsButton(page, ref row, col3, axiogrParameters);
            addCustomFieldCaptions(page, ref row, col3, col4, customFieldsCaptionWidth, CustomFieldDomain.Axiogrs, 4, 2, 2);
            return page;
        }
        private QuarofenTabPage createAccountsPage() {
            QuarofenTabPage page = new QuarofenTabPage("Λογαριασμοί");
            int row = 1;            
            paramsButton(page, ref row, col3, accountsParameters);
            addCustomFieldCaptions(page, ref row, col3, col4, customFieldsCaptionWidth, CustomFieldDomain.Accounts, 4, 2, 2);
            return page;
        }
        /// <summary>
        /// This page has no parameter button, so its custom-field heading starts at row 1 and its
        /// eight captions fill rows 2 to 9.
        /// </summary>
        private QuarofenTabPage createWarrantiesPage() {
            QuarofenTabPage page = new QuarofenTabPage("Εγγυήσεις");
            int row = 1;            
            addCustomFieldCaptions(page, ref row, col3, col4, customFieldsCaptionWidth, CustomFieldDomain.Warranties, 4, 2, 2);
            return page;
        }        
        private QuarofenTabPage createInstallationsPage() {
            QuarofenTabPage page = new QuarofenTabPage("Εγκαταστάσεις");
            int row = 1;            
            paramsButton(page, ref row, col3, installationsParameters);
            addCustomFieldCaptions(page, ref row, col3, col4, customFieldsCaptionWidth, CustomFieldDomain.Installations, 4, 2, 2);
            return page;
        }
        /// <summary>
        /// Sales options and defaults: a separator item code checked against the items table, then
        /// a default shipping means lookup.
        /// </summary>
        private QuarofenTabPage createSalesPage() {
            QuarofenTabPage page = new QuarofenTabPage("Πωλήσεις");
            int row = 1;
            page.Say(row, col1, 30, "Επιλογές", true);
            ++row;
            page.Say(row, col1, "Διαχωρ. εγγυοδ.");
            // 18 columns wide because it holds an item code, not a two-character sub-table code.
            // validateItem may replace the typed text with the code of the item it finds.
            page.Get(row, col2, 18, "SALES_SEPARATOR_ITEM", validateItem);
            // Two increments leave row 4 blank between the options block and the defaults heading.
            ++row;
            ++row;
            page.Say(row, col1, 50, "Προεπιλεγμένες τιμές", true);
            ++row;
            page.Say(row, col1, "Μετφ. μέσο");
            page.Get(row, col2, 2, "SALES_DEFAULT_SHIPVIA", validateShipVia);
            page.Show(row, col2 + 4, 25, "SALES_DEFAULT_SHIPVIA-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            row = 1;
            paramsButton(page, ref row, col3, salesParameters);
            addCustomFieldCaptions(page, ref row, col3, col4, customFieldsCaptionWidth, CustomFieldDomain.Sales, 4, 2, 2);
            return page;
        }
        private QuarofenTabPage createPurchasesPage() {
            QuarofenTabPage page = new QuarofenTabPage("Αγορές");
            int row = 1;
            page.Say(row, col1, 30, "Επιλογές", true);
            ++row;
            page.Say(row, col1, "Διαχωρ. εγγυοδ.");
            page.Get(row, col2, 18, "PURCHASES_SEPARATOR_ITEM", validateItem);
            ++row;
            // Check box bound to MARKUP_AFTER_PURCHASE, placed at column 1 on the row under the
            // separator item and unchecked by default.
            page.CheckBox(row, 1, "MARKUP_AFTER_PURCHASE", "Markup μετά από καταχώρηση", false, null);
            ++row;
            ++row;
            page.Say(row, col1, 30, "Προεπιλεγμένες τιμές", true);
            ++row;
            page.Say(row, col1, "Μετφ. μέσο");
            page.Get(row, col2, 2, "PURCHASES_DEFAULT_SHIPVIA", validateShipVia);
            page.Show(row, col2 + 4, 25, "PURCHASES_DEFAULT_SHIPVIA-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            row = 1;
            paramsButton(page, ref row, col3, purchasesParameters);
            addCustomFieldCaptions(page, ref row, col3, col4, customFieldsCaptionWidth, CustomFieldDomain.Purchases, 4, 2, 2);
            return page;
        }
        private QuarofenTabPage createIncomesPage() {
            QuarofenTabPage page = new QuarofenTabPage("Εισπράξεις");
            int row = 1;            
            paramsButton(page, ref row, col3, incomesParameters);
            addCustomFieldCaptions(page, ref row, col3, col4, customFieldsCaptionWidth, CustomFieldDomain.Incomes, 4, 2, 2);
            return page;
        }        
        private QuarofenTabPage createPaymentsPage() {
            QuarofenTabPage page = new QuarofenTabPage("Πληρωμές");
            int row = 1;            
            paramsButton(page, ref row, col3, paymentsParameters);
            addCustomFieldCaptions(page, ref row, col3, col4, customFieldsCaptionWidth, CustomFieldDomain.Payments, 4, 2, 2);
            return page;
        }
        /// <summary>
        /// The next two pages repeat the sales page's defaults block with only the shipping means
        /// lookup, under their own attribute prefixes.
        /// </summary>
        private QuarofenTabPage createDiakinisiPage() {
            QuarofenTabPage page = new QuarofenTabPage("Διακίνηση");
            int row = 1;
            page.Say(row, col1, 50, "Προεπιλεγμένες τιμές", true);
            ++row;
            page.Say(row, col1, "Μετφ. μέσο");
            page.Get(row, col2, 2, "DIAKINISI_DEFAULT_SHIPVIA", validateShipVia);
            page.Show(row, col2 + 4, 25, "DIAKINISI_DEFAULT_SHIPVIA-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            row = 1;
            paramsButton(page, ref row, col3, diakinisiParameters);
            addCustomFieldCaptions(page, ref row, col3, col4, customFieldsCaptionWidth, CustomFieldDomain.Diakinish, 4, 2, 2);
            return page;
        }
        private QuarofenTabPage createParagogiPage() {
            QuarofenTabPage page = new QuarofenTabPage("Παραγωγή");
            int row = 1;
            page.Say(row, col1, 50, "Προεπιλεγμένες τιμές", true);
            ++row;
            page.Say(row, col1, "Μετφ. μέσο");
            page.Get(row, col2, 2, "PARAGOGI_DEFAULT_SHIPVIA", validateShipVia);
            page.Show(row, col2 + 4, 25, "PARAGOGI_DEFAULT_SHIPVIA-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            row = 1;
            paramsButton(page, ref row, col3, paragogiParameters);
            addCustomFieldCaptions(page, ref row, col3, col4, customFieldsCaptionWidth, CustomFieldDomain.Paragogi, 4, 2, 2);
            return page;
        }
        /// <summary>
        /// Draws the defaults heading with no fields under it, then resets row for the right block.
        /// </summary>
        private QuarofenTabPage createCorrectionsPage() {
            QuarofenTabPage page = new QuarofenTabPage("Διορθώσεις");
            int row = 1;
            page.Say(row, col1, 50, "Προεπιλεγμένες τιμές", true);
            ++row;
            row = 1;
            paramsButton(page, ref row, col3, correctionsParameters);
            addCustomFieldCaptions(page, ref row, col3, col4, customFieldsCaptionWidth, CustomFieldDomain.Corrections, 4, 2, 2);            
            return page;
        }
        private QuarofenTabPage createAxTxnsPage() {
            QuarofenTabPage page = new QuarofenTabPage("Κινήσεις αξ/φων");
            int row = 1;            
            paramsButton(page, ref row, col3, axTxnsParameters);
            addCustomFieldCaptions(page, ref row, col3, col4, customFieldsCaptionWidth, CustomFieldDomain.AxTxns, 4, 2, 2);
            return page;
        }
        private QuarofenTabPage createEcoTxnsPage() {
            QuarofenTabPage page = new QuarofenTabPage("Οικον. κινήσεις");
            int row = 1;            
            paramsButton(page, ref row, col3, ecoTxnsParameters);
            addCustomFieldCaptions(page, ref row, col3, col4, customFieldsCaptionWidth, CustomFieldDomain.EcoTxns, 4, 2, 2);
            return page;
        }
        /// <summary>
        /// Same single shipping means default as the movement and production pages, under the
        /// WORKNOTES_ prefix.
        /// </summary>
        private QuarofenTabPage createWorkNotesPage() {
            QuarofenTabPage page = new QuarofenTabPage("Δελτία εργασίας");
            int row = 1;
            page.Say(row, col1, 50, "Προεπιλεγμένες τιμές", true);
            ++row;
            page.Say(row, col1, "Μετφ. μέσο");
            page.Get(row, col2, 2, "WORKNOTES_DEFAULT_SHIPVIA", validateShipVia);
            page.Show(row, col2 + 4, 25, "WORKNOTES_DEFAULT_SHIPVIA-DESCR", -1, HorizontalAlignment.Left);
            ++row;
            row = 1;
            paramsButton(page, ref row, col3, workNotesParameters);
            addCustomFieldCaptions(page, ref row, col3, col4, customFieldsCaptionWidth, CustomFieldDomain.WorkNotes, 4, 2, 2);
            return page;
        }
        /// <summary>
        /// Adds a heading and one label plus text input per custom field, strings first, then
        /// numbers, then dates, and advances the caller's row past them. Every page except the
        /// general one calls it with counts 4, 2 and 2, so each such page has eight caption fields.
        /// </summary>
        private void addCustomFieldCaptions(QuarofenTabPage page, ref int row, int captionsCol, int getsCol, int getsWidth,
                                            CustomFieldDomain domain, int strCount, int numCount, int dateCount) {
            // The heading takes the current row, and the post-increment makes the first caption
            // land on the row below it.
            page.Say(row++, captionsCol, 30, "Τίτλοι ελεύθερων πεδίων", true);
            string descr, field;
            for (int no = 1; no <= strCount; ++no) {
                // Labels read as the type's description plus " #" and the running number,
                // restarting at 1 for each type.
                descr = UiInfoManager.GetDescription(CustomFieldType.String) + " #" + no.ToString();
                // Attribute names take the form <domain code>_CUSTOM_<type code><number>_CAPTION,
                // so the same number is reused across types but the type code keeps the names
                // apart. These names must match the keys the settings record uses.
                field = UiInfoManager.GetCode(domain) + "_CUSTOM_" + UiInfoManager.GetCode(CustomFieldType.String) + no.ToString() + "_CAPTION";
                page.Say(row, captionsCol, descr);
                page.Get(row, getsCol, getsWidth, field, -1, HorizontalAlignment.Left, null);
                ++row;
            }
            for (int no = 1; no <= numCount; ++no) {
                descr = UiInfoManager.GetDescription(CustomFieldType.Number) + " #" + no.ToString();
                field = UiInfoManager.GetCode(domain) + "_CUSTOM_" + UiInfoManager.GetCode(CustomFieldType.Number) + no.ToString() + "_CAPTION";
                page.Say(row, captionsCol, descr);
                page.Get(row, getsCol, getsWidth, field, -1, HorizontalAlignment.Left, null);
                ++row;
            }
            for (int no = 1; no <= dateCount; ++no) {
                descr = UiInfoManager.GetDescription(CustomFieldType.Date) + " #" + no.ToString();
                field = UiInfoManager.GetCode(domain) + "_CUSTOM_" + UiInfoManager.GetCode(CustomFieldType.Date) + no.ToString() + "_CAPTION";
                page.Say(row, captionsCol, descr);
                page.Get(row, getsCol, getsWidth, field, -1, HorizontalAlignment.Left, null);
                ++row;
            }
        }
        /// <summary>
        /// Normalises any answer to the two stored letters, "N" when QuarofenStr.Yes accepts the text
        /// and "O" otherwise. This matches the "(N/O)" hint next to the field. The input is never
        /// rejected.
        /// </summary>
        private bool validateYesNo(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            bool yes = QuarofenStr.Yes(text);
            text = (yes ? "N" : "O");
            return true;
        }
        /// <summary>
        /// Two validators share range(); they differ only in the bounds they pass, and neither
        /// rejects input because both return true.
        /// </summary>
        private bool validateRange15(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            text = range(text, 1, 5);
            return true;
        }
        private bool validateRange06(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            text = range(text, 0, 6);
            return true;
        }
        /// <summary>
        /// Converts the text with Cv.ToInteger and hands it to QuarofenMath.InRange with the
        /// bounds; the result, turned back into a string, replaces what the user typed.
        /// </summary>
        private string range(string text, int min, int max) {
            return Cv.ToString(QuarofenMath.InRange(Cv.ToInteger(text), min, max));
        }
        /// <summary>
        /// Lookup validators below all follow one pattern. They delegate to the sub-table's
        /// UserLookupValidate, passing the text by ref so it can be rewritten, and pass the
        /// sender's attribute name plus "-DESCR" as the record key that receives the description.
        /// </summary>
        private bool validateTaxCode(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            // FPA categories serve both item tax code fields; the description key comes from
            // whichever text box fired, so each field fills its own description box.
            return database.Artabl.FpaCategories.UserLookupValidate(ref text, boundObj, sender.AttributeName + "-DESCR", true, ownerForm);
        }
        private bool validateItemsClass(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            return database.Artabl.ItemClasses.UserLookupValidate(ref text, boundObj, sender.AttributeName + "-DESCR", true, ownerForm);
        }
        private bool validateItemsCategory(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            return database.Artabl.ItemCategories.UserLookupValidate(ref text, boundObj, sender.AttributeName + "-DESCR", true, ownerForm);
        }
        private bool validateUnitMs(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            return database.Artabl.MeasurementUnits.UserLookupValidate(ref text, boundObj, sender.AttributeName + "-DESCR", true, ownerForm);
        }
        /// <summary>
        /// Jobs, payment terms, routes, territories, features and agencies are shared by the
        /// customer and vendor pages, and the sender's attribute name keeps the two description
        /// keys apart.
        /// </summary>
        private bool validateJob(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            return database.Artabl.Jobs.UserLookupValidate(ref text, boundObj, sender.AttributeName + "-DESCR", true, ownerForm);
        }
        private bool validatePayTerms(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            return database.Artabl.PaymentTerms.UserLookupValidate(ref text, boundObj, sender.AttributeName + "-DESCR", true, ownerForm);
        }
        private bool validateDrom(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            return database.Artabl.Dromologia.UserLookupValidate(ref text, boundObj, sender.AttributeName + "-DESCR", true, ownerForm);
        }
        private bool validateTerr(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            return database.Artabl.Territories.UserLookupValidate(ref text, boundObj, sender.AttributeName + "-DESCR", true, ownerForm);
        }
        private bool validateSalesMan(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            return database.Artabl.Salesmen.UserLookupValidate(ref text, boundObj, sender.AttributeName + "-DESCR", true, ownerForm);
        }
        private bool validateAntipr(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            return database.Artabl.Antiprosopoi.UserLookupValidate(ref text, boundObj, sender.AttributeName + "-DESCR", true, ownerForm);
        }
        private bool validateFeature(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            return database.Artabl.Features.UserLookupValidate(ref text, boundObj, sender.AttributeName + "-DESCR", true, ownerForm);
        }
        private bool validatePraktoreio(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            return database.Artabl.Praktoreia.UserLookupValidate(ref text, boundObj, sender.AttributeName + "-DESCR", true, ownerForm);
        }
        private bool validateCustGroup(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            return database.Artabl.CustomerGroups.UserLookupValidate(ref text, boundObj, sender.AttributeName + "-DESCR", true, ownerForm);
        }
        private bool validateVendGroup(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            return database.Artabl.VendorGroups.UserLookupValidate(ref text, boundObj, sender.AttributeName + "-DESCR", true, ownerForm);
        }
        /// <summary>
        /// Used by every shipping means default (sales, purchases, movement, production and work
        /// notes).
        /// </summary>
        private bool validateShipVia(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            return database.Artabl.ShippingMeans.UserLookupValidate(ref text, boundObj, sender.AttributeName + "-DESCR", true, ownerForm);
        }
        /// <summary>
        /// Empty text is accepted at once, which lets the separator item be cleared. Otherwise
        /// SearchStrategy looks for the text in the items table's ITEM column with ownerForm as
        /// owner. If it finds nothing, the field is rejected.
        /// </summary>
        private bool validateItem(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            if (text.Length == 0) return true;
            PrimaryKey pk = SearchStrategy.SearchingFor(database.Items, "ITEM", text, ownerForm);
            if (pk == null) return false;
            // The found key is cast to a dictionary and its ITEM entry replaces the typed text, so
            // the stored value is the item code that was found, not the search text. The cast
            // assumes the returned key is a dictionary with an ITEM entry.
            text = Cv.ToString(((Dictionary<string, object>)pk)["ITEM"]);
            return true;
        }
        /// <summary>
        /// Places a 17-column drop-down button at the given row and column that calls the handler
        /// when clicked. It then moves row down by two, one for the button and one blank row,
        /// before the custom-field heading.
        /// </summary>
        private void paramsButton(QuarofenTabPage page, ref int row, int col, QuarofenButtonClickHandler handler) {
            int width = 17;
            QuarofenButton button = page.Button(row, col, width, "Παράμετροι", false, handler);
            button.SetIcon(ButtonIcon.DropDown);
            button.TextImageRelation = TextImageRelation.TextBeforeImage;
            row += 2;
        }
        /// <summary>
        /// Each parameter handler below lists the sub-tables offered in its page's menu, in display
        /// order; a null entry becomes a separator line.
        /// </summary>
        private void itemsParameters(QuarofenButton sender, Form ownerForm) {
            artablParametersMenu(sender, new SubTable[] {
                database.Artabl.Warehouses,
                null,
                database.Artabl.FpaCategories,
                database.Artabl.MeasurementUnits,
                database.Artabl.ItemClasses,
                database.Artabl.ItemCategories,
                null,
                database.Artabl.ItemColors,
                database.Artabl.ItemSizes,
                database.Artabl.Item3dDim,
                database.Artabl.ItemColorGroups,
                database.Artabl.ItemSizeGroups,
                database.Artabl.Item3dDimGroups });
        }
        /// <summary>
        /// Customers and vendors share every sub-table except one: salesmen and customer groups
        /// here, representatives and vendor groups for vendors.
        /// </summary>
        private void custsParameters(QuarofenButton sender, Form ownerForm) {
            artablParametersMenu(sender, new SubTable[] {
                database.Artabl.Jobs,
                database.Artabl.PaymentTerms,
                database.Artabl.Salesmen,
                database.Artabl.Dromologia,
                database.Artabl.Features,
                database.Artabl.Praktoreia,
                database.Artabl.Territories,
                database.Artabl.CustomerGroups });
        }
        private void vendsParameters(QuarofenButton sender, Form ownerForm) {
            artablParametersMenu(sender, new SubTable[] {
                database.Artabl.Jobs,
                database.Artabl.PaymentTerms,
                database.Artabl.Antiprosopoi,
                database.Artabl.Dromologia,
                database.Artabl.Features,
                database.Artabl.Praktoreia,
                database.Artabl.Territories,
                database.Artabl.VendorGroups });
        }
        private void axiogrParameters(QuarofenButton sender, Form ownerForm) {
            artablParametersMenu(sender, new SubTable[] {
                database.Artabl.AxiogrTypes,
                database.Artabl.AxiogrStatuses,
                database.Artabl.Banks });
        }
        private void accountsParameters(QuarofenButton sender, Form ownerForm) {
            artablParametersMenu(sender, new SubTable[] {
                database.Artabl.Banks });
        }
        private void warrantiesParameters(QuarofenButton sender, Form ownerForm) {
            artablParametersMenu(sender, new SubTable[] {
                });
        }
        private void installationsParameters(QuarofenButton sender, Form ownerForm) {
            artablParametersMenu(sender, new SubTable[] {
                database.Artabl.InstallationCategories,
                database.Artabl.Technicians,
                database.Artabl.Dromologia,
                database.Artabl.ShippingMeans
            });
        }
        /// <summary>
        /// Transaction pages list their own types and journals first, then a separator, then the
        /// shared sub-tables their documents use.
        /// </summary>
        private void salesParameters(QuarofenButton sender, Form ownerForm) {
            artablParametersMenu(sender, new SubTable[] {
                database.Artabl.SaleTypes,
                database.Artabl.SaleJournals,
                null,
                database.Artabl.PaymentTerms,
                database.Artabl.Dromologia,
                database.Artabl.ShippingMeans,
                database.Artabl.Praktoreia,
                database.Artabl.Salesmen
            });
        }
        private void purchasesParameters(QuarofenButton sender, Form ownerForm) {
            artablParametersMenu(sender, new SubTable[] {
                database.Artabl.PurchTypes,
                database.Artabl.PurchJournals,
                null,
                database.Artabl.PaymentTerms,
                database.Artabl.Dromologia,
                database.Artabl.ShippingMeans,
                database.Artabl.Praktoreia,
                database.Artabl.Antiprosopoi
            });
        }
        private void incomesParameters(QuarofenButton sender, Form ownerForm) {
            artablParametersMenu(sender, new SubTable[] {
                database.Artabl.IncomeTypes,
                database.Artabl.IncomeJournals,
                null,
                database.Artabl.AxiogrTypes,
                database.Artabl.Banks
            });
        }
        private void paymentsParameters(QuarofenButton sender, Form ownerForm) {
            artablParametersMenu(sender, new SubTable[] {
                database.Artabl.PaymentTypes,
                database.Artabl.PaymentJournals,
                null,
                database.Artabl.AxiogrTypes,
                database.Artabl.Banks
            });
        }
        private void diakinisiParameters(QuarofenButton sender, Form ownerForm) {
            artablParametersMenu(sender, new SubTable[] {
                database.Artabl.DiakinisiTypes,
                database.Artabl.DiakinisiJournals,
                null,
                database.Artabl.Warehouses,
                database.Artabl.Dromologia,
                database.Artabl.ShippingMeans
            });
        }
        private void correctionsParameters(QuarofenButton sender, Form ownerForm) {
            artablParametersMenu(sender, new SubTable[] {
                database.Artabl.CorrectionTypes,
                database.Artabl.CorrectionJournals,
                null,
                database.Artabl.Warehouses
            });
        }
        private void paragogiParameters(QuarofenButton sender, Form ownerForm) {
            artablParametersMenu(sender, new SubTable[] {
                database.Artabl.ParagogiTypes,
                database.Artabl.ParagogiJournals,
                null,
                database.Artabl.Warehouses,
                database.Artabl.Dromologia,
                database.Artabl.ShippingMeans
            });
        }
        private void axTxnsParameters(QuarofenButton sender, Form ownerForm) {
            artablParametersMenu(sender, new SubTable[] {
                database.Artabl.AxiogrTxnTypes,
                database.Artabl.AxiogrTxnJournals,
                null,
                database.Artabl.AxiogrTypes,
                database.Artabl.Banks
            });
        }
        private void ecoTxnsParameters(QuarofenButton sender, Form ownerForm) {
            artablParametersMenu(sender, new SubTable[] {
                database.Artabl.EcoTxnTypes,
                database.Artabl.EcoTxnJournals
            });
        }
        private void workNotesParameters(QuarofenButton sender, Form ownerForm) {
            artablParametersMenu(sender, new SubTable[] {
                database.Artabl.WorkNoteTypes,
                database.Artabl.WorkNoteJournals,
                null,
                database.Artabl.Technicians,
                database.Artabl.Dromologia,
                database.Artabl.ShippingMeans
            });
        }
        /// <summary>
        /// Builds a new context menu on each click from the given array and shows it just under the
        /// button's bottom-left corner.
        /// </summary>
        private void artablParametersMenu(QuarofenButton button, SubTable[] subtables) {
            ContextMenu contextMenu = new ContextMenu();
            for (int no = 0; no < subtables.Length; ++no) {
                // A null entry adds a "-" item, which WinForms draws as a separator line.
                if (subtables[no] == null) {
                    contextMenu.MenuItems.Add("-");
                    continue;
                }
                MenuItem menuItem = new MenuItem();
                // The sub-table travels in the item's Tag, so a single click handler serves every
                // item of every menu.
                menuItem.Tag = subtables[no];
                menuItem.Text = subtables[no].Title;
                menuItem.Click += new EventHandler(menuItemClicked);
                contextMenu.MenuItems.Add(menuItem);
            }
            // The offset of button.Height places the menu directly below the button rather than
            // over it.
            contextMenu.Show(button, new Point(0, button.Height));
        }
        /// <summary>
        /// Reads the sub-table back from the clicked item's Tag and loads its editing parameters,
        /// keyed by the Em program and the sub-table's code. It then opens the list editor modally,
        /// owned by this form.
        /// </summary>
        private void menuItemClicked(object sender, EventArgs args) {
            SubTable subtable = (SubTable)((MenuItem)sender).Tag;
            SysParamsEditsRec pare = database.Environment.RootTables.SysParamsEdits.LoadRec(QuarofenProgram.Em, subtable.Code);
            EvriRio.SubTables.ListEditingForm form = new EvriRio.SubTables.ListEditingForm(subtable, pare);
            form.ShowDialog(this);            
        }
        /// <summary>
        /// Fills the "-DESCR" key for each lookup default from the codes already stored, since the
        /// validators only run when a field is edited. Each lookup field added to a page needs a
        /// line here, or its description box opens empty.
        /// </summary>
        private void afterLoad() {
            loadArtablDescrip("ITEMS_DEFAULT_TAXCODE1", database.Artabl.FpaCategories);
            loadArtablDescrip("ITEMS_DEFAULT_TAXCODE2", database.Artabl.FpaCategories);
            loadArtablDescrip("ITEMS_DEFAULT_CLASS", database.Artabl.ItemClasses);
            loadArtablDescrip("ITEMS_DEFAULT_CATEGORY", database.Artabl.ItemCategories);
            loadArtablDescrip("ITEMS_DEFAULT_UNITMS", database.Artabl.MeasurementUnits);
            loadArtablDescrip("CUSTS_DEFAULT_JOB", database.Artabl.Jobs);
            loadArtablDescrip("CUSTS_DEFAULT_PTERMS", database.Artabl.PaymentTerms);            
            loadArtablDescrip("CUSTS_DEFAULT_DROM", database.Artabl.Dromologia);
            loadArtablDescrip("CUSTS_DEFAULT_TERR", database.Artabl.Territories);
            loadArtablDescrip("CUSTS_DEFAULT_SALESMN", database.Artabl.Salesmen);
            loadArtablDescrip("CUSTS_DEFAULT_FEATURE", database.Artabl.Features);
            loadArtablDescrip("CUSTS_DEFAULT_PRAKTOREIO", database.Artabl.Praktoreia);
            loadArtablDescrip("CUSTS_DEFAULT_GROUP", database.Artabl.CustomerGroups);
            loadArtablDescrip("VENDS_DEFAULT_JOB", database.Artabl.Jobs);
            loadArtablDescrip("VENDS_DEFAULT_PTERMS", database.Artabl.PaymentTerms);
            loadArtablDescrip("VENDS_DEFAULT_DROM", database.Artabl.Dromologia);
            loadArtablDescrip("VENDS_DEFAULT_TERR", database.Artabl.Territories);
            loadArtablDescrip("VENDS_DEFAULT_ANTIPR", database.Artabl.Antiprosopoi);
            loadArtablDescrip("VENDS_DEFAULT_FEATURE", database.Artabl.Features);
            loadArtablDescrip("VENDS_DEFAULT_PRAKTOREIO", database.Artabl.Praktoreia);
            loadArtablDescrip("VENDS_DEFAULT_GROUP", database.Artabl.VendorGroups);
            loadArtablDescrip("SALES_DEFAULT_SHIPVIA", database.Artabl.ShippingMeans);
            loadArtablDescrip("PURCHASES_DEFAULT_SHIPVIA", database.Artabl.ShippingMeans);
            loadArtablDescrip("DIAKINISI_DEFAULT_SHIPVIA", database.Artabl.ShippingMeans);
            loadArtablDescrip("PARAGOGI_DEFAULT_SHIPVIA", database.Artabl.ShippingMeans);
            loadArtablDescrip("WORKNOTES_DEFAULT_SHIPVIA", database.Artabl.ShippingMeans);
        }
        /// <summary>
        /// Reads the stored code, converts it with Cv.ToString, and writes the sub-table's
        /// description for it to the companion key. For example, the value of ITEMS_DEFAULT_CLASS
        /// decides what goes into ITEMS_DEFAULT_CLASS-DESCR.
        /// </summary>
        private void loadArtablDescrip(string fieldname, SubTable subtable) {
            settingsRec[fieldname + "-DESCR"] = subtable.GetDescription(Cv.ToString(settingsRec[fieldname]));
        }
        /// <summary>
        /// On a save error the message text is shown and the method returns without closing, so the
        /// dialog stays open with the user's edits. Only a save that throws nothing reaches Close.
        /// </summary>
        protected override void onCommit() {
            try {
                database.Settings.Save(settingsRec);
            }
            catch(Exception exc) {
                Quest.Inform("Παρουσιάστηκε σφάλμα κατά την καταχώρηση:\r\n" + exc.Message, this, null);
                return;
            }
            Close();
        }
    }
}
