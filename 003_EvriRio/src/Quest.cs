/*
 * Shows modal dialogs for messages, confirmations, progress of background work, list selection,
 * text and date entry, all built on QuarofenForm and run from static methods. Each dialog follows
 * the same order: prepareQuestForm creates the form with title and wrapped message, the caller
 * adds grids or fields below it, finalizeQuestForm adds an optional footer and the buttons, then a
 * model is bound and ShowDialog blocks until the user or the code closes it. Results come back
 * through the bound ModelBase, which is read only after OK. Progress shares progressStack with the
 * two BackgroundWorker handlers, and SelectMany shares the static questGrid with its key handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Media;
using System.Windows.Forms;
using EvriRio.DataBinding;

namespace EvriRio
{
	/// <summary>
	/// Μέθοδοι αλληλεπίδρασης με τον χρήστη σε μέτρο και στυλ ΕΛΛΗΝΗΚΗΣ, τοπικής
	/// δημόσιας διοίκησης.
	/// Από την στιγμή που τρέχουν καπμιά φορά κάτω απο background thread, πρέπει
	/// να είναι static.
	/// </summary>
	public class Quest
	{
		private Quest()
		{
		}

		#region Ενημέρωση χρήστη: Inform

		public static void Inform(List<string> messages, Form ownerForm, string title = null)
		{
			// The lines are joined with CRLF so that prepareQuestForm's word wrapping keeps each
			// message on its own line.
			string message = String.Join("\r\n", messages);
			Inform(message, ownerForm, title);
		}

		public static void Inform(string message, Form ownerForm, string title = null)
		{
			// An explicit title wins; otherwise the owner's window text is used, and only with no
			// owner does the fixed text apply.
			string title2 = title != null
				? title
				: (ownerForm == null
					? "Ειδοποίηση"
					: ownerForm.Text);
			QuarofenForm questForm = prepareQuestForm(ownerForm, title2, message, true);
			// OK only, so the dialog returns once the user acknowledges it.
			finalizeQuestForm(questForm, null, true, false);
			SystemSounds.Exclamation.Play();
			questForm.ShowDialog(ownerForm);
		}

		#endregion

		#region Επιβεβαίωση ενέργειας χρήστη: Confirm

		/// <summary>
		/// Παρουσιάζει ερώτηση επιβεβαίωσης με OK/Ακυρο
		/// </summary>
		/// <param name="message">Το μήνυμα που θα δειχθεί</param>
		/// <param name="ownerForm">Τυχόν Form από πάνω του οποίου θα γυρίζει το Quest</param>
		/// <returns>ΑΛΗΘΕΣ εάν ο χρήστης έδωσε επιβεβαίωση</returns>
		public static bool Confirm(string message, Form ownerForm)
		{
			string title2 = ownerForm == null
				? "Επιβεβαίωση"
				: ownerForm.Text;
			QuarofenForm questForm = prepareQuestForm(ownerForm, title2, message, true);
			finalizeQuestForm(questForm, null, true, true);
			SystemSounds.Question.Play();
			// Closing the window or choosing the second button both give a result other than OK,
			// so both count as a refusal.
			return questForm.ShowDialog(ownerForm) == DialogResult.OK;
		}

		#endregion

		#region Εκτέλεση διεργασίας με progress: Progress

		// Το questGrid είναι static γιατί το χρειάζεται η μέθοδος selectMany_KeyPress(),
		// η οποία είναι static.
		private static QuarofenGrid questGrid;

		/// <summary>
		/// Holds the controls of one progress dialog and the error of its worker, so the static
		/// event handlers can find them.
		/// </summary>
		private class progressInfo
		{
			public Label questProgressCaption;
			public Label questProgressPercentage;
			public ProgressBar questProgressBar;
			public Exception questProgressException;
		}

		/// <summary>
		/// Each Progress call pushes its info and its completion handler pops it, so a Progress
		/// started from within another one is served first and the outer one is found again
		/// afterwards.
		/// </summary>
		private static Stack<progressInfo> progressStack = new Stack<progressInfo>();

		public static void Progress(string message, DoWorkEventHandler function, object argument, Form ownerForm)
		{
			QuarofenForm questForm = prepareQuestForm(ownerForm, "Εργασία", message, false);
			// The progress area needs at least 40 columns even when the message is shorter.
			int maxWidth = Math.Max(questForm.Cols, 40);
			// One blank row is left between the message and the progress caption.
			int progressRow = questForm.Rows + 2;
			questForm.SetSize(progressRow + 1, maxWidth);

			progressInfo info = new progressInfo();
			// The caption label starts as maxWidth - 6 spaces; with maxWidth 40 that is 34 spaces,
			// leaving room for the percentage label placed at column 36.
			info.questProgressCaption = questForm.Say(progressRow, 1, String.Empty.PadRight(maxWidth - 6));
			info.questProgressPercentage = questForm.Say(progressRow, maxWidth - 4, String.Empty.PadRight(6));
			info.questProgressPercentage.TextAlign = ContentAlignment.MiddleRight;
			info.questProgressBar = new ProgressBar();
			// The bar sits on the row below the caption, over the full width.
			info.questProgressBar.Bounds = QuarofenControls.GetBounds(progressRow + 1, 1, 1, maxWidth, false);
			questForm.Controls.Add(info.questProgressBar);
			// No buttons are added and the control box was turned off, so only RunWorkerCompleted
			// can close this dialog.
			finalizeQuestForm(questForm, null, false, false);


			BackgroundWorker backgroundWorker = new BackgroundWorker();
			// The caller's handler does the work and receives the argument given below; it reports
			// progress with ReportProgress and its percentages are clamped by the handler.
			backgroundWorker.DoWork += function;
			backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
			backgroundWorker.ProgressChanged += backgroundWorker_ProgressChanged;
			backgroundWorker.WorkerReportsProgress = true;
			info.questProgressException = null;
			progressStack.Push(info);

			DateTime tv0 = DateTime.Now;
			QuarofenLog.Debug("Quest.Progress(): Εναρξη");
			// The worker starts before ShowDialog, which then blocks here until the completion
			// handler closes the form.
			backgroundWorker.RunWorkerAsync(argument);
			questForm.ShowDialog(ownerForm);

			TimeSpan duration = DateTime.Now - tv0;
			// Days are not included, so a run longer than 24 hours shows only the hours part.
			QuarofenLog.Debug("Quest.Progress(): Λήξη, μετά από "
				+ duration.Hours.ToString().PadLeft(2, '0') + ":" + duration.Minutes.ToString().PadLeft(2, '0') + ":" + duration.Seconds.ToString().PadLeft(2, '0') + "." + duration.Milliseconds.ToString().PadLeft(3, '0')
			);

			// An exception thrown inside the worker is stored by the completion handler and thrown
			// again here on the caller's thread, once the dialog has closed.
			if (info.questProgressException != null)
			{
				throw info.questProgressException;
			}
		}

		private static void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if (progressStack.Count == 0)
			{
				throw new Exception("Should have a progress info stack");
			}
			// The top of the stack belongs to the most recently started Progress.
			progressInfo thatProgressInfo = progressStack.Peek();

			int percentage = e.ProgressPercentage;
			// Values are clamped to 0..100 because the ProgressBar keeps its default range and
			// rejects values outside it; for example 120 becomes 100 and -5 becomes 0.
			percentage = Math.Max(percentage, 0);
			percentage = Math.Min(percentage, 100);

			// The user state, if any, becomes the caption; migration code passes a table caption
			// here.
			thatProgressInfo.questProgressCaption.Text = e.UserState == null ? String.Empty : e.UserState.ToString();
			thatProgressInfo.questProgressPercentage.Text = percentage.ToString() + " %";
			thatProgressInfo.questProgressBar.Value = percentage;
			string prgMsg = percentage.ToString() + "%";
			if (e.UserState != null)
			{
				prgMsg += ", " + e.UserState.ToString();
			}
			QuarofenLog.Debug("Quest.Progress(): Πρόοδος " + prgMsg);
		}

		private static void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (progressStack.Count == 0)
			{
				throw new Exception("Should have a progress info stack");
			}
			// The info is popped before closing so the stack stays balanced even if the work
			// failed.
			progressInfo thatProgressInfo = progressStack.Pop();
			thatProgressInfo.questProgressException = e.Error;
			// The form is found through the bar, since the handler has no other reference to it;
			// closing it ends the ShowDialog in Progress.
			thatProgressInfo.questProgressBar.FindForm().Close();
		}

		#endregion

		#region Επιλογή από λίστα: SelectOne

		/// <summary>
		/// Ερώτηση επιλογής ενός από μια λίστα διαφορετικών περιπτώσεων
		/// </summary>
		/// <param name="options">Περιπτώσεις μεταξύ των οποίων ο χρήστης μπορεί να επιλέξει</param>
		/// <param name="message">Ερώτηση που θα δοθεί πρίν την επιλογή</param>
		/// <param name="preselected">Αριθμός της record_no που θα προεπιλεγεί</param>
		/// <param name="ownerForm">Τυχόν φόρμα που θα ελέγξει την παρουσίαση του Quest</param>
		/// <returns>Απάντηση χρήστου σαν record_no QuarofenGrid</returns>
		public static int SelectOne(List<string> options, string message, int preselected, Form ownerForm)
		{
			ModelList list = new ModelList();
			foreach (string stringValue in options)
			{
				// Each string is wrapped in a model whose attribute "s" becomes the single grid
				// column.
				list.Add(new ModelBase("s", stringValue));
			}
			return SelectOne(message, list, "s", preselected, ownerForm);
		}

		public static int SelectOne(string[] options, string message, int preselected, Form ownerForm)
		{
			ModelList list = new ModelList();
			foreach (string stringValue in options)
			{
				list.Add(new ModelBase("s", stringValue));
			}
			return SelectOne(message, list, "s", preselected, ownerForm);
		}

		/// <summary>
		/// Ερώτηση επιλογής ενός από μια λίστα διαφορετικών περιπτώσεων
		/// </summary>
		/// <param name="rows">ModelList με τους πληθυσμούς</param>
		/// <param name="captionProperty">Ονομα ιδιότητας (attribute) που περιέχει την λεκτική περιγραφή του κάθε στοιχείου</param>
		/// <param name="message">Ερώτηση που θα δοθεί πρίν την επιλογή</param>
		/// <param name="preselected">Αριθμός της record_no που θα προεπιλεγεί</param>
		/// <param name="ownerForm">Τυχόν φόρμα που θα ελέγξει την παρουσίαση του Quest</param>
		/// <returns>Απάντηση χρήστου σαν record_no QuarofenGrid</returns>
		public static int SelectOne(string message, ModelList rows, string captionProperty, int preselected, Form ownerForm)
		{
			QuarofenForm questForm = prepareQuestForm(ownerForm, message, null, true);
			// Width is longest caption plus 5, clamped to 40..100, then widened to the form; for a
			// 12-character longest caption, 17 becomes 40.
			int captionWidth = inRange(rows.GetLongestLength(captionProperty) + 5, minGridWidth, maxGridWidth);
			captionWidth = Math.Max(captionWidth, questForm.Cols);
			// Height is row count plus 3, clamped to 3..20; 50 rows give 20, 2 rows give 5.
			int selectHeight = inRange(rows.Count + 3, minGridHeight, maxGridHeight);
			int firstRow = questForm.Rows + 1;
			questForm.SetSize(questForm.Rows + selectHeight, Math.Max(questForm.Cols, captionWidth));
			QuarofenGridColumnCollection questColumns = new QuarofenGridColumnCollection();
			questColumns.Add(new QuarofenGridColumn(captionProperty, "", 10, -1, HorizontalAlignment.Left, null));
			// Stored in the static field, replacing any previous grid.
			questGrid = questForm.Grid(firstRow, 1, selectHeight, captionWidth, "rows", questColumns, ModelBase.DefaultFactory);
			questGrid.FullRowNavigation = true;
			questGrid.AllowAppend = false;
			questGrid.AllowDelete = false;
			questGrid.AllowEdit = false;
			questGrid.AllowMoveRow = false;
			finalizeQuestForm(questForm, null, true, true);
			IModel questModel = new ModelBase();
			questModel["rows"] = rows;
			questForm.Bind(questModel);
			// Set after Bind so the row exists when it is selected.
			questGrid.CurrentRowNo = preselected;
			questGrid.Select();
			if (questForm.ShowDialog(ownerForm) != DialogResult.OK)
			{
				// -1 tells the caller the selection was cancelled; otherwise the current row
				// number is returned.
				return -1;
			}
			return questGrid.CurrentRowNo;
		}

		/// <summary>
		/// Ερώτηση επιλογής ενός από μια λίστα διαφορετικών περιπτώσεων
		/// </summary>
		/// <param name="list">List με τους πληθυσμούς, με captionProperty ΙΔΙΟΤΗΤΑ για το κείμενο</param>
		/// <param name="captionProperty">Ονομα ΙΔΙΟΤΗΤΑΣ που περιέχει την λεκτική περιγραφή του κάθε στοιχείου</param>
		/// <param name="message">Ερώτηση που θα δοθεί πρίν την επιλογή</param>
		/// <param name="preselected">Αριθμός της record_no που θα προεπιλεγεί</param>
		/// <param name="ownerForm">Τυχόν φόρμα που θα ελέγξει την παρουσίαση του Quest</param>
		/// <returns>Απάντηση χρήστου σαν record_no QuarofenGrid</returns>
		public static int SelectOne(string message, System.Collections.IList list, string captionProperty, int preselected, Form ownerForm)
		{
			QuarofenForm questForm = prepareQuestForm(ownerForm, message, null, true);
			int captionWidth = 0;
			// Unlike the ModelList overload, the longest caption is measured here by reading the
			// property of each element through reflection.
			foreach (object row in list)
			{
				string cap = Cv.ToString(DataBinding.ReflectionBinder.GetPropertyValue(row, captionProperty));
				captionWidth = Math.Max(captionWidth, cap.Length);
			}
			captionWidth = inRange(captionWidth + 5, minGridWidth, maxGridWidth);
			captionWidth = Math.Max(captionWidth, questForm.Cols);
			int selectHeight = inRange(list.Count + 3, minGridHeight, maxGridHeight);
			int firstRow = questForm.Rows + 1;
			questForm.SetSize(questForm.Rows + selectHeight, Math.Max(questForm.Cols, captionWidth));
			QuarofenGridColumnCollection questColumns = new QuarofenGridColumnCollection();
			questColumns.Add(new QuarofenGridColumn(captionProperty, "", 10, -1, HorizontalAlignment.Left, null));
			questGrid = questForm.Grid(firstRow, 1, selectHeight, captionWidth, "rows", questColumns, ModelBase.DefaultFactory);
			questGrid.FullRowNavigation = true;
			questGrid.AllowAppend = false;
			questGrid.AllowDelete = false;
			questGrid.AllowEdit = false;
			questGrid.AllowMoveRow = false;
			finalizeQuestForm(questForm, null, true, true);
			IModel questModel = new ModelBase();
			// The plain IList is bound as it is under the name "rows" that the grid column reads
			// from.
			questModel["rows"] = list;
			questForm.Bind(questModel);
			questGrid.CurrentRowNo = preselected;
			questGrid.Select();
			if (questForm.ShowDialog(ownerForm) != DialogResult.OK)
			{
				return -1;
			}
			return questGrid.CurrentRowNo;
		}

		#endregion

		#region Επιλογή πολλαπλών απο λίστα: SelectMany

		/// <summary>
		/// Ερώτηση επιλογής πολλαπλής από μια λίστα διαφορετικών περιπτώσεων
		/// </summary>
		/// <param name="rows">ModelList με τους πληθυσμούς</param>
		/// <param name="captionAttribute">Ονομα ιδιότητας (attribute) που περιέχει την λεκτική περιγραφή του κάθε στοιχείου</param>
		/// <param name="selectAttribute">Ονομα ιδιότητας (attribute) που ορίζει την επιλογή του κάθε στοιχείου</param>
		/// <param name="ownerForm">Τυχόν φόρμα που θα ελέγξει την παρουσίαση του Quest</param>
		/// <returns>ΑΛΗΘΕΣ εάν ο χρήστης έδωσε OK, αλλιώς ΨΕΥΔΕΣ</returns>
		public static bool SelectMany(string message, ModelList rows, string captionAttribute, string selectAttribute, Form ownerForm)
		{
			QuarofenForm questForm = prepareQuestForm(ownerForm, "Επιλογή", message, true);
			// Only an upper limit applies here, so a short list gives a smaller grid than
			// SelectOne would.
			int captionWidth = Math.Min(rows.GetLongestLength(captionAttribute) + 5, maxGridWidth);
			captionWidth = Math.Max(captionWidth, questForm.Cols);
			int selectHeight = Math.Min(rows.Count + 3, maxGridHeight);
			int firstRow = questForm.Rows + 2;
			questForm.SetSize(questForm.Rows + selectHeight, Math.Max(questForm.Cols, captionWidth));

			QuarofenGridColumnCollection questColumns = new QuarofenGridColumnCollection();
			questColumns.Add(new QuarofenGridColumn(captionAttribute, "Περιγραφή", 10, -1, HorizontalAlignment.Left, null));
			// The second column shows the selection flag; selectMany_KeyPress finds it as column
			// 1.
			questColumns.Add(new QuarofenGridColumn(selectAttribute, "", 2, -1, HorizontalAlignment.Center, null));

			questGrid = questForm.Grid(firstRow, 1, selectHeight, captionWidth, "rows", questColumns, ModelBase.DefaultFactory);
			// The grid is read-only, so the flags change only through the form's key handler.
			questGrid.ReadOnly = true;

			// The message was already shown by prepareQuestForm, so the variable is reused for the
			// key hint footer.
			message = "[Space] Εναλλαγή, [+] Ολα, [-] Κανένα, [*] Αντιστροφή";
			finalizeQuestForm(questForm, message, true, true);
			// KeyPreview lets the form receive keys before the grid does.
			questForm.KeyPreview = true;
			questForm.KeyPress += new KeyPressEventHandler(selectMany_KeyPress);

			IModel questModel = new ModelBase();
			questModel["rows"] = rows;
			questForm.Bind(questModel);
			questGrid.Select();

			// The flags are changed directly in the caller's rows as keys are pressed, so the
			// return value only tells whether OK was chosen.
			return questForm.ShowDialog(ownerForm) == DialogResult.OK;
		}

		private static void selectMany_KeyPress(object sender, KeyPressEventArgs e)
		{
			QuarofenForm queryForm = (QuarofenForm)sender;
			IModel model = (IModel)queryForm.BoundModel;
			ModelList questList = model.RelatedModelList("rows");
			int thatRowNo = questGrid.CurrentRowNo;
			// Column 1 is the selection column added by SelectMany.
			string thatColum = questGrid.Columns[1].AttributeName;

			if (e.KeyChar == '\r' || e.KeyChar == ' ')
			{
				bool incCur = Cv.ToBool(questList[thatRowNo][thatColum]);
				questList[thatRowNo][thatColum] = !incCur;
				// After toggling, a Down key moves to the next row so repeated presses mark rows
				// in sequence.
				SendKeys.Send("{DOWN}");
			}
			else if (e.KeyChar == '+')
			{
				foreach (IModel thatModel in questList)
				{
					thatModel[thatColum] = true;
				}
			}
			else if (e.KeyChar == '-')
			{
				foreach (IModel thatModel in questList)
				{
					thatModel[thatColum] = false;
				}
			}
			else if (e.KeyChar == '*')
			{
				foreach (IModel thatModel in questList)
				{
					bool incCur = Cv.ToBool(thatModel[thatColum]);
					thatModel[thatColum] = !incCur;
				}
			}
		}

		#endregion

		#region Οονιακη εισαγωγή: InputBox

		/// <summary>
		/// Ερώτηση εισαγωγής εισαγωγής από το πληκτρολόγιο παραμέτρου μιας γραμμής
		/// </summary>
		public static bool InputBox(string message, ref string text, int width, Form ownerForm, bool password = false)
		{
			QuarofenForm queryForm = prepareQuestForm(ownerForm, "Εισαγωγή", message, true);
			int firstRow = queryForm.Rows + 2;
			int questWidth = Math.Max(width, queryForm.Cols);
			// Width is at least the requested width, the form width and 20 columns.
			questWidth = QuarofenMath.InRange(questWidth, 20, questWidth);
			queryForm.SetSize(firstRow, questWidth);
			// The field is centred: with 40 columns and width 20, the start column is floor(20 /
			// 2) + 1 = 11.
			int firstCol = width == queryForm.Cols ? 1 : (int)(Math.Floor((decimal)(queryForm.Cols - width) / 2)) + 1;
			QuarofenTextBox txtBox = queryForm.Get(firstRow, firstCol, width, "variable", -1, HorizontalAlignment.Left, null);
			if (password)
			{
				txtBox.UseSystemPasswordChar = true;
				txtBox.PasswordChar = '*';
				txtBox.Multiline = false;
				// One more row is added for the password field.
				queryForm.SetSize(queryForm.Rows + 1, queryForm.Cols);
			}
			finalizeQuestForm(queryForm, null, true, true);
			IModel questModel = new ModelBase();
			questModel["variable"] = text;
			queryForm.Bind(questModel);
			if (queryForm.ShowDialog(ownerForm) != DialogResult.OK)
			{
				return false;
			}
			// The ref text is changed only when the user confirms with OK.
			text = Cv.ToString(questModel["variable"]);
			return true;
		}

		#endregion

		#region Πολυγραμμή εισαγωγή: MemoEdit

		/// <summary>
		/// Πολυγραμμή επεξεργασία κειμένου
		/// </summary>
		public static bool MemoEdit(string title, ref string text, Form ownerForm, bool readOnly = false)
		{
			QuarofenForm editForm = prepareQuestForm(ownerForm, title, null, true);
			// The editor has a fixed size of 15 rows by 80 columns.
			editForm.SetSize(15, 80);
			QuarofenTextBox memo = editForm.MemoEdit(1, 1, 80, 15, "memo");
			memo.WordWrap = true;
			memo.ReadOnly = readOnly;
			memo.AllowEdit = !readOnly;
			memo.ScrollBars = ScrollBars.Vertical;
			// Allows up to 1,048,576 characters of text.
			memo.MaxLength = 1048576;
			memo.Select(0, 0);
			// No buttons are added, so the result depends on how the form itself is closed.
			finalizeQuestForm(editForm, null, false, false);
			IModel questModel = new ModelBase();
			questModel["memo"] = text;
			editForm.Bind(questModel);
			// The caret is moved to the start again after Bind has loaded the text.
			memo.Select(0, 0);
			if (readOnly)
			{
				System.Media.SystemSounds.Exclamation.Play();
			}
			if (editForm.ShowDialog(ownerForm) != DialogResult.OK)
			{
				return false;
			}
			text = Cv.ToString(questModel["memo"]);
			return true;
		}

		#endregion

		#region Αρχη και τέλος ημερομηνιών: GetDates

		/// <summary>
		/// Ερώτηση για την αρχή και το τέλος μιας ημερολογιακής περιόδου
		/// </summary>
		public static bool GetDates(string message, ref DateTime fromDate, ref DateTime toDate, Form ownerForm)
		{
			QuarofenForm queryForm = prepareQuestForm(ownerForm, "Εύρος", message, true);
			int hintWidth = Math.Min(queryForm.Cols, 50);
			int firstRow = queryForm.Rows + 2;
			queryForm.SetSize(firstRow + 2, Math.Max(hintWidth, queryForm.Cols));
			queryForm.Say(firstRow, 1, "Από ημερομηνία");
			queryForm.Say(firstRow + 1, 1, "Εως ημερομηνία");
			// Both fields start at column 16, after the labels, with width 10; the validators run
			// on the entered text.
			queryForm.Get(firstRow, 16, 10, "from_date", -1, HorizontalAlignment.Left, questDates_validFromDate);
			queryForm.Get(firstRow + 1, 16, 10, "to_date", -1, HorizontalAlignment.Left, questDates_validToDate);
			finalizeQuestForm(queryForm, null, true, true);
			IModel questModel = new ModelBase();
			questModel["from_date"] = fromDate;
			questModel["to_date"] = toDate;
			queryForm.Bind(questModel);
			if (queryForm.ShowDialog(ownerForm) != DialogResult.OK)
			{
				return false;
			}
			fromDate = Cv.ToDateTime(questModel["from_date"]);
			toDate = Cv.ToDateTime(questModel["to_date"]);
			return true;
		}

		private static bool questDates_validFromDate(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			DateTime inputDate = Cv.ToDateTime(text);
			// Text that converts to DateTime.MinValue is treated as an invalid date and rejected.
			if (inputDate == DateTime.MinValue)
			{
				return false;
			}
			return true;
		}

		private static bool questDates_validToDate(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			IModel model = boundObj as IModel;
			DateTime inputDate = Cv.ToDateTime(text);
			if (inputDate == DateTime.MinValue)
			{
				return false;
			}
			// The start date is read from the bound model, so the order check uses the value
			// already entered.
			DateTime fromDate = Cv.ToDateTime(model["from_date"]);
			if (inputDate < fromDate)
			{
				// Unlike the start date, an end date before the start date is rejected with a
				// message to the user.
				Quest.Inform("Η 'Εως' ημερομηνία πρέπει να είναι ίση ή μεγαλύτερη της 'Από' ημερομηνίας", ownerForm);
				return false;
			}
			return true;
		}

		#endregion

		#region Βοήθεια: ShowHelp

		/// <summary>
		/// Εμφάνιση κειμένου βοήθειας μόνο για ανάγνωση
		/// </summary>
		public static void ShowHelp(string helpText, Form ownerForm, string title = "Βοήθεια")
		{
			// Read-only MemoEdit, so the help text is never changed.
			MemoEdit(title, ref helpText, ownerForm, true);
		}

		#endregion

		#region Φύαξη και εμφάνιση Quest Form: prepareQuestForm, finalizeQuestForm

		/// <summary>
		/// Προετοιμασία της φόρμας του Quest με τίτλο και μήνυμα
		/// </summary>
		private static QuarofenForm prepareQuestForm(Form ownerForm, string caption, string message, bool allowClose)
		{
			// Βάποτη αρχική φύαξη της Form
			QuarofenForm questForm = new QuarofenForm();
			questForm.BackColor = QuarofenControls.BgColorLighter;
			// Every dialog starts 40 columns wide and grows to fit its content.
			questForm.SetSize(0, 40);
			questForm.Text = caption;
			questForm.MinimizeBox = false;
			questForm.MaximizeBox = false;
			// Without the control box the window cannot be closed from its title bar.
			questForm.ControlBox = allowClose;
			// Περιεχόμενο του μηνύματος
			if (message != null && message.Length > 0)
			{
				// The message is wrapped at 80 characters and the form is made one column wider
				// than the longest line.
				WordWrapStrategy messageLines = new WordWrapStrategy(message, 80);
				int maxWidth = Math.Max(questForm.Cols, messageLines.LongestLineLength + 1);
				questForm.SetSize(messageLines.Lines.Count, maxWidth);
				for (int i = 0; i < messageLines.Lines.Count; i++)
				{
					// Each line is centred over the full width, starting on row 1.
					questForm.Say(i + 1, 1, maxWidth, messageLines.Lines[i], System.Drawing.ContentAlignment.MiddleCenter);
				}
			}
			return questForm;
		}

		private static void finalizeQuestForm(QuarofenForm f, string message, bool okButton, bool cancelButton)
		{
			if (message != null && message.Length > 0)
			{
				// The footer starts two rows below the current content and is wrapped to the
				// form's width.
				int messageStartRow = f.Rows + 2;
				WordWrapStrategy messageLines = new WordWrapStrategy(message, f.Cols);
				f.SetSize(messageStartRow + messageLines.Lines.Count, f.Cols);
				Label messageText = f.Say(messageStartRow, 1, "");
				messageText.Bounds = QuarofenControls.GetBounds(messageStartRow, 1, messageLines.Lines.Count, messageLines.LongestLineLength, false);
				// Anchored to the bottom and both sides so it stays below the content when the
				// form is resized.
				messageText.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				messageText.Text = message;
				messageText.TextAlign = ContentAlignment.BottomLeft;
			}
			// With okButton false no buttons are added at all, whatever cancelButton says.
			if (okButton && !cancelButton)
			{
				f.SetSize(f.Rows + 2, f.Cols);
				f.ShowMenu(new string[] { "OK" }, -1, 0, -1);
			}
			else if (okButton && cancelButton)
			{
				f.SetSize(f.Rows + 2, f.Cols);
				f.ShowMenu(new string[] { "OK", "Ακυρο" }, -1, 0, 1);
			}
		}

		#endregion

		#region Τοπικές μέθοδοι

		/// <summary>
		/// Limits used when sizing selection grids, in columns and rows.
		/// </summary>
		private static int minGridWidth = 40;
		private static int minGridHeight = 3;
		private static int maxGridWidth = 100;
		private static int maxGridHeight = 20;

		/// <summary>
		/// Περιορίζει την τιμή μεταξύ min και max
		/// </summary>
		private static int inRange(int value, int min, int max)
		{
			// With min greater than max, max wins because it is applied last.
			value = Math.Max(value, min);
			value = Math.Min(value, max);
			return value;
		}

		#endregion
	}
}
