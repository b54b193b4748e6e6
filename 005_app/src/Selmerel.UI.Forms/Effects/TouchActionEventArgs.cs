using System;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// One touch report: Location is where the finger is, Offset the way from there back to where it went down
    /// (StartPoint), Delta the way back to the previous report.
    /// </summary>
    public class TouchActionEventArgs : EventArgs
    {
        public long Id { get; }
        public TouchActionType Type { get; }
        public Point Location { get; }
        public Point Offset { get; }
        public Point Delta { get; }
        public Point StartPoint => new Point(Location.X + Offset.X, Location.Y + Offset.Y);

        public TouchActionEventArgs(long id, TouchActionType type, Point location, Point offset, Point delta)
        {
            Id = id;
            Type = type;
            Location = location;
            Offset = offset;
            Delta = delta;
        }
    }
}
