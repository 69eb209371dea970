using System;
using System.Collections.Generic;

namespace EvriRio.Api.DatabaseLayer.DbSchema {
	/// <summary>
	/// The definition of a database table.
	/// </summary>
	public class Table {
		/// <summary>
		/// A table's name must be unique within a schema, because relations find their remote table
		/// by name.
		/// </summary>
		private string name = string.Empty;
		private string caption = string.Empty;
		private List<Field> fields = new List<Field>();
		private List<Index> indexes = new List<Index>();
		private List<Relation> relations = new List<Relation>();

		/// <summary>
		/// The programmatic name of the table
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
		/// List of fields in the table
		/// </summary>
		public IList<Field> Fields {
			get { return fields; }
		}

		/// <summary>
		/// List of indexes in the table
		/// </summary>
		public IList<Index> Indexes {
			get { return indexes; }
		}

		/// <summary>
		/// List of relation to other objects' tables
		/// </summary>
		public IList<Relation> Relations {
			get { return relations; }
		}

		/// <summary>
		/// Adds standard Create/Update date and user fields in the table
		/// </summary>
		public void AddStandardAuditFields() {
			// Adds four columns to the end of the table. Calling this twice adds duplicate
			// columns.
			Fields.Add(new Field("CreateDate", "Δημιουργία", FieldType.DateTime, 20));
			Fields.Add(new Field("CreateUser", "Χρήστης δημιουργίας", FieldType.String, 20));
			Fields.Add(new Field("UpdateDate", "Ενημέρωση", FieldType.DateTime, 20));
			Fields.Add(new Field("UpdateUser", "Χρήστης ενημέρωσης", FieldType.String, 20));
		}

		public override string ToString() {
			return Caption + " (" + Name + ")";
		}
	}
}
