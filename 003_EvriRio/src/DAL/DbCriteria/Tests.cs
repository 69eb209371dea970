/*
 * Unit tests that assert the exact SQL text produced by every condition type and by one joined
 * query. The test class is also the IValueFormatter, in MySQL style, and passes itself to each
 * ToSqlExpression call, so every expected string depends on the formatting methods at the top.
 * Each group of asserts covers one type and its edge cases: nulls, empty bounds, missing values,
 * empty or null children and constructor order.
 */
using System;
using System.Globalization;
using EvriRio.UnitTesting;

namespace EvriRio.DAL.DbCriteria
{
	[TestClass]
	class Tests : IValueFormatter
	{
		// implementation of IValueFormatter - MySQL style
		public string FormatString(string str)
		{
			return "'"+str+"'";
		}
		public string FormatDate(DateTime date)
		{
			// DateTime.MinValue is written as the all-zero date literal rather than as year 0001.
			if (date==DateTime.MinValue)
				return "'0000-00-00'";
            // Only the date part is kept, so 25 March 1821 becomes '1821-03-25'.
            return "'" + date.ToString("yyyy-MM-dd") + "'";
		}
		public string FormatDecimal(decimal dec)
		{
			// A fixed "." separator keeps decimals such as 456.78 from following the current
			// culture's separator.
			NumberFormatInfo nfi = new NumberFormatInfo();
			nfi.NumberDecimalSeparator = ".";
			return dec.ToString(nfi);
		}
		public string FormatInteger(int integer)
		{
			return integer.ToString();
		}

		[TestMethod]
		public void TestConditions()
		{
			// empty condition
			Assert.IsEmpty(new Condition().ToSqlExpression(this));

			// SimpleCondition
			Assert.AreEqual(new SimpleCondition("CUSTNO", null as String).ToSqlExpression(this), 				"`CUSTNO` IS NULL");
			// Each typed overload goes to its own formatter method; the expected text shows
			// quoting only for strings and dates.
			Assert.AreEqual(new SimpleCondition("CUSTNO", "A1").ToSqlExpression(this), "`CUSTNO` = 'A1'");
			Assert.AreEqual(new SimpleCondition("CUSTNO", 123).ToSqlExpression(this), "`CUSTNO` = 123");
			Assert.AreEqual(new SimpleCondition("CUSTNO", 456.78m).ToSqlExpression(this), "`CUSTNO` = 456.78");
			Assert.AreEqual(new SimpleCondition("CUSTNO", new DateTime(1821, 3, 25)).ToSqlExpression(this), "`CUSTNO` = '1821-03-25'");

			// BetweenCondition - full boundaries
			Assert.AreEqual(new BetweenCondition("CUSTNO", "a", "b", true).ToSqlExpression(this), 				"(`CUSTNO` >= 'a' AND `CUSTNO` <= 'b')");
			Assert.AreEqual(new BetweenCondition("CUSTNO", 1, 10, true).ToSqlExpression(this), 				  		"(`CUSTNO` >= 1 AND `CUSTNO` <= 10)");
			Assert.AreEqual(new BetweenCondition("CUSTNO", 1.23m, 12.3m, true).ToSqlExpression(this), 		"(`CUSTNO` >= 1.23 AND `CUSTNO` <= 12.3)");
			Assert.AreEqual(new BetweenCondition("CUSTNO", new DateTime(1900, 1, 1), new DateTime(2099, 12, 31), true).ToSqlExpression(this), "(`CUSTNO` >= '1900-01-01' AND `CUSTNO` <= '2099-12-31')");

			// BetweenCondition - upper half only
			Assert.AreEqual(new BetweenCondition("CUSTNO", "", "b", true).ToSqlExpression(this), 					"`CUSTNO` <= 'b'");
			Assert.AreEqual(new BetweenCondition("CUSTNO", 0, 10, true).ToSqlExpression(this), 						"`CUSTNO` <= 10");
			Assert.AreEqual(new BetweenCondition("CUSTNO", 0m, 12.3m, true).ToSqlExpression(this), 				"`CUSTNO` <= 12.3");
			Assert.AreEqual(new BetweenCondition("CUSTNO", DateTime.MinValue, new DateTime(2099, 12, 31), true).ToSqlExpression(this), "`CUSTNO` <= '2099-12-31'");
			
			// BetweenCondition - lower half only
			Assert.AreEqual(new BetweenCondition("CUSTNO", "a", "", true).ToSqlExpression(this), 					"`CUSTNO` >= 'a'");
			Assert.AreEqual(new BetweenCondition("CUSTNO", 1, 0, true).ToSqlExpression(this), 						"`CUSTNO` >= 1");
			Assert.AreEqual(new BetweenCondition("CUSTNO", 1.23m, 0m, true).ToSqlExpression(this), 					"`CUSTNO` >= 1.23");
			Assert.AreEqual(new BetweenCondition("CUSTNO", new DateTime(1900, 1, 1), DateTime.MinValue, true).ToSqlExpression(this), "`CUSTNO` >= '1900-01-01'");

			// BetweenCondition - both lower and upper are empty values -> empty condition string
			Assert.IsEmpty(new BetweenCondition("CUSTNO", "", "", true).ToSqlExpression(this));
			Assert.IsEmpty(new BetweenCondition("CUSTNO", 0, 0, true).ToSqlExpression(this));
			Assert.IsEmpty(new BetweenCondition("CUSTNO", 0m, 0m, true).ToSqlExpression(this));
			Assert.IsEmpty(new BetweenCondition("CUSTNO", DateTime.MinValue, DateTime.MinValue, true).ToSqlExpression(this));

			// VerbatimCondition
			string s = "old McDonald had a farm";
			// The text is returned unchanged, whatever it contains.
			Assert.AreEqual(new VerbatimCondition(s).ToSqlExpression(this), s);

			// InCondition
			InCondition strInCondition = new InCondition("CUSTNO", new string[] { "a", "b", "c" });
			strInCondition.Add("d");
			Assert.AreEqual(strInCondition.ToSqlExpression(this), "`CUSTNO` IN ('a', 'b', 'c', 'd')");
			InCondition intInCondition = new InCondition("CUSTNO", new int[] { 11, 22, 33 });
			intInCondition.Add((44));
			Assert.AreEqual(intInCondition.ToSqlExpression(this), "`CUSTNO` IN (11, 22, 33, 44)");
			// With no values the result is FALSE rather than an empty string.
			Assert.AreEqual(new InCondition("CUSTNO").ToSqlExpression(this), "FALSE");

			// AndCondition
			VerbatimCondition vc1 = new VerbatimCondition("Cond1");
			VerbatimCondition vc2 = new VerbatimCondition("Cond2");
			VerbatimCondition vc3 = new VerbatimCondition("Cond3");
			VerbatimCondition vc4 = new VerbatimCondition("Cond4");
			VerbatimCondition vc5 = new VerbatimCondition("Cond5");
			// An empty verbatim condition is used to check that empty children are skipped.
			VerbatimCondition vcEmpty = new VerbatimCondition("");
			// A group with no children renders as empty, not "()".
			Assert.IsEmpty(new AndCondition().ToSqlExpression(this));

            AndCondition c1 = new AndCondition();
            c1.Add(vc1);
            // A single child is still wrapped in parentheses.
            Assert.AreEqual(c1.ToSqlExpression(this), "(Cond1)", "First time with add");

            AndCondition c2 = new AndCondition();
            c2.Add(vc1);
            c2.Add(vc2);
            Assert.AreEqual(c2.ToSqlExpression(this), "(Cond1 AND Cond2)");
            
			Assert.AreEqual(new AndCondition(vc1, vc2).ToSqlExpression(this), "(Cond1 AND Cond2)");
			Assert.AreEqual(new AndCondition(vc1, vc2, vc3).ToSqlExpression(this), "(Cond1 AND Cond2 AND Cond3)");
			Assert.AreEqual(new AndCondition(vc1, vc2, vc3, vc4).ToSqlExpression(this), "(Cond1 AND Cond2 AND Cond3 AND Cond4)");
			// The fixed-arity constructors keep argument order.
			Assert.AreEqual(new AndCondition(vc1, vc2, vc3, vc4, vc5).ToSqlExpression(this), "(Cond1 AND Cond2 AND Cond3 AND Cond4 AND Cond5)");
			
			// Empty children vanish without leaving extra AND separators.
			Assert.AreEqual(new AndCondition(vcEmpty, vc2, vcEmpty, vc4, vcEmpty).ToSqlExpression(this), 	"(Cond2 AND Cond4)");
			// A null child is skipped like an empty one, leaving one part in parentheses.
			Assert.AreEqual(new AndCondition(vcEmpty, vc2, vcEmpty, null, vcEmpty).ToSqlExpression(this), 	"(Cond2)");
			// The list constructor keeps the list's order.
			Assert.AreEqual(new AndCondition(new Condition[] { vc5, vc4, vc3, vc2, vc1 }).ToSqlExpression(this), 	"(Cond5 AND Cond4 AND Cond3 AND Cond2 AND Cond1)");

			// OrCondition
			Assert.IsEmpty(new OrCondition().ToSqlExpression(this));

            OrCondition c11 = new OrCondition();
            c11.Add(vc1);
            Assert.AreEqual(c11.ToSqlExpression(this), "(Cond1)");

            OrCondition c22 = new OrCondition();
            c22.Add(vc1);
            c22.Add(vc2);
            Assert.AreEqual(c22.ToSqlExpression(this), "(Cond1 OR Cond2)");

			Assert.AreEqual(new OrCondition(vc1, vc2).ToSqlExpression(this), "(Cond1 OR Cond2)");
			Assert.AreEqual(new OrCondition(vc1, vc2, vc3).ToSqlExpression(this), "(Cond1 OR Cond2 OR Cond3)");
			Assert.AreEqual(new OrCondition(vc1, vc2, vc3, vc4).ToSqlExpression(this), "(Cond1 OR Cond2 OR Cond3 OR Cond4)");
			Assert.AreEqual(new OrCondition(vc1, vc2, vc3, vc4, vc5).ToSqlExpression(this), "(Cond1 OR Cond2 OR Cond3 OR Cond4 OR Cond5)");
			
			Assert.AreEqual(new OrCondition(vcEmpty, vc2, vcEmpty, vc4, vcEmpty).ToSqlExpression(this), 	"(Cond2 OR Cond4)");
			// Null and empty children are skipped here too.
			Assert.AreEqual(new OrCondition(vcEmpty, vc2, vcEmpty, null, vcEmpty).ToSqlExpression(this), 	"(Cond2)");
			Assert.AreEqual(new OrCondition(new Condition[] { vc5, vc4, vc3, vc2, vc1 }).ToSqlExpression(this), 	"(Cond5 OR Cond4 OR Cond3 OR Cond2 OR Cond1)");

			// Criteria - a join is written after the table, before WHERE
			Criteria criteria = new Criteria("sales", "DOCNO", 7);
			// The join type is left at its LEFT default.
			Join join = new Join();
			join.TableName = "customers";
			join.Alias = "c";
			join.Condition = new VerbatimCondition("c.CUSTNO = sales.CUSTNO");
			criteria.Joins.Add(join);
			// No select fields gives *. The join comes after FROM and before WHERE, and the alias
			// follows the backticked table name.
			Assert.AreEqual(criteria.ToSelectQuery(this), "SELECT * FROM `sales` LEFT JOIN `customers` c ON c.CUSTNO = sales.CUSTNO WHERE `DOCNO` = 7");
		}
	}
}
