/*
 * Edits the serial-number rows of one item in a grid and, for the selected serial number, shows
 * its history, installation or warranty. Loading, binding and saving follow the lot form: a model
 * with ITEM, DESCRIP and a "Lines" list from ItemSerialNums, rewritten in one transaction on
 * commit. The history command goes back one year at a time, opening a separate EmDatabase for each
 * year. It collects rows from SaleLines, PurchaseLines, DiakinisiLines, Paragogi, ParagogiLines,
 * CorrectionLines, WorkNotes and WorkNoteItems, sorts them by date and can zoom into each source
 * record.
 */
using System;
using System.Windows.Forms;
using EvriRio;

namespace Em
{
	public class ItemSerialNumsForm : EvriRio.QuarofenForm
	{
		private EmDatabase database;
		private bool readOnly;
		
		private ItemRec itemRec;
		private ModelBase formModel;
		
		private QuarofenGrid grid;

		/// <summary>
		/// The item record is loaded once. Its code scopes every query on this form, and its
		/// Dekadika sets the balance decimals.
		/// </summary>
		public ItemSerialNumsForm( EmDatabase database, string itemCode, bool readOnly )
		{
			this.database = database;
			this.itemRec = database.Items.LoadRec( itemCode );
			this.readOnly = readOnly;

			this.Text = "Σειριακοί αριθμοί - " + itemRec.Descrip;
			
			drawScreen();
			loadRecords();
		}

		#region Screen
		private void drawScreen()
		{
			QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
			columns.Add( new QuarofenGridColumn( "SN", "Σειριακός", 18, new QuarofenTextBoxValidateHandler( showSNs_validateSerialNum ) ) );
			columns.Add( new QuarofenGridColumn( "REFERENCE", "Αιτιολογία", 30, -1, HorizontalAlignment.Left, null ) );
			// The balance column's validator rejects every entry, so the value can be viewed but
			// not typed.
			columns.Add( new QuarofenGridColumn( "YPOL_QTY", "Υπόλοιπο", 12, itemRec.Dekadika, HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler( showSNs_validateYpol ) ) );

			SetSize( 20, 80 );
			Say( 1, 1, "Είδος" );
			Show( 1, 8, 18, "ITEM", -1, HorizontalAlignment.Left );
			Show( 1, 29, 35, "DESCRIP", -1, HorizontalAlignment.Left );
			PopupMenuButton( 1, 67, 12, "Επιλογές" );

			Line( 2, 1, 80 );
			grid = Grid( 3, 1, 18, 80, "Lines", columns, database.ItemSerialNums );
			grid.ReadOnly = readOnly;
		}

		/// <summary>
		/// A trailing "?" has the whole text replaced by NextCodeStrategy over the SN column,
		/// scoped to this item's rows. An empty result or empty input is rejected.
		/// </summary>
		private bool showSNs_validateSerialNum( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
		{
			if( text.EndsWith( "?" ) )
			{
				EvriRio.Strategies.NextCodeStrategy nextCodeStrategy = new EvriRio.Strategies.NextCodeStrategy( database.ItemSerialNums, "SN", text, "ITEM = " + database.Driver.FormatString( itemRec.Item ) );
				text = nextCodeStrategy.GetNextCode();
			}
			return (text.Length > 0);
		}

		private bool showSNs_validateYpol( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm )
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
			formModel["Lines"] = database.ItemSerialNums.LoadRecordsOfItem( itemRec.Item );

			Bind( formModel );
		}
		
		protected override void onCommit()
		{
			base.onCommit();
			// The base commit runs first, then the grid rows are written.
			saveRecords();
		}
		
		/// <summary>
		/// All stored serial numbers of the item are deleted and every grid row is written back, so
		/// rows removed from the grid are dropped from the table.
		/// </summary>
		private void saveRecords()
		{
			try
			{
				database.Driver.BeginTransaction();
				database.ItemSerialNums.DeleteRecordsOfItem( itemRec.Item );

				foreach( ItemSerialNumRec rec in formModel.RelatedModelList( "Lines" ) )
				{
					// Every saved line is stamped with the item's code and description.
					rec.Item = itemRec.Item;
					rec.Descrip = itemRec.Descrip;

					if( database.ItemSerialNums.RecExists( rec.GetPrimaryKey() ) ) 
						rec.Update();
					else 
						rec.Insert();
				}
				database.Driver.CommitTransaction();
			}
			catch( Exception ex )
			{
				// A failure rolls back the delete and all writes together. The message is shown
				// and the exception is not rethrown.
				database.Driver.RollbackTransaction();
				Quest.Inform( "Σφάλμα κατά την αποθήκευση των εγγραφών:\r\n" + ex.Message, this, null );
			}
		}
		#endregion

		#region Menu commands
		/// <summary>
		/// Alt+I, Alt+S and Alt+W match the popup menu labels; other keys go to the base form.
		/// </summary>
		protected override bool onProcessCmdKey( Keys keyData )
		{
			if( keyData == ( Keys.I | Keys.Alt ) ) 
			{
				showHistory();
				return true;
			}
			else if( keyData == ( Keys.S | Keys.Alt ) ) 
			{
				showInstallation();
				return true;
			}
			else if( keyData == ( Keys.W | Keys.Alt ) )
			{
				showWarranty();
				return true;
			}
			else
				return base.onProcessCmdKey( keyData );
		}

		protected override void getPopupMenuItems( Menu.MenuItemCollection items )
		{
			items.Add( new MenuItem( "Ιστορικό\tAlt+I", delegate( object o, EventArgs e ) { showHistory(); } ) );
			// A "-" entry adds a separator between the history command and the two lookups.
			items.Add( "-" );
			items.Add( new MenuItem( "Εμφάνιση εγκατάστασης\tAlt+S", delegate( object o, EventArgs e ) { showInstallation(); } ) );
			items.Add( new MenuItem( "Εμφάνιση εγγύησης\tAlt+W", delegate( object o, EventArgs e ) { showWarranty(); } ) );
		}

		private void showHistory()
		{
			// The guard returns silently when no valid row is selected, for example on an empty
			// grid.
			ModelList rows = this.formModel.RelatedModelList( "Lines" );
			
			// Dont proceed if grid is empty
			if( grid.CurrentRowNo < 0 || grid.CurrentRowNo >= rows.Count )
				return;

			ItemSerialNumRec rec = (ItemSerialNumRec)rows[grid.CurrentRowNo];
			ModelList historyRows = new ModelList();

			// Starts at the open year and steps back with Previous. There are at most five years:
			// the current year and up to four earlier ones. The walk stops at the first year whose
			// database is missing or fails.
			Year year = database.Year;
			for( int i = 0; i < 5; i++ )
			{
				if( !showHistory_gatherHistoryFromYear( rec.SerialNum, historyRows, year ) )
					break;
				else
					year = year.Previous();
			}
			
			// Rows from all years and all sources are mixed, so they are sorted on INVDTE before
			// display.
			historyRows.Sort( "INVDTE" );
			QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
			columns.Add( new QuarofenGridColumn( "INVDTE", "Ημ/νία", 8, -1, HorizontalAlignment.Left, null ) );
			columns.Add( new QuarofenGridColumn( "TXN_TYPE", "Κίνηση", 12, -1, HorizontalAlignment.Left, null ) );
			columns.Add( new QuarofenGridColumn( "TXN_TITLE", "Τίτλος", 20, -1, HorizontalAlignment.Left, null ) );
			columns.Add( new QuarofenGridColumn( "TXN_ID", "Παρ/κό", 12, -1, HorizontalAlignment.Left, null ) );
			columns.Add( new QuarofenGridColumn( "COMPANY", "Συμβαλλόμενος", 30, -1, HorizontalAlignment.Left, null ) );

			// The zoom handler reaches the source record through the "relatedRecord" key that
			// every history row carries.
			ShowModelListForm form = new ShowModelListForm( "Ιστορικό Σειριακού Αριθμού - " + rec.SerialNum, historyRows, columns, new ShowModelListZoomHandler( showHistory_zoomHandler ), 0 );
			form.ShowDialog( this );
		}

		/// <summary>
		/// Adds rows to the caller's list and returns true on success. It returns false if that
		/// year's database does not exist or any step throws. Rows added before a failure stay in
		/// the list.
		/// </summary>
		private bool showHistory_gatherHistoryFromYear( string serialNum, ModelList rows, Year year )
		{
			// A separate database object for the given year, same environment and company. It is
			// opened and closed here and never touches the form's own database.
			EmDatabase hdb = new EmDatabase( database.Environment, database.Company.Id, year );

			if( !hdb.DatabaseExists() )
				return false;

			try
			{
				hdb.OpenDatabase( false );

				// The item is compared exactly, and the serial number through a LIKE on
				// SERIALNUMS_LIST built by EscapeLike. This filter is reused for most of the line
				// tables below.
				string pk = "ITEM = " + database.Driver.FormatString( itemRec.Item ) + 
					" AND SERIALNUMS_LIST LIKE " + hdb.Driver.EscapeLike( serialNum, true, true, false );

				foreach( SaleLineRec saleLine in hdb.SaleLines.LoadMany( pk ) )
				{
					IModel row = new ModelBase();
					row["relatedRecord"] = saleLine;
					row["INVDTE"] = saleLine.InvDate;
					row["TXN_TYPE"] = "Πωλήσεις";
					row["TXN_ID"] = saleLine.InvCode + " " + EmLogic.GetSeiraStr( saleLine.Seira ) + " " + saleLine.InvNo;
					row["TXN_TITLE"] = hdb.Artabl.SaleTypes.GetDescription( saleLine.InvCode );

					// COMPANY is filled only when the header record is found; otherwise that cell
					// stays unset.
					SaleRec sale = hdb.Sales.LoadRec( saleLine.InvCode, saleLine.Seira, saleLine.InvNo );
					if( sale != null )
						row["COMPANY"] = sale.Company;
					rows.Add( row );
				}
				foreach( PurchLineRec purchLine in hdb.PurchaseLines.LoadMany( pk ) )
				{
					IModel row = new ModelBase();
					row["relatedRecord"] = purchLine;
					row["INVDTE"] = purchLine.InvDate;
					row["TXN_TYPE"] = "Αγορές";
					row["TXN_ID"] = purchLine.InvCode + " " + EmLogic.GetSeiraStr( purchLine.Seira ) + " " + purchLine.InvNo;
					row["TXN_TITLE"] = hdb.Artabl.PurchTypes.GetDescription( purchLine.InvCode );

					PurchRec purch = hdb.Purchases.LoadRec( purchLine.InvCode, purchLine.Seira, purchLine.InvNo );
					if( purch != null )
						row["COMPANY"] = purch.Company;
					rows.Add( row );
				}
				foreach( DiakinisiLineRec diakLine in hdb.DiakinisiLines.LoadMany( pk ) )
				{
					IModel row = new ModelBase();
					row["relatedRecord"] = diakLine;
					row["INVDTE"] = diakLine.InvDate;
					row["TXN_TYPE"] = "Διακίνηση";
					row["TXN_ID"] = diakLine.InvCode + " " + EmLogic.GetSeiraStr( diakLine.Seira ) + " " + diakLine.InvNo;
					row["TXN_TITLE"] = hdb.Artabl.DiakinisiTypes.GetDescription( diakLine.InvCode );

					// For these rows COMPANY holds the description of the header's DiakApXvros
					// warehouse, not a company.
					DiakinisiRec diak = hdb.Diakinisi.LoadRec( diakLine.InvCode, diakLine.Seira, diakLine.InvNo );
					if( diak != null )
						row["COMPANY"] = hdb.Artabl.Warehouses.GetDescription( diak.DiakApXvros );
					rows.Add( row );
				}
				// Paragogi headers use their own columns, PAR_ITEM and PAR_SERIALNUMS_LIST, so the
				// shared filter cannot be used here. COMPANY takes the header's ParDescrip.
				foreach( ParagogiRec parMater in hdb.Paragogi.LoadMany( "PAR_ITEM = " + database.Driver.FormatString( itemRec.Item ) + " AND PAR_SERIALNUMS_LIST LIKE " +
					hdb.Driver.EscapeLike(serialNum, true, true, false ) ) )
				{
					IModel row = new ModelBase();
					row["relatedRecord"] = parMater;
					row["INVDTE"] = parMater.InvDate;
					row["TXN_TYPE"] = "Παραγωγή";
					row["TXN_ID"] = parMater.InvCode + " " + EmLogic.GetSeiraStr( parMater.InvSeira ) + " " + parMater.InvNo;
					row["TXN_TITLE"] = hdb.Artabl.ParagogiTypes.GetDescription( parMater.InvCode );
					row["COMPANY"] = parMater.ParDescrip;
					rows.Add( row );
				}
				foreach( ParagogiLineRec parLine in hdb.ParagogiLines.LoadMany( pk ) )
				{
					IModel row = new ModelBase();
					row["relatedRecord"] = parLine;
					row["INVDTE"] = parLine.InvDate;
					row["TXN_TYPE"] = "Παραγωγή";
					row["TXN_ID"] = parLine.InvCode + " " + EmLogic.GetSeiraStr( parLine.Seira ) + " " + parLine.InvNo;
					row["TXN_TITLE"] = hdb.Artabl.ParagogiTypes.GetDescription( parLine.InvCode );

					ParagogiRec parag = hdb.Paragogi.LoadRec( parLine.InvCode, parLine.Seira, parLine.InvNo );
					if( parag != null )
						row["COMPANY"] = parag.ParDescrip;
					rows.Add( row );
				}
				foreach( CorrectionLineRec corLine in hdb.CorrectionLines.LoadMany( pk ) )
				{
					IModel row = new ModelBase();
					row["relatedRecord"] = corLine;
					row["INVDTE"] = corLine.InvDate;
					row["TXN_TYPE"] = "Διόρθωση";
					row["TXN_ID"] = corLine.InvCode + " " + EmLogic.GetSeiraStr( corLine.Seira ) + " " + corLine.InvNo;
					row["TXN_TITLE"] = hdb.Artabl.CorrectionTypes.GetDescription( corLine.InvCode );
					// Correction lines have no party, so COMPANY is set to an empty string.
					row["COMPANY"] = string.Empty;
					rows.Add( row );
				}
				
				// Work note headers match the serial number with equality on SERIALNO rather than
				// a LIKE on a list. Their title comes from SaleTypes.
				foreach( WorkNoteRec workNote in hdb.WorkNotes.LoadMany( "ITEM = " + database.Driver.FormatString( itemRec.Item ) + " AND SERIALNO = " + database.Driver.FormatString( serialNum ) ) )
				{
					IModel row = new ModelBase();
					row["relatedRecord"] = workNote;
					row["INVDTE"] = workNote.InvDate;
					row["TXN_TYPE"] = "Δ. Εργασίας";
					row["TXN_ID"] = workNote.InvCode + " " + EmLogic.GetSeiraStr( workNote.InvSeira ) + " " + workNote.InvNo;
					row["TXN_TITLE"] = hdb.Artabl.SaleTypes.GetDescription( workNote.InvCode );
					row["COMPANY"] = workNote.Company;
					rows.Add( row );
				}
				foreach( WorkNoteItemRec workNoteLine in hdb.WorkNoteItems.LoadMany( pk ) )
				{
					IModel row = new ModelBase();
					row["relatedRecord"] = workNoteLine;
					row["INVDTE"] = workNoteLine.InvDate;
					row["TXN_TYPE"] = "Δ. Εργασίας";
					row["TXN_ID"] = workNoteLine.InvCode + " " + EmLogic.GetSeiraStr( workNoteLine.Seira ) + " " + workNoteLine.InvNo;
					row["TXN_TITLE"] = hdb.Artabl.WorkNoteTypes.GetDescription( workNoteLine.InvCode );

					WorkNoteRec workNote = hdb.WorkNotes.LoadRec( workNoteLine.InvCode, workNoteLine.Seira, workNoteLine.InvNo );
					if( workNote != null )
						row["COMPANY"] = workNote.Company;
					rows.Add( row );
				}

				// Closed on both the success and failure paths so the year's database is not left
				// open.
				hdb.CloseDatabase();
			}
			catch
			{
				hdb.CloseDatabase();
				return false;
			}
			return true;
		}

		private void showHistory_zoomHandler( IModel row, Form ownerForm )
		{
			// Rows with no related record are ignored. Otherwise the zoom goes through
			// EmLogic.ZoomRecord.
			Record rec = (Record)row["relatedRecord"];
			if( rec == null )
				return;
			EmLogic.ZoomRecord( rec, database.Environment, ownerForm );
		}

		private void showInstallation()
		{
			ModelList rows = this.formModel.RelatedModelList( "Lines" );
			
			// Dont proceed if grid is empty
			if( grid.CurrentRowNo < 0 || grid.CurrentRowNo >= rows.Count )
				return;

			ItemSerialNumRec rec = (ItemSerialNumRec)rows[ grid.CurrentRowNo ];
			// Same item and LIKE filter as the history, applied to InstallationItems in the form's
			// own database.
			string pk = "ITEM = " + database.Driver.FormatString( itemRec.Item ) + 
				" AND SERIALNUMS_LIST LIKE " + database.Driver.EscapeLike( rec.SerialNum, true, true, false );
			
			ModelList rows1 = database.InstallationItems.LoadMany( pk );
			if( rows1.Count == 0 )
			{
				Quest.Inform( "Δεν βρέθηκε εγκατάσταση που να περιέχει τον συγκεκριμένο Σειριακό Αριθμό", this, null );
				return;
			}

			// When several installations match, only the first returned is opened.
			InstallationItemRec instRec = (InstallationItemRec)rows1[0];

			// The installation form is opened on the INSTNO key taken from the matched item row.
			PrimaryKey instPk = new PrimaryKey( "INSTNO", instRec.InstNo );
			InstallationForm form = new InstallationForm( database );
			form.PresentationMode( instPk );
			form.ShowDialog( this );
		}

		private void showWarranty()
		{
			ModelList rows = this.formModel.RelatedModelList( "Lines" );

			// Dont proceed if grid is empty
			if( grid.CurrentRowNo < 0 || grid.CurrentRowNo >= rows.Count )
				return;

			ItemSerialNumRec rec = (ItemSerialNumRec)rows[grid.CurrentRowNo];
			// Warranties are matched on SN by equality, unlike the LIKE used for installations.
			string pk = "ITEM = " + database.Driver.FormatString( itemRec.Item ) + " AND SN = " + database.Driver.FormatString( rec.SerialNum );

			ModelList rows1 = database.Warranties.LoadMany( pk );
			if( rows1.Count == 0 )
			{
				Quest.Inform( "Δεν βρέθηκε εγγύηση για τον συγκεκριμένο Σειριακό Αριθμό", this, null );
				return;
			}

			// Only the first matching warranty is shown, through its own primary key.
			WarrantyRec war = (WarrantyRec)rows1[0];

			WarrantiesForm warrForm = new WarrantiesForm( database );
			warrForm.PresentationMode( war.GetPrimaryKey() );
			warrForm.ShowDialog( this );
		}
		#endregion
	}
}
