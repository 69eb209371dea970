/*
 * Empty TouchPanel subclass that adds no members of its own.
 */
using System.Windows.Forms;
using Retail.UiLib;

namespace Retail.Ui
{
    class SalesItemsPanel : TouchPanel
    {
        public SalesItemsPanel()
        {
        }
    }
}
