/*
 * Holds one serializable position record: an identifier, a reagent name, and a position number
 * paired with a derived key.
 */
using System;

namespace Cfx96DriverLoader
{
    [Serializable]
    public class DTMPosition
    {
        private int positionNum;
        private int key;

        public string FullId { get; set; }

        public string ReagentName { get; set; }

        public int PositionNum
        {
            get { return this.positionNum; }
            set
            {
                this.positionNum = value;
                // Key always tracks PositionNum minus one, so position 1 gives key 0.
                this.key = value - 1;
            }
        }

        public int Key
        {
            get { return this.key; }
        }
    }
}
