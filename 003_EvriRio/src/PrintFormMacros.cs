/*
 * Holds named macro values for a print form. They are kept in insertion order through
 * CollectionBase's list and also in a hashtable keyed by Variable for lookup by name. Set changes
 * the value of an existing macro or appends a new one; the Record overloads first read the value
 * from a field of the record.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using System.IO;
namespace EvriRio {
	public class PrintFormMacro {
		#region vars
		public String Title;
		public String Variable;
		public Object Value;
		#endregion
		#region ctor
		public PrintFormMacro() {
			Title = String.Empty;
			Variable = String.Empty;
			Value = null;
		}

		public PrintFormMacro(String title, String variable, Object value) {
			Title = title;
			Variable = variable;
			Value = value;
		}
		#endregion
	}


	public class PrintFormMacros : System.Collections.CollectionBase {
		#region vars
		private Hashtable byVariables = new Hashtable();
		#endregion
		#region collection
		public void Add(PrintFormMacro item) {
			List.Add(item);
			// Adding the same Variable twice keeps both entries in the list. The hashtable points
			// only at the newer entry, so name lookup and Set see only that one.
			byVariables[item.Variable] = item;
		}
		public void Add(String title, string variable, object value) {
			PrintFormMacro macro = new PrintFormMacro(title, variable, value);
			Add(macro);
		}
		
		public PrintFormMacro this[int index] {
			get {
				return (PrintFormMacro)List[index];
			}
		}

		public PrintFormMacro this[string variable]
		{
			get {
				// Tries the exact key, then the upper-case key, then the lower-case key. For
				// example, "Total" finds "TOTAL" but not "ToTal". A null variable throws from
				// Hashtable.
				if (byVariables.ContainsKey(variable)) {
					return byVariables[variable] as PrintFormMacro;
				} else if (byVariables.ContainsKey(variable.ToUpper())) {
					return byVariables[variable.ToUpper()] as PrintFormMacro;
				} else if (byVariables.ContainsKey(variable.ToLower())) {
					return byVariables[variable.ToLower()] as PrintFormMacro;
				} else {
					return null;
				}
			}
		}

		public void Set(string title, string variable, object value) {
			PrintFormMacro macro = this[variable];
			if (macro == null) {
				// Title is used only when a macro is created; an existing macro keeps its title.
				macro = new PrintFormMacro(title, variable, null);
				Add(macro);
			}
			macro.Value = value;
		}

		public void Set(string title, string variable, Record record, string recValueName) {
			// A null record still creates or updates the macro, with a null value.
			Object val = record == null ? null : record[recValueName];
			Set(title, variable, val);
		}

		public void Set(string variable, object value) {
			Set(String.Empty, variable, value);
		}

		public void Set(string variable, Record record, string recValueName) {
			Set(String.Empty, variable, record, recValueName);
		}
		#endregion
		#region local operations
		public void printHashTable() {
			// Overwrites recordLog.txt in the application base directory. Each line is a key and
			// its macro's ToString(), in hashtable order rather than insertion order.
			StreamWriter w = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory+"\\recordLog.txt");
			foreach (DictionaryEntry d in byVariables) {
				w.WriteLine("{0}: {1}", d.Key, d.Value);
			}
			w.Close();
		}
		#endregion
	}
}
