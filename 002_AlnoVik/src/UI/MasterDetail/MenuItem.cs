/*
 * One menu entry: its label, its icon file and the page type to open.
 */
using System;

namespace AlnoVik.UI.MasterDetail
{
    public class MenuItem
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }
    }
}
