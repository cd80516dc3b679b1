/*
 * Mutable pair of double coordinates for camera mask and line points.
 */
namespace Rallano.IDS.ConnectionManagement
{
    public struct Point
    {
        public double X;
        public double Y;
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
