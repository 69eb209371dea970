/*
 * Shows the printer settings kept by PrinterManager in an editable grid and saves them back.
 * PrintersFormModel loads the stored PrinterInfo array into a bindable list that the grid is bound
 * to. Each editable column has a validator that normalises or rejects the typed text, and commit
 * writes the whole list back and closes the form.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using EvriRio.DataBinding;
using EvriRio.Gsis;

namespace EvriRio
{
    public class PrintersForm : QuarofenForm
    {
        QuarofenGrid grid;
        PrintersFormModel formModel = new PrintersFormModel();

        public PrintersForm()
        {
            screen();
        }

        void screen()
        {
            SetSize(12, 100); Text = "Εκτυπωτές";
            QuarofenGridColumnCollection cols = new QuarofenGridColumnCollection();
            cols.Add(new QuarofenGridColumn("PrinterName", "Ονομα εκτυπωτή", 30, -1, HorizontalAlignment.Left, null));
            cols.Add(new QuarofenGridColumn("IsDotMatrix", "Dot Matrix", 10, validateDotMatrix));
            cols.Add(new QuarofenGridColumn("Width", "Στενός/Φαρδύς", 10, validateWidth));
            cols.Add(new QuarofenGridColumn("LinesPerPage", "Γραμμές", 10, 0, HorizontalAlignment.Right, validateLines));
            cols.Add(new QuarofenGridColumn("TaxMachineType", "Φορ.Μηχ/σμός", 20, validateTaxMachineType));
            // Rows can only be edited; the printer list itself cannot be added to, deleted from or
            // reordered here.
            grid = Grid(1, 1, 12, 100, "Printers", cols, PrinterInfo.Factory);
            grid.AllowAppend = false; grid.AllowDelete = false; grid.AllowMoveRow = false; grid.AllowEdit = true;
            grid.BeforeEdit += new QuarofenGridBeforeEditHandler(grid_BeforeEdit);

            formModel.LoadPrinters();
            Bind(formModel);
        }

        /// <summary>
        /// Column 0, the printer name, is read-only; editing is allowed from column 1 onward.
        /// </summary>
        bool grid_BeforeEdit(QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, Form ownerForm)
        {
            return sender.CurrentColNo > 0;
        }

        /// <summary>
        /// Any text QuarofenStr.Yes accepts is stored as "N", any other as "O", so the cell never
        /// holds free text.
        /// </summary>
        bool validateDotMatrix(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            text = QuarofenStr.Yes(text) ? "N" : "O";
            return true;
        }

        /// <summary>
        /// Text containing Σ, σ, S or s becomes "Σ" and anything else becomes "Φ"; for example "s"
        /// gives "Σ" and "x" gives "Φ".
        /// </summary>
        bool validateWidth(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            bool state = text.IndexOfAny(new char[] { 'Σ', 'σ', 'S', 's' }) != -1;
            text = state ? "Σ" : "Φ";
            return true;
        }

        /// <summary>
        /// Text whose Cv.ToInteger value is zero is rejected and the edit does not go through;
        /// other values are rewritten as that integer's decimal form.
        /// </summary>
        bool validateLines(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            int newLines = Cv.ToInteger(text);
            if (newLines == 0)
                return false;
            text = newLines.ToString();
            return true;
        }

        /// <summary>
        /// Text that Enum.TryParse accepts (case-sensitive, numeric strings included) is replaced
        /// by the parsed value's ToString. Otherwise a pick list of the enum's names is shown, and
        /// cancelling it (-1) rejects the edit.
        /// </summary>
        bool validateTaxMachineType(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            TaxMachineType tmt;
            if (Enum.TryParse(text, out tmt))
            {
                text = tmt.ToString();
                return true;
            }
            else
            {
                string[] optionsBase = Enum.GetNames(typeof(TaxMachineType));
                int i = Quest.SelectOne(optionsBase, "Τύπος φορολογικού μηχανισμού", 0, ownerForm);
                if (i == -1)
                    return false;
                text = optionsBase[i];
                return true;
            }
        }

        /// <summary>
        /// Saving happens before Close; an exception from SavePrinters propagates here and the form
        /// is not closed.
        /// </summary>
        protected override void onCommit()
        {
            formModel.SavePrinters();
            Close();
        }
    }

    class PrintersFormModel : BindableBase
    {
        BindableList<PrinterInfo> printers = new BindableList<PrinterInfo>();
        public BindableList<PrinterInfo> Printers
        {
            get { return printers; }
        }

        /// <summary>
        /// Clears the list before refilling, so the grid reflects only what PrinterManager returns.
        /// </summary>
        public void LoadPrinters()
        {
            PrinterInfo[] array = PrinterManager.LoadPrintersInfos();
            Printers.Clear();
            foreach (PrinterInfo pi in array)
                Printers.Add(pi);
        }

        /// <summary>
        /// Writes the full list in its current order, including rows the user did not touch.
        /// </summary>
        public void SavePrinters()
        {
            PrinterInfo[] array = printers.ToArray();
            PrinterManager.SavePrintersInfos(array);
        }
    }
}
