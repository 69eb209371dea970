/*
 * Runs Em's document and settings screens as MDI children of a plain container window. Buttons of
 * each form's menu row are clicked by caption, header values are set on the bound record or typed
 * into boxes, and the commit is sent with the lines grid focused. After each save the tests load
 * items, warehouse rows, customers and vendors back from the company database, and check the
 * quantities, values and balances the posting left. Every test builds its own EmCompany and dialog
 * recorder and disposes them through using.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Menus;
using Em;
using Tests.Gl;
using Xunit;

namespace Tests.Em
{
    /// <summary>The Em jobs (JOBS.md EM-1..EM-37) as MainForm's menu handlers run them.</summary>
    public class EmJobsTests
    {
        /// <summary>MainForm.openQuarofenForm: an MDI child of the main window.</summary>
        internal static T open<T>(Form host, T form) where T : QuarofenForm
        {
            // Parenting before Show makes the form open inside the host. Only a StatefulModelForm
            // is switched to interactive mode; any other form is returned as shown.
            form.MdiParent = host;
            form.Show();
            (form as StatefulModelForm)?.InteractiveMode();
            return form;
        }

        /// <summary>A choice of the form's own menu row (Νέα εγγραφή, Διόρθωση, ...).</summary>
        internal static bool choose(Control form, string caption)
        {
            // Depth-first over the control tree, comparing captions after trimming. The first
            // matching QuarofenButton is clicked and the search stops. False means no such button
            // exists and nothing was clicked.
            foreach (Control c in form.Controls)
            {
                if (c is QuarofenButton && c.Text.Trim() == caption) { ((QuarofenButton)c).PerformClick(); return true; }
                if (c.HasChildren && choose(c, caption)) return true;
            }
            return false;
        }

        internal static Form host()
        {
            // A plain window made an MDI container and shown, so that open can parent forms to it.
            // Tests dispose it through using.
            var main = new Form { IsMdiContainer = true };
            main.Show();
            return main;
        }

        /// <summary>
        /// F10 from the lines grid, where the user ends a document. (Under Mono, ClearGets after a
        /// save validates the focused box again once it is unbound and empty; were that PurchForm's
        /// code box, it would open its lookup for "?".)
        /// </summary>
        internal static void commit(QuarofenForm form)
        {
            // Each QuarofenGrid among the direct controls is focused in turn, so the last one ends
            // up active. Nested grids are not looked for, so a form without a direct grid commits
            // from whatever has focus.
            foreach (Control c in form.Controls)
                if (c is QuarofenGrid) form.ActiveControl = c;
            form.PerformCommit();
        }

        /// <summary>The user types into a header box and leaves it (its validator runs).</summary>
        internal static void type(Form form, string attribute, string text)
        {
            foreach (Control c in form.Controls)
            {
                // Only direct children are searched, matched by AttributeName. A box inside a
                // panel is not found, and the method throws.
                var box = c as QuarofenTextBox;
                if (box == null || box.AttributeName != attribute) continue;
                // Focus goes to the box first, so that moving it to a grid afterwards makes the
                // box lose focus and run its validator on the new text.
                form.ActiveControl = box;
                box.Text = text;
                foreach (Control g in form.Controls)
                    if (g is QuarofenGrid) form.ActiveControl = g;
                return;
            }
            throw new Exception("no box " + attribute);
        }

        static void noDialogs(Dialogs dialogs)
        {
            // Dialogs records every dialog shown. A non-empty list fails the test and becomes its
            // message.
            Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
        }

        /// <summary>Νέα εγγραφή, then the header as the user fills it.</summary>
        internal static TransactionMasterRec newDocument(StatefulModelForm form, string code, int no, DateTime date)
        {
            // The click starts a new record on the form. The header is then set on that record
            // directly, not through its boxes.
            choose(form, "Νέα εγγραφή");
            var rec = (TransactionMasterRec)form.IModel;
            rec.InvCode = code;
            rec.InvNo = no;
            rec.InvDate = date;
            return rec;
        }

        internal static global::EvriRio.Record stockLine(IModel master, Table lines, string item, decimal qty, decimal price, string warehouse = "01")
        {
            // Created by the lines table, so it carries that table's columns. Fields are set by
            // column name, and the line joins the master's "Lines" list, which the form's save
            // writes along with the header.
            var line = (global::EvriRio.Record)lines.Create();
            line["ITEM"] = item;
            line["QTY"] = qty;
            line["PRICE"] = price;
            line["APXVROS"] = warehouse;
            master.RelatedModelList("Lines").Add(line);
            return line;
        }

        /// <summary>
        /// A receipt of type ΑΠ for 40 in cash from customer Π001. The customer's YtdPi rises by
        /// 40, the balance becomes 0 − 40 = −40, and the income's total equals the cash amount.
        /// </summary>
        [Fact]
        public void EM11_IncomeFormCreditsTheCustomer()
        {
            using (var em = new EmCompany())
            using (var main = host())
            using (var dialogs = new Dialogs())
            {
                em.Param(em.Db.Artabl.IncomeTypes, "ΑΠ", "Απόδειξη είσπραξης", "+ N");
                em.Person(true, "Π001", "Πελάτης Α");

                var form = open(main, new IncomePaymentForm(em.Db, true));
                var income = (IncomeRec)newDocument(form, "ΑΠ", 1, new DateTime(2024, 5, 6));
                income.PersonCode = "Π001";
                income.CashAmount = 40m;
                commit(form);
                noDialogs(dialogs);
                var cust = em.Db.Customers.LoadRec("Π001");
                Assert.Equal(40m, cust.YtdPi);
                Assert.Equal(-40m, cust.Ypoloipo);
                Assert.Equal(40m, ((IncomeRec)em.Db.Incomes.LoadMany()[0]).TotalAmount);

                // A receipt with no customer is refused and nothing is saved.
                newDocument(form, "ΑΠ", 2, new DateTime(2024, 5, 7));
                // Committed with no PersonCode set. The refusal is shown as a dialog, and the
                // income count stays at the first receipt's 1.
                commit(form);
                Assert.Contains("Πρέπει να ορίσετε συμβαλλόμενο", string.Join("\n", dialogs.Seen));
                Assert.Equal(1, em.Db.Incomes.Count(null));
            }
        }

        [Fact]
        public void EM12_CorrectionFormTakesStockOut()
        {
            using (var em = new EmCompany())
            using (var main = host())
            using (var dialogs = new Dialogs())
            {
                // Type: not a stock count; warehouse "O + N N" (outbound, +, qty, value).
                em.Param(em.Db.Artabl.CorrectionTypes, "ΑΚ", "Ακατάλληλα", "", "O + N N");
                em.Item("A1", "Βίδα", 2.5m);

                var form = open(main, new CorrectionForm(em.Db));
                var corr = newDocument(form, "ΑΚ", 1, new DateTime(2024, 6, 1));
                // Three pieces at 2 each from warehouse 01. The value posted is 3 × 2 = 6, from
                // the line's price rather than the item's 2.5, and the outbound quantity reaches
                // both the item and its warehouse row.
                stockLine(corr, em.Db.CorrectionLines, "A1", 3, 2m);
                commit(form);
                noDialogs(dialogs);
                Assert.Equal(3m, em.Db.Items.LoadRec("A1").YtdExQty);
                Assert.Equal(6m, em.Db.Items.LoadRec("A1").YtdExAj);
                Assert.Equal(3m, em.Db.ItemStorages.LoadRec("01", "A1").YtdExQty);
            }
        }

        [Fact]
        public void EM14_DiakinisiFormMovesStockBetweenWarehouses()
        {
            using (var em = new EmCompany())
            using (var main = host())
            using (var dialogs = MasterFilesTests.answering())
            {
                em.Param(em.Db.Artabl.Warehouses, "02", "Υποκατάστημα");
                // From the line's warehouse out, into the header's counterpart warehouse.
                // Parameter 7 as the type's screen stores it (abbreviation, series, ΓΓΠΣ code 40 and
                // series Α), parameter 8 its "Μεταβολή εκτυπωμένου" choice Ν.
                em.Param(em.Db.Artabl.DiakinisiTypes, "ΔΑ", "Δελτίο διακίνησης", "", "O + N N", "I + N N", "ΔΑ  O", null, null, "ΔΑ   1  40   Α  ", "Ν"); // converts into ΔΑ
                em.Item("A1", "Βίδα", 2.5m);

                var form = open(main, new DiakinisiForm(em.Db));
                var diak = (DiakinisiRec)newDocument(form, "ΔΑ", 1, new DateTime(2024, 6, 2));
                // Five pieces leave warehouse 01, the line's, and arrive at 02, the header's
                // counterpart. Each warehouse row records its side of the move.
                diak.ApXvros = "01";
                diak.DiakApXvros = "02";
                stockLine(diak, em.Db.DiakinisiLines, "A1", 5, 1m);
                commit(form);
                noDialogs(dialogs);
                Assert.Equal(5m, em.Db.ItemStorages.LoadRec("01", "A1").YtdExQty);
                Assert.Equal(5m, em.Db.ItemStorages.LoadRec("02", "A1").YtdEisQty);
                Assert.Equal(5m, em.Db.Items.LoadRec("A1").YtdEisQty);
                // The document's electronic-invoice data takes its invoice type and series from
                // parameter 7 of ΔΑ.
                var eline = em.Db.Diakinisi.LoadMany("INVNO = 1").Cast<DiakinisiRec>().Single().GetElineData();
                Assert.Equal(new[] { "40", "Α" }, new[] { eline.InvoiceType, eline.TheorisiSeries });

                // Transfer 2 of A1 2 + 3, converted (Μετασχηματισμός) into one that takes only
                // the first line: the source stays partly converted.
                var source = (DiakinisiRec)newDocument(form, "ΔΑ", 2, new DateTime(2024, 6, 3));
                source.ApXvros = "01";
                source.DiakApXvros = "02";
                stockLine(source, em.Db.DiakinisiLines, "A1", 2, 1m);
                stockLine(source, em.Db.DiakinisiLines, "A1", 3, 1m);
                commit(form);
                // Μετασχηματισμός starts a new document from the one just saved. Enter goes
                // through the form's own ProcessCmdKey, as the user would press it, before the new
                // number is set.
                choose(form, "Μετασχηματισμός");
                typeof(StatefulModelForm).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { new Message(), Keys.Enter });
                ((DiakinisiRec)form.IModel).InvNo = 3; // as the series box numbers it
                // Dropping the second line leaves only the first line's 2 pieces to be converted.
                form.IModel.RelatedModelList("Lines").RemoveAt(1);
                commit(form);
                // Read in LINENO order: the first source line records its 2 as converted and the
                // second 0, which is what partly converted means here.
                Assert.Equal(new[] { 2m, 0m }, em.Db.DiakinisiLines.LoadMany("INVNO = 2", "LINENO").Cast<DiakinisiLineRec>().Select(l => l.QtyConverted));
            }
        }

        [Fact]
        public void EM15_ParagogiFormProducesFromARecipe()
        {
            using (var em = new EmCompany())
            using (var main = host())
            using (var dialogs = MasterFilesTests.answering())
            {
                // Parameter 7 with ΓΓΠΣ code 40 and series Α, parameter 8 "Μεταβολή εκτυπωμένου" Ν.
                var parType = (global::Em.Artabl.Records.ParagogiTypeArtablRec)em.Param(em.Db.Artabl.ParagogiTypes, "ΔΠ", "Δελτίο παραγωγής", "", "I + N N", "O + N N", "ΔΠ  O", null, null, "ΔΠ   1  40   Α  ", "Ν"); // converts into ΔΠ
                // Both values are read from parameter 7's text, so the stored type record itself
                // exposes the ΓΓΠΣ code and series.
                Assert.Equal(new[] { "40", "Α" }, new[] { parType.GsisInvCode, parType.GsisSeira });
                em.Item("A1", "Αλεύρι");
                em.Item("P1", "Ψωμί");
                // Recipe Σ1 makes 2 of P1 from 3 of A1. ClearLines empties the recipe's line list
                // before the ingredient is added, and the header is inserted before its lines.
                var recipe = (RecipeRec)em.Db.Recipes.Create();
                recipe.CookNo = "Σ1";
                recipe.Descrip = "Ψωμί χωριάτικο";
                recipe.Item = "P1";
                recipe.Qty = 2;
                var ingredient = (RecipeLineRec)em.Db.RecipeLines.Create();
                ingredient.Item = "A1";
                ingredient.Descr = "Αλεύρι";
                ingredient["QTY"] = 3m;
                recipe.ClearLines();
                recipe.Lines.Add(ingredient);
                recipe.Insert();
                recipe.InsertLines();

                var form = open(main, new ParagogiForm(em.Db));
                var par = (ParagogiRec)newDocument(form, "ΔΠ", 1, new DateTime(2024, 6, 3));
                // Typing the recipe code and leaving the box fills the header's product and one
                // line from the recipe; the next three asserts check that lookup.
                type(form, "COOKNO", "Σ1");
                Assert.Equal("Σ1", par.CookNo);
                Assert.Equal("P1", par.ParItem);
                Assert.Single(par.RelatedModelList("Lines"));
                commit(form);
                noDialogs(dialogs);
                // The save posts the recipe's quantities: 2 of P1 in and 3 of A1 out.
                Assert.Equal(2m, em.Db.Items.LoadRec("P1").YtdEisQty);
                Assert.Equal(3m, em.Db.Items.LoadRec("A1").YtdExQty);

                // Once printed, the document is corrected (Διόρθωση) and saved again, as its type
                // allows.
                var printed = (ParagogiRec)em.Db.Paragogi.LoadMany("INVNO = 1")[0];
                printed.PrnFlag = 1;
                printed.Update(new[] { "PRNFLAG" });
                choose(form, "Διόρθωση");
                commit(form);
                noDialogs(dialogs);
                // Still 2 after the second save: the correction reverses the first posting before
                // posting again, so 2 − 2 + 2 = 2 rather than 4.
                Assert.Equal(2m, em.Db.Items.LoadRec("P1").YtdEisQty);

                // The document converted (Μετασχηματισμός) into a second one: the source's line
                // is marked converted.
                choose(form, "Μετασχηματισμός");
                typeof(StatefulModelForm).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { new Message(), Keys.Enter });
                ((ParagogiRec)form.IModel).InvNo = 2; // as the series box numbers it
                commit(form);
                // The first document's line now shows its whole 3 as converted.
                Assert.Equal(3m, ((ParagogiLineRec)em.Db.ParagogiLines.LoadMany("INVNO = 1")[0]).QtyConverted);
            }
        }

        [Fact]
        public void EM23_OptionFlagsAreKeptPerUserAndCompany()
        {
            using (var em = new EmCompany())
            {
                // Επιλογές › Ελεγχος Στοκ clicked, then MainForm.saveMenuFlags at shutdown.
                var options = new MenuEntry("Επιλογές");
                // Adds one entry per flag, plus separators, under Επιλογές. The count of 21 pins
                // that layout.
                em.Environment.Flags.GenerateMenuEntries(options);
                Assert.Equal(21, options.Entries.Count); // 18 flags and 3 separators
                foreach (MenuEntry entry in options.Entries)
                    if (entry.Caption == "Ελεγχος Στοκ") entry.ClickHandler(entry);
                var ucr = em.Environment.RootTables.UserCmps.LoadRec(em.Environment.User.UserName, em.Company.Id);
                // SaveToString takes the stored string by ref and gives back the updated one,
                // which is written back to the same user-company row.
                string flags = ucr.Flags;
                em.Environment.Flags.SaveToString(ref flags);
                ucr.Flags = flags;
                ucr.Update();

                // The next start (loadMenuFlags) finds it on, and only it.
                var next = new EmEnvironment();
                next.Flags.LoadFromString(em.Environment.RootTables.UserCmps.LoadRec(em.Environment.User.UserName, em.Company.Id).Flags);
                Assert.True(next.Flags.IsOn(EmFlags.CheckStock));
                Assert.False(next.Flags.IsOn(EmFlags.DirectPrint));
            }
        }

        [Fact]
        public void EM32_EM33_CompanySettingsAndTheOneWarehouseOfAPlainLicence()
        {
            using (var em = new EmCompany())
            using (var main = host())
            using (var dialogs = new Dialogs())
            {
                // Βοηθητικά › Εταιρία: the settings came from root Sysdata at migration.
                var settings = new SettingsForm(em.Db);
                // Reloads em.Db's cached company settings each time the form closes.
                settings.FormClosed += delegate { em.Db.ReloadCompanySettings(); };
                open(main, settings);
                var rec = (SettingsRec)settings.BoundModel;
                Assert.Equal("Εμπορική Α.Ε.", rec.CompanyName);
                rec.ReportsHeader1 = "ΕΜΠΟΡΙΚΗ Α.Ε. - ΠΑΤΡΑ";
                settings.PerformCommit();
                noDialogs(dialogs);
                // The cached settings show the new header right after the commit.
                Assert.Equal("ΕΜΠΟΡΙΚΗ Α.Ε. - ΠΑΤΡΑ", em.Db.CompanySettings.ReportsHeader1);

                // Βοηθητικά › Αποθηκευτικοί χώροι: one is allowed, a second is refused.
                var form = open(main, new WarehousesForm(em.Db));
                choose(form, "Νέα εγγραφή");
                form.IModel["PA_CODE"] = "01";
                form.IModel["PA_DESCR"] = "Κεντρικός";
                commit(form);
                noDialogs(dialogs);
                Assert.Equal("Κεντρικός", em.Db.Artabl.Warehouses.GetDescription("01"));
                // The second Νέα εγγραφή is refused with the licence message, before any record is
                // started, and the table keeps its one warehouse.
                choose(form, "Νέα εγγραφή");
                Assert.Contains("επιτρέπει μέχρι έναν αποθηκευτικό χώρο", string.Join("\n", dialogs.Seen));
                Assert.Equal(1, em.Db.Artabl.Warehouses.Count());
            }
        }

        [Fact]
        public void EM36_YearOpeningCarriesBalancesIntoTheNextYear()
        {
            using (var em = new EmCompany())
            using (var dialogs = new Dialogs())
            {
                // The last three parameters are the ones EM9's comment spells out. The sale is
                // built, inserted and posted in code, not through SaleForm.
                em.Param(em.Db.Artabl.SaleTypes, "ΤΙΜ", "Τιμολόγιο", null, null, null, null, null, "+ N N", "+ N N", "+ N");
                em.Item("A1", "Βίδα", 2.5m);
                em.Person(true, "Π001", "Πελάτης Α");
                var sale = (SaleRec)em.Db.Sales.Create();
                sale.ClearLines();
                sale.InvCode = "ΤΙΜ";
                sale.InvSeira = 1;
                sale.InvNo = 1;
                sale.InvDate = new DateTime(2024, 11, 5);
                sale.CustNo = "Π001";
                addLine(sale, em.Db.SaleLines, "A1", 4, 2.5m);
                sale.Recalculate();
                sale.Insert();
                sale.InsertLines();
                sale.Post(true);

                // Κλεισίματα › Ανοιγμα έτους with the options form's defaults.
                var info = new YearManagerInfo(em.Db.Year, em.Db.Year.Next(), true);
                YearManager.PerformYearOperation(em.Db, null, info);
                var next = info.Runtime_NextYearDatabase;
                try
                {
                    noDialogs(dialogs);
                    Assert.True(next.DatabaseExists());
                    Assert.NotNull(next.Artabl.SaleTypes.LoadRec("ΤΙΜ"));
                    var item = next.Items.LoadRec("A1");
                    // The sale's 4 pieces out become an opening balance of 0 − 4 = −4 in the new
                    // year, while the new year's own outbound count starts at 0.
                    Assert.Equal(-4m, item.ApEisQty - item.ApExQty);
                    Assert.Equal(0m, item.YtdExQty);
                    // The customer's 12.4 carries over: 10 net (4 × 2.5) plus 2.4 under the line's
                    // tax code 1.
                    Assert.Equal(12.4m, next.Customers.LoadRec("Π001").Ypoloipo);
                }
                finally { next.CloseDatabase(); }
            }
        }

        /// <summary>
        /// OLAP › Σχεδιασμός (the entry MainForm builds), Συλλογή OLAP δεδομένων confirmed, then
        /// the customers chosen as rows: the April sale's net value under its year, on the grid.
        /// </summary>
        [Fact]
        public void EM31_OlapGathersTheSalesAndShowsThemPerCustomerAndYear()
        {
            using (var em = MoreReportsTests.company())
            using (var dialogs = new Dialogs(DialogResult.OK))
            using (var main = DesignersTests.open(em))
            {
                var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                // olapDesignerMenuEntry is private. Calling its click handler opens the OLAP form
                // as the menu would.
                var entry = (MenuEntry)typeof(global::Em.MainForm).GetField("olapDesignerMenuEntry", flags).GetValue(main);
                entry.ClickHandler(entry);
                var form = main.MdiChildren.OfType<global::Em.OLAP.Form>().Single();
                var menu = new ContextMenu();
                // getPopupMenuItems fills the given collection with the form's context menu
                // entries, and the gathering entry is then found by caption.
                typeof(QuarofenForm).GetMethod("getPopupMenuItems", flags).Invoke(form, new object[] { menu.MenuItems });
                var gather = menu.MenuItems.Cast<MenuItem>().First(m => m.Text == "Συλλογή OLAP δεδομένων");
                // ΤΙΑ posts to no vendor here: the sales are gathered, no purchase, no error.
                gather.PerformClick();
                Assert.DoesNotContain("Σφάλμα", string.Join("\n", dialogs.Seen));
                Assert.Contains("Η εργασία ολοκληρώθηκε", string.Join("\n", dialogs.Seen));

                var tia = (ArtablRec)em.Db.Artabl.PurchTypes.LoadRec("ΤΙΑ");
                tia.PaParSet(6, "+ N N N"); // its wholesale purchases post to the vendor, as OLAP gathers them
                tia.Update();
                // The second gathering runs with purchases now included and must also finish
                // without an error.
                gather.PerformClick();
                Assert.DoesNotContain("Σφάλμα", string.Join("\n", dialogs.Seen));

                // What the user reads: the grid's column captions and its rows under them.
                var grid = form.Controls.OfType<QuarofenGrid>().Single();
                // Reads the grid's only row under column col's attribute. Single fails if the grid
                // holds any other number of rows.
                Func<int, string> cell = col => Cv.ToString(grid.BoundModelList.Cast<IModel>().Single()[grid.Columns[col].AttributeName]);
                object model = form.BoundModel;
                // Set by reflection on the runtime model type. The grid is read right after, so
                // each setter changes the grid at once.
                model.GetType().GetProperty("RowsDimension").SetValue(model, "PERSON_CODE");
                Assert.Equal(new[] { "Πελάτες", "2024" }, grid.Columns.Cast<QuarofenGridColumn>().Select(c => c.Caption));
                Assert.Equal("Πελάτης Α", cell(0));
                // 10 is the sale's net value, 4 × 2.5, in the row of customer Π001's name.
                Assert.Equal(10m, Cv.ToDecimal(cell(1)));

                // Δεδομένα: Αγορές, the purchase's 10 of A1 from the vendor beside the sale's 4.
                model.GetType().GetProperty("ValueFunction").SetValue(model, "qtySum");
                // With qtySum, the same cell shows the sale's 4 pieces.
                Assert.Equal(4m, Cv.ToDecimal(cell(1)));
                // Index 1 of the Domain list switches the grid from sales to purchases: the row
                // becomes the vendor, and the cell shows the purchase's 10 pieces.
                form.Controls.OfType<QuarofenDropDownList>().Single(c => c.AttributeName == "Domain").SelectedIndex = 1;
                Assert.Equal(new[] { "Προμηθευτές", "2024" }, grid.Columns.Cast<QuarofenGridColumn>().Select(c => c.Caption));
                Assert.Equal("Προμηθευτής Β", cell(0));
                Assert.Equal(10m, Cv.ToDecimal(cell(1)));
            }
        }

        [Fact]
        public void CompanyDatabaseIsCreatedMigratedAndKeepsItemsAndCustomers()
        {
            using (var em = new EmCompany())
            {
                // Once creation and migration are done, the database's user version equals
                // EmDatabase.StaticSchemeVersion.
                Assert.Equal(EmDatabase.StaticSchemeVersion, em.Db.Driver.GetUserVersion());
                em.Item("A1", "Βίδα", 2.5m);
                em.Person(true, "Π001", "Πελάτης Α");

                var item = em.Db.Items.LoadRec("A1");
                Assert.Equal("Βίδα", item.Descrip);
                Assert.Equal(2.5m, item.Price);
                var cust = em.Db.Customers.LoadRec("Π001");
                Assert.Equal("Πελάτης Α", cust.Company);
                // A code with no record loads as null, not an exception.
                Assert.Null(em.Db.Customers.LoadRec("Π002"));

                // Αλλαγή χρήσης: the year the user last opened is found again (em.db, lower case).
                Assert.Equal(em.Db.Year.Id, QuarofenUi.YearSelection(em.Environment.RootTables, em.Environment.User,
                    em.Company, "", QuarofenProgram.Em, false, em.Db.Year, null).Id);
            }
        }

        /// <summary>A document line as the grid's item, quantity and price cells fill it.</summary>
        internal static void addLine(IModel master, Table lines, string item, decimal qty, decimal price)
        {
            // Cast to the base shared by sale and purchase lines, so EM9, EM10 and EM36 use one
            // helper. The description repeats the code, the tax code is "1" and the warehouse is
            // 01.
            var line = (SaleLinePurchLineBaseRec)lines.Create();
            line.Item = item;
            line.Descrip = item;
            line.TaxCode = "1";
            line.Qty = qty;
            line.Price = price;
            line.ApXvros = "01";
            master.RelatedModelList("Lines").Add(line);
        }

        static PrimaryKey key(string code, int no)
        {
            // SEIRA is fixed at 1, the series the documents here use.
            var pk = new PrimaryKey();
            pk["INVCODE"] = code;
            pk["SEIRA"] = 1;
            pk["INVNO"] = no;
            return pk;
        }

        [Fact]
        public void EM9_SaleFormPostsASaleAndItsCorrection()
        {
            using (var em = new EmCompany())
            using (var main = host())
            using (var dialogs = new Dialogs())
            {
                // Τ.Δ.: χονδρική "+ N N", εξαγωγή αποθήκης "+ N N", πελάτης χρέωση "+ N".
                em.Param(em.Db.Artabl.SaleTypes, "ΤΙΜ", "Τιμολόγιο", null, null, null, null, null, "+ N N", "+ N N", "+ N");
                var a1 = em.Item("A1", "Βίδα", 2.5m);
                a1.BlankCode = "K1"; // each piece goes out with a blank (κενό) K1
                a1.Update();
                em.Item("K1", "Κενό", 0m);
                em.Person(true, "Π001", "Πελάτης Α");

                var form = open(main, new SaleForm(em.Db));
                choose(form, "Νέα εγγραφή");
                var sale = (SaleRec)form.IModel;
                sale.InvCode = "ΤΙΜ";
                sale.InvNo = 1;
                sale.InvDate = new DateTime(2024, 4, 2);
                sale.CustNo = "Π001";
                addLine(sale, em.Db.SaleLines, "A1", 4, 2.5m);
                commit(form);
                noDialogs(dialogs);
                // Four pieces at 2.5 give YtdExQty 4 and CXondrAj 4 × 2.5 = 10. The customer owes
                // 12.4, which is 10 net plus 2.4 under tax code 1, and the blank K1 goes out by
                // the same 4.
                Assert.Equal(4m, em.Db.Items.LoadRec("A1").YtdExQty);
                Assert.Equal(10m, em.Db.Items.LoadRec("A1").CXondrAj);
                Assert.Equal(12.4m, em.Db.Customers.LoadRec("Π001").Ypoloipo);
                Assert.Equal(4m, em.Db.ItemStorages.LoadRec("01", "A1").YtdExQty);
                Assert.Equal(4m, em.Db.Items.LoadRec("K1").YtdExQty);

                // Διόρθωση to 6 pieces: the first posting is reversed, the new one posted.
                form.EditState(key("ΤΙΜ", 1));
                ((SaleLineRec)form.IModel.RelatedModelList("Lines")[0]).Qty = 6;
                commit(form);
                noDialogs(dialogs);
                Assert.Equal(1, em.Db.Sales.Count(null));
                Assert.Equal(6m, em.Db.Items.LoadRec("A1").YtdExQty);
                // 18.6 = 6 × 2.5 × 1.24. The first 12.4 was reversed before the new amount was
                // posted; without the reversal the balance would be 31.
                Assert.Equal(18.6m, em.Db.Customers.LoadRec("Π001").Ypoloipo);
                // The blank line the first save added follows the 6 pieces.
                form.EditState(key("ΤΙΜ", 1));
                Assert.Equal(new[] { "A1 6", "K1 6" }, form.IModel.RelatedModelList("Lines").Cast<SaleLineRec>()
                    .Select(l => l.Item + " " + l.Qty.ToString("0")));
                Assert.Equal(6m, em.Db.Items.LoadRec("K1").YtdExQty);
            }
        }

        [Fact]
        public void EM10_PurchFormPostsAPurchase()
        {
            using (var em = new EmCompany())
            using (var main = host())
            using (var dialogs = new Dialogs())
            {
                em.Param(em.Db.Artabl.PurchTypes, "ΤΙΑ", "Τιμολόγιο αγοράς", null, null, null, null, null, "+ N N", "+ N N", "+ N");
                var a1 = em.Item("A1", "Βίδα", 2.5m);
                a1.BlankCode = "K1"; // each piece comes in with a blank (κενό) K1
                a1.Update();
                em.Item("K1", "Κενό", 0m);
                em.Person(false, "Π100", "Προμηθευτής");

                var form = open(main, new PurchForm(em.Db));
                choose(form, "Νέα εγγραφή");
                var purch = (PurchRec)form.IModel;
                purch.InvCode = "ΤΙΑ";
                purch.InvNo = 7;
                purch.InvDate = new DateTime(2024, 3, 1);
                purch.VendNo = "Π100";
                // Eight pieces at 1 each, bought from vendor Π100.
                addLine(purch, em.Db.PurchaseLines, "A1", 8, 1m);
                // Ctrl+E (Υπολογισμός κενών Κάβας) adds the blank line; the user then makes it 10
                // pieces, and the blank line follows them at the save.
                press(form, Keys.E | Keys.Control);
                // Right after Ctrl+E, the K1 line matches A1's 8 pieces.
                Assert.Equal(new[] { "A1 8", "K1 8" }, purch.RelatedModelList("Lines").Cast<PurchLineRec>()
                    .Select(l => l.Item + " " + l.Qty.ToString("0")));
                ((PurchLineRec)purch.RelatedModelList("Lines")[0]).Qty = 10;
                commit(form);
                noDialogs(dialogs);
                // Ten pieces of A1 at 1 give VXondrAj 10, and K1 comes in by 10 as well. The
                // vendor is credited 12.4, which is 10 net plus 2.4 under tax code 1.
                var item = em.Db.Items.LoadRec("A1");
                Assert.Equal(10m, item.YtdEisQty);
                Assert.Equal(10m, item.VXondrAj);
                Assert.Equal(10m, em.Db.Items.LoadRec("K1").YtdEisQty);
                // The vendor is credited: balance = Χρέωση - Πίστωση.
                Assert.Equal(12.4m, em.Db.Vendors.LoadRec("Π100").YtdPi);
                Assert.Equal(-12.4m, em.Db.Vendors.LoadRec("Π100").Ypoloipo);
                // The next number for ΤΙΑ in series 1 is 8, one after the saved 7.
                Assert.Equal(8, EmLogic.GetNextInvoiceNum(em.Db, global::Em.Artabl.Pin.PurchTypes, (ArtablRec)em.Db.Artabl.PurchTypes.LoadRec("ΤΙΑ"), 1));
            }
        }

        /// <summary>The form's own shortcut key (ProcessCmdKey), as the user presses it.</summary>
        static void press(Form form, Keys keys)
        {
            // Looked up on Control, where ProcessCmdKey is declared, and dispatched to the form's
            // override. The empty Message only fills the by-ref parameter.
            var msg = new Message();
            typeof(Control).GetMethod("ProcessCmdKey", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(form, new object[] { msg, keys });
        }

        [Fact]
        public void ALL14_VatNumberChecksFillThePersonFromViesAndTheRegistry()
        {
            using (var em = new EmCompany())
            using (var services = new TaxServicesStandIn())
            using (var main = host())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                // The lookup credentials are stored in the company's settings before the form
                // opens.
                var settings = em.Db.Settings.LoadOrCreate();
                settings.CheckVatUserName = "quarofen";
                settings.CheckVatPassword = "quarofen";
                em.Db.Settings.Save(settings);
                var form = open(main, new PersonForm(true, em.Db));
                choose(form, "Νέα εγγραφή");
                var person = (PersonRec)form.IModel;

                // Alt+V: VIES (GR goes as EL), name and "street number zip - city" split into the fields.
                person.AfmCountry = "GR";
                person.Afm = "123123128";
                press(form, Keys.Alt | Keys.V);
                Assert.Equal(new[] { "ΑΛΦΑ ΕΜΠΟΡΙΚΗ Α.Ε.", "ΕΡΜΟΥ 12", "10563", "ΑΘΗΝΑ" }, new[] { person.Company, person.Address1, person.Zip, person.City });

                // Alt+W: the registry, with the company's credentials; replaces them, and the tax office.
                person.Afm = "800123456";
                press(form, Keys.Alt | Keys.W);
                Assert.Equal(new[] { "ΒΗΤΑ ΤΕΧΝΙΚΗ Ο.Ε.", "ΤΣΙΜΙΣΚΗ 45", "54623", "ΘΕΣΣΑΛΟΝΙΚΗ", "Δ' ΘΕΣΣΑΛΟΝΙΚΗΣ" }, new[] { person.Company, person.Address1, person.Zip, person.City, person.Doy });

                // The registry out of reach right after: the failure is told, the tax office stays.
                person.Doy = "Α' ΑΘΗΝΩΝ";
                // The registry address is read from local storage and saved with a suffix, so the
                // next Alt+W cannot reach it. It is restored right after that press, before any
                // assertion can fail and leave it changed.
                string aadeUrl = LocalStorage.LoadKey("AadeUrl", "");
                LocalStorage.SaveKey("AadeUrl", aadeUrl + "-off");
                press(form, Keys.Alt | Keys.W);
                LocalStorage.SaveKey("AadeUrl", aadeUrl);
                Assert.Contains(dialogs.Seen, s => s.Contains("Πρόβλημα στην επικοινωνία"));
                Assert.Equal("Α' ΑΘΗΝΩΝ", person.Doy);

                // A number neither knows: both say so and leave the fields.
                person.Afm = "999000018";
                // Counted before the two presses, so only the messages they raise are checked.
                int seen = dialogs.Seen.Count;
                press(form, Keys.Alt | Keys.V);
                press(form, Keys.Alt | Keys.W);
                Assert.Equal(2, dialogs.Seen.Skip(seen).Count(s => s.Contains("Το ΑΦΜ δεν επιβεβαιώνεται")));
                // The company name from the earlier Alt+W stays.
                Assert.Equal("ΒΗΤΑ ΤΕΧΝΙΚΗ Ο.Ε.", person.Company);

                // Gl's account form: Alt+V on one account, Alt+W on another (Gl's company user), F10 saves the address.
                using (var gl = new GlCompany(em: em))
                {
                    // Gl's company settings need credentials of their own, stored the same way as
                    // Em's.
                    var glSettings = gl.Db.Settings.LoadOrCreate();
                    glSettings.CheckVatUserName = glSettings.CheckVatPassword = "quarofen";
                    gl.Db.Settings.Save(glSettings);
                    // Each pair opens a fresh AccountForm on its account, fills in the country and
                    // number, presses its key and commits, so both accounts are saved before they
                    // are read back.
                    foreach (var (code, afm, key) in new[] { ("30.00.001", "123123128", Keys.V), ("30.00.002", "800123456", Keys.W) })
                    {
                        gl.Account(code, "Πελάτης", "Α");
                        var accounts = open(main, new global::Gl.AccountForm(gl.Db));
                        accounts.EditState(gl.Db.Accounts.LoadRec(code).GetPrimaryKey());
                        accounts.IModel["AFMCNT"] = "GR";
                        accounts.IModel["AFM"] = afm;
                        press(accounts, Keys.Alt | key);
                        accounts.PerformCommit();
                    }
                    // Εμφάνιση of an account that has an address: Alt+V asks before it replaces it.
                    gl.Account("30.00.003", "Πελάτης", "Α");
                    var shown = gl.Db.Accounts.LoadRec("30.00.003");
                    shown["AFMCNT"] = "GR"; shown["AFM"] = "123123128"; shown["ADDR1"] = "ΠΑΛΙΑ 1";
                    shown.Update();
                    var showing = open(main, new global::Gl.AccountForm(gl.Db));
                    // Shows the stored account without editing. ADDR1 is already filled, so Alt+V
                    // asks before replacing it, and the OK answer lets the box take the new
                    // street.
                    showing.PresentationMode(shown.GetPrimaryKey());
                    int asked = dialogs.Seen.Count;
                    press(showing, Keys.Alt | Keys.V);
                    Assert.Contains(dialogs.Seen.Skip(asked), s => s.Contains("Αντικατάσταση δεδομένων"));
                    Assert.Equal("ΕΡΜΟΥ 12", showing.Controls.OfType<QuarofenTextBox>().First(b => b.AttributeName == "ADDR1").Text.Trim());
                    var vies = gl.Db.Accounts.LoadRec("30.00.001");
                    var registry = gl.Db.Accounts.LoadRec("30.00.002");
                    // The account looked up with Alt+V gets its description and address. The one
                    // looked up with Alt+W gets its address and tax office.
                    Assert.Equal(new object[] { "ΑΛΦΑ ΕΜΠΟΡΙΚΗ Α.Ε.", "ΕΡΜΟΥ 12", "10563", "ΑΘΗΝΑ" }, new[] { vies.Description, vies["ADDR1"], vies["ZIP"], vies["CITY"] });
                    Assert.Equal(new object[] { "ΤΣΙΜΙΣΚΗ 45", "54623", "ΘΕΣΣΑΛΟΝΙΚΗ", "Δ' ΘΕΣΣΑΛΟΝΙΚΗΣ" }, new[] { registry["ADDR1"], registry["ZIP"], registry["CITY"], registry["DOY"] });
                }
            }
        }

        /// <summary>
        /// EM-34 Ενημέρωση από Excel: Management's MA-6 screen saves ExcelImportConfig.ini beside
        /// the program; Em's menu entry reads it and updates (and inserts) items from the sheet.
        /// </summary>
        [Fact]
        public void EM34_UpdateFromExcelChangesItemsAsTheIniSays()
        {
            // The configuration beside the program. The finally deletes it, so no later test finds
            // a file this test wrote.
            string ini = System.IO.Path.Combine(Application.StartupPath, "ExcelImportConfig.ini");
            using (var em = new EmCompany())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                em.Item("A1", "Βίδα", 1m);
                string xls = System.IO.Path.Combine(em.Folder.FilesPath, "τιμές.xls");
                var rows = new ModelList { new ModelBase { ["ΚΩΔ"] = "A1", ["ΤΙΜΗ"] = 3.5m }, new ModelBase { ["ΚΩΔ"] = "A2", ["ΤΙΜΗ"] = 7m } };
                // A1 exists and gets a new price. A2 does not exist, and InsertNew makes the
                // import create it.
                new MsExcelManager().WriteExcelFile(xls, true, "Τιμές", new System.Collections.ArrayList { "ΚΩΔ", "ΤΙΜΗ" }, rows, 0);
                try
                {
                    // The design form is created through Install.New. Its commit saves a
                    // configuration that matches column ΚΩΔ to ITEM and copies ΤΙΜΗ into PRICE.
                    var design = (QuarofenForm)Tests.Management.Install.New("MsExcelImportConfigForm", em.Db);
                    var config = (MsExcelImportConfig)design.BoundModel;
                    config.ExcelFilename = xls;
                    config.SheetName = "Τιμές";
                    config.TableName = em.Db.Items.Name;
                    config.KeyField = "ITEM";
                    config.KeyColumn = "ΚΩΔ";
                    config.InsertNew = true;
                    config.Columns.Add(new ModelBase { ["COLUMN"] = "ΤΙΜΗ", ["FIELD"] = "PRICE" });
                    design.PerformCommit();

                    // A fresh Em MainForm gets the company's environment through its private
                    // field, then importFromExcel runs as its menu entry would.
                    var main = new global::Em.MainForm();
                    typeof(global::Em.MainForm).GetField("environment", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(main, em.Environment);
                    Tests.Management.Install.Call(main, "importFromExcel");
                    // Exactly one new record, A2, while A1 is updated in place.
                    Assert.True(string.Join("\n", dialogs.Seen).Contains("Εισήχθησαν 1 νέες εγγραφές"), string.Join("\n", dialogs.Seen));
                    Assert.Equal(3.5m, em.Db.Items.LoadRec("A1").Price);
                    Assert.Equal(7m, em.Db.Items.LoadRec("A2").Price);
                }
                finally { System.IO.File.Delete(ini); }
            }
        }
    }
}
