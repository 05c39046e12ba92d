/*
 * Carries one page's barcode scan outcome, made up of a blank-page flag and a map of detected
 * barcodes. It overrides Equals to compare two results by value rather than by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyravik.Contract.Configuration.AutoProfiler
{
    public class StandaloneBarcodeScanResults
    {

        public Dictionary<string, string> DetectedBarcodes { get; set; }
        public bool IsBlankPage { get; set; }


        public override bool Equals(object value)
        {
            StandaloneBarcodeScanResults other = value as StandaloneBarcodeScanResults;

            if (other == null)
                return false;

            if (other.IsBlankPage != this.IsBlankPage)
                return false;


            // These three checks settle every case where either map is null: the results are equal
            // only if both maps are null.
            if (other.DetectedBarcodes == null && this.DetectedBarcodes != null)
                return false;

            if (other.DetectedBarcodes != null && this.DetectedBarcodes == null)
                return false;

            if (other.DetectedBarcodes == null && this.DetectedBarcodes == null)
                return true;

            // Equal counts, plus every key of other being found here with the same value, mean the
            // maps match exactly. For example, {A:1} and {A:2} differ at the value check.
            if (other.DetectedBarcodes.Count != this.DetectedBarcodes.Count)
                return false;

            foreach (KeyValuePair<string, string> entry in other.DetectedBarcodes)
            {
                if (!this.DetectedBarcodes.ContainsKey(entry.Key))
                    return false;

                if (entry.Value != this.DetectedBarcodes[entry.Key])
                    return false;
            }

            return true;
        }
    }
}
