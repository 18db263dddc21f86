/*
 * Collects per-image export details: flags for features in use, the largest zoom, quality and
 * format choices, and a running average of the image's drawn size.
 */
using PeldeLia;
using LordaNo.Animation;

namespace DalraNia.Exporters
{

    class ExporterImageDetails
    {

        #region Images

        //Make the ones we will get more copies of preload
        public bool Preload = true;

        public double MaxZoom;
        public double MaxZoomX;
        public double MaxZoomY;

        public double AveWidth;
        public double AveHeight;
        /// <summary>
        /// Width over height of the average size, made positive; returns 1 when the averaged height
        /// is zero, such as before any size is added, so no division by zero occurs.
        /// </summary>
        public double AveRatio
        {
            get
            {
                if (AveHeight == 0) return 1;
                return System.Math.Abs(AveWidth / AveHeight);
            }
        }

        public bool HasRotate;
        public bool HasMouseOver;
        public bool HasOpacity;
        public bool Loader;
        public LibraryItemTypes ItemType;
        public bool IsShape;


        private int TotalAve;
        /// <summary>
        /// Keeps a running mean without storing the samples: widths 100 then 200 average to 150,
        /// and adding 300 gives (150*2+300)/3 = 200.
        /// </summary>
        public void AddAverageSize(double NewWidth, double NewHeight)
        {
            double NewTotalWidth = AveWidth * TotalAve + NewWidth;
            double NewTotalHeight = AveHeight * TotalAve + NewHeight;

            TotalAve++;

            AveWidth = NewTotalWidth / TotalAve;
            AveHeight = NewTotalHeight / TotalAve;
        }



        public bool BackgroundImage;

        public bool Embed;
        public int ImageQuality = 100;
        public ImageExport ImageExport;

        #endregion


    }
}
