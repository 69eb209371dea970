/*
 * Lays out the company details form as labels and input boxes placed by row and column and bound
 * to field names. Text handlers rewrite the typed text by reference and return true.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace EvriRio
{
  public class CompanyForm : QuarofenForm
  {
    public CompanyForm()
    {
      // The 11 matches the last row used by Say and Get below.
      this.SetSize(11, 100);
      this.Text = "Στοιχεία Εταιρίας";

      this.DoSays();
      // Labels go on first; DoGets then places the inputs at column 21, to the right of the labels
      // at column 1.
      this.DoGets();
    }

    /// <summary>
    /// DoSays() - Create header text on form.
    /// </summary>
    public void DoSays()
    {
      // Def. Labels (Says) for the Form
      Say(1, 1, "Εταιρία");
      Say(2, 1, "Διεύθυνση");
      Say(3, 1, "Περιοχή");
      Say(4, 1, "Πόλη - ΤΚ");

      Say(5, 1, "Τηλ, ΑΦΜ");
      Say(6, 1, "Εμπορικός Τίτλος");
      Say(7, 1, "Επάγγελμα");
      Say(8, 1, "Τηλ, Fax, Email");

      // Def. Horizontal Line
      Line(9, 1, 100);

      Say(10, 1, "Οριο ΚΕΠΥΟ");
      Say(11, 1, "Κενές γραμμές θεωρημένων");
    }

    /// <summary>
    /// DoGets() - Create data input fields.
    /// </summary>
    public void DoGets()
    {
      // === Get Controls (By row,col) ====================
      // Standard Text Boxes ---
      Get(1, 21, 35, "NAME");
      Get(2, 21, 30, "ADDRESS");
      Get(3, 21, 30, "AREA");
      Get(4, 21, 30, "CITY_ZIP");

      // Vat.No & Tel ---
      Get(5, 21, 30, "TEL_AFM");
      Get(6, 21, 30, "EMPORIKOS_TITLOS");
      Get(7, 21, 30, "EPAGGELMA");
      Get(8, 21, 30, "TEL_FAX_EMAIL");

      // Standard Text Boxes ---
      Get(10, 21, 8, "KEPYO_LIMIT", 0, HorizontalAlignment.Right, this.amountHandler);
      Get(11, 21, 2, "THEOR_BLANK_LINES", 0, HorizontalAlignment.Right);
    }

    private bool yesNoHandler(
    QuarofenTextBox sender,
    object boundObj,
    ref string text,
    Form ownerForm)
    {
      bool yes = QuarofenStr.Yes(text);
      // Any text that QuarofenStr.Yes accepts becomes "N"; everything else becomes "O".
      text = yes ? "N" : "O";
      return true;
    }

    private bool amountHandler(
      QuarofenTextBox sender,
      object boundObj,
      ref string text,
      Form ownerForm)
    {
      // Round-trips the text through decimal, so the box shows the value in Cv's own number
      // format.
      decimal amount = Cv.ToDecimal(text);
      text = Cv.ToString(amount);
      return true;
    }

    private bool range06Handler(
      QuarofenTextBox sender,
      object boundObj,
      ref string text,
      Form ownerForm)
    {
      text = forceRange(text, 0, 6);
      return true;
    }
    private bool range15Handler(
      QuarofenTextBox sender,
      object boundObj,
      ref string text,
      Form ownerForm)
    {
      text = forceRange(text, 1, 5);
      return true;
    }
    /// <summary>
    /// Clamps to from..to inclusive: with 0 to 6, "9" gives "6" and "-3" gives "0". range06Handler
    /// uses 0 to 6 and range15Handler uses 1 to 5.
    /// </summary>
    private string forceRange(string text, int from, int to)
    {
      int i = Cv.ToInteger(text);
      i = Math.Max(from, i);
      i = Math.Min(to, i);
      return i.ToString();
    }
  }
}
