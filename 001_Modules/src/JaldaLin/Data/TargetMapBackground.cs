using System;
using System.Drawing;

namespace JaldaLin
{
    /// <summary>
    /// The photo behind a target map: the image file's bytes as Base64, its size in pixels and how opaque it is drawn.
    /// </summary>
    public class TargetMapBackground
    {
        public string Data { get; set; }

        public Size Size { get; set; }

        public float Opacity { get; set; } = 1;
    }
}
