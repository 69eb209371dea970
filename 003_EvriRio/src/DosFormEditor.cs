/*
 * Edits the lines of a DosForm in a grid. Setting DosForm copies its DbfEntries into the bound
 * 'Lines' list, and committing (F10) copies the edited rows back. The constructor builds the grid
 * through postInit, so a DosForm can only be assigned after construction. Esc asks for
 * confirmation before cancelling.
 */
using System.Windows.Forms;

namespace EvriRio 
{	
	public class DosFormEditor : QuarofenForm
	{
		private DosForm dosForm;
		private QuarofenGrid grid;
		private QuarofenGridColumnCollection gridColumns;
		private IModel formModel;
		
		public DosFormEditor()
		{
			this.KeyPreview = true;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Φόρμα εκτύπωσης DOS";
			postInit();
		}
		
		public DosForm DosForm { 
			get { return dosForm;}
			// Every assignment rebinds the form, so the grid shows the new entries right away.
			set { dosForm = value; scatter(); }
		}
		
		public void postInit()
		{
			this.formModel = new ModelBase();
			this.gridColumns = new QuarofenGridColumnCollection();
			this.gridColumns.Add(new QuarofenGridColumn("KEYSTR", "KeyStr", 20, -1, HorizontalAlignment.Left, null));
			this.gridColumns.Add(new QuarofenGridColumn("LF", "LF", 2, -1, HorizontalAlignment.Right, null));
			this.gridColumns.Add(new QuarofenGridColumn("XPOS", "XPos", 4, -1, HorizontalAlignment.Right, null));
			this.gridColumns.Add(new QuarofenGridColumn("VARIABLE", "Variable", 40, -1, HorizontalAlignment.Left, null));
			this.gridColumns.Add(new QuarofenGridColumn("NAME", "Name", 32, -1, HorizontalAlignment.Left, null));
			this.gridColumns.Add(new QuarofenGridColumn("PIC", "Pic", 40, -1, HorizontalAlignment.Left, null));
			
			// The 'Lines' name ties this grid to the list that scatter fills and gather reads.
			this.grid = Grid(1, 1, 24, 100, "Lines", gridColumns, ModelBase.DefaultFactory);
			this.grid.AllowAppend = false;
			this.grid.AllowDelete = false;
			this.grid.AllowEdit = true;
			this.grid.FullRowNavigation = false;
			
			this.Say(25, 1, "Esc: Ακύρωση   F10: Καταχώρηση");
			
			// This model replaces the one created above, and it is the one that stays bound.
			this.formModel = new ModelBase();
			this.formModel["Lines"] = new ModelList();
			this.Bind(this.formModel);
		}
		
		protected override bool onBeforeEscape()
		{
			return Quest.Confirm("Ακύρωση - Είστε σίγουρος;", this);
		}

		protected override bool onBeforeCommit()
		{
			return gather();
		}
		
		private void scatter()
		{
			// The list is cleared first, so a null DosForm leaves an empty grid rather than the
			// previous entries.
			this.formModel.RelatedModelList("Lines").Clear();
			if (this.dosForm != null)
				this.formModel.RelatedModelList("Lines").AddRange(this.dosForm.DbfEntries.ToModelList());
			this.Bind(this.formModel);
		}

		private bool gather()
		{
			// With no DosForm nothing is written, yet the commit still goes ahead.
			if (this.dosForm == null) return true;
			ModelList rows = this.formModel.RelatedModelList("Lines");
			this.dosForm.DbfEntries.FromModelList(rows);
			
			return true;
		}
    }
	
}
