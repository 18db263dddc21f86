using System;
using System.Collections.Generic;
using System.IO;

using PeldeLia;
using PeldeLia.Languages;
using LordaNo.Animation;

namespace DalraNia.Exporters
{

    class AVIExporter
    {

        /// <summary>
        /// Exports the Movie to AVI
        /// </summary>
        /// <param name="NewParent">Any form you'd like the Message windows to show up over</param>
        public static bool ToAVI(HCForm NewParent, Movie MyMovie, string Name, string Folder, int FrameRate, int StartFrame, int EndFrame, ref string NewTestPage, bool Debug)
        {
            //Check the order
            if (StartFrame > EndFrame)
            {
                MessageForm.Show(NewParent, Lang.Get("FrameOrderWarning"), Lang.Get("Export"), "Export", MessageBoxButtons.OK);
                return false;
            }
            
            //Make sure it's a folder
            if (!Folder.EndsWith("" + System.IO.Path.DirectorySeparatorChar)) Folder += System.IO.Path.DirectorySeparatorChar;
            //Make sure it's a real path
            string NewFolder = Folder;
            try
            {
                if (!Directory.Exists(NewFolder)) Directory.CreateDirectory(NewFolder);
            }
            catch (System.Exception e)
            {
                MessageForm.Show(NewParent, Lang.Get("ErrorOutputFolder") + "\r\n\r\n" + Folder + "\r\n\r\n" + e.Message, Lang.Get("Export"), "Export", MessageBoxButtons.OK);
                return false;
            }

            //Get the current scene so we can reset it
            Scene OldScene = MyMovie.CurrentScene;

            try
            {
                //Create the image that is the size we are wanting
                HCImage TempImage = null;
                HCGraphics TempGraphics = null;

                //Store the percent of size so we can make the PNG smaller
                int ExportSizePercent = 100;

                int ExportWidth = (int)Math.Ceiling(ExportSizePercent / 100.0f * MyMovie.Width);
                int ExportHeight = (int)Math.Ceiling(ExportSizePercent / 100.0f * MyMovie.Height);
                // Rounds down, not up, so the frame never exceeds the movie size; e.g. a width of
                // 803 becomes 800 and a height of 601 becomes 600. AviWriter throws if either rule
                // is broken.
                ExportWidth = 4 * (ExportWidth / 4); //Width must be divisible by 4
                ExportHeight = 2 * (ExportHeight / 2); //Height must be divisible by 2

                //Calcualte each time each frame is shown
                double IncrementTime = 12.0 / FrameRate;

                NewTestPage = NewFolder + Name + ".avi";

                // CurrentFrame counts in time units, not output frames, so StartFrame and EndFrame
                // are compared against accumulated time across all scenes.
                double TotalFrames = 0;
                double CurrentFrame = 0;
                int s;
                double Time;

                //Get the total
                for (s = 0; s < MyMovie.SceneCount; s++)
                {
                    Scene NewScene = MyMovie[s];

                    for (Time = 0; Time <= NewScene.LastTime; Time += IncrementTime)
                    {
                        //See if it's in the frame count
                        if (CurrentFrame >= StartFrame && CurrentFrame <= EndFrame) TotalFrames++;
                        //Next frame
                        CurrentFrame += IncrementTime;
                    }
                }

                // The count must match the number of AddImage calls that follow, or addFrame
                // throws once it runs past the allocated frames.
                AviWriter TheMovie = new AviWriter(NewTestPage, null, ExportWidth, ExportHeight, (int)Math.Ceiling(TotalFrames), FrameRate);

                CurrentFrame = 0;

                // The second pass must walk exactly the same steps as the counting pass so the
                // frame total stays in step with the images added.
                for (s = 0; s < MyMovie.SceneCount; s++)
                {
                    Scene NewScene = MyMovie[s];
                    MyMovie.MoveToScene(NewScene);

                    for (Time = 0; Time <= NewScene.LastTime; Time += IncrementTime)
                    {
                        //See if it's in the frame count
                        if (CurrentFrame >= StartFrame && CurrentFrame <= EndFrame)
                        {
                            TempImage = new HCImage(ExportWidth, ExportHeight);
                            TempGraphics = HCGraphics.FromImage(TempImage);
                            TempGraphics.VerySmooth();

                            //Draw this scene
                            MyMovie.Render(TempGraphics, new HCRectangle(0, 0, ExportWidth, ExportHeight), Time, null, false, false, false, true, null);

                            TempGraphics.Dispose();
                            //Add to movie
                            TheMovie.AddImage(TempImage);
                            TempImage.Dispose();
                        }

                        // Advances animated library items by one step after each movie frame,
                        // drawn or not, so the next frame shows their following state.
                        Animate(MyMovie, CurrentFrame, IncrementTime);

                        //Next frame
                        CurrentFrame += IncrementTime;
                    }
                }

                //Reset animations
                ResetAnimate(MyMovie);

                TheMovie.close();
            }
            catch (System.Exception e)
            {
                MessageForm.Show(NewParent, Lang.Get("ErrorSaveAVI") + "\r\n\r\n" + NewFolder + Name + ".avi\r\n\r\n" + e.Message, Lang.Get("Export"), "Export", MessageBoxButtons.OK);
                return false;
            }

            //Move back to that scene now
            MyMovie.MoveToScene(OldScene);

            return true;
        }

        /// <summary>
        /// The Frame argument is not used; every animated item on the current scene advances by
        /// Rate.
        /// </summary>
        private static void Animate(ISceneHolder MyMovie, double Frame, double Rate)
        {
            if (MyMovie.CurrentScene != null)
            {
                HashSet<ILibraryItem> Done = new HashSet<ILibraryItem>();
                for (int l = 0; l < MyMovie.CurrentScene.LayerCount; l++)
                {
                    for (int n = 0; n < MyMovie.CurrentScene[l].Count; n++)
                    {
                        Sprite sp = MyMovie.CurrentScene[l][n];
                        if (sp.Count > 0)
                        {
                            ILibraryItem li = MyMovie.Library[sp.ItemName];
                            if (li is IAnimatedObject && Done.Add(li)) ((IAnimatedObject)li).Update(Rate, 1);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Covers every scene, not only the current one, since the export visited them all.
        /// </summary>
        private static void ResetAnimate(ISceneHolder MyMovie)
        {
            for (int s = 0; s < MyMovie.SceneCount; s++)
            {
                for (int l = 0; l < MyMovie[s].LayerCount; l++)
                {
                    for (int n = 0; n < MyMovie[s][l].Count; n++)
                    {
                        Sprite sp = MyMovie[s][l][n];
                        if (sp.Count > 0)
                        {
                            ILibraryItem li = MyMovie.Library[sp.ItemName];
                            if (li is IAnimatedObject) ((IAnimatedObject)li).Reset();
                        }
                    }
                }
            }
        }
    }
}
