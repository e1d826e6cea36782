/*
 * Exception the scan page's Parse throws for text that isn't a connection code.
 */
using System;

namespace GenericConnector.ScanConnection.Model
{
    public class QrCodeScannerException : Exception
    {
        public QrCodeScannerException(string message) : base(message)
        {
        }
    }
}
