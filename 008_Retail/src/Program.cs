/*
 * Starts the application by running the main window on an STA thread, and offers a helper that
 * turns typed text into a decimal, taking either a dot or a comma as the decimal separator.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using EvriRio;
using EvriRio.License;
using Em;
using Retail.Ui;

namespace Retail
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }

    static class Tools
    {
        public static decimal ToDecimal(string text)
        {
            try
            {
                if (text == null || text.Length == 0)
                {
                    return 0.0M;
                }

                // Only a dot present: parse with a dot separator, so "12.5" gives 12.5 on any
                // machine culture.
                if (text.Contains('.') && !text.Contains(','))
                {
                    System.Globalization.NumberFormatInfo numformat = new System.Globalization.NumberFormatInfo();
                    numformat.NumberDecimalSeparator = ".";
                    return Convert.ToDecimal(text, numformat);
                }

                // Only a comma present: "12,5" also gives 12.5.
                if (!text.Contains('.') && text.Contains(','))
                {
                    System.Globalization.NumberFormatInfo numformat = new System.Globalization.NumberFormatInfo();
                    numformat.NumberDecimalSeparator = ",";
                    return Convert.ToDecimal(text, numformat);
                }

                // Both or neither separator present: parsing follows the current culture.
                return Convert.ToDecimal(text);
            }
            catch
            {
                // Unparsable text such as "abc" yields zero, just like null or empty input.
                return 0.0M;
            }
        }
    }
}
