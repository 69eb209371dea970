using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio.DAL;

namespace EvriRio
{
	/// <summary>
	/// Basic list with multi selection features.
	/// </summary>

	public class MultiSelectList
	{
		/// <summary>
		/// List entries.
		/// </summary>
	
		public class Entry : ModelBase
		{
			/// <summary>
			/// Constructor.
			/// </summary>

			public Entry()
				: this(string.Empty, string.Empty, false)
			{
			}

		    /// <summary>
		    /// Constructor.
		    /// </summary>

            public Entry(string id, string description)
				: this(id, description, false)
			{
			}

			/// <summary>
			/// Constructor.
			/// </summary>

			public Entry(string id, string description, bool selected)
			{
				// The constructor sets Id before Description, so the caption is rebuilt a second
				// time once Description is assigned; for example, Id "01" with Description "Cash"
				// ends as "01 - Cash".
				Id = id;
				Description = description;
				Selected = selected;
			}

			/// <summary>
			/// Id.
			/// </summary>

			public string Id
			{
				get
				{
					return strField("Id");
				}

				set
				{
					setField("Id", value);

					CombinedCaption = Cv.ToString(Id) + " - " + Cv.ToString(Description);
				}
			}

			/// <summary>
			/// Short description.
			/// </summary>

			public string Description
			{
				get
				{
					return strField("Description");
				}

				set
				{
					setField("Description", value);

					// Both setters rebuild CombinedCaption, so it stays in step whichever part was
					// changed last.
					CombinedCaption = Cv.ToString(Id) + " - " + Cv.ToString(Description);
				}
			}

			/// <summary>
			/// Combined id/short description.
			/// </summary>

			public string CombinedCaption
			{
				get
				{
					return strField("CombinedCaption");
				}

				set
				{
					setField("CombinedCaption", value);
				}
			}

			/// <summary>
			/// Selected.
			/// </summary>

			public bool Selected
			{
				get
				{
					return boolField("Selected");
				}

				set
				{
					setField("Selected", value);
				}
			}
		}

		private ModelList entries = new ModelList();

		/// <summary>
		/// Clear the list of items.
		/// </summary>

		public void Clear()
		{
			entries.Clear();
		}

		/// <summary>
		/// Add new entry. 
		/// </summary>

		public void Add(string id, string description, bool selected = false)
		{
			entries.Add(new Entry(id, description, selected));
		}

		/// <summary>
		/// Return count of entries.
		/// For binding with DataGridView control.
		/// </summary>

		public int Count
		{
			get
			{
				return entries.Count;
			}
		}

		/// <summary>
		/// Clear all selections (unselect).
		/// </summary>

		public void ClearSelections()
		{
			foreach (Entry entry in entries)
				entry.Selected = false;
		}

		/// <summary>
		/// Return a count of selections.
		/// </summary>

		public int CountSelections()
		{
			int count = 0;
			foreach (Entry entry in entries)
			{
				if (entry.Selected)
					count++;
			}
			return count;
		}

		/// <summary>
		/// Get an string with the selected ids that is comma separated.
		/// </summary>

		public string GetSelectedIdsString()
		{
			return QuarofenStr.ListToCommaString(GetSelectedIdsList());
		}

		/// <summary>
		/// Set an string with the selected ids that is comma separated.
		/// </summary>

		public void SetSelectedIdsString(string value)
		{
			// This is the reverse of GetSelectedIdsString, so a saved selection can be restored
			// from the same comma string.
			SetSelectedIdsList(QuarofenStr.CommaStringToList(value));
		}

		/// <summary>
		/// Get a list with the selected ids.
		/// </summary>

		public ICollection<string> GetSelectedIdsList()
		{
			List<string> result = new List<string>();
			// Ids come back in list order, not in the order they were selected.
			foreach (Entry entry in entries)
			{
				if (entry.Selected)
					result.Add(entry.Id);
			}
			return result;
		}

		/// <summary>
		/// Set a list with the selected ids.
		/// </summary>

		public void SetSelectedIdsList(ICollection<string> ids)
		{
			// This replaces the whole selection: entries whose id is not in ids are unselected.
			// Matching is exact, and a null ids throws.
			foreach (Entry entry in entries)
				entry.Selected = ids.Contains(entry.Id);
		}

		/// <summary>
		/// Let the user select (mark) one or more entries.
		/// </summary>

		public bool LetUserSelect(string message, bool showId, Form ownerForm)
		{
			// Property names are passed as strings for binding, so renaming Description,
			// CombinedCaption or Selected breaks this call.
			string property = showId ? "CombinedCaption" : "Description";
			return Quest.SelectMany(message, entries, property, "Selected", ownerForm);
		}

		/// <summary>
		/// Create an SQL where clause filter.
		/// </summary>
	
		public string CreateSqlFilter(DatabaseDriver driver, string fieldName)
		{
			List<string> fieldParts = new List<string>();
			// The field name is escaped once before the loop. Each selected id becomes one
			// equality term, with the value formatted by the driver; for example, ids A and B give
			// two terms joined by SqlSyntax.Or.
			fieldName = SqlSyntax.EscapeName(fieldName);
			foreach (Entry entry in entries)
			{
				if (entry.Selected)
					fieldParts.Add(fieldName + " = " + driver.FormatString(entry.Id));
			}
			return SqlSyntax.Or(fieldParts);
		}
	}
}
