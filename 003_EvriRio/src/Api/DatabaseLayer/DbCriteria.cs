/*
 * Collects the parts of a query as raw SQL strings and values, without producing any SQL itself.
 * These are the fields, joins, where, group-by, having and order clauses, plus the distinct flag,
 * limit, offset and parameters. List properties have no setter and return the live lists, so
 * callers add to them in place; ContentValues.CreateCriteria and the sample's GradeMapping fill
 * WhereConditions and Parameters this way.
 */
using System.Collections.Generic;

namespace EvriRio.Api.DatabaseLayer {
	public class DbCriteria {
		/// <summary>
		/// One joined table: its name, the alias it is referred to by, and a list of raw condition
		/// strings.
		/// </summary>
		public class Join {
			private string targetTable;
			public string TargetTable {
				get { return targetTable; }
				set { targetTable = value; }
			}

			private string alias;
			public string Alias {
				get { return alias; }
				set { alias = value; }
			}

			private List<string> conditions = new List<string>();
			public List<string> Conditions {
				get { return conditions; }
			}
		}

		/// <summary>
		/// The one-argument constructor leaves Name null, and the sample pairs such a parameter
		/// with a ? placeholder. ContentValues instead sets Name to the key it uses in its :name
		/// placeholder.
		/// </summary>
		public class Parameter {
			public Parameter()
				: this(null, null) {
			}

			public Parameter(object value)
				: this(null, value) {
			}

			public Parameter(string name, object value) {
				Name = name;
				Value = value;
			}

			public string Name { get; set; }
			public object Value { get; set; }
		}

		/// <summary>
		/// The alias starts as "t". Limit and offset start at 0, and distinct starts as false.
		/// </summary>
		private string tableAlias = "t";
		private List<string> fieldsList = new List<string>();
		private List<string> orderList = new List<string>();
		private List<string> whereConditions = new List<string>();
		private List<Join> joins = new List<Join>();
		private List<string> groupByList = new List<string>();
		private List<string> havingConditions = new List<string>();
		private bool distinct;
		private int limit;
		private int offset;
		private List<Parameter> parameters = new List<Parameter>();

		public bool Distinct {
			get { return distinct; }
			set { distinct = value; }
		}

		public string TableAlias {
			get { return tableAlias; }
			set { tableAlias = value; }
		}

		public List<string> FieldsList {
			get { return fieldsList; }
		}

		public List<string> OrderList {
			get { return orderList; }
		}

		public List<string> WhereConditions {
			get { return whereConditions; }
		}

		public List<Join> Joins {
			get { return joins; }
		}

		public List<string> GroupByList {
			get { return groupByList; }
		}

		public List<string> HavingConditions {
			get { return havingConditions; }
		}

		public int Limit {
			get { return limit; }
			set { limit = value; }
		}

		/// <summary>
		/// Offset has a private accessor, so code outside this class cannot read or set it.
		/// </summary>
		private int Offset {
			get { return offset; }
			set { offset = value; }
		}

		public List<Parameter> Parameters {
			get { return parameters; }
		}
	}
}
