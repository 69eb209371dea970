/*
 * Describes a link from a column of a local table to the codes of one foreign record type, and
 * decides or carries out what deleting or recoding such a foreign record means for the local rows.
 * The public methods first ignore records of any other type, then check the cascade flags. The
 * virtual helpers build a filter of the key column equal to the driver-quoted code, narrowed by
 * LocalFilter when it is set, and then count, delete or update through the local table.
 */
using System;
using System.Windows.Forms;
using EvriRio.DAL;

namespace EvriRio
{
	public class ForeignReference
	{
		public Table LocalTable;
		public Type ForeignRecType;
		public string ForeignKeyFieldname;
		public bool CascadeDelete;
		public bool CascadeChangeCode;
		/// <summary>
		/// Optional extra condition joined with AND to every filter the helpers build; null leaves
		/// the key match alone.
		/// </summary>
		public string LocalFilter;

		public ForeignReference (Table localTable, Type foreignRecType, string foreignKeyFieldname, bool cascadeDelete, bool cascadeChangeCode, string localFilter = null)
	    {
			LocalTable = localTable;
			ForeignRecType = foreignRecType;
			ForeignKeyFieldname = foreignKeyFieldname;
			CascadeDelete = cascadeDelete;
			CascadeChangeCode = cascadeChangeCode;
			LocalFilter = localFilter;
		}

		public bool CanForeignRecordBeDeleted(Record foreignRec, string code)
		{
			Type recType = foreignRec.GetType();
			// The type comparison is exact, so a record of a subclass of ForeignRecType is not
			// matched.
			if (ForeignRecType != recType)
				return true;   // not our business

			// === can the foreign record be deleted without losing data ===
			if (CascadeDelete)
				return true;   // local records will be deleted via CascadeForeignRecordDeletion()

			// Without cascading, deletion is refused while any local row still holds this code.
			if (localRecordsExist(code))
				return false;

			return true;
		}

		public bool CanForeignRecordChangeCode(Record foreignRec, string code)
		{
			Type recType = foreignRec.GetType();
			if (ForeignRecType != recType)
				return true;   // not our business

			// === can the foreign record change code without losing data ===
			if (CascadeChangeCode)
				return true;   // local records will be renamed via CascadeForeignRecordCodeChange()

			if (localRecordsExist(code))
				return false;

			return true;
		}

		public void CascadeForeignRecordDeletion(Record otherRec, string code)
		{
			Type recType = otherRec.GetType();
			if (ForeignRecType != recType)
				return;   // not our business

			if (!CascadeDelete)
				return;   // no action required

			deleteLocalRecords(code);
		}

		public void CascadeForeignRecordCodeChange(Record otherRec, string oldCode, string newCode)
		{
			Type recType = otherRec.GetType();
			if (ForeignRecType != recType)
				return;   // not our business

			if (!CascadeChangeCode)
				return;   // no action required

			renameLocalRecords(oldCode, newCode);
		}

		// === Virtuals ===
		protected virtual bool localRecordsExist (string code)
		{
			string filter = ForeignKeyFieldname + " = " + LocalTable.Database.Driver.FormatString(code);
			filter = SqlSyntax.And(filter, LocalFilter);
			return LocalTable.Count(filter) > 0;
		}

		protected virtual void deleteLocalRecords (string code)
		{
			string filter = ForeignKeyFieldname + " = " + LocalTable.Database.Driver.FormatString(code);
			filter = SqlSyntax.And(filter, LocalFilter);
			LocalTable.MassDelete(filter);
		}

		protected virtual void renameLocalRecords (string oldCode, string newCode)
		{
			// The SET expression and the filter quote codes through the same driver; for example,
			// renaming A1 to B2 updates the key to B2 in the rows where it equals A1.
			string changesExpression = ForeignKeyFieldname + " = " + LocalTable.Database.Driver.FormatString(newCode);

			string filter = ForeignKeyFieldname + " = " + LocalTable.Database.Driver.FormatString(oldCode);
			filter = SqlSyntax.And(filter, LocalFilter);

			LocalTable.MassUpdate(changesExpression, filter);
		}
	}
}
