/*
 * Environment for the income/expense module. It holds the current SxDatabase and a working date
 * that starts as today, and raises SxTablesChanged or WorkingDateChanged when either is assigned,
 * so listeners can refresh.
 */
using System;
using System.Windows.Forms;
using Em;
using EvriRio;

namespace Sx
{
	//=============================================================================================
	public class SxEnvironment : QuarofenEnvironment
	{
		private SxDatabase sxTables = null;
		private DateTime workingDate = DateTime.Today;

		//-----------------------------------------------------------------------------
		public SxEnvironment() { }
		public SxEnvironment(QuarofenEnvironment other) : base(other) { }

		//-----------------------------------------------------------------------------
		public DateTime WorkingDate
		{
			get { return workingDate; }
			set
			{
				// The event fires on every assignment, even when the new date equals the old one.
				workingDate = value;
				if (WorkingDateChanged != null) WorkingDateChanged(this, EventArgs.Empty);
			}
		}

		//-----------------------------------------------------------------------------
		public event EventHandler WorkingDateChanged = null;

		//-----------------------------------------------------------------------------
		public SxDatabase SxTables
		{
			get { return sxTables; }
			set 
			{
				// This is a reference comparison, so assigning the same database again raises no
				// event. Null is a valid value and does raise one.
				if (sxTables != value)
				{
					sxTables = value;
					onSxTablesChanged();
				}
			}
		}

		//-----------------------------------------------------------------------------
		protected virtual void onSxTablesChanged()
		{
			if (SxTablesChanged != null) SxTablesChanged(this, EventArgs.Empty);
		}

		//-----------------------------------------------------------------------------
		public event EventHandler SxTablesChanged = null;
	}
}
