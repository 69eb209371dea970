/*
 * Holds one expression string per field name of a table and turns it into filter conditions,
 * order-by terms or report questions. The map is filled in one of two ways. The PopupEditor grid
 * edits each row's VALUE, and empty values are dropped. Otherwise it is parsed from one of two
 * compact strings: a names-only sequence whose position gives the sort rank, or a 'name:value|'
 * list that keeps whole expressions. In filter mode an expression can be an operator form such as
 * '>=10', a bracketed list, a '*' pattern, '' for empty, or '@' for a range. An '@' range is asked
 * at report time through GetFilterQuestions and read back by CreateFilterConditions.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Collections;
using System.Collections.Generic;

namespace EvriRio 
{
	public class FieldsExpression
	{
		private Table table;
        /// <summary>
        /// Every method that loads the map replaces it with a new table instead of merging, so a
        /// load discards all earlier entries.
        /// </summary>
        private Hashtable perName; // name => value

		public FieldsExpression(Table table)
		{
			this.table = table;
			this.perName = new Hashtable();
		}

		/// <summary>
		/// Gives one row per table field in table order, including fields with no entry (their
		/// VALUE is blank), so the editor grid lists every field.
		/// </summary>
		public ModelList ToDbEditRows()
		{
			ModelList rows = new ModelList();

            foreach (Field field in table.Fields)
            {
                string value = perName.ContainsKey(field.Name) ? Cv.ToString(perName[field.Name]) : string.Empty;
                IModel itm = new ModelBase();
                itm["NAME"] = field.Name;
                itm["CAPTION"] = field.Caption;
                itm["VALUE"] = value;
                rows.Add(itm);
            }

            return rows;
		}

		public void FromDbEditRows(ModelList rows)
		{
            this.perName = new Hashtable();
            foreach (IModel row in rows)
            {
                string name = Cv.ToString(row["NAME"]);
                string value = Cv.ToString(row["VALUE"]);
                // A blanked value removes the field, so a cleared grid cell means no filter or
                // order for it.
                if (value.Length == 0)
                    continue;
                perName[name] = value;
            }
		}

        /// <summary>
        /// Dumps the name keys, and the appended '*' (for desc) but NOT the values
        /// As the values are to be recreated in order from a sequence 1,2,3...
        /// to be used in durable filters and reports (not the order-by and where-clause info which should be temporary)
        /// </summary>
        public string ToSequenceCompactString()
        {
            // Names and values are copied into parallel arrays so Array.Sort can reorder the names
            // by their values.
            string[] values = new string[perName.Count];
            string[] names = new string[perName.Count];
            int k = 0;
            foreach (string name in perName.Keys)
            {
                names[k] = name;
                values[k] = Cv.ToString(perName[name]);
                ++k;
            }
            // Sorts the names by their value strings, so ranks '1', '2*', '3' put the names in
            // rank order.
            Array.Sort(values, names);

            StringBuilder buf = new StringBuilder();
            k = 0;
            for (; k < values.Length; k++)
            {
                if (values[k].Length == 0)
                    continue;
                buf.Append(names[k]);
                // Only the descending mark survives. For example, {CODE:'1', DATE:'2*'} gives
                // 'CODE,DATE*'.
                if (values[k].EndsWith("*"))
                    buf.Append('*');
                buf.Append(',');
            }
            if (buf.Length > 0)
                buf.Length -= 1;

            return buf.ToString();
        }
        /// <summary>
        /// Assigns names in a sequence 1,2,3...
        /// according to the fields captions and their add-on '*' for descending sort
        /// </summary>
        public void FromSequenceCompactString(string str)
        { 
            string[] names;
            // An empty string gives an empty map rather than one entry with an empty name.
            if (str.Length == 0)
                names = new string[0];
            else if (str.IndexOf(',') == -1)
                names = new string[] { str };
            else
                names = str.Split(',');

            // Each name gets the next character as its rank, so 'CODE,DATE*' gives CODE '1' and
            // DATE '2*'. Names past the end of this string are dropped.
            string seq = "123456789abcdefghijklmmnpqrstuvwxyz";
            int k = 0;
            this.perName = new Hashtable();
            foreach (string name in names)
            {
                if (k == seq.Length)
                    break;
                bool desc = name.EndsWith("*");
                string nvalue = name.TrimEnd('*');
                char c = seq[k];
                perName[nvalue] = c.ToString() + (desc ? "*" : "");
                ++k;
            }

        }
        /// <summary>
        /// Writes each entry as name:value joined by '|', in the map's enumeration order, keeping
        /// whole filter expressions such as 'CODE:&gt;=10|NAME:ΔΗΜ*'.
        /// </summary>
        public string ToValuesCompactString()
        {
            StringBuilder str = new StringBuilder();
            foreach (string kv in perName.Keys)
            {
                str.Append(kv);
                str.Append(':');
                str.Append(Cv.ToString(perName[kv]));
                str.Append('|');
            }
            if (str.Length > 0)
                str.Length -= 1;
            return str.ToString();
        }
        public void FromValuesCompactString(string str)
        {
            string[] namesvals;
            if (str.Length == 0)
                namesvals = new string[0];
            else if (str.IndexOf('|') == -1)
                namesvals = new string[] { str };
            else
                namesvals = str.Split('|');

            this.perName = new Hashtable();
            foreach (string nv in namesvals)
            {
                // Splits at the first ':', so the value may itself contain ':'. An entry without
                // ':' is skipped.
                int x = nv.IndexOf(':');
                if (x == -1)
                    continue;
                string name = nv.Substring(0, x);
                string val = nv.Substring(x + 1);
                perName[name] = val;
            }
        }

        #region Popup Editor

        public enum EditorMode
        {
            Filter,
            SortOrder,
            GroupOrder
        }

        /// <summary>
        /// Shows a user dialog with input fields lined and descriptions on the left
        /// and validates the input values to update the filter fields.
        /// </summary>
        public bool PopupEditor(FieldsExpression.EditorMode mode, Form ownerForm)
        {
            QuarofenForm form = new QuarofenForm();
            if (mode == EditorMode.Filter)
            {
                form.Text = "Φίλτρο";
                form.SetSize(23, 100);
                form.Say(1, 1, "Δώστε εκφράσεις φίλτρου");
                form.Button(1, form.Cols - 14, 15, "Βοήθεια", false, filterHelpClicked);
            }
            else if (mode == EditorMode.SortOrder)
            {
                form.Text = "Ταξινόμηση";
                form.SetSize(23, 75);
                form.Say(1, 1, "Δώστε σειρά ταξινόμησης");
                form.Button(1, form.Cols - 14, 15, "Βοήθεια", false, orderHelpClicked);
            }
            else if (mode == EditorMode.GroupOrder)
            {
                form.Text = "Ομαδοποίηση";
                form.SetSize(23, 75);
                form.Say(1, 1, "Δώστε σειρά ομαδοποίησης");
                form.Button(1, form.Cols - 14, 15, "Βοήθεια", false, groupHelpClicked);
            }
            form.Line(2, 1, form.Cols);
            
            // Filter mode gets a 20-wide VALUE column with a validator that accepts anything. Sort
            // and group modes get a 5-wide column that normalises ranks.
            QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
            columns.Add(new QuarofenGridColumn("NAME", "Ονομα", 15, -1, HorizontalAlignment.Left, null));
            columns.Add(new QuarofenGridColumn("CAPTION", "Τίτλος", 20, -1, HorizontalAlignment.Left, null));
            if (mode == EditorMode.Filter)
                columns.Add(new QuarofenGridColumn("VALUE", "Φίλτρο", 20, this.grid_ValidateFilterValue));
            else
                columns.Add(new QuarofenGridColumn("VALUE", "Σειρά", 5, this.grid_ValidateOrderValue));
            QuarofenGrid grid = form.Grid(3, 1, 21, form.Cols, "fields", columns, ModelBase.DefaultFactory);
            grid.AllowAppend = false;
            grid.AllowDelete = false;
            grid.AllowMoveRow = false;
            grid.AllowEdit = true;
            // Together these two handlers keep the cursor on the VALUE column and move it row to
            // row after each edit.
            grid.BeforeEdit += new QuarofenGridBeforeEditHandler(grid_BeforeEdit);
            grid.AfterEdit += new QuarofenGridAfterEditHandler(grid_AfterEdit);

            IModel formbag = new ModelBase();
            // The grid edits rows built from the map. The map is rebuilt from these rows only when
            // the dialog returns OK, so a cancel leaves it as it was.
            formbag["fields"] = ToDbEditRows();
            form.Bind(formbag);

            if (form.ShowDialog(ownerForm) != DialogResult.OK)
                return false;

            FromDbEditRows(formbag.RelatedModelList("fields"));
            return true;
        }

        // =======================================

        private bool grid_BeforeEdit(QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, Form ownerForm)
        {
            // Column index 2 is VALUE, the third column added in PopupEditor; NAME and CAPTION
            // stay read only.
            return sender.CurrentColNo == 2;
        }
        private bool grid_AfterEdit(QuarofenGrid sender, object rowModel, QuarofenControlExitMode exitMode, Form ownerForm)
        {
            // Leaving a cell up or down moves one row that way. The default exit goes to the end
            // of the grid and then one row further.
            if (exitMode == QuarofenControlExitMode.Up)
                sender.GoUp(1);
            else if (exitMode == QuarofenControlExitMode.Down)
                sender.GoDown(1);
            else if (exitMode == QuarofenControlExitMode.Default)
            {
                sender.GoEnd();
                sender.GoDown(1);
            }
            return true;
        }

        private bool grid_ValidateFilterValue(QuarofenTextBox sender, object boundObj, ref string text, Form ownerFrom)
        {
            // Filter text is accepted as typed; it is parsed only in CreateFilterConditions.
            return true;
        }

        private bool grid_ValidateOrderValue(QuarofenTextBox sender, object boundObj, ref string text, Form ownerFrom)
        {
            // The '*' is taken off before the number is read and put back afterwards, so '2*'
            // gives n = 2 and stays '2*'. Text whose number is 0 is blanked, which drops the field
            // in FromDbEditRows.
            bool desc = text.EndsWith("*");
            text = text.Trim('*');
            int n = Cv.ToInteger(text);
            if (n == 0)
                text = string.Empty;
            else
                text = n + (desc ? "*" : "");

            return true;
        }

        private void filterHelpClicked(QuarofenButton sender, Form ownerForm)
        {
            // The operators listed here match branches of CreateFilterConditions.
            string help = @"Δώστε την έκφραση φίλτρου σε κάθε πεδίο.

Διαθέσιμοι τελεστές και επεξήγησή τους:

''             (δύο μονά quotes) η τιμή να είναι κενή
=, <>          η τιμή να είναι ίση ή διαφορετική
<, >, <=, >=   η τιμή να είναι μικρότερη, μεγαλύτερη, μικρότερη ή ίση, μεγαλύτερη ή ίση
[01-05,23]     (μέσα σε αγκύλες) οι επιτρεπόμενες τιμές δίνονται ως εύρη (με παύλα) ή ως λίστα (με κόμμα)
ΔΗΜ*, *ΚΑΛ*    το αστεράκι λειτουργεί ως μπαλαντέρ, όπως στο DOS";
            Quest.MemoEdit("Βοήθεια Φίλτρου", ref help, ownerForm, true);
        }
        private void orderHelpClicked(QuarofenButton sender, Form ownerForm)
        {
            string help = @"Δώστε την σειρά της ταξινόμησης σε κάθε πεδίο (1, 2, 3 κλπ).
Ενα αστεράκι μετά το νούμερο (πχ 2*) σημαίνει φθίνουσα ταξινόμηση σε αυτό το πεδίο";
            Quest.Inform(help, ownerForm, "Βοήθεια ταξινόμησης");
        }

        private void groupHelpClicked(QuarofenButton sender, Form ownerForm)
        {
            string help = @"Δώστε την σειρά της ομαδοποίησης σε κάθε πεδίο (1, 2, 3 κλπ).
Ενα αστεράκι μετά το νούμερο (πχ 2*) σημαίνει φθίνουσα ταξινόμηση σε αυτό το πεδίο";
            Quest.Inform(help, ownerForm, "Βοήθεια ταξινόμησης");
        }

        #endregion

        /// <summary>
        /// Orders the names by their rank strings, as ToSequenceCompactString does, and quotes each
        /// in backticks, adding DESC for a rank ending in '*'. For example, {CODE:'2', DATE:'1*'}
        /// gives ['`DATE` DESC', '`CODE`'].
        /// </summary>
        public List<string> CreateOrderBys()
        {
            string[] values = new string[perName.Count];
            string[] names = new string[perName.Count];
            int k = 0;
            foreach (string name in perName.Keys)
            {
                names[k] = name; 
                values[k] = Cv.ToString(perName[name]);        
                ++k;
            }
            Array.Sort(values, names);

            List<string> sqlCriteria = new List<string>();
            k = 0;
            for (; k < names.Length; k++)
            {
                if (names[k].Length == 0)
                    continue;
                string sql = "`" + names[k] + "`";
                if (values[k].EndsWith("*"))
                    sql += " DESC";

                sqlCriteria.Add(sql);
            }

            return sqlCriteria;
        }
        public List<string> CreateFilterConditions(EvriRio.DAL.DatabaseDriver driver, IModel answers = null)
        {
            List<string> fieldCompareStrings = new List<string>();

            // Each field with a non-empty expression gives one condition, and a field answered at
            // run time one for each end of its range; the caller decides how to combine them. A
            // name not in table.Fields is skipped.
            foreach (string name in perName.Keys)
            {
                string fieldName = name;
                Field field = table.Fields[fieldName];
                if (field == null)
                    continue;
                string filter = (string)perName[name];
              
                if (filter.Length == 0)
                    continue;

                // Two single quotes ask for an empty value, built as an equality with the empty
                // string.
                if (filter == "''")
                {
                    fieldCompareStrings.Add(createFilterCondition(driver, field, "=", string.Empty));
                }
                else if (filter == "@" && answers != null)
                {
                    // The range answered to GetFilterQuestions; an empty answer leaves its end
                    // open.
                    string from = Cv.ToString(answers["FROM_" + name]), to = Cv.ToString(answers["TO_" + name]);
                    if (from.Length > 0)
                        fieldCompareStrings.Add(createFilterCondition(driver, field, ">=", from));
                    if (to.Length > 0)
                        fieldCompareStrings.Add(createFilterCondition(driver, field, "<=", to));
                }
                else if (filter.StartsWith("<>") || filter.StartsWith("<=") || filter.StartsWith(">="))
                {
                    fieldCompareStrings.Add(createFilterCondition(driver, field, filter.Substring(0, 2), filter.Substring(2)));
                }
                else if (filter.StartsWith("=") || filter.StartsWith("<") || filter.StartsWith(">"))
                {
                    fieldCompareStrings.Add(createFilterCondition(driver, field, filter.Substring(0, 1), filter.Substring(1)));
                }
                else if (filter.StartsWith("[") && filter.EndsWith("]"))
                {
                    List<string> conds = new List<string>();
                    string inside = filter.Substring(1, filter.Length - 2);
                    string[] ranges = inside.Length == 0 ? new string[0] : inside.Split(',');
                    foreach (string range in ranges)
                    {
                        int x = range.IndexOf("-");
                        if (x == -1)
                            conds.Add(createFilterCondition(driver, field, "=", range));
                        else
                        {
                            conds.Add("(" + createFilterCondition(driver, field, ">=", range.Substring(0, x))
                                + " AND " + createFilterCondition(driver, field, "<=", range.Substring(x+1)) + ")");
                        }
                    }
                    fieldCompareStrings.Add(SqlSyntax.Or(conds));
                }
                else if (filter.Contains("*"))
                {
                    fieldCompareStrings.Add(fieldName + " LIKE " + table.Database.Driver.EscapeLike(filter, false, false, true));
                }
                else
                {
                    // Any other text is an exact match.
                    fieldCompareStrings.Add(createFilterCondition(driver, field, "=", filter));
                }
            }

            return fieldCompareStrings;
        }
        /// <summary>
        /// Quotes the field in backticks and formats the value with the driver according to the
        /// field type, converting the text to decimal or date first. Any other type, such as Blob,
        /// gives an empty string.
        /// </summary>
        private string createFilterCondition(EvriRio.DAL.DatabaseDriver driver, Field field, string op, string value)
        {
            string cond = string.Empty;

            if (field.Type == FieldType.String) // They conditions must be adjusted according to the type of field
            {
                cond = "`" + field.Name + "` " + op + " " + driver.FormatString(value);
            }
            else if (field.Type == FieldType.Numeric)
            {
                // For example, field QTY with '>=' and '10' gives '`QTY` >= ' followed by the
                // driver's formatting of 10.
                decimal dec = Cv.ToDecimal(value);
                cond = "`" + field.Name + "` " + op + " " + driver.FormatDecimal(dec);
            }
            else if (field.Type == FieldType.Date)
            {
                DateTime date = Cv.ToDateTime(value);
                cond = "`" + field.Name + "` " + op + " " + driver.FormatDate(date);
            }
            return cond;
        }
		
		/// <summary>
		/// Only fields whose expression is exactly '@' get questions, in table field order. Each
		/// gets a From/To pair keyed FROM_ and TO_ plus the field name, which are the keys
		/// CreateFilterConditions reads from the answers.
		/// </summary>
		public ReportQuestionCollection GetFilterQuestions()
		{
			ReportQuestionCollection questions = new ReportQuestionCollection();
			foreach (Field field in table.Fields)
			{
				if ( !this.perName.ContainsKey(field.Name) )
					continue; // Field not part of parameters

				if (Cv.ToString(this.perName[field.Name]) != "@")
					continue; // Field not be dynamically filled at report time
			

                // A field without a caption is labelled by its name.
                string caption = field.Caption.Length > 0 ? field.Caption : field.Name;
                int len = field.Len;
				// String fields get lookup questions on this table, and integer or decimal
				// numerics get number inputs sized by field length. Dates default to values from
				// Year for the current date, and other types such as Blob get no questions.
				if (field.Type == FieldType.String)
				{
                    questions.AskLookup("Από " + caption, "FROM_" + field.Name, len, table, field.Name, string.Empty);
                    questions.AskLookup("Εως " + caption, "TO_" + field.Name, len, table, field.Name, string.Empty);
                    questions.Gap();
                }
                else if (field.Type == FieldType.Numeric && field.Decimals == 0)
                {
                    questions.AskInt("Από " + caption, "FROM_" + field.Name, len, 0);
                    questions.AskInt("Εως " + caption, "TO_" + field.Name, len, 0);
                    questions.Gap();
                }
                else if (field.Type == FieldType.Numeric && field.Decimals > 0)
                {
                    questions.AskDecimal("Από " + caption, "FROM_" + field.Name, len, 0);
                    questions.AskDecimal("Εως " + caption, "TO_" + field.Name, len, 0);
                    questions.Gap();
                }
                else if (field.Type == FieldType.Date)
                {
                    Year year = new Year(DateTime.Now);
                    questions.AskDate("Από " + caption, "FROM_" + field.Name, year.GetStartOfMonth(-1));
                    questions.AskDate("Εως " + caption, "TO_" + field.Name, year.GetToday());
                    questions.Gap();
                }
			}
			return questions;
		}
    }
}
