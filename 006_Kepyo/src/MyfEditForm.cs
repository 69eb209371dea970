/*
 * Edits an MYF package file in place. Assigning Filename loads the package and converts it into a
 * model of header values, three sorted row lists and other-expense values, which is bound to the
 * form's fields and grids. On an F10 commit, after confirmation, the bound model is converted into
 * a new package that overwrites the same file, and the form then closes. originalPackage records
 * whether the last load succeeded, and commit does nothing without it. The model keys used by the
 * layout, packageToModel and modelToPackage must stay identical.
 */
using System;
using System.Windows.Forms;
using EvriRio;

namespace Kepyo
{
    public class MyfEditForm : QuarofenForm
    {
        /// <summary>
        /// Set only by loadData. Only its null state is read later, because commit builds a new
        /// package from the bound model.
        /// </summary>
        private MYF.Package originalPackage;
        private QuarofenGrid revenuesGrid;
        private QuarofenGrid expensesGrid;
        private QuarofenGrid cashRegistersGrid;
        private string filename;

        public MyfEditForm()
        {
            init();
        }

        private void init()
        {
            // The layout spans 27 rows by 100 columns: the header is on row 1, the grids start at
            // rows 4, 12 and 20 and are 6 rows tall each, and the other-expenses line is on row
            // 27.
            SetSize(27, 100);
            RequireF10Commit = true;

            Say(1, 1, "ΑΦΜ Υπόχρεου");
            Show(1, 15, 10, "ACTOR_AFM");
            Say(1, 32, "Περίοδος");
            Show(1, 42, 3, "MONTH");
            Say(1, 52, "Ετος");
            Show(1, 60, 4, "YEAR");
            Say(1, 72, "Υποκ/μα");
            Show(1, 82, 10, "BRANCH");


            Line(2, 1, 100);

            // Each column name is a model key set in packageToModel and read in modelToPackage.
            // The third argument is the width, and where a fourth is given it is 0 for counts and
            // 2 for amounts.
            QuarofenGridColumnCollection revenuesCols = new QuarofenGridColumnCollection();
            revenuesCols.Add(new QuarofenGridColumn("AFM", "ΑΦΜ", 10));
            revenuesCols.Add(new QuarofenGridColumn("INVOICES_COUNT", "Πλήθος", 6, 0, HorizontalAlignment.Right));
            revenuesCols.Add(new QuarofenGridColumn("AMOUNT_WITHOUT_VAT", "Καθ. Αξία", 12, 2, HorizontalAlignment.Right));
            revenuesCols.Add(new QuarofenGridColumn("VAT_AMOUNT", "Αξία ΦΠΑ", 12, 2, HorizontalAlignment.Right));
            // Typed text is normalised to "N" or "O", the same codes packageToModel writes and
            // QuarofenStr.Yes reads back in modelToPackage.
            revenuesCols.Add(new QuarofenGridColumn("IS_CREDIT", "Αντίστροφο", 10, validateYesNo));
            revenuesCols.Add(new QuarofenGridColumn("DATE", "Ημ/νία", 8, validateDate));
            Say(3, 1, "Εσοδα - Χονδρικές πωλήσεις");
            // The grid starts at row 4 and is 6 rows high, so it covers rows 4 to 9 and leaves row
            // 10 for the separator; "revenues" names the model list it shows.
            revenuesGrid = Grid(4, 1, 6, 100, "revenues", revenuesCols, ModelBase.DefaultFactory);

            QuarofenGridColumnCollection expensesCols = new QuarofenGridColumnCollection();
            expensesCols.Add(new QuarofenGridColumn("AFM", "ΑΦΜ", 10));
            expensesCols.Add(new QuarofenGridColumn("INVOICES_COUNT", "Πλήθος", 6, 0, HorizontalAlignment.Right));
            expensesCols.Add(new QuarofenGridColumn("AMOUNT_WITHOUT_VAT", "Καθ. Αξία", 12, 2, HorizontalAlignment.Right));
            expensesCols.Add(new QuarofenGridColumn("VAT_AMOUNT", "Αξία ΦΠΑ", 12, 2, HorizontalAlignment.Right));
            expensesCols.Add(new QuarofenGridColumn("IS_CREDIT", "Αντίστροφο", 10, validateYesNo));
            // NON_OBLIGED uses the same yes/no normalisation as IS_CREDIT.
            expensesCols.Add(new QuarofenGridColumn("NON_OBLIGED", "Μη υποχρ.", 10, validateYesNo));
            expensesCols.Add(new QuarofenGridColumn("DATE", "Ημ/νία", 8, validateDate));
            Line(10, 1, 100);
            Say(11, 1, "Εξοδα - Χονδρικές αγορές");
            // Bound to the "expenses" list and covers rows 12 to 17.
            expensesGrid = Grid(12, 1, 6, 100, "expenses", expensesCols, ModelBase.DefaultFactory);

            QuarofenGridColumnCollection cashRegistersCols = new QuarofenGridColumnCollection();
            cashRegistersCols.Add(new QuarofenGridColumn("CASHREG_ID", "Κωδ.Ταμειακής", 20));
            cashRegistersCols.Add(new QuarofenGridColumn("AMOUNT_WITHOUT_VAT", "Καθ. Αξία", 12, 2, HorizontalAlignment.Right));
            cashRegistersCols.Add(new QuarofenGridColumn("VAT_AMOUNT", "Αξία ΦΠΑ", 12, 2, HorizontalAlignment.Right));
            
            cashRegistersCols.Add(new QuarofenGridColumn("DATE", "Ημ/νία", 8, validateDate));
            Line(18, 1, 100);
            Say(19, 1, "Λιανικές πωλήσεις - Ταμειακές μηχανές");
            // Cash register rows carry no count or credit flag, matching the GroupedCashRegister
            // members used in both conversions.
            cashRegistersGrid = Grid(20, 1, 6, 100, "cashRegisters", cashRegistersCols, ModelBase.DefaultFactory);


            Line(26, 1, 100);
            Say(27, 1, "Λοιπά έξοδα: ");
            Say(27, 15, "Καθ. Αξία");
            // These three inputs sit on the top-level model, not in a grid list.
            Get(27, 26, 12, "OTHER_EXPENSES_AMOUNT_WITHOUT_VAT", 2, HorizontalAlignment.Right);
            Say(27, 45, "Αξία ΦΠΑ");
            Get(27, 56, 12, "OTHER_EXPENSES_VAT_AMOUNT", 2, HorizontalAlignment.Right);
            Say(27, 75, "Ημ/νία");
            Get(27, 84, 10, "OTHER_EXPENSES_DATE", validateDate);

        }

        /// <summary>
        /// Always accepts the input and only normalises it. Anything QuarofenStr.Yes treats as yes
        /// becomes "N", and everything else, empty text included, becomes "O".
        /// </summary>
        private bool validateYesNo(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            bool yes = QuarofenStr.Yes(text);
            text = yes ? "N" : "O";
            return true;
        }

        private bool validateDate(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // Never rejects input: the text is replaced by the result of passing it through
            // Cv.ToDateTime and then Cv.ToString, so whatever those return is what the field
            // keeps.
            DateTime x = Cv.ToDateTime(text);
            text = Cv.ToString(x);
            return true;
        }

        public string Filename
        {
            get { return filename; }
            // Every assignment reloads, even when the path is unchanged; loadData ignores a null
            // or empty value.
            set
            {
                filename = value;
                loadData();
            }
        }

        private IModel packageToModel(MYF.Package package)
        {

            // Booleans become "N" or "O" so that they read back through QuarofenStr.Yes; other
            // values are stored unconverted.
            IModel result = new ModelBase();
            result["ACTOR_AFM"] = package.ActorAfm;
            result["MONTH"] = package.Month;
            result["YEAR"] = package.Year;
            result["BRANCH"] = package.Branch;


            ModelList revenuesList = new ModelList();
            foreach (MYF.GroupedRevenue x in package.GroupedRevenues)
            {
                IModel revenue = new ModelBase();
                revenue["AFM"] = x.Afm;
                revenue["AMOUNT_WITHOUT_VAT"] = x.AmountWithoutVat;
                revenue["VAT_AMOUNT"] = x.VatAmount;
                revenue["INVOICES_COUNT"] = x.InvoicesCount;
                revenue["IS_CREDIT"] = x.IsCredit ? "N" : "O";
                revenue["DATE"] = x.Date;
                revenuesList.Add(revenue);
            }
            // Sorting reorders the rows relative to the file. Because modelToPackage writes rows
            // in the order the list holds them, a save writes them in this sorted order.
            revenuesList.Sort("AFM");
            result["revenues"] = revenuesList;

            ModelList expensesList = new ModelList();
            foreach (MYF.GroupedExpense x in package.GroupedExpenses)
            {
                IModel expense = new ModelBase();
                expense["AFM"] = x.Afm;
                expense["AMOUNT_WITHOUT_VAT"] = x.AmountWithoutVat;
                expense["VAT_AMOUNT"] = x.VatAmount;
                expense["INVOICES_COUNT"] = x.InvoicesCount;
                expense["IS_CREDIT"] = x.IsCredit ? "N" : "O";
                expense["NON_OBLIGED"] = x.NonObliged ? "N" : "O";
                expense["DATE"] = x.Date;
                expensesList.Add(expense);
            }
            expensesList.Sort("AFM");
            result["expenses"] = expensesList;

            ModelList cashRegistersList = new ModelList();
            foreach (MYF.GroupedCashRegister x in package.GroupedCashRegisters)
            {
                IModel cashRegister = new ModelBase();
                cashRegister["CASHREG_ID"] = x.CashRegisterId;
                cashRegister["AMOUNT_WITHOUT_VAT"] = x.AmountWithoutVat;
                cashRegister["VAT_AMOUNT"] = x.VatAmount;
                cashRegister["DATE"] = x.Date;
                cashRegistersList.Add(cashRegister);
            }
            // Cash register rows are ordered by their id in the same way.
            cashRegistersList.Sort("CASHREG_ID");
            result["cashRegisters"] = cashRegistersList;


            result["OTHER_EXPENSES_AMOUNT_WITHOUT_VAT"] = package.OtherExpensesAmountWithoutVat;
            result["OTHER_EXPENSES_VAT_AMOUNT"] = package.OtherExpensesVatAmount;
            result["OTHER_EXPENSES_DATE"] = package.OtherExpensesDate;

            return result;
        }

        private MYF.Package modelToPackage(IModel model)
        {

            // Built from scratch: only the members assigned below are set, and nothing is copied
            // from originalPackage.
            MYF.Package result = new MYF.Package();
            result.ActorAfm = Cv.ToString(model["ACTOR_AFM"]);
            result.Month = Cv.ToInteger(model["MONTH"]);
            result.Year = Cv.ToInteger(model["YEAR"]);
            result.Branch = Cv.ToString(model["BRANCH"]);

            // Rows are added in the order the "revenues" list currently holds them.
            foreach (IModel revenue in model.RelatedModelList("revenues"))
            {
                MYF.GroupedRevenue groupedRevenue = new MYF.GroupedRevenue();
                groupedRevenue.Afm = Cv.ToString(revenue["AFM"]);
                groupedRevenue.AmountWithoutVat = Cv.ToDecimal(revenue["AMOUNT_WITHOUT_VAT"]);
                groupedRevenue.VatAmount = Cv.ToDecimal(revenue["VAT_AMOUNT"]);
                groupedRevenue.InvoicesCount = Cv.ToInteger(revenue["INVOICES_COUNT"]);
                // Accepts any text QuarofenStr.Yes recognises as yes, not just "N".
                groupedRevenue.IsCredit = QuarofenStr.Yes(revenue["IS_CREDIT"]);
                groupedRevenue.Date = Cv.ToDateTime(revenue["DATE"]);

                result.GroupedRevenues.Add(groupedRevenue);
            }

            foreach (IModel expense in model.RelatedModelList("expenses"))
            {
                MYF.GroupedExpense groupedExpense = new MYF.GroupedExpense();
                groupedExpense.Afm = Cv.ToString(expense["AFM"]);
                groupedExpense.AmountWithoutVat = Cv.ToDecimal(expense["AMOUNT_WITHOUT_VAT"]);
                groupedExpense.VatAmount = Cv.ToDecimal(expense["VAT_AMOUNT"]);
                groupedExpense.InvoicesCount = Cv.ToInteger(expense["INVOICES_COUNT"]);
                groupedExpense.IsCredit = QuarofenStr.Yes(expense["IS_CREDIT"]);
                groupedExpense.NonObliged = QuarofenStr.Yes(expense["NON_OBLIGED"]);
                groupedExpense.Date = Cv.ToDateTime(expense["DATE"]);

                result.GroupedExpenses.Add(groupedExpense);
            }

            foreach (IModel cashRegister in model.RelatedModelList("cashRegisters"))
            {
                MYF.GroupedCashRegister groupedCashRegister = new MYF.GroupedCashRegister();
                groupedCashRegister.CashRegisterId = Cv.ToString(cashRegister["CASHREG_ID"]);
                groupedCashRegister.AmountWithoutVat = Cv.ToDecimal(cashRegister["AMOUNT_WITHOUT_VAT"]);
                groupedCashRegister.VatAmount = Cv.ToDecimal(cashRegister["VAT_AMOUNT"]);
                groupedCashRegister.Date = Cv.ToDateTime(cashRegister["DATE"]);

                result.GroupedCashRegisters.Add(groupedCashRegister);
            }

            result.OtherExpensesAmountWithoutVat = Cv.ToDecimal(model["OTHER_EXPENSES_AMOUNT_WITHOUT_VAT"]);
            result.OtherExpensesVatAmount = Cv.ToDecimal(model["OTHER_EXPENSES_VAT_AMOUNT"]);
            result.OtherExpensesDate = Cv.ToDateTime(model["OTHER_EXPENSES_DATE"]);

            return result;
        }

        private void loadData()
        {
            // Without a path nothing is loaded, and the form keeps whatever it had bound before.
            if (filename == null || filename.Length == 0)
            {
                return;
            }
            // The package is created before loading, and a failed load resets originalPackage to
            // null so that a later commit cannot save the current bound model over this file.
            originalPackage = new MYF.Package();
            try
            {
                originalPackage.LoadFromZipFile(filename);
            }
            catch (Exception e)
            {
                originalPackage = null;
                Quest.Inform("Σφάλμα: " + e.Message, this);
                return;
            }
            // Binding happens only after a successful load, so a failed load leaves any earlier
            // binding in place.
            IModel dataForBinding = packageToModel(originalPackage);
            Bind(dataForBinding);
            // The caption shows only the file name; for example, "exports/pkg.zip" gives
            // "pkg.zip".
            Text = System.IO.Path.GetFileName(filename);
        }

        protected override void onCommit()
        {
            // Leaves the form open, with no message, when no load has succeeded.
            if (originalPackage == null)
            {
                return;
            }
            // Saving overwrites the file, so the user must confirm first. Declining keeps the form
            // open with its edits intact.
            if (!Quest.Confirm("Η διαδικασία δεν μπορεί να αναιρεθεί\r\nΚαταχώρηση των αλλαγών;", this))
            {
                return;
            }

            // BoundModel is cast back to IModel, the type that packageToModel produced for
            // binding.
            MYF.Package package = modelToPackage((IModel)BoundModel);
            try
            {
                package.SaveToZipFile(filename);
            }
            catch (Exception e)
            {
                // On failure the form stays open, so the edits are kept and the save can be tried
                // again.
                Quest.Inform("Παρουσιάστηκε σφάλμα κατά την αποθήκευση:\r\n" + e.Message, this);
                return;
            }
            Quest.Inform("Το αρχείο αποθηκεύτηκε με επιτυχία", this);
            Close();
        }


    }
}
