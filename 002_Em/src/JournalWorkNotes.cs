/*
 * Prints a journal of work notes for one chosen journal. The nested Criteria class gathers the
 * user's options and turns them into a SQL filter and sort order. onRun loads the matching record
 * keys in that order and prints one row per record, optionally followed by its item lines. Each
 * record is also added to the enabled group accumulators and the grand total, and all the totals
 * are printed after the last row. The total-per-X flags decide which group objects initTotals
 * creates, and updateTotals and printTotals check the same flags, so only groups that were created
 * are ever touched.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Em.Artabl.Records;
using EvriRio;
using EvriRio.Reports.Criteria;

namespace Em
{
    /// <summary>
    /// Ημερολόγιο δελτίων εργασίας
    /// </summary>
    class JournalWorkNotes : EmReportBase
    {
        /// <summary>
        /// Set by Prepare. onHeaderNeeded, onRun and the totals helpers all dereference it, so
        /// Prepare must succeed before the report runs.
        /// </summary>
        private Criteria criteria;
        /// <summary>
        /// Each group accumulator stays null unless its Criteria flag is on, and initTotals
        /// rebuilds it at the start of every run. The grand-totals group is the only one created on
        /// every run.
        /// </summary>
        private InvCodeGroup invCodeGroup;
        private DateGroup dateGroup;
        private CustomerGroup customerGroup;
        private TechnicianGroup technicianGroup;
        private InstallationGroup installationGroup;
        private GrandTotalsGroup grandTotalsGroup;

        public JournalWorkNotes(EmDatabase database)
            : base(database)
        {
            // Default title only. Prepare replaces it with the journal description and the date
            // range.
            Caption = "Ημερολόγια Δελτίων Εργασίας";
        }

        public override BaseCriteria CreateCriteria()
        {
            return new Criteria(database);
        }

        /// <summary>
        /// Rejects criteria of any other type, keeps the typed criteria for later use and builds
        /// the page caption. It always returns true. A bound still equal to DateTime.MinValue is
        /// treated as not set and adds nothing to the caption. With the default range, the caption
        /// gets both an "από" part and an "εως" part.
        /// </summary>
        public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
        {
            if (!(criteria is Criteria))
                throw new ArgumentException("Criteria is wrong type");
            this.criteria = (Criteria)criteria;
            

            Caption = database.Artabl.WorkNoteJournals.GetDescription(this.criteria.JournalCode);
            if (this.criteria.FromDate != DateTime.MinValue)
                Caption += " από " + Cv.ToString(this.criteria.FromDate);
            if (this.criteria.ToDate != DateTime.MinValue)
                Caption += " εως " + Cv.ToString(this.criteria.ToDate);
            return true;
        }

        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            // The widths of the ten columns below must match printRecord cell for cell. The first
            // nine widths add up to 109 (15+8+29+10+20+15+4+4+4), which is the caption width
            // Totals.Print uses so that totals line up under "Σύνολο".
            base.standardPageHeader(paginator);

            paginator.AddString("Παραστατικό", 15, HorizontalAlignment.Left);
            paginator.AddString("Ημ/νία", 8, HorizontalAlignment.Left);
            paginator.AddString("Πελάτης", 29, HorizontalAlignment.Left);
            paginator.AddString("Εγκατ/ση", 10, HorizontalAlignment.Left);
            paginator.AddString("Είδος", 20, HorizontalAlignment.Left);
            paginator.AddString("Σειριακός", 15, HorizontalAlignment.Left);
            
            paginator.AddString("Τεχν", 4, HorizontalAlignment.Left);
            paginator.AddString("Δρομ", 4, HorizontalAlignment.Left);
            paginator.AddString("Εκκρ", 4, HorizontalAlignment.Left);

            paginator.AddString("Σύνολο", 12, HorizontalAlignment.Right);
            paginator.LineFinished(null);

            // A second header row describes the item-line layout, printed only when lines are
            // shown. Its widths must match the detail loop in printRecord.
            if (criteria.ShowTxnsLines)
            {
                paginator.AddString("Είδος", 18, HorizontalAlignment.Left);
                paginator.AddString("Περιγραφή", 35, HorizontalAlignment.Left);
                paginator.AddString("Ποσότητα", 12, HorizontalAlignment.Right);
                paginator.AddString("Τ.Μονάδας", 12, HorizontalAlignment.Right);
                paginator.AddString("Εκπτ%", 6, HorizontalAlignment.Right);
                paginator.AddString("Αξία", 12, HorizontalAlignment.Right);
                paginator.LineFinished(null);
            }

            paginator.SeparatorLine();
        }

        protected override void onRun(IReportPaginator paginator)
        {
            // Runs first so that every enabled group exists, and starts from zero, before
            // updateTotals is called.
            initTotals();
            // Only the keys are loaded here, already filtered and sorted by the criteria. Each
            // full record is fetched one at a time inside the loop.
            List<PrimaryKey> recs = database.WorkNotes.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
            for (int i = 0; i < recs.Count; i++)
            {
                // A cancel returns at once, so no totals are printed and ReportFinished is not
                // called.
                if (paginator.Canceled)
                    return;
                // Integer percentage. For example, i = 3 of 8 records gives 300/8 = 37, and the
                // last pass gives at most 99. An empty list never enters the loop, so there is no
                // division by zero.
                paginator.NotifyProgress((i * 100) / recs.Count);

                WorkNoteRec record = (WorkNoteRec)database.WorkNotes.LoadRec(recs[i]);

                // A key whose record does not load is skipped completely: it is neither printed
                // nor counted in any total.
                if (record != null)
                {
                    // "Totals only" hides the rows, but every loaded record still feeds the
                    // totals.
                    if (!criteria.ShowTotalsOnly)
                        printRecord(paginator, record);
                    updateTotals(record);
                }
            }

            printTotals(paginator);

            paginator.ReportFinished();
        }

        private void printRecord(IReportPaginator paginator, WorkNoteRec rec)
        {
            paginator.AddString(rec.GetFriendlyIdentification(), 15, HorizontalAlignment.Left);
            paginator.AddDate(rec.InvDate, 8);
            paginator.AddString(rec.Company, 29, HorizontalAlignment.Left);
            paginator.AddString(rec.InstallationNo, 10, HorizontalAlignment.Left);
            paginator.AddString(rec.Descrip, 20, HorizontalAlignment.Left);
            paginator.AddString(rec.SerialNo, 15, HorizontalAlignment.Left);
            
            paginator.AddString(rec.Technician, 4, HorizontalAlignment.Left);
            paginator.AddString(rec.Dromologio, 4, HorizontalAlignment.Left);
            // The pending column shows "Ναι" when QuarofenStr.Yes(Completed) is false and stays
            // blank otherwise.
            paginator.AddString(QuarofenStr.Yes(rec.Completed) ? string.Empty : "Ναι", 4, HorizontalAlignment.Left);

            paginator.AddDecimal(rec.InvoiceAmount, 12, 2);
            paginator.LineFinished(rec);

            if (criteria.ShowTxnsLines)
            {
                // The lines must be loaded before RelatedModelList("Lines") can return them.
                rec.LoadLines();
                ModelList items = rec.RelatedModelList("Lines");
                if (items != null && items.Count > 0)
                {
                    foreach (WorkNoteItemRec lin in items)
                    {
                        paginator.AddString(lin.Item, 18, HorizontalAlignment.Left);
                        paginator.AddString(lin.Descrip, 35, HorizontalAlignment.Left);
                        paginator.AddDecimal(lin.Qty, 12, -1);
                        paginator.AddDecimal(lin.Price, 12, 2);
                        paginator.AddDecimal(lin.Disc, 6, 2);
                        paginator.AddDecimal(lin.ExtPrice, 12, 2);
                        paginator.LineFinished(lin);
                    }
                }
                // When lines are shown, this separator closes each record's block, even if the
                // record has no lines.
                paginator.SeparatorLine();
            }
        }

        private void initTotals()
        {
            // A new group object is built for each enabled flag on every run, so totals never
            // carry over between runs. A group left over from an earlier run is ignored when its
            // flag is now off, because updateTotals and printTotals check the same flags.
            if (criteria.TotalsPerDay)
                dateGroup = new DateGroup(database);
            if (criteria.TotalsPerInvCode)
                invCodeGroup = new InvCodeGroup(database);
            if (criteria.TotalsPerCustomer)
                customerGroup = new CustomerGroup(database);
            if (criteria.TotalsPerTechnician)
                technicianGroup = new TechnicianGroup(database);
            if (criteria.TotalsPerInstallation)
                installationGroup = new InstallationGroup(database);

            grandTotalsGroup = new GrandTotalsGroup(database);
        }
        
        /// <summary>
        /// A record's InvoiceAmount is added once to every enabled grouping and once to the grand
        /// total. The grand total therefore equals the sum that each grouping splits up.
        /// </summary>
        private void updateTotals(WorkNoteRec record)
        {
            if (criteria.TotalsPerDay)
                dateGroup.UpdateTotals(record);
            if (criteria.TotalsPerCustomer)
                customerGroup.UpdateTotals(record);
            if (criteria.TotalsPerTechnician)
                technicianGroup.UpdateTotals(record);
            if (criteria.TotalsPerInstallation)
                installationGroup.UpdateTotals(record);
            if (criteria.TotalsPerInvCode)
                invCodeGroup.UpdateTotals(record);

            grandTotalsGroup.UpdateTotals(record);
        }

        /// <summary>
        /// Fixed print order: day, customer, technician, installation, document code, then the
        /// grand total last. Each block is preceded by a separator line.
        /// </summary>
        private void printTotals(IReportPaginator paginator)
        {
            if (criteria.TotalsPerDay)
            {
                paginator.SeparatorLine();
                dateGroup.PrintTotals(paginator);
            }
            if (criteria.TotalsPerCustomer)
            {
                paginator.SeparatorLine();
                customerGroup.PrintTotals(paginator);
            }
            if (criteria.TotalsPerTechnician)
            {
                paginator.SeparatorLine();
                technicianGroup.PrintTotals(paginator);
            }
            if (criteria.TotalsPerInstallation)
            {
                paginator.SeparatorLine();
                installationGroup.PrintTotals(paginator);
            }
            if (criteria.TotalsPerInvCode)
            {
                paginator.SeparatorLine();
                invCodeGroup.PrintTotals(paginator);
            }

            paginator.SeparatorLine();
            grandTotalsGroup.PrintTotals(paginator);
        }

        /// <summary>
        /// Κριτήρια του report
        /// </summary>
        public class Criteria : BaseCriteria
        {
            public Criteria(EmDatabase database)
                : base(database, "Ημερολόγια Δελτίων Εργασίας", "journalsWorknotes")
            {
                init();
            }

            private void init()
            {
                EmDatabase database = (EmDatabase)Database;

                // Each Order pairs a caption with an ORDER BY column list. Apart from the route
                // order, every list ends with invcode, seira, invno, so ties inside a group keep
                // document order. The appointment order ends with invcode, seira, invno but has no
                // invdte.
                Orders.Add(new Order("Ημερομηνία", "invdte, invcode, seira, invno"));
                Orders.Add(new Order("Πελάτη", "custno, invdte, invcode, seira, invno"));
                Orders.Add(new Order("Εγκατάσταση", "instno, invdte, invcode, seira, invno"));
                Orders.Add(new Order("Είδος", "item, serialno, invdte, invcode, seira, invno"));
                Orders.Add(new Order("Τεχνικό", "technician, invdte, invcode, seira, invno"));
                Orders.Add(new Order("Ραντεβού", "appointment_date, appointment_time, invcode, seira, invno"));
                Orders.Add(new Order("Δρομολόγιο", "drom, invdte, invcode, seira, invno"));
                Orders.Add(new Order("Παραστατικό", "invcode, seira, invno"));

                // The date range defaults to the first of the current month through today.
                dateCriterio = new DateRangeCriterio("Ημερομηνία", "Date", QuarofenDate.StartOfMonth(DateTime.Today), DateTime.Today);
                codeCriterio = new LookupRangeCriterio("Κωδ. Πελάτη", "CustNo", database.Customers, "CUSTNO", 10, "COMPANY", 20);
                nameCriterio = new LookupRangeCriterio("Επωνυμία", "Name", database.Customers, "COMPANY", 30);
                instCriterio = new LookupRangeCriterio("Εγκατάσταση", "InstNo", database.Installations, "INSTNO", 10, "DESCRIP", 20);
                itemCriterio = new LookupRangeCriterio("Είδος", "Item", database.Items, "ITEM", 10, "DESCRIP", 20);
                // The technician and route lookups both read the shared Artabl table, each
                // narrowed by its own table filter. They share code width 4 with the matching
                // report columns.
                techCriterio = new LookupRangeCriterio("Τεχνικός", "Technician", database.Artabl, "PA_CODE", 4, "PA_DESCR", 20, database.Artabl.Technicians.GetSqlFilter());
                dromCriterio = new LookupRangeCriterio("Δρομολόγιο", "Drom", database.Artabl, "PA_CODE", 4, "PA_DESCR", 20, database.Artabl.Dromologia.GetSqlFilter());
                // Both appointment bounds start at DateTime.MinValue, the same value Prepare
                // treats as an unset date.
                appointCriterio = new DateRangeCriterio("Ημ/νία ραντεβού", "AppointmentDate", DateTime.MinValue, DateTime.MinValue);

                criteria.Add(new OrderCriterio("Ταξινόμηση με", orders));
                criteria.Add(new GapCriterio());

                // The single journal lookup stores its value under "Journal", which JournalCode
                // reads and onValidate requires.
                criteria.Add(new SingleLookupCriterio("Ημερολόγιο", "Journal", database.Artabl, "PA_CODE", 4, "PA_DESCR", 30, database.Artabl.WorkNoteJournals.GetSqlFilter()));

                criteria.Add(dateCriterio);
                criteria.Add(new GapCriterio());
                criteria.Add(codeCriterio);
                criteria.Add(nameCriterio);
                criteria.Add(instCriterio);
                criteria.Add(itemCriterio);
                criteria.Add(techCriterio);
                criteria.Add(dromCriterio);
                criteria.Add(appointCriterio);
                criteria.Add(new GapCriterio());
                // By default the customer, technician and document-code totals are on, and the day
                // and installation totals are off.
                criteria.Add(new BooleanCriterio("Σύνολα ημέρας", "TotalsPerDay", false));
                criteria.Add(new BooleanCriterio("Σύνολα πελάτη", "TotalsPerCustomer", true));
                criteria.Add(new BooleanCriterio("Σύνολα εγκατάστασης", "TotalsPerInstallation", false));
                criteria.Add(new BooleanCriterio("Σύνολα τεχνικού", "TotalsPerTechnician", true));
                criteria.Add(new BooleanCriterio("Σύνολα ανα παραστατικό", "TotalsPerInvCode", true));
                criteria.Add(new GapCriterio());
                criteria.Add(new BooleanCriterio("Εμφάνιση γραμμών παραστατικών", "ShowTxnsLines", false));
                criteria.Add(new BooleanCriterio("Εμφάνιση μόνο εκκρεμών", "ShowPendingOnly", false));
                criteria.Add(new BooleanCriterio("Εμφάνιση μόνο συνόλων", "ShowTotalsOnly", false));
            }

            /// <summary>
            /// Each property reads or writes the stored value under the exact variable name given
            /// to its criterio in init. Renaming one side without the other breaks the link.
            /// </summary>
            public bool ShowTxnsLines
            {
                get { return boolField("ShowTxnsLines"); }
                set { setField("ShowTxnsLines", value); }
            }

            public bool ShowPendingOnly
            {
                get { return boolField("ShowPendingOnly"); }
                set { setField("ShowPendingOnly", value); }
            }

            public bool ShowTotalsOnly
            {
                get { return boolField("ShowTotalsOnly"); }
                set { setField("ShowTotalsOnly", value); }
            }

            public bool TotalsPerCustomer
            {
                get { return boolField("TotalsPerCustomer"); }
                set { setField("TotalsPerCustomer", value); }
            }

            public bool TotalsPerDay
            {
                get { return boolField("TotalsPerDay"); }
                set { setField("TotalsPerDay", value); }
            }

            public bool TotalsPerInstallation
            {
                get { return boolField("TotalsPerInstallation"); }
                set { setField("TotalsPerInstallation", value); }
            }

            public bool TotalsPerTechnician
            {
                get { return boolField("TotalsPerTechnician"); }
                set { setField("TotalsPerTechnician", value); }
            }

            public bool TotalsPerInvCode
            {
                get { return boolField("TotalsPerInvCode"); }
                set { setField("TotalsPerInvCode", value); }
            }

            public string JournalCode
            {
                get { return Cv.ToString(this["Journal"]); }
                set { setField("Journal", value); }
            }

            /// <summary>
            /// The keys are built from the date criterio's own variable name plus "From" or "To",
            /// so they follow any change to that name.
            /// </summary>
            public DateTime FromDate
            {
                get { return Cv.ToDateTime(this[dateCriterio.VariableName + "From"]); }
                set { setField(dateCriterio.VariableName + "From", value); }
            }

            public DateTime ToDate
            {
                get { return Cv.ToDateTime(this[dateCriterio.VariableName + "To"]); }
                set { setField(dateCriterio.VariableName + "To", value); }
            }

            /// <summary>
            /// Blocks the run, with a message, when no journal is chosen. Only then does base
            /// validation run.
            /// </summary>
            protected override bool onValidate(Form ownerForm)
            {
                if (JournalCode == null || JournalCode.Length == 0)
                {
                    Quest.Inform("Πρέπει να επιλέξετε ημερολόγιο", ownerForm, null);
                    return false;
                }

                return base.onValidate(ownerForm);
            }

            /// <summary>
            /// A journal code that matches no journal record throws here, so the filter is never
            /// built without the journal condition. The journal's own condition on INVCODE and each
            /// range criterio's condition on its column are joined by SqlSyntax.And.
            /// </summary>
            protected override string onGetSqlFilter()
            {
                EmDatabase database = (EmDatabase)Database;

                JournalArtablRec journal = (JournalArtablRec)database.Artabl.WorkNoteJournals.LoadRec(JournalCode);
                if (journal == null)
                    throw new Exception("Το ημερολόγιο δεν βρέθηκε");

                List<string> conds = new List<string>();

                conds.Add(journal.GetSqlFilter("INVCODE"));

                conds.Add(codeCriterio.GetSqlFilter(
                                database.Driver, this, "CUSTNO"));
                conds.Add(nameCriterio.GetSqlFilter(
                                database.Driver, this, "COMPANY"));

                conds.Add(instCriterio.GetSqlFilter(
                                database.Driver, this, "INSTNO"));
                conds.Add(itemCriterio.GetSqlFilter(
                                database.Driver, this, "ITEM"));
                conds.Add(dromCriterio.GetSqlFilter(
                                database.Driver, this, "DROM"));
                conds.Add(techCriterio.GetSqlFilter(
                                database.Driver, this, "TECHNICIAN"));
                conds.Add(dateCriterio.GetSqlFilter(
                                database.Driver, this, "INVDTE"));

                conds.Add(appointCriterio.GetSqlFilter(
                                database.Driver, this, "APPOINTMENT_DATE"));

                // Keeps only rows whose COMPLETED is none of four letters: Latin N and Greek Ν,
                // each in upper and lower case. Under SQL comparison rules, a NULL COMPLETED fails
                // these tests, so those rows are dropped as well.
                if (ShowPendingOnly)
                {
                    conds.Add("(COMPLETED <> 'N' AND COMPLETED <> 'n' AND COMPLETED <> 'Ν' AND COMPLETED <> 'ν')");
                }

                return SqlSyntax.And(conds);
            }

            /// <summary>
            /// These fields hold the same criterio objects added to the criteria list, so
            /// onGetSqlFilter and the date properties can reach them by reference.
            /// </summary>
            private DateRangeCriterio dateCriterio;
            private DateRangeCriterio appointCriterio;
            private LookupRangeCriterio codeCriterio;
            private LookupRangeCriterio nameCriterio;
            private LookupRangeCriterio instCriterio;
            private LookupRangeCriterio itemCriterio;
            private LookupRangeCriterio techCriterio;
            private LookupRangeCriterio dromCriterio;
        }

        /// <summary>
        /// Groups per invcode
        /// </summary>
        private class InvCodeGroup : GroupBase
        {
            /// <summary>
            /// Buckets records by INVCODE. The caption adds the work-note type description for that
            /// code.
            /// </summary>
            public InvCodeGroup(EmDatabase database)
                : base(database, "INVCODE")
            {
            }

            protected override string getTotalsCaption(object groupValue)
            {
                return "Σύνολα παρ/κού " + Cv.ToString(groupValue)
                               + " " + database.Artabl.WorkNoteTypes.GetDescription(Cv.ToString(groupValue));
            }
        }

        /// <summary>
        /// Groups per date
        /// </summary>
        private class DateGroup : GroupBase
        {
            /// <summary>
            /// Buckets records by INVDTE and overrides the sort so the day totals come out in date
            /// order.
            /// </summary>
            public DateGroup(EmDatabase database)
                : base(database, "INVDTE")
            {
            }

            protected override string getTotalsCaption(object groupValue)
            {
                return "Σύνολα ημέρας " + Cv.ToString(groupValue);
            }

            protected override List<object> getSortedGroupValues()
            {
                List<object> vlu = new List<object>(groupTotals.Keys);
                vlu.Sort(
                    delegate(object a, object b)
                    {
                        // Each key is cast to DateTime, so every INVDTE value stored as a key must
                        // be a DateTime.
                        return DateTime.Compare((DateTime)a, (DateTime)b);
                    });
                return vlu;
            }
        }

        /// <summary>
        /// Μοντέλο group per customer
        /// </summary>
        private class CustomerGroup : GroupBase
        {
            /// <summary>
            /// Buckets records by CUSTNO. The company name is added to the caption only when the
            /// customer record loads.
            /// </summary>
            public CustomerGroup(EmDatabase database)
                : base(database, "CUSTNO")
            {
            }

            protected override string getTotalsCaption(object groupValue)
            {
                string txt = "Σύνολα πελάτη " + Cv.ToString(groupValue);
                CustomerRec rec = database.Customers.LoadRec(Cv.ToString(groupValue));
                if (rec != null)
                    txt += " " + rec.Company;
                return txt;
            }
        }

        /// <summary>
        /// Μοντέλο group per technician
        /// </summary>
        private class TechnicianGroup : GroupBase
        {
            public TechnicianGroup(EmDatabase database)
                : base(database, "TECHNICIAN")
            {
            }

            protected override string getTotalsCaption(object groupValue)
            {
                return "Σύνολα τεχνικού " + Cv.ToString(groupValue)
                            + " " + database.Artabl.Technicians.GetDescription(Cv.ToString(groupValue));
            }
        }

        /// <summary>
        /// Μοντέλο group per installation
        /// </summary>
        private class InstallationGroup : GroupBase
        {
            /// <summary>
            /// Buckets records by INSTNO. The installation description is added only when its
            /// record loads.
            /// </summary>
            public InstallationGroup(EmDatabase database)
                : base(database, "INSTNO")
            {
            }

            protected override string getTotalsCaption(object groupValue)
            {
                string txt = "Σύνολα εγκατάστασης " + Cv.ToString(groupValue);

                InstallationRec rec = database.Installations.LoadRec(Cv.ToString(groupValue));
                if (rec != null)
                    txt += " " + rec.Description;
                return txt;
            }
        }

        /// <summary>
        /// Model for grand totals group
        /// </summary>
        private class GrandTotalsGroup : GroupBase
        {
            /// <summary>
            /// A null field name makes UpdateTotals put every record under one fixed key, so
            /// exactly one total line is printed.
            /// </summary>
            public GrandTotalsGroup(EmDatabase database)
                : base(database, null)
            {
            }

            protected override string getTotalsCaption(object groupValue)
            {
                return "Γενικά Σύνολα";
            }
        }

        /// <summary>
        /// Μοντέλο totals's group.
        /// </summary>
        private class GroupBase
        {
            /// <summary>
            /// Maps each distinct value of the grouping field to its running Totals. A subclass
            /// only chooses the field and the caption, and may also change the sort.
            /// </summary>
            protected EmDatabase database;
            protected string groupFieldName;
            protected Dictionary<object, Totals> groupTotals;

            public GroupBase(EmDatabase database, string groupFieldName)
            {
                this.database = database;
                this.groupFieldName = groupFieldName;
                groupTotals = new Dictionary<object, Totals>();
            }

            public void UpdateTotals(WorkNoteRec record)
            {
                // For example, three records with CUSTNO A, B, A give two keys, and A holds the
                // sum of the two A amounts.
                object groupValue = (groupFieldName == null) ? "GrandTotals" : record[groupFieldName];
                // The first time a value is seen, it gets a fresh zero total.
                if (!groupTotals.ContainsKey(groupValue))
                    groupTotals[groupValue] = new Totals();
                groupTotals[groupValue].Update(record);
            }

            public void PrintTotals(IReportPaginator paginator)
            {
                // Prints one caption-and-amount line per distinct value, in the order from
                // getSortedGroupValues.
                foreach (object groupVal in getSortedGroupValues())
                {
                    string totalsCaption = getTotalsCaption(groupVal);
                    groupTotals[groupVal].Print(paginator, totalsCaption);
                }
            }

            /// <summary>
            /// Δημιουργεί τον τίτλο των συνόλων.
            /// </summary>
            /// <param name="groupValue">Η τιμή του group για αυτό το group</param>
            /// <returns>Τον τίτλο</returns>
            protected virtual string getTotalsCaption(object groupValue)
            {
                return string.Empty;
            }

            /// <summary>
            /// The default sort uses List.Sort's default comparer, so all keys in one group must be
            /// comparable with each other, such as all strings. Otherwise Sort throws.
            /// </summary>
            protected virtual List<object> getSortedGroupValues()
            {
                List<object> vlu = new List<object>(groupTotals.Keys);
                vlu.Sort();
                return vlu;
            }
        }

        /// <summary>
        /// Model for totals
        /// </summary>
        private class Totals
        {
            /// <summary>
            /// Holds only the running sum of InvoiceAmount. No record count is kept.
            /// </summary>
            private decimal total;

            public Totals()
            {
            }

            public void Reset()
            {
                total = 0;
            }

            public void Update(WorkNoteRec rec)
            {
                total += rec.InvoiceAmount;
            }

            public bool IsZero()
            {
                return total == 0;
            }

            /// <summary>
            /// Writes ten cells, as the header does: the caption spans 109, the width of the first
            /// nine header columns, and the eight zero-width cells fill the remaining column slots.
            /// This puts the total under "Σύνολο" with the same width of 12 and 2 decimals.
            /// </summary>
            public void Print(IReportPaginator paginator, string totalsCaption)
            {
                paginator.AddString(totalsCaption, 109, HorizontalAlignment.Left);
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);

                paginator.AddDecimal(total, 12, 2);
                paginator.LineFinished(null);
            }
        }

    }
}
