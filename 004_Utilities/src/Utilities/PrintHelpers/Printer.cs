using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace Utilities.PrintHelpers
{
    /// <summary>
    /// Sends text unchanged, as one raw job, to a named printer queue: through winspool with the
    /// RAW datatype on Windows, through CUPS elsewhere. The text goes out in code page 1251, the
    /// code page that label printers are switched to (EPL2 "I8,C": 8-bit data, Windows 1251).
    /// Nothing is checked when the object is created; Print throws when the job cannot be sent.
    /// </summary>
    public class Printer
    {
        private const string DocumentName = "Raw printer job";
        private readonly string printerName;

        public Printer(string printerName)
        {
            this.printerName = printerName;
        }

        public void Print(string text)
        {
            // Characters outside code page 1251 go through the encoding's fallback; they are not
            // rejected. A null text throws here, before any printer is touched.
            byte[] data = Encoding.GetEncoding(1251).GetBytes(text);
            // Every NT-based Windows reports Win32NT. Any other platform, including macOS, takes
            // the CUPS path.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                PrintWindows(data);
            else
                PrintCups(data);
        }

        #region Windows: winspool
        /// <summary>
        /// The fields follow the order of DOC_INFO_1W, and are marshalled as Unicode to match the W
        /// entry points. It is a class, so it is passed as the pointer StartDocPrinter expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class DocInfo1
        {
            public string DocName;
            public string OutputFile;
            public string DataType;
        }

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool OpenPrinter(string printerName, out IntPtr printer, IntPtr defaults);
        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int StartDocPrinter(IntPtr printer, int level, [In] DocInfo1 docInfo);
        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool StartPagePrinter(IntPtr printer);
        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool WritePrinter(IntPtr printer, byte[] data, int count, out int written);
        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndPagePrinter(IntPtr printer);
        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr printer);
        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr printer);

        private void PrintWindows(byte[] data)
        {
            // Win32Exception() takes Marshal.GetLastWin32Error, which is why every import sets
            // SetLastError.
            if (!OpenPrinter(printerName, out IntPtr printer, IntPtr.Zero))
                throw new Win32Exception();
            try
            {
                // Level 1 selects DOC_INFO_1. With the "RAW" datatype the spooler passes the bytes
                // on without rendering them. A null OutputFile sends the job to the printer's
                // port. A return of 0 means failure; otherwise the value is the job id.
                if (StartDocPrinter(printer, 1, new DocInfo1 { DocName = DocumentName, DataType = "RAW" }) == 0)
                    throw new Win32Exception();
                try
                {
                    if (!StartPagePrinter(printer) || !WritePrinter(printer, data, data.Length, out int written) || !EndPagePrinter(printer))
                        throw new Win32Exception();
                    // WritePrinter can succeed yet take fewer bytes; that case is reported as
                    // well.
                    if (written != data.Length)
                        throw new InvalidOperationException($"Printer '{printerName}' took {written} of {data.Length} bytes.");
                }
                finally
                {
                    // The document is ended even when a write fails, so the spooler is not left
                    // with an open job.
                    EndDocPrinter(printer);
                }
            }
            finally
            {
                ClosePrinter(printer);
            }
        }
        #endregion

        #region Unix: libcups
        private const int HttpStatusContinue = 100;
        private const int IppStatusLastSuccess = 0xFF;

        [DllImport("libcups.so.2")]
        private static extern int cupsCreateJob(IntPtr http, string name, string title, int numOptions, IntPtr options);
        [DllImport("libcups.so.2")]
        private static extern int cupsStartDocument(IntPtr http, string name, int jobId, string docName, string format, int lastDocument);
        [DllImport("libcups.so.2")]
        private static extern int cupsWriteRequestData(IntPtr http, byte[] buffer, IntPtr length);
        [DllImport("libcups.so.2")]
        private static extern int cupsFinishDocument(IntPtr http, string name);
        [DllImport("libcups.so.2")]
        private static extern IntPtr cupsLastErrorString();

        /// <summary>
        /// IntPtr.Zero is CUPS_HTTP_DEFAULT, the connection to the local scheduler.
        /// </summary>
        private void PrintCups(byte[] data)
        {
            int job = cupsCreateJob(IntPtr.Zero, printerName, DocumentName, 0, IntPtr.Zero);
            // cupsCreateJob gives 0 on failure. Start and write return an HTTP status, which stays
            // 100 (Continue) while the request is open. Passing 1 as the last-document flag closes
            // the job after this document. cupsFinishDocument returns an IPP status, and anything
            // above 0xFF is an error.
            if (job == 0
                || cupsStartDocument(IntPtr.Zero, printerName, job, DocumentName, "application/vnd.cups-raw", 1) != HttpStatusContinue
                || cupsWriteRequestData(IntPtr.Zero, data, (IntPtr)data.Length) != HttpStatusContinue
                || cupsFinishDocument(IntPtr.Zero, printerName) > IppStatusLastSuccess)
                throw new InvalidOperationException($"CUPS job on '{printerName}': {Marshal.PtrToStringAnsi(cupsLastErrorString())}");
        }
        #endregion
    }
}
