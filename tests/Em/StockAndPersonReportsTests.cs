/*
 * Runs Em's item, person and closing reports against MoreReportsTests.company() and checks their
 * text output with regular expressions. report and run come from EmReportsTests through the static
 * using, and run can take a callback that sets criteria before the text is produced. dates sets
 * the whole-year range under both pairs of date keys. Some tests first insert records straight
 * through em.Db or em.Param, such as a recipe, lot, dimensions, serial number, warranty,
 * installation or a second sale. The closing test instead clicks the Κλεισίματα entries through
 * MasterFilesTests' helpers and checks the database, the following year's included.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Criteria;
using Em;
using Tests.Gl;
using Xunit;
using static Tests.Em.EmReportsTests;

namespace Tests.Em
{
    /// <summary>
    /// EM-27, EM-29 and EM-36 jobs not tested elsewhere: each report built as its menu entry in
    /// MainForm.prepareMenuEntries builds it, run to a text file as RunReport does; the closings
    /// clicked in the menu itself.
    /// The company is MoreReportsTests': a purchase of 10 A1 at 1.00 and a sale of 4 at 2.50.
    /// </summary>
    public class StockAndPersonReportsTests
    {
        /// <summary>
        /// Both pairs of criteria keys get the same range, so a report that reads either pair sees
        /// the whole year.
        /// </summary>
        static void dates(BaseCriteria c)
        {
            // The chained assignment stores one DateTime under both keys.
            c["DateValue1"] = c["DateFrom"] = new DateTime(2024, 1, 1);
            c["DateValue2"] = c["DateTo"] = new DateTime(2024, 12, 31);
        }

        [Fact]
        public void EM27_ItemIndexYearAndPeriodBalancesSalesCourseInactiveAndCoefficients()
        {
            using (var em = MoreReportsTests.company())
            {
                // The index lists items in code order, with A1 first and B2 on the following line.
                string text = run(em, report("ItemsEvretiriaReport", em.Db));
                Assert.Matches(@"A1\s+Βίδα γαλβανιζέ\s*\n\s*B2\s+Παξιμάδι", text);

                text = run(em, report("ItemsIsozygioReport", false, em.Db));
                Assert.Contains("Ισοζύγιο Χρήσης 2024", text);
                // For warehouse 01 the year balance shows the 10 bought, the 4 sold and the 6
                // left.
                Assert.Matches(@"A1\s+Βίδα γαλβανιζέ\s+01\s+0\s+10\s+4\s+6\s+4\s*\n\s+0\s+10\s+10\s+6\s+6", text);
                // April is the sale's period: the purchase of March comes in as the transfer.
                text = run(em, report("ItemsIsozygioReport", true, em.Db), c => c["MonthIndex"] = "3");
                Assert.Contains("Ισοζύγιο Περιόδου Απριλίου 2024", text);
                // The 10 bought in March come in as the carried quantity, April's 4 go out, and 6
                // are left.
                Assert.Matches(@"A1\s+Βίδα γαλβανιζέ\s+01\s+10\s+0\s+0\s+4\s+6", text);

                text = run(em, report("ItemsPoreiaReport", em.Db));
                Assert.Matches(@"Απρίλιος\s+10\s+0\s+10\s+0[.,]00\s+4\s+0\s+4", text);

                // Inactive since June: A1's last sale was in April, B2 was never sold.
                text = run(em, report("ItemsInactivatedReport", em.Db), c => c["LastDate"] = new DateTime(2024, 6, 1));
                // A1's row ends with its last sale's quantity of 4 and that sale's date.
                Assert.Matches(@"A1\s+Βίδα γαλβανιζέ\s+3\s+4 02-04-24", text);
                Assert.Matches(@"B2\s+Παξιμάδι\s+1\s+0", text);

                text = run(em, report("ItemsSyntelestesReport", em.Db));
                Assert.Matches(@"A1\s+Βίδα γαλβανιζέ\s+4\s+60[.,]00\s+150[.,]00\s+0\s+3[.,]33", text);
            }
        }

        /// <summary>Υπολογισμός FIFO: the 6 A1 left are costed at the purchase's 1.00.</summary>
        [Fact]
        public void EM27_FifoCostsTheStockLeftAtThePurchasePrice()
        {
            using (var em = MoreReportsTests.company())
            {
                // The only purchase is 10 at 1.00, so the 6 left after the 4 sold are all costed
                // at 1.00, giving 6 / 6 = 1.00.
                string text = run(em, report("FifoReport", em.Db), dates);
                Assert.Matches(@"01-03-24 ΤΙΑ Α-7\s+10\s+10\s+6\s+6\s+6\s+6\s+1[.,]00", text);
                Assert.Matches(@"FIFO Τιμή μονάδος\s+6\s+/\s+6\s+=\s+1[.,]00", text);
            }
        }

        [Fact]
        public void EM27_RecipesLotsSerialNumbersAndDimensions()
        {
            using (var em = MoreReportsTests.company())
            {
                var recipe = (RecipeRec)em.Db.Recipes.Create();
                // ClearLines runs before the ingredient is added, so Lines holds only that
                // ingredient.
                recipe.ClearLines();
                recipe.CookNo = "Σ1"; recipe.Descrip = "Σετ στερέωσης"; recipe.Item = "B2";
                var ingredient = (RecipeLineRec)em.Db.RecipeLines.Create();
                ingredient.Item = "A1"; ingredient["QTY"] = 2m;
                recipe.RelatedModelList("Lines").Add(ingredient);
                // Insert writes the recipe and InsertLines writes its ingredient, and the report
                // needs both.
                recipe.Insert();
                recipe.InsertLines();
                // Lot L001 and colour/size ΚΟ/M8 of A1, the April sale's line of both; serial SN123.
                var lot = (ItemLotRec)em.Db.ItemLots.Create();
                lot.Item = "A1"; lot.LotId = "L001";
                lot.Insert();
                em.Param(em.Db.Artabl.ItemColors, "ΚΟ", "Κόκκινο");
                em.Param(em.Db.Artabl.ItemColorGroups, "ΧΡ", "Χρώματα", "ΚΟ");
                em.Param(em.Db.Artabl.ItemSizes, "M8", "Μ8");
                em.Param(em.Db.Artabl.ItemSizeGroups, "ΜΓ", "Μεγέθη", "M8");
                // A1 is given the colour and size groups, so the dimension row ΚΟ/M8 belongs to
                // one of its groups.
                var a1 = em.Db.Items.LoadRec("A1");
                a1.DimensionsColorGroup = "ΧΡ"; a1.DimensionsSizeGroup = "ΜΓ";
                a1.Update();
                var dim = (ItemDimensionsRec)em.Db.ItemDimensions.Create();
                dim.Item = "A1"; dim.DimColor = "ΚΟ"; dim.DimSize = "M8"; dim.Dim3D = "";
                // The row is inserted by hand, so the 4 sold are set on it directly as its year's
                // out quantity.
                dim.YtdExQty = 4;
                dim.Insert();
                var sn = (ItemSerialNumRec)em.Db.ItemSerialNums.Create();
                sn.Item = "A1"; sn.SerialNum = "SN123";
                sn.Insert();
                // The first sale line of A1 is the April one, and it is tagged with the lot,
                // colour and size.
                var line = (SaleLineRec)em.Db.SaleLines.LoadMany("ITEM = 'A1'", null)[0];
                line["LOT_ID"] = "L001"; line["DIM_COLOR"] = "ΚΟ"; line["DIM_SIZE"] = "M8";
                line.Update();

                string text = run(em, report("RecipesReport", em.Db));
                Assert.Matches(@"Σ1\s+Σετ στερέωσης\s+B2\s+Παξιμάδι", text);
                Assert.Matches(@"A1\s+Βίδα γαλβανιζέ\s+2\s+1[.,]0000\s+2[.,]0000", text);

                text = run(em, report("ItemsLotsReport", em.Db));
                Assert.Matches(@"A1\s+Βίδα γαλβανιζέ\s*\n-+\n\s*L001", text);
                text = run(em, report("ItemsLotsKartellesReport", em.Db), dates);
                Assert.Contains("Αρ. Παρτίδας: L001", text);
                // The lot's card shows the April invoice: 0 in, 4 out, balance -4.
                Assert.Matches(@"02-04-24 ΤΙΜ Α-1\s+Τιμολόγιο\s+4\s+0\s+4\s+-4", text);
                // From 3 April the sale of the 2nd is the batch's transfer, and the grand totals carry it.
                text = run(em, report("ItemsLotsKartellesReport", em.Db), c => { dates(c); c["DateValue1"] = c["DateFrom"] = new DateTime(2024, 4, 3); c["LotsWithoutTxns"] = true; });
                Assert.Matches(@"Απο μεταφορά\s+0\s+4\s+-4", text);
                Assert.Matches(@"Γενικά Σύνολα\s+0\s+0\s+0\s+0\s+4\s*\n\s+0\s+0\s+0\s+0\s+10", text);

                text = run(em, report("ItemsSerialNumbersReport", em.Db));
                Assert.Matches(@"A1\s+Βίδα γαλβανιζέ\s*\n-+\n\s*SN123", text);

                text = run(em, report("ItemsDimensionsYpoloipaReport", em.Db));
                // The single dimension row shows size, colour and the 4 sold as -4.
                Assert.Matches(@"Μ8\s+Κόκκινο\s+-4\s+1\s+-4", text);
                text = run(em, report("ItemsDimensionsKartellesReport", em.Db), dates);
                Assert.Contains("Χρώμα: ΚΟ    Μέγεθος: M8", text);
                Assert.Matches(@"02-04-24 ΤΙΜ Α-1\s+Τιμολόγιο\s+4\s+0\s+4\s+-4", text);
                // The dimensions card gets the same later start, with DimensionsWithoutTxns in
                // place of the lots' flag.
                text = run(em, report("ItemsDimensionsKartellesReport", em.Db), c => { dates(c); c["DateValue1"] = c["DateFrom"] = new DateTime(2024, 4, 3); c["DimensionsWithoutTxns"] = true; });
                Assert.Matches(@"Απο μεταφορά\s+0\s+4\s+-4", text);
                Assert.Matches(@"Γενικά Σύνολα\s+0\s+0\s+0\s+0\s+4\s*\n\s+0\s+0\s+0\s+0\s+10", text);
            }
        }

        [Fact]
        public void EM29_PersonIndexesAnalysesSalesCourseAndInactive()
        {
            using (var em = MoreReportsTests.company())
            {
                // The boolean picks customers when true and vendors when false, so Π100 appears
                // only in the second run.
                string text = run(em, report("PersonsEvretiriaReport", true, em.Db));
                Assert.Contains("Ευρετήρια Πελατών", text);
                Assert.Matches(@"Π001\s+Πελάτης Α", text);
                Assert.DoesNotContain("Π100", text);
                text = run(em, report("PersonsEvretiriaReport", false, em.Db));
                Assert.Matches(@"Π100\s+Προμηθευτής Β", text);

                text = run(em, report("PersonsTxnsAnalysis", true, em.Db), dates);
                Assert.Matches(@"Πελάτης\s+Π001\s+Πελάτης Α", text);
                // The customer bought 4 pieces for 10.00, which is 2.50 each.
                Assert.Matches(@"A1\s+Βίδα γαλβανιζέ\s+4[.,]00\s+10[.,]00\s+2[.,]50", text);
                text = run(em, report("PersonsTxnsAnalysis", false, em.Db), dates);
                Assert.Matches(@"Προμηθευτής\s+Π100\s+Προμηθευτής Β", text);
                // The vendor supplied 10 pieces for 10.00, which is 1.00 each.
                Assert.Matches(@"A1\s+Βίδα γαλβανιζέ\s+10[.,]00\s+10[.,]00\s+1[.,]00", text);
                text = run(em, report("PersonsTxnsAnalysis2", true, em.Db), dates);
                Assert.Matches(@"A1\s+Βίδα γαλβανιζέ\s+4[.,]00\s+10[.,]00\s+2[.,]50", text);

                text = run(em, report("PersonsPoreiaReport", true, em.Db));
                Assert.Matches(@"Π001 Πελάτης Α", text);
                Assert.Matches(@"Απρίλιος\s+10[.,]00\s+0[.,]00\s+10[.,]00", text);
                Assert.Matches(@"Γενικά σύνολα\s+10[.,]00", text);

                // Inactive since June: the customer's last sale was in April; he owes 12.40.
                text = run(em, report("PersonsInactive", true, em.Db), c => c["LastDate"] = new DateTime(2024, 6, 1));
                // The row shows the customer's last sale date and the 12.40 owed.
                Assert.Matches(@"Π001\s+Πελάτης Α\s+02-04-24\s+12[.,]40", text);

                // A second customer buys A1 too: the analyses show only his own 2 pieces for 10.00.
                em.Person(true, "Π002", "Πελάτης Β");
                // sale adds invoice 2, and its line's CUSTNO is then moved to Π002 by hand.
                sale(em, 2, new DateTime(2024, 4, 9), "A1", 2, 5m);
                var line = (SaleLineRec)em.Db.SaleLines.LoadMany("INVNO = 2", null)[0];
                line["CUSTNO"] = "Π002";
                line.Update();
                // Both analyses must list under Π002 the 2 pieces for 10.00 (2 × 5.00).
                foreach (var analysis in new[] { "PersonsTxnsAnalysis", "PersonsTxnsAnalysis2" })
                    Assert.Matches(@"Π002\s+Πελάτης Β\s+-+\s+A1\s+Βίδα γαλβανιζέ\s+2[.,]00\s+10[.,]00", run(em, report(analysis, true, em.Db), dates));
            }
        }

        [Fact]
        public void EM29_VatNumberCheckWarrantiesInstallationsAndOffsetCard()
        {
            using (var em = MoreReportsTests.company())
            {
                // The customer Π001 is also a vendor under the same code, with a wrong VAT number.
                var customer = em.Db.Customers.LoadRec("Π001");
                // The customer and the vendor share the code Π001 but hold different AFM values.
                customer.Afm = "123456783";
                customer.Update();
                var vendor = em.Person(false, "Π001", "Πελάτης Α ως προμηθευτής");
                vendor.Afm = "123456789";
                vendor.Update();
                var warranty = (WarrantyRec)em.Db.Warranties.Create();
                warranty.Item = "A1"; warranty.SerialNum = "SN123"; warranty.CustNo = "Π001";
                warranty.Start = new DateTime(2024, 2, 1); warranty.End = new DateTime(2026, 2, 1);
                warranty.Insert();
                var installation = (InstallationRec)em.Db.Installations.Create();
                installation.ClearLines();
                installation["INSTNO"] = "Ε1"; installation["DESCRIP"] = "Κλιματισμός γραφείων"; installation["CUSTNO"] = "Π001";
                installation.Insert();

                string text = run(em, report("PersonsAfmCheck", true, em.Db));
                // Π001 does not appear in the customers' check.
                Assert.DoesNotContain("Π001", text);
                text = run(em, report("PersonsAfmCheck", false, em.Db));
                // The vendor Π001 is listed with its AFM.
                Assert.Matches(@"Π001\s+Πελάτης Α ως προμηθευτής\s+123456789", text);
                Assert.Contains("Π100", text); // no VAT number at all

                text = run(em, report("WarrantiesReport", em.Db));
                Assert.Matches(@"A1\s+SN123\s+Π001\s+01-02-24\s+01-02-26", text);
                text = run(em, report("InstallationsReport", em.Db));
                Assert.Matches(@"Ε1\s+Κλιματισμός γραφείων\s+Π001", text);

                // The card covers the customer and then the vendor under the same code Π001, with
                // the 12.40 invoice in the customer's part; Π100 is left out.
                text = run(em, report("PersonsKartellesReport", true, true, em.Db), dates);
                Assert.Matches(@"(?s)Πελάτης Π001 Πελάτης Α.*02-04-24 ΤΙΜ Α-1\s+Τιμολόγιο\s+12[.,]40.*Προμηθευτής Π001 Πελάτης Α ως προμηθευτής", text);
                Assert.DoesNotContain("Π100", text);
            }
        }

        [Fact]
        public void EM36_ClosingsStockCountYearClosingWarehouseAndCashRegisterTotals()
        {
            using (var em = MoreReportsTests.company())
            using (var dialogs = MasterFilesTests.answering())
            using (var main = DesignersTests.open(em))
            {
                // Απογραφή αποθήκης: 7 B2 counted at 0.80, then the inventory report.
                var count = MasterFilesTests.click(em, main, "Κλεισίματα", "Απογραφή αποθήκης");
                // In the count grid, column 0 takes the item, column 4 the cost 0.80 and column 3
                // the counted quantity.
                MasterFilesTests.cell(count, 0, "B2");
                MasterFilesTests.cell(count, 4, "0.8");
                count.Controls.OfType<QuarofenGrid>().First().CurrentRowNo = 0; // the cost sends the user to the next row
                MasterFilesTests.cell(count, 3, "7");
                MasterFilesTests.save(count);
                // Saving the count stores the 7 counted in B2's ApEisQty.
                Assert.Equal(7m, em.Db.Items.LoadRec("B2").ApEisQty);
                string text = run(em, report("ItemsApografiReport", em.Db));
                Assert.Matches(@"B2\s+Παξιμάδι\s+01\s+7\s+0[.,]80\s+6\n", text);

                // Αλλαγή αποθ. χώρου: a plain licence keeps the one warehouse.
                MasterFilesTests.click(em, main, "Κλεισίματα", "Αλλαγή αποθ. χώρου");
                // The message is looked for among all the dialogs recorded so far.
                Assert.Contains("δεν υποστηρίζει πολλαπλούς αποθηκευτικούς χώρους", string.Join("\n", dialogs.Seen));
                Assert.Equal("01", em.Environment.StorageCode);

                // Ανοιγμα έτους, one more sale of A1, then Κλείσιμο έτους carries the new balance.
                dialogs.Seen.Clear();
                MasterFilesTests.click(em, main, "Κλεισίματα", "Ανοιγμα έτους");
                // One more A1 is sold before the year is closed: the 6 left minus 1 makes 5.
                sale(em, 2, new DateTime(2024, 12, 20), "A1", 1, 2.5m);
                MasterFilesTests.click(em, main, "Κλεισίματα", "Κλείσιμο έτους");
                // Each of the two steps, opening and closing, ends with the success message.
                Assert.Equal(2, dialogs.Seen.Count(m => m.Contains("Η διαδικασία ολοκληρώθηκε με επιτυχία")));
                // The following year's database is opened on a copy of the environment for the
                // same company, and it is closed in finally even when an assertion fails.
                var next = new EmDatabase(new EmEnvironment(em.Environment), em.Company.Id, new Year(2025));
                next.OpenDatabase(false);
                try
                {
                    var a1 = next.Items.LoadRec("A1");
                    // A1 carries 10 in and 5 out (4 plus 1), leaving 5.
                    Assert.Equal(5m, a1.ApEisQty - a1.ApExQty);
                    // The 7 counted in B2's stock count carry into the following year as its
                    // opening quantity.
                    Assert.Equal(7m, next.Items.LoadRec("B2").ApEisQty);
                }
                finally { next.CloseDatabase(); }

                // Σύνολα ταμειακών: register Τ1's March totals.
                em.Param(em.Db.Artabl.CashRegisters, "Τ1", "Ταμειακή καταστήματος");
                var totals = MasterFilesTests.click(em, main, "Κλεισίματα", "Σύνολα ταμειακών");
                // Index 2 of the first dropdown selects the month saved as MONTH = 3, so the
                // indexes count from zero.
                totals.Controls.OfType<QuarofenDropDownList>().First().SelectedIndex = 2;
                // Column 0 takes the register's code, column 2 its net amount of 100 and column 3
                // its tax of 24.
                MasterFilesTests.cell(totals, 0, "Τ1");
                MasterFilesTests.cell(totals, 2, "100");
                MasterFilesTests.cell(totals, 3, "24");
                MasterFilesTests.save(totals);
                // Single requires exactly one row for the month, and CASHREG_DESCR comes from the
                // register's parameter.
                var row = (CashRegTotalsRec)em.Db.CashRegTotals.LoadMany("MONTH = 3", null).Cast<object>().Single();
                Assert.Equal(new object[] { "Τ1", "Ταμειακή καταστήματος", 100m, 24m }, new object[] { row["CASHREG_CODE"], row["CASHREG_DESCR"], row["SUB"], row["TAX"] });
            }
        }
    }
}
