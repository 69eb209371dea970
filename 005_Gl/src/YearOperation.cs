/*
 * Base for one step of a year operation. Run stores both databases and the info in fields, then
 * calls onRun inside a transaction on the next-year database's driver. It commits on success, and
 * rolls back and rethrows on any exception. Subclasses override onRun and can use copyRecordsBlock
 * to move records between tables.
 */
using System;
using System.Windows.Forms;
using EvriRio;

namespace Gl
{
	public class YearOperation
	{
		protected string caption = string.Empty;
		public string Caption
		{
			get { return caption; }
		}


		protected GlDatabase currExecEnv;
		protected GlDatabase nextExecEnv;
		protected YearManagerInfo info;


		/// <summary>
		/// The fields set here are the only way onRun reaches the databases and options, so they
		/// are assigned before the transaction begins.
		/// </summary>
		public void Run(GlDatabase currYearDataManager, GlDatabase nextYearDataManager, YearManagerInfo info)
		{
			currExecEnv = currYearDataManager;
			nextExecEnv = nextYearDataManager;
			this.info = info;

			try
			{
				nextYearDataManager.Driver.BeginTransaction();
				onRun();
				nextYearDataManager.Driver.CommitTransaction();
			}
			catch(Exception ex)
			{
				nextYearDataManager.Driver.RollbackTransaction();
				throw ex;
			}
		}


		protected virtual void onRun()
		{
		}


		/// <summary>
		/// Every old record matching the filter gets a new record in newTable with its values
		/// copied and each listed field set to null. The record is then inserted or updated,
		/// depending on the insert flag.
		/// </summary>
		protected void copyRecordsBlock(Table oldTable, Table newTable,
			string filter, string[] fieldsToClear, bool insert)
		{
			var oldRecs = oldTable.LoadMany(filter);
			foreach(Record oldRec in oldRecs)
			{
				Record newRec = (Record)newTable.Create();
				newRec.LoadValues(oldRec);

				foreach(string fieldName in fieldsToClear)
					newRec[fieldName] = null;

				if(insert)
					newRec.Insert();
				else
					newRec.Update();
			}
		}
	}
}
