/*
 * Carries a report's output target: its type, the printer details, and a file name and encoding
 * for text output.
 */
using System;
using System.Text;

namespace EvriRio
{
    public class ReportOutputInfo
    {
        public ReportOutputType Type;
        public string PrinterName;
        public PrinterInfo PrinterInfo;
        public string Filename;         // for text only
        public System.Text.Encoding FileEncoding;     // for text only
    }
}
