/*
 * Turns a list of document lines into printed labels for items, item lots or item dimension
 * records. CreateStrategy picks a subclass by label type. Each subclass sets the window caption
 * and label form prefix, and overrides parseLine to load the record a line points to. Run checks
 * the lines, parses them into label infos and shows the form for the operator's label choices. It
 * then asks for a printer, repeats each info's macros Copies times and passes them to the label
 * executor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Gsis;
using EvriRio.PrintForms;

namespace Em.Strategies
{
    public class ItemLinesToLabelsStrategy
    {
        public enum LabelsType { Items, Lots, Dimensions };

        /// <summary>
        /// The subclasses are internal, so callers reach them only through this factory and the
        /// base Run method.
        /// </summary>
        public static ItemLinesToLabelsStrategy CreateStrategy(LabelsType type, EmEnvironment environment, ModelList lines)
        {
            if (type == LabelsType.Items)
            {
                return new ItemLinesToItemLablesStrategy(environment, lines);
            }
            else if (type == LabelsType.Lots)
            {
                return new ItemLinesToLotLabelsLinesStrategy(environment, lines);
            }
            else if (type == LabelsType.Dimensions)
            {
                return new ItemLinesToDimensionsLabelsStrategy(environment, lines);
            }
            else
            {
                throw new NotImplementedException("Unknown item lines label type: " + type.ToString());
            }
        }

        protected EmEnvironment environment;
        protected ModelList lines;
        protected string caption;
        protected string labelFormsPrefix;

        protected ItemLinesToLabelsStrategy(EmEnvironment environment, ModelList lines)
        {
            this.environment = environment;
            this.lines = lines;
        }

        /// <summary>
        /// Holds the parsing shared by every subclass, which calls it first and then adds its own
        /// lookup. A line is skipped (false) when its item code is empty or the copy count read
        /// from QTY is zero.
        /// </summary>
        protected virtual bool parseLine(IModel line, ref ItemLinesPrintLabelsForm.LabelInfo labelInfo)
        {
            labelInfo.ItemCode = Cv.ToString(line["ITEM"]);
            if (labelInfo.ItemCode.Length == 0) return false;
            labelInfo.Description = Cv.ToString(line["DESCRIP"]);
            labelInfo.ExtraCaption = string.Empty;
            labelInfo.Copies = Cv.ToInteger(line["QTY"]);
            if (labelInfo.Copies == 0) return false;
            return true;
        }

        /// <summary>
        /// Each early exit informs the operator and returns without printing: no lines, a failure
        /// while parsing, no printable lines, a cancelled dialog, or no printer chosen.
        /// </summary>
        public void Run(Form ownerForm)
        {
            // Check the lines sent before anything else
            if (lines.Count == 0)
            {
                Quest.Inform("Δεν βρέθηκαν γραμμές", ownerForm);
                return;
            }

            // Prepare our own window to collect printing information by the operator
            ItemLinesPrintLabelsForm form = new ItemLinesPrintLabelsForm(environment, caption, labelFormsPrefix);

            // Prepare information list to print out
            try
            {
                // A subclass throws when a referenced record is missing. The catch then stops the
                // whole run instead of skipping only that line.
                foreach (IModel line in lines)
                {
                    ItemLinesPrintLabelsForm.LabelInfo labelInfo = new ItemLinesPrintLabelsForm.LabelInfo();
                    if (parseLine(line, ref labelInfo))
                    {
                        form.Model.LabelInfos.Add(labelInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                Quest.Inform("Σφάλμα κατά την προετοιμασία:\r\n" + ex.Message, ownerForm);
                return;
            }
            if (form.Model.LabelInfos.Count == 0)
            {
                Quest.Inform("Οι γραμμές δεν περιέχουν εκτυπώσιμη πληροφορία", ownerForm);
                return;
            }

            // Now ask user to state style and how many labels
            if (form.ShowDialog(ownerForm) != DialogResult.OK) return;

            // Now ask the operator for the printer to use
            string printer = PrinterManager.GetWindowsDefaultPrinter();
            // The Windows default printer is offered as the starting choice, and a null or empty
            // result ends the run.
            printer = PrinterManager.LetUserSelectPrinter(ownerForm, printer, "Επιλογή εκτυπωτή");
            if (printer == null || printer.Length == 0) return;

            // Prepare a list of macros for all copies to print
            List<PrintFormMacros> macros = new List<PrintFormMacros>();
            foreach (ItemLinesPrintLabelsForm.LabelInfo labelInfo in form.Model.LabelInfos)
            {
                PrintFormMacros macro = new PrintFormMacros();
                // Macros are built from each label's Record, so parseLine must have set Record for
                // every label it kept.
                EmPrintFormMacros.GeneratePrintFormMacros(macro, labelInfo.Record.Table, labelInfo.Record, null, null, TaxMachineType.None);
                // The same macro object is added Copies times, so a line with QTY 3 contributes
                // three entries.
                for (int i = 0; i < labelInfo.Copies; i++)
                {
                    macros.Add(macro);
                }
            }

            // And now let's execute and print the labels
            ExecutorParams pp = new ExecutorParams(environment.RootTables);
            // The form's first-label value is lowered by one before it is passed on, so 1 becomes
            // 0.
            pp.FirstLabel = form.Model.FirstLabel - 1;
            pp.LabelsPerRecord = form.Model.LabelCopies;
            pp.PrinterName = printer;
            // The subclass's prefix serves both as the form list prefix shown to the operator and
            // as the print form domain.
            pp.PrintFormDomain = labelFormsPrefix;
            pp.PrintFormCode = form.Model.PrintFormCode;
            pp.JobCaption = "Ετικέττες";
            CompanyData companyData = environment.EmDatabase.CompanySettings.GetCompanyData();
            new Executor().PrintAsLabels(pp, companyData, macros);
        }
    }

    internal class ItemLinesToItemLablesStrategy : ItemLinesToLabelsStrategy
    {
        public ItemLinesToItemLablesStrategy(EmEnvironment environment, ModelList lines) : base(environment, lines)
        {
            caption = "Ετικέττες ειδών";
            labelFormsPrefix = "ITM";
        }

        protected override bool parseLine(IModel line, ref ItemLinesPrintLabelsForm.LabelInfo labelInfo)
        {
            if (!base.parseLine(line, ref labelInfo)) return false;
            ItemRec item = environment.EmDatabase.Items.LoadRec(labelInfo.ItemCode);
            // A missing item throws, and Run reports the message and stops.
            if (item == null) throw new Exception("Το είδος '" + labelInfo.ItemCode + "' δεν βρέθηκε");
            labelInfo.Record = item;
            labelInfo.ExtraCaption = string.Empty;
            return true;
        }
    }

    internal class ItemLinesToLotLabelsLinesStrategy : ItemLinesToLabelsStrategy
    {
        public ItemLinesToLotLabelsLinesStrategy(EmEnvironment environment, ModelList lines) : base(environment, lines)
        {
            caption = "Ετικέττες παρτίδων";
            labelFormsPrefix = "LOT";
        }

        /// <summary>
        /// Lines without a LOT_ID are skipped. The lot is looked up by item code plus lot id, and
        /// the lot id becomes the extra caption.
        /// </summary>
        protected override bool parseLine(IModel line, ref ItemLinesPrintLabelsForm.LabelInfo labelInfo)
        {
            if (!base.parseLine(line, ref labelInfo)) return false;
            string lotId = Cv.ToString(line["LOT_ID"]);
            if (lotId.Length == 0) return false;
            ItemLotRec lot = environment.EmDatabase.ItemLots.LoadRec(labelInfo.ItemCode, lotId);
            if (lot == null) throw new Exception("Η παρτίδα '" + lotId + "' του είδους '" + labelInfo.ItemCode + "' δεν βρέθηκε");
            labelInfo.Record = lot;
            labelInfo.ExtraCaption = lotId;
            return true;
        }
    }

    internal class ItemLinesToDimensionsLabelsStrategy : ItemLinesToLabelsStrategy
    {
        public ItemLinesToDimensionsLabelsStrategy(EmEnvironment environment, ModelList lines) : base(environment, lines)
        {
            caption = "Ετικέττες διαστάσεων";
            labelFormsPrefix = "DIM";
        }

        protected override bool parseLine(IModel line, ref ItemLinesPrintLabelsForm.LabelInfo labelInfo)
        {
            if (!base.parseLine(line, ref labelInfo)) return false;
            string dim1 = Cv.ToString(line["DIM_COLOR"]);
            string dim2 = Cv.ToString(line["DIM_SIZE"]);
            string dim3 = Cv.ToString(line["DIM_3D"]);
            // A line needs at least one of the three dimension values. Empty ones are still passed
            // to the lookup as empty strings.
            if (dim1.Length == 0 && dim2.Length == 0 && dim3.Length == 0) return false;
            ItemDimensionsRec rec = environment.EmDatabase.ItemDimensions.LoadRec(labelInfo.ItemCode, dim1, dim2, dim3);
            if (rec == null) throw new Exception("Η εγγραφή διαστάσεων '" + dim1 + "," + dim2 + "," + dim3 + "' του είδους '" + labelInfo.ItemCode + "' δεν βρέθηκε");
            labelInfo.Record = rec;
            string title = dim1 + " " + dim2 + " " + dim3;
            // Trim removes only outer spaces. "RED" with empty size and 3D gives "RED", but "RED",
            // empty, "X" gives "RED  X" with two spaces inside.
            labelInfo.ExtraCaption = title.Trim();
            return true;
        }
    }
}
