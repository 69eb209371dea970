using System;
using EvriRio;
using Sx;
using Tests.Em;

namespace Tests.Sx
{
    /// <summary>
    /// An Em company (root, user, company, em.db and bridge.db as Management's createCompanyTables
    /// makes them) with its Sx year database created and migrated the same way, then opened the
    /// way Sx's openCompanyAndYearDatabase does. The year is this year, since Sx accepts entries
    /// only within the quarter's entry deadline (SxLogic.CheckTxnEntryAllowed). The book has
    /// columns [ΗΜ], [ΚΑ], [ΦΠΑ]; income type "01" posts to the customer (sign +, Συγκ/κές).
    /// </summary>
    public sealed class SxCompany : IDisposable
    {
        public static readonly int ThisYear = DateTime.Today.Year;
        public readonly EmCompany Em = new EmCompany(ThisYear);
        public readonly SxEnvironment Environment;
        public readonly SxDatabase Db;

        public SxCompany()
        {
            var created = new SxDatabase(new SxEnvironment(Em.Environment), Em.Company.Id, new Year(ThisYear));
            created.CreateDatabase();
            created.OpenDatabase(true);
            created.MigrateScheme(null);
            created.CloseDatabase();

            Environment = new SxEnvironment(Em.Environment);
            Db = new SxDatabase(Environment, Em.Company.Id, new Year(ThisYear));
            Db.OpenDatabase(false);
            Environment.SxTables = Db;
            Environment.RootTables.UserCmps.SetUserDefaultYear(Environment.User.UserName, Em.Company.Id, QuarofenProgram.Sx, Db.Year);

            Param(Db.Sxtabl.FpaCategories, "1", "ΦΠΑ 24%", "24");
            Db.ReloadVatCategories();
            Param(Db.Sxtabl.RevenueTypes, "01", "Τιμολόγιο παροχής", "+ N", "+ NN", "N");
            Param(Db.Sxtabl.RevenueCategories, "01", "Παροχή υπηρεσιών");
            Column(Db.IncomesBook, 1, "Ημερομηνία", "ΣΣΣΣΣΣΣΣΣΣ", "[ΗΜ]");
            Column(Db.IncomesBook, 2, "Καθαρή αξία", "999999999.99", "[ΚΑ]");
            Column(Db.IncomesBook, 3, "Αξία ΦΠΑ", "999999999.99", "[ΦΠΑ]");
        }

        /// <summary>A parameter (sxtabl) record, as ListEditingForm saves it; pars are PA_PAR01...</summary>
        public SxtablRec Param(SubTable subTable, string code, string description, params string[] pars)
        {
            var rec = (SxtablRec)subTable.Create();
            rec.PinCode = subTable.Code;
            rec.PaCode = code;
            rec.PaDescr = description;
            for (int i = 0; i < pars.Length; i++) rec.PaParSet(i + 1, pars[i]);
            rec.Insert();
            return rec;
        }

        /// <summary>A book column, as BookForm saves it.</summary>
        public void Column(Table book, int count, string title, string pic, string pseudo)
        {
            var rec = (BookBaseRec)book.Create();
            rec.Count = count;
            rec.Title = title;
            rec.Pic = pic;
            rec.PseudoFD = pseudo;
            rec.Insert();
        }

        /// <summary>
        /// A customer, as PersonForm.onInsertRec inserts it once the licence's expiry date allows
        /// (the empty licence of the tests has expired, so the form itself refuses).
        /// </summary>
        public SxCustomerRec Customer(string code, string name, string afm)
        {
            var rec = (SxCustomerRec)Db.Customers.Create();
            rec.CustNo = code;
            rec.Company = name;
            rec.Afm = afm;
            rec.Insert();
            return rec;
        }

        /// <summary>An income entry of one line, inserted and posted as the bridge does it.</summary>
        public IncomesEntryRec Income(string invNo, DateTime date, string custNo, decimal sub)
        {
            var rec = (IncomesEntryRec)Db.IncomesEntries.Create();
            rec.InvCode = "01";
            rec.Seira = 1;
            rec.InvNo = invNo;
            rec.InvDate = date;
            rec.CustNo = custNo;
            var line = new ModelBase();
            line["TAXCODE"] = "1";
            line["CATEGORY"] = "01";
            line["TAX_PC"] = 24m;
            line["SUB"] = sub;
            line["TAX"] = sub * 0.24m;
            line["TOTAL"] = sub * 1.24m;
            rec.LinesToFields(new ModelList { line });
            rec.Insert();
            SxLogic.PostIncomeOrExpense(Db, true, rec, true);
            return rec;
        }

        public void Dispose()
        {
            Db.CloseDatabase();
            Em.Dispose();
        }
    }
}
