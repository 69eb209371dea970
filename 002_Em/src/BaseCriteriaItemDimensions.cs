/*
 * Turns the item criteria into a form for filtering the dimension rows of one item. The inherited
 * help-items checkbox is dropped, and color, size and third-dimension ranges are added, each
 * looked up in the Artabl table. GetDimensionsFilter builds the WHERE condition and
 * GetDimensionsOrder gives a fixed sort order. The base constructor runs its own initialize first,
 * so helpItemsCrit already exists when this class removes it.
 */
using System.Collections.Generic;
using EvriRio;
using EvriRio.Reports.Criteria;

namespace Em
{
	class BaseCriteriaItemDimensions : BaseCriteriaItems
	{
		#region Fields...

		protected LookupRangeCriterio colorCrit;
		protected LookupRangeCriterio sizeCrit;
		protected LookupRangeCriterio thirdCrit;

		#endregion

		#region Constructors & initialization...

		public BaseCriteriaItemDimensions(EmDatabase database, string caption, string presetsDomain)
			: base(database, caption, presetsDomain)
		{
			initialize();
		}
		private void initialize()
		{
			// The checkbox is taken off the form and its stored value is fixed at false, so the
			// inherited onGetSqlFilter still adds its item_type condition.
			Criteria.Remove(helpItemsCrit);
			HelpItemsToo = false;

			ArtablTable artabl = ((EmDatabase)Database).Artabl;

			// Each dimension looks up Artabl codes by PA_CODE (width 4) and shows PA_DESCR (width
			// 20). The lookup is narrowed by that sub-table's own SQL filter, so only codes of
			// that kind are offered.
			colorCrit = new LookupRangeCriterio("Χρώμα", "Color", artabl, "PA_CODE", 4, "PA_DESCR", 20, artabl.ItemColors.GetSqlFilter());
			sizeCrit = new LookupRangeCriterio("Μέγεθος", "Size", artabl, "PA_CODE", 4, "PA_DESCR", 20, artabl.ItemSizes.GetSqlFilter());
			thirdCrit = new LookupRangeCriterio("Διαστ. 3", "Dim3", artabl, "PA_CODE", 4, "PA_DESCR", 20, artabl.Item3dDim.GetSqlFilter());

			Criteria.Add(colorCrit);
			Criteria.Add(sizeCrit);
			Criteria.Add(thirdCrit);
		}
		#endregion

		#region Public stuff...

		/// <summary>
		/// Combines an exact match on itemCode, formatted by the driver, with the three dimension
		/// ranges. The ranges are tested against DIM_COLOR, DIM_SIZE and DIM_3D, not against
		/// PA_CODE.
		/// </summary>
		public string GetDimensionsFilter(string itemCode)
		{
			return SqlSyntax.And(new List<string>()
                            {
                            "ITEM = " + Database.Driver.FormatString(itemCode),
                            colorCrit.GetSqlFilter(Database.Driver, this, "DIM_COLOR"),
                            sizeCrit.GetSqlFilter(Database.Driver, this, "DIM_SIZE"),
                            thirdCrit.GetSqlFilter(Database.Driver, this, "DIM_3D")
                            }
                            );
		}

		public string GetDimensionsOrder()
		{
			// Same column order as the ranges in GetDimensionsFilter.
			return "DIM_COLOR, DIM_SIZE, DIM_3D";
		}

		#endregion
	};
}
