/*
 * Holds an index definition: a name, its ordered field names and whether it is primary. Every
 * constructor copies the given fields into a new list, so later changes to the caller's array or
 * list don't reach the index.
 */
using System;
using System.Collections.Generic;

namespace EvriRio
{
	public class Index
	{
		public string Name;
		public List<string> FieldNames;
		public bool Primary;

		public Index (string name, string[] fieldNames, bool primary = false)
		{
			this.Name = name;

			FieldNames = new List<string>();
			FieldNames.AddRange(fieldNames);

			this.Primary = primary;
		}

		public Index (string name, List<string> fieldNames, bool primary = false)
		{
			this.Name = name;

			FieldNames = new List<string>();
			FieldNames.AddRange(fieldNames);

			this.Primary = primary;
		}

		public Index (string name, string singleFieldName, bool primary = false) : this(name, new string[] { singleFieldName }, primary)
		{
		}
	}
}
