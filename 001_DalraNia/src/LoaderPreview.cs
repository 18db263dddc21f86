/*
 * Previews a Loader: each render clears the control to the Movie's background colour, then has the
 * Loader draw across the full control with that colour and the Movie's library.
 */
using PeldeLia;
using LordaNo.Animation;

namespace DalraNia
{
    class LoaderPreview : HCControl
    {
        Loader MyLoader;

        Movie MyMovie;

        public LoaderPreview()
        {
            IsSolid = true;
            ClipBounds = true;
        }

        public Movie Movie
        {
            get { return MyMovie; }
            set { MyMovie = value; }
        }

        public Loader Loader
        {
            get { return MyLoader; }
            set { MyLoader = value;  }
        }


        /// <summary>
        /// Both Movie and Loader must be set before the first render, since this reads them
        /// directly.
        /// </summary>
        public override void OnRender(HCEvent e)
        {
            e.Graphics.Clear(MyMovie.BackColor);
            MyLoader.Render(e.Graphics, new HCRectangle(0, 0, Width, Height), MyMovie.BackColor, MyMovie.Library);
        }

    }
}
