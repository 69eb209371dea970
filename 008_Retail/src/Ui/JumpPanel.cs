using System.Windows.Forms;

using Retail.AppModel;
using Retail.UiLib;


namespace Retail.Ui {
}
