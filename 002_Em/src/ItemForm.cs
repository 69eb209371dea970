/*
 * Edits and displays one stock item record in a state-driven form built on StatefulModelForm, and
 * opens secondary dialogs for that item from hotkeys and a popup menu. A single ItemRec instance
 * is created once and then cleared, loaded and saved in place through the on* overrides. The main
 * fields, the extra-details dialog and the distribution dialog are all bound to that same
 * instance, so values typed in one are seen by the others. Field validators look up codes in the
 * reference tables and write display-only keys such as "CLASS-DESCR" or "SUPPLIER-NAME" back into
 * the record. The indicator, history and balance views instead compute throwaway models from the
 * record's quantity and value counters. Insert, update and delete each run inside a driver
 * transaction that is rolled back and rethrown on any exception.
 */
using System;
using EvriRio;
using EvriRio.Strategies;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Em.Strategies;

namespace Em
{
  /// <summary>
  /// Screen for one item record. The inherited state field (Inserting, Editing, Showing,
  /// DeleteViewing) decides which fields are editable, which hotkeys respond and whether the
  /// secondary dialogs open read-only.
  /// </summary>
  public class ItemForm : StatefulModelForm
  {
    /// <summary>
    /// Source of the item, vendor, storage and dimension tables, the lookup tables under Artabl,
    /// company settings, license flags and the transaction driver used by every save.
    /// </summary>
    private EmDatabase database;

    /// <summary>
    /// The only record this form works on. It is never replaced after the constructor, only cleared
    /// or reloaded, so every dialog bound to it edits the live record. Besides real columns it
    /// carries computed display keys such as the "-DESCR", "SUPPLIER-NAME", "BLANK_DESCR" and
    /// "REM-*" entries.
    /// </summary>
    private ItemRec itemRec;
    /// <summary>
    /// Created again on every draw by onDoRecordGets or onDoRecordShows. It stays null until the
    /// first draw, which is why showSxolia, onClearRec and onLoadRec check it before setting its
    /// icon.
    /// </summary>
    private QuarofenButton commentsButton;
    /// <summary>
    /// Opens WEB_URL through urlButtonHandler. It is rebuilt in both draw methods the same way as
    /// the comments button.
    /// </summary>
    private QuarofenButton webSiteButton;

    /// <summary>
    /// The screen labels are drawn before itemRec exists, which is safe because onDrawScreen only
    /// places static text. The record is then created from the Items table and cleared, so the form
    /// starts with the company defaults filled in.
    /// </summary>
    public ItemForm(EmDatabase database)
    {
      this.database = database;
      this.Caption = "Αποθήκη";

      this.defaultMenuSelection = 1;
      this.onDrawScreen();
      // Create returns the general record type, so it is cast to ItemRec. Every later handler
      // depends on this concrete type for its typed properties.
      this.itemRec = (ItemRec)this.database.Items.Create();
      this.ClearRec();
    }

    #region Validation handlers

    /// <summary>
    /// Checks the item code, but only while inserting. In every other state it returns true, and
    /// the ITEM field is only editable when inserting anyway. Empty text is accepted here, so an
    /// empty code is not rejected by this handler.
    /// </summary>
    private bool codeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      if (this.state == ModelFormState.Inserting)
      {
        if (text.Length == 0)
          return true;

        // When the typed text differs from the current code, NextCodeStrategy over the ITEM column
        // may rewrite it, and the generated code replaces what the user typed. Retyping the
        // existing code skips generation.
        if (text != this.itemRec.Item)
        {
          NextCodeStrategy nextCodeStrategy = new NextCodeStrategy(this.itemRec.Table, "ITEM", text, null);
          text = nextCodeStrategy.GetNextCode();
        }

        // The code is quoted through the driver's FormatString before it is put into the count
        // condition. Any existing row with that code blocks the insert with a message, and the
        // field stays invalid.
        if (this.itemRec.Table.Count("ITEM = " + database.Driver.FormatString(text)) > 0)
        {
          Quest.Inform("Ο κωδικός \"" + text + "\" υπάρχει ήδη", this);
          return false;
        }
        return true;
      }

      return true;
    }

    /// <summary>
    /// Rejects a barcode that already belongs to a different item. Empty barcodes always pass. The
    /// duplicate check only runs while inserting or editing.
    /// </summary>
    private bool barCodeValidator(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      if (text.Length == 0)
        return true;

      if (this.state == ModelFormState.Inserting ||
          this.state == ModelFormState.Editing)
      {
        if (text.Length > 0)
        {
          // The search is limited to rows whose barcode is not empty. If SearchingFor returns
          // null, the barcode is accepted as typed.
          PrimaryKey pk = SearchStrategy.SearchingFor(this.database.Items, "barcode", text, "barcode <> ''", ownerForm);

          if (pk == null)
            return true;

          ItemRec res = (ItemRec)this.database.Items.LoadRec(pk);

          // A match on the record's own item code passes, so saving an edited item does not trip
          // over its own barcode.
          if (res.Item != this.itemRec.Item)
          {
            Quest.Inform("Προσοχή! Το Barcode υπάρχει ήδη", this);
            return false;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Only the literal inputs "?" and "*" start a search. Any other text is accepted unchanged.
    /// </summary>
    private bool commonCodeValidator(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      if (text.Length == 0)
        return true;

      if (text == "?" || text == "*")
      {
        // If the search returns null the field fails validation and keeps the "?" or "*".
        // Otherwise the text becomes the chosen item's CommonCode, which lets a new item share
        // another item's code.
        PrimaryKey pk = SearchStrategy.SearchingFor(this.database.Items, "COMMON_CODE", text, "COMMON_CODE <> ''", ownerForm);
        if (pk == null)
          return false;

        ItemRec res = (ItemRec)this.database.Items.LoadRec(pk);
        text = res.CommonCode;
      }

      return true;
    }

    /// <summary>
    /// Delegates to the item-class lookup table, which validates the code and writes its
    /// description into "CLASS-DESCR" on itemRec. The same pattern is used for categories, units
    /// and the SKK fields, all with the flag set to true.
    /// </summary>
    private bool classHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      return this.database.Artabl.ItemClasses.UserLookupValidate(ref text, this.itemRec, "CLASS-DESCR", true, this);
    }

    /// <summary>
    /// Rejects empty text before the lookup, so the first tax code can never be left blank. Unlike
    /// the class and category lookups, the flag passed here is false.
    /// </summary>
    private bool taxCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      if (text.Length == 0)
        return false;

      return this.database.Artabl.FpaCategories.UserLookupValidate(ref text, this.itemRec, "TAXCODE-DESCR", false, this);
    }

    /// <summary>
    /// Same rule as taxCodeHandler for the second tax code. Its description goes to
    /// "TAXCOD2-DESCR".
    /// </summary>
    private bool taxCod2Handler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      if (text.Length == 0)
        return false;

      return this.database.Artabl.FpaCategories.UserLookupValidate(ref text, this.itemRec, "TAXCOD2-DESCR", false, this);
    }

    /// <summary>
    /// Unit-of-measure lookup. It fills "UNITMS-DESCR" for the label next to the field.
    /// </summary>
    private bool unitMsHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      return this.database.Artabl.MeasurementUnits.UserLookupValidate(ref text, this.itemRec, "UNITMS-DESCR", true, this);
    }

    /// <summary>
    /// Item category lookup. It fills "CATEGORY-DESCR".
    /// </summary>
    private bool categoryHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      return this.database.Artabl.ItemCategories.UserLookupValidate(ref text, this.itemRec, "CATEGORY-DESCR", true, this);
    }

    /// <summary>
    /// Supplier code field. The text is trimmed first, so input made only of spaces counts as
    /// empty. Empty input clears the name and is accepted; the SUPPLIER value itself is left as the
    /// bound field sets it.
    /// </summary>
    private bool supplierHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      text = text.Trim();

      if (text.Length == 0)
      {
        this.itemRec["SUPPLIER-NAME"] = string.Empty;
        return true;
      }

      // The search runs by VENDNO with no extra condition. If it returns null the field is
      // rejected. Otherwise both the code and the company name are written into itemRec, so the
      // neighbouring name field updates too.
      PrimaryKey pk = SearchStrategy.SearchingFor(this.database.Vendors, "VENDNO", text, string.Empty, this);
      if (pk == null)
        return false;

      VendorRec vendorRec = (VendorRec)this.database.Vendors.LoadRec(pk);
      text = vendorRec.VendNo;
      this.itemRec["SUPPLIER"] = vendorRec.VendNo;
      this.itemRec["SUPPLIER-NAME"] = vendorRec.Company;

      return true;
    }

    /// <summary>
    /// Mirror of supplierHandler for the name field. Empty input clears the SUPPLIER code, and a
    /// match by COMPANY sets both keys. This text is not trimmed before the empty check.
    /// </summary>
    private bool supplierNameHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      if (text.Length == 0)
      {
        this.itemRec["SUPPLIER"] = string.Empty;
        return true;
      }

      PrimaryKey pk = SearchStrategy.SearchingFor(this.database.Vendors, "COMPANY", text, string.Empty, this);
      if (pk == null)
        return false;

      VendorRec vendorRec = (VendorRec)this.database.Vendors.LoadRec(pk);
      // The typed name is replaced by the vendor's stored Company value, so a partial name the
      // search resolved becomes the full name.
      text = vendorRec.Company;
      this.itemRec["SUPPLIER"] = vendorRec.VendNo;
      this.itemRec["SUPPLIER-NAME"] = vendorRec.Company;

      return true;
    }

    /// <summary>
    /// Lookup into SyntelestesKatharouKerdous for SKK_XONDR. Its description goes to
    /// "SKK_XONDR-DESCR".
    /// </summary>
    private bool skkxondr_Handler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      return this.database.Artabl.SyntelestesKatharouKerdous.UserLookupValidate(ref text, this.itemRec, "SKK_XONDR-DESCR", true, this);
    }

    /// <summary>
    /// Same table as skkxondr_Handler, but it writes "SKK_LIAN-DESCR" for the SKK_LIAN field.
    /// </summary>
    private bool skklian_Handler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      return this.database.Artabl.SyntelestesKatharouKerdous.UserLookupValidate(ref text, this.itemRec, "SKK_LIAN-DESCR", true, this);
    }

    /// <summary>
    /// Does nothing when there is no record or WEB_URL is empty. Otherwise EmLogic.LaunchWebUrl
    /// receives the stored value unchanged.
    /// </summary>
    private void urlButtonHandler(QuarofenButton sender, Form ownerForm)
    {
      if (this.itemRec != null &&
          this.itemRec.WebUrl.Length > 0)
      {
        EmLogic.LaunchWebUrl(itemRec.WebUrl, this);
      }
    }

    /// <summary>
    /// The same entry point as the Alt+S hotkey and the popup menu item.
    /// </summary>
    private void commentsButtonHandler(QuarofenButton sender, Form ownerForm)
    {
      this.showSxolia();
    }

    #endregion

    // Requirements for base class StatefulModelForm
    public override IModel IModel
    {
      // Gives the base form the record that all fields are bound to.
      get { return this.itemRec; }
    }

    // Requirements for base class Form
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // Notes can be opened while inserting, but the history and balance views need an existing
      // record, so they use the narrower during_update_mode, which leaves out Inserting.
      bool operational_mode = this.state == ModelFormState.Inserting ||
                              this.state == ModelFormState.Showing ||
                              this.state == ModelFormState.Editing;

      bool during_update_mode = this.state == ModelFormState.Showing ||
                                this.state == ModelFormState.Editing;

      // Code change is offered only in Editing, so it never runs on a record that has not been
      // saved yet.
      if (this.state == ModelFormState.Editing &&
          keyData == (Keys.F2 | Keys.Shift))
      {
        this.changeCode();
        return true;
      }

      // F5 opens the extra details in every state. showExtra itself decides whether the fields can
      // be edited.
      if (keyData == Keys.F5)
      {
        this.showExtra();
        return true;
      }

      if (this.state == ModelFormState.Showing ||
          this.state == ModelFormState.Editing)
      {
        // Alt+E is consumed whenever the state matches, even when the license flag is off, so the
        // key never reaches base.ProcessCmdKey. The Alt+M, Alt+L, Alt+N and Alt+X blocks follow
        // the same rule.
        if (keyData == (Keys.E | Keys.Alt))
        {
          if (this.database.Environment.License.Special_ItemCodes)
            this.showAltCodes();
          return true;
        }
      }

      if (this.state == ModelFormState.Showing ||
          this.state == ModelFormState.Editing)
      {
        if (keyData == (Keys.M | Keys.Alt))
        {
          if (this.database.Environment.License.Special_ItemDimensions)
            this.showDimensions();
          return true;
        }
      }

      if (this.state == ModelFormState.Showing ||
          this.state == ModelFormState.Editing)
      {
        if (keyData == (Keys.L | Keys.Alt))
        {
          if (this.database.Environment.License.Special_ItemLots)
            this.showLots();
          return true;
        }
      }

      if (this.state == ModelFormState.Showing ||
          this.state == ModelFormState.Editing)
      {
        if (keyData == (Keys.N | Keys.Alt))
        {
          if (this.database.Environment.License.Special_ItemSerialNumbers)
            this.showSNs();
          return true;
        }
      }

      // Alt+S is accepted in all three operational states. showSxolia makes the memo read-only
      // outside Inserting and Editing.
      if (operational_mode)
      {
        if (keyData == (Keys.S | Keys.Alt))
        {
          this.showSxolia();
          return true;
        }
      }

      if (during_update_mode)
      {
        if (keyData == (Keys.I | Keys.Alt))
        {
          this.showIstoriko();
          return true;
        }
      }

      if (during_update_mode)
      {
        if (keyData == (Keys.T | Keys.Alt))
        {
          this.showKartella();
          return true;
        }
      }

      if (during_update_mode)
      {
        if (keyData == (Keys.K | Keys.Alt))
        {
          this.showKatanomh();
          return true;
        }
      }

      if (during_update_mode)
      {
        if (keyData == (Keys.D | Keys.Alt))
        {
          this.showDeiktes();
          return true;
        }
      }

      if (during_update_mode)
      {
        if (keyData == (Keys.P | Keys.Alt))
        {
          this.showYpoloipa();
          return true;
        }
      }

      if (during_update_mode)
      {
        if (keyData == (Keys.X | Keys.Alt))
        {
          if (this.database.Environment.License.Special_ManyWarehouses)
            this.showYpoloipaPerStorage();
          return true;
        }
      }

      // Alt+F is not limited by state. showTotalFifoCost picks editable or read-only display from
      // the state itself.
      if (keyData == (Keys.F | Keys.Alt))
      {
        this.showTotalFifoCost();
        return true;
      }

      // Any key not matched above goes to the base form. Because each match returns early, the
      // order of the checks decides which handler wins.
      return base.ProcessCmdKey(ref msg, keyData);
    }

    /// <summary>
    /// Builds a modal 21x100 dialog bound to itemRec. In Inserting or Editing it uses editable Get
    /// fields, and in other states read-only Show fields and disabled controls at the same
    /// positions. It also adds custom fields and a fuel-code dropdown, then binds to itemRec.
    /// </summary>
    private void showExtra()
    {
      QuarofenForm form = new QuarofenForm();
      form.SetSize(21, 100);
      form.Text = "Επιπλέον Στοιχεία - " + this.itemRec.GetCaption();
      form.Say(1, 1, 20, "Διαστάσεις", true);
      form.Say(2, 1, "Χρωματολόγιο");
      form.Say(3, 1, "Μεγεθολόγιο");
      form.Say(4, 1, "Διαστασολόγιο 3");
      form.Say(5, 1, "Σειρά εμφάνισης");
      form.Say(6, 1, "Τίτλος Διαστ. 3");
      form.Line(7, 1, 100);
      form.Say(1, 51, 20, "Εγγυοδοσία", true);
      form.Say(2, 51, "Κωδ. Κενού");
      form.Say(3, 51, "Περιγραφή");
      form.Say(8, 1, "Βάρος μονάδας");
      form.Say(9, 1, "Ογκος μονάδας");
      form.Say(8, 51, "Φυσ. διαστάσεις");
      form.Say(9, 51, "Συσκευασία");
      form.Say(10, 1, "Αναλ. περιγραφή");
      form.Say(20, 1, "Κωδικός καυσίμου");

      // True only while inserting or editing. It picks the editable layout and is passed inverted
      // to the custom-field builder.
      bool screen_buffer_active = this.state == ModelFormState.Inserting || this.state == ModelFormState.Editing;

      if (screen_buffer_active) {
        #region Editing form

        QuarofenTextBox dimColorGroupTxtBox = form.Get(2, 18, 4, "DIM_COLOR_GROUP", this.validateColorGroup);
        QuarofenTextBox dimSizeGroupTxtBox = form.Get(3, 18, 4, "DIM_SIZE_GROUP", this.validateSizeGroup);
        QuarofenTextBox dim3DGroupTxtBox = form.Get(4, 18, 4, "DIM_3D_GROUP", this.validate3DGroup);

        // The dimension fields are still created and show their values without the license. Only
        // editing is blocked through AllowEdit.
        dimColorGroupTxtBox.AllowEdit = this.database.Environment.License.Special_ItemDimensions;
        dimSizeGroupTxtBox.AllowEdit = this.database.Environment.License.Special_ItemDimensions;
        dim3DGroupTxtBox.AllowEdit = this.database.Environment.License.Special_ItemDimensions;

        form.Show(2, 24, 23, "DIM_COLOR_GROUP_DESCR", -1, HorizontalAlignment.Left);
        form.Show(3, 24, 23, "DIM_SIZE_GROUP_DESCR", -1, HorizontalAlignment.Left);
        form.Show(4, 24, 23, "DIM_3D_GROUP_DESCR", -1, HorizontalAlignment.Left);

        // The presentation dropdown gets its options from ItemDimensionsPresentationStrategy and
        // is enabled only when the item-dimensions license flag is set.
        QuarofenDropDownList item_dim_type_dropdown = form.Select(5, 18, "DIM_PRESENTATION", ItemDimensionsPresentationStrategy.GetDropDownListOptions());

        QuarofenTextBox dim3DTitleTxtBox = form.Get(6, 18, 15, "DIM_3D_TITLE");

        item_dim_type_dropdown.Enabled = this.database.Environment.License.Special_ItemDimensions;
        dim3DTitleTxtBox.AllowEdit = this.database.Environment.License.Special_ItemDimensions;

        // The blank-item code and description have their own handlers, which search only items
        // whose ITEM_TYPE is 'keno'.
        QuarofenTextBox blankCodeTxtBox = form.Get(2, 68, 18, "BLANK_CODE", this.blankCodeHandler);
        QuarofenTextBox blankDescrTxtBox = form.Get(3, 68, 30, "BLANK_DESCR", this.blankDescrHandler);

        blankCodeTxtBox.AllowEdit = this.database.Environment.License.Special_ItemKavaBlanks;
        blankDescrTxtBox.AllowEdit = this.database.Environment.License.Special_ItemKavaBlanks;

        form.Get(8, 18, 12, "WEIGHT", -1, HorizontalAlignment.Right);
        form.Get(9, 18, 12, "VOLUME", -1, HorizontalAlignment.Right);

        form.Get(8, 68, 20, "PHYSICAL_DIMENSIONS", -1, HorizontalAlignment.Left);
        form.Get(9, 68, 7, "PACKAGE", 0, HorizontalAlignment.Right);

        form.MemoEdit(10, 18, 83, 3, "DETAILED_DESCRIPTION");

        #endregion
      } else {
        #region Browsing form

        // Browsing layout: the same fields at the same positions as Show controls, so opening the
        // dialog in Showing state cannot change the record.
        form.Show(2, 18, 4, "DIM_COLOR_GROUP", -1, HorizontalAlignment.Left);
        form.Show(3, 18, 4, "DIM_SIZE_GROUP", -1, HorizontalAlignment.Left);
        form.Show(4, 18, 4, "DIM_3D_GROUP", -1, HorizontalAlignment.Left);

        form.Show(2, 24, 23, "DIM_COLOR_GROUP_DESCR", -1, HorizontalAlignment.Left);
        form.Show(3, 24, 23, "DIM_SIZE_GROUP_DESCR", -1, HorizontalAlignment.Left);
        form.Show(4, 24, 23, "DIM_3D_GROUP_DESCR", -1, HorizontalAlignment.Left);

        form.Select(5, 18, "DIM_PRESENTATION", ItemDimensionsPresentationStrategy.GetDropDownListOptions()).Enabled = false;

        form.Show(6, 18, 15, "DIM_3D_TITLE", -1, HorizontalAlignment.Left);

        form.Show(2, 68, 18, "BLANK_CODE", -1, HorizontalAlignment.Left);
        form.Show(3, 68, 30, "BLANK_DESCR", -1, HorizontalAlignment.Left);

        form.Show(8, 18, 12, "WEIGHT", -1, HorizontalAlignment.Right);
        form.Show(9, 18, 12, "VOLUME", -1, HorizontalAlignment.Right);

        form.Show(8, 68, 20, "PHYSICAL_DIMENSIONS", -1, HorizontalAlignment.Left);
        form.Show(9, 68, 7, "PACKAGE", 0, HorizontalAlignment.Right);

        form.MemoEdit(10, 18, 83, 3, "DETAILED_DESCRIPTION").ReadOnly = true;

        #endregion
      }

      // The three group descriptions are display-only keys, so they are recomputed from the
      // current group codes each time the dialog opens. The group validators update them again
      // after an edit.
      this.itemRec["DIM_COLOR_GROUP_DESCR"] = this.database.Artabl.ItemColorGroups.GetDescription(this.itemRec.DimensionsColorGroup);
      this.itemRec["DIM_SIZE_GROUP_DESCR"] = this.database.Artabl.ItemSizeGroups.GetDescription(this.itemRec.DimensionsSizeGroup);
      this.itemRec["DIM_3D_GROUP_DESCR"] = this.database.Artabl.Item3dDimGroups.GetDescription(this.itemRec.Dimensions3DGroup);

      form.Line(13, 1, 100);

      // Adds the Items-domain custom fields starting at row 14. The fourth argument is true when
      // browsing, matching the read-only layout.
      CustomFieldsStrategy.AddCustomFieldsToForm(this.database,
                                    CustomFieldDomain.Items,
                                    form,
                                    !screen_buffer_active,
                                    14, 1,
                                    18, 65,
                                    78,
                                    4, 2, 2);

      #region Για πρατήρια

      // Fixed option list for KAYSIMOCODE. The first entry is blank so that no code can be
      // selected.
      QuarofenDropDownListOptions o = new QuarofenDropDownListOptions();
      o.Add( "  ", "  " );
      o.Add( "10", "10 - Benzene 95RON" );
      o.Add( "11", "11 - Benzene 95RON+" );
      o.Add( "12", "12 - Benzene 100RON" );
      o.Add( "13", "13 - Benzene L.R.P." );
      o.Add( "20", "20 - Diesel" );
      o.Add( "21", "21 - Diesel Premium" );
      o.Add( "30", "30 - Diesel Heatnn" );
      o.Add( "31", "31 - Diesel Heat Premium" );
      o.Add( "32", "32 - Diesel Linht" );
      o.Add( "40", "40 - LPG (υγραέριο)" );
      o.Add( "50", "50 - CNG (πεπιεσμένο φυσικό αέριο" );

      form.Line(19, 1, 100);
      form.Select(20, 18, "KAYSIMOCODE", o);

      #endregion

      // Binding comes after every control is created, so all the fields above are attached to
      // itemRec when the dialog opens.
      form.Bind(this.itemRec);
      form.ShowDialog(this);
    }

    /// <summary>
    /// Validates the colour group in the extra-details dialog. Unlike the main-form handlers, it
    /// passes the bound object and the dialog as owner instead of itemRec and this.
    /// </summary>
    private bool validateColorGroup(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
    {
      return this.database.Artabl.ItemColorGroups.UserLookupValidate(ref text, boundObj, "DIM_COLOR_GROUP_DESCR", true, ownerForm);
    }
    /// <summary>
    /// Size-group counterpart of validateColorGroup. It writes "DIM_SIZE_GROUP_DESCR".
    /// </summary>
    private bool validateSizeGroup(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
    {
      return this.database.Artabl.ItemSizeGroups.UserLookupValidate(ref text, boundObj, "DIM_SIZE_GROUP_DESCR", true, ownerForm);
    }
    /// <summary>
    /// Third-dimension counterpart. It writes "DIM_3D_GROUP_DESCR" into the bound object.
    /// </summary>
    private bool validate3DGroup(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
    {
      return this.database.Artabl.Item3dDimGroups.UserLookupValidate(ref text, boundObj, "DIM_3D_GROUP_DESCR", true, ownerForm);
    }

    /// <summary>
    /// Blank-code field in the extra-details dialog. Empty input clears "BLANK_DESCR" and is
    /// accepted.
    /// </summary>
    private bool blankCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      if (text.Length == 0)
      {
        this.itemRec["BLANK_DESCR"] = string.Empty;
        return true;
      }

      ItemRec blankItem = null;

      #region Προσοχή! βρίσκει μόνο ΚΕΝΑ

      // Restricts the search to items whose ITEM_TYPE is 'keno'. If SearchingFor returns null the
      // field is rejected.
      string condition = "(ITEM_TYPE = 'keno')";
      PrimaryKey pk = SearchStrategy.SearchingFor(this.database.Items, "ITEM", text, condition, ownerForm);
      if (pk == null)
        return false;

      blankItem = (ItemRec)this.database.Items.LoadRec(pk);

      #endregion

      if (blankItem != null)
      {
        // Replaces the typed text with the stored item code and shows that item's description next
        // to it.
        text = blankItem.Item;
        this.itemRec["BLANK_DESCR"] = blankItem.Descrip;
      }

      return true;
    }

    /// <summary>
    /// Searches by DESCRIP with the same 'keno' filter. On a match it fills BlankCode and replaces
    /// the text with the stored description, so the two fields stay in step.
    /// </summary>
    private bool blankDescrHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      // Αν έχει συμπληρωθεί κωδικός ΚΕΝΟΥ τότε μην εκτελείς τέτοιον έλεγχο
      if (this.itemRec.BlankCode.Length > 0)
        return true;

      if (text.Length == 0)
        return true;

      ItemRec blankItem = null;

      #region Προσοχή! βρίσκει μόνο ΚΕΝΑ

      string condition = "(ITEM_TYPE = 'keno')";
      PrimaryKey pk = SearchStrategy.SearchingFor(this.database.Items, "DESCRIP", text, condition, ownerForm);
      if (pk == null)
        return false;

      blankItem = (ItemRec)this.database.Items.LoadRec(pk);

      #endregion

      if (blankItem != null)
      {
        this.itemRec.BlankCode = blankItem.Item;
        text = blankItem.Descrip;
      }

      return true;
    }

    /// <summary>
    /// Opens the item notes in a memo editor titled with the description. The memo is read-only
    /// unless the state is Inserting or Editing.
    /// </summary>
    private void showSxolia()
    {
      string title = "Σχόλια - " + this.itemRec.Descrip;
      string txt = this.itemRec.Notes;

      bool readOnly = this.state != ModelFormState.Inserting &&
                      this.state != ModelFormState.Editing;

      // If MemoEdit returns false the notes are left untouched. Otherwise they are written back,
      // and the button icon switches between the pencil and the pencil-with-text depending on
      // whether Notes is empty.
      if (!Quest.MemoEdit(title, ref txt, this, readOnly))
        return;

      this.itemRec.Notes = txt;

      if (this.commentsButton != null)
        this.commentsButton.SetIcon(this.itemRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
    }

    /// <summary>
    /// Computes cost, stock value, profit, margin, markup and two further ratios from itemRec's
    /// counters. The results go into a throwaway model that is shown read-only. Each indicator is
    /// computed only when its divisors are non-zero.
    /// </summary>
    private void showDeiktes()
    {
      // Every indicator starts at -1. The display step later maps any value still equal to -1 to
      // the text "Δ/Υ", so a skipped calculation shows that text instead of a number.
      decimal UNITCOST_LAST = -decimal.One;
      decimal UNITCOST_MEAN = -decimal.One;
      decimal UNITCOST_FIFO = -decimal.One;
      decimal STOCKVAL_LAST = -decimal.One;
      decimal STOCKVAL_MEAN = -decimal.One;
      decimal STOCKVAL_FIFO = -decimal.One;
      decimal PROFIT_LAST = -decimal.One;
      decimal PROFIT_MEAN = -decimal.One;
      decimal PROFIT_FIFO = -decimal.One;
      decimal PERCENT_LAST = -decimal.One;
      decimal PERCENT_MEAN = -decimal.One;
      decimal PERCENT_FIFO = -decimal.One;
      decimal MARKUP_LAST = -decimal.One;
      decimal MARKUP_MEAN = -decimal.One;
      decimal MARKUP_FIFO = -decimal.One;

      // The LAST column always uses the stored Cost, so this value needs no guard.
      UNITCOST_LAST = this.itemRec.Cost;

      // MEAN unit cost is the combined value over the combined quantity of the ApEis, VXondr and
      // VLian pairs. For example, 100/10, 60/5 and 40/5 give 200 / 20 = 10.
      if ((this.itemRec.ApEisQty + this.itemRec.VXondrQty + this.itemRec.VLianQty) != 0)
        UNITCOST_MEAN = (this.itemRec.ApEisAj + this.itemRec.VXondrAj + this.itemRec.VLianAj) /
                        (this.itemRec.ApEisQty + this.itemRec.VXondrQty + this.itemRec.VLianQty);

      // FIFO unit cost is (ApEisAj − ApExAj) / (ApEisQty − ApExQty). For example, (100 − 30) / (10
      // − 4) = 70 / 6 ≈ 11.6667.
      if ((this.itemRec.ApEisQty - this.itemRec.ApExQty) != 0)
        UNITCOST_FIFO = (this.itemRec.ApEisAj - this.itemRec.ApExAj) /
                        (this.itemRec.ApEisQty - this.itemRec.ApExQty);

      // Quantity on hand is ApEisQty + YtdEisQty − ApExQty − YtdExQty, multiplied by Cost with no
      // guard. For example, 10 + 20 − 4 − 16 = 10 units at 12 gives 120.
      STOCKVAL_LAST = (this.itemRec.ApEisQty + this.itemRec.YtdEisQty - this.itemRec.ApExQty - this.itemRec.YtdExQty) *
                      this.itemRec.Cost;

      // The same on-hand quantity is valued at the MEAN unit cost, computed inline, under the same
      // non-zero quantity guard as UNITCOST_MEAN.
      if ((this.itemRec.ApEisQty + this.itemRec.VXondrQty + this.itemRec.VLianQty) != 0)
        STOCKVAL_MEAN = (this.itemRec.ApEisQty + this.itemRec.YtdEisQty - this.itemRec.ApExQty - this.itemRec.YtdExQty) *
                        (this.itemRec.ApEisAj + this.itemRec.VXondrAj + this.itemRec.VLianAj) /
                        (this.itemRec.ApEisQty + this.itemRec.VXondrQty + this.itemRec.VLianQty);

      // On-hand quantity valued at the FIFO unit cost. It is skipped when ApEisQty equals ApExQty.
      if ((this.itemRec.ApEisQty - this.itemRec.ApExQty) != 0)
        STOCKVAL_FIFO = (this.itemRec.ApEisQty + this.itemRec.YtdEisQty - this.itemRec.ApExQty - this.itemRec.YtdExQty) *
                        (this.itemRec.ApEisAj - this.itemRec.ApExAj) /
                        (this.itemRec.ApEisQty - this.itemRec.ApExQty);

      // Average sale price is (ApExAj + CXondrAj + CLianAj) / (ApExQty + CXondrQty + CLianQty).
      // Profit is (average − Cost) × (CXondrQty + CLianQty). For example, 120 / 10 = 12, cost 10
      // and 7 sold give 14. If nothing was sold through CXondr or CLian, the result stays "Δ/Υ".
      if ((this.itemRec.CXondrQty + this.itemRec.CLianQty) != 0 &&
          (this.itemRec.ApExQty + this.itemRec.CXondrQty + this.itemRec.CLianQty) != 0)
        PROFIT_LAST = ((this.itemRec.ApExAj + this.itemRec.CXondrAj + this.itemRec.CLianAj) /
                      (this.itemRec.ApExQty + this.itemRec.CXondrQty + this.itemRec.CLianQty) - this.itemRec.Cost) *
                      (this.itemRec.CXondrQty + this.itemRec.CLianQty);

      // Like PROFIT_LAST, but it subtracts the MEAN unit cost. This guard does not require a
      // non-zero CXondr + CLian quantity, so that case yields 0 instead of "Δ/Υ".
      if ((this.itemRec.ApExQty + this.itemRec.CXondrQty + this.itemRec.CLianQty) != 0 &&
          (this.itemRec.ApEisQty + this.itemRec.VXondrQty + this.itemRec.VLianQty) != 0)
        PROFIT_MEAN = ((this.itemRec.ApExAj + this.itemRec.CXondrAj + this.itemRec.CLianAj) /
                      (this.itemRec.ApExQty + this.itemRec.CXondrQty + this.itemRec.CLianQty) -
                      (this.itemRec.ApEisAj + this.itemRec.VXondrAj + this.itemRec.VLianAj) /
                      (this.itemRec.ApEisQty + this.itemRec.VXondrQty + this.itemRec.VLianQty)) *
                      (this.itemRec.CXondrQty + this.itemRec.CLianQty);

      // Profit against the FIFO unit cost. Both the FIFO quantity difference and the sales
      // quantity must be non-zero.
      if ((this.itemRec.ApEisQty - this.itemRec.ApExQty) != 0 &&
          (this.itemRec.ApExQty + this.itemRec.CXondrQty + this.itemRec.CLianQty) != 0)
        PROFIT_FIFO = ((this.itemRec.ApExAj + this.itemRec.CXondrAj + this.itemRec.CLianAj) /
                      (this.itemRec.ApExQty + this.itemRec.CXondrQty + this.itemRec.CLianQty) -
                      (this.itemRec.ApEisAj - this.itemRec.ApExAj) /
                      (this.itemRec.ApEisQty - this.itemRec.ApExQty)) *
                      (this.itemRec.CXondrQty + this.itemRec.CLianQty);

      // Margin percent = (average sale − Cost) / average sale × 100. A non-zero sales value keeps
      // the average from being zero. For example, (12 − 10) / 12 × 100 ≈ 16.67.
      if ((this.itemRec.ApExAj + this.itemRec.CXondrAj + this.itemRec.CLianAj) != 0 &&
          (this.itemRec.ApExQty + this.itemRec.CXondrQty + this.itemRec.CLianQty) != 0)
        PERCENT_LAST = ((this.itemRec.ApExAj + this.itemRec.CXondrAj + this.itemRec.CLianAj) /
                       (this.itemRec.ApExQty + this.itemRec.CXondrQty + this.itemRec.CLianQty) - this.itemRec.Cost) /
                       ((this.itemRec.ApExAj + this.itemRec.CXondrAj + this.itemRec.CLianAj) /
                        (this.itemRec.ApExQty + this.itemRec.CXondrQty + this.itemRec.CLianQty)) * 100;

      // MEAN margin: (average sale − MEAN unit cost) / average sale × 100. It is guarded on both
      // quantity sums and on the sales value.
      if ((this.itemRec.ApExQty + this.itemRec.CXondrQty + this.itemRec.CLianQty) != 0 &&
          (this.itemRec.ApEisQty + this.itemRec.VXondrQty + this.itemRec.VLianQty) != 0 &&
          (this.itemRec.ApExAj + this.itemRec.CXondrAj + this.itemRec.CLianAj) != 0)
        PERCENT_MEAN = ((this.itemRec.ApExAj + this.itemRec.CXondrAj + this.itemRec.CLianAj) /
                       (this.itemRec.ApExQty + this.itemRec.CXondrQty + this.itemRec.CLianQty) -
                       (this.itemRec.ApEisAj + this.itemRec.VXondrAj + this.itemRec.VLianAj) /
                       (this.itemRec.ApEisQty + this.itemRec.VXondrQty + this.itemRec.VLianQty)) /
                       ((this.itemRec.ApExAj + this.itemRec.CXondrAj + this.itemRec.CLianAj) /
                        (this.itemRec.ApExQty + this.itemRec.CXondrQty + this.itemRec.CLianQty)) * 100;

      // The product is non-zero only if the sales quantity, the FIFO quantity difference and the
      // sales value are all non-zero. This single test stands in for three separate checks.
      if ((this.itemRec.ApExQty + this.itemRec.CXondrQty + this.itemRec.CLianQty) *
          (this.itemRec.ApEisQty - this.itemRec.ApExQty) * (this.itemRec.ApExAj + this.itemRec.CXondrAj + this.itemRec.CLianAj) != 0)
        PERCENT_FIFO = ((this.itemRec.ApExAj + this.itemRec.CXondrAj + this.itemRec.CLianAj) /
                       (this.itemRec.ApExQty + this.itemRec.CXondrQty + this.itemRec.CLianQty) -
                       (this.itemRec.ApEisAj - this.itemRec.ApExAj) /
                       (this.itemRec.ApEisQty - this.itemRec.ApExQty)) /
                       ((this.itemRec.ApExAj + this.itemRec.CXondrAj + this.itemRec.CLianAj) /
                        (this.itemRec.ApExQty + this.itemRec.CXondrQty + this.itemRec.CLianQty)) * 100;

      // Markup divides the difference by the cost instead of the sale price. For example, (12 −
      // 10) / 10 × 100 = 20. Cost must be non-zero.
      if (this.itemRec.Cost != 0 &&
          (this.itemRec.ApExQty + this.itemRec.CXondrQty + this.itemRec.CLianQty) != 0)
        MARKUP_LAST = ((this.itemRec.ApExAj + this.itemRec.CXondrAj + this.itemRec.CLianAj) /
                      (this.itemRec.ApExQty + this.itemRec.CXondrQty + this.itemRec.CLianQty) - this.itemRec.Cost) /
                      this.itemRec.Cost * 100;

      // MEAN markup divides by the MEAN unit cost, so the combined ApEis + VXondr + VLian value
      // must also be non-zero.
      if ((this.itemRec.ApExQty + this.itemRec.CXondrQty + this.itemRec.CLianQty) != 0 &&
          (this.itemRec.ApEisQty + this.itemRec.VXondrQty + this.itemRec.VLianQty) != 0 &&
          (this.itemRec.ApEisAj + this.itemRec.VXondrAj + this.itemRec.VLianAj) != 0)
        MARKUP_MEAN = ((this.itemRec.ApExAj + this.itemRec.CXondrAj + this.itemRec.CLianAj) /
                      (this.itemRec.ApExQty + this.itemRec.CXondrQty + this.itemRec.CLianQty) -
                      (this.itemRec.ApEisAj + this.itemRec.VXondrAj + this.itemRec.VLianAj) /
                      (this.itemRec.ApEisQty + this.itemRec.VXondrQty + this.itemRec.VLianQty)) /
                      ((this.itemRec.ApEisAj + this.itemRec.VXondrAj + this.itemRec.VLianAj) /
                       (this.itemRec.ApEisQty + this.itemRec.VXondrQty + this.itemRec.VLianQty)) * 100;

      // FIFO markup divides by the FIFO unit cost, so both the quantity and the value differences
      // must be non-zero.
      if ((this.itemRec.ApEisQty - this.itemRec.ApExQty) != 0 &&
          (this.itemRec.ApEisAj - this.itemRec.ApExAj) != 0 &&
          (this.itemRec.ApExQty + this.itemRec.CXondrQty + this.itemRec.CLianQty) != 0)
        MARKUP_FIFO = ((this.itemRec.ApExAj + this.itemRec.CXondrAj + this.itemRec.CLianAj) /
                      (this.itemRec.ApExQty + this.itemRec.CXondrQty + this.itemRec.CLianQty) -
                      (this.itemRec.ApEisAj - this.itemRec.ApExAj) /
                      (this.itemRec.ApEisQty - this.itemRec.ApExQty)) /
                      ((this.itemRec.ApEisAj - this.itemRec.ApExAj) /
                       (this.itemRec.ApEisQty - this.itemRec.ApExQty)) * 100;

      #region APOSVESI

      // Ratio of the CLian + CXondr value to the VLian + VXondr value, as a percent change. For
      // example, (150 − 100) / 100 × 100 = 50. It stays "Δ/Υ" when the V values sum to zero.
      decimal APOSVESI = -decimal.One;

      if (this.itemRec.VLianAj + this.itemRec.VXondrAj != 0)
        APOSVESI = (this.itemRec.CLianAj + this.itemRec.CXondrAj - (this.itemRec.VLianAj + this.itemRec.VXondrAj)) /
                   (this.itemRec.VLianAj + this.itemRec.VXondrAj) * 100;

      #endregion

      // Υπολόγισε μέσο υπόλοιπο ποσοτήτων τελικού χρόνου και κυκλοφοριας ταχυτητα

      decimal SPEED = -decimal.One;
      // The opening ApEis/ApEx quantities seed the totals. The loop then adds monthly sums,
      // reading index i + 12 as the in-quantity and index i as the out-quantity, as showYpoloipa
      // does.
      decimal TOTAL_IN = this.itemRec.ApEisQty;
      decimal TOTAL_OUT = this.itemRec.ApExQty;
      int count_nonempty_months = TOTAL_IN + TOTAL_OUT == 0 ? 0 : 1; // η απογραφή μετράει ως 1 μήνας
      for (int i = 0; i < 12; i++)
      {
        decimal imp_m = QuarofenStr.GetMonthlySum(this.itemRec.YpoloipaQtys, i + 12);
        decimal exp_m = QuarofenStr.GetMonthlySum(this.itemRec.YpoloipaQtys, i);

        TOTAL_IN += imp_m;
        TOTAL_OUT += exp_m;

        // Only months with any movement raise the divisor, so quiet months do not dilute the
        // average.
        if (imp_m + exp_m != 0)
          count_nonempty_months++;
      }
      if (TOTAL_IN + TOTAL_OUT != 0) // υπάρχουν κάποιες κινήσεις (αγορές/πωλήσεις) στο παρελθόν
      {
        // The count cannot be zero here, because a non-zero total needs at least one non-zero
        // period. For example, opening 10 in plus one month of 20 in and 10 out gives (30 − 10) /
        // 2 = 10, and at cost 5 a CLian + CXondr value of 100 gives a SPEED of 2.
        decimal average_qty = (TOTAL_IN - TOTAL_OUT) / count_nonempty_months;
        if (average_qty * this.itemRec.Cost != 0)
          SPEED = (this.itemRec.CLianAj + this.itemRec.CXondrAj) / (average_qty * this.itemRec.Cost);
      }

      // The model holds pre-formatted strings: unit costs at 4 decimals, values at the company's
      // ValueDecimalDigits, and percentages and ratios at 2.
      IModel m = new ModelBase();
      m["UNITCOST_LAST"] = UNITCOST_LAST == -decimal.One ? "Δ/Υ" : Cv.ToString(UNITCOST_LAST, 4);
      m["UNITCOST_MEAN"] = UNITCOST_MEAN == -decimal.One ? "Δ/Υ" : Cv.ToString(UNITCOST_MEAN, 4);
      m["UNITCOST_FIFO"] = UNITCOST_FIFO == -decimal.One ? "Δ/Υ" : Cv.ToString(UNITCOST_FIFO, 4);
      m["STOCKVAL_LAST"] = STOCKVAL_LAST == -decimal.One ? "Δ/Υ" : Cv.ToString(STOCKVAL_LAST, this.database.CompanySettings.ValueDecimalDigits);
      m["STOCKVAL_MEAN"] = STOCKVAL_MEAN == -decimal.One ? "Δ/Υ" : Cv.ToString(STOCKVAL_MEAN, this.database.CompanySettings.ValueDecimalDigits);
      m["STOCKVAL_FIFO"] = STOCKVAL_FIFO == -decimal.One ? "Δ/Υ" : Cv.ToString(STOCKVAL_FIFO, this.database.CompanySettings.ValueDecimalDigits);
      m["PROFIT_LAST"] = PROFIT_LAST == -decimal.One ? "Δ/Υ" : Cv.ToString(PROFIT_LAST, this.database.CompanySettings.ValueDecimalDigits);
      m["PROFIT_MEAN"] = PROFIT_MEAN == -decimal.One ? "Δ/Υ" : Cv.ToString(PROFIT_MEAN, this.database.CompanySettings.ValueDecimalDigits);
      m["PROFIT_FIFO"] = PROFIT_FIFO == -decimal.One ? "Δ/Υ" : Cv.ToString(PROFIT_FIFO, this.database.CompanySettings.ValueDecimalDigits);
      m["PERCENT_LAST"] = PERCENT_LAST == -decimal.One ? "Δ/Υ" : Cv.ToString(PERCENT_LAST, 2);
      m["PERCENT_MEAN"] = PERCENT_MEAN == -decimal.One ? "Δ/Υ" : Cv.ToString(PERCENT_MEAN, 2);
      m["PERCENT_FIFO"] = PERCENT_FIFO == -decimal.One ? "Δ/Υ" : Cv.ToString(PERCENT_FIFO, 2);
      m["MARKUP_LAST"] = MARKUP_LAST == -decimal.One ? "Δ/Υ" : Cv.ToString(MARKUP_LAST, 2);
      m["MARKUP_MEAN"] = MARKUP_MEAN == -decimal.One ? "Δ/Υ" : Cv.ToString(MARKUP_MEAN, 2);
      m["MARKUP_FIFO"] = MARKUP_FIFO == -decimal.One ? "Δ/Υ" : Cv.ToString(MARKUP_FIFO, 2);
      m["APOSVESI"] = APOSVESI == -decimal.One ? "Δ/Υ" : Cv.ToString(APOSVESI, 2);
      m["SPEED"] = SPEED == -decimal.One ? "Δ/Υ" : Cv.ToString(SPEED, 2);

      // A 7x76 grid with LAST, MEAN and FIFO rows under the cost, value, profit, margin and markup
      // columns, plus one extra row for APOSVESI and SPEED.
      QuarofenForm form = new QuarofenForm();

      form.SetSize(7, 76);
      form.Text = "Δείκτες";

      form.Say(1, 1, "Κόστος");
      form.Say(1, 11, "Τιμή μονάδος");
      form.Say(1, 27, "Αξία υπολοίπου");
      form.Say(1, 43, "Μικτό κέρδος");
      form.Say(1, 59, "% Μ.Κ.");
      form.Say(1, 68, "Markup");

      form.Line(2, 1, 76);

      form.Say(3, 1, "Τελευταία");
      form.Say(4, 1, "Μέση");
      form.Say(5, 1, "FIFO");

      form.Show(3, 11, 15, "UNITCOST_LAST", -1, HorizontalAlignment.Right);
      form.Show(4, 11, 15, "UNITCOST_MEAN", -1, HorizontalAlignment.Right);
      form.Show(5, 11, 15, "UNITCOST_FIFO", -1, HorizontalAlignment.Right);

      form.Show(3, 27, 15, "STOCKVAL_LAST", -1, HorizontalAlignment.Right);
      form.Show(4, 27, 15, "STOCKVAL_MEAN", -1, HorizontalAlignment.Right);
      form.Show(5, 27, 15, "STOCKVAL_FIFO", -1, HorizontalAlignment.Right);

      form.Show(3, 43, 15, "PROFIT_LAST", -1, HorizontalAlignment.Right);
      form.Show(4, 43, 15, "PROFIT_MEAN", -1, HorizontalAlignment.Right);
      form.Show(5, 43, 15, "PROFIT_FIFO", -1, HorizontalAlignment.Right);

      form.Show(3, 59, 8, "PERCENT_LAST", -1, HorizontalAlignment.Right);
      form.Show(4, 59, 8, "PERCENT_MEAN", -1, HorizontalAlignment.Right);
      form.Show(5, 59, 8, "PERCENT_FIFO", -1, HorizontalAlignment.Right);

      form.Show(3, 68, 8, "MARKUP_LAST", -1, HorizontalAlignment.Right);
      form.Show(4, 68, 8, "MARKUP_MEAN", -1, HorizontalAlignment.Right);
      form.Show(5, 68, 8, "MARKUP_FIFO", -1, HorizontalAlignment.Right);

      form.Line(6, 1, 76);
      form.Say(7, 1, "Συν/στής απόσβεσης");
      form.Say(7, 40, "Κυκλοφ. ταχύτητα");
      form.Show(7, 20, 15, "APOSVESI", -1, HorizontalAlignment.Right);
      form.Show(7, 61, 15, "SPEED", -1, HorizontalAlignment.Right);

      // Bound to the computed model, not to itemRec, so nothing shown here can change the record.
      // Escape closes the dialog.
      form.Bind(m);
      form.CloseOnEscape = true;
      form.ShowDialog(this);
    }

    /// <summary>
    /// Builds a 13-row grid: one row per month comparing index i with index i + 12 of
    /// IstorikoValues and IstorikoQtys, then a totals row.
    /// </summary>
    private void showIstoriko()
    {
      string title = "Ιστορικό - " + this.itemRec.Descrip;

      #region Creation of resultset

      ModelList resultSet = new ModelList();

      #endregion

      #region Describe structure of grid

      QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
      columns.Add(new QuarofenGridColumn("Period", "Περίοδος", 15));
      columns.Add(new QuarofenGridColumn("TzirosFetos", "Φετ. τζίρος", 12, 2, HorizontalAlignment.Right));
      columns.Add(new QuarofenGridColumn("TzirosPersi", "Περσ. τζίρος", 12, 2, HorizontalAlignment.Right));
      columns.Add(new QuarofenGridColumn("TzirosDiffAmount", "Διαφορά", 12, 2, HorizontalAlignment.Right));
      columns.Add(new QuarofenGridColumn("TzirosDiffPercent", "%", 5, 0, HorizontalAlignment.Right));
      columns.Add(new QuarofenGridColumn("QtysFetos", "Φετ. ποσότ.", 12, this.itemRec.Dekadika, HorizontalAlignment.Right));
      columns.Add(new QuarofenGridColumn("QtysPersi", "Περσ. ποσότ.", 12, this.itemRec.Dekadika, HorizontalAlignment.Right));
      columns.Add(new QuarofenGridColumn("QtysDiffAmount", "Διαφορά", 12, this.itemRec.Dekadika, HorizontalAlignment.Right));
      columns.Add(new QuarofenGridColumn("QtysDiffPercent", "%", 5, 0, HorizontalAlignment.Right));

      #endregion

      string[] months = new string[] { "Ιανουάριος", "Φεβρουάριος", "Μάρτιος", "Απρίλιος", "Μάιος", "Ιούνιος", "Ιούλιος", "Αύγουστος",
                                       "Σεπτέμβριος", "Οκτώβριος", "Νοέμβριος", "Δεκέμβριος" };

      // Running sums for the totals row. They are filled inside the month loop and start at zero.
      decimal total_fetos;
      decimal total_persi;
      decimal total_fetos_qty;
      decimal total_persi_qty;
      total_fetos = total_persi = total_fetos_qty = total_persi_qty = decimal.Zero;
      decimal percent;

      for (int i = 0; i < 12; i++)
      {
        IModel row = new ModelBase();
        row["Period"] = months[i];

        // Αξία αγοράς για μήνα

        decimal fetos = QuarofenStr.GetMonthlySum(this.itemRec.IstorikoValues, i);
        // Each month's percent is 0 when the two values are equal and 1 when the i + 12 value is
        // zero. Otherwise it is the change relative to that value. For example, 150 against 100
        // gives 50.
        decimal persi = QuarofenStr.GetMonthlySum(this.itemRec.IstorikoValues, i + 12);
        decimal diff = fetos - persi;
        percent = diff == decimal.Zero
                            ? decimal.Zero
                            : persi == decimal.Zero
                              ? decimal.One
                              : (fetos - persi) / persi * 100;

        row["TzirosFetos"] = fetos;
        row["TzirosPersi"] = persi;
        row["TzirosDiffAmount"] = diff;
        row["TzirosDiffPercent"] = percent;

        total_fetos += fetos;
        total_persi += persi;

        // Ποσότητα αγοράς για μήνα

        fetos = QuarofenStr.GetMonthlySum(this.itemRec.IstorikoQtys, i);
        // The same comparison on quantities. They are shown with the item's Dekadika decimals
        // instead of a fixed 2.
        persi = QuarofenStr.GetMonthlySum(this.itemRec.IstorikoQtys, i + 12);
        diff = fetos - persi;
        percent = diff == decimal.Zero
                  ? decimal.Zero
                  : persi == decimal.Zero
                    ? decimal.One
                    : (fetos - persi) / persi * 100;

        row["QtysFetos"] = fetos;
        row["QtysPersi"] = persi;
        row["QtysDiffAmount"] = diff;
        row["QtysDiffPercent"] = percent;

        total_fetos_qty += fetos;
        total_persi_qty += persi;

        resultSet.Add(row);
      }
      
      // The totals row applies the same zero rules to the yearly sums. It is added last, so it
      // appears at the bottom of the grid.
      IModel o = new ModelBase();
      o["Period"] = "Σύνολα";

      decimal d = total_fetos - total_persi;
      percent = d == decimal.Zero
                ? decimal.Zero
                : total_persi == decimal.Zero
                  ? decimal.One
                  : d / total_persi * 100;
      o["TzirosFetos"] = total_fetos;
      o["TzirosPersi"] = total_persi;
      o["TzirosDiffAmount"] = d;
      o["TzirosDiffPercent"] = percent;

      d = total_fetos_qty - total_persi_qty;
      percent = d == decimal.Zero
                ? decimal.Zero
                : total_persi_qty == decimal.Zero
                  ? decimal.One
                  : d / total_persi_qty * 100;
      o["QtysFetos"] = total_fetos_qty;
      o["QtysPersi"] = total_persi_qty;
      o["QtysDiffAmount"] = d;
      o["QtysDiffPercent"] = percent;

      resultSet.Add(o);

      // The rows are added in order, January first and the totals row last.
      ShowModelListForm form = new ShowModelListForm(title, resultSet, columns, null, 1);
      form.ShowDialog(this);
    }

    /// <summary>
    /// Lists the opening row, twelve monthly rows and a totals row of in/out quantities and values.
    /// All thirteen earlier rows feed the totals.
    /// </summary>
    private void showYpoloipa()
    {
      string title = "Υπόλοιπα - " + this.itemRec.Descrip;

      #region Creation of resultset

      ModelList resultSet = new ModelList();

      #endregion

      #region Describe structure of grid

      QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
      columns.Add(new QuarofenGridColumn("Period", "Περίοδος", 15));
      columns.Add(new QuarofenGridColumn("ImpQty", "Εισαγωγές ποσότ.", 15, this.itemRec.Dekadika, HorizontalAlignment.Right));
      columns.Add(new QuarofenGridColumn("ImpVal", "Εισαγωγές αξία", 15, 2, HorizontalAlignment.Right));
      columns.Add(new QuarofenGridColumn("ExpQty", "Εξαγωγές ποσότ.", 15, this.itemRec.Dekadika, HorizontalAlignment.Right));
      columns.Add(new QuarofenGridColumn("ExpVal", "Εξαγωγές αξία", 15, 2, HorizontalAlignment.Right));

      #endregion

      string[] months = new string[] { "Ιανουάριος", "Φεβρουάριος", "Μάρτιος", "Απρίλιος", "Μάιος", "Ιούνιος", "Ιούλιος", "Αύγουστος",
                                       "Σεπτέμβριος", "Οκτώβριος", "Νοέμβριος", "Δεκέμβριος" };

      decimal total_imp_q;
      decimal total_imp_v;
      decimal total_exp_q;
      decimal total_exp_v;
      total_imp_q = total_imp_v = total_exp_q = total_exp_v = decimal.Zero;

      #region add line για Απογραφή

      // The opening row comes from the record's ApEis/ApEx fields. It is counted in the totals
      // before any month is added.
      IModel row = new ModelBase();
      row["Period"] = "Απογραφή";
      row["ImpQty"] = this.itemRec.ApEisQty;
      row["ImpVal"] = this.itemRec.ApEisAj;
      row["ExpQty"] = this.itemRec.ApExQty;
      row["ExpVal"] = this.itemRec.ApExAj;
      resultSet.Add(row);

      total_imp_q += this.itemRec.ApEisQty;
      total_imp_v += this.itemRec.ApEisAj;
      total_exp_q += this.itemRec.ApExQty;
      total_exp_v += this.itemRec.ApExAj;

      #endregion

      for (int i = 0; i < 12; i++)
      {
        // Index i + 12 of the monthly buffers is read as imports and index i as exports, for both
        // quantities and values.
        decimal imp_q = QuarofenStr.GetMonthlySum(this.itemRec.YpoloipaQtys, i + 12);
        decimal imp_v = QuarofenStr.GetMonthlySum(this.itemRec.YpoloipaValues, i + 12);
        
        decimal exp_q = QuarofenStr.GetMonthlySum(this.itemRec.YpoloipaQtys, i);
        decimal exp_v = QuarofenStr.GetMonthlySum(this.itemRec.YpoloipaValues, i);

        row = new ModelBase();
        row["Period"] = months[i];
        row["ImpQty"] = imp_q;
        row["ImpVal"] = imp_v;
        row["ExpQty"] = exp_q;
        row["ExpVal"] = exp_v;

        resultSet.Add(row);

        total_imp_q += imp_q;
        total_imp_v += imp_v;
        total_exp_q += exp_q;
        total_exp_v += exp_v;
      }

      // For example, opening in 10 plus monthly ins of 5 and 5 gives an ImpQty total of 20.
      row = new ModelBase();
      row["Period"] = "Σύνολα";
      row["ImpQty"] = total_imp_q;
      row["ImpVal"] = total_imp_v;
      row["ExpQty"] = total_exp_q;
      row["ExpVal"] = total_exp_v;
      resultSet.Add(row);

      ShowModelListForm form = new ShowModelListForm(title, resultSet, columns);
      form.ShowDialog(this);
    }

    /// <summary>
    /// One row per warehouse record of the item, from ItemStorages. The warehouse title is looked
    /// up in Warehouses.
    /// </summary>
    private void showYpoloipaPerStorage()
    {
      string title = "Υπόλοιπα ανά χώρο - " + this.itemRec.Descrip;

      #region Creation of resultset

      ModelList resultSet = new ModelList();

      #endregion

      #region Describe structure of grid

      QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
      columns.Add(new QuarofenGridColumn("APX_CODE", "#", 4));
      columns.Add(new QuarofenGridColumn("APX_TITLE", "Αποθ. Χώρος", 20));
      columns.Add(new QuarofenGridColumn("APOGR", "Απογραφή", 12, -1, HorizontalAlignment.Right));
      columns.Add(new QuarofenGridColumn("INS", "Εισαγωγές", 12, -1, HorizontalAlignment.Right));
      columns.Add(new QuarofenGridColumn("OUTS", "Εξαγωγές", 12, -1, HorizontalAlignment.Right));
      columns.Add(new QuarofenGridColumn("REM", "Υπόλοιπο", 12, -1, HorizontalAlignment.Right));

      #endregion

      ModelList storages = this.database.ItemStorages.LoadRecordsOfItem(this.itemRec.Item);

      foreach (ItemStorageRec storage in storages)
      {
        string apx_title = this.database.Artabl.Warehouses.GetDescription(storage.ApxCode);

        IModel row = new ModelBase();
        row["APX_CODE"] = storage.ApxCode;
        row["APX_TITLE"] = apx_title;
        // APOGR is the net opening quantity ApEisQty − ApExQty. INS and OUTS are year-to-date, and
        // REM is the storage's stored balance.
        row["APOGR"] = (storage.ApEisQty - storage.ApExQty);
        row["INS"] = (storage.YtdEisQty);
        row["OUTS"] = (storage.YtdExQty);
        row["REM"] = (storage.YpoloipoQty);

        resultSet.Add(row);
      }

      // The totals row is taken from itemRec's own item-level counters and is not summed from the
      // storage rows above. If the two disagree, the grid shows both as they are.
      IModel total_row = new ModelBase();
      total_row["APX_CODE"] = "";
      total_row["APX_TITLE"] = "Σύνολα είδους";
      total_row["APOGR"] = (this.itemRec.ApEisQty - this.itemRec.ApExQty);
      total_row["INS"] = (this.itemRec.YtdEisQty);
      total_row["OUTS"] = (this.itemRec.YtdExQty);
      total_row["REM"] = (this.itemRec.YpoloipoQty);
      resultSet.Add(total_row);

      ShowModelListForm form = new ShowModelListForm(title, resultSet, columns);
      form.ShowDialog(this);
    }

    /// <summary>
    /// Runs the item report for this item, company and year. The report does not run if
    /// SelectOutput returns null.
    /// </summary>
    private void showKartella()
    {
      ItemsKartellesReport report = new ItemsKartellesReport(this.database);
      ItemsKartellesReport.Criteria criteria = (ItemsKartellesReport.Criteria)report.CreateCriteria();
      criteria.SetForSpecificItem(this.itemRec.Item, this.database.Company.Id, this.database.Year);

      EvriRio.Reports.Executor.Executor executor = new EvriRio.Reports.Executor.Executor(report, this.database.Environment, this.database.PresetCriteria, this);

      var outputData = executor.SelectOutput(true, null, null);
      if (outputData == null)
        return;

      // The zoom handler is attached before Execute, so drill-down from the report output goes to
      // EmLogic.ZoomRecord.
      executor.Zoom += EmLogic.ZoomRecord;

      executor.Execute(criteria, outputData);
    }

    /// <summary>
    /// Read-only 13x80 dialog bound to itemRec. It shows the counter pairs, running totals and
    /// average prices stored as display keys on the record.
    /// </summary>
    private void showKatanomh()
    {
      QuarofenForm form = new QuarofenForm();
      form.SetSize(13, 80);
      form.Text = "Κατανομή";

      form.Say(1, 31, "Εισαγωγές");
      form.Say(1, 63, "Εξαγωγές");
      form.Say(2, 24, "Ποσότητα");
      form.Say(2, 44, "Αξία");
      form.Say(2, 56, "Ποσότητα");
      form.Say(2, 76, "Αξία");
      form.Line(3, 1, 80);

      form.Say(4, 1, "Προσφορές");
      form.Say(5, 1, "Παραγγελίες");
      form.Say(6, 1, "Δ. Αποστολής");
      form.Say(7, 1, "Λιανική");
      form.Say(8, 1, "Χονδρική");
      form.Say(9, 1, "Απογραφή");
      form.Say(10, 1, "Σύνολα χρήσης");
      form.Say(11, 1, "Προοδευτικά");

      form.Show(4, 17, 15, "VOFFERQTY", this.itemRec.Dekadika, HorizontalAlignment.Right);
      form.Show(4, 33, 15, "VOFFERAJ", 2, HorizontalAlignment.Right);
      form.Show(4, 49, 15, "COFFERQTY", this.itemRec.Dekadika, HorizontalAlignment.Right);
      form.Show(4, 65, 15, "COFFERAJ", 2, HorizontalAlignment.Right);

      form.Show(5, 17, 15, "VORDERQTY", this.itemRec.Dekadika, HorizontalAlignment.Right);
      form.Show(5, 33, 15, "VORDERAJ", 2, HorizontalAlignment.Right);
      form.Show(5, 49, 15, "CORDERQTY", this.itemRec.Dekadika, HorizontalAlignment.Right);
      form.Show(5, 65, 15, "CORDERAJ", 2, HorizontalAlignment.Right);

      form.Show(6, 17, 15, "VDELAPQTY", this.itemRec.Dekadika, HorizontalAlignment.Right);
      form.Show(6, 33, 15, "VDELAPAJ", 2, HorizontalAlignment.Right);
      form.Show(6, 49, 15, "CDELAPQTY", this.itemRec.Dekadika, HorizontalAlignment.Right);
      form.Show(6, 65, 15, "CDELAPAJ", 2, HorizontalAlignment.Right);

      form.Show(7, 17, 15, "VLIANQTY", this.itemRec.Dekadika, HorizontalAlignment.Right);
      form.Show(7, 33, 15, "VLIANAJ", 2, HorizontalAlignment.Right);
      form.Show(7, 49, 15, "CLIANQTY", this.itemRec.Dekadika, HorizontalAlignment.Right);
      form.Show(7, 65, 15, "CLIANAJ", 2, HorizontalAlignment.Right);

      form.Show(8, 17, 15, "VXONDRQTY", this.itemRec.Dekadika, HorizontalAlignment.Right);
      form.Show(8, 33, 15, "VXONDRAJ", 2, HorizontalAlignment.Right);
      form.Show(8, 49, 15, "CXONDRQTY", this.itemRec.Dekadika, HorizontalAlignment.Right);
      form.Show(8, 65, 15, "CXONDRAJ", 2, HorizontalAlignment.Right);

      form.Show(9, 17, 15, "APEISQTY", this.itemRec.Dekadika, HorizontalAlignment.Right);
      form.Show(9, 33, 15, "APEISAJ", 2, HorizontalAlignment.Right);
      form.Show(9, 49, 15, "APEXQTY", this.itemRec.Dekadika, HorizontalAlignment.Right);
      form.Show(9, 65, 15, "APEXAJ", 2, HorizontalAlignment.Right);

      form.Show(10, 17, 15, "YTDEISQTY", this.itemRec.Dekadika, HorizontalAlignment.Right);
      form.Show(10, 33, 15, "YTDEISAJ", 2, HorizontalAlignment.Right);
      form.Show(10, 49, 15, "YTDEXQTY", this.itemRec.Dekadika, HorizontalAlignment.Right);
      form.Show(10, 65, 15, "YTDEXAJ", 2, HorizontalAlignment.Right);

      // Each running total is the opening amount plus the year-to-date amount. For example,
      // ApEisQty 10 plus YtdEisQty 20 gives 30. These keys are written into itemRec before binding
      // so the Show fields can read them.
      this.itemRec["KATANOMI_PROOD_IQ"] = this.itemRec.ApEisQty + this.itemRec.YtdEisQty;
      this.itemRec["KATANOMI_PROOD_IV"] = this.itemRec.ApEisAj + this.itemRec.YtdEisAj;
      this.itemRec["KATANOMI_PROOD_OQ"] = this.itemRec.ApExQty + this.itemRec.YtdExQty;
      this.itemRec["KATANOMI_PROOD_OV"] = this.itemRec.ApExAj + this.itemRec.YtdExAj;

      form.Show(11, 17, 15, "KATANOMI_PROOD_IQ", this.itemRec.Dekadika, HorizontalAlignment.Right);
      form.Show(11, 33, 15, "KATANOMI_PROOD_IV", 2, HorizontalAlignment.Right);
      form.Show(11, 49, 15, "KATANOMI_PROOD_OQ", this.itemRec.Dekadika, HorizontalAlignment.Right);
      form.Show(11, 65, 15, "KATANOMI_PROOD_OV", 2, HorizontalAlignment.Right);

      form.Line(12, 1, 80);

      // Purchase side sums ApEis, VLian and VXondr. Sales side sums ApEx, CLian and CXondr. These
      // are the same groupings showDeiktes uses.
      decimal purch_qty = this.itemRec.ApEisQty + this.itemRec.VLianQty + this.itemRec.VXondrQty;
      decimal purch_total = this.itemRec.ApEisAj + this.itemRec.VLianAj + this.itemRec.VXondrAj;

      decimal sales_qty = this.itemRec.ApExQty + this.itemRec.CLianQty + this.itemRec.CXondrQty;
      decimal sales_total = this.itemRec.ApExAj + this.itemRec.CLianAj + this.itemRec.CXondrAj;

      // Averages are rounded to 2 places and stored as text. A zero quantity gives "Δ/Υ". For
      // example, 200 / 20 becomes "10.00".
      this.itemRec["KATANOMI_MEAN_PURCH"] = (purch_qty == decimal.Zero) ? "Δ/Υ" : Cv.ToString(QuarofenMath.Round(purch_total / purch_qty, 2), 2);
      this.itemRec["KATANOMI_MEAN_SALE"] = (sales_qty == decimal.Zero) ? "Δ/Υ" : Cv.ToString(QuarofenMath.Round(sales_total / sales_qty, 2), 2);

      form.Say(13, 1, "Μέση τιμή αγοράς");
      form.Show(13, 20, 15, "KATANOMI_MEAN_PURCH", -1, HorizontalAlignment.Right);
      form.Say(13, 40, "Μέση τιμή πώλησης");
      form.Show(13, 60, 15, "KATANOMI_MEAN_SALE", -1, HorizontalAlignment.Right);

      form.Bind(this.itemRec);
      form.CloseOnEscape = true;
      form.ShowDialog(this);
    }

    /// <summary>
    /// Renames the current item. CanChangeCode must allow it first, and its message is shown if
    /// not.
    /// </summary>
    private void changeCode()
    {
      string err_msg = string.Empty;
      if (!this.itemRec.CanChangeCode(ref err_msg))
      {
        Quest.Inform(err_msg, this);
        return;
      }

      string code = this.itemRec.Item;
      // Keeps asking until the user cancels, which leaves the code unchanged, or confirms a code
      // that is not used yet. Typing the current code again also counts as existing and is
      // refused.
      while (true)
      {
        if (!Quest.InputBox("Δώστε νέο κωδικό", ref code, 18, this))
          return;

        if (this.database.Items.RecExists(code))
        {
          Quest.Inform("Ο κωδικός \"" + code + "\" υπάρχει ήδη", this);
          continue;
        }

        if (Quest.Confirm("Θα αλλάξει ο κωδικός του είδους από \"" + this.itemRec.Item + "\" σε \"" + code + "\";\r\n\r\nΕίστε σίγουρος;", this))
          break;
      }

      // Runs only after explicit confirmation and uses the loop's last accepted code.
      this.itemRec.ChangeCode(code);
    }

    /// <summary>
    /// The code dialogs receive the item code and a read-only flag that is true only in Showing.
    /// </summary>
    private void showAltCodes()
    {
      ItemCodesForm form = new ItemCodesForm(this.database, this.itemRec.Item, this.state == ModelFormState.Showing);
      form.ShowDialog(this);
    }

    private void showLots()
    {
      ItemLotsForm form = new ItemLotsForm(this.database, this.itemRec.Item, this.state == ModelFormState.Showing);
      form.ShowDialog(this);
    }

    private void showSNs()
    {
      ItemSerialNumsForm form = new ItemSerialNumsForm(this.database, this.itemRec.Item, this.state == ModelFormState.Showing);
      form.ShowDialog(this);
    }

    /// <summary>
    /// Refuses with a message when the item has no usable dimension groups. Otherwise it maps each
    /// dimension record's colour, size, third code and balance into a row for ItemDimensionsForm.
    /// </summary>
    private void showDimensions()
    {
      if (!this.itemRec.SupportsDimensions)
      {
        Quest.Inform("Το είδος δεν υποστηρίζει διαστάσεις. Διορθώστε τα διαστασολόγια αν θέλετε", this);
        return;
      }

      var rows = new List<ItemDimensionsLinearData>();
      var list = this.database.ItemDimensions.LoadRecordsOfItem(this.itemRec.Item);
      foreach (ItemDimensionsRec rec in list)
      {
        var referenceData = new ItemDimensionsLinearData();
        referenceData.ColorCode = rec.DimColor;
        referenceData.SizeCode = rec.DimSize;
        referenceData.ThirdCode = rec.Dim3D;
        referenceData.Amount = rec.YpoloipoQty;

        rows.Add(referenceData);
      }

      var form = new ItemDimensionsForm(this.itemRec, rows, true);
      form.ShowDialog(this);
    }

    /// <summary>
    /// Opens the customer or supplier price list depending on for_customers. It is read-only in
    /// Showing.
    /// </summary>
    private void showPrices(bool for_customers)
    {
      // Αν δεν έχει οριστεί κωδικός είδους τότε δεν έχει νόημα να δείξεις λίστα τιμοκαταλόγου

      if (itemRec == null || itemRec.Item.Trim().Length == 0)
        return;

      ItemPersonForm form = new ItemPersonForm(true, for_customers, this.itemRec.Item, this.database, this.state == ModelFormState.Showing);
      form.ShowDialog(this);
    }

    /// <summary>
    /// Purchase or sales analysis report for this item and year. It follows the same select-output,
    /// zoom and execute sequence as showKartella.
    /// </summary>
    private void showTxnsAnalysis(bool isSales)
    {
      PersonsTxnsAnalysis report = new PersonsTxnsAnalysis(isSales, database);
      PersonsTxnsAnalysis.Criteria criteria = (PersonsTxnsAnalysis.Criteria)report.CreateCriteria();
      criteria.SetForSpecificItem(this.itemRec.Item, this.database.Year);

      EvriRio.Reports.Executor.Executor executor = new EvriRio.Reports.Executor.Executor(report, this.database.Environment, this.database.PresetCriteria, this);

      var outputData = executor.SelectOutput(true, null, null);
      if (outputData == null)
        return;

      executor.Zoom += EmLogic.ZoomRecord;

      executor.Execute(criteria, outputData);
    }

    //-----------------
    // Menu
    //-----------------

    protected override void getPopupMenuItems(Menu.MenuItemCollection items)
    {
      // License-gated entries are built as MenuItem objects so their Enabled flag can be set. The
      // tab-separated key texts are only labels, and the keys themselves are handled in
      // ProcessCmdKey. These menu handlers do not repeat the state checks the hotkeys apply.
      MenuItem lotsItem = new MenuItem("Παρτίδες\tAlt+L", delegate(object o, EventArgs a)
      {
        this.showLots();
      });

      MenuItem snsItem = new MenuItem("Σειριακοί αριθμοί\tAlt+N", delegate(object o, EventArgs a)
      {
        this.showSNs();
      });

      MenuItem altCodesItem = new MenuItem("Εναλλακτικοί κωδικοί\tAlt+E", delegate(object o, EventArgs a)
      {
        // This handler checks the license again, even though the item is also disabled without it.
        if (this.database.Environment.License.Special_ItemCodes)
          this.showAltCodes();
      });

      MenuItem dimsItem = new MenuItem("Υπόλοιπα ανά διαστάσεις\tAlt+M", delegate(object o, EventArgs a)
      {
        this.showDimensions();
      });

      MenuItem ypoloipaPerStorageItem = new MenuItem("Υπόλοιπα ανά χώρο\tAlt+X", delegate(object o, EventArgs a)
      {
        this.showYpoloipaPerStorage();
      });

      lotsItem.Enabled = this.database.Environment.License.Special_ItemLots;
      snsItem.Enabled = this.database.Environment.License.Special_ItemSerialNumbers;
      altCodesItem.Enabled = this.database.Environment.License.Special_ItemCodes;
      dimsItem.Enabled = this.database.Environment.License.Special_ItemDimensions;
      ypoloipaPerStorageItem.Enabled = this.database.Environment.License.Special_ManyWarehouses;

      items.Add("Επιπλέον στοιχεία\tF5", delegate(object o, EventArgs a)
      {
        this.showExtra();
      });

      items.Add("Τιμοκατάλογος πελατών", delegate(object o, EventArgs a)
      {
        this.showPrices(true);
      });
      
      items.Add("Τιμοκατάλογος προμηθευτών", delegate(object o, EventArgs a)
      {
        this.showPrices(false);
      });

      items.Add(altCodesItem);
      items.Add(lotsItem);
      items.Add(snsItem);

      items.Add("Αλλαγή κωδικού\tShift+F2", delegate(object o, EventArgs a)
      {
        this.changeCode();
      });

      items.Add("-");

      // Copy and paste go through the system clipboard, so a record copied in one item form can be
      // pasted into another.
      items.Add("Αντιγραφή", delegate(object o, EventArgs a)
      {
        this.copyRec();
      });

      items.Add("Επικόλληση", delegate(object o, EventArgs a)
      {
        this.pasteRec();
      });

      items.Add("-");

      items.Add("Κατανομή\tAlt+K", delegate(object o, EventArgs a)
      {
        this.showKatanomh();
      });

      items.Add("Σχόλια\tAlt+S", delegate(object o, EventArgs a)
      {
        this.showSxolia();
      });

      items.Add("Ιστορικό\tAlt+I", delegate(object o, EventArgs a)
      {
        this.showIstoriko();
      });

      items.Add("Δείκτες\tAlt+D", delegate(object o, EventArgs a)
      {
        this.showDeiktes();
      });

      items.Add("Υπόλοιπα ανά περίοδο\tAlt+P", delegate(object o, EventArgs a)
      {
        this.showYpoloipa();
      });

      items.Add(ypoloipaPerStorageItem);

      items.Add(dimsItem);

      items.Add("-");

      items.Add("Καρτέλλα\tAlt+T", delegate(object o, EventArgs a)
      {
        this.showKartella();
      });

      items.Add("Ανάλυση αγορών", delegate(object o, EventArgs a)
      {
        this.showTxnsAnalysis(false);
      });

      items.Add("Ανάλυση πωλήσεων", delegate(object o, EventArgs a)
      {
        this.showTxnsAnalysis(true);
      });

      items.Add("-");

      items.Add("Διορθωση συνολικού κόστους fifo\tAlt+F", delegate(object o, EventArgs a)
      {
        this.showTotalFifoCost();
      });
    }

    //----------------------
    //--- Copy / Paste record to clipboard
    //----------------------

    private void copyRec()
    {
      // Stores a detached ModelBase copy under both ModelBase and IModel. The same values are also
      // stored as one tab-separated text line in three text formats for other programs.
      DataObject o = new DataObject();

      ModelBase copy = new ModelBase();
      copy.CopyFrom(this.itemRec);
      o.SetData(typeof(ModelBase), copy);
      o.SetData(typeof(IModel), copy);

      StringBuilder sb = new StringBuilder();
      foreach (string propName in copy.GetPropertiesNames())
        sb.Append(Cv.ToString(this.itemRec[propName]) + "\t");

      // Removes the trailing tab. For example, values A and B give "A\tB". An empty property list
      // gives an empty string.
      if (sb.Length > 0)
        sb.Length -= 1;

      o.SetData(DataFormats.StringFormat, sb.ToString());
      o.SetData(DataFormats.UnicodeText, sb.ToString());
      o.SetData(DataFormats.Text, sb.ToString());

      Clipboard.SetDataObject(o);
    }

    /// <summary>
    /// Pasting only works while inserting or editing, and only when the clipboard holds a
    /// ModelBase, as copyRec produces.
    /// </summary>
    private void pasteRec()
    {
      if (this.state != ModelFormState.Inserting &&
          this.state != ModelFormState.Editing)
        return;

      IDataObject o = Clipboard.GetDataObject();
      if (o == null)
        return;

      if (o.GetDataPresent(typeof(ModelBase)))
      {
        ModelBase m = (ModelBase)o.GetData(typeof(ModelBase));

        string[] props = new string[] { "ITEM2", "CLASS", "APXVROS", "DESCRIP", "DESCRIP2",
                                        "CATEGORY", "BLOCKED", "SUGG_COST", "BARCODE", "WEB_URL", "COMMON_CODE",
                                        "DASM_CLASS", "BLANK_CODE", "DIM_COLOR_GROUP", "DIM_SIZE_GROUP", "DIM_3D_GROUP",
                                        "PRICE", "PRICE2", "PRICE3", "PRICE4", "PRICE5", 
                                        "LEVEL2", "LEVEL3", "LEVEL4", "LEVEL5",
                                        "DISCRATE", "DISCRATE2", "PROM", "EPIBAR_PERCENTAGE",
                                        "UNITMS", "CODE", "ORDERPT", "ORDERQTY", "SUPPLIER", "GLLINKAG", "GLLINKPV", "DECNUM", "TAXCODE", "TAXCOD2",
                                        "ITEM_TYPE", "WEIGHT", "VOLUME", "PHYSICAL_DIMENSIONS", "DETAILED_DESCRIPTION", "PACKAGE",
                                        "SHELF", "PAGENO", "NOTES", "INITQTY", "SKK_XONDR", "SKK_LIAN" };

        // The item code is taken from the clipboard only when inserting with an empty code, so an
        // existing record's key is never overwritten.
        if (state == ModelFormState.Inserting &&
            itemRec.Item.Length == 0)
          this.itemRec["ITEM"] = m["ITEM"];

        // Values are assigned directly, so field validators such as the barcode or supplier checks
        // do not run on pasted data. Description keys are rebuilt below from the new codes.
        foreach (string propName in props)
          this.itemRec[propName] = m[propName];

        this.itemRec["CLASS-DESCR"] = this.database.Artabl.ItemClasses.GetDescription(this.itemRec.Class);
        this.itemRec["TAXCODE-DESCR"] = this.database.Artabl.FpaCategories.GetDescription("0" + this.itemRec.TaxCode1);
        this.itemRec["TAXCOD2-DESCR"] = this.database.Artabl.FpaCategories.GetDescription("0" + this.itemRec.TaxCode2);
        this.itemRec["UNITMS-DESCR"] = this.database.Artabl.MeasurementUnits.GetDescription(this.itemRec.UnitMeasurement);
        this.itemRec["CATEGORY-DESCR"] = this.database.Artabl.ItemCategories.GetDescription(this.itemRec.Category);
        this.itemRec["SKK_XONDR-DESCR"] = this.database.Artabl.SyntelestesKatharouKerdous.GetDescription(this.itemRec.SyntKathKerdXondr);
        this.itemRec["SKK_LIAN-DESCR"] = this.database.Artabl.SyntelestesKatharouKerdous.GetDescription(this.itemRec.SyntKathKerdLian);

        VendorRec vendor = null;
        if (this.itemRec.Supplier.Length > 0)
          vendor = this.database.Vendors.LoadRec(this.itemRec.Supplier);

        this.itemRec["SUPPLIER-NAME"] = vendor == null ? string.Empty : vendor.Company;
        // Only REM-SALE is recomputed after paste, because the price may have changed. The other
        // REM keys keep their earlier values.
        this.itemRec["REM-SALE"] = this.itemRec.YpoloipoQty * this.itemRec.Price;
      }
    }

    /// <summary>
    /// Resets the record and fills the company's default tax codes, class, category, unit and
    /// ledger links. The type is set to Normal, Blocked to "O" and MaxDiscount to 99. The display
    /// keys are then rebuilt so the labels match the defaults.
    /// </summary>
    protected override void onClearRec()
    {
      this.itemRec.Clear();

      this.itemRec.ItemType = ItemType.Normal;
      this.itemRec.Blocked = "O";

      this.itemRec.TaxCode1 = this.database.CompanySettings.ItemsDefaultTaxCode1;
      this.itemRec.TaxCode2 = this.database.CompanySettings.ItemsDefaultTaxCode2;
      this.itemRec.Class = this.database.CompanySettings.ItemsDefaultClass;
      this.itemRec.Category = this.database.CompanySettings.ItemsDefaultCategory;
      this.itemRec.UnitMeasurement = this.database.CompanySettings.ItemsDefaultUnitMs;
      this.itemRec.GlLinkAgores = this.database.CompanySettings.ItemsDefaultGlLinkAg;
      this.itemRec.GlLinkPolhseis = this.database.CompanySettings.ItemsDefaultGlLinkPv;
      this.itemRec.MaxDiscount = 99;

      this.itemRec["CLASS-DESCR"] = this.database.Artabl.ItemClasses.GetDescription(this.itemRec.Class);
      this.itemRec["TAXCODE-DESCR"] = this.database.Artabl.FpaCategories.GetDescription("0" + this.itemRec.TaxCode1);
      this.itemRec["TAXCOD2-DESCR"] = this.database.Artabl.FpaCategories.GetDescription("0" + this.itemRec.TaxCode2);
      this.itemRec["UNITMS-DESCR"] = this.database.Artabl.MeasurementUnits.GetDescription(this.itemRec.UnitMeasurement);
      this.itemRec["CATEGORY-DESCR"] = this.database.Artabl.ItemCategories.GetDescription(this.itemRec.Category);
      this.itemRec["SKK_XONDR-DESCR"] = this.database.Artabl.SyntelestesKatharouKerdous.GetDescription(this.itemRec.SyntKathKerdXondr);
      this.itemRec["SKK_LIAN-DESCR"] = this.database.Artabl.SyntelestesKatharouKerdous.GetDescription(this.itemRec.SyntKathKerdLian);
      
      // The REM and blank-description keys are reset explicitly because they are not columns and
      // are filled only in onLoadRec or by handlers.
      this.itemRec["SUPPLIER-NAME"] = string.Empty;
      this.itemRec["REM-QTY"] = 0;
      this.itemRec["REM-PURCH"] = 0;
      this.itemRec["REM-SALE"] = 0;
      this.itemRec["REM-ORDERED"] = 0;

      this.itemRec["BLANK_DESCR"] = string.Empty;

      if (this.commentsButton != null)
        this.commentsButton.SetIcon(ButtonIcon.Pencil);
    }

    /// <summary>
    /// Loads the record by key and then rebuilds every display key from the loaded codes. Without
    /// this the labels would still show the previous record's text.
    /// </summary>
    protected override void onLoadRec(PrimaryKey idValues)
    {
      this.itemRec.LoadRec(idValues);

      this.itemRec["CLASS-DESCR"] = this.database.Artabl.ItemClasses.GetDescription(this.itemRec.Class);
      this.itemRec["TAXCODE-DESCR"] = this.database.Artabl.FpaCategories.GetDescription("0" + this.itemRec.TaxCode1);
      this.itemRec["TAXCOD2-DESCR"] = this.database.Artabl.FpaCategories.GetDescription("0" + this.itemRec.TaxCode2);
      this.itemRec["UNITMS-DESCR"] = this.database.Artabl.MeasurementUnits.GetDescription(this.itemRec.UnitMeasurement);
      this.itemRec["CATEGORY-DESCR"] = this.database.Artabl.ItemCategories.GetDescription(this.itemRec.Category);
      this.itemRec["SKK_XONDR-DESCR"] = this.database.Artabl.SyntelestesKatharouKerdous.GetDescription(this.itemRec.SyntKathKerdXondr);
      this.itemRec["SKK_LIAN-DESCR"] = this.database.Artabl.SyntelestesKatharouKerdous.GetDescription(this.itemRec.SyntKathKerdLian);

      this.itemRec["SUPPLIER-NAME"] = string.Empty;
      // The supplier name stays empty when there is no supplier code or the vendor is not found.
      if (this.itemRec.Supplier.Length > 0)
      {
        VendorRec vendor = this.database.Vendors.LoadRec(this.itemRec.Supplier);
        if (vendor != null)
          this.itemRec["SUPPLIER-NAME"] = vendor.Company;
      }

      // For example, a balance of 10 with VOrderQty 5 and COrderQty 3 gives REM-ORDERED 12.
      // REM-PURCH and REM-SALE value the balance at Cost and at Price.
      this.itemRec["REM-QTY"] = this.itemRec.YpoloipoQty;
      this.itemRec["REM-PURCH"] = this.itemRec.YpoloipoQty * this.itemRec.Cost;
      this.itemRec["REM-SALE"] = this.itemRec.YpoloipoQty * this.itemRec.Price;
      this.itemRec["REM-ORDERED"] = this.itemRec.YpoloipoQty + this.itemRec.VOrderQty - this.itemRec.COrderQty;

      this.itemRec["BLANK_DESCR"] = string.Empty;
      // The blank item's description is looked up by BlankCode so the extra-details dialog shows
      // it.
      if (this.itemRec.BlankCode.Length > 0)
      {
        ItemRec blankItem = this.database.Items.LoadRec(this.itemRec.BlankCode);
        if (blankItem != null)
          this.itemRec["BLANK_DESCR"] = blankItem.Descrip;
      }

      if (this.commentsButton != null)
        this.commentsButton.SetIcon(this.itemRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
    }

    /// <summary>
    /// The license expiry check sits inside the transaction's try block, so an expired license
    /// rolls back and throws before any insert runs.
    /// </summary>
    protected override void onInsertRec()
    {
      database.Driver.BeginTransaction();
      try
      {
        if (DateTime.Today > database.Environment.License.Expires)
          throw new Exception("Η Άδεια Χρήσης επιτρέπει εγγραφές έως τις " + Cv.ToString(database.Environment.License.Expires));

        this.itemRec.Insert();
        database.Driver.CommitTransaction();
      }
      catch (Exception ex)
      {
        database.Driver.RollbackTransaction();
        throw ex;
      }
    }

    /// <summary>
    /// Update inside a transaction. Any exception rolls back and is rethrown to the caller.
    /// </summary>
    protected override void onUpdateRec()
    {
      database.Driver.BeginTransaction();
      try
      {
        this.itemRec.Update();
        database.Driver.CommitTransaction();
      }
      catch (Exception ex)
      {
        database.Driver.RollbackTransaction();
        throw ex;
      }
    }

    /// <summary>
    /// Delete inside a transaction, rolled back and rethrown on failure like insert and update.
    /// </summary>
    protected override void onDeleteRec()
    {
      database.Driver.BeginTransaction();
      try
      {
        this.itemRec.Delete();
        database.Driver.CommitTransaction();
      }
      catch (Exception ex)
      {
        database.Driver.RollbackTransaction();
        throw ex;
      }
    }

    /// <summary>
    /// Places only the static labels on a 26x100 grid. The editable or read-only fields are added
    /// at matching coordinates by onDoRecordGets or onDoRecordShows.
    /// </summary>
    protected override void onDrawScreen()
    {
      this.SetSize(26, 100);

      this.Say(1, 1, "Κωδικός");
      this.Say(2, 1, "Περιγραφή");
      this.Say(3, 1, "Κατηγ. ΦΠΑ 1");
      this.Say(4, 1, "Κατηγ. ΦΠΑ 2");
      this.Say(5, 1, "Ομάδα είδους");
      this.Say(6, 1, "Κατηγορία");
      this.Say(7, 1, "Μονάδα μέτρησης");
      this.Say(8, 1, "Δεκαδικά ποσοτ.");
      this.Say(8, 21, "(0-3)");

      this.Say(1, 63, "Τύπος είδους");
      this.Say(2, 63, "Bar Code");
      this.Say(3, 63, "Κωδ. Ομαδοποίησης");
      this.Say(4, 63, "Κωδ. Intrastat");
      this.Say(5, 63, "Δασμ/κή κλάση");
      this.Say(6, 63, "Ράφι αποθήκευσης");
      this.Say(7, 63, "Σελίδα καταλόγου");
      this.Say(8, 63, "Μπλοκαρισμένο");
      this.Say(8, 83, "(N/O)");

      this.Line(9, 1, 100);

      this.Say(10, 1, "Προμηθευτής");
      this.Say(11, 1, "Κωδικός 2");
      this.Say(12, 1, "Ξένη περιγραφή");
      this.Say(13, 1, "Λογιστ. Αγορές");
      this.Say(13, 35, "Πωλήσεις");
      this.Say(14, 1, "Σ.Καθ.Κερδ.Χονδρ");
      this.Say(15, 1, "Σ.Καθ.Κερδ.Λιαν");
      this.Say(16, 1, "Ιστοσελίδα");
      this.Say(10, 63, "Προτειν. ποσ/τα");
      this.Say(11, 63, "Προτειν. κοστος");
      this.Say(12, 63, "Παραγγ. όριο");
      this.Say(13, 63, "Παραγγ. ποσ/τα");

      this.Line(17, 1, 100);

      this.Say(18, 1, "Τιμές πώλησης");
      this.Say(18, 16, "1");
      this.Say(18, 33, "2");
      this.Say(18, 50, "3");
      this.Say(18, 67, "4");
      this.Say(18, 84, "5");
      this.Say(19, 1, "Επίπεδα");
      this.Say(20, 1, "Λιανική (Μ)");
      this.Say(20, 35, "Εκπτωση 1 %");
      this.Say(20, 69, "Προμήθεια %");
      this.Say(21, 1, "Internet (M)");
      this.Say(21, 35, "Εκπτωση 2 %");
      this.Say(21, 69, "Επιβάρυνση %");

      this.Line(23, 1, 100);

      this.Say(24, 18, "Ποσότητα");
      this.Say(24, 37, "Αξία αγοράς (Τελ)");
      this.Say(24, 56, "Αξία πώλησης (Τ.1)");
      this.Say(24, 75, "Μετά παραγγ/λιών");
      this.Say(25, 1, "Υπόλοιπο");
    }

    /// <summary>
    /// Creates the editable layout and wires each field to its validator. ITEM can only be edited
    /// while inserting, and the comments and web buttons are created again here.
    /// </summary>
    protected override void onDoRecordGets(ModelFormState state)
    {
      this.Get(1, 18, 18, "ITEM", this.codeHandler).AllowEdit = state == ModelFormState.Inserting;
      commentsButton = this.Button(1, 38, 3, string.Empty, false, this.commentsButtonHandler);
      commentsButton.TabStop = false;
      // The icon reflects whether Notes is non-empty at the time of drawing. showSxolia updates it
      // after edits.
      commentsButton.SetIcon(itemRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);

      this.PopupMenuButton(1, 42, 12, "Επιλογές");

      this.Get(2, 18, 35, "DESCRIP");
      this.Get(3, 18, 1, "TAXCODE", this.taxCodeHandler);
      this.Get(4, 18, 1, "TAXCOD2", this.taxCod2Handler);
      this.Get(5, 18, 4, "CLASS", this.classHandler);
      this.Get(6, 18, 4, "CATEGORY", this.categoryHandler);
      this.Get(7, 18, 4, "UNITMS", this.unitMsHandler);
      this.Get(8, 18, 1, "DECNUM");

      this.Show(3, 24, 25, "TAXCODE-DESCR");
      this.Show(4, 24, 25, "TAXCOD2-DESCR");
      this.Show(5, 24, 25, "CLASS-DESCR");
      this.Show(6, 24, 25, "CATEGORY-DESCR");
      this.Show(7, 24, 25, "UNITMS-DESCR");

      this.Select(1, 80, "ITEM_TYPE", typeof(ItemType));
      this.Get(2, 80, 18, "BARCODE", this.barCodeValidator);
      this.Get(3, 80, 18, "COMMON_CODE", this.commonCodeValidator);
      this.Get(4, 80, 15, "INTRASTAT_CODE");
      this.Get(5, 80, 15, "DASM_CLASS");
      this.Get(6, 80, 12, "SHELF");
      this.Get(7, 80, 4, "PAGENO", -1, HorizontalAlignment.Right);
      this.Get(8, 80, 1, "BLOCKED");

      // The code and name fields each have a handler that fills the other, so the user may type
      // either one.
      this.Get(10, 18, 10, "SUPPLIER", this.supplierHandler);
      this.Get(10, 30, 30, "SUPPLIER-NAME", this.supplierNameHandler);
      this.Get(11, 18, 18, "ITEM2");
      this.Get(12, 18, 35, "DESCRIP2");
      this.Get(13, 18, 15, "GLLINKAG");
      this.Get(13, 45, 15, "GLLINKPV");

      this.Get(14, 18, 4, "SKK_XONDR", this.skkxondr_Handler);
      this.Get(15, 18, 4, "SKK_LIAN", this.skklian_Handler);

      this.Show(14, 24, 25, "SKK_XONDR-DESCR");
      this.Show(15, 24, 25, "SKK_LIAN-DESCR");

      this.Get(16, 18, 37, "WEB_URL");
      webSiteButton = this.Button(16, 57, 3, string.Empty, false, urlButtonHandler);
      webSiteButton.SetIcon(ButtonIcon.Popup);

      this.Get(10, 80, 15, "INITQTY", -1, HorizontalAlignment.Right);
      this.Get(11, 80, 15, "SUGG_COST", -1, HorizontalAlignment.Right);
      this.Get(12, 80, 15, "ORDERPT", -1, HorizontalAlignment.Right);
      this.Get(13, 80, 15, "ORDERQTY", -1, HorizontalAlignment.Right);

      this.Get(18, 18, 12, "PRICE", this.database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right);
      this.Get(18, 35, 12, "PRICE2", this.database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right);
      this.Get(18, 52, 12, "PRICE3", this.database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right);
      this.Get(18, 69, 12, "PRICE4", this.database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right);
      this.Get(18, 86, 12, "PRICE5", this.database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right);
      this.Get(19, 35, 12, "LEVEL2", -1, HorizontalAlignment.Right);
      this.Get(19, 52, 12, "LEVEL3", -1, HorizontalAlignment.Right);
      this.Get(19, 69, 12, "LEVEL4", -1, HorizontalAlignment.Right);
      this.Get(19, 86, 12, "LEVEL5", -1, HorizontalAlignment.Right);
      this.Get(20, 18, 12, "RETAIL_PRICE", this.database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right);
      this.Get(21, 18, 12, "INTERNET_PRICE", this.database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right);
      this.Get(20, 52, 6, "DISCRATE", 2, HorizontalAlignment.Right);
      this.Get(21, 52, 6, "DISCRATE2", 2, HorizontalAlignment.Right);
      this.Get(20, 86, 6, "PROM", 2, HorizontalAlignment.Right);
      this.Get(21, 86, 6, "EPIBAR_PERCENTAGE", 2, HorizontalAlignment.Right);

      // The balance row is display-only even in edit mode. It shows the REM keys computed in
      // onLoadRec or onClearRec.
      this.Show(25, 18, 15, "REM-QTY", this.itemRec.Dekadika, HorizontalAlignment.Right);
      this.Show(25, 37, 15, "REM-PURCH", 2, HorizontalAlignment.Right);
      this.Show(25, 56, 15, "REM-SALE", 2, HorizontalAlignment.Right);
      this.Show(25, 75, 15, "REM-ORDERED", this.itemRec.Dekadika, HorizontalAlignment.Right);
    }

    /// <summary>
    /// Read-only mirror of onDoRecordGets, with the same positions and the same two buttons. The
    /// ITEM_TYPE dropdown is disabled so the type cannot change in Showing state.
    /// </summary>
    protected override void onDoRecordShows()
    {
      this.Show(1, 18, 18, "ITEM");
      commentsButton = this.Button(1, 38, 3, string.Empty, false, this.commentsButtonHandler);
      commentsButton.TabStop = false;
      commentsButton.SetIcon(itemRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);

      this.PopupMenuButton(1, 42, 12, "Επιλογές");

      this.Show(2, 18, 35, "DESCRIP");
      this.Show(3, 18, 1, "TAXCODE");
      this.Show(4, 18, 1, "TAXCOD2");
      this.Show(5, 18, 4, "CLASS");
      this.Show(6, 18, 4, "CATEGORY");
      this.Show(7, 18, 4, "UNITMS");
      this.Show(8, 18, 1, "DECNUM");

      this.Show(3, 24, 25, "TAXCODE-DESCR");
      this.Show(4, 24, 25, "TAXCOD2-DESCR");
      this.Show(5, 24, 25, "CLASS-DESCR");
      this.Show(6, 24, 25, "CATEGORY-DESCR");
      this.Show(7, 24, 25, "UNITMS-DESCR");

      this.Select(1, 80, "ITEM_TYPE", typeof(ItemType)).Enabled = false;
      this.Show(2, 80, 18, "BARCODE");
      this.Show(3, 80, 18, "COMMON_CODE");
      this.Show(4, 80, 15, "INTRASTAT_CODE");
      this.Show(5, 80, 15, "DASM_CLASS");
      this.Show(6, 80, 12, "SHELF");
      this.Show(7, 80, 4, "PAGENO", -1, HorizontalAlignment.Right);
      this.Show(8, 80, 1, "BLOCKED");

      this.Show(10, 18, 10, "SUPPLIER");
      this.Show(10, 30, 30, "SUPPLIER-NAME");
      this.Show(11, 18, 18, "ITEM2");
      this.Show(12, 18, 35, "DESCRIP2");
      this.Show(13, 18, 15, "GLLINKAG");
      this.Show(13, 45, 15, "GLLINKPV");
      this.Show(14, 18, 4, "SKK_XONDR");
      this.Show(15, 18, 4, "SKK_LIAN");
      this.Show(14, 24, 25, "SKK_XONDR-DESCR");
      this.Show(15, 24, 25, "SKK_LIAN-DESCR");
      this.Show(16, 18, 37, "WEB_URL");
      webSiteButton = this.Button(16, 57, 3, string.Empty, false, urlButtonHandler);
      webSiteButton.SetIcon(ButtonIcon.Popup);

      this.Show(10, 80, 15, "INITQTY", -1, HorizontalAlignment.Right);
      this.Show(11, 80, 15, "SUGG_COST", -1, HorizontalAlignment.Right);
      this.Show(12, 80, 15, "ORDERPT", -1, HorizontalAlignment.Right);
      this.Show(13, 80, 15, "ORDERQTY", -1, HorizontalAlignment.Right);

      this.Show(18, 18, 12, "PRICE", this.database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right);
      this.Show(18, 35, 12, "PRICE2", this.database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right);
      this.Show(18, 52, 12, "PRICE3", this.database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right);
      this.Show(18, 69, 12, "PRICE4", this.database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right);
      this.Show(18, 86, 12, "PRICE5", this.database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right);
      this.Show(19, 35, 12, "LEVEL2", this.itemRec.Dekadika, HorizontalAlignment.Right);
      this.Show(19, 52, 12, "LEVEL3", this.itemRec.Dekadika, HorizontalAlignment.Right);
      this.Show(19, 69, 12, "LEVEL4", this.itemRec.Dekadika, HorizontalAlignment.Right);
      this.Show(19, 86, 12, "LEVEL5", this.itemRec.Dekadika, HorizontalAlignment.Right);
      this.Show(20, 18, 12, "RETAIL_PRICE", this.database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right);
      this.Show(21, 18, 12, "INTERNET_PRICE", this.database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right);
      this.Show(20, 52, 6, "DISCRATE", 2, HorizontalAlignment.Right);
      this.Show(21, 52, 6, "DISCRATE2", 2, HorizontalAlignment.Right);
      this.Show(20, 86, 6, "PROM", 2, HorizontalAlignment.Right);
      this.Show(21, 86, 6, "EPIBAR_PERCENTAGE", 2, HorizontalAlignment.Right);

      this.Show(25, 18, 15, "REM-QTY", this.itemRec.Dekadika, HorizontalAlignment.Right);
      this.Show(25, 37, 15, "REM-PURCH", 2, HorizontalAlignment.Right);
      this.Show(25, 56, 15, "REM-SALE", 2, HorizontalAlignment.Right);
      this.Show(25, 75, 15, "REM-ORDERED", this.itemRec.Dekadika, HorizontalAlignment.Right);
    }

    /// <summary>
    /// Shows TOTALCOSTFIFO bound to itemRec. It is editable while inserting or editing and plain
    /// text in Showing or DeleteViewing. In any other state the dialog has only its label.
    /// </summary>
    private void showTotalFifoCost()
    {
      QuarofenForm form = new QuarofenForm();

      form.SetSize(5, 45);
      form.Text = "Συνολικό κόστος Fifo";

      form.Say(1, 3, "Συνολικό κόστος Fifo");

      if (this.state == ModelFormState.Inserting || this.state == ModelFormState.Editing)
      {
        form.Get(1, 26, 10, "TOTALCOSTFIFO");
      }
      else if (this.state == ModelFormState.Showing || this.state == ModelFormState.DeleteViewing)
      {
        // In read-only states the value is placed as static text from TotalCostFifo.ToString(), so
        // the binding cannot change it.
        form.Say(1, 26, itemRec.TotalCostFifo.ToString());
      }

      form.Bind(this.itemRec);
      form.ShowDialog(this);
    }
  }
}
