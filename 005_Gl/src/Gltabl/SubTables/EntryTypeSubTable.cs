/*
 * Defines the LOG sub-table with nine typed parameters (edit, select, yes/no, date and number) and
 * a Create factory that returns a LogTypeRec bound to the owning table.
 */
using EvriRio;
using EvriRio.SubTables;
using EvriRio.SubTables.Pars;
using Gl.Gltabl.Records;

namespace Gl.Gltabl.SubTables {
    public class EntryTypeSubTable : SubTable {

        public EntryTypeSubTable(TableWithSubtables owner)
            : base(owner, Pin.EntryTypes, "LOG", "Κωδικοί εγγραφών") {
            // The option list pairs the keys Χ and Π with their captions and feeds the select
            // parameter numbered 2.
            QuarofenDropDownListOptions optPosition = new QuarofenDropDownListOptions();
            optPosition.Add("Χ", "Χρέωση");
            optPosition.Add("Π", "Πίστωση");
            this.Pars.Add(new GenericEditPar(1, "Λογαριασμός", 15));
            this.Pars.Add(new GenericSelectPar(2, "Αρχικη θεση", optPosition));
            this.Pars.Add(new GenericEditPar(3, "Περιγραφή", 30));
            // Parameter numbers skip 4, so no parameter numbered 4 is defined for this sub-table.
            this.Pars.Add(new GenericEditPar(5, "Παραστατικό", 15));
            this.Pars.Add(new GenericYesNoPar(6, "Απογραφή", "Αφορά περίοδο απογραφής"));
            this.Pars.Add(new GenericYesNoPar(7, "Ισολογισμός", "Αγορά περίοδο ισολογισμού"));
            this.Pars.Add(new GenericDatePar(8, "Ημ/νία Ισολογισμού"));
            this.Pars.Add(new GenericNumberPar(9, "Αρ.πρώτης εγγραφής", 10, 0));
            this.Pars.Add(new GenericYesNoPar(10, "Συγκεντρωτικές", "Μετέχει σε συγκεντρωτικές"));
        }

        public override object Create() {
            return new LogTypeRec(this.Owner);
        }

    }
}
