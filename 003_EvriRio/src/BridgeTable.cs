using System;
using System.Windows.Forms;

namespace EvriRio
{
    /// <summary>
    /// Ο πίνακας με τις εγγραφές της γέφυρας.
    /// </summary>
    public class BridgeTable : Table
    {
        /************************************************************************/

        // Constructors.

        /// <summary>
        /// Δημιουργία <see cref="BridgeTable"/>.
        /// </summary>

        public BridgeTable(DatabaseWithTables database) : base(database)
        {
            // Όνομα πίνακα.

            name = "bridge";

            // Τίτλος πίνακα.

            caption = "Γέφυρα";

            /*** Πεδία ***/

            // Συγκροτούμε και καταχωρούμε τα πεδία του πίνακα.

            // Κλειδί του πίνακα από όπου προήλθε.

            fields.Add("CLASS_KEY", string.Empty, FieldType.String, 20, 0);
            // Together with CLASS_KEY this forms the unique "pk" index, so one source entry can
            // hold only one bridge record.
            fields.Add("ENTRY_KEY", string.Empty, FieldType.String, 20, 0);
            fields.Add("CLASS_CAPTION", string.Empty, FieldType.String, 20, 0);
            fields.Add("ENTRY_CAPTION", string.Empty, FieldType.String, 20, 0);
            fields.Add("DATE", string.Empty, FieldType.Date, 10, 0);
            fields.Add("EXTRA_INFO", string.Empty, FieldType.String, 250, 0);
            // CONTENT is a blob with a declared size of 1048576.
            fields.Add("CONTENT", string.Empty, FieldType.Blob, 1048576, 0);
            fields.Add("CREATED_CAPTION", string.Empty, FieldType.String, 40, 0);
            // IMPORT_STATUS is a single numeric digit; the report prints IMPORT_STATUS_CAPTION
            // rather than this value.
            fields.Add("IMPORT_STATUS", string.Empty, FieldType.Numeric, 1, 0);
            // Same length as EXTRA_INFO, so messages well beyond the 20-character report column
            // are expected and handled there.
            fields.Add("IMPORT_INFO", string.Empty, FieldType.String, 250, 0);

            /*** Ευρετήρια ***/

            // Μοναδικό σύνθετο ευρετήριο πίνακα και εγγραφής.

            indexes.Add("pk", new string[] { "CLASS_KEY", "ENTRY_KEY" }, true);

            /*** Στήλες στο lookup ***/

            // Ρύθμιση στηλών lookup.

            lookupColumns.Add(new QuarofenGridColumn("CLASS_CAPTION", "Πίνακας", 20, -1, HorizontalAlignment.Left, null));
            // Lookup widths (20, 20, 10, 30) are separate from the report column widths and can
            // change independently.
            lookupColumns.Add(new QuarofenGridColumn("ENTRY_CAPTION", "Εγγραφή", 20, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("DATE", "Ημ/νία", 10, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("EXTRA_INFO", "Πληροφορίες", 30, -1, HorizontalAlignment.Left, null));

            /*** Ταξινόμηση lookup ***/

            lookupOrder = "DATE DESC";
        }

        /************************************************************************/

        // Δημιουργία μέλους.

        public override object Create()
        {
            // Each member created by this table is a BridgeRec bound to this table instance.
            return new BridgeRec(this);
        }
    }
}
