/*
 * Provides undo and redo for grid edits with the command pattern. Each command changes the grid's
 * BoundModelList in Forwards and restores it in Reverse. The manager keeps undo and redo stacks.
 * Executing a new command clears redo, and undoing moves the command onto the redo stack. Commands
 * that act on a row position read CurrentRowNo when they are constructed, so each one should be
 * built right before it is executed. Copy and paste go through the system clipboard, both as
 * copied model objects and as tab-separated text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace EvriRio
{
	class QuarofenGridCommandManager
	{
		protected Stack<QuarofenGridCommand> undoStack = new Stack<QuarofenGridCommand>();
		protected Stack<QuarofenGridCommand> redoStack = new Stack<QuarofenGridCommand>();

		public void Execute(QuarofenGridCommand command)
		{
			command.Forwards();
			// Non-undoable commands run but are not recorded.
			if (command.Undoable) undoStack.Push(command);
			// Any new command, including a copy, clears the redo history.
			redoStack.Clear();
		}

		public void Undo()
		{
			if (undoStack.Count == 0) return;
			QuarofenGridCommand command = undoStack.Pop();
			command.Reverse();
			redoStack.Push(command);
		}

		public void Redo()
		{
			if (redoStack.Count == 0) return;
			QuarofenGridCommand command = redoStack.Pop();
			command.Forwards();
			undoStack.Push(command);
		}
	}

	class QuarofenGridCommand
	{
		protected QuarofenGrid grid;
		public QuarofenGridCommand(QuarofenGrid grid) { this.grid = grid; }
		public virtual bool Undoable { get { return true; } }
		public virtual void Forwards() { }
		public virtual void Reverse() { }
	}

	class QuarofenGridCopyCommand : QuarofenGridCommand
	{
		public QuarofenGridCopyCommand(QuarofenGrid grid): base(grid)
		{}

		public override bool Undoable { get { return false; }  }

		public override void Forwards()
		{
			List<object> copiedModels = new List<object>();
			// Selected rows take precedence. With no selection, only the current row is copied, if
			// it exists.
			if (grid.SelectedModels.Count > 0)
			{
				foreach (object orgModel in grid.SelectedModels)
				{
					// Each model is copied into a new factory-made object, so the clipboard does
					// not hold the grid's own rows.
					object newModel = grid.ModelFactory.Create();
					DataBinding.ReflectionBinder.CopyProperties(orgModel, newModel);
					copiedModels.Add(newModel);
				}
			}
			else if (grid.BoundModelList != null && grid.CurrentRowNo < grid.BoundModelList.Count)
			{
				object orgModel = grid.BoundModelList[grid.CurrentRowNo];
				object newModel = grid.ModelFactory.Create();
				DataBinding.ReflectionBinder.CopyProperties(orgModel, newModel);
				copiedModels.Add(newModel);
			}

            System.Windows.Forms.DataObject dataGrid = new System.Windows.Forms.DataObject();
            // The copied list is stored under the ModelList type as its format, and paste reads it
            // back as a List<object>.
            dataGrid.SetData(typeof(ModelList), copiedModels);

            //Also by converting the copied items to string
            StringBuilder sb = new StringBuilder();
            //Iterate through our copied items
            foreach (object itm in copiedModels)
            {
                //Iterate through the displayed columns
                for (int i = 0; i < grid.Columns.Count; i++)
                {
                    //Add our text to it with a tab - always from the Columns as an attribute can be hidden
                    sb.Append(Cv.ToString(DataBinding.ReflectionBinder.GetPropertyValue(itm, grid.Columns[i].AttributeName)));
                    //Append the appropriate tab or line break
                    sb.Append(i == grid.Columns.Count - 1 ? "\r\n" : "\t");
                }
            }

            // The same text is offered under three formats so that other programs can paste it as
            // plain text.
            dataGrid.SetData(System.Windows.Forms.DataFormats.StringFormat, sb.ToString());
            //Store our UnicodeFormat(Unicode Code Page) in our DataObject
            dataGrid.SetData(System.Windows.Forms.DataFormats.UnicodeText, sb.ToString());
            //Store our TextFormat(ANSI Code Page) in our DataObject
            dataGrid.SetData(System.Windows.Forms.DataFormats.Text, sb.ToString());
            System.Windows.Forms.Clipboard.SetDataObject(dataGrid);

        }
	}

	class QuarofenGridPasteCommand : QuarofenGridCommand
	{
		private int insertIndex;
		private int linesInserted;

		public QuarofenGridPasteCommand(QuarofenGrid grid): base(grid)
		{
			// The paste position is fixed when the command is created, so redo inserts at the same
			// place.
			insertIndex = grid.CurrentRowNo;
		}


		public override void Forwards()
		{
			// The count is reset so that Reverse removes exactly the rows this run inserted.
			linesInserted = 0;
            System.Windows.Forms.IDataObject data = System.Windows.Forms.Clipboard.GetDataObject();
			// The typed-list branch only runs if the clipboard holds models under the ModelList type;
			// otherwise text is pasted.
			if (data.GetDataPresent(typeof(ModelList)))
			{ 
				//Grid Copy/Paste
				List<object> importeds = (List<object>) data.GetData(typeof(ModelList));
				linesInserted = 0;
				foreach (object importedModel in importeds)
				{					
					object newModel = grid.ModelFactory.Create();
					DataBinding.ReflectionBinder.CopyProperties(importedModel, newModel);
					grid.BoundModelList.Insert(insertIndex + linesInserted, newModel);
					linesInserted++;	
				}
			}
			else if (data.GetDataPresent(System.Windows.Forms.DataFormats.UnicodeText))
			{
				string text = (string)data.GetData(System.Windows.Forms.DataFormats.UnicodeText );
				int start = 0;
				int eol;
				// Only lines ending in CRLF are imported. For "x\ty\r\nz", one row is created and
				// "z" is dropped.
				while ((eol = text.IndexOf("\r\n", start)) != -1)
				{
					string line = text.Substring(start, eol - start);
					start = eol + 2;
					string[] fields = line.Split('\t');

					object newModel = grid.ModelFactory.Create();
					for(int i =0; i < grid.Columns.Count; i++)
					{
						string attribute = grid.Columns[i].AttributeName;
						// Missing fields set the remaining columns to null, and extra fields are
						// ignored.
						string field = i < fields.Length ? fields[i] : null;
						DataBinding.ReflectionBinder.SetPropertyValue(newModel, attribute, field);						
					}
					grid.BoundModelList.Insert(insertIndex + linesInserted, newModel );
					linesInserted++;
				}
			}
			
		}

		public override void Reverse()
		{
			// The inserted rows are contiguous from insertIndex, so removing at that index again
			// and again takes them all out.
			for (int i = 0; i < linesInserted; i++)
			{
				grid.BoundModelList.RemoveAt(insertIndex);
			}
		}
	}

	class QuarofenGridDeleteSelectionsCommand : QuarofenGridCommand
	{
		/// <summary>
		/// Parallel lists in deletion order. Each index is the row's position at the moment it was
		/// removed, after any earlier removals.
		/// </summary>
		private List<int> deletedIndexes = new List<int>();
		private List<object> deletedModels = new List<object>();

		public QuarofenGridDeleteSelectionsCommand(QuarofenGrid grid) : base(grid)
		{}

		public override void Forwards()
		{
			// On redo the selection has already been cleared, so the recorded positions are
			// replayed.
			if (deletedModels.Count > 0)
			{
				// Redo removes the same rows again, using the stored indexes in their original order.
				for (int i = 0; i < deletedIndexes.Count; i++)
				{
					grid.BoundModelList.RemoveAt(deletedIndexes[i]);
				}
				grid.SelectedModels.Clear();
				return;
			}
			if (grid.SelectedModels.Count > 0)
			{
				foreach (object orgModel in grid.SelectedModels)
				{
					int index = grid.BoundModelList.IndexOf(orgModel);
					deletedIndexes.Add(index);
					deletedModels.Add(orgModel);
					grid.BoundModelList.RemoveAt(index);
				}
			}
			else if (grid.BoundModelList != null && grid.CurrentRowNo < grid.BoundModelList.Count)
			{
				deletedIndexes.Add(grid.CurrentRowNo);
				deletedModels.Add(grid.BoundModelList[grid.CurrentRowNo]);
				grid.BoundModelList.RemoveAt(grid.CurrentRowNo);
			}
			grid.SelectedModels.Clear();
		}

		public override void Reverse()
		{
			// Reinserting in reverse order restores the positions. With rows A,B,C,D and B,D
			// selected, deletion records 1 and then 2. Reverse puts D at 2 and then B at 1, giving
			// A,B,C,D again.
			for(int i = deletedModels.Count - 1; i >= 0; i--)
			{
				int index = deletedIndexes[i];
				object orgModel = deletedModels[i];
				grid.BoundModelList.Insert(index, orgModel);
			}
		}
	}

	class QuarofenGridInsertRowCommand : QuarofenGridCommand
	{
		int rowIndex;
		public QuarofenGridInsertRowCommand(QuarofenGrid grid) : base(grid)
		{
			this.rowIndex = grid.CurrentRowNo;
		}

		public override void Forwards()
		{
			IObjectFactory factory = grid.ModelFactory;
			// A blank model from the factory goes in at the recorded row, and Reverse removes that
			// same row.
			grid.BoundModelList.Insert(rowIndex , factory.Create());
		}

		public override void Reverse()
		{
			grid.BoundModelList.RemoveAt(rowIndex);
		}
	}

	class QuarofenGridMoveRowCommand: QuarofenGridCommand
	{
		int rowIndex;
		bool upwards;

		public QuarofenGridMoveRowCommand(QuarofenGrid grid, bool upwards): base(grid)
		{
			rowIndex = grid.CurrentRowNo;
			this.upwards = upwards;
		}

		public override void Forwards()
		{
			// The row swaps with its neighbour above or below, and the grid cursor moves with it.
			int target = upwards ? rowIndex - 1 : rowIndex + 1;
			object movedModel = grid.BoundModelList[rowIndex];
			grid.BoundModelList.RemoveAt(rowIndex);
			grid.BoundModelList.Insert(target, movedModel);
			if (upwards)
			{
				grid.GoUp(1);
			}
			else
			{
				grid.GoDown(1);
			}
		}

		public override void Reverse()
		{
			// After Forwards the row sits at the neighbour position, so it is taken from there and
			// put back at rowIndex. The cursor then moves the opposite way.
			int movedPos = upwards ? rowIndex - 1 : rowIndex + 1;
			
			object movedModel = grid.BoundModelList[movedPos];
			grid.BoundModelList.RemoveAt(movedPos);			
			grid.BoundModelList.Insert(rowIndex, movedModel);
			if (upwards)
			{
				grid.GoDown(1);
			}
			else
			{
				grid.GoUp(1);
			}
		}
	}
}
