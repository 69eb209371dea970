/*
 * Base for parameter definitions whose value lives in one record column named PA_PAR plus a
 * two-digit number. Scatter remembers the record and hands the column's text to the subclass hook
 * onScatter. Gather asks onGather for text and writes it back to that column; the base hooks do
 * nothing and return an empty string. The create* helpers place controls on a QuarofenForm along
 * one row, each moving the caller's column by ref so the next control lands to its right, and they
 * copy AllowEdit onto the control, so AllowEdit must be set before controls are built. Description
 * lookups use the table of the record bound by the last Scatter, so they give empty or rejected
 * results until Scatter has run.
 */
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace EvriRio
{
	namespace SubTables.Pars
	{

		// βασική κλάση για όλες τις παραμέτρους
		public class BasePar
		{
			/// <summary>
			/// Number that forms the column name; 7 gives PA_PAR07 and 12 gives PA_PAR12, while 100
			/// or more keeps all its digits because PadLeft only pads.
			/// </summary>
			protected int paparNo;
			protected string caption;
			/// <summary>
			/// Its table is also the one that getTablDescrip and tablControlValidator search.
			/// </summary>
			private Record boundRec; // όταν είναι στημένο Scatter
			protected int dataLength;
			protected bool allowEdit;

			public BasePar(int paparNo, string caption)
			{
				this.paparNo = paparNo;
				this.caption = caption;
			}

			public int PaparNo { get { return paparNo; } }
			public string Caption { get { return caption; } }
			public string FieldName { get { return "PA_PAR" + paparNo.ToString().PadLeft(2, '0'); } }
			/// <summary>
			/// Prefix for model variable names belonging to this parameter, for example PA_PAR03_
			/// for parameter 3.
			/// </summary>
			protected string varPrefix { get { return FieldName + "_"; } }
			public Record BoundRec { get { return boundRec; } }

			public int DataLength { get { return dataLength; } }

			public bool AllowEdit
			{
				get { return allowEdit; }
				set { allowEdit = value; }
			}

			// για εμφάνιση της οθόνης διόρθωσης
			public virtual void CreateEditControls(QuarofenForm form, ref int row, int getsCol)
			{
				// The public method only delegates, so a subclass may override either this entry
				// or the hook.
				onCreateEditControls(form, ref row, getsCol);
			}

			// derived object is expected to set alignments and labels
			protected virtual void onCreateEditControls(QuarofenForm form, ref int row, int getsCol)
			{
			}

			// για εμφάνιση της οθόνης δικαιωμάτων
			// εμφανίζει μόνο τον τίτλο της παραμέτρου και μια checkbox "να επιτρέπεται η διόρθωση"
			public virtual void CreateAllowControls(QuarofenForm form, ref int row, int getsCol, string allowVarName)
			{
				onCreateAllowControls(form, ref row, getsCol, allowVarName);
			}

			protected virtual void onCreateAllowControls(QuarofenForm form, ref int row, int getsCol, string allowVarName)
			{
				// Caption goes in column 1 and the checkbox at getsCol; row then advances so the
				// caller's next parameter starts on the next row.
				form.Say(row, 1, Caption);
				form.CheckBox(row, getsCol, allowVarName, "Επιτρέπεται διόρθωση", true, null);
				row++;
			}

			// scatters the value of parameter from the given record
			// to the given form model
			public void Scatter(Record record, IModel formModel)
			{
				// Kept so later description lookups and validation can reach the record's table.
				boundRec = record;
				// The column is read as text whatever its stored type; subclasses parse it in
				// onScatter.
				string value = Cv.ToString(record[FieldName]);

				onScatter(value, formModel);
			}

			protected virtual void onScatter(string value, IModel formModel)
			{
			}

			public void Gather(IModel formModel, Record record)
			{
				// The column is overwritten with whatever onGather returns, so without an override
				// Gather writes an empty string.
				string value = onGather(formModel);
				record[FieldName] = value;
			}

			protected virtual string onGather(IModel formModel)
			{
				return string.Empty;
			}

			/// <summary>
			/// Loads the row with the given PIN_CODE and PA_CODE from the bound record's table and
			/// returns its PA_DESCR; empty if Scatter has not run or no row matches.
			/// </summary>
			protected string getTablDescrip(string pin_code, string pa_code)
			{
				if (BoundRec == null)
					return string.Empty;

				PrimaryKey key = new PrimaryKey();
				key["PIN_CODE"] = pin_code;
				key["PA_CODE"] = pa_code;
				Record pabdInRec = BoundRec.Table.LoadRec(key);
				if (pabdInRec == null)
					return string.Empty;

				return Cv.ToString(pabdInRec["PA_DESCR"]);
			}

			#region Controls

			protected void createCaption(QuarofenForm form, int row, ref int col, string caption, bool alignRight = false)
			{
				ContentAlignment alignment = alignRight ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;
				// The label is exactly as wide as its text; a 6-character caption at col 10 leaves
				// col at 17.
				form.Say(row, col, caption.Length, caption, alignment);
				col += caption.Length + 1;
			}

			protected QuarofenCheckBox createYesNoControl(QuarofenForm form, int row, ref int col, string varName, string caption)
			{
				QuarofenCheckBox cb = form.CheckBox(row, col, varName, caption, true, null);
				cb.AllowEdit = AllowEdit;
				// Two columns for the box, then the caption and one space: caption "Yes" at col 5
				// moves col to 11.
				col += 2 + caption.Length + 1;
				return cb;
			}

			protected QuarofenTextBox createTextControl(QuarofenForm form, int row, ref int col, string varName, int width, QuarofenTextBoxValidateHandler validator = null)
			{
				QuarofenTextBox ctrl = form.Get(row, col, width, varName, validator);
				ctrl.AllowEdit = AllowEdit;
				col += width + 2;
				return ctrl;
			}

			protected QuarofenTextBox createNumericControl(QuarofenForm form, int row, ref int col, string varName, int width)
			{
				// Numbers are right-aligned and pass through numericControlValidator when edited.
				QuarofenTextBox ctrl = form.Get(row, col, width, varName, -1, HorizontalAlignment.Right, numericControlValidator);
				ctrl.AllowEdit = AllowEdit;
				col += width + 2;
				return ctrl;
			}

			protected bool numericControlValidator(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
			{
				// Whatever is typed is rewritten through a decimal conversion and always accepted,
				// so the field shows the converted number rather than the raw text.
				decimal number = Cv.ToDecimal(text);
				text = Cv.ToString(number);
				return true;
			}

			protected QuarofenDropDownList createSelectControl(QuarofenForm form, int row, ref int col, string varName, QuarofenDropDownListOptions options)
			{
				QuarofenDropDownList ctrl = form.Select(row, col, varName, options);
				// Drop-down lists are disabled rather than marked non-editable when editing is not
				// allowed.
				ctrl.Enabled = AllowEdit;
				// The column advances by the longest option text plus 5.
				col += options.Longest + 5;
				return ctrl;
			}

			protected QuarofenDropDownList createSignControl(QuarofenForm form, int row, ref int col, string varName)
			{
				QuarofenDropDownListOptions options = new QuarofenDropDownListOptions();
				// The empty option comes first so that no sign is a valid choice.
				options.Add("", "");
				options.Add("+", "+ ");
				options.Add("-", "- ");

				return createSelectControl(form, row, ref col, varName, options);
			}

			protected void createReadOnlyText(QuarofenForm form, int row, ref int col, string varName, int width)
			{
				form.Show(row, col, width, varName, -1, HorizontalAlignment.Left);
				col += width + 2;
			}

			protected void createTablControl(QuarofenForm form, int row, ref int col, string varName, string pinCode)
			{
				// The code field is 4 wide and its Tag carries the PIN_CODE the validator filters
				// by; the 20-wide description bound to varName-DESCR follows it.
				QuarofenTextBox ctrl = createTextControl(form, row, ref col, varName, 4, tablControlValidator);
				ctrl.Tag = pinCode;
				ctrl.AllowEdit = AllowEdit;
				createReadOnlyText(form, row, ref col, varName + "-DESCR", 20);
			}

			protected bool tablControlValidator(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
			{
				IModel bdModel = boundObj as IModel;
				// Clearing the code also clears its description and is accepted.
				if (text.Length == 0)
				{
					bdModel[sender.AttributeName + "-DESCR"] = string.Empty;
					return true;
				}

				// Without a bound record there is no table to search, so any non-empty code is
				// rejected.
				if (BoundRec == null)
					return false;

				string pin_code = (string)sender.Tag;
				// The search is limited to rows of the same PIN_CODE, with the value quoted by the
				// database driver.
				string masterFilter = "PIN_CODE = " + BoundRec.Table.Database.Driver.FormatString(pin_code);

				// makes the text the value that was selected either from the list or through the search
				PrimaryKey findPk = SearchStrategy.SearchingFor(BoundRec.Table, "PA_CODE", text, masterFilter, ownerForm);
				if (findPk == null)
					return false;

				text = Cv.ToString(findPk["PA_CODE"]);	// value might have been changed

				// The description is filled only if the found key loads; the code is accepted
				// either way.
				Record acctInRec = BoundRec.Table.LoadRec(findPk);
				if (acctInRec != null)
					bdModel[sender.AttributeName + "-DESCR"] = Cv.ToString(acctInRec["PA_DESCR"]);

				return true;
			}

			#endregion

		} // class BasePar




	} // namespace SubTables.Pars
}	// namespace EvriRio
