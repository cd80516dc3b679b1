/*
 * A point of a camera mask line or polygon, serialized to JSON by the settings classes; ToString
 * gives x: 3, y: 4 for X 3 and Y 4.
 */
namespace Rallano.IDS.SettingsManagement
{
    public class PerimeterPoint
    {
        public double X { get; set; }
        public double Y { get; set; }

        public PerimeterPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return $"x: {X}, y: {Y}";
        }
    }
}
