using System.ComponentModel;
using System.Windows.Forms;

using EvriRio.DAL;

namespace EvriRio.Reports.Criteria
{
    public partial class CriteriaForm : QuarofenForm
    {
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "CriteriaForm";
        }
    }
}
