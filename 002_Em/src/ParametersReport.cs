/*
 * Lists the records of one chosen parameter table, filtered by code and description ranges and
 * sorted by code or title, with each record's parameter values printed either as columns or as
 * caption/value lines. The nested Criteria makes a table selection required, clears the range
 * fields whenever the table changes and limits the range lookups to the chosen table. Prepare
 * checks that the table exists and uses its title as caption. onRun loads the matching keys, then
 * loads and prints each record. The header and each row apply the same width rule, so the
 * parameter columns line up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;
using System.Windows.Forms;
using EvriRio.SubTables;
using EvriRio.SubTables.Pars;

namespace Em
{
    class ParametersReport : EmReportBase
    {
        public class Criteria : BaseCriteria
        {
            /// <summary>
            /// Chooses the parameter table; its code drives the SQL filter, the range lookups and
            /// the report caption.
            /// </summary>
            SelectCriterio pinCrit;
            LookupRangeCriterio codeCrit;
            LookupRangeCriterio descrCrit;

            public Criteria(EmDatabase database, string caption) : base(database, caption, "parametersReport")
            {
                // The title order also sorts by code, so records with equal titles still come out
                // in a fixed order.
                Orders.Add(new Order("Κωδικό", "PA_CODE"));
                Orders.Add(new Order("Τίτλο", "PA_DESCR, PA_CODE"));

                QuarofenDropDownListOptions pinOptions = database.Artabl.GetSubTablesDropDownOptions();

                // Starts empty, so onValidate refuses to run until a table is chosen.
                pinCrit = new SelectCriterio("Πίνακας", "PinCode", pinOptions, string.Empty);
                pinCrit.Validate += new QuarofenDropDownListValidateHandler(pinCrit_Validate);

                // Both ranges use the derived criterio so their lookups only offer rows of the
                // selected table; the description range has no separate description field.
                codeCrit = new ArtablLookupRangeCriterio("Κωδικός", "Code", database.Artabl,
                    "PA_CODE", 4, "PA_DESCR", 30, string.Empty, true);
                descrCrit = new ArtablLookupRangeCriterio("Περιγραφή", "Descr", database.Artabl,
                    "PA_DESCR", 30, null, 0, string.Empty, true);


                criteria.Add(new OrderCriterio("Ταξινόμηση με", this.orders));
                criteria.Add(new GapCriterio());
                criteria.Add(pinCrit);
                criteria.Add(new GapCriterio());
                criteria.Add(codeCrit);
                criteria.Add(descrCrit);
                criteria.Add(new GapCriterio());
                // Both options default to true, so parameters print as columns unless the user
                // changes them.
                criteria.Add(new BooleanCriterio("Εκτύπωση τιμών παραμέτρων κάθε εγγραφής", "PrintPaParsToo", true));
                criteria.Add(new BooleanCriterio("Εκτύπωση παραμέτρων σε στήλες", "PrintPaParsAsColumns", true));
            }

            //This is to clear range values when subtable changes.
            bool pinCrit_Validate(QuarofenDropDownList sender, object boundObj, ref string text, Form ownerForm)
            {
                if (boundObj is IModel)
                {
                    IModel boundModel = (IModel)boundObj;

                    // The keys begin with the variable names "Code" and "Descr" given to the two
                    // range criteria, so renaming either criterio means changing these keys too.
                    boundModel["CodeOperator"] = LookupRangeOperator.FromTo;
                    boundModel["CodeValue1"] = string.Empty;
                    boundModel["CodeValue2"] = string.Empty;
                    boundModel["CodeValue1Descr"] = string.Empty;
                    boundModel["CodeValue2Descr"] = string.Empty;
                    boundModel["DescrOperator"] = LookupRangeOperator.FromTo;
                    boundModel["DescrValue1"] = string.Empty;
                    boundModel["DescrValue2"] = string.Empty;
                    boundModel["DescrValue1Descr"] = string.Empty;
                    boundModel["DescrValue2Descr"] = string.Empty;
                }

                return true;
            }

            public string PinCode { get { return Cv.ToString(this["PinCode"]); } }
            /// <summary>
            /// The table is looked up again by code on each access and is null when no table
            /// matches.
            /// </summary>
            public SubTable SubTable { get { return ((EmDatabase)Database).Artabl.FindSubTableByCode(PinCode); } }
            public bool PrintPaParsToo { get { return Cv.ToBool(this["PrintPaParsToo"]); } }
            public bool PrintPaParsAsColumns { get { return Cv.ToBool(this["PrintPaParsAsColumns"]); } }

            protected override bool onValidate(Form ownerForm)
            {
                // Only the table is checked here; code and description ranges may stay empty.
                if (PinCode == null || PinCode.Length == 0)
                {
                    Quest.Inform("Πρέπει να διαλέξετε πίνακα παραμέτρων", ownerForm);
                    return false;
                }

                return true;
            }
            protected override string onGetSqlOrder()
            {
                if (SelectedOrder != null)
                {
                    return SelectedOrder.OrderBy;
                }

                return string.Empty;
            }
            protected override string onGetSqlFilter()
            {
                List<string> and = new List<string>();

                // When no table matches the code, its filter is left out and only the two range
                // filters remain.
                SubTable subTable = ((EmDatabase)Database).Artabl.FindSubTableByCode(PinCode);

                if (subTable != null)
                {
                    and.Add(subTable.GetSqlFilter());
                }

                and.Add(codeCrit.GetSqlFilter(Database.Driver, this, "PA_CODE"));
                and.Add(descrCrit.GetSqlFilter(Database.Driver, this, "PA_DESCR"));

                // All parts are joined with AND, so a record must belong to the table and fall
                // within both ranges.
                return SqlSyntax.And(and);
            }

            // Εδω βαζω την λειτουργια ο κωδικος και η περιγραφη να ειναι πάντα μεσα στον εκαστοτε πίνακα.
            class ArtablLookupRangeCriterio : LookupRangeCriterio
            {
                public ArtablLookupRangeCriterio(string caption, string varName, Table table, string fieldName, int fieldLength,
                    string descriptionFieldName = null, int descriptionLength = 0, string filter = null, bool twoLines = false)
                    : base(caption, varName, table, fieldName, fieldLength, descriptionFieldName, descriptionLength, filter, twoLines)
                {
                }

                /// <summary>
                /// Empty text is accepted without looking at the table, so a range end can be left
                /// blank.
                /// </summary>
                protected override bool onValidateAny(EvriRio.QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm, string varSuffix)
                {
                    if (text.Length == 0)
                        return true;

                    // Reads the table code by reflection, so the bound object must have a public
                    // PinCode property; without it GetProperty returns null and the GetValue call
                    // throws.
                    string code = Cv.ToString(boundObj.GetType().GetProperty("PinCode").GetValue(boundObj, null));

                    if (code.Length == 0)
                    {
                        Quest.Inform("Πρέπει να διαλέξετε πίνακα παραμέτρων", ownerForm);
                        return false;
                    }

                    SubTable subTable = ((EmDatabase)Table.Database).Artabl.FindSubTableByCode(code);

                    if (subTable == null)
                    {
                        Quest.Inform("Δεν βρέθηκε πίνακας παραμέτρων με κωδικό \"" + code + "\"", ownerForm);
                        return false;
                    }

                    // The lookup filter is reset to the current table's filter before each base
                    // validation, so a code typed after a table change is checked against the new
                    // table.
                    LookupFilter = subTable.GetSqlFilter();

                    return base.onValidateAny(sender, boundObj, ref text, ownerForm, varSuffix);
                }
            }
        }

        Criteria criteria;

        public ParametersReport(EmDatabase database) : base(database)
        {
            Caption = "Παράμετροι";
        }
        public override BaseCriteria CreateCriteria()
        {
            return new Criteria(database, Caption);
        }
        public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
        {
            if (!(criteria is Criteria))
            {
                throw new ArgumentException("Criteria is wrong type");
            }

            this.criteria = (Criteria)criteria;

            // Validation only checks that a code was chosen, so a code with no matching table is
            // rejected here with an exception.
            if (this.criteria.SubTable == null)
            {
                throw new Exception("Ο πίνακας παραμέτρων δεν βρέθηκε");
            }

            // The chosen table's title replaces the generic caption.
            Caption = this.criteria.SubTable.Title;

            return true;
        }
        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            standardPageHeader(paginator);

            paginator.AddString("Κωδ.", 4, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString("Τίτλος", 30, System.Windows.Forms.HorizontalAlignment.Left);

            //Εκτύπωση παραμέτρων σε στήλες
            if (criteria.PrintPaParsToo && criteria.PrintPaParsAsColumns)
            {
                //Δυστυχώς δεν υπάρχει τρόπος να υπολογίσω πόσο θα καταλάβει ένα string πριν το εκτυπώσω
                int currentWidth = 36;

                foreach (BasePar par in criteria.SubTable.Pars)
                {
                    //Άμα θα ξεφύγει, σταμάτα
                    if (currentWidth + 1 + par.DataLength >= 136)
                    {
                        break;
                    }

                    paginator.AddString(par.Caption, par.DataLength, System.Windows.Forms.HorizontalAlignment.Left);

                    //Αθροίζω +1 για το αριστερό κενό
                    currentWidth += 1 + par.DataLength;
                }
            }

            paginator.LineFinished(null);
            paginator.SeparatorLine(false);
        }
        protected override void onRun(IReportPaginator paginator)
        {
            // Only the keys are loaded first; each record is loaded inside the loop, which allows
            // cancellation and progress updates between records.
            List<PrimaryKey> pks = database.Artabl.LoadIdentities(
                criteria.GetSqlFilter(), criteria.GetSqlOrder());

            for (int i = 0; i < pks.Count; i++)
            {
                if (paginator.Canceled)
                {
                    return;
                }

                // Integer percentage; with 8 records the third pass (i = 2) reports 25. An empty
                // key list never enters the loop, so there is no division by zero.
                paginator.NotifyProgress(i * 100 / pks.Count);

                ArtablRec rec = (ArtablRec)database.Artabl.LoadRec(pks[i]);

                // Records that load as null are skipped without a line.
                if (rec != null)
                {
                    printMainRec(paginator, rec);
                }
            }

            paginator.ReportFinished();
        }
        void printMainRec(IReportPaginator paginator, ArtablRec rec)
        {
            paginator.AddString(rec.PaCode, 4, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString(rec.PaDescr, 30, System.Windows.Forms.HorizontalAlignment.Left);

            //Εκτύπωση παραμέτρων σε στήλες
            if (criteria.PrintPaParsToo && criteria.PrintPaParsAsColumns)
            {
                // Must apply the same start width and limit as onHeaderNeeded, or values would sit
                // under the wrong captions.
                int currentWidth = 36;

                foreach (BasePar par in criteria.SubTable.Pars)
                {
                    //Άμα θα ξεφύγει, σταμάτα
                    if (currentWidth + 1 + par.DataLength >= 136)
                    {
                        break;
                    }

                    paginator.AddString(rec.PaParGet(par.PaparNo), par.DataLength, System.Windows.Forms.HorizontalAlignment.Left);

                    //Αθροίζω +1 για το αριστερό κενό
                    currentWidth += 1 + par.DataLength;
                }
            }

            // The main line is finished with the record itself, while every other line in this
            // report passes null.
            paginator.LineFinished(rec);

            //Εκτύπωση παραμέτρων άλλο rec
            if (criteria.PrintPaParsToo && !criteria.PrintPaParsAsColumns && criteria.SubTable.Pars.Count > 0)
            {
                paginator.SeparatorLine(false);

                foreach (BasePar par in criteria.SubTable.Pars)
                {
                    // Separator parameters have no value to show, so they get no line in this
                    // mode.
                    if (par is SeparatorPar)
                        continue;

                    paginator.AddString(par.Caption, 30, System.Windows.Forms.HorizontalAlignment.Left);
                    paginator.AddString(rec.PaParGet(par.PaparNo), 60, System.Windows.Forms.HorizontalAlignment.Left);
                    paginator.LineFinished(null);
                }

                paginator.SeparatorLine(false);
                paginator.LineFinished(null);
            }
        }
    }
}
