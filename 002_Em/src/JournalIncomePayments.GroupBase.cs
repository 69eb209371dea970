/*
 * Provides the shared machinery for the report's totals sections: each instance sums records into
 * one Totals per distinct value of a chosen field and then prints one line per value. Subclasses
 * choose the field and supply the captions and, if needed, the print order.
 */
using System;
using System.Collections.Generic;
using EvriRio;

namespace Em
{
    partial class JournalIncomesPayments
    {
        class GroupBase
        {
            protected EmDatabase database;
            protected bool isIncomes;
            protected string groupFieldName;
            /// <summary>
            /// Keyed by the record's raw field value; a Totals entry is created the first time a
            /// value is seen.
            /// </summary>
            protected Dictionary<object, Totals> totalsPerGroup;

            public GroupBase(EmDatabase database, bool isIncomes, string groupFieldName)
            {
                this.database = database;
                this.isIncomes = isIncomes;
                this.groupFieldName = groupFieldName;
                totalsPerGroup = new Dictionary<object, Totals>();
            }

            /// <summary>
            /// Sums Total (cash plus axiogr) over the groups; the report reads it from the
            /// grand-totals instance, whose only key is a string.
            /// </summary>
            public decimal GetGrandTotal()
            {
                decimal ret = 0;
                foreach (string key in totalsPerGroup.Keys)
                    ret += totalsPerGroup[key].Total;

                return ret;
            }

            public void UpdateTotals(IncomePaymentBaseRec rec, int sign)
            {
                // A null field name puts every record under the same key, which is how the
                // grand-totals group works.
                object k = (groupFieldName == null) ? "GrandTotals" : (object)rec[groupFieldName];

                if (!totalsPerGroup.ContainsKey(k))
                    totalsPerGroup[k] = new Totals();

                totalsPerGroup[k].Update(rec, sign);
            }

            public void PrintTotals(IReportPaginator paginator)
            {
                foreach (object k in getSortedGroupValues())
                {
                    string col1 = string.Empty;
                    string col2 = string.Empty;
                    string col3 = string.Empty;
                    getTotalsCaptions(k, ref col1, ref col2, ref col3);

                    totalsPerGroup[k].Print(paginator, col1, col2, col3);
                }
            }

            protected virtual void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
            {
            }

            protected virtual List<object> getSortedGroupValues()
            {
                List<object> keys = new List<object>(totalsPerGroup.Keys);
                keys.Sort();
                return keys;
            }
        }
    }
}
