/*
 * Maps person columns to properties and keeps the stored balance Ypoloipo equal to ApXrevsh -
 * ApPistvsh + YtdXr - YtdPi, recomputing it on insert, update and each reset. Istoriko is handled
 * as two 180-character halves. ResetApografiAdders keeps only the first half,
 * ResetYearToDateAdders blanks the first half and keeps the second, and GetApografiFrom joins this
 * record's first half with an older record's first half. GetApografiFrom also carries the older
 * record's net balance into the opening columns, and the insert and update hooks refresh a
 * keyboard-neutral search text.
 */
using EvriRio;
using System;
using Em.Artabl;
using Em.Artabl.Records;

namespace Em {

	public partial class PersonRec : EntityRec {
		
		public PersonRec(Table table) : base(table) {}
		
		public string Company			{ get{ return strField("COMPANY" ); } 			set{ setField("COMPANY" , value); } }
		public string CommonCode		{ get{ return strField("COMMON_CODE" ); } 		set{ setField("COMMON_CODE" , value); } }
		public string Afm				{ get{ return strField("AFM" ); } 				set{ setField("AFM" , value); } }
		public string AfmCountry		{ get{ return strField("AFMCNT" ); } 			set{ setField("AFMCNT" , value); } }
		/// <summary>
		/// Doy reads and writes the GLLINK column, not a column with its own name.
		/// </summary>
		public string Doy				{ get{ return strField("GLLINK" ); } 			set{ setField("GLLINK" , value); } }
		public string Blocked			{ get{ return strField("BLOCKED" ); } 			set{ setField("BLOCKED" , value); } }
		public string Tax				{ get{ return strField("TAX" ); } 				set{ setField("TAX" , value); } }
		/// <summary>
		/// HasTax is true when Tax passes QuarofenStr.Yes or matches the class "MmΜμ". HasLesserTax
		/// checks only that class, so HasLesserTax true always means HasTax is true.
		/// </summary>
		public bool HasTax { get { return QuarofenStr.Yes(Tax) || QuarofenStr.CharClass(Tax, "MmΜμ"); } }
		public bool HasLesserTax { get { return QuarofenStr.CharClass(Tax, "MmΜμ"); } }
		public string KepyoStatus		{ get{ return strField("KEPYO" ); } 			set{ setField("KEPYO" , value); } }
		
		public string VatExemption		{ get{ return strField("VAT_EXEMPTION" ); } 	set{ setField("VAT_EXEMPTION" , value); } }
		public string KeyboardNeutralSearch		{ get{ return strField("KB_NEUTRAL_SEARCH" ); } 	set{ setField("KB_NEUTRAL_SEARCH" , value); } }
		
		public string Phone1			{ get{ return strField("PHONE1" ); } 		set{ setField("PHONE1" , value); } }
		public string Phone2			{ get{ return strField("PHONE2" ); } 		set{ setField("PHONE2" , value); } }
		public string Fax				{ get{ return strField("FAX" ); } 			set{ setField("FAX" , value); } }
		public string Address1			{ get{ return strField("ADDRESS1" ); } 		set{ setField("ADDRESS1" , value); } }
		public string Address2			{ get{ return strField("ADDRESS2" ); } 		set{ setField("ADDRESS2" , value); } }
		public string City				{ get{ return strField("CITY" ); } 			set{ setField("CITY" , value); } }
		public string Zip				{ get{ return strField("ZIP" ); } 			set{ setField("ZIP" , value); } }
		public string Contact1			{ get{ return strField("CONTACT1" ); } 		set{ setField("CONTACT1" , value); } }
		public string Contact2			{ get{ return strField("CONTACT2" ); } 		set{ setField("CONTACT2" , value); } }
		public string Title				{ get{ return strField("TITLE" ); } 		set{ setField("TITLE" , value); } }
		public string WebUrl			{ get{ return strField("WEB_URL" ); } 		set{ setField("WEB_URL" , value); } }
		public string Email				{ get{ return strField("EMAIL" ); } 		set{ setField("EMAIL" , value); } }
		public string Correspondence		{ get{ return strField("CORRESPONDENCE" ); } 		set{ setField("CORRESPONDENCE" , value); } }
		
		public string Job				{ get{ return strField("JOB" ); } 			set{ setField("JOB" , value); } }
		public string PaymentTerms		{ get{ return strField("PTERMS" ); } 		set{ setField("PTERMS" , value); } }
		public string Dromologio		{ get{ return strField("DROM" ); } 			set{ setField("DROM" , value); } }
		public string Territory				{ get{ return strField("TERR" ); } 				set{ setField("TERR" , value); } }
		public string Country				{ get{ return strField("COUNTRY" ); } 				set{ setField("COUNTRY" , value); } }
		public string Feature				{ get{ return strField("FEATURE" ); } 				set{ setField("FEATURE" , value); } }
		public string GroupCode				{ get{ return strField("GROUPCODE" ); } 				set{ setField("GROUPCODE" , value); } }
		public string Praktoreio				{ get{ return strField("PRAKTOREIO" ); } 				set{ setField("PRAKTOREIO" , value); } }
		public string StatCode			{ get{ return strField("STATCODE" ); } 		set{ setField("STATCODE" , value); } }

		public string BridgeCode		{ get{ return strField("BRIDGECODE"); } set{ setField("BRIDGECODE", value); } }

		public decimal ApXrevsh			{ get{ return decField("APXREVSH" ); } 		set{ setField("APXREVSH" , value); } }
		public decimal ApPistvsh		{ get{ return decField("APPISTVSH" ); } 	set{ setField("APPISTVSH" , value); } }
		public decimal YtdXr			{ get{ return decField("YTDXR" ); } 			set{ setField("YTDXR" , value); } }
		public decimal YtdPi			{ get{ return decField("YTDPI" ); } 			set{ setField("YTDPI" , value); } }
		public decimal  OnOffer			{ get{ return decField("ONOFFER" ); } 			set{ setField("ONOFFER" , value); } }
		public decimal OnOrder			{ get{ return decField("ONORDER" ); } 			set{ setField("ONORDER" , value); } }
		public decimal OnDelAp			{ get{ return decField("ONDELAP" ); } 			set{ setField("ONDELAP" , value); } }
		public decimal YtdXondr			{ get{ return decField("YTDXONDR" ); } 			set{ setField("YTDXONDR" , value); } }
		public decimal YtdLian			{ get{ return decField("YTDLIAN" ); } 			set{ setField("YTDLIAN" , value); } }
		public string Istoriko			{ get{ return strField("ISTORIKO" ); }			set{ setField("ISTORIKO", value); } }
		public string Ypoloipa			{ get{ return strField("YPOLOIPA" ); }			set{ setField("YPOLOIPA", value); } }
		/// <summary>
		/// The Kepyo value and count properties map to the YTDSLS and YTDAR columns, and
		/// ResetYearToDateAdders zeroes all four.
		/// </summary>
		public decimal KepyoAjiaTim		{ get{ return decField("YTDSLSXR" ); } 	set{ setField("YTDSLSXR" , value); } }
		public decimal KepyoAjiaPis		{ get{ return decField("YTDSLSPI" ); } 	set{ setField("YTDSLSPI" , value); } }
		public int KepyoArTim			{ get{ return intField("YTDARTIM" ); } 		set{ setField("YTDARTIM" , value); } }
		public int KepyoArPis			{ get{ return intField("YTDARPIS" ); } 		set{ setField("YTDARPIS" , value); } }
		public decimal Ypoloipo	{ get{ return decField("YPOLOIPO" ); } 			set{ setField("YPOLOIPO" , value); } }
		public decimal Discount			{ get{ return decField("DISC" ); } 			set{ setField("DISC" , value); } }
		public decimal Limit			{ get{ return decField("LIMIT" ); } 			set{ setField("LIMIT" , value); } }
		/// <summary>
		/// Stored text is passed through ConvertOldNotesField on every read, but the setter stores
		/// the value as given.
		/// </summary>
		public string Notes			{ get{ return QuarofenStr.ConvertOldNotesField(strField("NOTES" )); } 			set{ setField("NOTES" , value); } }
		public string ZonhOmadas		{ get{ return strField("ZONH_OMD" ); } 			set{ setField("ZONH_OMD" , value); } }
		public DateTime Entered			{ get{ return dateField("ENTERED" ); } 		set{ setField("ENTERED" , value); } }
		public DateTime LastDate		{ get{ return dateField("LDATE" ); } 		set{ setField("LDATE" , value); } }
		public DateTime LastPay		{ get{ return dateField("LASTPAY" ); } 		set{ setField("LASTPAY" , value); } }
	
		/// <summary>
		/// KepyoStatus "1" makes both properties true, so NonObligedForKepyo true always means
		/// IncludeInKepyo is true.
		/// </summary>
		public bool IncludeInKepyo { get { return QuarofenStr.Yes(KepyoStatus) || KepyoStatus == "1"; } }
		public bool NonObligedForKepyo { get { return KepyoStatus == "1"; } }

		public override void ResetApografiAdders()	{
			
			ApPistvsh = 0;
			ApXrevsh = 0;
			// The opening columns are zero at this point, so the balance becomes YtdXr - YtdPi.
			// For example, 500 - 200 gives 300.
			Ypoloipo = ApXrevsh - ApPistvsh + YtdXr - YtdPi;
			// Keeps the first 180 characters of Istoriko and drops the second half.
			Istoriko = QuarofenStr.SubStr(Istoriko, 0, 180);
		}
		
		public override void ResetYearToDateAdders() {
			
			YtdXr = 0; 
			YtdPi = 0;
			KepyoArTim = KepyoArPis = 0;
			KepyoAjiaTim = KepyoAjiaPis = 0;
			// Runs after the year totals are cleared but before the opening columns change, so the
			// balance becomes ApXrevsh - ApPistvsh. For example, 300 and 100 give 200.
			Ypoloipo = ApXrevsh - ApPistvsh + YtdXr - YtdPi;
			YtdLian = 0;
			YtdXondr = 0;
			OnOffer = 0;
			OnOrder = 0;
			OnDelAp = 0;
			string space = new string(' ', 180);
			// The first half becomes 180 spaces and the old second half stays in place.
			Istoriko = space + QuarofenStr.SubStr(Istoriko, 180, 180);
			Ypoloipa = string.Empty;
		}
		
		/// <summary>
		/// This is an overload, not an override of EntityRec.GetApografiFrom, so it runs only when
		/// the call resolves with a PersonRec argument. A call through an EntityRec-typed argument
		/// reaches the empty base method.
		/// </summary>
		public void GetApografiFrom(PersonRec oldRec) {
			
			// Takes the older record's full net balance, opening plus year-to-date.
			decimal apogrXrevsh = oldRec.ApXrevsh - oldRec.ApPistvsh + oldRec.YtdXr - oldRec.YtdPi;
			
			// A negative net balance goes to ApPistvsh as a positive amount, and a zero balance
			// takes the else branch with both columns zero. For example, old values 100, 300, 50
			// and 0 give -150, so ApXrevsh becomes 0 and ApPistvsh becomes 150.
			if (apogrXrevsh < 0) {
				ApXrevsh = 0;
				ApPistvsh = Math.Abs(apogrXrevsh);
			}
			else {
				ApXrevsh = apogrXrevsh;
				ApPistvsh = 0;
			}
			
			// Uses this record's own YtdXr and YtdPi, not the older record's.
			Ypoloipo = ApXrevsh - ApPistvsh + YtdXr - YtdPi;
			
			string istoriko = QuarofenStr.SubStr(Istoriko, 0, 180);
			string oldIstoriko = QuarofenStr.SubStr(oldRec.Istoriko, 0, 180);
			// Each half is padded on the right to 180 characters, so the older record's text
			// starts at position 180 whenever SubStr returned no more than 180 characters.
			Istoriko = istoriko.PadRight(180) + oldIstoriko.PadRight(180);
		}
		
		protected override void onBeforeInsert() {
			
			// Only an unset (MinValue) date is replaced; a date supplied by the caller is kept.
			if (Entered == DateTime.MinValue)
				Entered = DateTime.Today;

			// Recomputes the balance so the stored value matches its four component columns.
			Ypoloipo = ApXrevsh - ApPistvsh + YtdXr - YtdPi;

			// Built from PersonCode, a space and Company. The update hook below rebuilds it the
			// same way, so the search text follows edits to either value.
			KeyboardNeutralSearch = QuarofenStr.KeyboardNeutral(PersonCode + " " + Company);
		}
		
		protected override void onBeforeUpdate() {
			Ypoloipo = ApXrevsh - ApPistvsh + YtdXr - YtdPi;
			KeyboardNeutralSearch = QuarofenStr.KeyboardNeutral(PersonCode + " " + Company);
		}

		/// <summary>
		/// The default allows every code change and leaves msg unchanged. Passing msg by ref lets
		/// an override refuse the change and return the reason.
		/// </summary>
		public virtual bool CanChangeCode(ref string msg) {
			return true;
		}

		/// <summary>
		/// The default does nothing, so changing a code has no effect unless a subclass overrides
		/// this method.
		/// </summary>
		public virtual void ChangeCode(string newCode) {}
	}

}
