/*
 * Defines the JOB sub-table with no extra parameters; its Create factory returns a new JobRec
 * bound to the owning table.
 */
using EvriRio;
using EvriRio.SubTables;
using Gl.Gltabl.Records;

namespace Gl.Gltabl.SubTables {
    public class JobSubTable : SubTable {

        public JobSubTable(TableWithSubtables owner)
            : base(owner, Pin.Jobs, "JOB", "Επαγγέλματα") {
        }

        public override object Create() {
            return new JobRec(this.Owner);
        }

    }
}
