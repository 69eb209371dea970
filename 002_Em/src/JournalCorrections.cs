/*
 * Builds a printable report of correction documents from one chosen journal within a date range.
 * It can also show each document's lines, subtotals per day and per document type, and a grand
 * total. Prepare fills the criteria reference, a map from correction type code to posting sign,
 * and the caption, and onRun relies on all three. onRun loads the matching record keys, prints
 * each document unless only totals are wanted, and feeds every loaded record into group objects.
 * Those groups hold signed amounts in dictionaries keyed by a record field and print them sorted
 * at the end.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;
using Em.Artabl.Records;

namespace Em
{
    /// <summary>
    /// Report over correction documents that pairs its own Criteria with several private grouping
    /// helpers, all sharing the per-type sign map built in Prepare.
    /// </summary>
    internal class JournalCorrections : EmReportBase
    {
        #region ctor
        //--------------------------------------------------------------------
        public JournalCorrections( EmDatabase database ) : base(database)
        {
			Caption = "Ημερολόγια Διορθώσεων";
		}
        #endregion
        
        //--------------------------------------------------------------------
        public override BaseCriteria CreateCriteria()
        {
			return new Criteria(database);
        }

        //--------------------------------------------------------------------
		public override bool Prepare( BaseCriteria criteria, ReportOutputInfo output, Form ownerForm )
		{
			// Rejecting other criteria types here means the `as` cast below cannot yield null.
			if(!(criteria is Criteria)) throw new System.ArgumentException("Criteria is wrong type");
			
			this.criteria = criteria as Criteria;
			// Rebuilds the sign map from every correction type record, so printed amounts and
			// totals carry each type's warehouse posting direction.
			foreach(Artabl.Records.CorrectionTypeArtablRec invType in this.database.Artabl.CorrectionTypes.LoadRecords())
			{
				this.invCodeSigns[invType.PaCode] = invType.WarehousePostingSign;
				// An outbound type flips its sign, so a posting sign of 1 becomes -1 and its
				// amounts print and total as negatives.
				if( invType.WarehousePostingOutbound ) this.invCodeSigns[invType.PaCode] *= -1;
			}


			// The caption starts from the journal description, and each date bound that is not
			// DateTime.MinValue is appended; with only FromDate set, just the " από " part is
			// added.
			Caption = database.Artabl.CorrectionJournals.GetDescription(this.criteria.JournalCode);
			if (this.criteria.FromDate != DateTime.MinValue) Caption = Caption + " από " + Cv.ToString(this.criteria.FromDate);
			if (this.criteria.ToDate != DateTime.MinValue) Caption = Caption + " εως " + Cv.ToString(this.criteria.ToDate);
			return true;
		}
        #region criteria
        //====================================================================
        public class Criteria : BaseCriteria
        {
            /// <summary>
            /// Kept as a field so FromDate, ToDate and onGetSqlFilter can reach the date
            /// criterion's variable name and filter after init has run.
            /// </summary>
            DateRangeCriterio dateCriterio;

			//--------------------------------------------------------------------
			public Criteria( EmDatabase database ) : base(database, "Ημερολόγια Διορθώσεων", "journalsCorrections")
			{
				init();
			}

			//--------------------------------------------------------------------
			private void init()
			{
                // The order text is a column list for the SQL ordering; the first choice sorts by
                // date and then by document code, series and number.
                Orders.Add(new Order( "Ημερομηνία", "invdte, invcode, seira, invno" ));
                Orders.Add(new Order( "Παραστατικό", "invcode, seira, invno" ));

                // The range defaults to the first day of the current month through today.
                this.dateCriterio = new DateRangeCriterio("Ημερομηνία", "Date", QuarofenDate.StartOfMonth( DateTime.Today ), DateTime.Today );

                criteria.Add(new OrderCriterio("Ταξινόμηση με", orders));
                criteria.Add(new GapCriterio());
				// The journal is picked from Artabl by PA_CODE (width 4) with PA_DESCR (width 30),
				// restricted by the correction journals filter, and stored under "Journal", which
				// JournalCode reads.
				criteria.Add(new SingleLookupCriterio("Ημερολόγιο" , "Journal", ((EmDatabase)Database).Artabl, "PA_CODE", 4, "PA_DESCR", 30, ((EmDatabase)Database).Artabl.CorrectionJournals.GetSqlFilter() ) );
				criteria.Add(this.dateCriterio );
				criteria.Add(new GapCriterio());
                // The variable names given to these options must match the keys the properties
                // below read and write.
                criteria.Add(new BooleanCriterio("Σύνολα ημέρας", "TotalsPerDay", false ));
                criteria.Add(new BooleanCriterio("Σύνολα ανα παραστατικό", "TotalsPerInvCode", true ));
				criteria.Add(new GapCriterio());
				criteria.Add(new BooleanCriterio("Εμφάνιση γραμμών παραστατικών", "ShowTxnsLines", false ));
				criteria.Add(new BooleanCriterio("Εμφάνιση μόνο συνόλων", "ShowTotalsOnly", false ));
			}

            //--------------------------------------------------------------------
            public bool ShowTxnsLines
            {
                get => boolField("ShowTxnsLines");
                set => setField("ShowTxnsLines", value);
            }

            //--------------------------------------------------------------------
            public bool ShowTotalsOnly
            {
                get => boolField("ShowTotalsOnly");
                set => setField("ShowTotalsOnly", value);
            }

            //--------------------------------------------------------------------
            public bool TotalsPerDay
            {
                get => boolField("TotalsPerDay");
                set => setField("TotalsPerDay", value );
            }

            //--------------------------------------------------------------------
            public bool TotalsPerInvCode
            {
                get => boolField("TotalsPerInvCode");
                set => setField("TotalsPerInvCode", value );
            }

            //--------------------------------------------------------------------
			public string JournalCode
			{
				// Reads the value under the "Journal" key through Cv.ToString; onValidate rejects
				// a null or empty result.
				get { return Cv.ToString( this["Journal"] ); }
				set { setField("Journal", value ); }
			}

            //--------------------------------------------------------------------
			public DateTime FromDate
			{
				// The key is built from the date criterion's variable name plus "From", matching
				// how the range criterion stores its lower bound.
				get { return Cv.ToDateTime( this[this.dateCriterio.VariableName + "From"] ); }
				set { setField(this.dateCriterio.VariableName + "From", value ); }
			}
			
			//--------------------------------------------------------------------
			public DateTime ToDate
			{
				// Same scheme as FromDate, with "To" appended for the upper bound.
				get { return Cv.ToDateTime( this[this.dateCriterio.VariableName + "To"] ); }
				set { setField(this.dateCriterio.VariableName + "To", value ); }
			}
			
			//--------------------------------------------------------------------
			protected override bool onValidate( Form ownerForm )
			{
				// A journal is required because onGetSqlFilter loads the journal record by this
				// code; the user is told and validation stops before the base checks run.
				if( this.JournalCode == null || this.JournalCode.Length == 0 ) { Quest.Inform("Πρέπει να επιλέξετε ημερολόγιο", ownerForm ); return false; }
				return base.onValidate (ownerForm);
			}

			//--------------------------------------------------------------------
			protected override string onGetSqlFilter()
			{
				// The journal record supplies its own filter on INVCODE; a code with no record
				// throws instead of producing a filter without it.
				JournalArtablRec jrec = (JournalArtablRec)((EmDatabase)this.Database).Artabl.CorrectionJournals.LoadRec(this.JournalCode);
				if( jrec == null ) throw new Exception("Το ημερολόγιο δεν βρέθηκε");

				// Both parts are joined with AND, so a document must belong to the journal and
				// fall in the date range on INVDTE.
				return	SqlSyntax.And(new List<string>()
						{
							jrec.GetSqlFilter("INVCODE"),
							this.dateCriterio.GetSqlFilter( this.Database.Driver, this, "INVDTE" )
						});
			}
		}
        #endregion 

		/// <summary>
		/// Keyed by correction type code; the indexer is used directly below, so a record whose
		/// InvCode was not loaded in Prepare throws KeyNotFoundException.
		/// </summary>
		private Dictionary<string, int> invCodeSigns = new Dictionary<string, int>();
        private Criteria criteria;
        /// <summary>
        /// The day and type groups are created only when their option is set; every use of them
        /// checks the same option first.
        /// </summary>
        private InvCodeGroup invCodeGroup;
        private DateGroup dateGroup;
        private GrandTotalsGroup grandTotalsGroup;

        #region pagination and printing
        //--------------------------------------------------------------------
		protected override void onHeaderNeeded( IReportPaginator paginator )
		{
			// When document lines are shown, a second header row lines up with the columns written
			// by printDetailLines.
			standardPageHeader( paginator );

			paginator.AddString("Παραστατικό", 15, HorizontalAlignment.Left);
			paginator.AddString("Ημ/νία", 8, HorizontalAlignment.Left);
			paginator.AddString("Αιτιολογία", 30, HorizontalAlignment.Left);
			paginator.AddString("Σύνολο", 12, HorizontalAlignment.Right);
			paginator.LineFinished();

			if( this.criteria.ShowTxnsLines )
			{
				paginator.AddString("Είδος", 18, HorizontalAlignment.Left);
				paginator.AddString("Περιγραφή", 34, HorizontalAlignment.Left);
				paginator.AddString("Ποσότητα", 12, HorizontalAlignment.Right);
				paginator.AddString("Τιμή", 12, HorizontalAlignment.Right);
				paginator.AddString("Εκπτ", 12, HorizontalAlignment.Right);
				paginator.AddString("Καθ.Αξία", 12, HorizontalAlignment.Right);
				paginator.LineFinished();
			}

			paginator.SeparatorLine();
		}

        //--------------------------------------------------------------------
		protected override void onRun( IReportPaginator paginator )
		{
			// Fresh groups on every run keep totals from a previous run out of this one.
			this.initTotals();

			// Only keys are loaded up front; each record is then loaded one at a time inside the
			// loop.
			List<PrimaryKey> pks = database.Corrections.LoadIdentities( this.criteria.GetSqlFilter(), this.criteria.GetSqlOrder() );
			for( int i = 0; i < pks.Count; i++ )
			{
				// A cancelled run returns at once, so no totals are printed and ReportFinished is
				// not called.
				if( paginator.Canceled ) return;
				// Progress is an integer percentage, e.g. i = 5 of 20 records gives 25.
				paginator.NotifyProgress( i * 100 / pks.Count );
				
				CorrectionRec rec = database.Corrections.LoadRec( pks[i] ) as CorrectionRec;
				// A key that no longer loads a record is skipped and adds nothing to any total.
				if( rec == null ) continue;

				// With ShowTotalsOnly set, document and line printing is suppressed but every
				// record still reaches updateTotals.
				if( !this.criteria.ShowTotalsOnly )
				{
					this.printMasterLine( paginator, rec );
					if( this.criteria.ShowTxnsLines ) this.printDetailLines( paginator, rec );
				}
                this.updateTotals( rec );
			}
			this.printTotals( paginator );
			paginator.ReportFinished();
		}
        
        //--------------------------------------------------------------------
        private void printMasterLine( IReportPaginator paginator, CorrectionRec record )
        {
			// The amount is printed signed, e.g. an InvoiceAmount of 100 for an outbound type with
			// sign 1 prints as -100.
			int sign = this.invCodeSigns[record.InvCode];
			paginator.AddString(record.GetFriendlyIdentification(), 15, HorizontalAlignment.Left);
			paginator.AddDate(record.InvDate, 8);
			paginator.AddString( record.Reference, 30, HorizontalAlignment.Left );
            paginator.AddDecimal(sign * record.InvoiceAmount, 12, 2);
			paginator.LineFinished(record);
        }

        //--------------------------------------------------------------------
        private void printDetailLines( IReportPaginator paginator, CorrectionRec record )
        {
			// Lines are loaded on demand and then read back through the "Lines" related list.
			record.LoadLines();
			ModelList lines = record.RelatedModelList("Lines");
			// A document with no lines prints nothing, not even its separator lines.
			if( lines == null || lines.Count == 0 ) return;

			paginator.SeparatorLine();
			decimal vat;
			foreach( CorrectionLineRec txnLine in lines )
			{
				// This is the line's extended price minus quantity times price, e.g. Qty 2, Price
				// 10, ExtPrice 18 gives -2, shown in the fifth column.
				vat = txnLine.ExtPrice - txnLine.Qty * txnLine.Price;
				paginator.AddString( txnLine.Item, 18, HorizontalAlignment.Left);
				paginator.AddString( txnLine.Descrip, 34, HorizontalAlignment.Left);
				paginator.AddDecimal( txnLine.Qty, 12, 3);
				// Quantity always prints with 3 decimals, while price decimals follow the company
				// settings.
				paginator.AddDecimal( txnLine.Price, 12, this.database.CompanySettings.PriceDecimalDigits );
				paginator.AddDecimal( vat, 12, 2 );
				paginator.AddDecimal( txnLine.ExtPrice, 12, 2 );
				paginator.LineFinished( txnLine );
			}
			paginator.SeparatorLine();
        }
        #endregion

        #region totals and grouping

        //--------------------------------------------------------------------
        private void initTotals()
        {
            if( this.criteria.TotalsPerDay ) this.dateGroup = new DateGroup( this.database );
            if( this.criteria.TotalsPerInvCode ) this.invCodeGroup = new InvCodeGroup( this.database );
            this.grandTotalsGroup = new GrandTotalsGroup( this.database );
        }

        //--------------------------------------------------------------------
        private void updateTotals( CorrectionRec record )
        {
            // A null record gets sign 0, though onRun never passes one because it skips null
            // records.
            int sign = record == null ? 0 : this.invCodeSigns[record.InvCode];

            if( this.criteria.TotalsPerDay ) this.dateGroup.UpdateTotals( record, sign );
            if( this.criteria.TotalsPerInvCode ) this.invCodeGroup.UpdateTotals( record, sign );

            this.grandTotalsGroup.UpdateTotals( record, sign );
        }

        //--------------------------------------------------------------------
        private void printTotals( IReportPaginator paginator )
        {
            // Totals print as per-day groups first, then per-type groups, then the grand total,
            // each block after a separator.
            if( this.criteria.TotalsPerDay )
            {
                paginator.SeparatorLine();
                this.dateGroup.PrintTotals( paginator );
            }

            if( this.criteria.TotalsPerInvCode )
            {
                paginator.SeparatorLine();
                this.invCodeGroup.PrintTotals( paginator );
            }

            paginator.SeparatorLine();
            this.grandTotalsGroup.PrintTotals( paginator );
        }
        #endregion


        #region nested classes
        //====================================================================
        private class GroupBase
        {
            //--------------------------------------------------------------------
            public GroupBase( EmDatabase database, string groupFieldName )
            {
                this.database = database;
                this.groupFieldName = groupFieldName;
                this.groupTotals = new Dictionary<object, Totals>();
            }

            //--------------------------------------------------------------------
            public void UpdateTotals( CorrectionRec record, int sign )
            {
                // A null field name puts every record under one constant key, which is how the
                // grand total gets a single bucket; otherwise the record's own field value is the
                // key.
                object groupValue = this.groupFieldName == null ? "GrandTotals" : record[this.groupFieldName];
                // A Totals entry is created the first time a key value appears.
                if( !this.groupTotals.ContainsKey( groupValue ) ) this.groupTotals[groupValue] = new Totals();
                this.groupTotals[groupValue].Update( record, sign );
            }

            //--------------------------------------------------------------------
            public void PrintTotals( IReportPaginator paginator )
            {
                // Subclasses fill the three caption parts for each key; the base version leaves
                // them empty.
                foreach( object groupValue in this.getSortedGroupValues() )
                {
                    string col1 = string.Empty;
                    string col2 = string.Empty;
                    string col3 = string.Empty;
                    this.getTotalsCaptions( groupValue, ref col1, ref col2, ref col3 );
                    this.groupTotals[groupValue].Print( paginator, col1, col2, col3 );
                }
            }

            //--------------------------------------------------------------------
            protected virtual void getTotalsCaptions( object groupValue, ref string col1, ref string col2, ref string col3 )
            {
            }

            //--------------------------------------------------------------------
            protected virtual List<object> getSortedGroupValues()
            {
                // Uses the default comparer, so all keys in one group must be comparable with each
                // other or Sort throws.
                List<object> sortedKeys = new List<object>( this.groupTotals.Keys );
                sortedKeys.Sort();
                return sortedKeys;
            }


            protected EmDatabase database;
            protected string groupFieldName;
            protected Dictionary<object, Totals> groupTotals;
        }


        //====================================================================
        private class InvCodeGroup : GroupBase
        {
            //--------------------------------------------------------------------
            public InvCodeGroup( EmDatabase database) : base(database, "INVCODE") 
            {
            }

            //--------------------------------------------------------------------
            protected override void getTotalsCaptions( object groupValue, ref string col1, ref string col2, ref string col3 )
            {
                col1 = "Σύνολα παρ/κού";
                string code = Cv.ToString( groupValue );
                // The caption shows the type code followed by its description from the correction
                // types table.
                col2 = code + " " + database.Artabl.CorrectionTypes.GetDescription( code );
                col3 = string.Empty;
            }
        }

        //====================================================================
        private class DateGroup : GroupBase
        {
            //--------------------------------------------------------------------
            public DateGroup( EmDatabase database ) : base(database, "INVDTE") 
            {
            }

            //--------------------------------------------------------------------
            protected override void getTotalsCaptions( object groupValue, ref string col1, ref string col2, ref string col3 )
            {
                col1 = "Σύνολα ημέρας";
                col2 = Cv.ToString( groupValue );
                col3 = string.Empty;
            }

            //--------------------------------------------------------------------
            protected override List<object> getSortedGroupValues()
            {
                List<object> sortedKeys = new List<object>( this.groupTotals.Keys );
                // The keys are cast to DateTime for ordering, so this group requires INVDTE values
                // to be DateTime.
                sortedKeys.Sort( delegate( object a, object b ) { return DateTime.Compare( (DateTime)a, (DateTime)b ); } );
                return sortedKeys;
            }
        }


        //====================================================================
        private class GrandTotalsGroup : GroupBase
        {
            //--------------------------------------------------------------------
            public GrandTotalsGroup( EmDatabase database ) : base(database, null )
            {
            }

            //--------------------------------------------------------------------
            protected override void getTotalsCaptions( object groupValue, ref string col1, ref string col2, ref string col3 )
            {
                // The grand total has one key and a fixed caption.
                col1 = "Γενικά Σύνολα";
                col2 = string.Empty;
                col3 = string.Empty;
            }
        }


        //====================================================================
        private class Totals
        {
            //--------------------------------------------------------------------
            public Totals() { }

            //--------------------------------------------------------------------
            public void Reset()
            {
                this.total = 0;
            }

            //--------------------------------------------------------------------
            public void Update( CorrectionRec rec, int sign )
            {
                // Adds the record's amount with its type sign, e.g. 50 with sign -1 lowers the
                // total by 50.
                this.total += rec.InvoiceAmount * sign;
            }

            //--------------------------------------------------------------------
            public bool IsZero()
            {
                return total == 0;
            }

            //--------------------------------------------------------------------
            public void Print( IReportPaginator paginator, string totalsCaption, string invCodeCaption, string fpaCaption )
            {
                // The second and third captions are cut to 20 characters each, and empty ones
                // still leave their separating spaces.
                string col1Value = totalsCaption + " " + QuarofenStr.SubStr( invCodeCaption, 0, 20 ) + " " + QuarofenStr.SubStr( fpaCaption, 0, 20 );
                // A width of 53 covers the 15, 8 and 30 of the first three master columns, and the
                // two zero-width cells keep the total under the amount column.
                paginator.AddString( col1Value, 53, HorizontalAlignment.Left );
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddDecimal( this.total, 12, 2 );
                paginator.LineFinished();
            }

            decimal total;
        }
        #endregion
    }
}
