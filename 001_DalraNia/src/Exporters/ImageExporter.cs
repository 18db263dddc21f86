/*
 * Renders a range of frames of a movie to PNG files, one image per frame, at the movie's own width
 * and height. Frames are numbered continuously across all scenes. ToImage walks every scene in
 * order and renders only frames whose running number falls between StartFrame and EndFrame. After
 * every frame it steps the animated library items through Animate, so they stay in time. After a
 * successful run, ResetAnimate rewinds those items and the scene that was current beforehand is
 * selected again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LordaNo.Animation;
using PeldeLia;
using Languages = PeldeLia.Languages;

namespace DalraNia.Exporters
{
   internal class ImageExporter
   {
      public ImageExporter()
      {
      }

      public static bool ToImage(HCForm NewParent,Movie MyMovie,string Name,string Folder,int StartFrame,int EndFrame,ref string NewTestPage,bool Debug)
      {
         if (StartFrame > EndFrame)
         {
            MessageForm.Show(NewParent,Languages.Lang.Get("FrameOrderWarning"),Languages.Lang.Get("Export"),"Export",MessageBoxButtons.OK);
            return false;
         }

         if (!Folder.EndsWith(Path.DirectorySeparatorChar.ToString())) Folder += Path.DirectorySeparatorChar;
         string Test = Folder;

         // A single frame (StartFrame equal to EndFrame) is written straight into Folder, while a
         // range gets its own subfolder; for example, Name "Walk" gives "Walk_ImageExport" inside
         // Folder.
         if (StartFrame < EndFrame) Test += Name + "_ImageExport" + Path.DirectorySeparatorChar;

         NewTestPage = Test;

         try
         {
            if (!Directory.Exists(Test)) Directory.CreateDirectory(Test);
         }
         catch (Exception ex)
         {
            MessageForm.Show(NewParent,Languages.Lang.Get("ErrorOutputFolder") + "\r\n\r\n" + Folder + "\r\n\r\n" + ex.Message,Languages.Lang.Get("Export"),"Export",MessageBoxButtons.OK);
            return false;
         }

         // i is the time within the current scene and is passed to Render; q is the running frame
         // number across all scenes, used for the range test and the file name. With two scenes
         // whose LastTime is 9, time 0 of the second scene is frame q 10.
         int i = 0;
         int q = 0;

         Scene SaveScene = MyMovie.CurrentScene;

         try
         {
            HCImage SaveImage = null;
            HCGraphics SaveGraphics = null;

            // R is a scale in percent; at 100, OutWidth is just the movie width, so a width of 641
            // gives ceil(1.0 * 641) = 641.
            int R = 100;
            int OutWidth = (int)Math.Ceiling(R / 100.0f * MyMovie.Width);
            int OutHeight = (int)Math.Ceiling(R / 100.0f * MyMovie.Height);

            for (int lp = 0;lp < MyMovie.SceneCount;lp++)
            {
               Scene ExportScene = MyMovie[lp];
               MyMovie.MoveToScene(ExportScene);
               i = 0;
               for (;i <= ExportScene.LastTime;i++)
               {
                  if ((q >= StartFrame) && (q <= EndFrame))
                  {
                     SaveImage = new HCImage(OutWidth,OutHeight);
                     SaveGraphics = HCGraphics.FromImage(SaveImage);
                     if (!MyMovie.TransparentBackground) SaveGraphics.Clear(MyMovie.BackColor);
                     SaveGraphics.VerySmooth();
                     MyMovie.Render(SaveGraphics,new HCRectangle(0,0,OutWidth,OutHeight),i,null,false,true,false,true,null);
                     // Animated library items are stepped one frame after each frame, whether or
                     // not that frame is inside the range and rendered.
                     SaveGraphics.Dispose();
                     // File names append q without padding, so frame 12 of "Walk" is saved as
                     // "Walk12.png".
                     SaveImage.Save(Test + Name + q.ToString() + ".png",HCImageFormats.Png);
                     SaveImage.Dispose();                  
                  }
                  Animate(MyMovie,q,1);
                  q++;
               }
            }
         }
         catch (Exception ex)
         {
            MessageForm.Show(NewParent,Languages.Lang.Get("ErrorSaveImage") + "\r\n\r\n" + Test + Name + q.ToString() + ".png\r\n\r\n" + ex.Message,Languages.Lang.Get("Export"),"Export",MessageBoxButtons.OK);
            return false;
         }
         ResetAnimate(MyMovie);
         MyMovie.MoveToScene(SaveScene);

         return true;
      }

      /// <summary>
      /// Updates, by Rate, each animated library item used by a non-empty sprite of the current
      /// scene. The HashSet makes an item shared by several sprites advance only once per call.
      /// Returns at once when there is no current scene.
      /// </summary>
      private static void Animate(ISceneHolder MyMovie,double Frame,double Rate)
      {
         if (MyMovie.CurrentScene == null) return;
         HashSet<ILibraryItem> Done = new HashSet<ILibraryItem>();
         for (int i = 0;i < MyMovie.CurrentScene.LayerCount;i++)
         {
            for (int q = 0;q < MyMovie.CurrentScene[i].Count;q++)
            {
               Sprite S = MyMovie.CurrentScene[i][q];
               if (S.Count > 0)
               {
                  ILibraryItem Item = MyMovie.Library[S.ItemName];
                  if ((Item is IAnimatedObject) && Done.Add(Item))
                  {
                     ((IAnimatedObject)Item).Update(Rate,1);
                  }
               }
            }
         }
      }      
      /// <summary>
      /// Calls Reset on every animated item used by any non-empty sprite in any scene; an item used
      /// several times is reset once per use.
      /// </summary>
      private static void ResetAnimate(ISceneHolder MyMovie)
      {
         for (int lp = 0;lp < MyMovie.SceneCount;lp++)
         {
            for (int i = 0;i < MyMovie[lp].LayerCount;i++)
            {
               for (int q = 0;q < MyMovie[lp][i].Count;q++)
               {
                  Sprite S = MyMovie[lp][i][q];
                  if (S.Count > 0)
                  {
                     ILibraryItem Item = MyMovie.Library[S.ItemName];
                     if (Item is IAnimatedObject) ((IAnimatedObject)Item).Reset();
                  }
               }
            }
         }
      }
   }
}
