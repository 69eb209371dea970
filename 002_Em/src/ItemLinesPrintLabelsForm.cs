/*
 * Builds a label-printing dialog whose inputs all land in one FormModel. The dialog offers print
 * forms whose PREFIX matches the given prefix, plus a first-label number, a repetition count and a
 * grid of item lines. The drop-down, the two number fields and the grid are bound by property name
 * to that model. Rows cannot be appended, deleted or moved, so the grid shows whatever LabelInfo
 * entries the model's list holds, and only each row's copy count can be edited.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;

using EvriRio;
using EvriRio.DataBinding;

namespace Em
{
    public class ItemLinesPrintLabelsForm : QuarofenForm
    {
        /// <summary>
        /// The prefix and environment are stored before init runs, because init uses both to query
        /// the label forms.
        /// </summary>
        public ItemLinesPrintLabelsForm(EmEnvironment env, string caption, string labelFormsPrefix)
        {
            this.env = env;
            this.labelFormsPrefix = labelFormsPrefix;
            init(caption);
        }

        /// <summary>
        /// Returns the same instance that init passes to Bind, so the values entered in the dialog
        /// can be read from it.
        /// </summary>
        public FormModel Model
        {
            get { return model; }
        }

        private void init(string caption)
        {
            Text = caption;
            SetSize(17, 90);
            Say(1, 1, "Φόρμα εκτύπωσης");
            Say(2, 1, "Πρώτη ετικέττα");
            Say(3, 1, "Πλήθος επαναλήψεων");
            List<PrintLabelRec> items = new List<PrintLabelRec>();
            // The filter is built by concatenating the prefix as formatted by the driver, so only
            // label records with that exact PREFIX are loaded.
            env.RootTables.PrintLabels.LoadMany("PREFIX = " + env.RootTables.Driver.FormatString(this.labelFormsPrefix), "CODE", "CODE, TITLE", items, 0);
            QuarofenDropDownListOptions formOptions = new QuarofenDropDownListOptions();
            foreach (PrintLabelRec i in items)
                formOptions.Add(i.Code, i.Code + " - " + i.Title);
            // The binding names PrintFormCode, FirstLabel, LabelCopies and LabelInfos must match
            // FormModel property names exactly.
            Select(1, 20, "PrintFormCode", formOptions, null);
            Get(2, 20, 3, "FirstLabel", 0, HorizontalAlignment.Right, null);
            Get(3, 20, 3, "LabelCopies", 0, HorizontalAlignment.Right, null);
            Line(4, 1, 90);
            QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
            columns.Add(new QuarofenGridColumn("ItemCode", "Είδος", 18, -1, HorizontalAlignment.Left, null));
            columns.Add(new QuarofenGridColumn("Description", "Περιγραφή", 35, -1, HorizontalAlignment.Left, null));
            columns.Add(new QuarofenGridColumn("ExtraCaption", "Ανάλυση", 10, -1, HorizontalAlignment.Left, null));
            // Copies must stay the last column, because grid_BeforeEdit allows editing only in the
            // final column index.
            columns.Add(new QuarofenGridColumn("Copies", "Αντίγραφα", 10, 0, HorizontalAlignment.Right, grid_validateCopies));
            QuarofenGrid resultGrid = Grid(5, 1, 13, 90, "LabelInfos", columns, new LabelInfoFactory());
            resultGrid.AllowAppend = false;
            resultGrid.AllowDelete = false;
            resultGrid.AllowMoveRow = false;
            resultGrid.AllowEdit = true;
            resultGrid.BeforeEdit += grid_BeforeEdit;
            resultGrid.AfterEdit += grid_AfterEdit;
            // Preselects the first loaded code; if no label forms match, PrintFormCode keeps its
            // empty default.
            if (formOptions.Count > 0)
                model.PrintFormCode = formOptions.Keys.ElementAt(0);
            Bind(model);
        }

        private bool grid_BeforeEdit(QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, Form ownerForm)
        {
            // This depends on column order: with four columns, only index 3 (Copies) is editable,
            // and adding a column after it would shift editing to the new one.
            return sender.CurrentColNo == sender.Columns.Count - 1; // allow edit only last column
        }

        private bool grid_AfterEdit(QuarofenGrid sender, object rowModel, QuarofenControlExitMode exitMode, Form ownerForm)
        {
            // After a copy count is entered, the cursor moves down one row and then to its end,
            // ready for the next row's Copies cell.
            sender.GoDown(1);
            sender.GoEnd();
            return true;
        }

        private bool grid_validateCopies(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // The cell text is replaced with the string form of the converted number, and only
            // values of zero or more pass, so a count of 0 is accepted.
            int copies = Cv.ToInteger(text);
            text = Cv.ToString(copies);
            return copies >= 0;
        }

        /// <summary>
        /// Starts with an empty line list, an empty form code, and both the first label and the
        /// repetition count at 1.
        /// </summary>
        public class FormModel : BindableBase
        {
            public List<LabelInfo> LabelInfos { get { return labelInfos; } }
            public string PrintFormCode
            {
                get { return printFormCode; }
                set { printFormCode = value; onPropertyChanged("PrintFormCode"); }
            }
            public int FirstLabel
            {
                get { return firstLabel; }
                set { firstLabel = value; onPropertyChanged("FirstLabel"); }
            }
            public int LabelCopies
            {
                get { return labelCopies; }
                set { labelCopies = value; onPropertyChanged("LabelCopies"); }
            }

            private List<LabelInfo> labelInfos = new List<LabelInfo>();
            private string printFormCode = "";
            private int firstLabel = 1;
            private int labelCopies = 1;
        }

        /// <summary>
        /// Record is a plain field with no change notification and no grid column, so the grid
        /// never displays it.
        /// </summary>
        public class LabelInfo : BindableBase
        {
            public string ItemCode
            {
                get { return itemCode; }
                set { itemCode = value; onPropertyChanged("ItemCode"); }
            }
            public string Description
            {
                get { return description; }
                set { description = value; onPropertyChanged("Description"); }
            }
            public string ExtraCaption
            {
                get { return extraCaption; }
                set { extraCaption = value; onPropertyChanged("ExtraCaption"); }
            }
            public int Copies
            {
                get { return copies; }
                set { copies = value; onPropertyChanged("Copies"); }
            }

            private string itemCode;
            private string description;
            private string extraCaption;
            private int copies = 1;

            public Record Record;
        }

        /// <summary>
        /// The grid uses this factory whenever it needs a new row object, and each row it creates
        /// starts with Copies = 1.
        /// </summary>
        public class LabelInfoFactory : IObjectFactory
        {
            public object Create()
            {
                return new LabelInfo();
            }
        }

        private EmEnvironment env;
        private string labelFormsPrefix;
        private FormModel model = new FormModel();
    }
}
