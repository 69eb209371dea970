using System;
using EvriRio;
using EvriRio.SubTables;
using Gl;

namespace Tests.Gl
{
    /// <summary>
    /// A company "01" with its Gl year database, created and migrated the way Management's
    /// createCompanyTables does it and opened the way Gl does, then given the year parameters that
    /// Gl asks for at start (account picture, 12+1 periods), an entry code "01" in journal "01".
    /// Given an Em company, the Gl year is made for that company, in its folder.
    /// </summary>
    public sealed class GlCompany : IDisposable
    {
        public readonly SqliteFolder Folder;
        public readonly GlEnvironment Environment;
        public readonly GlDatabase Db;
        readonly Tests.Em.EmCompany em;

        public GlCompany(int year = 2024, Tests.Em.EmCompany em = null)
        {
            this.em = em;
            Folder = em?.Folder ?? new SqliteFolder();
            Environment = em != null ? new GlEnvironment(em.Environment) : (GlEnvironment)Folder.Prepare(new GlEnvironment());
            var company = em?.Company;
            if (company == null)
            {
                company = (Company)Environment.RootTables.Sysdata.Create();
                company.Id = Environment.RootTables.Sysdata.GetNextCompanyId();
                company.Name = "Λογιστική Α.Ε.";
                company.Insert();
            }

            var created = new GlDatabase(new GlEnvironment(Environment), company.Id, new Year(year));
            created.CreateDatabase();
            created.OpenDatabase(true);
            created.MigrateScheme(null);
            created.CloseDatabase();

            // Gl's openCompanyAndYearDatabase: the version check on, the company settings loaded.
            Db = new GlDatabase(Environment, company.Id, new Year(year));
            Db.OpenDatabase(false);
            Environment.GlTables = Db;

            GlLogic.SaveAccountPicture("##.##.###", Db);
            GlLogic.SetAccountPicture(GlLogic.LoadAccountPicture(Db));
            GlLogic.GenerateGlPeriodsForDosQuarofen(year, Db);
            Param(Db.Gltabl.EntryTypes, "01", "Γενικές εγγραφές");
            Param(Db.Gltabl.Journals, "01", "Γενικό ημερολόγιο", "01");
        }

        public GltablRec Param(SubTable subTable, string code, string description, params string[] pars)
        {
            var rec = (GltablRec)subTable.Create();
            rec.PinCode = subTable.Code;
            rec.PaCode = code;
            rec.PaDescr = description;
            for (int i = 0; i < pars.Length; i++) rec.PaParSet(i + 1, pars[i]);
            rec.Insert();
            return rec;
        }

        /// <summary>An account and its parents, as AccountForm saves them (degree = parts).</summary>
        public void Account(string code, string description, string ltype = "Ο")
        {
            for (string acnt = code; acnt.Length > 0; acnt = GlLogic.GetHigherAccount(acnt))
            {
                if (Db.Accounts.RecExists(acnt)) continue;
                var rec = (AccountRec)Db.Accounts.Create();
                rec.Account = acnt;
                rec.Description = acnt == code ? description : "Ομάδα " + acnt;
                rec.Degree = GlLogic.GetAccountDegree(acnt).ToString();
                rec.LType = ltype;
                rec.Active = acnt == code; // AccountForm: "N" for a new account, "O" once it has children
                rec.CrMax = 1000000000m;   // AccountForm.onClearRec's limits
                rec.CrMin = -1000000000m;
                rec.Insert();
            }
        }

        /// <summary>
        /// One entry of several lines (account, Χρέωση, Πίστωση) saved and posted as
        /// EntriesForm.onInsertRec does it; the product names Χρέωση "Credit" (RCREDIT).
        /// </summary>
        public void Entry(int count, DateTime date, params object[] lines)
        {
            var code = (GltablRec)Db.Gltabl.EntryTypes.LoadRec("01");
            for (int i = 0; i < lines.Length; i += 3)
            {
                var e = (EntryRec)Db.Entries.Create();
                e.Code = "01";
                e.Count = count;
                e.LineNo = i / 3 + 1;
                e.Date = date;
                e.PermJournal = "01";
                e.WinFlag = i == 0;
                e.AcntCode = (string)lines[i];
                e.AcntDescription = Db.Accounts.LoadRec(e.AcntCode).Description;
                e.Credit = Convert.ToDecimal(lines[i + 1]);
                e.Debit = Convert.ToDecimal(lines[i + 2]);
                e.Remark = "Εγγραφή " + count;
                e.Insert();
                GlLogic.PostEntryLine(e, code, GlLogic.LoadPeriods(Db), true, new System.Collections.Generic.List<string>());
            }
        }

        public void Dispose()
        {
            Db.CloseDatabase();
            if (em != null) return;
            Environment.RootTables.CloseDatabase();
            Folder.Dispose();
        }
    }
}
