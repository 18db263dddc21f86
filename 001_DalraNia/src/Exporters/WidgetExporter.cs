/*
 * Packages a movie as a web widget. After checking the app id, it creates a working folder named
 * after the export and lets HTMLExporter.GetContent produce the "index" page and its content
 * there. It then adds a 144x144 icon.png and a config.xml. Unless FileExtension is "None", it zips
 * the folder into an archive beside it and deletes the folder. The sound flag from GetContent and
 * the UsePlugins and orientation choices decide which plugin entries config.xml gets, and the
 * result returned is GetContent's.
 */
using System;
using System.IO;
using LordaNo.Animation;
using PeldeLia;
using PeldeLia.Xml;
using PeldeLia.Utilities;
using LordaNo.CustomValues;
using ICSharpCode.SharpZipLib.Zip;
using LordaNo.Utilities;
using Languages = PeldeLia.Languages;

namespace DalraNia.Exporters
{
   internal class WidgetExporter
   {
      public WidgetExporter()
      {
      }

      public static bool ToWidget(HCForm NewParent,Movie MyMovie,string Name,string Folder,string FrameRate,string AudioCompression,string FileExtension,string Orientation,bool UsePlugins,bool ShowErrors)
      {
         if (string.IsNullOrEmpty(MyMovie.AppId))
         {
            MessageForm.Show(NewParent,Languages.Lang.Get("ErrorAppIdRequired"),Languages.Lang.Get("Export"),"Export",MessageBoxButtons.OK);
            return false;
         }

         // Check if it is valid.
         int CountP = 0;
         // Only letters, digits, '.' and '-' are accepted, and at least one '.' is required:
         // "com.example.game" passes, "mygame" fails for lack of a dot and "my_game.x" fails on
         // the underscore.
         for (int lp = 0;lp < MyMovie.AppId.Length;lp++)
         {
            if ((MyMovie.AppId[lp] != '.') && (MyMovie.AppId[lp] != '-') && (!char.IsLetterOrDigit(MyMovie.AppId[lp])))
            {
               MessageForm.Show(NewParent,Languages.Lang.Get("ErrorAppIdInvalid"),Languages.Lang.Get("Export"),"Export",MessageBoxButtons.OK);
               return false;
            }
            if (MyMovie.AppId[lp] == '.') CountP++;
         }
         if (CountP < 1)
         {
            MessageForm.Show(NewParent,Languages.Lang.Get("ErrorAppIdInvalid"),Languages.Lang.Get("Export"),"Export",MessageBoxButtons.OK);
            return false;
         }

         if (!Folder.EndsWith(Path.DirectorySeparatorChar.ToString())) Folder += Path.DirectorySeparatorChar;
         // The archive path is taken before Folder is extended, so Folder "Out/", Name "Game" and
         // extension ".zip" give the archive "Out/Game.zip" and the working folder "Out/Game/".
         string FileName = Folder + Name + FileExtension;
         Folder += Name + Path.DirectorySeparatorChar;

         try
         {
            if (!Directory.Exists(Folder)) Directory.CreateDirectory(Folder);
         }
         catch (Exception ex)
         {
            MessageForm.Show(NewParent,Languages.Lang.Get("ErrorOutputFolder") + "\r\n\r\n" + Folder + "\r\n\r\n" + ex.Message,Languages.Lang.Get("Export"),"Export",MessageBoxButtons.OK);
            return false;
         }

         // Removes the word "Orientation" (case-sensitive) and lowercases the rest, so
         // "OrientationLandscape" becomes "landscape"; the result goes to GetContent and into
         // config.xml.
         string NewOrientation = Orientation.Replace("Orientation",string.Empty).ToLower();

         bool Sounds = false;
         bool OK = HTMLExporter.GetContent(NewParent,MyMovie,"index",Folder,"img",FrameRate,AudioCompression,NewOrientation,UsePlugins,out Sounds,ShowErrors,null);

         if (OK)
         {
            // Icon
            bool Saved = false;
            if (!string.IsNullOrEmpty(MyMovie.Icon))
            {
               ILibraryItem Item = MyMovie.Library[MyMovie.Icon];
               // Only a bitmap library item with image data becomes the icon, centred on a 144x144
               // canvas. Otherwise, or when no Icon is set, the built-in "Widget" image is saved
               // instead.
               if ((Item is BitmapItem) && (Item.Value != null))
               {
                  HCImage Icon = new HCImage(144,144);
                  HCGraphics Graphics = HCGraphics.FromImage(Icon);
                  Art.DrawImageInCentre(Graphics,(HCImage)Item.Value,new HCRectangle(0,0,144,144));
                  Graphics.Dispose();
                  ImageCompress.SaveHCImage(Icon,Folder + "icon.png",ImageExport.ImageExportAuto,false);
                  Icon.Dispose();
                  Saved = true;
               }
            }
            if (!Saved)
            {
               ImageCompress.SaveHCImage(ImageManager.Get("Widget"),Folder + "icon.png",ImageExport.ImageExportAuto,false);
            }

            // Make XML
            HCStringBuilder Source = new HCStringBuilder();
            Source.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
            // The gap namespace is declared only when plugins are used, which is also the only
            // case that writes gap:plugin elements.
            if (UsePlugins)
            {
               Source.Append("<widget xmlns=\"http://www.w3.org/ns/widgets\" xmlns:gap=\"http://phonegap.com/ns/1.0\" id=\"" 
                  + Tools.AttEncode(MyMovie.AppId) + "\" version=\"1.0." +  Tools.Version.Build + "\" width=\""
                  + MyMovie.Width + "\" height=\"" + MyMovie.Height + "\" viewmodes=\"windowed fullscreen\">\r\n");
            }
            else
            {
               Source.Append("<widget xmlns=\"http://www.w3.org/ns/widgets\" id=\"" + Tools.AttEncode(MyMovie.AppId) + "\" version=\"1.0." +  
                  Tools.Version.Build + "\" width=\"" + MyMovie.Width + "\" height=\"" + MyMovie.Height + "\" viewmodes=\"windowed fullscreen\">\r\n");
            }
            Source.Append("<content src=\"index.html\"/>\r\n");
            Source.Append("<icon src=\"icon.png\"/>\r\n");
            string T = MyMovie.Title;
            if (string.IsNullOrEmpty(T)) T = Name;
            // The short name is always the export Name, and the display name falls back to it when
            // the movie has no title. Attribute values go through AttEncode and text content
            // through XmlEncode.
            Source.Append("<name short=\"" + Tools.AttEncode(Name) + "\">" + Tools.XmlEncode(T) + "</name>\r\n");
            Source.Append("<description>" + Tools.XmlEncode(MyMovie.Description) + "</description>\r\n");
            Source.Append("<author href=\"" + Tools.AttEncode(MyMovie.Website) + "\" email=\"" + Tools.AttEncode(MyMovie.EMail) + "\">" + Tools.XmlEncode(MyMovie.Author) + "</author>\r\n");
            Source.Append("<licence>Copyright (c) " + DateTime.Now.Year + " " + Tools.XmlEncode(MyMovie.Author) + ".</licence>\r\n");
            Source.Append("<access origin=\"*\" />\r\n");
            Source.Append("<preference name=\"Fullscreen\" value=\"true\" />\r\n");
            // Drops the first character of the lowercased colour string and, if six digits remain,
            // prefixes "ff" as a fully opaque alpha. A result such as "#336699" is written as
            // "0xff336699".
            string BC = Tools.FromColor(MyMovie.BackColor).ToLower().Substring(1);
            if (BC.Length == 6) BC = "ff" + BC;
            Source.Append("<preference name=\"BackgroundColor\" value=\"0x" + BC + "\"/>\r\n");
            Source.Append("<preference name=\"Orientation\" value=\"" + NewOrientation + "\" />\r\n");

            if (UsePlugins)
            {
               if (Sounds) Source.Append("<gap:plugin name=\"org.apache.cordova.media\" version=\"0.2.8\" />\r\n");
            }

            // Orientation
            if (UsePlugins)
            {
               // Only "landscape" and "portrait" get the orientation plugin; any other value
               // appears in the preference alone.
               if ((NewOrientation == "landscape") || (NewOrientation == "portrait"))
                  Source.Append("<gap:plugin name=\"net.yoik.cordova.plugins.screenorientation\" version=\"1.2.1\" />\r\n");
            }

            Source.Append("</widget>\r\n");

            HCIO.Save(Folder + "config.xml",Source.ToString());

            if (FileExtension != "None")
            {
               FastZip Zip = new FastZip();
               // The working folder's contents are added recursively, with no file filter.
               Zip.CreateZip(FileName,Folder,true,null);
            }
         }

         // Cleanup runs whether or not GetContent succeeded. A failed export with an archive
         // extension creates no archive and still has its folder removed, and errors while
         // deleting are ignored.
         if (FileExtension != "None")
         {
            try
            {
               if (Directory.Exists(Folder)) Directory.Delete(Folder,true);
            }
            catch
            {
            }
         }
         return OK;
      }
   }
}
