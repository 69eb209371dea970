/*
 * Renders a range test on one field as up to two halves: field >= lower and field <= upper. With
 * ignoreEmptyValues set, a bound that is null, an empty string, 0, 0m or DateTime.MinValue is left
 * out, which gives one-sided ranges. The field name is wrapped in backticks, and values go through
 * the caller's IValueFormatter.
 */
using System;

namespace EvriRio.DAL.DbCriteria
{
	public class BetweenCondition : Condition
	{
		string fieldName;
		object lowerBound;
		object upperBound;
		/// <summary>
		/// When true, the "empty" value of each type counts as "no bound" rather than as a real
		/// limit.
		/// </summary>
		bool ignoreEmptyValues;

		public BetweenCondition(string fieldName, string lowerBound, string upperBound, bool ignoreEmptyValues)
		{
			this.fieldName = fieldName;
			this.lowerBound = lowerBound;
			this.upperBound = upperBound;
			this.ignoreEmptyValues = ignoreEmptyValues;
		}

		public BetweenCondition(string fieldName, int lowerBound, int upperBound, bool ignoreEmptyValues)
		{
			this.fieldName = fieldName;
			this.lowerBound = lowerBound;
			this.upperBound = upperBound;
			this.ignoreEmptyValues = ignoreEmptyValues;
		}

		public BetweenCondition(string fieldName, decimal lowerBound, decimal upperBound, bool ignoreEmptyValues)
		{
			this.fieldName = fieldName;
			this.lowerBound = lowerBound;
			this.upperBound = upperBound;
			this.ignoreEmptyValues = ignoreEmptyValues;
		}

		public BetweenCondition(string fieldName, DateTime lowerBound, DateTime upperBound, bool ignoreEmptyValues)
		{
			this.fieldName = fieldName;
			this.lowerBound = lowerBound;
			this.upperBound = upperBound;
			this.ignoreEmptyValues = ignoreEmptyValues;
		}

		/// <summary>
		/// Both halves give a parenthesized AND, one half is returned bare, and none gives an empty
		/// string. Example: ("X", 1, 0, true) gives "`X` &gt;= 1".
		/// </summary>
		public override string ToSqlExpression(IValueFormatter formatter)
		{
			string lowerCond = halfValueCondition(">=", lowerBound, formatter);
			string upperCond = halfValueCondition("<=", upperBound, formatter);

			if (lowerCond!=null && lowerCond.Length>0 && upperCond!=null && upperCond.Length>0)
				return "("+lowerCond+" AND "+upperCond+")";
			else if (lowerCond!=null && lowerCond.Length>0)
				return lowerCond;
			else if (upperCond!=null && upperCond.Length>0)
				return upperCond;
			else
				return string.Empty;
		}

		/// <summary>
		/// Returns null when the bound is skipped, and the caller treats that the same as empty.
		/// </summary>
		private string halfValueCondition(string op, object value, IValueFormatter formatter)
		{
			if (ignoreEmptyValues)
			{
				// For example, ("X", 0, 10, true) drops the lower half and yields only "`X` <=
				// 10".
				if (value==null || 
					(value is string && ((string)value).Length==0) ||
					(value is decimal && ((decimal)value)==0.0m) ||
					(value is int && ((int)value)==0) ||
					(value is DateTime && ((DateTime)value)==DateTime.MinValue))
				{
					return null;
				}
			}

			// A null bound renders as IS NULL whatever the operator is.
			if (value == null)
				return "`"+fieldName+"` IS NULL";
			else if (value is string)
				return "`"+fieldName+"` "+op+" "+formatter.FormatString((string)value);
			else if (value is int)
				return "`"+fieldName+"` "+op+" "+formatter.FormatInteger((int)value);
			else if (value is decimal)
				return "`"+fieldName+"` "+op+" "+formatter.FormatDecimal((decimal)value);
			else if (value is DateTime)
				return "`"+fieldName+"` "+op+" "+formatter.FormatDate((DateTime)value);
			else
				throw new Exception("Unsupported value type...");
		}
	}
}
