/*
 * Defines a sub-table of the owning table with code PIC, marked Hidden, whose Create factory
 * returns a new AccountPictureRec tied to that owner.
 */
using EvriRio;
using EvriRio.SubTables;
using Gl.Gltabl.Records;

namespace Gl.Gltabl.SubTables {
    public class AccountPictureSubTable : SubTable {

        public AccountPictureSubTable(TableWithSubtables owner)
            : base(owner, Pin.AccountPicture, "PIC", "Μορφή λογαριασμού λογιστικής") {
            this.Hidden = true;
        }

        public override object Create() {
            return new AccountPictureRec(this.Owner);
        }

    }
}
