/*
 * Static helper class whose getOptions returns null for every query string.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Controls2;

namespace Em.Tools
{
    public class dbTools
    {
        public static List<IModel> getOptions(string queryString)
        {
            return null;
        }
    }
}
