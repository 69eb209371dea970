using System;
using System.Collections.Generic;

namespace EvriRio.Api.DatabaseLayer.DbSchema {
	/// <summary>
	/// Defaults to ManyToOne with an empty remote table. VerifyRelationsRemoteTables rejects a
	/// relation whose remote table is empty.
	/// </summary>
	public class Relation {
		private string name = string.Empty;
		private string caption = string.Empty;
		private RelationType type = RelationType.ManyToOne;
		private string remoteTableName = string.Empty;
		private List<string> conditions = new List<string>();

		public Relation() {

		}

		public Relation(string name, string caption, RelationType type, string remoteTableName, string[] conditions) {
			this.name = name;
			this.caption = caption;
			this.type = type;
			this.remoteTableName = remoteTableName;
			// Each condition is free-form text such as "lf1 = rf1", in the form local field,
			// operator, remote field. Nothing parses or checks these strings here.
			this.conditions.AddRange(conditions);
		}

		/// <summary>
		/// The programmatic unique name of the relation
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
		/// Relation type is one of ManyToOne, OneToMany or ManyToMany
		/// </summary>
		public RelationType Type {
			get { return type; }
			set { type = value; }
		}

		/// <summary>
		/// The remote table
		/// </summary>
		public string RemoteTableName {
			get { return remoteTableName; }
			set { remoteTableName = value; }
		}

		/// <summary>
		/// List of conditions pairs that define the relation. Each one is formed by a local field, the remote field
		/// and the operator.
		/// <para>For instance, lf1 = rf1</para>
		/// </summary>
		public IList<string> Conditions {
			get { return conditions; }
		}

		public override string ToString() {
			return Caption + " (" + Name + ")";
		}
	}
}
