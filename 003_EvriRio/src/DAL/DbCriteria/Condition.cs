/*
 * Base condition that renders as an empty string, which the combining builders treat as no
 * condition.
 */
namespace EvriRio.DAL.DbCriteria
{
	public class Condition
	{
		public virtual string ToSqlExpression(IValueFormatter formatter)
		{
			return string.Empty;
		}
	}
}
