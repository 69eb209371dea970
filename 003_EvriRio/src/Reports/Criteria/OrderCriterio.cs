/*
 * Defines the sort choices a report offers and a criterion that shows them in a drop-down. Each
 * Order pairs a caption with an ordering expression. The criterion stores the position of the
 * chosen entry, as a string, under the fixed variable "OrderIndex". "0", meaning the first order,
 * is both the default and the fallback on restore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EvriRio.DAL;

namespace EvriRio.Reports.Criteria
{
    public class Order
    {
        public Order() : this(String.Empty, String.Empty) { }
        public Order(string caption, string orderBy) { _caption = caption; _orderBy = orderBy; }

        private string _caption;
        public string Caption { get { return _caption; } set { _caption = value; } }

        private string _orderBy;
        public string OrderBy { get { return _orderBy; } set { _orderBy = value; } }
    }

	public class OrderCriterio : BaseCriterio
	{
		private List<Order> orders;

        public OrderCriterio(string caption, List<Order> orders) : base(caption, "OrderIndex")
		{
			this.orders = orders;
		}
		
		protected override ControlsMetrics onGetControlsMetrics()
		{
			// Max throws on an empty sequence, so orders must hold at least one entry. The control
			// is as wide as the longest caption.
			int getWidth = orders.Max(o => o.Caption.Length);
			return new ControlsMetrics(Caption.Length, getWidth, +1);
		}
		
		protected override void onGenerateControls(QuarofenForm form, int row, ControlsLayout layout)
		{
			QuarofenDropDownListOptions options = new QuarofenDropDownListOptions();
            // Option keys are list positions, so reordering the orders list changes what
            // previously saved indices select.
            for (int i = 0; i < orders.Count; i++) options.Add(i.ToString(), orders[i].Caption);
			form.Say(row, layout.CaptionColumn, Caption);
            form.Select(row, layout.ControlsColumn, VariableName, options, null);
		}
		
		protected override void onSetDefaultValues(IModel model)
		{
			model[VariableName] = "0";
		}

		protected override void onSaveValues(IModel model, FastText ft)
		{
			ft.Set(VariableName,Cv.ToString(model[VariableName]));
		}

		protected override void onRestoreValues(FastText ft, IModel model)
		{
			model[VariableName] = ft.Get(VariableName,"0");
		}
	}
}
