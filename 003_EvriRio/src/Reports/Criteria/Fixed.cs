/*
 * Two layout-only criteria with no input control. SeparatorCriterio takes one row with zero
 * caption and control width and draws a line from column 1 across form.Cols. SubtitleCriterio
 * prints its caption in bold.
 */
using System.Windows.Forms;

namespace EvriRio.Reports.Criteria
{
    public class SeparatorCriterio : BaseCriterio
    {
        protected override ControlsMetrics onGetControlsMetrics() {
            return new ControlsMetrics(0, 0, 1);
        }
        
        protected override void onGenerateControls(QuarofenForm form, int row, ControlsLayout layout) {            
            form.Line(row, 1, form.Cols);
        }
    }
    
    
    public class SubtitleCriterio : BaseCriterio {

        /// <summary>
        /// An empty variable name, so the subtitle binds no model value.
        /// </summary>
        public SubtitleCriterio(string subtitle) : base(subtitle, string.Empty) {
        }

        protected override ControlsMetrics onGetControlsMetrics() {
            return new ControlsMetrics(Caption.Length, 0, 1);
        }
        
        protected override void onGenerateControls(QuarofenForm form, int row, ControlsLayout layout) {
            form.Say(row, layout.CaptionColumn, layout.CaptionWidth, Caption, bold:true);
        }
    }

}
