/*
 * A typed record over a table row keyed by a PIN code and a PA code, with a description and
 * fifteen numbered parameter fields. Each property reads or writes a named column through the base
 * Record's strField and setField. The numbered parameters are also reachable by index, and the XML
 * export uses that indexed form. Deletion is guarded: before removal the database is asked whether
 * any other table still uses this PA code, and after removal a cascade delete runs keyed by that
 * same code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvriRio;


namespace Em
{
    public class ArtablRec: Record
    {
        public ArtablRec(Table table)
            : base(table)
        {
            // Resets the field values as soon as the record is bound to its table.
            Clear();
        }

        public string PinCode
        {
            get { return strField("PIN_CODE"); }
            set { setField("PIN_CODE", value); }
        }

        public string PaCode
        {
            get { return strField("PA_CODE"); }
            set { setField("PA_CODE", value); }
        }

        public string PaDescr
        {
            get { return strField("PA_DESCR"); }
            set { setField("PA_DESCR", value); }
        }

        public string PaCodeDescr
        {
            // Joins code and description with a comma and a space, so PaCode "A1" and PaDescr
            // "Main" give "A1, Main".
            get 
            {
                return PaCode + ", " + PaDescr;
            }
        }

        public string PaPar01
        {
            get { return strField("PA_PAR01"); }
            set { setField("PA_PAR01", value); }
        }

        public string PaPar02
        {
            get { return strField("PA_PAR02"); }
            set { setField("PA_PAR02", value); }
        }

        public string PaPar03
        {
            get { return strField("PA_PAR03"); }
            set { setField("PA_PAR03", value); }
        }

        public string PaPar04
        {
            get { return strField("PA_PAR04"); }
            set { setField("PA_PAR04", value); }
        }

        public string PaPar05
        {
            get { return strField("PA_PAR05"); }
            set { setField("PA_PAR05", value); }
        }

        public string PaPar06
        {
            get { return strField("PA_PAR06"); }
            set { setField("PA_PAR06", value); }
        }

        public string PaPar07
        {
            get { return strField("PA_PAR07"); }
            set { setField("PA_PAR07", value); }
        }

        public string PaPar08
        {
            get { return strField("PA_PAR08"); }
            set { setField("PA_PAR08", value); }
        }

        public string PaPar09
        {
            get { return strField("PA_PAR09"); }
            set { setField("PA_PAR09", value); }
        }

        public string PaPar10
        {
            get { return strField("PA_PAR10"); }
            set { setField("PA_PAR10", value); }
        }

        public string PaPar11
        {
            get { return strField("PA_PAR11"); }
            set { setField("PA_PAR11", value); }
        }

        public string PaPar12
        {
            get { return strField("PA_PAR12"); }
            set { setField("PA_PAR12", value); }
        }

        public string PaPar13
        {
            get { return strField("PA_PAR13"); }
            set { setField("PA_PAR13", value); }
        }

        public string PaPar14
        {
            get { return strField("PA_PAR14"); }
            set { setField("PA_PAR14", value); }
        }

        public string PaPar15
        {
            get { return strField("PA_PAR15"); }
            set { setField("PA_PAR15", value); }
        }

        /// <summary>
        /// Builds the column name by zero-padding the index to two digits, so 3 gives "PA_PAR03"
        /// and 12 gives "PA_PAR12". The index is not range-checked, so 0 yields "PA_PAR00".
        /// </summary>
        public string PaParGet(int num_one_based)
        {
            string pad = num_one_based.ToString().PadLeft(2, '0');
            return strField("PA_PAR" + pad);
        }

        public void PaParSet(int num_one_based, string value)
        {
            string pad = num_one_based.ToString().PadLeft(2, '0');
            setField("PA_PAR" + pad, value);
        }

        /// <summary>
        /// Emits an empty "artablRec" element whose attributes carry the PIN code, PA code,
        /// description and pa_par01 through pa_par15. The parameter values are read through
        /// PaParGet with the same padding rule.
        /// </summary>
        public override EvriRio.XML.Node ToTabletXmlNode(string tagName)
        {
            EvriRio.XML.Node nod = new EvriRio.XML.Node("artablRec");
            nod.SetAttribute("pin_code", this.PinCode);
            nod.SetAttribute("pa_code", this.PaCode);
            nod.SetAttribute("pa_descr", this.PaDescr);
            for(int i=1; i<=15; i++)
            {
                nod.SetAttribute("pa_par" + i.ToString().PadLeft(2,'0'), this.PaParGet(i));
            }
            nod.EmptyElement = true;
            return nod;
        }



        /// <summary>
        /// CanDelete fills the depends list with the tables that still reference this PA code. When
        /// deletion is refused, their captions are joined into the thrown message, so the base
        /// handler never runs and the row stays.
        /// </summary>
        protected override void onBeforeDelete()
        {

            List<Table> depends = new List<Table>();
            if (!this.table.Database.CanDelete(this,this.PaCode, depends))
            {
                List<string> captions = depends.ConvertAll(t => t.Caption);
                throw new Exception("Η εγγραφή με κωδικό "
                    + this.PaCode 
                    + " (" + this.PinCode + ") δεν μπορεί να διαγραφεί γιατί υπάρχουν εγγραφές που την χρησιμοποιούν\r\n(" + string.Join(", ", captions)+")");
            }
            base.onBeforeDelete();
        }

        /// <summary>
        /// The base after-delete step runs first. Then rows elsewhere that are tied to this PA code
        /// are removed through the database's cascade.
        /// </summary>
        protected override void onAfterDelete()
        {
            base.onAfterDelete();

            this.table.Database.CascadeDelete(this, this.PaCode);
        }
    }
}
