/*
 * Lists every user of the installation in a read-only grid, each with a comma-joined list of the
 * companies it may open, and offers menu actions to create, edit, set rights, set companies and
 * delete. Each action takes the record under the grid's current row through currentUser, writes to
 * the root tables, and most then call refreshData, which empties and refills the grid's "Lines"
 * list from the database. The grid therefore shows stored data rather than edited records. The
 * form model must hold its "Lines" list before refreshData and Bind run, hence the order of the
 * constructor's steps.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;

namespace Management
{
    /// <summary>
    /// Users of the installation (root userdata), their rights (UserRightsMapper) and the
    /// companies each one may open (root usercmp), the same tables QuarofenUi.UserSelection and
    /// CompanySelection read.
    /// </summary>
    class ManageUsersForm: QuarofenForm
    {
        QuarofenEnvironment environment;
        /// <summary>
        /// Holds only the "Lines" list the grid is bound to; its rows are the loaded UserRec
        /// records themselves, so a dialog bound to a row edits that same object.
        /// </summary>
        ModelBase formModel;
        QuarofenGrid grid;

        public ManageUsersForm(QuarofenEnvironment environment)
        {
            this.environment = environment;

            drawScreen();
            formModel = new ModelBase();
            // refreshData fetches this list through RelatedModelList("Lines"), and the grid is
            // bound to the same name, so it has to exist before the next two steps.
            formModel["Lines"] = new ModelList(); // dummy but needed
            refreshData();
            Bind(formModel);
        }

        void drawScreen()
        {
            Text = "Διαχείριση Χρηστών";
            SetSize(25, 60);
            StartPosition = FormStartPosition.CenterScreen;

            QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
            columns.Add(new QuarofenGridColumn("USERNAME", "Χρήστης", 15));
            columns.Add(new QuarofenGridColumn("MANAGEMENT", "Διαχ.", 5));
            columns.Add(new QuarofenGridColumn("COMPANIES", "Εταιρίες", 30));
            // USERNAME and MANAGEMENT come from the user records; COMPANIES is a value refreshData
            // puts on each record for display.
            grid = Grid(1, 1, 25, 60, "Lines", columns, ModelBase.DefaultFactory);
            grid.ReadOnly = true;

            // The captions' positions, 0 to 4, are the buttonIndex values onMenuSelected
            // dispatches on; any other index does nothing.
            ShowMenu(new string[] {"Δημιουργία", "Μεταβολή", "Δικαιώματα", "Εταιρίες", "Διαγραφή"},
                -1, -1, -1);
        }

        protected override void onMenuSelected(QuarofenButton sender, int buttonIndex)
        {
            if (buttonIndex == 0) // new
                newUserClicked(sender);
            else if (buttonIndex == 1) // edit
                editUserClicked(sender);
            else if (buttonIndex == 2) // rights
                rightsClicked(sender);
            else if (buttonIndex == 3) // companies
                companiesClicked(sender);
            else if (buttonIndex == 4) // delete
                deleteUserClicked(sender);
        }

        void refreshData()
        {
            ModelList mlist = formModel.RelatedModelList("Lines");
            mlist.Clear();

            // All users (no filter) ordered by user name, then one more query per user for its
            // company rows; e.g. rows for companies 01 (SEQ_NUM 1) and 03 (SEQ_NUM 2) give
            // COMPANIES "01, 03", and a user with none gets an empty string.
            foreach (UserRec user in environment.RootTables.Users.LoadMany(null, "USERNAME"))
            {
                List<string> compIds = new List<string>();
                foreach (UserCmpRec userCmp in loadUserCmps(user.UserName))
                    compIds.Add(userCmp.CompanyId);
                user["COMPANIES"] = string.Join(", ", compIds.ToArray());

                mlist.Add(user);
            }
        }

        ModelList loadUserCmps(string userName)
        {
            // The user name is quoted by the driver's FormatString before it goes into the filter;
            // rows come back in SEQ_NUM order, the order refreshData shows and companiesClicked
            // indexes by.
            return environment.RootTables.UserCmps.LoadMany(
                "USERNAME = " + environment.RootTables.Driver.FormatString(userName), "SEQ_NUM");
        }

        UserRec currentUser()
        {
            ModelList mlist = formModel.RelatedModelList("Lines");
            // The grid row number is used directly as the list index; a negative number or one
            // past the list gives null, and every caller then returns without doing anything.
            if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= mlist.Count)
                return null; // out of scope
            return (UserRec)mlist[grid.CurrentRowNo];
        }

        #region New / Edit

        void newUserClicked(QuarofenButton sender)
        {
            // Both flags start false so the check boxes open unticked; nothing reaches the
            // database unless the dialog ends with OK.
            UserRec user = (UserRec)environment.RootTables.Users.Create();
            user.Administrator = false;
            user.AllowTablet = false;
            if (!editUser(user, true))
                return;

            // The name's uniqueness was checked only as it was typed, by validateNewUserName;
            // there is no further check before Insert.
            user.Insert();
            refreshData();
        }

        void editUserClicked(QuarofenButton sender)
        {
            UserRec user = currentUser();
            if (user == null)
                return;
            // The dialog edits the loaded record; a cancel reloads the list from the database.
            if (editUser(user, false))
                user.Update();
            refreshData();
        }

        /// <summary>
        /// The user name is the key: it is typed only for a new user and shown for an existing one.
        /// </summary>
        bool editUser(UserRec user, bool isNew)
        {
            // The dialog is bound straight to the record passed in, so edits are already on it
            // when this returns; the caller decides whether to write them.
            QuarofenForm dialog = new QuarofenForm();
            dialog.Text = isNew ? "Νέος χρήστης" : "Μεταβολή χρήστη";
            dialog.SetSize(10, 40);

            dialog.Say(1, 1, "Ονομα χρήστη");
            if (isNew)
                dialog.Get(1, 20, 15, "USERNAME", validateNewUserName);
            else
                dialog.Show(1, 20, 15, "USERNAME");

            dialog.Say(3, 1, "Κωδικός πρόσβασης");
            QuarofenTextBox txtPassword = dialog.Get(3, 20, 15, "PASSWORD");
            txtPassword.UseSystemPasswordChar = true;
            txtPassword.PasswordChar = '*';

            dialog.CheckBox(5, 1, "MANAGEMENT", "Δικαιώματα διαχείρισης", true);
            dialog.CheckBox(6, 1, "ALLOW_TABLET", "Πρόσβαση από tablet", true);

            dialog.ShowMenu(new string[] { "ΟΚ", "Ακυρο" }, -1, 0, 1);
            dialog.Bind(user);

            return dialog.ShowDialog(this) == DialogResult.OK;
        }

        /// <summary>
        /// A new user name must not be blank and must not already exist.
        /// </summary>
        bool validateNewUserName(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // Blank or whitespace-only text is refused without a message, while a duplicate gets
            // one; the existence check receives the text as typed, untrimmed.
            if (text.Trim().Length == 0)
                return false;
            if (environment.RootTables.Users.RecExists(text))
            {
                Quest.Inform("Ο χρήστης \"" + text + "\" υπάρχει ήδη", ownerForm);
                return false;
            }
            return true;
        }

        #endregion

        void rightsClicked(QuarofenButton sender)
        {
            UserRec user = currentUser();
            if (user == null)
                return;

            // The rights string is edited on a local copy and put on the record only when the
            // rights dialog returns true; Update then writes the RIGHTS column alone. The grid
            // shows no rights, so there is no refresh.
            string rights = user.Rights;
            if (!UserRightsMapper.LetUserEditRights("Δικαιώματα χρήστη " + user.UserName, ref rights, this))
                return;
            user.Rights = rights;
            user.Update(new string[] { "RIGHTS" });
        }

        /// <summary>
        /// Ticks the companies the user may open. Kept companies keep their row (and its default
        /// years); unticked ones lose it; new ones get a row after the last SEQ_NUM.
        /// </summary>
        void companiesClicked(QuarofenButton sender)
        {
            UserRec user = currentUser();
            if (user == null)
                return;

            List<string> compIds = new List<string>();
            List<string> compNames = new List<string>();
            environment.RootTables.Sysdata.GetCompaniesIdsAndNames(compIds, compNames);

            ModelList userCmps = loadUserCmps(user.UserName);
            List<string> userCompIds = new List<string>();
            // Highest existing SEQ_NUM, not the count: rows numbered 1 and 4 make the next new
            // rows 5 and 6; with no rows the first new one gets 1.
            int lastSeqNum = 0;
            foreach (UserCmpRec userCmp in userCmps)
            {
                // userCompIds is filled in the same order as userCmps, so an index found in it
                // also picks the matching record of userCmps below.
                userCompIds.Add(userCmp.CompanyId);
                lastSeqNum = Math.Max(lastSeqNum, userCmp.SequenceNo);
            }

            ModelList companiesList = new ModelList();
            for (int i = 0; i < compIds.Count; i++)
            {
                IModel compModel = new ModelBase();
                compModel["caption"] = compIds[i] + ": " + compNames[i];
                // Pre-ticked when the user already has a row for the company; SelectMany changes
                // "enabled" on these models in place.
                compModel["enabled"] = userCompIds.Contains(compIds[i]);
                compModel["id"] = compIds[i];
                companiesList.Add(compModel);
            }
            if (!Quest.SelectMany("Εταιρίες του χρήστη " + user.UserName, companiesList, "caption", "enabled", this))
                return;

            // Only companies in the offered list are compared, so a row for a company id that
            // GetCompaniesIdsAndNames did not return is left alone. Ticked without a row: insert;
            // unticked with a row: delete; all others are untouched.
            foreach (IModel compModel in companiesList)
            {
                string compId = Cv.ToString(compModel["id"]);
                bool enabled = Cv.ToBool(compModel["enabled"]);
                int ndx = userCompIds.IndexOf(compId);
                if (enabled && ndx == -1)
                {
                    UserCmpRec newUserCmp = (UserCmpRec)environment.RootTables.UserCmps.Create();
                    newUserCmp.UserName = user.UserName;
                    newUserCmp.CompanyId = compId;
                    newUserCmp.SequenceNo = ++lastSeqNum;
                    newUserCmp.Insert();
                }
                else if (!enabled && ndx != -1)
                    ((UserCmpRec)userCmps[ndx]).Delete();
            }

            refreshData();
        }

        void deleteUserClicked(QuarofenButton sender)
        {
            UserRec user = currentUser();
            if (user == null)
                return;

            if (!Quest.Confirm("Διαγραφή του χρήστη " + user.UserName + "\r\n\r\nΕίστε σίγουροι;", this))
                return;

            user.Delete();
            // Company rows go after the user row, through a filter on the quoted user name; if the
            // user delete throws, this line is not reached.
            environment.RootTables.UserCmps.MassDelete("USERNAME = " +
                environment.RootTables.Driver.FormatString(user.UserName));

            refreshData();
        }
    }
}
