/*
 * Maps column names to values and can turn them into a DbCriteria that matches every pair by
 * equality.
 */
using System.Collections.Generic;

namespace EvriRio.Api.DatabaseLayer {
	public class ContentValues : Dictionary<string, object> {
		public string Serialize() {
			return string.Empty;
		}

		public void Unserialize(string serialized) {

		}

		public DbCriteria CreateCriteria() {
			DbCriteria criteria = new DbCriteria();
			foreach (string field in Keys) {
				// For a key id, this adds the condition `id` = :id and a parameter named id. An
				// empty dictionary yields a criteria with no conditions.
				criteria.WhereConditions.Add("`" + field + "` = :" + field);
				criteria.Parameters.Add(new DbCriteria.Parameter(field, this[field]));
			}

			return criteria;
		}
	}
}
