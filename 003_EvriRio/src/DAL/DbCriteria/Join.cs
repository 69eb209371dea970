/*
 * Public fields describing one JOIN for Criteria.ToSelectQuery; the type defaults to LEFT.
 */
namespace EvriRio.DAL.DbCriteria
{
	public class Join
	{
		public string JoinType = "LEFT";
		public string TableName;
		public string Alias;
		public Condition Condition;
	}
}
