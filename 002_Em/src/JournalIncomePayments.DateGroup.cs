/*
 * Groups report records by CASHDATE and prints the daily totals in date order, using its own
 * comparison instead of the base class's default sort.
 */
using System;
using System.Collections.Generic;
using EvriRio;

namespace Em
{
    partial class JournalIncomesPayments
    {
        class DateGroup : GroupBase
        {
            public DateGroup(EmDatabase database, bool isIncomes)
                : base(database, isIncomes, "CASHDATE")
            {
            }

            protected override void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
            {
                col1 = "Σύνολα ημέρας";
                col2 = Cv.ToString(groupValue);
                col3 = string.Empty;
            }

            /// <summary>
            /// Each key is a record's CASHDATE value cast to DateTime, so earlier days print before
            /// later ones.
            /// </summary>
            protected override List<object> getSortedGroupValues()
            {
                List<object> keys = new List<object>(totalsPerGroup.Keys);
                keys.Sort(delegate(object a, object b)
                    {
                        return DateTime.Compare((DateTime)a, (DateTime)b);
                    }
                );
                return keys;
            }
        }
    }
}
