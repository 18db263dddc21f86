/*
 * Holds a rectangle described by its center point and its width and height, with a ToString that
 * prints all four values.
 */
namespace LordaNo.Animation
{
    public class CenterBound
    {
        public double CenterX;
        public double CenterY;
        public double Width;
        public double Height;

        public CenterBound()
        {
        }

        public CenterBound(double NewCenterX, double NewCenterY, double NewWidth, double NewHeight)
        {
            CenterX = NewCenterX;
            CenterY = NewCenterY;
            Width = NewWidth;
            Height = NewHeight;
        }

        /// <summary>
        /// Center (10,20) with size 30 by 40 gives "[CenterBound (10,20) (30,40)]"; the numbers
        /// follow the current culture's formatting.
        /// </summary>
        public override string ToString()
        {
            return "[CenterBound (" + CenterX + "," + CenterY + ") (" + Width + "," + Height + ")]";
        }
    }
}
