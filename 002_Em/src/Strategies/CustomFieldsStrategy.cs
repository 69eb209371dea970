/*
 * Adds a numbered set of free-form custom fields (text, number and date) to a table definition, a
 * form, a row/column layout and print macros. Every entry point uses the same column names
 * CUSTOM_STR<n>, CUSTOM_NUM<n> and CUSTOM_DATE<n>, numbered from 1 up to the given count. This
 * lets the controls and macros refer to the very fields that AddCustomFieldsToTable declares. Form
 * and layout captions come from the company settings and fall back to a numbered default when the
 * stored caption is empty. A count of zero or less adds nothing of that kind.
 */
using System;
using EvriRio;

namespace Em.Strategies
{
    public class CustomFieldsStrategy
    {
        /// <summary>
        /// Προσθέτει custom πεδία σε ένα υφιστάμενο table
        /// </summary>
        public static void AddCustomFieldsToTable(Table table, int strCount, int numCount, int dateCount)
        {
            // Text fields are declared with length 50 and no decimals; e.g. strCount = 2 adds
            // CUSTOM_STR1 and CUSTOM_STR2.
            for (int x = 1; x <= strCount; x++)
                table.Fields.Add("CUSTOM_STR" + x, "Ελεύθερο πεδίο κειμένου #" + x, FieldType.String, 50, 0);
            // Numeric fields get width 15 with 3 decimal places, and dates width 10.
            for (int y = 1; y <= numCount; y++)
                table.Fields.Add("CUSTOM_NUM" + y, "Ελεύθερο αριθμητικό πεδίο #" + y, FieldType.Numeric, 15, 3);
            for (int z = 1; z <= dateCount; z++)
                table.Fields.Add("CUSTOM_DATE" + z, "Ελεύθερο πεδίο ημερομηνίας #" + z, FieldType.Date, 10, 0);
        }
        /// <summary>
        /// Προσθέτει custom πεδία σε μια φόρμα
        /// </summary>
        public static void AddCustomFieldsToForm(EmDatabase database, CustomFieldDomain domain, QuarofenForm form, bool readOnly, int row, int col1, int col2, int col3, int col4, int strCount, int numCount, int dateCount)
        {
            // The heading takes the starting row and the fields begin on the next one, so the text
            // column fills rows row+1 to row+strCount.
            form.Say(row, col1, 30, "Ελεύθερα πεδία", true);
            row++;
            // row0 remembers the first field row so that the numeric column can start alongside
            // the text column.
            int row0 = row;
            for (int x = 1; x <= strCount; x++)
            {
                string caption = database.CompanySettings.GetCustomFieldCaption(domain, CustomFieldType.String, x);
                // An empty stored caption means none was set for this slot, so a numbered default
                // is shown instead.
                if (caption.Length == 0)
                    caption = "Κείμενο #" + x;
                form.Say(row, col1, caption);
                // Each text box is bound by name to CUSTOM_STR<n>, is 30 wide and has no
                // validation handler.
                QuarofenTextBox tb = form.Get(row, col2, 30, "CUSTOM_STR" + x, -1, System.Windows.Forms.HorizontalAlignment.Left, (QuarofenTextBoxValidateHandler)null);
                // Read-only boxes are also taken out of the tab order, so keyboard navigation
                // skips them.
                tb.ReadOnly = readOnly;
                tb.TabStop = !readOnly;
                row++;
            }
            // The numeric column restarts at row0 beside the text fields, in columns col3 and
            // col4.
            row = row0;
            for (int y = 1; y <= numCount; y++)
            {
                string caption = database.CompanySettings.GetCustomFieldCaption(domain, CustomFieldType.Number, y);
                if (caption.Length == 0)
                    caption = "Αριθμός #" + y;
                form.Say(row, col3, caption);
                QuarofenTextBox tb = form.Get(row, col4, 15, "CUSTOM_NUM" + y, -1, System.Windows.Forms.HorizontalAlignment.Right, validateNum);
                tb.ReadOnly = readOnly;
                tb.TabStop = !readOnly;
                row++;
            }
            // row is not reset here, so the dates continue below the last numeric field in the
            // same columns; e.g. row0 = 5 and numCount = 2 put the first date on row 7.
            for (int z = 1; z <= dateCount; z++)
            {
                string caption = database.CompanySettings.GetCustomFieldCaption(domain, CustomFieldType.Date, z);
                if (caption.Length == 0)
                    caption = "Ημ/νία #" + z;
                form.Say(row, col3, caption);
                QuarofenTextBox tb = form.Get(row, col4, 10, "CUSTOM_DATE" + z, validateDate);
                tb.ReadOnly = readOnly;
                tb.TabStop = !readOnly;
                row++;
            }
        }
        /// <summary>
        /// Normalizes numeric input by converting the text to decimal with Cv and writing it back
        /// formatted; it always returns true, so it never rejects input.
        /// </summary>
        private static bool validateNum(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
        {
            decimal val = Cv.ToDecimal(text);
            text = Cv.ToString(val);
            return true;
        }
        /// <summary>
        /// Same normalization for dates: the text is replaced by the Cv formatting of the parsed
        /// DateTime.
        /// </summary>
        private static bool validateDate(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
        {
            DateTime val = Cv.ToDateTime(text);
            text = Cv.ToString(val);
            return true;
        }

        /// <summary>
        /// Προσθέτει custom πεδία σε layout
        /// </summary>
        public static void AddCustomFieldsToLayout(SettingsRec settingsRec, CustomFieldDomain domain, EvriRio.Controls2.RowColLayout layout, bool readOnly, int row, int col1, int col2, int col3, int col4, int strCount, int numCount, int dateCount)
        {
            // Unlike the form version, no heading row is added, so the fields start at row itself.
            int row0 = row;
            for (int x = 1; x <= strCount; x++)
            {
                // A null settingsRec skips the caption lookup, and every slot gets its numbered
                // default.
                string caption = (settingsRec == null ? string.Empty : settingsRec.GetCustomFieldCaption(domain, CustomFieldType.String, x));
                if (caption.Length == 0)
                    caption = "Κείμενο #" + x;

                QuarofenLabel lbl = new QuarofenLabel();
                lbl.Text = caption;
                // The label spans from col1 to one column before col2; e.g. col1 = 0 and col2 = 12
                // give a width of 11.
                lbl.Bounds = layout.GetBounds(row, col1, col2 - col1 - 1, 1);
                layout.Controls.Add(lbl);

                QuarofenTextBox tb = new QuarofenTextBox();
                tb.AttributeName = "CUSTOM_STR" + x;
                tb.Bounds = layout.GetBounds(row, col2, 20, 1);
                tb.ReadOnly=readOnly;
                tb.TabStop = !readOnly;
                layout.Controls.Add(tb);
                row++;
            }
            row = row0;
            for (int y = 1; y <= numCount; y++)
            {
                string caption = (settingsRec == null ? string.Empty : settingsRec.GetCustomFieldCaption(domain, CustomFieldType.Number, y));
                if (caption.Length == 0)
                    caption = "Αριθμός #" + y;

                QuarofenLabel lbl = new QuarofenLabel();
                lbl.Text = caption;
                lbl.Bounds = layout.GetBounds(row, col3, col4 - col3 - 1, 1);
                layout.Controls.Add(lbl);

                QuarofenTextBox tb = new QuarofenTextBox();
                tb.AttributeName = "CUSTOM_NUM" + y;
                tb.Bounds = layout.GetBounds(row, col4, 8, 1);
                tb.DecimalDigits = -1;
                tb.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
                tb.ReadOnly = readOnly;
                tb.TabStop = !readOnly;
                layout.Controls.Add(tb);
                row++;
            }
            // As in the form version, the dates follow the numeric fields without resetting row;
            // date boxes are 6 columns wide, against 8 for numbers.
            for (int z = 1; z <= dateCount; z++)
            {
                string caption = (settingsRec == null ? string.Empty : settingsRec.GetCustomFieldCaption(domain, CustomFieldType.Date, z));
                if (caption.Length == 0)
                    caption = "Ημερομηνία #" + z;

                QuarofenLabel lbl = new QuarofenLabel();
                lbl.Text = caption;
                lbl.Bounds = layout.GetBounds(row, col3, col4 - col3 - 1, 1);
                layout.Controls.Add(lbl);

                QuarofenTextBox tb = new QuarofenTextBox();
                tb.AttributeName = "CUSTOM_DATE" + z;
                tb.Bounds = layout.GetBounds(row, col4, 6, 1);
                tb.ReadOnly = readOnly;
                tb.TabStop = !readOnly;
                layout.Controls.Add(tb);
                row++;
            }
        }

        /// <summary>
        /// Προσθέτει macros για custom field σε μία ανάπτυξη
        /// </summary>
        public static void AddCustomFieldsMacros(PrintFormMacros macros, Table table, Record rec, int strCount, int numCount, int dateCount)
        {
            // Each macro gets a descriptive caption and a lowercase macro name, and reads the
            // upper-case field from rec; e.g. x = 1 maps custom_str1 to CUSTOM_STR1.
            for (int x = 1; x <= strCount; x++)
                    macros.Set("Ελεύθερο πεδίο κειμένου #" + x, "custom_str" + x, rec, "CUSTOM_STR" + x);
            for (int y = 1; y <= numCount; y++)
                    macros.Set("Ελεύθερο αριθμητικό πεδίο #" + y, "custom_num" + y, rec, "CUSTOM_NUM" + y);
            for (int z = 1; z <= dateCount; z++)
                    macros.Set("Ελεύθερο πεδίο ημερομηνίας #" + z, "custom_date" + z, rec, "CUSTOM_DATE" + z);
        }
    }
}
