/*
 * Builds a dialog from a BaseCriteria. It sizes itself from the criteria's layout, draws the
 * caption, separators and OK/cancel menu, lets each criterion place its controls, binds the
 * criteria as its model and fills in defaults, and committing runs the criteria's Validate first.
 * When both a presets table and a domain are given, a button opens a menu of saved presets.
 * Choosing one restores values from the serialized FastText in its CONTENT column, and saving
 * writes the current values back under a caption. lastPresetUsed links these steps by supplying
 * the name of the last preset loaded or saved.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using EvriRio.DAL;

namespace EvriRio.Reports.Criteria
{
    /// <summary>
    /// Presets use management are not mandatory in order to function.
    /// So, when the user intends to use the presets functionality 
    /// he has to define a table for the presets to be saved to. This table
    /// must have 4 fields (Domain, Caption, LastUsed, Content) with the right lengths,
    /// because we cannot check for all different glitches that can be spotted.
    /// The PresetsDomain is needed only if the presets functionality is used.
    /// </summary>
    public partial class CriteriaForm : QuarofenForm
    {
        BaseCriteria criteria;
        Table presetsTable;
        /// <summary>
        /// Empty until a preset is loaded or saved. It prefills the save dialog and names the
        /// preset to delete when the user clears that name.
        /// </summary>
        string lastPresetUsed = string.Empty;

        // *** INITIALISATION ***

        public CriteriaForm(BaseCriteria criteria, Table presetsTable)
        {
            InitializeComponent();
            this.criteria = criteria;
            this.presetsTable = presetsTable;
            postInit();
        }

        private void postInit()
        {
            // lay out form
            int rows, cols;
            criteria.GetControlsSize(out rows, out cols);
            // Criteria start at row 3, after the caption and its separator, so the five extra rows
            // leave room below them, where the lower separator is drawn at Rows - 2.
            SetSize(rows + 5, cols + 2);
            this.Text = "Κριτήρια εγγραφών";

            // print form contents
            Say(1, 1, criteria.Caption.Length, criteria.Caption, true);
            // The presets button appears only when there is both a table and a non-empty
            // PresetsDomain. It is 16 columns wide and right-aligned so it ends at the last
            // column.
            if (presetsTable != null && !string.IsNullOrEmpty(criteria.PresetsDomain))
                PopupMenuButton(1, Cols - 16 + 1, 16, "Προεπιλογές");
            Line(2, 1, Cols);
            criteria.GenerateControls(this, 3, 1);
            Line(Rows - 2, 1, Cols);
            ShowMenu(new string[] { "OK", "Ακυρο" }, -1, 0, 1);

            // common stuff
            Bind(criteria);
            // Defaults are written only after every criterion has created its controls and the
            // form has been bound to the criteria.
            criteria.SetDefaultValues();
        }

        // *** RUNTIME *** //

        protected override void onCommit()
        {
            // If validation fails, the method returns without calling the base commit.
            if (!criteria.Validate(this))
                return;
            base.onCommit();
        }

        // *** PRESETS *** //

        protected override void popupMenuButtonClicked(QuarofenButton sender, Form ownerForm)
        {
            if (criteria == null)
                return;

            if (presetsTable == null)
                return;
            
            // The menu lists at most ten presets, most recently used first. The item for more
            // presets appears only when the domain holds more than ten, and the save item is
            // always last.
            int topPresets = 10;
            ContextMenu mnu = new ContextMenu();

            // found ones
            List<string> names = loadPresetCaptions(criteria.PresetsDomain, topPresets);
            foreach (string name in names)
            {
                mnu.MenuItems.Add(new MenuItem(name, (s, e) => presetClicked(s, e)));
            }
            if (names.Count > 0)
                mnu.MenuItems.Add("-");

            // to load more?
            if (countPresets(criteria.PresetsDomain) > topPresets)
                mnu.MenuItems.Add(new MenuItem("Περισσότερα...", (s, e) => morePresetsClicked(s, e)));
            mnu.MenuItems.Add(new MenuItem("Αποθήκευση...", (s, e) => savePresetClicked(s, e)));

            // show it
            mnu.Show(sender, new System.Drawing.Point(0, sender.Height));
        }

        private void presetClicked(object sender, EventArgs e)
        {
            MenuItem mi = (MenuItem)sender;

            // The menu item's text is the preset caption, so it doubles as the lookup key. If the
            // record is missing, the values and lastPresetUsed stay unchanged.
            FastText p = loadPreset(criteria.PresetsDomain, mi.Text);
            if (p != null)
            {
                criteria.RestoreValues(p);
                lastPresetUsed = mi.Text;
            }
        }

        private void morePresetsClicked(object sender, EventArgs e)
        {
            List<string> names = loadPresetCaptions(criteria.PresetsDomain);
            // A result of -1 means nothing was chosen.
            int sel = Quest.SelectOne(names, "Επιλογή", 0, this);
            if (sel == -1)
                return;

            FastText p = loadPreset(criteria.PresetsDomain, names[sel]);
            if (p != null)
            {
                criteria.RestoreValues(p);
                lastPresetUsed = names[sel];
            }
        }

        private void savePresetClicked(object sender, EventArgs e)
        {
            // get name
            string name = lastPresetUsed;
            // Loops until a non-blank name is entered, and cancelling the input ends without
            // saving. If the user clears the name of a previously used preset and confirms, that
            // preset is deleted instead. If the user declines, the name stays empty and the box is
            // shown again.
            while (true)
            {
                if (!Quest.InputBox("Ονομα προεπιλογής", ref name, 30, this, false))
                    return;

                if (lastPresetUsed.Length > 0 && name.Length == 0 && Quest.Confirm("Να διαγραφεί η προεπιλογή '" + lastPresetUsed + "';", this))
                {
                    deletePreset(criteria.PresetsDomain, lastPresetUsed);
                    return;
                }

                if (name.Trim().Length > 0)
                    break;
            }

            // The name is saved as typed, without trimming, and any existing preset with the same
            // caption in the domain is overwritten.
            savePreset(criteria.PresetsDomain, name, criteria.SaveValues());
            lastPresetUsed = name;
        }

        // "virtualizes" hardcode into tables

        protected virtual int countPresets(string domain)
        {
            return presetsTable.Count("DOMAIN = " + presetsTable.Database.Driver.FormatString(criteria.PresetsDomain));
        }

        /// <param name="limit">Loads all records if this is zero.</param>
        protected virtual List<string> loadPresetCaptions(string domain, int limit = 0)
        {
            List<Record> recs = new List<Record>();
            // Sorting by LASTUSED descending puts recently loaded or saved presets first, and the
            // first ten of these are what the menu shows.
            presetsTable.LoadMany("DOMAIN = " + presetsTable.Database.Driver.FormatString(criteria.PresetsDomain), "LASTUSED DESC", "CAPTION", recs, limit);
            List<string> names = new List<string>();
            foreach (Record rec in recs)
            {
                names.Add(Cv.ToString(rec["CAPTION"]));
            }
            return names;
        }

        protected virtual FastText loadPreset(string domain, string caption)
        {
            PrimaryKey key = new PrimaryKey();
            key["DOMAIN"] = domain;
            key["CAPTION"] = caption;
            Record rec = presetsTable.LoadRec(key);
            if (rec == null)
                return null;

            FastText ft = new FastText();
            string sft = Cv.ToString(rec["CONTENT"]);
            ft.Unserialize(sft);

            // Stamping LASTUSED on every load, and writing only that column, moves the preset to
            // the top of the recent list.
            rec["LASTUSED"] = DateTime.Now;
            rec.Update(new string[] { "LASTUSED" });

            return ft;
        }

        protected virtual void savePreset(string domain, string caption, FastText ft)
        {
            PrimaryKey key = new PrimaryKey();
            key["DOMAIN"] = domain;
            key["CAPTION"] = caption;

            // Works as insert-or-update keyed by domain and caption. A new record gets its key
            // columns and is inserted, and an existing one is updated.
            bool newOne = false;
            Record rec = presetsTable.LoadRec(key);
            if (rec == null)
            {
                rec = (Record)presetsTable.Create();
                rec["DOMAIN"] = domain;
                rec["CAPTION"] = caption;
                newOne = true;
            }
            rec["LASTUSED"] = DateTime.Now;
            rec["CONTENT"] = ft.Serialize();

            if (newOne)
                rec.Insert();
            else
                rec.Update(new string[0]);
        }

        protected virtual void deletePreset(string domain, string caption)
        {
            PrimaryKey key = new PrimaryKey();
            key["DOMAIN"] = domain;
            key["CAPTION"] = caption;
            presetsTable.DeleteRec(key);
        }
    }
}
