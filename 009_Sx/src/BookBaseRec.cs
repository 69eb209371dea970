/*
 * Typed record over a book table row. Each property reads or writes one named column through the
 * Record base accessors. MonthGet and MonthSet reach the twelve columns MON1 to MON12 by a
 * one-based month number.
 */
using EvriRio;

namespace Sx
{
    public class BookBaseRec : Record
    {
        public BookBaseRec(Table table): base(table)
        {
            // Clear runs in the constructor, so a new instance starts in its cleared state before
            // any property is read.
            Clear();
        }

        public int Count
        {
            get { return intField("COUNT"); }
            set { setField("COUNT", value); }
        }

        public string Title
        {
            get { return strField("TITLE"); }
            set { setField("TITLE", value); }
        }

        public string Pic
        {
            get { return strField("PIC"); }
            set { setField("PIC", value); }
        }


        public string Conditions
        {
            get { return strField("COND"); }
            set { setField("COND", value); }
        }

        public string Categories
        {
            get { return strField("CATEGORIES"); }
            set { setField("CATEGORIES", value); }
        }

        public string TaxCodes
        {
            get { return strField("TAXCODES"); }
            set { setField("TAXCODES", value); }
        }

        public string PseudoFD
        {
            get { return strField("PSEUDOFD"); }
            set { setField("PSEUDOFD", value); }
        }

        public string Auxiliary
        {
            get { return strField("AUXILIARY"); }
            set { setField("AUXILIARY", value); }
        }

        public bool IsAuxiliary
        {
            get { return QuarofenStr.Yes(Auxiliary); }
            // Stores "N" for true and "O" for false. The getter reads the stored text back through
            // QuarofenStr.Yes.
            set { Auxiliary = value ? "N" : "O"; }
        }

        //-----

        public decimal MonthGet(int month_one_based)
        {
            // A month outside 1..12 returns zero instead of building a column name such as
            // "MON13"; month 3 reads "MON3".
            if (month_one_based < 1 || month_one_based > 12)
                return decimal.Zero;

            return decField("MON" + month_one_based.ToString());
        }

        public void MonthSet(int month_one_based, decimal amount)
        {
            // A month out of range is ignored without error, so nothing is written.
            if (month_one_based < 1 || month_one_based > 12)
                return;

            setField("MON" + month_one_based.ToString(), amount);
        }
    }
}
