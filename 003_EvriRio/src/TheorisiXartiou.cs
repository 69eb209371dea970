/*
 * Prints a paper-certification form. GetParametersFromUser asks for a print form with prefix
 * 'TEO', a first page number and a page count, then a printer. DoPrint then runs the print as a
 * background task with pagination forced to those values. GetParametersFromUser must succeed
 * first, since doPrint_bg reads the public fields it fills.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace EvriRio 
{	
	public class TheorisiXartiou
	{
		private QuarofenEnvironment environment;
		private EvriRio.PrintForms.CompanyData companyData;
		
		/// <summary>
		/// These public fields are both the dialog's initial values and its results.
		/// </summary>
		public string FormCode = string.Empty;
		public string FormName = string.Empty;
		public int FirstPage = 1;
		public int PagesCount = 1;
		public string PrinterName = string.Empty;
		
		
		public TheorisiXartiou(QuarofenEnvironment environment, EvriRio.PrintForms.CompanyData companyData)
		{
			this.environment = environment;
			this.companyData = companyData;
		}
		
		public bool GetParametersFromUser(Form ownerForm)
		{
			QuarofenForm form = new QuarofenForm();
			form.Text = "Θεώρηση Χαρτιού";
			form.SetSize(3, 60);
			form.Say(1, 1, "Φόρμα θεώρησης");
			form.Say(2, 1, "Αριθμός 1ης σελίδας");
			form.Say(3, 1, "Πλήθος σελίδων");
			// The code field is validated by handleFormCode, which also fills the read-only name
			// shown beside it.
			form.Get(1, 22, 2, "FORM-CODE", 
				new QuarofenTextBoxValidateHandler(handleFormCode));
			form.Show(1, 26, 30, "FORM-NAME", -1, HorizontalAlignment.Left);
			form.Get(2, 22, 5, "FIRST-PAGE", -1, HorizontalAlignment.Left, null);
			form.Get(3, 22, 5, "PAGES-COUNT", -1, HorizontalAlignment.Left, null);

			IModel formBag = new ModelBase();
			formBag["FORM-CODE"] = this.FormCode;
			formBag["FORM-NAME"] = this.FormName;
			formBag["FIRST-PAGE"] = this.FirstPage;
			formBag["PAGES-COUNT"] = this.PagesCount;
			form.Bind(formBag);
			
			// On cancel the fields keep their previous values.
			if (form.ShowDialog(ownerForm) != DialogResult.OK)
				return false;
			
			this.FormCode = Cv.ToString(formBag["FORM-CODE"]);
			this.FormName = Cv.ToString(formBag["FORM-NAME"]);
            this.FirstPage = Cv.ToInteger(formBag["FIRST-PAGE"]);
            this.PagesCount = Cv.ToInteger(formBag["PAGES-COUNT"]);
			
			// A null or empty printer name means the choice was cancelled, and the call returns
			// false even though the form values are already stored.
			this.PrinterName = PrinterManager.LetUserSelectPrinter(ownerForm, string.Empty, "Επιλογή εκτυπωτή");
            if (this.PrinterName == null || this.PrinterName.Length == 0)
                return false; // cancelled by the user

            return true;
		}
		
		private bool handleFormCode(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			IModel row = boundObj as IModel;
			
			// Limits the search to print forms with prefix 'TEO', the same domain doPrint_bg
			// prints from.
			string condition = "`PREFIX` = 'TEO'";
			PrimaryKey pk = SearchStrategy.SearchingFor(environment.RootTables.PrintForms, "CODE", text, condition, ownerForm);
			if (pk == null)
				return false;
			
			PrintFormRec rec = (PrintFormRec) environment.RootTables.PrintForms.LoadRec(pk);
			if (rec == null)
				return false;
			
			row["FORM-NAME"] = rec.Title;
			// The typed text is replaced by the found record's code. Returning false instead keeps
			// the entry from being accepted.
			text = rec.Code;
			return true;
		}
		
		public void DoPrint(Form ownerForm)
		{
            try
            {
                // An exception thrown out of Quest.Progress is shown as a message rather than
                // passed to the caller.
                Quest.Progress("Εκτύπωση...", this.doPrint_bg, null, ownerForm);
            }
            catch (Exception x)
            {
                Quest.Inform("Παρουσιάστηκε σφάλμα:\r\n" + x.Message, ownerForm);
            }
		}

        private void doPrint_bg(object sender, DoWorkEventArgs args)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            worker.ReportProgress(35);

            EvriRio.PrintForms.ExecutorParams pxParams = new EvriRio.PrintForms.ExecutorParams(this.environment.RootTables);
            pxParams.PrintFormDomain = "TEO";
            pxParams.PrintFormCode = this.FormCode;
            pxParams.PrinterName = this.PrinterName;
            pxParams.JobCaption = "Θεώρηση χαρτιού";
            pxParams.ForcedPagination = true;
            pxParams.ForcedFirstPageNο = this.FirstPage;
            pxParams.ForcedPagesCount = this.PagesCount;

            EvriRio.PrintForms.Executor px = new EvriRio.PrintForms.Executor();
            px.PrintAsForm(pxParams, this.companyData, null, null);
        }
    }

}
