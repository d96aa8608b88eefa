/*
 * Event data carrying a position and a total as plain settable integers with no range checks.
 */
using System;

namespace ThirdRailsCore.Events
{
    public class ProgressEventArgs : EventArgs
    {
        public int Position { get; set; }
        public int Total { get; set; }

        public ProgressEventArgs(int position, int total)
        {
            this.Position = position;
            this.Total = total;
        }
    }
}
