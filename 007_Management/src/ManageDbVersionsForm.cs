/*
 * Lists the databases reached through the environment's connection with their current and required
 * versions, and upgrades one or all of them. The constructor builds the grid, seeds the model,
 * fills it through refreshData and then binds the model. Company names come from Sysdata and reach
 * the Upgrader as an id-to-name map. Every action ends in refreshData, so the grid shows the
 * versions as they are after an upgrade or a failure; a failure is reported in a message and the
 * form stays open.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;

namespace Management
{
    /// <summary>
    /// Lists every database of the connection with its scheme version and the version the program
    /// needs (Upgrader.GatherEntries), and upgrades the chosen one or all that need it
    /// (UpgradeEntry.Upgrade), as the /upgrade command line does.
    /// </summary>
    class ManageDbVersionsForm: QuarofenForm
    {
        QuarofenEnvironment environment;
        ModelBase formModel;
        QuarofenGrid grid;
        /// <summary>
        /// Also handed to Grid as its last argument.
        /// </summary>
        Upgrader upgrader;

        public ManageDbVersionsForm(QuarofenEnvironment environment)
        {
            this.environment = environment;
            upgrader = new Upgrader(environment.Connection);

            drawScreen();
            formModel = new ModelBase();
            formModel["Lines"] = new List<UpgradeEntry>(); // dummy but needed
            refreshData();
            Bind(formModel);
        }

        void drawScreen()
        {
            Text = "Ελεγχος έκδοσης βάσεων";
            SetSize(25, 90);
            StartPosition = FormStartPosition.CenterScreen;

            QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
            columns.Add(new QuarofenGridColumn("CompanyId", "Id", 3));
            columns.Add(new QuarofenGridColumn("CompanyName", "Επωνυμία", 20));
            columns.Add(new QuarofenGridColumn("YearId", "Ετος", 5));
            columns.Add(new QuarofenGridColumn("Name", "Βάση", 7));
            columns.Add(new QuarofenGridColumn("CurrVersion", "Εκδοση", 6, 0, HorizontalAlignment.Right));
            columns.Add(new QuarofenGridColumn("TargetVersion", "Απαιτ.", 6, 0, HorizontalAlignment.Right));
            columns.Add(new QuarofenGridColumn("Status", "Κατάσταση", 30));
            // Column names are the UpgradeEntry members shown in each row, bound to the "Lines"
            // list.
            grid = Grid(1, 1, 25, 90, "Lines", columns, upgrader);
            grid.ReadOnly = true;

            ShowMenu(new string[] {"Ανανέωση", "Αναβάθμιση", "Αναβάθμιση όλων"},
                -1, -1, -1);
        }

        protected override void onMenuSelected(QuarofenButton sender, int buttonIndex)
        {
            // Indexes follow the order of the ShowMenu captions.
            if (buttonIndex == 0) // refresh
                refreshData();
            else if (buttonIndex == 1) // upgrade one
                upgradeClicked(sender);
            else if (buttonIndex == 2) // upgrade all
                upgradeAllClicked(sender);
        }

        /// <summary>
        /// A new list is set each time, so the grid binds to the fresh entries.
        /// </summary>
        void refreshData()
        {
            List<string> compIds = new List<string>();
            List<string> compNames = new List<string>();
            // Fills two parallel lists, where the name at index i belongs to the id at index i.
            environment.RootTables.Sysdata.GetCompaniesIdsAndNames(compIds, compNames);
            Dictionary<string, string> compNamesById = new Dictionary<string, string>();
            for (int i = 0; i < compIds.Count; i++)
                compNamesById[compIds[i]] = compNames[i];

            List<UpgradeEntry> entries = new List<UpgradeEntry>();
            upgrader.GatherEntries(entries, compNamesById, null);
            // Assigning a new list, rather than filling the old one, is how the grid gets the
            // fresh entries.
            formModel["Lines"] = entries;
        }

        List<UpgradeEntry> lines()
        {
            return (List<UpgradeEntry>)formModel["Lines"];
        }

        void upgradeClicked(QuarofenButton sender)
        {
            List<UpgradeEntry> entries = lines();
            // CurrentRowNo is negative when no row is current.
            if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= entries.Count)
                return; // out of scope

            UpgradeEntry entry = entries[grid.CurrentRowNo];
            if (!Quest.Confirm("Αναβάθμιση της βάσης " + entry.Caption + "\r\n\r\nΕίστε σίγουροι;", this))
                return;

            try
            {
                // The form is passed in so the upgrade can use it as its owner window.
                entry.Upgrade(environment, this);
            }
            catch (Exception ex)
            {
                Quest.Inform("Σφάλμα στην αναβάθμιση της βάσης " + entry.Caption + ":\r\n" + ex.Message, this);
            }

            // Runs after success and after failure, so the versions shown are read again.
            refreshData();
        }

        /// <summary>
        /// Upgrades every database whose version is older than the program's. A failure is
        /// reported and the loop continues with the next one.
        /// </summary>
        void upgradeAllClicked(QuarofenButton sender)
        {
            List<UpgradeEntry> toUpgrade = lines().FindAll(delegate(UpgradeEntry e)
                {
                    // For example current 12 and required 14 is chosen, while 14 and 14 is
                    // skipped, as is a database newer than the program.
                    return e.TargetVersion > e.CurrVersion;
                });
            if (toUpgrade.Count == 0)
            {
                Quest.Inform("Δεν υπάρχουν βάσεις που χρειάζονται αναβάθμιση", this);
                return;
            }
            if (!Quest.Confirm("Αναβάθμιση " + toUpgrade.Count + " βάσεων\r\n\r\nΕίστε σίγουροι;", this))
                return;

            // Works on the list gathered before any upgrade. The grid is read again only after the
            // loop.
            foreach (UpgradeEntry entry in toUpgrade)
            {
                try
                {
                    entry.Upgrade(environment, this);
                }
                catch (Exception ex)
                {
                    Quest.Inform("Σφάλμα στην αναβάθμιση της βάσης " + entry.Caption + ":\r\n" + ex.Message, this);
                }
            }

            refreshData();
        }
    }
}
