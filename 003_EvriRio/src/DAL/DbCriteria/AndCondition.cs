/*
 * Joins child conditions with AND. Each non-null child is rendered in insertion order, and
 * children that yield null or empty text are skipped. The rest are joined with " AND " and wrapped
 * in one pair of parentheses. When nothing remains, the result is an empty string, so an enclosing
 * builder drops the whole group.
 */
using System.Collections.Generic;
using System.Text;

namespace EvriRio.DAL.DbCriteria
{
    public class AndCondition : Condition
    {
        /// <summary>
        /// Order here is the order in the SQL; null entries may be stored and are skipped when
        /// rendering.
        /// </summary>
        IList<Condition> conditions = new List<Condition>();

        public AndCondition()
        {
        }
        public AndCondition(Condition c1, Condition c2)
        {
            conditions.Add(c1);
            conditions.Add(c2);
        }
        public AndCondition(Condition c1, Condition c2, Condition c3)
        {
            conditions.Add(c1);
            conditions.Add(c2);
            conditions.Add(c3);
        }
        public AndCondition(Condition c1, Condition c2, Condition c3, Condition c4)
        {
            conditions.Add(c1);
            conditions.Add(c2);
            conditions.Add(c3);
            conditions.Add(c4);
        }
        public AndCondition(Condition c1, Condition c2, Condition c3, Condition c4, Condition c5)
        {
            conditions.Add(c1);
            conditions.Add(c2);
            conditions.Add(c3);
            conditions.Add(c4);
            conditions.Add(c5);
        }
        /// <summary>
        /// Items are copied in, so later changes to the passed list are not seen.
        /// </summary>
        public AndCondition(IList<Condition> list)
        {
            foreach (Condition c in list)
				conditions.Add(c);
        }

        public void Add(Condition condition)
        {
            conditions.Add(condition);
        }

        public override string ToSqlExpression(IValueFormatter formatter)
        {
            StringBuilder sb = new StringBuilder();
            bool added = false;
            for (int i=0 ; i<conditions.Count ; ++i)
            {
                if (conditions[i]!=null)
                {
                    string str = conditions[i].ToSqlExpression(formatter);
                    if (str != null && str.Length>0)
                    {
                        // The separator goes only between rendered parts. Example: (empty, Cond2,
                        // null) gives "(Cond2)".
                        if (added)
                            sb.Append(" AND ");
                        sb.Append(str);
                        added = true;
                    }
                }
            }
            
            // An empty string is returned rather than "()", so no empty group reaches the query.
            if (sb.Length==0)
                return string.Empty;

            return "("+sb.ToString()+")";
        }
    }
}
