/*
 * Collects the parts of one SELECT statement and assembles them in ToSelectQuery. Clauses come in
 * a fixed order: SELECT [DISTINCT] fields, FROM table, joins in the order added, WHERE, GROUP BY,
 * HAVING, ORDER BY, then LIMIT/OFFSET. Every condition is rendered with the same IValueFormatter,
 * and a condition that renders to null or empty omits its clause. The list properties have no
 * setter, so callers fill the returned lists directly.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace EvriRio.DAL.DbCriteria
{
	public class Criteria
	{
		string tableName = string.Empty;
		bool distinct;
		/// <summary>
		/// The capacities are only initial sizing; the lists grow as needed.
		/// </summary>
		List<Join> joins = new List<Join>(0);
		List<string> selectFields = new List<string>(4);
		Condition condition;
		List<string> groupBy = new List<string>(0);
		Condition having;
		List<string> orderBy = new List<string>(2);
		/// <summary>
		/// A Limit of 0 means no LIMIT clause; Offset is written only together with a non-zero
		/// Limit.
		/// </summary>
		int limit;
		int offset;

		public Criteria(string tableName) 
		{
			this.tableName = tableName;
		}

		public Criteria(string tableName, Condition condition)
			: this(tableName)
		{
			this.condition = condition;
		}

		/// <summary>
		/// Shorthand for an equality filter. Example: ("sales", "DOCNO", 7) later renders "WHERE
		/// `DOCNO` = 7".
		/// </summary>
		public Criteria(string tableName, string fieldName, string value)
			: this(tableName, new SimpleCondition(fieldName, value))
		{
		}

		public Criteria(string tableName, string fieldName, int value)
			: this(tableName, new SimpleCondition(fieldName, value))
		{
		}

		public Criteria(string tableName, string fieldName, decimal value)
			: this(tableName, new SimpleCondition(fieldName, value))
		{
		}
  
		public Criteria(string tableName, string fieldName, DateTime value)
			: this(tableName, new SimpleCondition(fieldName, value))
		{
		}

		public string TableName
		{
			get { return tableName; }
			set { tableName = value; }
		}

		public List<Join> Joins
		{
			get { return joins; }
		}

		public bool Distinct
		{
			get { return distinct; }
			set { distinct = value; }
		}

		public List<string> SelectFields
		{
			get { return selectFields; }
		}

		public Condition Condition 
		{
			get { return condition; }
			set  { condition = value; }
		}

		public List<string> GroupBy
		{
			get { return groupBy; }
		}

		public Condition Having 
		{
			get { return having; }
			set { having = value; }
		}

		public List<string> OrderBy
		{
			get { return orderBy; }
		}

		public int Limit
		{
			get { return limit; }
			set { limit = value; }
		}

		public int Offset
		{
			get { return offset; }
			set { offset = value; }
		}

		public string ToSelectQuery(IValueFormatter formatter)
		{
			StringBuilder result = new StringBuilder();

			result.Append("SELECT ");
			if (distinct)
				result.Append("DISTINCT ");
			// With no fields listed the query selects *. Listed fields are inserted as given,
			// without backticks.
			if (selectFields.Count==0)
				result.Append("*");
			else
				result.Append(string.Join(", ", selectFields.ToArray()));

			// A null or empty table name throws before any query text is returned.
			if (tableName == null || tableName == string.Empty)
				throw new Exception("No table is given");
			result.Append(" FROM `");
			result.Append(tableName);
			result.Append("`");

			// JOIN clauses, in the order they were added
			foreach (Join join in joins)
			{
				// The join type is written as given (LEFT by default) and the table is backticked.
				// Alias and ON are added only when present and non-empty.
				result.Append(" " + join.JoinType + " JOIN `" + join.TableName + "`");
				if (join.Alias != null && join.Alias.Length > 0)
					result.Append(" " + join.Alias);
				string on = join.Condition == null ? null : join.Condition.ToSqlExpression(formatter);
				if (on != null && on.Length > 0)
					result.Append(" ON " + on);
			}

			// WHERE clause
			if (Condition != null)
			{
				string str = Condition.ToSqlExpression(formatter);
				if (str!=null && str.Length>0)
				{
					result.Append(" WHERE ");
					result.Append(str);
				}
			}

			if (GroupBy.Count>0)
			{
				result.Append(" GROUP BY ");
				result.Append(string.Join(", ", GroupBy.ToArray()));
			}

			if (Having!=null)
			{
				string str = Having.ToSqlExpression(formatter);
				if (str != null && str.Length > 0)
				{
					result.Append(" HAVING ");
					result.Append(str);
				}
			}

			if (OrderBy.Count>0)
			{
				result.Append(" ORDER BY ");
				result.Append(string.Join(", ", OrderBy.ToArray()));
			}

			// Example: Limit 10 and Offset 20 append " LIMIT 10 OFFSET 20", while Offset alone is
			// ignored.
			if (Limit!=0)
			{
				result.Append(" LIMIT ");
				result.Append(Limit.ToString());
				if (Offset != 0)
				{
					result.Append(" OFFSET ");
					result.Append(Offset.ToString());
				}
			}

			return result.ToString();
		}
	}
}
