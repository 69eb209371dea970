using System;
using EvriRio;
using Gsis=EvriRio.Gsis;
using Em.Artabl;
using Em.Artabl.Records;

namespace Em {
	/////////////////////////////////////////
	// Record class
	/////////////////////////////////////////
	/// <summary>
	/// Πεδία πίνακα & πιναδικές μέθοδοι για την αγορές.
	/// </summary>
	public class PurchRec: SalePurchaseBaseRec {
        //-------------------------

        /// <summary>
        /// Συνάρτηση κατασκευής αντικειμένου.
        /// </summary>
        /// <param name="table">
        /// <para>Αντικείμενο πίνακα</para>
        /// <para>Αποδεκτές τιμές: Αντικείμενο πίνακα <see cref="PurchTable" />.</para>
        /// </param>
        public PurchRec( Table table ) : base( table ) {
			Clear();
		}

		#region Properties
		//-------------------------

		/// <summary>
		/// Πίνακας ταξινόμησης παρ/κών.
		/// </summary>
		public override Pin InvCodePin { get { return Pin.PurchTypes; } }

		/// <summary>
		/// Ονομασία τεκμηρίου στον ενικό αριθμό
		/// </summary>
		public override string GreekCaptionSingular { get { return "Αγορά"; } }

		/// <summary>
		/// Ονομασία τεκμηρίου στον πληθυντικό αριθμό
		/// </summary>
		public override string GreekCaptionPlural { get { return "Αγορές"; } }

		/// <summary>
		/// Πρόθεμα για το όνομα των φορμών εκτύπωσης που σχετίζονται με το παρόν τεκμήριο.
		/// </summary>
		/// <remarks>
		/// Το όνομα των φορμών που αναφέρονται στο ArnoteTable που έχουν αυτό το πρόθεμα φορτώνονται
		/// και η επικεφαλίδα τους αντικαθιστάται από το κείμενο της ArnoteTable. Το υπόλοιπο όνομα
		/// εμφανίζεται στο σημείο που είναι σημειωμένο το placeholder '##' στην επικεφαλίδα.
		/// </remarks>
		public override string PrintFormsPrefix { get { return "AGR"; } }

		/// <summary>
		/// Το πεδίο του αρχείου ArnoteTable που περιέχει 
		/// τις σημειώσεις που είναι ενεργές για αυτό το τεκμήριο.
		/// </summary>
		protected override int ArnoteFileFlag {get {
			return 2;
		}}

		/// <summary>
		/// Κωδικός προμηθευτή    (C)VENDNO
		/// </summary>
		public string VendNo { get { return strField("VENDNO"); } set { setField("VENDNO",value); } }

		/// <summary>
		/// Συμμετέχων στο τεκμήριο
		/// <remarks>
		/// Αυτό το πεδίο καταχωρείται στον Πελάτης/Προμηθευτής το τεκμηρίου.
		/// Αυτή η ιδιότητα είναι μια εναλλαγή για τη σωστή διαχείριση τεκμηρίων Πώλησης/Αγοράς, 
		/// επειδή δεν υπήρχε το πεδίο <see cref="CustNo"/> και <see cref="VendNo"/>.
		/// </remarks>
		/// </summary>
		public override string PersonCode { get { return VendNo; } set { VendNo = value; } }

		/// <summary>
		/// Αριθμός δελτίου προμηθευτή   (C)VPNUM (Εναλλακτικός Αριθμός)
		/// </summary>
      public string VpNum { get { return strField("VPNUM"); } set { setField("VPNUM",value); } }

		/// <summary>
		/// Ένδειξη ότι αυτό είναι ηλεκτρονικό τιμολόγιο αγοράς (τιμολόγιο από προμηθευτή).   (C)ELINE
		/// </summary>
      public string Eline { get { return strField("ELINE"); } set { setField("ELINE",value); } }

		//---- related record objects

		/// <summary>
		/// Σύνδεσμος προς κωδικό Αγορών.
		/// </summary>
		public PurchTypeArtablRec RelatedInvCode { get{
			return (PurchTypeArtablRec)getRelatedModel( "invcode" );
		}}

		/// <summary>
		/// Σύνδεσμος προς Προμηθευτή.
		/// </summary>
		public VendorRec RelatedVendor { get{
			return (VendorRec)getRelatedModel( "vend" );
		}}

		/// <summary>
		/// Σύνδεσμος προς Προμηθευτή αναφοράς Φ.Ο.Β.
		/// </summary>
		public VendorRec RelatedFob { get{
			return (VendorRec)getRelatedModel( "vend_fob" );
		}}	
		#endregion

          /// <summary>
          /// Δίνει ένα κατανοητό serial number για το παρόν τεκμήριο
          /// </summary>
          public override string GetFriendlyIdentification() {
               string str = String.Empty;
               if ((this.RelatedInvCode != null) && (this.RelatedInvCode.Abbreviation.Trim().Length > 0)) {
                    str = str + this.RelatedInvCode.Abbreviation.Trim();
               }
               else {
                    str = str + this.InvCode;
               }
               if (this.VpNum.Length > 0) {
                    str = str + " " + this.VpNum;
               }
               else {
                    str = str + " " + EmLogic.GetSeiraStr(this.InvSeira) + "-" + this.InvNo.ToString();
               }
               return str;
          }

		#region Record Implementation
		/// <summary>
		/// Υλοποίηση της αντίστοιχης μεθόδου της βασικής κλάσης Record
		/// </summary>
		protected override string onGetLinesTableName() {
			return "aptran";
		}

		/// <summary>
		/// Υλοποίηση της αντίστοιχης μεθόδου της βασικής κλάσης Record
		/// </summary>
		protected override string onGetLinesFilter() {
			return "INVCODE = " + table.Database.Driver.FormatString(InvCode) + " AND SEIRA = " + this.InvSeira.ToString() 
          + " AND INVNO = " + InvNo.ToString();
		}

		/// <summary>
		/// Υλοποίηση της αντίστοιχης μεθόδου της βασικής κλάσης Record
		/// </summary>
		protected override void onSetLineInheritedFields(Record rec, int lineNo ) {
			PurchLineRec rline = (PurchLineRec)rec;
			rline.InvCode = this.InvCode;
			rline.Seira   = this.InvSeira;
			rline.InvNo   = this.InvNo;
			rline.LineNo  = lineNo;
			rline.InvDate = this.InvDate;
			rline.VendNo  = this.VendNo;
			rline.SalesMan= this.SalesMan;
			rline.Territory=this.Territory;
			rline.Dromologio = this.Dromologio;
		}

		/// <summary>
		/// Υλοποίηση της αντίστοιχης μεθόδου της βασικής κλάσης Record
		/// </summary>
		protected override void onBeforeInsert() {
			base.onBeforeInsert();
			CreatedBy = table.Database.Environment.User == null ? "" : table.Database.Environment.User.UserName;
			CreatedAt = DateTime.Today;
		}

		/// <summary>
		/// Υλοποίηση της αντίστοιχης μεθόδου της βασικής κλάσης Record
		/// </summary>
		protected override void onBeforeUpdate() {
			base.onBeforeUpdate();
			UpdatedBy = table.Database.Environment.User == null ? "" : table.Database.Environment.User.UserName;
			UpdatedAt = DateTime.Today;
		}
		#endregion

		#region Auxiliary methods to set the fields of the current object
		/// <summary>
		/// Συνάρτηση η οποία ανανεώνει τα πεδία του παρόντος τεκμηρίου που προέρχονται από το άθροισμα 
		/// των πεδίων των γραμμών του.
		/// </summary>
		/// <remarks>
		/// Με τον όρο άθροισμα πεδίων δεν εννοούνται απαραίτητα μέθοδοι SUM του DBMS αλλά απλή διάσχιση του table.
		/// </remarks>
		public void Recalculate() {
			EmDatabase emdb = (EmDatabase)table.Database;							
			char[] vatchars = new char[8] {'1','2','3','4','5','6','7','8'};
			decimal[] suba = new decimal[8];
			decimal[] taxa = new decimal[8];
			decimal[] epsa = new decimal[8];
			decimal[] epta = new decimal[8];
			decimal kena_sub = 0;
			decimal kena_tax = 0;
			decimal kratiseis_sub = 0;
			decimal parakrat_sub = 0;
			decimal parakrat_tax = 0;
			decimal disc_am = 0;
			decimal weight_am = 0;
			decimal volume_am = 0;
			//============================
			foreach( PurchLineRec rline in RelatedModelList( "Lines" ) ) {
				// Only single-character VAT codes '1' to '8' are counted; any other code, or a
				// line whose item cannot be loaded, adds nothing to the totals, the weight or the
				// volume.
				if( rline.TaxCode.Trim().Length == 1 && rline.TaxCode.IndexOfAny(vatchars) != -1 ) {
					ItemRec item = rline.RelatedItem;
					if( item != null ) {
						// The code is one digit from '1' to '8' here, so idx is always in 0..7 and
						// fits the eight category arrays.
						int idx = int.Parse( rline.TaxCode ) - 1;
						// FPA-type items are already VAT amounts, so they go straight into the tax
						// totals instead of the net totals.
						if( item.ItemType == ItemType.FPA ) {
							taxa[idx] += rline.ExtPrice;
						}		
						else if( item.ItemType == ItemType.Epivar ) {
							epsa[idx] += rline.ExtPrice;
						}		
						else {
							suba[idx] += rline.ExtPrice;
						}				
                         // The discount is the list value minus the charged value, e.g. Qty 3 at
                         // Price 10.00 with ExtPrice 27.00 adds 3.00.
                         disc_am   += rline.Qty * rline.Price - rline.ExtPrice;
						decimal clean = rline.ExtPrice;	
						// The per-line VAT is stored on the line for display only; the document
						// VAT per category is computed again further down from the rounded
						// category net, so the sum of line VATs may differ by cents.
						decimal vat1 = QuarofenMath.GetVatFromClean( clean, emdb.VatCategories.GetPercentageOrZero( rline.TaxCode ) );	
						rline.LineVatAmount = vat1;
						// A line flagged IsKeno counts toward the Kena totals and skips the
						// Kratisi and Parakratisi checks, even for items of those types.
						if( rline.IsKeno ) {
							kena_sub += clean;
							kena_tax += vat1;
						}	
                         else if (item.ItemType == ItemType.Kratisi) {
                            kratiseis_sub += clean;    
						}
                         else if (item.ItemType == ItemType.Parakratisi) {
							parakrat_sub += clean;
							parakrat_tax += vat1;
						}
						// υπολόγισε τον όγκο και το βάρος
                         rline.Weight = item.Weight * rline.Qty;
                         rline.Volume = item.Volume * rline.Qty;
                         weight_am += rline.Weight;
                         volume_am += rline.Volume;
					}
				}
			}
			//============================
			// Υπολογισμός ΦΠΑ ανά κατηγορία
			for( int i=0; i<8; i++ ) 
			{
				string cvat = (i+1).ToString();
				decimal vatpct = emdb.VatCategories.GetPercentageOrZero( cvat ); 
                  // The net is rounded before VAT is taken from it, so VAT follows the rounded
                  // two-decimal net and not the raw sum.
                  suba[i] = QuarofenMath.Round(suba[i], 2);
                  epsa[i] = QuarofenMath.Round(epsa[i], 2);
         
				// φ.π.α κανονικού
				taxa[i] += QuarofenMath.GetVatFromClean( suba[i], vatpct );
				// φ.π.α επιβαρυμένου
				epta[i] += QuarofenMath.GetVatFromClean( epsa[i], vatpct );
                  
                  // The VAT is rounded again after the addition, so each stored category amount
                  // has two decimals.
                  taxa[i] = QuarofenMath.Round(taxa[i], 2);
                  epta[i] = QuarofenMath.Round(epta[i], 2);
         
				// Στο τέλος, βάλε στ' αντίστοιχα πεδία.
				SetSub( i+1, suba[i] );
				SetTax( i+1, taxa[i] );
				SetEpSub( i+1, epsa[i] );
				SetEpTax( i+1, epta[i] );
			}
			
			//============================
			KenaSub = QuarofenMath.Round( kena_sub, 2 );
               KenaTax = QuarofenMath.Round( kena_tax, 2 );
               KratiseisSub = QuarofenMath.Round( kratiseis_sub, 2 );
			ParakratSub = QuarofenMath.Round( parakrat_sub, 2 );
               ParakratTax = QuarofenMath.Round( parakrat_tax, 2 );
               // Weight, volume and discount are stored unrounded, unlike the money totals above.
               TotalWeight = weight_am;
               TotalVolume = volume_am;
			DiscAmount = disc_am;						
			// The invoice total is built from the category totals just set, so SetSub, SetTax,
			// SetEpSub and SetEpTax must run before this line.
			InvoiceAmount = SubsTotal + TaxsTotal + EpSubsTotal + EpTaxsTotal;
		}

		#endregion Auxiliary methods to set the fields of the current object

		#region Posting

		/// <summary>
		/// Μεταφορά του τεκμηρίου στο αποθεματικό αρχείο.
		/// </summary>
		public override void Post(bool forwards) {
               QuarofenLog.Info("Posting Purchase " + InvCode + "-" + EmLogic.GetSeiraStr(InvSeira) + "-" + Cv.ToString(InvNo) + " " + (forwards ? "forwards" : "backwards"), null); 

			// Πρέπει να προφορτώσουμε το related κωδικό παραστατικού διότι 
			// xρησιμοποιείται από πολλούς παράγοντες
			if( RelatedInvCode == null ) {
				throw new Exception( "Post Purchase: Ο κωδικός παρ/κού '" + InvCode + "' δεν βρέθηκε" );
			}
            // Αποθεματικό για είδη
            // -------------------------------------------------
            foreach (PurchLineRec lineRec in this.RelatedModelList("Lines"))
            {
                // Item postings run first, one per line, before the vendor and VAT category
                // postings; an exception part way through leaves the earlier postings already
                // applied.
                post_item(lineRec, forwards);
            }
            // Αποθεματικό για κινήσεις προμηθευτών
            // -------------------------------------------------
            post_vendor(forwards);
            // Ενημέρωση κατηγοριών ΦΠΑ
            // -------------------------------------------------
            post_fpa(forwards);
		}

		/// <summary>
		/// Αποθεματικό για τα είδη.
		/// </summary>
		private void post_item(PurchLineRec lineRec, bool forwards) {
			ItemPostingStrategy mover = new ItemPostingStrategy((EmDatabase)this.table.Database);
			mover.IsOutboundTxn		  = false;
			mover.ApografiSign		  = this.RelatedInvCode.ApografiPostingSign;
			mover.UpdateApografiQty	  = this.RelatedInvCode.ApografiPostingItemsQty;
			mover.UpdateApografiVal	  = this.RelatedInvCode.ApografiPostingItemsValue;
			mover.OfferSign			  = this.RelatedInvCode.OfferPostingSign;
			mover.UpdateOfferQty	  = this.RelatedInvCode.OfferPostingItemsQty;
			mover.UpdateOfferVal	  = this.RelatedInvCode.OfferPostingItemsValue;
			mover.OrderSign			  = this.RelatedInvCode.OrderPostingSign;
			mover.UpdateOrderQty	  = this.RelatedInvCode.OrderPostingItemsQty;
			mover.UpdateOrderVal	  = this.RelatedInvCode.OrderPostingItemsValue;
			mover.DelApSign			  = this.RelatedInvCode.DelApPostingSign;
			mover.UpdateDelApQty	  = this.RelatedInvCode.DelApPostingItemsQty;
			mover.UpdateDelApVal	  = this.RelatedInvCode.DelApPostingItemsValue;
			mover.LianikiSign		  = this.RelatedInvCode.LianikiPostingSign;
			mover.UpdateLianikiQty	  = this.RelatedInvCode.LianikiPostingItemsQty;
			mover.UpdateLianikiVal	  = this.RelatedInvCode.LianikiPostingItemsValue;
			mover.XondrikiSign		  = this.RelatedInvCode.XondrikiPostingSign;
			mover.UpdateXondrikiQty	  = this.RelatedInvCode.XondrikiPostingItemsQty;
			mover.UpdateXondrikiVal	  = this.RelatedInvCode.XondrikiPostingItemsValue;
			mover.ImportExportSign	  = this.RelatedInvCode.EisagogiPostingSign;
            mover.UpdateImportExportQty = this.RelatedInvCode.EisagogiPostingItemsQty;
			mover.UpdateImportExportVal	= this.RelatedInvCode.EisagogiPostingItemsValue;
			//== record data
			mover.Item		= lineRec.Item;
			mover.ApXvros	= lineRec.ApXvros;
			mover.LotId		= lineRec.LotId;
			mover.SerialNumsList = lineRec.SerialNumsList;
			mover.DimColor	= lineRec.DimColor;
			mover.DimSize	= lineRec.DimSize;
			mover.Dim3D		= lineRec.Dim3D;
			mover.TxnDate	= this.InvDate;
			mover.TxnQty	= lineRec.Qty;
			mover.TxnExtPrice		= lineRec.ExtPrice;
			// The surcharged value shares out EpSubsTotal across lines in proportion to their net
			// value, so Recalculate must have filled SubsTotal and EpSubsTotal first.
			mover.TxnExtPriceEpibared	= QuarofenMath.ApplyEpibar( mover.TxnExtPrice, this.SubsTotal, this.EpSubsTotal );
			
			// Εκκίνησε το αποθεματικό
			// ------------------------------
			decimal invid = new decimal( 123404321 );
			// Run takes invid by reference and may overwrite it.
			mover.Run( forwards, ref invid );
		}

		/// <summary>
		/// Αποθεματικό για προμηθευτές.
		/// </summary>
		private void post_vendor(bool forwards) {
			PersonPostingStrategy vendmover = new PersonPostingStrategy( (EmDatabase)this.table.Database ); 
			vendmover.IsCustomer			= false;
			vendmover.PersonCode		= this.VendNo;
			vendmover.TxnDate			= this.InvDate;
			vendmover.TxnAmountWithTax	= this.InvoiceAmount;
			vendmover.TxnAmountWithoutTax	= this.SubsTotal;
			vendmover.OfferSign			= this.RelatedInvCode.OfferPostingSign;
			vendmover.UpdateOffer		= this.RelatedInvCode.OfferPostingVendor;
			vendmover.OrderSign			= this.RelatedInvCode.OrderPostingSign;
			vendmover.UpdateOrder		= this.RelatedInvCode.OrderPostingVendor;
			vendmover.DelApSign			= this.RelatedInvCode.DelApPostingSign;
			vendmover.UpdateDelAp		= this.RelatedInvCode.DelApPostingVendor;
			vendmover.LianikiSign		= this.RelatedInvCode.LianikiPostingSign;
			vendmover.UpdateLianiki		= this.RelatedInvCode.LianikiPostingVendor;
			vendmover.XondrikiSign		= this.RelatedInvCode.XondrikiPostingSign;
			vendmover.UpdateXondriki	= this.RelatedInvCode.XondrikiPostingVendor;
			vendmover.YpoloipoColumnSign		= this.RelatedInvCode.VendorPostingSign;
			vendmover.UpdateYpoloipoColumn	= this.RelatedInvCode.VendorPostingUpdate;
			// For purchases the balance column is treated as a credit, not a debit.
			vendmover.YpoloipoColumnIsXrevsi	= false;
			vendmover.KepyoSign			= this.RelatedInvCode.VendorPostingSyggSign;
			vendmover.UpdateKepyoArTim	= this.RelatedInvCode.VendorPostingSyggArTim;
			vendmover.UpdateKepyoAxTim	= this.RelatedInvCode.VendorPostingSyggAxTim;
			vendmover.UpdateKepyoArPis	= this.RelatedInvCode.VendorPostingSyggArPis;
			vendmover.UpdateKepyoAxPis	= this.RelatedInvCode.VendorPostingSyggAxPis;
			vendmover.Run( forwards );
		}

		/// <summary>
		/// Ενημερώνει τα σύνολα ΦΠΑ στο αποθεματικό.
		/// </summary>
		private void post_fpa(bool forwards) {
			// The sign of the purchase type is flipped for a reverse posting, so posting backwards
			// undoes exactly what posting forwards added.
			int vsign = this.RelatedInvCode.VendorPostingSign;
			if( !forwards ) {
				vsign *= -1;
			}
			ArtablTable artabldb = ((EmDatabase)this.Table.Database).Artabl;
			// VAT category totals are updated only when the purchase type updates the vendor
			// balance, tying both to the same flag.
			if( RelatedInvCode.VendorPostingUpdate  ) {
				for( int i = 1; i <= 8; i++ ) {
					string fpacode = i.ToString();
					decimal sub		= this.GetSub( i );
					decimal epsub	= this.GetEpSub( i );
					decimal tax		= this.GetTax( i );
					decimal eptax	= this.GetEpTax( i );
					// Categories with all four amounts at zero are skipped, which avoids loading
					// and saving records that would not change.
					if( sub+epsub+tax+eptax != 0 ) {
						// VAT category records are keyed by a two-digit code, so category 3 is
						// loaded as "03"; a missing record is skipped without an error.
						FpaArtablRec fpaRec = (FpaArtablRec)artabldb.FpaCategories.LoadRec( fpacode.PadLeft( 2, '0' ) );	
						if( fpaRec != null ) {
							fpaRec.PurchasesCleanValue += (sub + epsub) * vsign;
							fpaRec.PurchasesFpaValue += (tax + eptax) * vsign;
							fpaRec.Update();
						}
					}
				}
			}
		}
		#endregion Posting

          #region IBridgeable
          public override void PostToBridge(BridgeChangeType changeType) {
               EmDatabase emdb = (EmDatabase)this.Table.Database;
               EvriRio.BridgeManager.PostChange
                    (changeType, emdb.Environment, emdb.Company.Id, emdb.Year, 
                    this.Table.Name,
                    // recId
                    this.InvCode + "-" + this.InvSeira.ToString() + "-" + this.InvNo.ToString(),
                    // changeText
                    "Αγορές", this.InvCode + " " + EmLogic.GetSeiraStr(this.InvSeira) + " " + (this.VpNum.Length == 0 ? this.InvNo.ToString() : this.VpNum),
                    // changeDate
                    this.InvDate,
                    // company
                    this.Company, 
                    // fasttext
                    this.ToFastText());
          }
          #endregion

          #region Electronics via GSIS

          public override Gsis.ElineData GetElineData() {
               PurchTypeArtablRec trecInv = (PurchTypeArtablRec)((EmDatabase)this.Table.Database).Artabl.PurchTypes.LoadRec( this.InvCode );
               // A purchase type with no tax authority code gives no e-invoice data at all.
               if( trecInv == null || trecInv.GsisInvCode.Length == 0 ) {
                    return null;
               }
               Gsis.ElineData data = new Gsis.ElineData();
               data.InvoiceType = trecInv.GsisInvCode;
               data.TheorisiSeries = trecInv.GsisSeira;
               data.InvoiceNumber = this.InvNo;
               // Ημερομηνία και ώρα - YYYYMMDDHHMM
               string t = (InvTime.Length == 0 ? "0000" : InvTime.Replace(":", ""));
               data.DateAndTime = this.InvDate.ToString( "yyyyMMdd" ) + t;
               // When PoCode is set, the voided invoice number is always filled, but the voided
               // type only when that code names an existing purchase type.
               if( this.PoCode.Length > 0 ) {
                    PurchTypeArtablRec trecInvv = (PurchTypeArtablRec)((EmDatabase)this.Table.Database).Artabl.PurchTypes.LoadRec( this.PoCode );
                    if( trecInvv != null ) {
                         data.VoidedInvoiceType = trecInvv.GsisInvCode;
                    }
                    data.VoidedInvoiceNumber = this.PoNum;
               }
               // FPA VatExemption
               data.TaxExemptionReason = this.VatExemption;  
               decimal tamm = 0;
               for( int i = 1; i <= 8; i++ ) {
                    // Net amounts that carry no VAT in their category are taken as VAT-exempt and
                    // summed into the exemption amount, both for normal and surcharged net.
                    if( this.GetSub( i ) != 0 && this.GetTax( i ) == 0 ) {
                         tamm += this.GetSub( i );                  
                    }
                    if( this.GetEpSub( i ) != 0 && this.GetEpTax( i ) == 0 ) {
                         tamm += this.GetEpSub( i );                             
                    }
               }
               data.TaxExemptionAmount = tamm;                    
               // Vendor
               VendorRec rvend = (VendorRec)((EmDatabase)this.Table.Database).Vendors.LoadRec( this.VendNo );
               if( rvend != null ) {
                    data.PersonAfm = rvend.Afm;
               }
               // Fpa Categories
               foreach( FpaArtablRec rfpa in ((EmDatabase)this.Table.Database).Artabl.FpaCategories.LoadRecords() ) {
                    if( rfpa.GsisCategory != 0 ) {
                         // The second character of PaCode gives the internal VAT category 1..8
                         // whose totals feed this tax authority category.
                         int n = Cv.ToInteger( QuarofenStr.SubStr( rfpa.PaCode, 1, 1 ) );
                         if( rfpa.GsisCategory <= 5 ) {
                              // Tax authority categories 1 to 5 receive net values, but only 1 to
                              // 4 receive VAT, since in this mapping category 5 carries no VAT.
                              data.ValuesSum[rfpa.GsisCategory] += this.GetSub( n ) + this.GetEpSub( n );
                         }
                         if( rfpa.GsisCategory <= 4 ) {
                              data.VatSum[rfpa.GsisCategory] += this.GetTax( n ) + this.GetEpTax( n );
                         }
                    }
               }
               data.InvoiceAmount = this.InvoiceAmount;
               // The currency code is fixed at "0" for every purchase.
               data.CurrencyCode = "0";                    
               return data;
          }
          #endregion
	}	
}
