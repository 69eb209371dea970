/*
 * Keeps one running total over all records: with no group field, GroupBase files every record
 * under one fixed key, and the caption line carries only the general-totals label.
 */
using EvriRio;

namespace Em
{
    partial class JournalIncomesPayments
    {
        class GrandTotalsGroup : GroupBase
        {
            public GrandTotalsGroup(EmDatabase database, bool isIncomes)
                : base(database, isIncomes, null)
            {
            }

            protected override void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
            {
                col1 = "Γενικά Σύνολα";
                col2 = string.Empty;
                col3 = string.Empty;
            }
        }
    }
}
