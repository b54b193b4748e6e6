using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class TouchActionEventArgs : EventArgs
    {
        public long Id { get; }
        public TouchActionType Type { get; }
        public Point Location { get; }
        public Point StartPoint { get; }
        public Point Delta { get; }

        public TouchActionEventArgs(long id, TouchActionType type, Point location, Point startPoint, Point delta)
        {
            Id = id;
            Type = type;
            Location = location;
            StartPoint = startPoint;
            Delta = delta;
        }
    }
}
