/*
 * Defines the hidden DTE sub-table with no parameters added; its Create factory returns a new
 * LockDateRec bound to the owning table.
 */
using EvriRio;
using EvriRio.SubTables;
using Gl.Gltabl.Records;

namespace Gl.Gltabl.SubTables {
    public class LockDateSubTable : SubTable {

        public LockDateSubTable(TableWithSubtables owner)
            : base(owner, Pin.LockDate, "DTE", "Ημερομηνία") {
            this.Hidden = true;
        }

        public override object Create() {
            return new LockDateRec(this.Owner);
        }

    }
}
