/*
 * Edits bridge parameters that map codes from the EM lookup lists to this program's document types
 * or categories, for either incomes or expenses. OnShown loads the EM lists and builds the grid,
 * adding a CONDITION column only in category mode. It then copies the matching BridgeParams rows
 * into plain models under "Lines". Validators on the two code columns fill in the paired
 * description fields. onCommit deletes the rows for the same ESO_EXO and PIN_CODE pair and inserts
 * one new record per grid line, all in one transaction.
 */
using System;
using System.Windows.Forms;

namespace Sx
{
  public class BridgeParamsForm : EvriRio.QuarofenForm
  {
    SxDatabase database;
    bool is_expenses;
    bool is_invcodes;
    EvriRio.ModelList emInvCodes;
    EvriRio.ModelList emItemsCategories;
    EvriRio.QuarofenGrid grid;
    EvriRio.IModel formModel = new EvriRio.ModelBase();
    EvriRio.QuarofenGridColumnCollection columns = new EvriRio.QuarofenGridColumnCollection();

    public BridgeParamsForm(SxDatabase database, bool is_expenses, bool is_invcodes)
    {
      this.database = database;
      this.is_expenses = is_expenses;
      this.is_invcodes = is_invcodes;
    }

    protected override void OnShown(EventArgs e)
    {
      // Invoice-code mode uses the AGR list for expenses and the PVL list for incomes; the CAT
      // list is loaded in both modes and is used in category mode.
      emInvCodes = SxLogic.LoadEmArtablPin(database, is_expenses ? "AGR" : "PVL");
      emItemsCategories = SxLogic.LoadEmArtablPin(database, "CAT");

      Text = "Παράμετροι Γέφυρας " + (is_invcodes ? "Παραστατικών" : "Κατηγοριών") + " " + (is_expenses ? "Εξόδων" : "Εσόδων");
      // NOTE: All fields CAPITAL!
      columns.Add(new EvriRio.QuarofenGridColumn("EM_CODE", "Κωδ", 4, validEmCode));
      columns.Add(new EvriRio.QuarofenGridColumn("EM_DESCR", "Περιγραφή", 25));
      columns.Add(new EvriRio.QuarofenGridColumn("SX_CODE", "Κωδ", 4, validSxCode));
      columns.Add(new EvriRio.QuarofenGridColumn("SX_DESCR", "Περιγραφή", 25));
      if (!is_invcodes)
        columns.Add(new EvriRio.QuarofenGridColumn("CONDITION", "Παραστατικά", 20, validCondition));
      grid = Grid(1, 1, 25, 100, "Lines", columns, database.BridgeParams);
      grid.ReadWrite = true;
      grid.BeforeEdit += grid_BeforeEdit;
      
      // NOTE: Διάβασμα παραμέτρων.
      string filter = "ESO_EXO = '" + (is_expenses ? "EXO" : "ESO") + "'";
      filter += " AND PIN_CODE = '" + (is_invcodes ? "INV" : "CAT") + "'";
      EvriRio.ModelList bridgeParams = database.BridgeParams.LoadMany(filter);

      EvriRio.ModelList gridLines = new EvriRio.ModelList();
      // Rows are copied into plain models, so editing never touches the loaded records; onCommit
      // creates fresh records instead.
      foreach (SxBridgeParamsRec rec in bridgeParams)
      {
        EvriRio.IModel line = new EvriRio.ModelBase();
        line["EM_CODE"] = rec.EmCode;
        line["EM_DESCR"] = rec.EmDescr;
        line["SX_CODE"] = rec.SxCode;
        line["SX_DESCR"] = rec.SxDescr;
        // CONDITION is also copied in invoice-code mode, where it has no column, and is saved back
        // unchanged.
        line["CONDITION"] = rec.Condition;
        gridLines.Add(line);
      }
      formModel = new EvriRio.ModelBase();
      formModel["Lines"] = gridLines;
      ValidateEscape = true;
      Bind(formModel);
    }

    private bool grid_BeforeEdit(EvriRio.QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, Form ownerForm)
    {
      // Only columns 0, 2 and 4 (EM_CODE, SX_CODE, CONDITION) can be edited; the description
      // columns are filled by validEmCode and validSxCode.
      return grid.CurrentColNo == 0 || grid.CurrentColNo == 2 || grid.CurrentColNo == 4;
    }

    private bool validEmCode(EvriRio.QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      EvriRio.IModel model = boundObj as EvriRio.IModel;
      // The list searched depends on the mode, and the description is written to the row only
      // after a code is confirmed.
      EvriRio.ModelList em = is_invcodes ? emInvCodes : emItemsCategories;
      string descr = EvriRio.Cv.ToString(model["EM_DESCR"]);
      if (!validateEmParam(em, ref text, ref descr))
        return false;
      model["EM_DESCR"] = descr;
      return true;
    }

    private bool validSxCode(EvriRio.QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      EvriRio.IModel model = boundObj as EvriRio.IModel;
      EvriRio.SubTable tabl = is_invcodes ? ((is_expenses ? database.Sxtabl.ExpenseTypes : database.Sxtabl.RevenueTypes))
        : (is_expenses ? database.Sxtabl.ExpenseCategories : database.Sxtabl.RevenueCategories);
      // The typed text is passed to the lookup; a null result rejects the entry, otherwise both
      // code and description come from the chosen row.
      SxtablRec selected = (SxtablRec)tabl.UserLookup(text, this);
      if (selected == null)
        return false;
      model["SX_CODE"] = selected.PaCode;
      model["SX_DESCR"] = selected.PaDescr;
      text = selected.PaCode;
      return true;
    }

    private bool validCondition(EvriRio.QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      if (text == "?")
      {
        EvriRio.Quest.Inform("Δώστε επιτρεπόμενα παραστατικά, πχ. \"01-05,09,12\"\r\nΑφήστε το πεδίο κενό για όλα τα παραστατικά", this);
        SxtablRec selected = (SxtablRec)(is_expenses ? database.Sxtabl.ExpenseTypes : database.Sxtabl.RevenueTypes).UserLookup(string.Empty, this);
        // Returns true in every case, and if the lookup is cancelled the typed text is kept.
        if (selected != null)
          text = selected.PaCode;
      }
      return true;
    }

    protected override void onCommit()
    {
      database.Driver.BeginTransaction();
      try
      {
        // NOTE: Διαγραφή παραμέτρων.
        string filter = "ESO_EXO = '" + (is_expenses ? "EXO" : "ESO") + "'";
        filter += " AND PIN_CODE = '" + (is_invcodes ? "INV" : "CAT") + "'";
        // Deleting before inserting means that a line removed from the grid also disappears from
        // the table.
        database.BridgeParams.MassDelete(filter);
        // NOTE: Εγγραφή πινακίου.
        foreach (EvriRio.IModel line in formModel.RelatedModelList("Lines"))
        {
          SxBridgeParamsRec rec = (SxBridgeParamsRec)database.BridgeParams.Create();
          rec.EsoExo = is_expenses ? "EXO" : "ESO";
          rec.PinCode = is_invcodes ? "INV" : "CAT";
          rec.EmCode = EvriRio.Cv.ToString(line["EM_CODE"]);
          rec.EmDescr = EvriRio.Cv.ToString(line["EM_DESCR"]);
          rec.SxCode = EvriRio.Cv.ToString(line["SX_CODE"]);
          rec.SxDescr = EvriRio.Cv.ToString(line["SX_DESCR"]);
          rec.Condition = EvriRio.Cv.ToString(line["CONDITION"]);
          rec.Insert();
        }

        database.Driver.CommitTransaction();
        Close();
      }
      catch (Exception e)
      {
        database.Driver.RollbackTransaction();
        EvriRio.Quest.Inform("Σφάλμα κατά την καταχώρηση:\r\n" + e.Message, this);
      }
    }

    /// <summary>
    /// An exact PA_CODE match fills in the description without asking. Otherwise every entry is
    /// offered as "code: description", and the one picked overwrites both refs. Cancelling returns
    /// false and leaves code and descr as they were.
    /// </summary>
    private bool validateEmParam(EvriRio.ModelList emRecords, ref string code, ref string descr)
    {
      foreach (EvriRio.IModel emParam in emRecords)
      {
        if (EvriRio.Cv.ToString(emParam["PA_CODE"]) == code)
        {
          descr = EvriRio.Cv.ToString(emParam["PA_DESCR"]);
          return true;
        }
      }
      string[] items = new string[emRecords.Count];
      for (int i = 0; i < emRecords.Count; i++)
      {
        EvriRio.IModel emParam = emRecords[i];
        string icode = EvriRio.Cv.ToString(emParam["PA_CODE"]);
        string idescr = EvriRio.Cv.ToString(emParam["PA_DESCR"]);
        items[i] = icode + ": " + idescr;
      }
      int chosen = EvriRio.Quest.SelectOne(items, "Επιλογή", 0, this);
      if (chosen == -1)
        return false;
      EvriRio.IModel userEmParam = emRecords[chosen];
      code = EvriRio.Cv.ToString(userEmParam["PA_CODE"]);
      descr = EvriRio.Cv.ToString(userEmParam["PA_DESCR"]);
      return true;
    }
  }
}
