using PeldeLia;
using PeldeLia.Languages;
using LordaNo.Animation;
using System.Collections.Generic;
using System.IO;

namespace DalraNia.Exporters
{
    class GIFExporter
    {

        /// <summary>
        /// Exports the Movie to an animated GIF
        /// </summary>
        public static bool ToGIF(HCForm NewParent, Movie MyMovie, string Name, string Folder, int StartFrame, int EndFrame, ref string NewTestPage, bool Debug)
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
            // Returns the folder, not the GIF file path as the AVI exporter does.
            NewTestPage = NewFolder;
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

            FileStream FS = null;

            try
            {
                //Create the image that is the size we are wanting
                HCImage TempImage = null;
                HCGraphics TempGraphics = null;

                //Store the percent of size so we can make the PNG smaller
                int ExportSizePercent = 100;

                int ExportWidth = (int)System.Math.Ceiling(ExportSizePercent / 100.0f * MyMovie.Width);
                int ExportHeight = (int)System.Math.Ceiling(ExportSizePercent / 100.0f * MyMovie.Height);

                //Get ready to read the bytes
                MemoryStream MS = new MemoryStream();

                //--------Write to
                BinaryWriter BW;
                // This block makes the GIF loop; it is written once, after the file's opening
                // header bytes.
                byte[] ExtensionBytes = new byte[19]; //Netscape loop frames
                byte[] FrameBytes = new byte[] { 33, 249, 4, 9, 10, 0, 255, 0 };
                byte[] ImageBytes;

                //Netscape loop frames
                ExtensionBytes[0] = 0x21;
                ExtensionBytes[1] = 0xFF;
                ExtensionBytes[2] = 0x0B;
                ExtensionBytes[3] = (byte)'N';
                ExtensionBytes[4] = (byte)'E';
                ExtensionBytes[5] = (byte)'T';
                ExtensionBytes[6] = (byte)'S';
                ExtensionBytes[7] = (byte)'C';
                ExtensionBytes[8] = (byte)'A';
                ExtensionBytes[9] = (byte)'P';
                ExtensionBytes[10] = (byte)'E';
                ExtensionBytes[11] = (byte)'2';
                ExtensionBytes[12] = (byte)'.';
                ExtensionBytes[13] = (byte)'0';
                ExtensionBytes[14] = 0x3;
                ExtensionBytes[15] = 0x1;
                ExtensionBytes[16] = 0x0;
                ExtensionBytes[17] = 0x0;
                ExtensionBytes[18] = 0x0;

                //Frame indicators
                FrameBytes[0] = 0x21;
                FrameBytes[1] = 0xF9;
                FrameBytes[2] = 0x04;
                FrameBytes[3] = 9;
                FrameBytes[4] = 10;
                FrameBytes[5] = 0x00;
                FrameBytes[6] = 0xFF;
                FrameBytes[7] = 0;

                //Open the file
                FS = HCIO.FileOpenWrite(NewFolder + Name + ".gif");
                BW = new BinaryWriter(FS);

                int CurrentFrame = 0;
                double Time;

                //Write each scene
                for (int s = 0; s < MyMovie.SceneCount; s++)
                {
                    Scene NewScene = MyMovie[s];
                    MyMovie.MoveToScene(NewScene);

                    // One output frame per movie time unit, so the frame range is in the same
                    // units as the scene times.
                    for(Time=0; Time <= NewScene.LastTime; Time++)
                    { 
                        //See if it's in the frame count
                        if (CurrentFrame >= StartFrame && CurrentFrame <= EndFrame)
                        {
                            TempImage = new HCImage(ExportWidth, ExportHeight);
                            TempGraphics = HCGraphics.FromImage(TempImage);
                            TempGraphics.VerySmooth();

                            //Draw this scene
                            MyMovie.Render(TempGraphics, new HCRectangle(0, 0, ExportWidth, ExportHeight), (float)(Time), null,false, false, false, true, null);

                            TempGraphics.Dispose();

                            //Save as a 256 color GIF
                            TempImage.Save(MS, HCImageFormats.Gif);
                            // MS is cleared after each frame, so each array holds one complete GIF
                            // image.
                            ImageBytes = MS.ToArray();

                            if (CurrentFrame == StartFrame)
                            {
                                // The first 781 bytes of the first frame's encoded GIF serve as
                                // the file header and are written only once.
                                BW.Write(ImageBytes, 0, 781);
                                BW.Write(ExtensionBytes, 0, 19);
                            }

                            // A graphic control block comes before every frame's image data.
                            BW.Write(FrameBytes, 0, 8);

                            // Skips the shared 781-byte header and drops the last byte, the
                            // encoder's own end marker, so the frames can be joined in one file.
                            BW.Write(ImageBytes, 781, ImageBytes.Length - 782);

                            // The end marker is written here when EndFrame is reached; if the
                            // movie is shorter than EndFrame it is written after the last frame.
                            if (CurrentFrame == EndFrame) BW.Write((byte)0x3B); //End GIF Marker

                            // Empties the stream so the next frame's bytes do not follow this
                            // one's.
                            MS.SetLength(0);
                            TempImage.Dispose();
                        }

                        // Animated items step once per movie frame, inside the range or not, at a
                        // fixed rate of 1 to match the time step of one unit per frame.
                        Animate(MyMovie, CurrentFrame, 1d);
                        CurrentFrame++;
                    }
                }

                //End GIF Marker when the movie ended before EndFrame
                if (CurrentFrame > StartFrame && CurrentFrame <= EndFrame) BW.Write((byte)0x3B);

                FS.Flush();
                FS.Close();

                BW.Close();
            }
            catch (System.Exception e)
            {
                MessageForm.Show(NewParent, Lang.Get("ErrorSaveGIF") + "\r\n\r\n" + NewFolder + Name + ".gif\r\n\r\n" + e.Message, Lang.Get("Export"), "Export", MessageBoxButtons.OK);
                return false;
            }

            //Reset animations
            ResetAnimate(MyMovie);

            //Move back to that scene now
            MyMovie.MoveToScene(OldScene);

            if (FS != null)
            {
                try { FS.Dispose(); }
                catch { }
            }

            return true;
        }

        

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
