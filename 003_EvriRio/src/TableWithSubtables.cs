/*
 * Extends a table so that a row can be loaded as a record of one of several subtables, chosen by
 * the text in its PIN_CODE column. Subtables are kept in a list that is exposed read-only and are
 * looked up by code or by enum value. Rows whose code is null or unknown fall back to the table's
 * own Create.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.IO;

namespace EvriRio
{
	public class TableWithSubtables : Table
	{
		protected List<SubTable> subTables;
		protected ReadOnlyCollection<SubTable> subTablesReadOnly;
		protected Dictionary<string, SubTable> subTablesByCode = new Dictionary<string, SubTable>();
		protected Dictionary<Enum, SubTable> subTablesByPinValue = new Dictionary<Enum, SubTable>();
	
		public TableWithSubtables (DatabaseWithTables database) : base(database)
		{
			this.subTables = new List<SubTable>();
			// The read-only view wraps the live list, so subtables added later appear through
			// SubTables.
			subTablesReadOnly = subTables.AsReadOnly();
			this.subTablesByCode = new Dictionary<string, SubTable>();

			// === init subtables ====
			this.initSubTables();
		}

		public ReadOnlyCollection<SubTable> SubTables
		{
			get { return subTablesReadOnly; }
		}

		protected virtual void initSubTables()
		{
		}

		public override object CreateAndLoad (IDataReader reader)
		{
			Record record = null;

			// === Find subtable create mehtod ====
			int iCode = reader.GetOrdinal("PIN_CODE");
			if (iCode == -1)
				record = (Record)Create();
			else if (reader.IsDBNull(iCode))
				record = (Record)Create();
			else
			{
				string code = reader.GetString(iCode);
				SubTable subTable = FindSubTableByCode(code);
				if (subTable != null)
				{
					record = (Record)subTable.Create();
				}
				else
				{
					// An unknown code is logged, and the row still loads as a plain record instead
					// of failing.
					QuarofenLog.Warning("TableWithSubtables.CreateAndLoad(): subtable not found for PIN_CODE '" + code + "'", null);
					record = (Record)Create();
				}
			}
			
			// === now load the created record with the data ===
			record.LoadFromReader(reader);			
			
			return record;
		}

		public SubTable FindSubTableByCode (string code)
		{
			if (subTablesByCode.ContainsKey(code))
				return subTablesByCode[code];

			return null;
		}

		public SubTable FindSubTableByPinValue (Enum pinEnum)
		{
			if (subTablesByPinValue.ContainsKey(pinEnum))
				return subTablesByPinValue[pinEnum];

			return null;
		}


		public QuarofenDropDownListOptions GetSubTablesDropDownOptions ()
		{
			QuarofenDropDownListOptions menu = new QuarofenDropDownListOptions();
			// Hidden subtables are left out, and the rest keep their list order.
			foreach (SubTable subTable in subTables)
			{
				if (!subTable.Hidden)
					menu.Add(subTable.Code, subTable.Title);
			}

			return menu;
		}
	}
}
