/*
 * Edits the lot rows of one item in a grid and offers two views of the selected lot. The
 * constructor loads the item record, builds the screen and then binds a model. That model's
 * "Lines" list holds the item's lot records, and it is the list that saveRecords writes back and
 * that the menu commands read the current lot from. Saving replaces the item's lots inside one
 * driver transaction. Alt+P, Alt+T or the popup menu open a monthly balance table or a ledger
 * report for the current grid row.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Executor;

namespace Em
{
	public class ItemLotsForm : EvriRio.QuarofenForm
	{
		private EmDatabase database;
		private bool readOnly;
		
		private ItemRec itemRec;
		/// <summary>
		/// Holds ITEM and DESCRIP for the header and "Lines" for the grid. It is created in
		/// loadRecords and read by the save and menu code, so it must exist before any of them run.
		/// </summary>
		private ModelBase formModel;
		
		/// <summary>
		/// Kept so the menu commands can read CurrentRowNo to find the selected lot.
		/// </summary>
		private QuarofenGrid grid;

		/// <summary>
		/// itemCode is resolved once through Items.LoadRec. The window title, the decimals of the
		/// quantity columns and every saved line all come from that record. drawScreen declares the
		/// ITEM, DESCRIP and "Lines" targets that loadRecords then fills under the same names.
		/// </summary>
		public ItemLotsForm( EmDatabase database, string itemCode, bool readOnly )
		{
			this.database = database;
			this.itemRec = database.Items.LoadRec( itemCode );
			this.readOnly = readOnly;

			this.Text = "Παρτίδες - " + itemRec.Descrip;
			
			drawScreen();
			loadRecords();
		}

		#region Screen
		private void drawScreen()
		{
			QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
			columns.Add( new QuarofenGridColumn( "LOT_ID", "Αρ. Παρτίδας", 20, new QuarofenTextBoxValidateHandler( showLots_validateLotId ) ) );
			columns.Add( new QuarofenGridColumn( "CREATION", "Δημιουργία", 10, new QuarofenTextBoxValidateHandler( showLots_validateDate ) ) );
			columns.Add( new QuarofenGridColumn( "EXPIRATION", "Λήξη", 10, new QuarofenTextBoxValidateHandler( showLots_validateDate ) ) );
			columns.Add( new QuarofenGridColumn( "REFERENCE", "Αιτιολογία", 20, -1, HorizontalAlignment.Left, null ) );
			// The balance column shows as many decimals as the item's Dekadika. Its validator
			// rejects every entry, so the balance can be viewed but not typed.
			columns.Add( new QuarofenGridColumn( "YPOL_QTY", "Υπόλοιπο", 12, itemRec.Dekadika, HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler( showLots_validateYpol ) ) );

			SetSize( 20, 90 );
			Say( 1, 1, "Είδος" );
			Show( 1, 8, 18, "ITEM", -1, HorizontalAlignment.Left );
			Show( 1, 29, 35, "DESCRIP", -1, HorizontalAlignment.Left );
			PopupMenuButton( 1, 67, 12, "Επιλογές" );

			Line( 2, 1, 90 );
			// The grid binds to the model's "Lines" list and uses ItemLots as its table. readOnly
			// is applied only after the grid exists.
			grid = Grid( 3, 1, 18, 90, "Lines", columns, database.ItemLots );
			grid.BeforeEdit += new QuarofenGridBeforeEditHandler( grid_BeforeEdit );
			grid.ReadOnly = readOnly;
		}

		/// <summary>
		/// Reports false for column number 4 whatever the grid state. Every other column passes
		/// through the grid's ReadWrite flag.
		/// </summary>
		private bool grid_BeforeEdit( QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, Form ownerForm )
		{
			if( sender.CurrentColNo == 4 )
				return false;
			else
				return sender.ReadWrite;
		}

		/// <summary>
		/// A trailing "?" asks for a generated code. The whole typed text, for example "A?", goes
		/// to NextCodeStrategy, scoped to ItemLots rows whose ITEM is this item. Empty text, typed
		/// or returned, fails validation.
		/// </summary>
		private bool showLots_validateLotId( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
		{
			if( text.EndsWith( "?" ) )
			{
				EvriRio.Strategies.NextCodeStrategy nextCodeStrategy = new EvriRio.Strategies.NextCodeStrategy( database.ItemLots, "LOT_ID", text, "ITEM = " + database.Driver.FormatString( itemRec.Item ) );
				text = nextCodeStrategy.GetNextCode();
			}
			return (text.Length > 0);
		}

		/// <summary>
		/// Round-trips the text through Cv so the cell holds the form Cv.ToString produces. It
		/// always accepts.
		/// </summary>
		private bool showLots_validateDate( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
		{
			DateTime converted = Cv.ToDateTime( text );
			text = Cv.ToString( converted );
			return true;
		}

		private bool showLots_validateYpol( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
		{
			// Το υπόλοιπο δεν αλλάζει από το χρήστη
			return false;
		}
		#endregion

		#region Load and Save Records
		private void loadRecords()
		{
			formModel = new ModelBase();

			// Headliners
			formModel["ITEM"] = itemRec.Item;
			formModel["DESCRIP"] = itemRec.Descrip;

			// Detailers
			formModel["Lines"] = database.ItemLots.LoadRecordsOfItem( itemRec.Item );

			// Binding happens after all three keys are set, so header and grid receive their data
			// in one step.
			Bind( formModel );
		}
		
		/// <summary>
		/// The base commit runs before the records are written.
		/// </summary>
		protected override void onCommit()
		{
			base.onCommit();
			saveRecords();
		}
		
		/// <summary>
		/// Works as delete-then-rewrite: the item's stored lots are removed and every row in
		/// "Lines" is written back, all in one transaction. Lots removed from the grid therefore
		/// disappear from the table.
		/// </summary>
		private void saveRecords()
		{
			try
			{
				database.Driver.BeginTransaction();
				database.ItemLots.DeleteRecordsOfItem( itemRec.Item );

				foreach( ItemLotRec rec in formModel.RelatedModelList( "Lines" ) )
				{
					// Stamps each line with the item's code and description, so new rows get the
					// right key without the user entering it.
					rec.Item = itemRec.Item;
					rec.Descrip = itemRec.Descrip;

					if( database.ItemLots.RecExists( rec.GetPrimaryKey() ) ) 
						rec.Update();
					else 
						rec.Insert();
				}
				database.Driver.CommitTransaction();
			}
			catch( Exception ex )
			{
				// Any failure undoes the delete and the writes together. The error is shown but
				// not rethrown, so onCommit still returns normally.
				database.Driver.RollbackTransaction();
				Quest.Inform( "Σφάλμα κατά την αποθήκευση των εγγραφών:\r\n" + ex.Message, this, null );
			}
		}
		#endregion

		#region Menu commands
		protected override bool onProcessCmdKey( Keys keyData )
		{
			// These shortcuts match the labels shown in the popup menu; any other key goes to the
			// base form.
			if( keyData == ( Keys.P | Keys.Alt ) ) 
			{
				showYpoloipa();
				return true;
			}
			else if( keyData == ( Keys.T | Keys.Alt ) ) 
			{
				showKartella();
				return true;
			}
			else
				return base.onProcessCmdKey( keyData );
		}

		protected override void getPopupMenuItems( Menu.MenuItemCollection items )
		{
			items.Add( new MenuItem( "Υπόλοιπα\tAlt+P", delegate( object o, EventArgs e ) { showYpoloipa(); } ) );
			items.Add( new MenuItem( "Καρτέλλα\tAlt+T", delegate( object o, EventArgs e ) { showKartella(); } ) );
		}

		private void showYpoloipa()
		{
			// The row list is fetched first so the guard can compare CurrentRowNo with its Count.
			// A negative index or one past the end returns without showing anything.
			ModelList rows = this.formModel.RelatedModelList( "Lines" );
			
			// Dont proceed if grid is empty
			if( grid.CurrentRowNo < 0 || grid.CurrentRowNo >= rows.Count )
				return;

			ItemLotRec lot = (ItemLotRec)rows[grid.CurrentRowNo];
			string caption = "Υπόλοιπα παρτίδας - " + lot.LotId;

			// Ends up with 14 rows: the opening row, one row per month, and a totals row.
			ModelList detailRows = new ModelList();

			QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
			columns.Add( new QuarofenGridColumn( "Period", "Περίοδος", 15, -1, HorizontalAlignment.Left, null ) );
			columns.Add( new QuarofenGridColumn( "ImpQty", "Εισαγωγές ποσότ.", 15, itemRec.Dekadika, HorizontalAlignment.Right, null ) );
			columns.Add( new QuarofenGridColumn( "ImpVal", "Εισαγωγές αξία", 15, 2, HorizontalAlignment.Right, null ) );
			columns.Add( new QuarofenGridColumn( "ExpQty", "Εξαγωγές ποσότ.", 15, itemRec.Dekadika, HorizontalAlignment.Right, null ) );
			columns.Add( new QuarofenGridColumn( "ExpVal", "Εξαγωγές αξία", 15, 2, HorizontalAlignment.Right, null ) );

			string[] months = new string[] { "Ιανουάριος", "Φεβρουάριος", "Μάρτιος", "Απρίλιος", "Μάιος", "Ιούνιος", "Ιούλιος", "Αύγουστος", "Σεπτέμβριος", "Οκτώβριος", "Νοέμβριος", "Δεκέμβριος" };

			decimal totalImpQty = 0;
			decimal totalImpVal = 0;
			decimal totalExpQty = 0;
			decimal totalExpVal = 0;
			IModel dRow;

			// The opening row comes from the lot's Ap* fields, and those values also seed the four
			// running totals.
			dRow = new ModelBase();
			dRow["Period"] = "Απογραφή";
			dRow["ImpQty"] = lot.ApEisQty;
			dRow["ImpVal"] = lot.ApEisAj;
			dRow["ExpQty"] = lot.ApExQty;
			dRow["ExpVal"] = lot.ApExAj;
			detailRows.Add( dRow );
			
			totalImpQty += lot.ApEisQty;
			totalImpVal += lot.ApEisAj;
			totalExpQty += lot.ApExQty;
			totalExpVal += lot.ApExAj;

			for( int i = 0; i < 12; i++ )
			{
				// Import columns read slot i+12 and export columns read slot i. For i = 0 that is
				// slots 12 and 0, and for i = 11 it is slots 23 and 11.
				decimal diffImpQty = QuarofenStr.GetMonthlySum( lot.YpoloipaQtys, i + 12 );
				decimal diffImpVal = QuarofenStr.GetMonthlySum( lot.YpoloipaValues, i + 12 );
				decimal diffExpQty = QuarofenStr.GetMonthlySum( lot.YpoloipaQtys, i );
				decimal diffExpVal = QuarofenStr.GetMonthlySum( lot.YpoloipaValues, i );

				dRow = new ModelBase();
				dRow["Period"] = months[i];
				dRow["ImpQty"] = diffImpQty;
				dRow["ImpVal"] = diffImpVal;
				dRow["ExpQty"] = diffExpQty;
				dRow["ExpVal"] = diffExpVal;
				detailRows.Add( dRow );
				
				totalImpQty += diffImpQty;
				totalImpVal += diffImpVal;
				totalExpQty += diffExpQty;
				totalExpVal += diffExpVal;
			}

			// The totals row is the opening row plus the twelve monthly rows, column by column.
			dRow = new ModelBase();
			dRow["Period"] = "Σύνολα";
			dRow["ImpQty"] = totalImpQty;
			dRow["ImpVal"] = totalImpVal;
			dRow["ExpQty"] = totalExpQty;
			dRow["ExpVal"] = totalExpVal;
			detailRows.Add( dRow );

			ShowModelListForm form = new ShowModelListForm( caption, detailRows, columns );
			form.ShowDialog( this );
		}

		private void showKartella()
		{
			ModelList rows = this.formModel.RelatedModelList( "Lines" );

			// Dont proceed if grid is empty
			if( grid.CurrentRowNo < 0 || grid.CurrentRowNo >= rows.Count )
				return;

			ItemLotRec lot = (ItemLotRec)rows[grid.CurrentRowNo];
			
			ItemsLotsKartellesReport report = new ItemsLotsKartellesReport( database );
			ItemsLotsKartellesReport.Criteria criteria = (ItemsLotsKartellesReport.Criteria)report.CreateCriteria();
			// Narrows the report to this lot, the current company and the current year.
			criteria.SetForSpecificLot( lot.Item, lot.LotId, database.Company.Id, database.Year );

			Executor executor = new Executor( report, database.Environment, database.PresetCriteria, this );
			// A null result ends the command without running the report.
			ReportOutputInfo oInfo = executor.SelectOutput( true, null, null );
			if( oInfo == null )
				return;
			
			// The zoom handler is attached only after an output is chosen, just before the report
			// runs.
			executor.Zoom += new ExecutorZoomHandler( EmLogic.ZoomRecord );
			executor.Execute( criteria, oInfo );
		}
		#endregion
	}
}
