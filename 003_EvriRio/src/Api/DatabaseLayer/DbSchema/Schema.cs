using System;
using System.Collections.Generic;

namespace EvriRio.Api.DatabaseLayer.DbSchema {
	/// <summary>
	/// A database schema. Applications subclass the Schema object to define their databases and
	/// somehow register their instance so that the BusinessObjects' or the BusinessObjectList's attributes can
	/// reference a database.
	/// <para>A basic schema contains some attributes and a list of tables.</para>
	/// </summary>
	public class Schema {
		/// <summary>
		/// A schema version of 0 means no alteration has been made yet.
		/// </summary>
		private string name = string.Empty;
		private string caption = string.Empty;
		protected int version;
		private List<Table> tables = new List<Table>();

		/// <summary>
		/// The programmatic name of the database
		/// </summary>
		public string Name {
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// The displayable caption of the object
		/// </summary>
		public string Caption {
			get { return caption; }
			set { caption = value; }
		}

		/// <summary>
		/// A version number. When a table alteration occurs this value > 0 and may be used
		/// to detect when/if an alteration occurred.
		/// </summary>
		public int Version {
			get { return version; }
		}

		/// <summary>
		/// List of all tables in the database
		/// </summary>
		public IList<Table> Tables {
			get { return tables; }
		}

		/// <summary>
		/// Do a validation pass where each Table and it's relations are checked for consistency
		/// </summary>
		public void VerifyRelationsRemoteTables() {
			// Checks only that each remote table name exists in the schema. Conditions and field
			// names are not checked. It throws on the first missing table. Names are compared
			// exactly, so case matters.
			foreach (Table table in Tables) {
				foreach (Relation relation in table.Relations)
					if (tables.Find(t => t.Name == relation.RemoteTableName) == null)
						throw new Exception("Relation " + table.Name + "." + relation.Name + ", remote table " + relation.RemoteTableName + " not found");
			}
		}
	}
}
