/*
 * Holds a point as a latitude value, a longitude value and a double ratio, each behind a plain
 * property whose setter stores the value as given, with no checks and no change notification.
 */
using Melmevo.DataTypes;
using Melmevo.Maths;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    public class basePoint
    {
        private latitude latitudeY;
        public latitude LatitudeY
        {
            get { return latitudeY; }
            set
            {
                latitudeY = value;
            }
        }

        private longitude longitudeX;
        public longitude LongitudeX
        {
            get { return longitudeX; }
            set
            {
                longitudeX = value;
            }
        }

        private double longRatio;
        public double LongRatio
        {
            get { return longRatio; }
            set
            {
                longRatio = value;
            }
        }
    }
}
