/*
 * Groups records by CASHCODE and captions each totals line with the code followed by its
 * description from the income or payment types table, matching the report's side.
 */
using EvriRio;

namespace Em
{
    partial class JournalIncomesPayments
    {
        class InvCodeGroup : GroupBase
        {
            public InvCodeGroup(EmDatabase database, bool isIncomes)
                : base(database, isIncomes, "CASHCODE")
            {
            }

            protected override void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
            {
                SubTable invCodeSubTable = isIncomes ? database.Artabl.IncomeTypes : database.Artabl.PaymentTypes;
                col1 = "Σύνολα παρ/κού";
                string cd = Cv.ToString(groupValue);
                col2 = cd + " " + invCodeSubTable.GetDescription(cd);
                col3 = string.Empty;
            }
        }
    }
}
