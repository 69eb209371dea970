/*
 * Defines the HML sub-table on GenericJournalSubTable, passing 15, the same LOG code
 * EntryTypeSubTable uses and an empty string; Create returns a JournalRec.
 */
using EvriRio;
using EvriRio.SubTables;
using Gl.Gltabl.Records;

namespace Gl.Gltabl.SubTables {
    public class JournalSubTable : GenericJournalSubTable {

        public JournalSubTable(TableWithSubtables owner)
            : base(owner, Pin.Journals, "HML", "Ημερολόγια", 15, "LOG", "Κδ. Εγγρ.", string.Empty) {
        }

        public override object Create() {
            return new JournalRec(this.Owner);
        }

    }
}
