/*
 * Checks an EU VAT number through the checkVatService client. The caller sets CountryCode and
 * VatNumber, calls TryToVerify, then reads IsValid, Name and Address, which the service call fills
 * through out parameters. CountryCode and VatNumber are passed by ref, so the service may replace
 * the caller's values. Countries maps two-letter codes to Greek country names; it is built once in
 * the static constructor and shared by all instances.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using EvriRio.VIES;
using System.Diagnostics;

namespace EvriRio.VIES
{
    public class ViesValidator
    {
        public string CountryCode;
        public string VatNumber;//afm
        public string Name;
        public string Address;

        /// <summary>
        /// Stays false when either input is empty, because TryToVerify returns before calling the
        /// service.
        /// </summary>
        public bool IsValid = false;

        private static Dictionary<string, string> countries;

        public static Dictionary<string, string> Countries
        {
            get
            {
                // The same dictionary instance is returned each time, so a caller that adds or
                // removes entries changes it for every other caller.
                return ViesValidator.countries;
            }
        }

        static ViesValidator()
        {
            ViesValidator.countries = new Dictionary<string, string>();
            ViesValidator.countries.Add("AT", "Αυστρία");
            ViesValidator.countries.Add("BE", "Βέλγιο");
            ViesValidator.countries.Add("BG", "Βουλγαρία");
            ViesValidator.countries.Add("CY", "Κύπρος");
            ViesValidator.countries.Add("CZ", "Τσεχική ∆ηµοκρατία");
            ViesValidator.countries.Add("DE", "Γερμανία");
            ViesValidator.countries.Add("DK", "Δανία");
            ViesValidator.countries.Add("EE", "Εσθονία");
            // Greece is keyed as EL, not GR, so a lookup with GR finds nothing.
            ViesValidator.countries.Add("EL", "Ελλάδα");
            ViesValidator.countries.Add("ES", "Ισπανία");
            ViesValidator.countries.Add("FI", "Φινλανδία");
            ViesValidator.countries.Add("FR", "Γαλλία");
            ViesValidator.countries.Add("GB", "Ηνωμένο Βασίλειο");
            ViesValidator.countries.Add("HR", "Κροατία");
            ViesValidator.countries.Add("HU", "Ουγγαρία");
            ViesValidator.countries.Add("IE", "Ιρλανδία");
            ViesValidator.countries.Add("IT", "Ιταλία");
            ViesValidator.countries.Add("LT", "Λιθουανία");
            ViesValidator.countries.Add("LU", "Λουξεμβούργο");
            ViesValidator.countries.Add("MT", "Μάλτα");
            ViesValidator.countries.Add("NL", "Κάτω Χώρες");
            ViesValidator.countries.Add("PL", "Πολωνία");
            ViesValidator.countries.Add("PT", "Πορτογαλία");
            ViesValidator.countries.Add("RO", "Ρωμανία");
            ViesValidator.countries.Add("SE", "Σουηδία");
            ViesValidator.countries.Add("SI", "Σλοβενία");
            ViesValidator.countries.Add("SK", "Σλοβακία");
        }


        public void TryToVerify()
        {
            // Empty input is not an error: the method returns with IsValid, Name and Address
            // unchanged.
            if (string.IsNullOrEmpty(this.VatNumber))
            {
                return;
            }
            
            if (string.IsNullOrEmpty(this.CountryCode))
            {
                return;
            }

            // Austrian numbers are sent with a leading 'U'. 12345678 becomes U12345678, and
            // U12345678 is left as is. The test on 'U' is case-sensitive, while the country test
            // is not.
            if (CountryCode.ToUpper().Equals("AT") && !VatNumber.StartsWith("U"))
            {
                VatNumber = "U" + VatNumber;
            }

            try
            {
                checkVatService vies = new checkVatService();
                vies.checkVat(ref CountryCode, ref VatNumber, out IsValid, out Name, out Address);
            }
            catch (Exception ex)
            {
                // The failure is written to the trace and to the log, then thrown again, so the
                // caller still has to handle it.
                Trace.TraceError(ex.ToString());
                QuarofenLog.Error("VIES Validator: " + ex.Message, null);
                throw ex;
            }
        }
    }
}
