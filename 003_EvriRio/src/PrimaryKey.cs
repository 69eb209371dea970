/*
 * Represents a record key as field names mapped to values, which can be loaded from a data reader
 * row through the shared factory. The same pairs are rendered three ways: as a backtick-quoted SQL
 * condition formatted by a database driver, as a tree of AND-ed simple criteria, and as readable
 * text. Only null, string, integer, decimal and DateTime values become SQL or criteria; any other
 * type raises an exception.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.OleDb;

namespace EvriRio
{
	public class PrimaryKeyFactory : IDataReaderLoadableFactory
	{
		/// <summary>
		/// Lets readers build keys without a prior instance.
		/// </summary>
		public object CreateAndLoad(IDataReader reader)
		{
			PrimaryKey pk = new PrimaryKey();
			pk.LoadFromReader(reader);
			return pk;
		}
	}

	public class PrimaryKey : Dictionary<string, object>, IDataReaderLoadable
	{
		/// <summary>
		/// A single shared factory instance, exposed through Factory.
		/// </summary>
		static PrimaryKeyFactory factory = new PrimaryKeyFactory();

		public PrimaryKey()
		{
		}

		public PrimaryKey(string name, object value)
		{
			this[name] = value;
		}

		public void LoadFromReader(IDataReader reader)
		{
			// Each column of the current row becomes an entry named after the column; a repeated
			// column name keeps the last value.
			for (int i = 0; i < reader.FieldCount; i++)
			{
				string fieldName = reader.GetName(i);
				object value = SqlSyntax.GetFieldValue(reader, i);
				this[fieldName] = value;
			}
		}

		public string ToSqlExpression (EvriRio.DAL.DatabaseDriver driver)
		{
			StringBuilder expr = new StringBuilder();
			foreach (string fieldName in Keys)
			{
				expr.Append ("`");
				expr.Append (fieldName);
				expr.Append ("`");
				// A null value needs IS NULL, because an equality with NULL never matches in SQL.
				if (this[fieldName] == null)
				{
					expr.Append(" IS NULL");
				}
				else
				{
					string val = string.Empty;
					if (this[fieldName] is string)
						val = driver.FormatString((string)this[fieldName]);
					else if (this[fieldName] is int)
						val = ((int)this[fieldName]).ToString();
					else if (this[fieldName] is Int16 || this[fieldName] is short)
						val = ((Int16)this[fieldName]).ToString();
					else if (this[fieldName] is Int64 || this[fieldName] is long)
						val = ((Int64)this[fieldName]).ToString();
					else if (this[fieldName] is decimal)
						val = driver.FormatDecimal((decimal)this[fieldName]);
					else if (this[fieldName] is DateTime)
						val = driver.FormatDate((DateTime)this[fieldName]);
					else
						throw new Exception("PrimaryKey cannot handle value type \"" + this[fieldName].GetType().ToString() + "\"");

					expr.Append(" = ");
					expr.Append(val);
				}
				// A trailing AND is added after each pair and trimmed after the loop; for {A:1}
				// the result is `A` = 1, and an empty key yields an empty string.
				expr.Append(" AND ");
			}
			if (expr.Length > 5)
				expr.Length -= 5;

			return expr.ToString();
		}

		public DAL.DbCriteria.Condition ToCondition()
		{
			DAL.DbCriteria.AndCondition criteria = new DAL.DbCriteria.AndCondition();
			foreach (string fieldName in Keys)
			{
				if (this[fieldName] == null)
					criteria.Add(new DAL.DbCriteria.SimpleCondition(fieldName, (string)null));
				else if (this[fieldName] is string)
					criteria.Add(new DAL.DbCriteria.SimpleCondition(fieldName, (string)this[fieldName]));
				else if (this[fieldName] is int)
					criteria.Add(new DAL.DbCriteria.SimpleCondition(fieldName, (int)this[fieldName]));
				else if (this[fieldName] is Int16 || this[fieldName] is short)
					criteria.Add(new DAL.DbCriteria.SimpleCondition(fieldName, (int)(Int16)this[fieldName]));
				else if ((this[fieldName] is Int64 || this[fieldName] is long) && (Int64)this[fieldName] >= int.MinValue && (Int64)this[fieldName] <= int.MaxValue)
					criteria.Add(new DAL.DbCriteria.SimpleCondition(fieldName, (int)(Int64)this[fieldName]));
				else if (this[fieldName] is Int64 || this[fieldName] is long)
					criteria.Add(new DAL.DbCriteria.SimpleCondition(fieldName, (decimal)(Int64)this[fieldName]));
				else if (this[fieldName] is decimal)
					criteria.Add(new DAL.DbCriteria.SimpleCondition(fieldName, (decimal)this[fieldName]));
				else if (this[fieldName] is DateTime)
					criteria.Add(new DAL.DbCriteria.SimpleCondition(fieldName, (DateTime)this[fieldName]));
				else
					throw new Exception("PrimaryKey cannot handle value type \"" + this[fieldName].GetType().ToString() + "\"");
			}

			return criteria;
		}

		public string ToUserExpression()
		{
			StringBuilder expr = new StringBuilder();
			foreach (string fieldName in Keys)
			{
				expr.Append(toUserExpression(this[fieldName]));
				expr.Append (", ");
			}
			// Values are joined with a comma and a space and carry no field names, for example
			// "X", 7, with strings in double quotes.
			if (expr.Length > 2)
				expr.Length -= 2;

			return expr.ToString();
		}

		private string toUserExpression(object o)
		{
			if (o == null)
				return "(null)";
			else if (o is string)
				return "\"" + (string)o + "\"";
			else if (o is string)
				return (string)o;
			else if (o is int)
				return ((int)o).ToString();
			else if (o is Int16)
				return ((Int16)o).ToString();
			else if (o is Int64)
				return ((Int64)o).ToString();
			else if (o is Int16)
				return ((Int16)o).ToString();
			else if (o is int)
				return ((int)o).ToString();
			else if (o is Int64)
				return ((Int64)o).ToString();
			else if (o is float)
				return ((float)o).ToString();
			else if (o is double)
				return ((double)o).ToString();
			else if (o is decimal)
				return ((decimal)o).ToString();
			else if (o is decimal)
				return ((decimal)o).ToString();
			else if (o is DateTime)
				return Cv.ToString((DateTime)o);
			else
				throw new Exception("PrimaryKey cannot handle value type \"" + o.GetType().ToString() + "\"");
		}

		/// <summary>
		/// Unlike ToUserExpression, this shows the field names; a key with only a null field B
		/// prints PrimaryKey [B:(null)].
		/// </summary>
		public override string ToString()
		{
			StringBuilder expr = new StringBuilder();
			expr.Append("PrimaryKey [");
			bool first = true;
			foreach (string fieldName in Keys)
			{
				if (!first)
					expr.Append(", ");
				expr.Append(fieldName + ":");
				if (this[fieldName] == null)
				{
					expr.Append("(null)");
				}
				else
				{
					expr.Append(Cv.ToString(this[fieldName]));
				}
				first = false;
			}
			expr.Append("]");

			return expr.ToString();
		}

		public static PrimaryKeyFactory Factory
		{
			get { return factory; }
		}
	}
}
