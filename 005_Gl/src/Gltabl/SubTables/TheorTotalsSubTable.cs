/*
 * Defines the hidden PGX sub-table without parameters, whose Create factory returns a new
 * TheorTotalsRec bound to the owning table.
 */
using EvriRio;
using EvriRio.SubTables;
using Gl.Gltabl.Records;

namespace Gl.Gltabl.SubTables {
    public class TheorTotalsSubTable : SubTable {

        public TheorTotalsSubTable(TableWithSubtables owner)
            : base(owner, Pin.TheorTotals, "PGX", "Σύνολα θεωρημένων εκτυπώσεων") {
            this.Hidden = true;
        }

        public override object Create() {
            return new TheorTotalsRec(this.Owner);
        }

    }
}
