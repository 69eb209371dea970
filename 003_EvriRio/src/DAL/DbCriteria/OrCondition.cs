/*
 * Joins child conditions with OR in the same way AndCondition does. Children are rendered in
 * insertion order, null children or ones with empty text are skipped, and the rest are wrapped in
 * parentheses. An empty group returns an empty string so that callers omit it.
 */
using System.Collections.Generic;
using System.Text;

namespace EvriRio.DAL.DbCriteria
{
	public class OrCondition : Condition
	{
		IList<Condition> conditions = new List<Condition>();

		public OrCondition()
		{
		}
		public OrCondition(Condition c1, Condition c2)
		{
			conditions.Add(c1);
			conditions.Add(c2);
		}
		public OrCondition(Condition c1, Condition c2, Condition c3)
		{
			conditions.Add(c1);
			conditions.Add(c2);
			conditions.Add(c3);
		}
		public OrCondition(Condition c1, Condition c2, Condition c3, Condition c4)
		{
			conditions.Add(c1);
			conditions.Add(c2);
			conditions.Add(c3);
			conditions.Add(c4);
		}
		public OrCondition(Condition c1, Condition c2, Condition c3, Condition c4, Condition c5)
		{
			conditions.Add(c1);
			conditions.Add(c2);
			conditions.Add(c3);
			conditions.Add(c4);
			conditions.Add(c5);
		}
		public OrCondition(IList<Condition> list)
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
				// A null entry is passed over instead of being rendered.
				if (conditions[i]!=null)
				{
					string str = conditions[i].ToSqlExpression(formatter);
					if (str != null && str.Length>0)
					{
						// Example: (empty, Cond2, empty, Cond4) gives "(Cond2 OR Cond4)" with no
						// stray separators.
						if (added)
							sb.Append(" OR ");
						sb.Append(str);
						added = true;
					}
				}
			}
			
			// No usable children gives an empty string rather than "()".
			if (sb.Length==0)
				return string.Empty;

			return "("+sb.ToString()+")";
		}
	}
}
