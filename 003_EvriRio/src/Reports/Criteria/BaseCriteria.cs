/*
 * Holds a report's criteria and sort orders, and serves as the model the criteria form binds to:
 * criteria read and write their values through this object's indexer. Every public operation is a
 * thin wrapper over a protected virtual on* method, so subclasses change behaviour by overriding
 * the on* member. Defaults, saving to a FastText and restoring from one all walk the criteria in
 * list order. Layout first measures every criterion and then places them row by row. Sorting and
 * filtering SQL come from the GenerateSqlOrder and GenerateSqlFilter events, and the selected
 * order is the fallback for sorting.
 */
using System.Collections.Generic;

using EvriRio.DAL;

namespace EvriRio.Reports.Criteria
{
    public class BaseCriteria : ModelBase
    {
        #region Members

        private DatabaseWithTables database;
        private string caption = string.Empty;
        private string presetsDomain = string.Empty;
        /// <summary>
        /// Subclasses fill these lists, and the order of the criteria list fixes the order in which
        /// their rows appear on the form.
        /// </summary>
        protected List<Order> orders = new List<Order>();
        protected List<BaseCriterio> criteria = new List<BaseCriterio>();

        #endregion

        public BaseCriteria(DatabaseWithTables database, string caption = null, string presetsDomain = null)
        {
            this.database = database;
            this.caption = caption;
            this.presetsDomain = presetsDomain;
        }

        // *** PROPERTIES *** //

        #region Properties

        public DatabaseWithTables Database
        {
            get
            {
                return database;
            }
        }

        public List<Order> Orders
        {
            get
            {
                return orders;
            }
        }

        /// <summary>
        /// Stored in the model as a string under the key "OrderIndex" and converted back with
        /// Cv.ToInteger on every read.
        /// </summary>
        public int OrderIndex
        {
            get
            {
                return Cv.ToInteger(this["OrderIndex"]);
            }
            set
            {
                this["OrderIndex"] = value.ToString();
            }
        }

        public Order SelectedOrder
        {
            get
            {
                // An index outside 0..Count-1 gives null. With three orders, both -1 and 3 return
                // null, so callers must handle the case where no order is selected.
                if (OrderIndex < 0 || OrderIndex >= orders.Count)
                    return null;
                return orders[OrderIndex];
            }
        }

        public List<BaseCriterio> Criteria
        {
            get { return criteria; }
        }

        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        public string PresetsDomain
        {
            get { return presetsDomain; }
            set { presetsDomain = value; }
        }

        #endregion

        // *** VALUES *** //

        #region Values

        public void SetDefaultValues()
        {
            onSetDefaultValues();
        }

        protected virtual void onSetDefaultValues()
        {
            foreach (BaseCriterio c in criteria)
            {
                c.SetDefaultValues(this);
            }
        }

        public FastText SaveValues()
        {
            return onSaveValues();
        }

        protected virtual FastText onSaveValues()
        {
            FastText ft = new FastText();
            foreach (BaseCriterio c in criteria)
            {
                c.SaveValues(this, ft);
            }
            return ft;
        }

        public void RestoreValues(FastText ft)
        {
            onRestoreValues(ft);
        }

        protected virtual void onRestoreValues(FastText ft)
        {
            foreach (BaseCriterio c in criteria)
            {
                c.RestoreValues(ft, this);
            }
        }

        #endregion

        // *** UI CONTROLS *** //

        #region UI Controls

        public void GetControlsSize(out int rows, out int cols)
        {
            onGetControlsSize(out rows, out cols);
        }

        protected virtual void onGetControlsSize(out int rows, out int cols)
        {
            // Each criterion instance is a dictionary key, so the same instance may appear in the
            // list only once, because Dictionary.Add throws on a repeated key.
            Dictionary<BaseCriterio, BaseCriterio.ControlsMetrics> metrics = new Dictionary<BaseCriterio, BaseCriterio.ControlsMetrics>();
            foreach (BaseCriterio c in criteria)
            {
                metrics.Add(c, c.GetControlsMetrics());
            }

            BaseCriterio.ControlsLayout layout = new BaseCriterio.ControlsLayout();
            // Fit keeps the widest caption and column widths and sums the rows, so the result does
            // not depend on the order in which the dictionary is enumerated.
            foreach (BaseCriterio.ControlsMetrics m in metrics.Values)
            {
                layout.Fit(m, 2);
            }

            rows = layout.TotalRows;
            cols = layout.TotalColumns;
        }

        public void GenerateControls(QuarofenForm form, int row, int col)
        {
            onGenerateControls(form, row, col);
        }

        protected virtual void onGenerateControls(QuarofenForm form, int row, int col)
        {
            // The layout is computed over all criteria before any control is created, so every
            // criterion aligns its caption and columns to the widest one.
            Dictionary<BaseCriterio, BaseCriterio.ControlsMetrics> metrics = new Dictionary<BaseCriterio, BaseCriterio.ControlsMetrics>();
            foreach (BaseCriterio c in criteria)
            {
                metrics.Add(c, c.GetControlsMetrics());
            }

            BaseCriterio.ControlsLayout layout = new BaseCriterio.ControlsLayout();
            foreach (BaseCriterio.ControlsMetrics m in metrics.Values)
            {
                layout.Fit(m, 2);
            }

            // Criteria are stacked top-down in list order, and each one starts where the previous
            // one ended. Starting at row 3, criteria of 1, 2 and 1 rows begin at rows 3, 4 and 6.
            foreach (BaseCriterio c in criteria)
            {
                BaseCriterio.ControlsMetrics m = metrics[c];
                if (m != null)
                {
                    c.GenerateControls(form, row, layout);
                    row += m.Rows;
                }
            }
        }

        #endregion

        // *** VALIDATION *** //

        #region Validation

        public bool Validate(System.Windows.Forms.Form ownerForm)
        {
            return onValidate(ownerForm);
        }

        protected virtual bool onValidate(System.Windows.Forms.Form ownerForm)
        {
            // Accepts everything. Subclasses override this to check values, and returning false
            // stops CriteriaForm's commit.
            return true;
        }

        #endregion

        // *** SQL *** //

        #region SQL

        public string GetSqlOrder()
        {
            return onGetSqlOrder();
        }

        protected virtual string onGetSqlOrder()
        {
            // A GenerateSqlOrder handler takes priority over the selected order. As with any
            // multicast delegate, if several handlers are attached only the last one's return
            // value is used.
            if (GenerateSqlOrder != null)
                return GenerateSqlOrder(this);
            else if (SelectedOrder != null)
                return SelectedOrder.OrderBy;
            else
                return string.Empty;
        }

        #endregion

        // *** EVENTS *** //

        #region Events

        public event GenerateSqlOrderEventHandler GenerateSqlOrder;

        #endregion

        // *** FILTER *** //

        #region Filter

        public string GetSqlFilter()
        {
            return onGetSqlFilter();
        }

        protected virtual string onGetSqlFilter()
        {
            // Only the event supplies a filter here. The criteria's own GetSqlFilter methods are
            // not called, and without a handler the result is an empty string.
            if (GenerateSqlFilter != null)
                return GenerateSqlFilter(this);
            else
                return string.Empty;
        }

        #endregion

        public event GenerateSqlFilterEventHandler GenerateSqlFilter;
    }
}
