using System;
using System.Windows.Forms;

namespace EvriRio
{
    /// <summary>
    /// Αναφορά για τις εγγραφές της γέφυρας.
    /// </summary>
    internal class BridgeReport : ReportBase
    {
        /************************************************************************/

        // Η φόρμα αναφοράς.

        private IModel formModel = new ModelBase();

        /************************************************************************/

        // Constructors.

        /// <summary>
        /// Δημιουργία <see cref="BridgeReport"/>.
        /// </summary>

        public BridgeReport(IModel bridgeFormModel)
        {
            // Τίτλος αναφοράς.

            Caption = "Εγγραφές Γέφυρας";

            // Αντιγραφές από τη φόρμα.

            formModel = bridgeFormModel;
        }

        /************************************************************************/

        // Στο header της σελίδας τυπώνουμε το κατάλληλο caption και άλλα.

        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            // Διαβάζουμε τις παραμέτρους αναφοράς.

            DateTime fromDate = Cv.ToDateTime(formModel["FROM_DATE"]);
            // Both dates come from the form model and are used only to build the header caption
            // here; the rows printed in onRun are not filtered against them in this method.
            DateTime toDate = Cv.ToDateTime(formModel["TO_DATE"]);
            bool isErroneousFilter = QuarofenStr.Yes(formModel["ERRONEOUS_RECS"]);
            bool isNewFilter = QuarofenStr.Yes(formModel["NEW_RECS"]);
            bool isImportedFilter = QuarofenStr.Yes(formModel["IMPORTED_RECS"]);
            bool isAbandonedFilter = QuarofenStr.Yes(formModel["ABANDONED_RECS"]);

            // Συγκροτούμε το caption.

            string typeCaption = string.Empty;
            // The flags append in a fixed order, each followed by ", ", so two selected filters
            // give "Προβληματικές, Νέες, " before trimming.
            if (isErroneousFilter)
            {
                typeCaption += "Προβληματικές, ";
            }
            if (isNewFilter)
            {
                typeCaption += "Νέες, ";
            }
            if (isImportedFilter)
            {
                typeCaption += "Ενημερωμένες, ";
            }
            if (isAbandonedFilter)
            {
                typeCaption += "Εγκατελειμένες, ";
            }
            // Drops only the last separator; with no filter selected the caption stays empty and
            // the text starts with the leading space of the next part.
            if (typeCaption.EndsWith(", "))
            {
                typeCaption = typeCaption.Substring(0, typeCaption.Length - 2);
            }

            typeCaption += " Εγγραφές Γέφυρας από ";
            typeCaption += Cv.ToString((object)fromDate);
            typeCaption += " έως ";
            typeCaption += Cv.ToString((object)toDate);
            // The caption is rebuilt on every header call, so the form model values at print time
            // decide each page's title.
            Caption = typeCaption;

            // Tυπώνουμε τη γενικά συνηθισμένη επικεφαλίδα.

            standardPageHeader(paginator);

            // Ημερομηνία.

            paginator.AddString("Ημ/νία", 10, HorizontalAlignment.Left);

            // Πίνακας.

            paginator.AddString("Πίνακας", 15, HorizontalAlignment.Left);

            // Εγγραφή.

            paginator.AddString("Εγγραφή", 15, HorizontalAlignment.Left);

            // Σχόλιο.

            paginator.AddString("Σχόλιο", 25, HorizontalAlignment.Left);

            // Κατάσταση.

            paginator.AddString("Κατάσταση", 15, HorizontalAlignment.Left);

            // Σφάλμα.

            paginator.AddString("Σφάλμα", 20, HorizontalAlignment.Left);

            // Γραμμές.

            paginator.LineFinished(null);
            // Column widths here (10, 15, 15, 25, 15, 20) must stay in step with the widths used
            // for each row in onRun, or headings and values drift apart.
            paginator.SeparatorLine(false);
        }

        /************************************************************************/

        // Εκτέλεση της αναφοράς. Τυπώνονται τα αποτελέσματα.

        protected override void onRun(IReportPaginator paginator)
        {
            // Οι γραμμές της φόρμας.

            ModelList lines = formModel.RelatedModelList("Lines");

            // An empty list prints no rows, yet ReportFinished is still reached.
            for (int i = 0; i < lines.Count; i++)
            {
                // Αν (ακυρώθηκε η διαδικασία) επιστροφή.

                if (paginator.Canceled)
                {
                    // A cancelled run returns before ReportFinished is called.
                    return;
                }

                // Εμφάνιση προόδου.

                paginator.NotifyProgress(i * 100 / lines.Count);

                // Η τρέχουσα γραμμή.

                IModel line = lines[i];

                // Τυπώνουμε την εγγραφή.

                // Ημερομηνία.

                paginator.AddDate(Cv.ToDateTime(line["DATE"]), 10);

                // Πίνακας.

                paginator.AddString(Cv.ToString(line["CLASS_CAPTION"]), 15, HorizontalAlignment.Left);

                // Εγγραφή.

                paginator.AddString(Cv.ToString(line["ENTRY_CAPTION"]),15, HorizontalAlignment.Left);

                // Σχόλιο.

                paginator.AddString(Cv.ToString(line["EXTRA_INFO"]), 25, HorizontalAlignment.Left);

                // Κατάσταση.

                paginator.AddString(Cv.ToString(line["IMPORT_STATUS_CAPTION"]), 15, HorizontalAlignment.Left);

                // Πληροφορίες εισαγωγής.

                string info = Cv.ToString(line["IMPORT_INFO"]);

                // Αν δεν χωρούν στη στήλη, τυπώνονται σε δική τους γραμμή.

                if (info.Length <= 20)
                {
                    // Info of up to 20 characters fits the last column and stays on the same line.
                    paginator.AddString(info, 20, HorizontalAlignment.Left);
                } else
                {
                    // Longer info closes the current row first, then prints on its own line marked
                    // with " > " at width 136, followed by the usual end of line.
                    paginator.LineFinished(null);
                    paginator.AddString(" > " + info, 136, HorizontalAlignment.Left);
                }

                // End Of Line.

                paginator.LineFinished(null);
            }

            // Καταχώρηση ολοκλήρωσης αναφοράς.

            paginator.ReportFinished();
        }
    }
}
