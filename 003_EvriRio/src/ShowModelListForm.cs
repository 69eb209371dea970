using System;
using System.Windows.Forms;

namespace EvriRio
{
   /// <summary>
   /// Displays the lines of a group (of lines) in a grid.
   /// </summary>
   public class ShowModelListForm : QuarofenForm
   {
      private string caption;
      private ModelList list;
      private QuarofenGrid grid;
      private QuarofenGridColumnCollection columns;
      private ShowModelListZoomHandler zoomHandler;
      private int frozenColumns;

      /// <summary>
      /// Prepares displaying a list.
      /// </summary>
      /// <param name="caption">Form caption.</param>
      /// <param name="list">Model list.</param>
      /// <param name="columns">Columns to display.</param>
      public ShowModelListForm( string caption, ModelList list, QuarofenGridColumnCollection columns )
         : this( caption, list, columns, null, 0 )
      { }

      /// <summary>
      /// Prepares displaying a list.
      /// </summary>
      /// <param name="caption">Form caption.</param>
      /// <param name="list">Model list.</param>
      /// <param name="columns">Columns to display.</param>
      /// <param name="zoomHandler">A delegate to be invoked on the selected model, when Enter is pressed.</param>
      public ShowModelListForm( string caption, ModelList list, QuarofenGridColumnCollection columns, ShowModelListZoomHandler zoomHandler, int frozenColumns = 0 )
      {
         this.caption = caption;
         this.list = list;
         this.columns = columns;
         this.zoomHandler = zoomHandler;
         this.frozenColumns = frozenColumns;
         init();
      }

      /// <summary>
      /// Inits the form.
      /// </summary>
      private void init()
      {
         // Height is one row per list entry plus one header row, kept between 8 and 25. For
         // example, 3 entries give 8 rows and 40 entries give 25.
         int rows = Math.Max( 8, Math.Min( list.Count + 1, 25 ) ); // at least 8 rows, maximum 25 rows
         // Each column adds its width plus 2 for spacing, on top of the starting 10, and the total
         // is kept between 40 and 130. For example, two 20-wide columns give 10 + 22 + 22 = 54.
         int cols = 10; // start with 10 extra columns
         foreach ( QuarofenGridColumn column in columns )
         {
            cols += column.Width + 2;
         }
         cols = Math.Max( 40, Math.Min( cols, 130 ) ); // at least 40 cols, maximum 130 cols

         SetSize( rows, cols ); // rows, cols

         Text = caption;

         // create the grid
         grid = Grid( 1, 1, Rows, Cols, "Lines", columns, ModelBase.DefaultFactory );
         grid.ReadOnly = true;
         grid.DoubleClick += new EventHandler( grid_DoubleClick );
         grid.FrozenColumns = frozenColumns;

         // bind the grid to a model, with a property holding the model list
         IModel model = new ModelBase();
         // The grid's attribute name "Lines" must match this key, or the grid finds no list.
         model["Lines"] = list;
         Bind( model );
      }

      void grid_DoubleClick( object sender, EventArgs e )
      {
         // The row number is checked against the list, so a click with no current row, or on a row
         // beyond the list, is ignored.
         if ( zoomHandler != null && grid.CurrentRowNo >= 0 && grid.CurrentRowNo < list.Count )
         {
            IModel model = list[grid.CurrentRowNo];
            zoomHandler( model, this );
         }
      }

      protected override bool onProcessCmdKey( Keys keyData )
      {
         // Enter is handled only when a zoom handler is set and a row is valid; otherwise the key
         // goes to the base form.
         if ( keyData == Keys.Return && zoomHandler != null && grid.CurrentRowNo >= 0 && grid.CurrentRowNo < list.Count )
         {
            IModel model = list[grid.CurrentRowNo];
            zoomHandler( model, this );
            return true;
         }
         return base.onProcessCmdKey( keyData );
      }
   }
}
