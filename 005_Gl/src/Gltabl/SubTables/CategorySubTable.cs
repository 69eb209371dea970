/*
 * Defines the CAT sub-table with no extra parameters; its Create factory returns a new CategoryRec
 * bound to the owning table.
 */
using EvriRio;
using EvriRio.SubTables;
using Gl.Gltabl.Records;

namespace Gl.Gltabl.SubTables {
    public class CategorySubTable : SubTable {

        public CategorySubTable(TableWithSubtables owner)
            : base(owner, Pin.AccountCategories, "CAT", "Κατηγορίες λογαριασμών") {
        }

        public override object Create() {
            return new CategoryRec(this.Owner);
        }

    }
}
