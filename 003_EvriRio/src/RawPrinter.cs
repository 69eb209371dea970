using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace EvriRio
{
    /// <summary>
    /// This sends text with printer control codes straight to the spooler as a RAW job, bypassing
    /// the driver's rendering. Text is built in one static buffer shared by all callers until
    /// Flush.
    /// </summary>
    public class RawPrinter
    {
        // Structure and API declarions:
        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
        private class DOCINFOA
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDocName;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pOutputFile;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDataType;
        }
        
        #region ordinary printer driver dll calls
        /// <summary>
        /// The ANSI entry points are bound explicitly, so the printer name and DOCINFO strings are
        /// marshalled as ANSI.
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint="OpenPrinterA", SetLastError=true, CharSet=CharSet.Ansi, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
        private static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] string szPrinter, out IntPtr hPrinter, IntPtr pd);

        [DllImport("winspool.Drv", EntryPoint="ClosePrinter", SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint="StartDocPrinterA", SetLastError=true, CharSet=CharSet.Ansi, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
        private static extern bool StartDocPrinter(IntPtr hPrinter, Int32 level, [In, MarshalAs(UnmanagedType.LPStruct)] DOCINFOA di);

        [DllImport("winspool.Drv", EntryPoint="EndDocPrinter", SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint="StartPagePrinter", SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
        private static extern bool StartPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint="EndPagePrinter", SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
        private static extern bool EndPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint="WritePrinter", SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
        private static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, Int32 dwCount, out Int32 dwWritten);
        #endregion

        #region methods with jobName
        // SendBytesToPrinter()
        // When the function is given a printer name, a job name and an unmanaged array
        // of bytes, the function sends those bytes to the print queue.
        // Returns true on success, false on failure.
        private static bool SendBytesToPrinter(string szPrinterName, string jobName, IntPtr pBytes, Int32 dwCount)
        {
            Int32 dwError = 0, dwWritten = 0;
            IntPtr hPrinter = new IntPtr(0);
            DOCINFOA di = new DOCINFOA();
            bool bSuccess = false; // Assume failure unless you specifically succeed.

            // Start a spool printer job, sending the raw bytes.
            di.pDocName = jobName;
            di.pOutputFile = null;
            // The "RAW" data type tells the spooler to pass the bytes to the printer unchanged.
            di.pDataType = "RAW";

            // Open the printer.
            if (OpenPrinter(szPrinterName, out hPrinter, IntPtr.Zero))
            {
                // Start a document.
                if (StartDocPrinter(hPrinter, 1, di))
                {
                    // Start a page.
                    if (StartPagePrinter(hPrinter))
                    {
                        // Write your bytes.
                        bSuccess = WritePrinter(hPrinter, pBytes, dwCount, out dwWritten);
                        // EndPagePrinter, EndDocPrinter and ClosePrinter run whenever their
                        // matching start call succeeded, even if the write failed, so the spool
                        // job is always closed.
                        EndPagePrinter(hPrinter);
                    }
                    EndDocPrinter(hPrinter);
                }
                ClosePrinter(hPrinter);
            }

            // If you did not succeed, GetLastError may give more information
            // about why not.
            if (!bSuccess)
            {
                // This must be read right after the failed call, before any other API call resets
                // the last error.
                dwError = Marshal.GetLastWin32Error();
            }

            return bSuccess;
        }
        
        // SendFileToPrinter()
        // When the function is given a file name and a printer name,
        // the function reads the contents of the file and sends the
        // contents to the printer.
        private static bool SendFileToPrinter(string szPrinterName, string jobName, string szFileName)
        {
            // Open the file.
            FileStream fs = new FileStream(szFileName, FileMode.Open);
            // Create a BinaryReader on the file.
            BinaryReader br = new BinaryReader(fs);

            bool success = false;
            
            // Unmanaged pointer.
            IntPtr ptrUnmanagedBytes = new IntPtr(0);
            int nLength = Convert.ToInt32(fs.Length);
            
            // Read contents of the file into the array.
            byte[] contents = br.ReadBytes(nLength);
            // Allocate some unmanaged memory for those bytes.
            ptrUnmanagedBytes = Marshal.AllocCoTaskMem(nLength);
            // Copy the managed byte array into the unmanaged array.
            Marshal.Copy(contents, 0, ptrUnmanagedBytes, nLength);
            // Send the unmanaged bytes to the printer.
            success = SendBytesToPrinter(szPrinterName, jobName, ptrUnmanagedBytes, nLength);
            // Free the unmanaged memory that you allocated earlier.
            Marshal.FreeCoTaskMem(ptrUnmanagedBytes);

            return success;
        }
        // When the function is given a string and a printer name,
        // the function sends the string to the printer as raw bytes.
        private static bool SendStringToPrinter(string szPrinterName, string jobName, string szString)
        {
            IntPtr pBytes;
            Int32 dwCount;
            
            // How many characters are in the string?
            dwCount = szString.Length;
            // Assume that the printer is expecting ANSI text, and then convert
            // the string to ANSI text.
            pBytes = Marshal.StringToCoTaskMemAnsi(szString);
            // Send the converted ANSI string to the printer.
            SendBytesToPrinter(szPrinterName, jobName, pBytes, dwCount);
            Marshal.FreeCoTaskMem(pBytes);

            // This returns true even when sending fails.
            return true;
        }

        private static bool SendBytesToPrinter(string szPrinterName, string jobName, byte[] bytes)
        {
            IntPtr ptrUnmanagedBytes = new IntPtr(0);
            int nLength = bytes.Length;
            
            // Allocate some unmanaged memory for those bytes.
            ptrUnmanagedBytes = Marshal.AllocCoTaskMem(nLength);
            
			// Copy the managed byte array into the unmanaged array.
            Marshal.Copy(bytes, 0, ptrUnmanagedBytes, nLength);
            
			// Send the unmanaged bytes to the printer.
            SendBytesToPrinter(szPrinterName, jobName, ptrUnmanagedBytes, nLength);
            
			// Free the unmanaged memory that you allocated earlier.
            Marshal.FreeCoTaskMem(ptrUnmanagedBytes);

            // This returns true even when sending fails.
            return true;
        }
        #endregion
        
        #region public methods

        public static string CondensedOn
        {
            get
            {
                return Convert.ToChar(0x0F).ToString();
            }
        }

        public static string CondensedOff
        {
            get
            {
                return Convert.ToChar(0x12).ToString();
            }
        }

        public static string BoldOn
        {
            get
            {
                return Convert.ToChar(0x1B).ToString() + "E";
            }
        }

        public static string BoldOff
        {
            get
            {
                return Convert.ToChar(0x1B).ToString() + "F";
            }
        }

        public static string FormFeed
        {
            get
            {
                return Convert.ToChar(0x0C).ToString();
            }
        }

        public static string NewLine
        {
            get
            {
                return "\r\n";
            }
        }

        public static void Start()
        {
            jobBuffer.Length = 0;
        }

        public static void Print(string buffer)
        {
            jobBuffer.Append(buffer);
        }

        public static void PrintLine()
        {
            jobBuffer.Append('\r');
            jobBuffer.Append('\n');
        }

        /// <summary>
        /// The byte becomes the character with the same code. Flush then encodes it, so codes above
        /// 127 reach the printer as the chosen encoding maps them.
        /// </summary>
        public static void PrintCharacter(byte chr)
        {
            jobBuffer.Append((char)chr);
        }

        public static void PrintLine(string buffer)
        {
            jobBuffer.Append(buffer);
            jobBuffer.Append('\r');
            jobBuffer.Append('\n');
        }

        public static void EjectPage()
        {
            jobBuffer.Append('\x0c');
        }

        /// <summary>
        /// The buffer is not cleared here. Call Start before building the next job, or the old text
        /// is sent again. The encoding chosen decides which bytes the control characters and the
        /// text become.
        /// </summary>
        public static void Flush(string printerName, string jobName, Encoding encoding)
        {
            // A representation of job
            byte[] utfJobBytes = encoding.GetBytes(jobBuffer.ToString());
            // Send the encoded bytes to the printer
            SendBytesToPrinter(printerName, jobName, utfJobBytes);
        }

        #endregion

        private static StringBuilder jobBuffer = new StringBuilder();
    }
}
