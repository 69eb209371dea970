/*
 * Grid form for price lists linking items with customers or vendors. Its behaviour comes from one
 * ItemPersonFormStrategy, chosen by the two flags, which supplies the caption, columns, row
 * factory and the "records" model it loads. onCommit hands the edited model back to the strategy
 * for saving unless the form is read-only, then closes.
 */
using System.Windows.Forms;
using EvriRio;

namespace Em
{
    public class ItemPersonForm : QuarofenForm
    {
        ItemPersonFormStrategy strategy;

        bool readOnly;

        public ItemPersonForm(bool is_item, bool is_cust, string entityCode, EmDatabase database, bool readOnly = false)
        {
            // item and cust: customers of an item; item only: vendors of an item; cust only: items
            // of a customer; neither: items of a vendor.
            if (is_item)
            {
                if (is_cust)
                {
                    this.strategy = new ItemCustomersStrategy(database, entityCode);
                }
                else
                {
                    this.strategy = new ItemVendorsStrategy(database, entityCode);
                }
            }
            else if (is_cust)
            {
                this.strategy = new CustomerItemsStrategy(database, entityCode);
            }
            else
            {
                this.strategy = new VendorItemsStrategy(database, entityCode);
            }

            this.SetSize(20, 100);
            this.readOnly = readOnly;
            this.prepare();
        }

        private void prepare()
        {
            this.SetSize(20, 100);
            this.Text = this.strategy.GetFormCaption();

            QuarofenGrid grid = this.Grid(1, 1, 20, 100, "records", this.strategy.GetColumns(), this.strategy.GetModelFactory());
            grid.ReadOnly = this.readOnly;

            this.Bind(this.strategy.LoadModel());
        }

        protected override void onCommit()
        {
            if (!this.readOnly)
            {
                this.strategy.SaveModel(this.BoundModel);
            }
            this.Close();
        }
    }
}
