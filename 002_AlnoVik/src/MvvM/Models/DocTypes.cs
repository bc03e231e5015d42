/*
 * Pairs a document type with its count and formats both into one display label.
 */
using System;

namespace AlnoVik.MvvM.Models
{
    public class DocTypes
    {
        public string type { get; set; }
        public string Count { get; set; }

        public String DocTypeCount
        {
            get { return type + "         (" + Count + ")"; }
        }

    }
}
