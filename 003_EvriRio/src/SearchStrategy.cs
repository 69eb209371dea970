/*
 * Resolves text typed into a lookup field to a primary key. A single exact match is returned
 * directly; otherwise a lookup dialog opens on the table. A leading or trailing '?' or '=' forces
 * the dialog. The dialog's columns are the table's lookup columns, plus the searched field when it
 * is missing.
 */
using System;
using System.Collections.Generic;

namespace EvriRio
{
	public class SearchStrategy
	{
		/// <summary>
		/// Private, so the class is used only through its static methods.
		/// </summary>
		private SearchStrategy()
		{
		}
	
		public static PrimaryKey SearchingFor(Table table, string fieldName, string enteredText, System.Windows.Forms.Form ownerForm)
		{
			return SearchingFor(table, fieldName, enteredText, null, ownerForm);
		}
		
		public static PrimaryKey SearchingFor(Table table, string fieldName, string enteredText, string permanentSqlFilter, System.Windows.Forms.Form ownerForm)
		{
			return SearchingFor(table, fieldName, enteredText, permanentSqlFilter, false, ownerForm);
		}
		
		public static PrimaryKey SearchingFor(Table table, string fieldName, string enteredText, string permanentSqlFilter, bool searchInStartOfFieldsOnly, System.Windows.Forms.Form ownerForm)
		{
			bool wantSearchForm = false;
			// Only one marker is stripped, leading first: "?ABC" and "ABC=" both search for "ABC"
			// with the dialog, while "?ABC?" keeps "ABC?".
			if (enteredText.StartsWith("?") || enteredText.StartsWith("="))
			{
				enteredText = enteredText.Substring(1);
				wantSearchForm = true;
			}
			else if (enteredText.EndsWith("?") || enteredText.EndsWith("="))
			{
				enteredText = enteredText.Substring(0, enteredText.Length - 1);
				wantSearchForm = true;
			}

			// An empty entry, including one that was only "?", opens the dialog.
			if (enteredText.Length == 0)
			{
				wantSearchForm = true;
			}
			
			// Exact equality on the field, with the value quoted by the database driver and joined
			// to any permanent filter.
			string sqlFilter = SqlSyntax.And(fieldName + " = " + table.Database.Driver.FormatString(enteredText), permanentSqlFilter);

			// Count the records with that exact value
			long recordCount = table.Count(sqlFilter);

			// If the user doesn't want the search form and there is exactly one record, return it.
			if (!wantSearchForm && recordCount == 1)
			{
				List<PrimaryKey> pks = table.LoadIdentities(sqlFilter, null);

				// If the load does not yield exactly one key, control falls through to the dialog.
				if (pks.Count == 1)
					return pks[0];
			}

			// Otherwise open the lookup form.
			LookupForm f = new LookupForm();
			QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
			{
				bool haveFieldNameColumn = false;

				foreach (QuarofenGridColumn fgc in table.LookupColumns)
				{
					columns.Add(fgc);

					if (fgc.AttributeName == fieldName)
						haveFieldNameColumn = true;
				}

				// Appends the searched field as a column, right-aligned when numeric; it is
				// skipped when the table returns no such field.
				if (!haveFieldNameColumn)
				{
					Field field = table.Fields[fieldName];

					if (field != null)
						columns.Add(new QuarofenGridColumn(fieldName, field.Caption, field.Len, -1, field.Type == FieldType.Numeric ? System.Windows.Forms.HorizontalAlignment.Right : System.Windows.Forms.HorizontalAlignment.Left, null));
				}
			}
			f.Setup(table, fieldName, enteredText, permanentSqlFilter, columns);

			// Any result other than OK gives null; OK returns the key chosen in the dialog.
			if (f.ShowDialog(ownerForm) != System.Windows.Forms.DialogResult.OK)
				return null;
			else
				return f.SelectedPrimaryKey;
		}
	}
}
