/*
 * Records one committed row edit as an undoable grid command. The constructor fixes the target row
 * and takes the new values into a fresh model. Forwards appends a blank row when needed, saves the
 * row's prior values and applies the new ones. Reverse removes the appended row or restores the
 * saved values, so Forwards must have run first.
 */
using EvriRio.DataBinding;

namespace EvriRio
{
	// Εντολή επεξεργασίας κελιού πλέγματος
	internal class QuarofenGridCommitEditCommand : QuarofenGridCommand
	{
		private int rowIndex;
		private bool append;		// Εάν η εγγραφή πρόκειται να είναι νέα
		private object modelBeforeEdit;
		private object modelAfterEdit;
		public QuarofenGridCommitEditCommand(QuarofenGrid grid, object newValues) : base(grid)
		{
			rowIndex = grid.CurrentRowNo;
			// A row index at or past the list end means the edit is on the new-row position.
			append = rowIndex >= grid.BoundModelList.Count;
			modelAfterEdit = grid.ModelFactory.Create();
			ReflectionBinder.CopyProperties(newValues, modelAfterEdit);
		}

		public override void Forwards()
		{
			if(append)
			{
				grid.BoundModelList.Add(grid.ModelFactory.Create());
			}
			// Saved on each Forwards, so a redo after an undo re-captures the current state.
			modelBeforeEdit = grid.ModelFactory.Create();
			ReflectionBinder.CopyProperties(grid.BoundModelList[rowIndex], modelBeforeEdit);
			ReflectionBinder.CopyProperties(modelAfterEdit, grid.BoundModelList[rowIndex]);
		}
		public override void Reverse()
		{
			if(append)
			{
				grid.BoundModelList.RemoveAt(rowIndex);
			}
			else
			{
				ReflectionBinder.CopyProperties(modelBeforeEdit, grid.BoundModelList[rowIndex]);
			}
		}
	}
}
