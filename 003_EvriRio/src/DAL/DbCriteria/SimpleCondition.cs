/*
 * Renders an equality test "`field` = value", with the value formatted according to its type by
 * the IValueFormatter. A null value can only come through the string constructor and gives
 * "`field` IS NULL". The typed constructors fix which formatter method is used.
 */
using System;

namespace EvriRio.DAL.DbCriteria
{
	public class SimpleCondition : Condition
	{
		private string fieldName;
		private object value;

		public SimpleCondition(string fieldName, string value)
		{
			this.fieldName = fieldName;
			this.value = value;
		}

		public SimpleCondition(string fieldName, int value)
		{
			this.fieldName = fieldName;
			this.value = value;
		}

		public SimpleCondition(string fieldName, decimal value)
		{
			this.fieldName = fieldName;
			this.value = value;
		}

		public SimpleCondition(string fieldName, DateTime value)
		{
			this.fieldName = fieldName;
			this.value = value;
		}

		/// <summary>
		/// The type checks follow the constructor overloads; the final throw covers any other
		/// stored type.
		/// </summary>
		public override string ToSqlExpression(IValueFormatter formatter)
		{
			if (value == null)
				return "`"+fieldName+"` IS NULL";
			else if (value is string)
				return "`"+fieldName+"` = "+formatter.FormatString((string)value);
			else if (value is int)
				return "`"+fieldName+"` = "+formatter.FormatInteger((int)value);
			else if (value is decimal)
				return "`"+fieldName+"` = "+formatter.FormatDecimal((decimal)value);
			else if (value is DateTime)
				return "`"+fieldName+"` = "+formatter.FormatDate((DateTime)value);
			else
				throw new Exception("Unsupported value type...");
		}
	}
}
