/*
 * Groups a methodic, device name, serie and date as one value-type record.
 */
using System;

namespace printBarcodes
{
    public struct Serie4Print
    {
        public string Methodic { get; set; }
        public string DeviceName { get; set; }
        public string Serie { get; set; }
        public DateTime DateBefore { get; set; }
    }
}
