/*
 * Builds a company and one yearly SQLite database, posts a sale and an income for one customer and
 * one item, and then reads person and item cards from them. The database is created, migrated,
 * closed and reopened before any record is written. It is closed again before the card sources
 * open their own connections. Those sources are closed before the last card, which is built over a
 * company source made straight from the company record and loaded with no explicit open.
 */
using System;
using EvriRio;
using Em;
using Em.Kartelles;
using Em.Artabl.Records;
using Xunit;

namespace Tests.Em
{
    public class KartellaTests
    {
        /// <summary>
        /// Inserts one parameter row into the given subtable, with the row's pin code taken from
        /// the subtable. Array index i is written as parameter i + 1 and null entries are skipped,
        /// so a sparse array only sets the parameters it fills.
        /// </summary>
        static ArtablRec param(EmDatabase db, global::EvriRio.SubTable st, string code, params string[] pars)
        {
            var rec = (ArtablRec)st.Create();
            rec.PinCode = st.Code; rec.PaCode = code; rec.PaDescr = code + " descr";
            for (int i = 0; i < pars.Length; i++) if (pars[i] != null) rec.PaParSet(i + 1, pars[i]);
            rec.Insert();
            return rec;
        }

        [Fact]
        public void PersonAndItemCards()
        {
            using (var folder = new SqliteFolder())
            {
                // Prepare returns the environment bound to the folder, and the company and
                // database below are created in that folder.
                var env = (EmEnvironment)folder.Prepare(new EmEnvironment());
                // Behind the licence check: an empty licence, no special modules.
                env.License = new global::EvriRio.License.QuarofenLicense();
                var company = (Company)env.RootTables.Sysdata.Create();
                // The id comes from GetNextCompanyId, and the yearly database below is keyed by
                // that id.
                company.Id = env.RootTables.Sysdata.GetNextCompanyId();
                company.Name = "Εμπορική";
                company.Insert();

                var db = new EmDatabase(new EmEnvironment(env), company.Id, new Year(2024));
                db.CreateDatabase();
                // The scheme is created and migrated on the connection opened with true. Records
                // are written only after the reopen with false below.
                db.OpenDatabase(true);
                db.MigrateScheme(null);
                db.CloseDatabase();
                db.OpenDatabase(false);

                // sale type: PA_PAR07 stock "- N N N", PA_PAR08 customer "+ N"
                var pvl = new string[16];
                // Because param adds 1 to each index, slots 6 and 7 become parameters 7 and 8, and
                // slots 0 to 5 stay unset.
                pvl[6] = "- N N N"; pvl[7] = "+ N";
                param(db, db.Artabl.SaleTypes, "ΤΔ", pvl);
                // The single value becomes parameter 1 of the income type.
                param(db, db.Artabl.IncomeTypes, "ΑΠ", "+ N");

                var cust = (CustomerRec)db.Customers.Create();
                cust.PersonCode = "C1"; cust.Company = "Πελάτης"; cust.Insert();
                var item = (ItemRec)db.Items.Create();
                item.Item = "A1"; item.Descrip = "Είδος"; item.Insert();

                var sale = (SaleRec)db.Sales.Create();
                sale.InvCode = "ΤΔ"; sale.InvSeira = 1; sale.InvNo = 1; sale.InvDate = new DateTime(2024, 3, 10);
                sale.PersonCode = "C1"; sale["INVAMT"] = 100m; sale.Insert();
                var line = (SaleLineRec)db.SaleLines.Create();
                line.InvCode = "ΤΔ"; line.Seira = 1; line.InvNo = 1; line["LINENO"] = 1; line.InvDate = new DateTime(2024, 3, 10);
                // 5 pieces at 20 give the extended price of 100, which is the same amount the sale
                // header carries.
                line["ITEM"] = "A1"; line.Qty = 5; line.Price = 20; line.ExtPrice = 100; line.ApXvros = "01"; line.Insert();

                var inc = (IncomeRec)db.Incomes.Create();
                inc.InvCode = "ΑΠ"; inc.InvSeira = 1; inc.InvNo = 1; inc.InvDate = new DateTime(2024, 3, 15);
                inc.PersonCode = "C1"; inc.TotalAmount = 40m; inc.Insert();
                // The database is closed here so that the card sources below can open it
                // themselves.
                db.CloseDatabase();

                // The period starts after the sale's day and covers the income's day. The sale
                // therefore counts only in the prior totals.
                var sources = KartellaSourcesFactory.CreateForSingleCompany(env.RootTables, company.Id, new DateTime(2024, 3, 12), new DateTime(2024, 3, 31));
                sources.OpenDatabases(new EmEnvironment(env));
                Assert.Single(sources.CompanySources);
                Assert.Single(sources.CompanySources[0].YearSources);

                var pk = new PersonKartella(sources.CompanySources[0], "C1", new DateTime(2024, 3, 12), new DateTime(2024, 3, 31), true);
                pk.LoadData(new KartellaTxnBehaviourCache());
                // The single entry is the income. The sale's 100 shows up instead as the debit
                // before the period, with no credit before it.
                Assert.Equal(1, pk.Entries.Count);
                Assert.Equal(100m, pk.PriorTotals.BeforePeriodDebit);
                Assert.Equal(0m, pk.PriorTotals.BeforePeriodCredit);

                // This period starts at the beginning of the month, so the sale falls inside it
                // and is the item card's only entry.
                var ik = new ItemKartella(sources.CompanySources[0], "A1", new DateTime(2024, 3, 1), new DateTime(2024, 3, 31), "*");
                ik.LoadData(new KartellaTxnBehaviourCache());
                Assert.Equal(1, ik.Entries.Count);
                Assert.Equal(ItemKartellaEntryType.Sale, ((ItemKartellaEntry)ik.Entries[0]).EntryType);
                sources.CloseDatabases();

                // lazy open, as the web server calls it
                var lazy = new PersonKartella(new KartellaCompanySource(company, new DateTime(2024, 1, 1), new DateTime(2024, 12, 31)), "C1", new DateTime(2024, 1, 1), new DateTime(2024, 12, 31), true);
                // With a period spanning the whole year, both the sale and the income fall inside
                // it, which gives two entries.
                lazy.LoadData(new KartellaTxnBehaviourCache());
                Assert.Equal(2, lazy.Entries.Count);
            }
        }
    }
}
