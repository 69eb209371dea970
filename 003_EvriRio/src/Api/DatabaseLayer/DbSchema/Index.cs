/*
 * Describes one index in a table definition: its name, display caption and the ordered column
 * names it covers, plus primary and unique flags that both default to false. The constructor
 * copies the given array into its own list, so changing that array later does not affect the
 * index.
 */
using System;
using System.Collections.Generic;

namespace EvriRio.Api.DatabaseLayer.DbSchema {
	public class Index {
		private string name = string.Empty;
		private string caption = string.Empty;
		private bool primary;
		private bool unique;
		private List<string> fieldNames = new List<string>();

		public Index() {

		}

		public Index(string name, string caption, string[] fieldNames, bool primary = false, bool unique = false) {
			this.name = name;
			this.caption = caption;
			this.fieldNames.AddRange(fieldNames);
			this.primary = primary;
			this.unique = unique;
		}

		public string Name {
			get { return name; }
			set { name = value; }
		}

		public string Caption {
			get { return caption; }
			set { caption = value; }
		}

		public bool Primary {
			get { return primary; }
			set { primary = value; }
		}

		public bool Unique {
			get { return unique; }
			set { unique = value; }
		}

		/// <summary>
		/// List of field names included in this index.
		/// </summary>
		public IList<string> FieldNames {
			// Returns the internal list itself, so adding to it changes this index.
			get { return fieldNames; }
		}

		public override string ToString() {
			return Caption + " (" + Name + ")";
		}
	}
}
