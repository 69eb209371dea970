/*
 * Defines the hidden PRD sub-table without parameters; its Create factory returns a new PeriodRec
 * bound to the owning table.
 */
using EvriRio;
using EvriRio.SubTables;
using Gl.Gltabl.Records;

namespace Gl.Gltabl.SubTables {
    public class PeriodSubTable : SubTable {

        public PeriodSubTable(TableWithSubtables owner)
            : base(owner, Pin.Periods, "PRD", "Περίοδοι") {
            this.Hidden = true;
        }

        public override object Create() {
            return new PeriodRec(this.Owner);
        }

    }
}
