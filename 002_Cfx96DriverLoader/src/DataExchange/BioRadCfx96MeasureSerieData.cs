namespace Cfx96DriverLoader.DataExchange
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// Represents a Serie at the moment when a measure is done. Contains a List ov points and a color
    /// </summary>
    [Serializable]
    public class BioRadCfx96MeasureSerieData
    {
        /// <summary>
        /// Color is kept as separate ARGB bytes so the class stays serializable without a color
        /// type.
        /// </summary>
        private byte a;
        private byte r;
        private byte g;
        private byte b;

        public byte A
        {
            get { return this.a; }
            set { this.a = value; }
        }
        public byte R
        {
            get { return this.r; }
            set { this.r = value; }
        }
        public byte G
        {
            get { return this.g; }
            set { this.g = value; }
        }
        public byte B
        {
            get { return this.b; }
            set { this.b = value; }
        }
        
        /// <summary>
        /// The points
        /// </summary>
        private List<Point> points=new List<Point>();
        /// <summary>
        /// Gets or sets the points.
        /// </summary>
        /// <value>The points.</value>
        public List<Point> Points
        {
            get {return points; }
            set { points = value; }
        }
    }
}
