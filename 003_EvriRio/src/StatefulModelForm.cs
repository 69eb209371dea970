/*
 * Base form that walks a bound record through a menu-driven state machine. From the Menuing state
 * the user picks new, show, convert, edit or delete. Every choice except new first opens a
 * LookupForm to pick a record, then enters the chosen state. gotoState stores the state, calls the
 * subclass hooks, sets the escape and F10 flags, rebinds IModel, and refreshes the status text and
 * title. Subclasses override IModel and the on* hooks, which the public methods only forward to.
 * Commit and Escape return to the menu, or close the form when one of the single-state entry
 * methods started it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace EvriRio
{
    public class StatefulModelForm : QuarofenForm
    {
        /// <summary>
        /// Adds a "Μετασχηματισμός" entry to the menu; doMenu and onMenuSelected both depend on it,
        /// so the two lists keep the same order.
        /// </summary>
        protected bool allowConversion;
        /// <summary>
        /// Used only while lastMenuSelection is still -1.
        /// </summary>
        protected int defaultMenuSelection;
        protected bool requireF10forReads;
        protected bool validateReadsCancelation;
        /// <summary>
        /// ANDed into the lookup filter for searches and passed to prev/next navigation, so those
        /// never leave this subset of rows.
        /// </summary>
        protected string permanentTableFilter;
        /// <summary>
        /// -1 means no usable previous choice. A cancelled menu stores -1, so the next menu falls
        /// back to defaultMenuSelection.
        /// </summary>
        private int lastMenuSelection = -1;
        /// <summary>
        /// Kept across searches so the lookup dialog opens with the last text typed, even after a
        /// cancelled search.
        /// </summary>
        protected string searchText = string.Empty;
        private string caption = string.Empty;
        protected ModelFormState state;
        /// <summary>
        /// The state a successful search leads to, stored before the lookup dialog opens.
        /// </summary>
        protected ModelFormState afterSearchState;
        /// <summary>
        /// Set by the presentation, insert and edit entry points, where Escape and a successful
        /// commit close the form instead of returning to the menu.
        /// </summary>
        private bool singleStateMode;

        public StatefulModelForm()
        {
        }

        /// <summary>
        /// Setting the caption rebuilds the window title so the current state's suffix is kept.
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                updateFormTitle();
            }
        }
        
        /// <summary>
        /// Returns null here, so searching and prev/next navigation need a subclass that returns a
        /// Record.
        /// </summary>
        public virtual IModel IModel
        {
            get { return null; }
        }

        public void DrawScreen()
        {
            onDrawScreen();
        }
        protected virtual void onDrawScreen()
        {
        }

        public void DoSearchRecord(ModelFormState nextState)
        {
            onDoSearchRecord(nextState);
        }
        /// <summary>
        /// Needs IModel to be a Record, because the table, lookup filter and lookup columns come
        /// from it. A cancelled lookup returns to the menu; a chosen key is loaded through
        /// onLoadRec before entering the requested state.
        /// </summary>
        protected virtual void onDoSearchRecord(ModelFormState nextState)
        {
            if (IModel is Record == false)
                throw new Exception("Search needs form bound to Record");
            afterSearchState = nextState;
            Table t = (IModel as Record).Table;
            LookupForm lk = new LookupForm();
            string filter = SqlSyntax.And(permanentTableFilter, t.LookupFilter);
            lk.Setup(t, null, searchText, filter, t.LookupColumns);
            DialogResult result = lk.ShowDialog(this);
            searchText = lk.EnteredText;
            if (result != DialogResult.OK)
            {
                gotoState(ModelFormState.Menuing);
                return;
            }

            PrimaryKey pk = lk.SelectedPrimaryKey;
            onLoadRec(pk);
            gotoState(afterSearchState);
        }

        public void DoRecordGets(ModelFormState state)
        {
            onDoRecordGets(state);
        }
        protected virtual void onDoRecordGets(ModelFormState state)
        {
        }

        public void DoRecordShows()
        {
            onDoRecordShows();
        }
        protected virtual void onDoRecordShows()
        {
        }

        public void ClearRec()
        {
            onClearRec();
        }
        protected virtual void onClearRec()
        {
        }

        public void LoadRec(PrimaryKey idValues)
        {
            onLoadRec(idValues);
        }
        protected virtual void onLoadRec(PrimaryKey idValues)
        {
        }

        public void LoadPrevRec()
        {
            onLoadPrevRec();
        }
        /// <summary>
        /// Asks the table for the record before the current one by its id fields, within
        /// permanentTableFilter. When none exists the user is told and the current record stays
        /// loaded.
        /// </summary>
        protected virtual void onLoadPrevRec()
        {
            if (IModel is Record)
            {
                Table t = (IModel as Record).Table;
                Record r = t.LoadPrevRec((Record)IModel, t.IdFieldNames, permanentTableFilter);
                if (r == null)
                {
                    Quest.Inform("Δεν βρέθηκε προηγούμενη εγγραφή", this);
                    return;
                }
                onLoadRec(r.GetPrimaryKey());
            }
        }

        public void LoadNextRec()
        {
            onLoadNextRec();
        }
        /// <summary>
        /// Mirrors onLoadPrevRec in the other direction, with the same handling when no record is
        /// found.
        /// </summary>
        protected virtual void onLoadNextRec()
        {
            if (IModel is Record)
            {
                Table t = (IModel as Record).Table;
                Record r = t.LoadNextRec((Record)IModel, t.IdFieldNames, permanentTableFilter);
                if (r == null)
                {
                    Quest.Inform("Δεν βρέθηκε επόμενη εγγραφή", this);
                    return;
                }
                onLoadRec(r.GetPrimaryKey());
            }
        }

        public void InsertRec()
        {
            onInsertRec();
        }
        protected virtual void onInsertRec()
        {
        }

        public void UpdateRec()
        {
            onUpdateRec();
        }
        protected virtual void onUpdateRec()
        {
        }

        public void SaveConvertedRec()
        {
            onSaveConvertedRec();
        }
        protected virtual void onSaveConvertedRec()
        {
        }

        public void DeleteRec()
        {
            onDeleteRec();
        }
        protected virtual void onDeleteRec()
        {
        }

        public void GetConversions(ref string[] codes, ref string[] captions)
        {
            onGetConversions(ref codes, ref captions);
        }
        protected virtual void onGetConversions(ref string[] codes, ref string[] captions)
        {
        }

        public void StartConversion(string code, string caption)
        {
            onStartConversion(code, caption);
        }
        protected virtual void onStartConversion(string code, string caption)
        {
        }

        /// <summary>
        /// The normal entry point: menu mode, where Escape and commits come back to the menu.
        /// </summary>
        public void InteractiveMode()
        {
            singleStateMode = false;
            gotoState(ModelFormState.Menuing);
        }

        /// <summary>
        /// Loads the record and shows it read-only; Escape closes the form.
        /// </summary>
        public void PresentationMode(PrimaryKey recordIdValues)
        {
            singleStateMode = true;
            onLoadRec(recordIdValues);
            gotoState(ModelFormState.Showing);
        }
        
        /// <summary>
        /// Copies every property named by the given model into IModel by name, then shows it.
        /// Showing binds again after the Bind here.
        /// </summary>
        public void PresentationMode2(IModel variablesToScatter)
        {
            singleStateMode = true;
            foreach(string n in variablesToScatter.GetPropertiesNames())
                IModel[n] = variablesToScatter[n]; 
            Bind(IModel);
            gotoState(ModelFormState.Showing);
        }
        
        /// <summary>
        /// Clears the record here, and gotoState(Inserting) clears it once more before building the
        /// gets.
        /// </summary>
        public void InsertState()
        {
            singleStateMode = true;
            onClearRec();
            gotoState(ModelFormState.Inserting);
        }

        public void EditState(PrimaryKey idValues)
        {
            singleStateMode = true;
            onLoadRec(idValues);
            gotoState(ModelFormState.Editing);
        }

        /// <summary>
        /// Appends a suffix for the state; for example, with Caption "Πελάτες" in Editing the title
        /// becomes "Πελάτες - Διόρθωση". Menuing adds no suffix.
        /// </summary>
        protected void updateFormTitle()
        {
            string title = caption;
            if (state == ModelFormState.Inserting)
                title += " - Νέα εγγραφή";
            else if (state == ModelFormState.Showing)
                title += " - Εμφάνιση";
            else if (state == ModelFormState.Editing)
                title += " - Διόρθωση";
            else if ((state == ModelFormState.ConvertViewing) || (state == ModelFormState.ConvertEditing))
                title += " - Μετασχηματισμός";
            else if (state == ModelFormState.DeleteViewing)
                title += " - Διαγραφή";
            Text = title;
        }

        /// <summary>
        /// The order here is the index contract with onMenuSelected. With conversion the items are
        /// 0 new, 1 show, 2 convert, 3 edit, 4 delete; without it, edit is 2 and delete is 3.
        /// </summary>
        protected virtual void doMenu()
        {
            List<string> choices = new List<string>();
            choices.Add("Νέα εγγραφή");
            choices.Add("Εμφάνιση");
            if (allowConversion)
                choices.Add("Μετασχηματισμός");
            choices.Add("Διόρθωση");
            choices.Add("Διαγραφή");
            string[] items = new string[choices.Count];
            choices.CopyTo(items);
            if (lastMenuSelection == -1)
                lastMenuSelection = defaultMenuSelection;
            ShowMenu(items, lastMenuSelection, -1, -1);
        }
        
        /// <summary>
        /// The state is stored first because updateFormTitle and the key and commit handlers read
        /// it. Data-entry states build gets through DoRecordGets and take the escape and F10
        /// settings from the fields, while view states use DoRecordShows and turn both off. Menuing
        /// neither binds nor changes RequireF10Commit.
        /// </summary>
        protected virtual void gotoState(ModelFormState state)
        {
            this.state = state;
            switch (state)
            {
                case ModelFormState.Menuing:
                    {
                        ValidateEscape = false;
                        doMenu();
                        break;
                    }
                case ModelFormState.Inserting:
                    {
                        // Clearing comes before DoRecordGets so the gets are built over an empty
                        // record.
                        ClearRec();
                        DoRecordGets(state);
                        ValidateEscape = this.validateReadsCancelation;
                        RequireF10Commit = this.requireF10forReads;
                        Bind(IModel);
                        break;
                    }
                case ModelFormState.Showing:
                    {
                        DoRecordShows();
                        ValidateEscape = false;
                        RequireF10Commit = false;
                        Bind(IModel);
                        break;
                    }
                case ModelFormState.ConvertViewing:
                    {
                        DoRecordShows();
                        ValidateEscape = false;
                        RequireF10Commit = false;
                        Bind(IModel);
                        break;
                    }
                case ModelFormState.ConvertEditing:
                    {
                        DoRecordGets(state);
                        ValidateEscape = this.validateReadsCancelation;
                        RequireF10Commit = this.requireF10forReads;
                        Bind(IModel);
                        break;
                    }
                case ModelFormState.Editing:
                    {
                        DoRecordGets(state);
                        ValidateEscape = this.validateReadsCancelation;
                        RequireF10Commit = this.requireF10forReads;
                        Bind(IModel);
                        break;
                    }
                case ModelFormState.DeleteViewing:
                    {
                        DoRecordShows();
                        ValidateEscape = false;
                        RequireF10Commit = false;
                        Bind(IModel);
                        break;
                    }
            }
            string text = getHelpMsg(state);
            SetStatusMessage(text);
            updateFormTitle();
        }
        
        protected string getHelpMsg(ModelFormState state)
        {
            string helpMsg = string.Empty;
            switch (state)
            {
                case ModelFormState.Menuing:
                    helpMsg = "Βελάκια: Μετακίνηση  Enter: Επιλογή  Esc: Ακύρωση";
                    break;
                case ModelFormState.Inserting:
                    helpMsg = "F10: Καταχώρηση";
                    break;
                case ModelFormState.Showing:
                    helpMsg = "Esc: Ακύρωση";
                    break;
                case ModelFormState.ConvertViewing:
                    helpMsg = "Enter: Μετασχηματισμός";
                    break;
                case ModelFormState.ConvertEditing:
                    helpMsg = "F10: Καταχώρηση";
                    break;
                case ModelFormState.Editing:
                    helpMsg = "F10: Καταχώρηση";
                    break;
                case ModelFormState.DeleteViewing:
                    helpMsg = "Enter: Διαγραφή";
                    break;
            }

            return helpMsg;
        }

        /// <summary>
        /// PageUp and PageDown browse only in Showing, and Enter acts only in ConvertViewing and
        /// DeleteViewing; all other keys go to the base form.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.PageUp && state == ModelFormState.Showing)
            {
                onLoadPrevRec();
                return true;
            }
            else if (keyData == Keys.PageDown && state == ModelFormState.Showing)
            {
                onLoadNextRec();
                return true;
            }
            else if (keyData == Keys.Enter && state == ModelFormState.ConvertViewing)
            {
                // codes and captions are parallel arrays filled by the subclass, so the chosen
                // caption's index also selects its code.
                string[] codes = new string[0];
                string[] captions = new string[0];
                onGetConversions(ref codes, ref captions);
                if (captions.Length == 0) {
                    Quest.Inform("Ο Μετασχηματισμός δεν υποστηρίζεται", this);
                    return true;
				}
				int selected = Quest.SelectOne(captions, "Μετασχηματισμός σε", 0, this);
				// A cancelled selection (negative) leaves the form in ConvertViewing.
				if (selected >= 0) {
					onStartConversion(codes[selected], captions[selected]);
					// The shown fields are unbound and cleared before ConvertEditing builds the
					// gets, so the edit controls replace the display ones.
					Unbind();
					ClearGets();
					gotoState(ModelFormState.ConvertEditing);
				}
				return true;
			}
			else if (keyData == Keys.Enter && state == ModelFormState.DeleteViewing) {
				bool confirm = Quest.Confirm("Είστε σίγουρος για την διαγραφή;", this);
				if (confirm)
				{
					bool error = false;
					try
					{
						// If the delete throws, the message is shown and the form stays in
						// DeleteViewing on the same record.
						onDeleteRec();
					}
					catch (Exception ex)
					{
						Quest.Inform("Σφάλμα κατά την διαγραφή:\r\n" + ex.Message, this);
						error = true;
					}
					if (!error)
					{
						Unbind();
						ClearGets();
						gotoState(ModelFormState.Menuing);
					}
				}
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Ignored outside Menuing. Index 0 inserts without a search; other indexes shift down by
		/// one and map onto a list built in the same order as doMenu. For example, with conversion
		/// off, index 2 becomes 1, which is Editing; a search then picks the record.
		/// </summary>
		protected override void onMenuSelected(QuarofenButton sender, int buttonIndex)
		{
			if (state != ModelFormState.Menuing)
				return;
			HideMenu();
			lastMenuSelection = buttonIndex;
			if (buttonIndex < 0)
				return;
			if (buttonIndex == 0)
			{
				gotoState(ModelFormState.Inserting);
				return;
			}
			buttonIndex--;
			List<ModelFormState> sts = new List<ModelFormState>();
			sts.Add(ModelFormState.Showing);
			if (allowConversion)
				sts.Add(ModelFormState.ConvertViewing);
			sts.Add(ModelFormState.Editing);
			sts.Add(ModelFormState.DeleteViewing);
			if (buttonIndex < 0 || buttonIndex >= sts.Count)
				return;
			DoSearchRecord(sts[buttonIndex]);
		}

		/// <summary>
		/// While the menu is up the popup menu button does nothing, so it cannot compete with the
		/// state menu.
		/// </summary>
		protected override void popupMenuButtonClicked(QuarofenButton sender, Form ownerForm)
		{
			if (state == ModelFormState.Menuing)
				return;
			base.popupMenuButtonClicked(sender, ownerForm);
		}
		
		/// <summary>
		/// In single-state mode, or at the menu, Escape closes the form; in any other state it
		/// drops the bindings and returns to the menu.
		/// </summary>
		protected override void onEscape()
		{
			if (singleStateMode)
				Close();
			else if (state == ModelFormState.Menuing)
				Close();
			else {
				Unbind();
				ClearGets();
				gotoState(ModelFormState.Menuing);
			}
		}

		/// <summary>
		/// Only Inserting, ConvertEditing and Editing save. A failed save shows the error and keeps
		/// the form in its state with the entered data. ConvertEditing returns to the menu even in
		/// single-state mode, and Showing does nothing.
		/// </summary>
		protected override void onCommit()
		{
			if (state == ModelFormState.Inserting)
			{
				bool error = false;
				try
				{
					onInsertRec();
				}
				catch (Exception ex)
				{
					Quest.Inform("Σφάλμα κατά την καταχώρηση:\r\n" + ex.Message, this);
					error = true;
				}
				if (!error) 
				{
					if (singleStateMode)
					{
						Close();
						return;
					}
					Unbind();
					ClearGets();
					gotoState(ModelFormState.Menuing);
				}
			}
			else if (state == ModelFormState.ConvertEditing)
			{
				bool error = false;
				try
				{
					onSaveConvertedRec();
				}
				catch (Exception ex)
				{
					Quest.Inform("Σφάλμα κατά την καταχώρηση:\r\n" + ex.Message, this);
					error = true;
				}
				if (!error)
				{
					Unbind();
					ClearGets();
					gotoState(ModelFormState.Menuing);
				}
			}
			else if (state == ModelFormState.Editing)
			{
				bool error = false;
				try
				{
					onUpdateRec();
				}
				catch (Exception ex)
				{
					Quest.Inform("Σφάλμα κατά την καταχώρηση:\r\n" + ex.Message, this);
					error = true;
				}
				if (!error) 
				{
					if (singleStateMode)
					{
						Close();
						return;
					}
					Unbind();
					ClearGets();
					gotoState(ModelFormState.Menuing);
				}
			}
		}

		/// <summary>
		/// Sets the client size and form name with layout suspended, so the form lays out once when
		/// layout resumes.
		/// </summary>
		private void InitializeComponent() {
			this.SuspendLayout();
			ClientSize = new System.Drawing.Size(766, 516);
			this.Name = "StatefulModelForm";
			this.ResumeLayout(false);
		}
	}
}
