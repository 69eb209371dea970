/*
 * Returns the stored text as the SQL expression and ignores the formatter; empty text makes AND/OR
 * groups skip it.
 */
namespace EvriRio.DAL.DbCriteria
{
	public class VerbatimCondition : Condition
	{
		private string condition;

		public VerbatimCondition(string condition)
		{
			this.condition = condition;
		}

		public override string ToSqlExpression(IValueFormatter formatter)
		{
			return condition;
		}
	}
}
