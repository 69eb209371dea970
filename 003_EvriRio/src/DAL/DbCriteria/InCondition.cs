/*
 * Builds "`field` IN (...)" from lists of strings or integers, filled through the constructors or
 * Add. Values keep the order they were added in and are formatted through the IValueFormatter.
 * With no values the result is "FALSE", so the test matches no rows.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace EvriRio.DAL.DbCriteria
{
	public class InCondition : Condition
	{
		private string fieldName;
		private IList<string> stringValues = new List<string>();
		private IList<int> intValues = new List<int>();

		public InCondition(string fieldName)
		{
			this.fieldName = fieldName;
		}

		public InCondition(string fieldName, IList<string> stringValues)
		{
			this.fieldName = fieldName;
			foreach (string strValue in stringValues)
				Add(strValue);
		}

		public InCondition(string fieldName, IList<int> intValues)
		{
			this.fieldName = fieldName;
			foreach (int intValue in intValues)
				Add(intValue);
		}

		public void Add(string strValue)
		{
			stringValues.Add(strValue);
		}

		public void Add(int intValue)
		{
			intValues.Add(intValue);
		}

		public override string ToSqlExpression(IValueFormatter formatter)
		{
			// A missing field name throws even when there are no values.
			if (fieldName==null || fieldName.Length==0)
				throw new Exception("No fieldname given");

			// "FALSE" rather than empty: an empty result would be skipped by AND/OR groups and so
			// remove the filter.
			if (stringValues.Count==0 && intValues.Count==0)
				return "FALSE";

			StringBuilder sb = new StringBuilder();
			sb.Append("`"+fieldName+"` IN (");

			// String values take precedence; when both lists have entries, the integers are not
			// rendered.
			if (stringValues.Count>0)
			{
				for (int i=0 ; i<stringValues.Count ; ++i)
				{
					if (i>0)
						sb.Append(", ");
					sb.Append(formatter.FormatString(stringValues[i]));
				}
			}
			else if (intValues.Count>0)
			{
				for (int i=0 ; i<intValues.Count ; ++i)
				{
					if (i>0)
						sb.Append(", ");
					sb.Append(formatter.FormatInteger(intValues[i]));
				}
			}

			sb.Append(")");
			return sb.ToString();
		}
	}
}
