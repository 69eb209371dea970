/*
 * Keeps indexes in insertion order and also in a hashtable keyed by upper-cased name, so lookups
 * by name ignore case. A later index with the same name replaces the earlier one in the hashtable,
 * while both stay in the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace EvriRio
{
	public class IndexesCollection : System.Collections.CollectionBase
	{
		private Hashtable byName = new Hashtable();

		public new void Add (Index item)
		{
			this.List.Add(item);

			// === maintain byName ===
			byName[item.Name.ToUpper()] = item;
		}

		public void Add (string name, string[] fieldNames, bool primary = false)
		{
			Add(new Index(name, fieldNames, primary));
		}

		public void Add (string name, string singleFieldName, bool primary = false)
		{
			Add(new Index(name, singleFieldName, primary));
		}

		public new Index this[int index]
		{
			get { return (Index)List[index]; }
		}

		public Index this[string name]
		{
			get 
			{ 
				name = name.ToUpper(); 
				// An unknown name gives null rather than an exception.
				return byName.ContainsKey(name) ? (Index)byName[name] : null;
			}
		}

		public bool IndexExists(string name)
		{
			foreach (object o in this)
			{
				if (((Index)o).Name.ToLower() == name.ToLower())
					return true;
			}

			return false;
		}
	}
}
