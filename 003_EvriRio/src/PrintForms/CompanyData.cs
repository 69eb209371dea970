/*
 * Holds one company's header details and copies them into a macro set as named print-form values.
 */
using System;
using System.Linq;

namespace EvriRio.PrintForms
{
    public class CompanyData
    {
        /// <summary>
        /// Every field starts as an empty string, so an unset detail becomes an empty macro value
        /// rather than null.
        /// </summary>
        public string Name = String.Empty;
        public string CommercialTitle = String.Empty;
        public string Industry = String.Empty;
        public string Afm = String.Empty;
        public string Doy = String.Empty;
        public string Address1 = String.Empty;
        public string Address2 = String.Empty;
        public string City = String.Empty;
        public string Zip = String.Empty;
        public string Phone = String.Empty;
        public string Fax = String.Empty;
        public string Email = String.Empty;
        public string Website = String.Empty;

        /// <summary>
        /// Writes the 13 fields into the given macro set, each under a Greek caption and a comp_
        /// key. Executor calls this once per copy, on the record of the provider it has just built.
        /// </summary>
        public void GeneratePrintFormMacros(PrintFormMacros macros)
        {
            macros.Set("Επωνυμία", "comp_name", this.Name);
            macros.Set("Εμπορικός Τίτλος", "comp_commercial_title", this.CommercialTitle);
            macros.Set("Επάγγελμα", "comp_industry", this.Industry);
            macros.Set("Α.Φ.Μ.", "comp_afm", this.Afm);
            macros.Set("Δ.Ο.Υ.", "comp_doy", this.Doy);
            macros.Set("Διεύθυνση", "comp_address1", this.Address1);
            macros.Set("Περιοχή", "comp_address2", this.Address2);
            macros.Set("Πόλη", "comp_city", this.City);
            macros.Set("Τ.Κ.", "comp_zip", this.Zip);
            macros.Set("Τηλέφωνο", "comp_phone", this.Phone);
            macros.Set("Fax", "comp_fax", this.Fax);
            macros.Set("Email", "comp_email", this.Email);
            macros.Set("Website", "comp_website", this.Website);
        }
    }
}
