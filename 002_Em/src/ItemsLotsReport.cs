/*
 * Lists every selected item that has lots: the item code and description print as a heading, then
 * one line per lot with its lot id, creation and expiration dates and reference. onRun walks the
 * items filtered and ordered by the criteria, workOnItem loads each item's lots and workOnLot
 * prints each lot. Prepare must store the criteria first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;

namespace Em
{
	internal class ItemsLotsReport : EmReportBase
	{
		[Serializable]
		public class Criteria : BaseCriteriaItemLots
		{
			public Criteria(EmDatabase database, string caption) : base(database, caption, "itemLots")
			{
			}
		}

		#region Private data members
		private Criteria criteria;
		#endregion

		public ItemsLotsReport(EmDatabase database) : base(database)
		{
			this.Caption = "Παρτίδες Ειδών";
		}

		#region Public Methods
		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(this.database, this.Caption);
		}
		
		/// <summary>
		/// Only this report's own Criteria type is accepted; any other type throws
		/// ArgumentException.
		/// </summary>
		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			if (!(criteria is Criteria))
				throw new ArgumentException("Criteria is wrong type");
			this.criteria = (Criteria) criteria;
			return true;
		}
		#endregion

		#region ReportBase overrides
		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			this.standardPageHeader(paginator);
			
			paginator.AddString("Είδος", 18, HorizontalAlignment.Left);
			paginator.AddString("Περιγραφή", 35, HorizontalAlignment.Left);
			paginator.LineFinished(null);
			
			paginator.AddString("Αρ. Παρτίδας", 18, HorizontalAlignment.Left);
			paginator.AddString("Δημιουργία", 10, HorizontalAlignment.Left);
			paginator.AddString("Λήξη", 10, HorizontalAlignment.Left);
			paginator.AddString("Αιτιολογία", 40, HorizontalAlignment.Left);
			paginator.LineFinished(null);
			paginator.SeparatorLine(false);
		}
		
		protected override void onRun(IReportPaginator paginator)
		{
			List<PrimaryKey> itemIds = database.Items.LoadIdentities(this.criteria.GetSqlFilter(), this.criteria.GetSqlOrder());
			for (Int32 i = 0; i < itemIds.Count; i++)
			{
				// A cancel returns before ReportFinished is called.
				if (paginator.Canceled)
					return;
				// Progress is the share of items already started; for example, item i = 3 of 10
				// reports 3 * 100 / 10 = 30.
				paginator.NotifyProgress(i * 100 / itemIds.Count);

				ItemRec itemRec = (ItemRec)database.Items.LoadRec(itemIds[i]);
				if (itemRec != null) this.workOnItem(paginator, itemRec);
			}
			paginator.ReportFinished();
		}
		#endregion

		#region Private methods
		private void workOnItem(IReportPaginator paginator, ItemRec itemRec)
		{
			//get filter for item and company
 			List<PrimaryKey> itemLotIds = this.database.ItemLots.LoadIdentities(this.criteria.GetItemLotsFilter(itemRec.Item),
 			                                                                    this.criteria.GetItemLotsOrder());
			// Items without lots print nothing, not even a heading.
			if (itemLotIds.Count == 0) return;

			//print item info
			paginator.AddString(itemRec.Item, 18, HorizontalAlignment.Left);
			paginator.AddString(itemRec.Descrip, 35, HorizontalAlignment.Left);
			// The heading line is linked to the item record; each lot line is linked to its lot
			// record.
			paginator.LineFinished(itemRec);
			paginator.SeparatorLine(false);
			
			foreach(PrimaryKey itemLotId in itemLotIds)
			{
				ItemLotRec itemLotRec = (ItemLotRec)database.ItemLots.LoadRec(itemLotId);
				if (itemLotRec != null)
				{
					this.workOnLot(paginator, itemRec, itemLotRec);
				}
			}
			// A separator and an empty line close the item's block.
			paginator.SeparatorLine(false);
			paginator.LineFinished(null);
		}
		
		private void workOnLot(IReportPaginator paginator, ItemRec itemRec, ItemLotRec lotRec)
		{
			paginator.AddString(lotRec.LotId, 18, HorizontalAlignment.Left);
			paginator.AddDate(lotRec.Creation, 10);
			paginator.AddDate(lotRec.Expiration, 10);
			paginator.AddString(lotRec.Reference, 40, HorizontalAlignment.Left);
			paginator.LineFinished(lotRec);
		}
		#endregion
	}
}
