/*
 * Shows and edits one customer or vendor record; the isCusts flag picks the table, the code field
 * and the caption. The base form drives the record lifecycle through the on* overrides: it draws
 * the labels, binds fields as editable or read-only, and clears, loads, inserts, updates or
 * deletes the record. Each write runs in a driver transaction that is rolled back and rethrown on
 * failure. Field validators check new codes for duplicates, the VAT number and its country, and
 * the job code. Three lookups (VIES, the AADE service and a separate "em" database) are reached by
 * Alt key or popup menu, and each can overwrite personRec fields, asking first when the form
 * already holds data.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.DAL;
using EvriRio.Strategies;
using EvriRio.AADE;

namespace Sx {
public class PersonForm: StatefulModelForm {

	SxDatabase database;
	Table personTable;
	SxPersonRec personRec;
	/// <summary>
	/// Holds "CUSTNO" or "VENDNO". It is used as the bound field name, as the key for RecExists and
	/// in the duplicate-code filter built as SQL text.
	/// </summary>
	string codeFieldName;
	/// <summary>
	/// companyId and actYear are used only to build the "em" database name in getEntityData.
	/// </summary>
	string companyId;
	Year actYear;
	/// <summary>
	/// When this is null, getEntityData returns at once, so the import from the "em" database does
	/// nothing.
	/// </summary>
	QuarofenEnvironment quarofenEnv;
	bool isCusts;

//---------
public PersonForm( SxDatabase database, bool isCusts, QuarofenEnvironment env = null, string currCompanyId = null, Year currYear = null ) {
	this.database = database;
	this.isCusts = isCusts;
	this.companyId = currCompanyId;
	this.actYear = currYear;
	this.quarofenEnv = env;
	Caption = isCusts ? "Πελάτες" : "Προμηθευτές";
	onDrawScreen();
	personTable = isCusts ? database.Customers : database.Vendors;
	// personRec must exist before onClearRec runs below, and it is the same object IModel returns
	// to the base form.
	personRec = (SxPersonRec)personTable.Create();
	codeFieldName = isCusts ? "CUSTNO" : "VENDNO";
	onClearRec();
	defaultMenuSelection = 1;
} //PersonForm

//---------
bool personNoHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm ) {
	// Checks the code only while inserting; in any other state the code field is not editable, so
	// any text passes.
	if( state == ModelFormState.Inserting ) {
		if( text.Length == 0 ) {
			return false;
		}
		// When the typed text differs from the code held in the record, the text goes to
		// NextCodeStrategy and its result replaces what the user typed. The duplicate check below
		// then runs on that result.
		if( text != Cv.ToString( personRec[codeFieldName] ) ) {
			var nextCodeStrategy = new NextCodeStrategy( personRec.Table, codeFieldName, text, null );  
			text = nextCodeStrategy.GetNextCode();
		}
		// Counts rows whose code equals the text, quoted by the driver. Any count above zero
		// rejects the code and shows a message.
		if( personRec.Table.Count( codeFieldName + " = " + database.Driver.FormatString( text ) ) > 0 ) {
			Quest.Inform( "Ο κωδικός \"" + text + "\" υπάρχει ήδη", this );
			return false;
		}
		return true;
	}
	return true;
} //personNoHandler

//---------
bool afmCountryHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm ) {
	return QuarofenUi.AfmCountryValidation( ref text, ownerForm );
} //afmCountryHandler

//---------
bool afmHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm ) {
	// Only warns. Both branches return true, so a VAT number that fails the format check never
	// blocks the field.
	if( state == ModelFormState.Inserting || state == ModelFormState.Editing ) {
		if( !QuarofenStr.IsAfmValid( text ) ) {
			Quest.Inform( "Προσοχή! Πιθανά εσφαλμένο ΑΦΜ", this );
		}
		return true;
	}
	return true;
} //afmHandler

//---------
bool jobHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm ) {
	// Validates the job code against the job table and passes "JOB-DESCR", the display-only field
	// shown next to the job on row 11.
	return database.Sxtabl.Jobs.UserLookupValidate( ref text, personRec, "JOB-DESCR", true, this );
} //jobHandler
		
//---------
public override IModel IModel { get {
	return personRec;
}}

//---------
void validateAfm() {
	// With no VAT number there is nothing to query, so no VIES call is made.
	if( personRec.Afm.Length == 0 ) {
		return;
	}
	QuarofenUi.ViesAfmValidation( personRec.AfmCountry, personRec.Afm, this );
	// The result is read by position: 0 company, 1 address, 2 zip, 3 city. An empty company at
	// index 0 is treated as no data found.
	string[] result = QuarofenUi.getViesdataForForm();
	if( result[0].Length > 0 ) {
		bool updateFields = false;
		if( !checkIfFormIsEmpty() ) {
			if( Quest.Confirm( "Η φόρμα περιέχει στοιχεία. Αντικατάσταση δεδομένων;", this ) ) {
				updateFields = true;
			}
		} else {
			updateFields = true;
		}
		if( updateFields ) {
			personRec.Company = result[0];
			personRec.Address1 = result[1];
			personRec.Zip = result[2];
			personRec.City = result[3];
		}
	}
} //validateAfm

//---------
// check if company, address1, zip and city are empty
bool checkIfFormIsEmpty() {
	bool result = false;
	// Returns true only when all four fields are blank after trimming. These are the four fields
	// VIES fills; AADE also overwrites Doy, but Doy is not checked here.
	if( personRec.Company.Trim() == "" && personRec.Address1.Trim() == "" && personRec.Zip.Trim() == "" & personRec.City.Trim() == "") {
		result = true;
	}
	return result;
} //checkIfFormIsEmpty

//---------
void validateAfmAade() {
	var settings = database.Settings.LoadOrCreate();
	// Credentials come from the stored settings, and both must be non-blank or the user is told
	// where to enter them.
	string userName = settings.CheckVatUserName.Trim();
	string pwd = settings.CheckVatPassword.Trim();
	
	//inform for missing credentials
	if( userName.Trim() == "" || pwd.Trim() == "" ) {
		Quest.Inform( "Εισάγετε τους κωδικούς που έχετε παραλάβει από την ΑΑΔΕ, στην επιλογή 'Εταιρεία'", this );
		return;
	}
	//exit if afm is empty
	if( personRec.Afm.Length == 0 ) {
		return;
	}
	
	string msg = String.Empty;
	//check acquired connection and get company name etc...
	bool requestOk = aadeSoap.doRequest( userName.Trim(), pwd.Trim(), personRec.Afm.Trim() );
	if( ! requestOk ) {
		msg += "Πρόβλημα στην επικοινωνία/πρόσβαση με τον διακομιστή της ΑΑΔΕ";
	}
	else {
		msg += "ΑΦΜ " + personRec.Afm.Trim() + "\r\n";
		msg += aadeSoap.flagDescr + "\r\n";
		msg += "\r\n";
		if( aadeSoap.vatFound ) {
			msg += "Το ΑΦΜ είναι έγκυρο\r\n";
			msg += "Ονομα: " + aadeSoap.Company + "\r\n";
			msg += "Διεύθυνση: " + aadeSoap.Address + "\r\n";
			msg += "T.K.: " + aadeSoap.Zip + "\r\n";
			msg += "Πόλη: " + aadeSoap.City + "\r\n";
			msg += "Δ.Ο.Υ.: " + aadeSoap.Doy + "\r\n";
		}
		else {
			msg += "Το ΑΦΜ δεν επιβεβαιώνεται\r\n";
		}
		msg += "\r\nΠηγή: ΑΑΔΕ";
	}
	
	Quest.Inform( msg, this );
	// The form is filled only when this request succeeded and found the VAT number.
	if( requestOk && aadeSoap.vatFound ) {
		bool updateFields = false;
		if( !checkIfFormIsEmpty() ) {
			if( Quest.Confirm( "Η φόρμα περιέχει στοιχεία. Αντικατάσταση δεδομένων;", this ) ) {
				updateFields = true;
			}
		} else {
			updateFields = true;
		}
		if( updateFields ) {
			personRec.Company = aadeSoap.Company;
			personRec.Address1 = aadeSoap.Address;
			personRec.Zip = aadeSoap.Zip;
			personRec.City = aadeSoap.City;
			personRec.Doy = aadeSoap.Doy;
		}
	}
} //validateAfmAade

//----------
protected override bool ProcessCmdKey( ref Message msg, Keys keyData ) {
	// Alt+V, Alt+W and Alt+E run their lookups and return true, which marks the key as handled so
	// the base class never sees it. All other keys go to the base.
	if( keyData == ( Keys.V | Keys.Alt ) ) {
		validateAfm();
		return true;
	}
	if( keyData == ( Keys.W | Keys.Alt ) ) {
		validateAfmAade();
		return true;
	}
	if( keyData == ( Keys.E | Keys.Alt ) ) {
		getEntityData();
		return true;
	}
	return base.ProcessCmdKey( ref msg, keyData );
} //ProcessCmdKey

//----------
protected override void getPopupMenuItems( Menu.MenuItemCollection items ) {
	// The menu labels show the same shortcuts handled in ProcessCmdKey, and "-" adds a separator
	// between the two VAT checks and the import.
	items.Add( "Επιβεβαίωση ΑΦΜ (VIES)\tAlt+V", ( o, a ) => {
		validateAfm();
	} );
	items.Add( "Επιβεβαίωση ΑΦΜ (ΑΑΔΕ)\tAlt+W", ( o, a ) => {
		validateAfmAade();
	} );
	items.Add( "-" );
	items.Add( "Εισαγωγή από Εμπορική Διαχείριση\tAlt+E", ( o, a ) => {
		getEntityData();
	} );
} //getPopupMenuItems

//---------
protected override void onClearRec() {
	personRec.Clear();
	// JOB-DESCR is set by hand because it is not stored with the person; onLoadRec fills it from
	// the job table.
	personRec["JOB-DESCR"] = string.Empty;
} //onClearRec

//---------
protected override void onLoadRec( PrimaryKey idValues ) {
	personRec.LoadRec( idValues );
	personRec["JOB-DESCR"] = database.Sxtabl.Jobs.GetDescription( personRec.Job );
} //onLoadRec

//---------
protected override void onInsertRec() {
	database.Driver.BeginTransaction();
	try {
		// The license check runs inside the transaction, so when it throws, the catch still rolls
		// back.
		if( DateTime.Today > database.Environment.License.Expires ) {
			throw new Exception( "Η Άδεια Χρήσης επιτρέπει εγγραφές έως τις " + Cv.ToString( database.Environment.License.Expires ) );
		}
		// Checks the key again at save time, since the code may have been taken after
		// personNoHandler accepted it.
		if( personTable.RecExists( new PrimaryKey( codeFieldName, personRec[codeFieldName] ) ) ) {
			throw new Exception( "Ο κωδικός αυτός υπάρχει ήδη" );
		}
		personRec.Insert();
		database.Driver.CommitTransaction();
	}
	catch( Exception ex ) {
		database.Driver.RollbackTransaction();
		// After the rollback the exception goes on to the caller, which is left to report it.
		throw ex;
	}
} //onInsertRec

//---------
protected override void onUpdateRec() {
	database.Driver.BeginTransaction();
	try {
		personRec.Update();
		database.Driver.CommitTransaction();
	}
	catch( Exception ex ) {
		database.Driver.RollbackTransaction();
		throw ex;
	}
} //onUpdateRec

//---------
protected override void onDeleteRec() {
	database.Driver.BeginTransaction();
	try {
		// Deletion is refused, with a rollback, when SxLogic reports that the code still has
		// movements.
		if( !SxLogic.CanDeletePerson( Cv.ToString( personRec[codeFieldName] ), isCusts ) ) {
			throw new Exception( "Η διαγραφή δεν μπορεί να γίνει γιατί υπάρχουν κινήσεις" );
		}
		personRec.Delete();
		database.Driver.CommitTransaction();
	}
	catch( Exception ex ) {
		database.Driver.RollbackTransaction();
		throw ex;
	}
} //onDeleteRec

//---------
protected override void onDrawScreen() {
	// Lays out a 16-row by 100-column grid. Labels sit at columns 1 and 60, and the values bound
	// later start at columns 13 and 75.
	SetSize( 16, 100 );
	Say( 1, 1, "Κωδικός" );
	Say( 2, 1, "Επωνυμία" );
	Say( 3, 1, "Διεύθυνση" );
	Say( 4, 1, "Περιοχή" );
	Say( 5, 1, "Πόλη" );
	Say( 2, 60, "Α.Φ.Μ." );
	Say( 3, 60, "Δ.Ο.Υ." );
	Say( 4, 60, "Φ.Π.Α." );
	Say( 4, 77, "(N/O/M)" );
	Say( 5, 60, "Τ.Κ." );

	Line( 6, 1, 100 );
	Say( 7, 1, "Υπεύθυνος" );
	Say( 8, 1, "   >>    " );
	Say( 9, 1, "   >>    " );
	Say( 7, 35, "(Ονομα)" );
	Say( 8, 35, "(Επώνυμο)" );
	Say( 9, 35, "(Θέση)" );
	Say( 7, 60, "Τηλέφωνο 1" );
	Say( 8, 60, "Τηλέφωνο 2" );
	Say( 9, 60, "Fax" );

	Line( 10, 1, 100 );
	Say( 11, 1, "Επάγγελμα" );
	Say( 12, 1, "Υποχρ.ΚΕΠΥΟ" );
	Say( 12, 17, "(N/O/1)" );

	Line( 13, 1, 100 );
	Say( 14, 1, "Τιμολόγια" );
	Say( 14, 50, "Πιστωτικά" );
	Say( 15, 1, "Αξία" );
	Say( 16, 1, "Αριθμός" );
	Say( 15, 50, "Αξία" );
	Say( 16, 50, "Αριθμός" );
} //onDrawScreen

//---------
protected override void onDoRecordGets( ModelFormState state ) {
	// The code field can be edited only while inserting, so an existing record's key cannot be
	// changed.
	Get( 1, 13, 10, codeFieldName, new QuarofenTextBoxValidateHandler( personNoHandler ) ).AllowEdit = ( state == ModelFormState.Inserting );
	PopupMenuButton( 1,25,12,"Επιλογές" );
	Get( 2, 13, 35, "COMPANY" );
	Get( 3, 13, 30, "ADDRESS1" );
	Get( 4, 13, 30, "ADDRESS2" );
	Get( 5, 13, 20, "CITY" );
	Get( 2, 75,  3, "AFMCNT",  new QuarofenTextBoxValidateHandler(this.afmCountryHandler) );
	Get( 2, 79, 12, "AFM",     new QuarofenTextBoxValidateHandler(this.afmHandler) );
	Get( 3, 75, 15, "GLLINK" );
	Get( 4, 75,  1, "TAX" );
	Get( 5, 75,  5, "ZIP" );
	Get( 7, 13, 20, "TITLE" );
	Get( 8, 13, 20, "CONTACT1" );
	Get( 9, 13, 20, "CONTACT2" );
	Get( 7, 75, 15, "PHONE1" );
	Get( 8, 75, 15, "PHONE2" );
	Get( 9, 75, 15, "FAX" );
	Get( 11, 13, 4, "JOB", new QuarofenTextBoxValidateHandler( jobHandler ) );
	Show( 11, 19, 25, "JOB-DESCR" );
	Get( 12, 13,  1, "KEPYO" );
	// The last argument is the number of decimals: 2 for the year-to-date amounts and 0 for the
	// counts on row 16.
	Get( 15, 20, 15, "YTDSLSXR", 2 );
	Get( 15, 70, 15, "YTDSLSPI", 2 );
	Get( 16, 20, 15, "YTDARTIM", 0 );
	Get( 16, 70, 15, "YTDARPIS", 0 );
} //onDoRecordGets

//---------
protected override void onDoRecordShows() {
	// Uses the same positions as onDoRecordGets, but everything is read-only and the numbers are
	// right-aligned.
	Show( 1, 13, 10, codeFieldName );
	PopupMenuButton( 1,25,12,"Επιλογές" );
	Show( 2, 13, 35, "COMPANY" );
	Show( 3, 13, 30, "ADDRESS1" );
	Show( 4, 13, 30, "ADDRESS2" );
	Show( 5, 13, 20, "CITY" );
	Show( 2, 75,  3, "AFMCNT" );
	Show( 2, 79, 12, "AFM" );
	Show( 3, 75, 15, "GLLINK" );
	Show( 4, 75,  1, "TAX" );
	Show( 5, 75,  5, "ZIP" );
	Show( 7, 13, 20, "TITLE" );
	Show( 8, 13, 20, "CONTACT1" );
	Show( 9, 13, 20, "CONTACT2" );
	Show( 7, 75, 15, "PHONE1" );
	Show( 8, 75, 15, "PHONE2" );
	Show( 9, 75, 15, "FAX" );
	Show( 11, 13, 4, "JOB" );
	Show( 11, 19, 25, "JOB-DESCR" );
	Show( 12, 13, 1, "KEPYO" );
	Show( 15, 20, 15, "YTDSLSXR", 2, HorizontalAlignment.Right );
	Show( 15, 70, 15, "YTDSLSPI", 2, HorizontalAlignment.Right );
	Show( 16, 20, 15, "YTDARTIM", 0, HorizontalAlignment.Right );
	Show( 16, 70, 15, "YTDARPIS", 0, HorizontalAlignment.Right );
} //onDoRecordShows

void getEntityData() {
	//exit from this method if environment is not set
	if( quarofenEnv == null ) {
		return;
	}
	//initialize em environment and set the correct connection
	var emEnv = new Em.EmEnvironment();
	// The user chooses a connection here; a null result means none was chosen, and the import
	// stops.
	var connPoint = QuarofenUi.SelectAndConnectToConnection( this );
	if( connPoint == null ) {
		return;
	}
	emEnv.Connection = connPoint; 
	var emDriver = DatabaseDriver.Create( emEnv.Connection );
	// The source database is named from the current company, the current year and the "em" suffix.
	var emDatabaseName = new DatabaseName( companyId, actYear, "em" );

	//process data from em database
	getDataAndFillForm( emDriver, emDatabaseName );
} //getEntityData

//---------
void getDataAndFillForm( DatabaseDriver dd, DatabaseName dn ) {
	string table;
	string sqlText;
	List<IModel> recs = new List<IModel>();

	//exit from this method if afm is empty
	if( personRec.Afm.Length == 0 ) {
		return;
	}

	if( isCusts ) {
		table = "ARCUST";
	}
	else {
		table = "APVEND";
	}

	//open database
	dd.Connect();
	dd.OpenDatabase( dn );

	//make sql command (text)
	sqlText = "SELECT COMPANY, ADDRESS1, ADDRESS2, CITY, TAX, ZIP, CONTACT1, CONTACT2, TITLE, PHONE1, PHONE2, FAX, KEPYO, GLLINK FROM ";
	// The VAT number is quoted by the driver before it joins the SQL text. The query reads
	// customers from ARCUST or vendors from APVEND.
	sqlText += table + " WHERE AFM=" + dd.FormatString( personRec.Afm );

	//call executeQuery
	dd.ExecuteQuery( sqlText, ModelBase.DefaultFactory, recs );

	//get data if exist
	if( recs.Count > 0 ) {
		bool updateFields = false;
		if( !checkIfFormIsEmptyForEm() ) {
			if( Quest.Confirm( "Η φόρμα περιέχει στοιχεία. Αντικατάσταση δεδομένων;", this ) ) {
				updateFields = true;
			}
		} else {
			updateFields = true;
		}
		//replace the fields
		if( updateFields ) {
			// When several rows share the VAT number, only the first one returned is used.
			IModel result = recs[0];
			personRec.Company = Cv.ToString( result["COMPANY"] );
			personRec.Address1 = Cv.ToString( result["ADDRESS1"] );
			personRec.Address2 = Cv.ToString( result["ADDRESS2"] );
			personRec.City = Cv.ToString( result["CITY"] );
			personRec.Tax = Cv.ToString( result["TAX"] );
			personRec.Zip = Cv.ToString( result["ZIP"] );
			personRec.Contact1 = Cv.ToString( result["CONTACT1"] );
			personRec.Contact2 = Cv.ToString( result["CONTACT2"] );
			personRec.Title = Cv.ToString( result["TITLE"] );
			personRec.Phone1 = Cv.ToString( result["PHONE1"] );
			personRec.Phone2 = Cv.ToString( result["PHONE2"] );
			personRec.Fax = Cv.ToString( result["FAX"] );
			personRec.KepyoStatus = Cv.ToString( result["KEPYO"] );
			// Doy is filled from the source's GLLINK column, the same column name this form binds
			// under the tax-office label on row 3.
			personRec.Doy = Cv.ToString( result["GLLINK"] );
		}
	}
	else {
		// Used here only to show a message; its answer is ignored.
		Quest.Confirm( "Δεν βρέθηκε εγγραφή με αυτό το ΑΦΜ, στην Εμπορική Διαχείριση", this );
	}
} //getDataAndFillForm

//---------
//if everything is empty returns true
bool checkIfFormIsEmptyForEm() {
	// Counts the non-blank fields among the fourteen that the import overwrites. For example, if
	// only Phone1 holds text, count is 1, so the method returns false and the import asks before
	// replacing.
	int count = 0;
	if( personRec.Company.Trim() != "" ) { count++; }
if( personRec.Address1.Trim() != "" ) { count++; }
if( personRec.Address2.Trim() != "" ) { count++; }
if( personRec.City.Trim() != "" ) { count++; }
if( personRec.Tax.Trim() != "" ) { count++; }
if( personRec.Zip.Trim() != "" ) { count++; }
if( personRec.Contact1.Trim() != "" ) { count++; }
if( personRec.Contact2.Trim() != "" ) { count++; }
if( personRec.Title.Trim() != "" ) { count++; }
if( personRec.Phone1.Trim() != "" ) { count++; }
if( personRec.Phone2.Trim() != "" ) { count++; }
if( personRec.Fax.Trim() != "" ) { count++; }
if( personRec.KepyoStatus.Trim() != "" ) { count++; }
if( personRec.Doy.Trim() != "" ) { count++; }
if( count > 0 ) {
	return false;
}
	return true;
} //checkIfFormIsEmptyForEm

} //PersonForm
} //Sx
