/*
 * Reuses the item criteria but replaces the help-items checkbox with lot criteria: a lot number
 * range over ItemLots, creation and expiration date ranges, and a choice of lot ordering. The
 * inherited onGetSqlFilter still selects the items. GetItemLotsFilter and GetItemLotsOrder turn
 * the user's lot choices into a WHERE condition and an ORDER BY list for one item's lots.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using EvriRio.Reports.Criteria;

namespace Em
{
	class BaseCriteriaItemLots : BaseCriteriaItems
	{
		#region Fields...

		protected LookupRangeCriterio lotCrit;
		protected DateRangeCriterio creationCrit;
		protected DateRangeCriterio expirationCrit;
		protected SelectCriterio lotsOrder;

		#endregion

		#region Constructors & initialization...

		public BaseCriteriaItemLots(EmDatabase database, string caption, string presetsDomain)
			: base(database, caption, presetsDomain)
		{
			initialize();
		}
		private void initialize()
		{
			// The base initialize has already added helpItemsCrit; it is removed here and its
			// stored value pinned to false.
			Criteria.Remove(helpItemsCrit);
			HelpItemsToo = false;

			QuarofenDropDownListOptions lotOrderOptions = new QuarofenDropDownListOptions();
			// Each option key is an ORDER BY list. LOT_ID follows the date columns to break ties
			// between lots that share a date.
			lotOrderOptions.Add("LOT_ID", "Αριθμό παρτίδας");
			lotOrderOptions.Add("CREATION, LOT_ID", "Ημ/νία δημιουργίας");
			lotOrderOptions.Add("EXPIRATION, LOT_ID", "Ημ/νία λήξης");

			lotCrit = new LookupRangeCriterio("Αρ. Παρτίδας", "Lot", ((EmDatabase)Database).ItemLots, "LOT_ID", 18);
			// Both date ranges start with DateTime.MinValue as their initial bounds.
			creationCrit = new DateRangeCriterio("Δημιουργία", "Creation", DateTime.MinValue, DateTime.MinValue);
			expirationCrit = new DateRangeCriterio("Λήξη", "Expiration", DateTime.MinValue, DateTime.MinValue);
			// The default key "LOT_ID" matches the first option.
			lotsOrder = new SelectCriterio("Ταξινόμηση παρτίδων", "LotsOrder", lotOrderOptions, "LOT_ID");

			Criteria.Add(lotCrit);
			Criteria.Add(creationCrit);
			Criteria.Add(expirationCrit);
			Criteria.Add(lotsOrder);
		}
		#endregion

		#region Public stuff...

		public string GetItemLotsFilter(string itemCode)
		{
			return SqlSyntax.And(new List<string>()
                            {
                            "ITEM = " + Database.Driver.FormatString(itemCode),
                            lotCrit.GetSqlFilter(Database.Driver, this, "LOT_ID"),
                            creationCrit.GetSqlFilter(Database.Driver, this, "CREATION"),
                            expirationCrit.GetSqlFilter(Database.Driver, this, "EXPIRATION")
                            }
                            );
		}

		public string GetItemLotsOrder()
		{
			// Returns the key of the selected option, e.g. "EXPIRATION, LOT_ID" when the
			// expiration entry is chosen, ready to use as an ORDER BY list.
			return Cv.ToString(this[lotsOrder.VariableName]);
		}
		#endregion
	};
}
