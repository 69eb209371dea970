/*
 * Defines the REG sub-table with a single edit parameter numbered 1, and a Create factory that
 * returns a new CashRegRec bound to the owning table.
 */
using EvriRio;
using EvriRio.SubTables;
using EvriRio.SubTables.Pars;
using Gl.Gltabl.Records;

namespace Gl.Gltabl.SubTables {
    public class CashRegisterSubTable : SubTable {

        public CashRegisterSubTable(TableWithSubtables owner)
            : base(owner, Pin.CashRegisters, "REG", "Ταμειακές μηχανές") {
            this.Pars.Add(new GenericEditPar(1, "Κωδικός TaxisNet", 20));
        }

        public override object Create() {
            return new CashRegRec(this.Owner);
        }

    }
}
