using PeldeLia;
using PeldeLia.Utilities;
using LordaNo.Animation;

namespace DalraNia
{
    /// <summary>
    /// Keeps no fields. The images it registers live only in ImageManager, reached through static
    /// calls, and do not depend on any Icons instance.
    /// </summary>
    class Icons
    {
        /// <summary>
        /// Empty: Load needs no instance, so constructing Icons has no effect on what is
        /// registered.
        /// </summary>
        public Icons()
        {

        }

        /// <summary>
        /// Adds the entries one after another in source order and returns nothing. Each HCImage is
        /// created here, when Load runs, not on first lookup. Load does not check for an existing
        /// key or a missing resource; those cases are left to HCImage and ImageManager.Add. If
        /// either throws, Load stops at that line, and every later key, including the Mac cursors,
        /// stays unregistered.
        /// </summary>
        public static void Load()
        {
            // icons
            ImageManager.Add("IxroRix", new HCImage(typeof(AnimatorForm), "Images.IxroRix.png"));
            // "IxroRix" and "IxroRixSmall" are two keys for two separate resources. Size
            // variants get their own key rather than being scaled from one image.
            ImageManager.Add("IxroRixSmall", new HCImage(typeof(AnimatorForm), "Images.IxroRixSmall.png"));
            // Images.Folder.png is loaded a second time further down under the key Open. The two
            // keys get separate HCImage objects from one file, so replacing that file changes both
            // icons, while removing one key leaves the other in place.
            ImageManager.Add("Folder", new HCImage(typeof(AnimatorForm), "Images.Folder.png"));
            // For nearly every entry the key is the resource stem. Adding an icon means shipping
            // Images.<Key>.png and writing one line here with the same name; lookups then pass
            // that key text.
            ImageManager.Add("Cursor", new HCImage(typeof(AnimatorForm), "Images.Cursor.png"));
            ImageManager.Add("Ogg", new HCImage(typeof(AnimatorForm), "Images.Ogg.png"));
            ImageManager.Add("TextFile", new HCImage(typeof(AnimatorForm), "Images.TextFile.png"));
            // Draw, DrawLine and Drawing are three distinct keys with three files, as are Line,
            // LineLayer and DrawLine, so each spelling names its own image.
            ImageManager.Add("Draw", new HCImage(typeof(AnimatorForm), "Images.Draw.png"));
            ImageManager.Add("Widget", new HCImage(typeof(AnimatorForm), "Images.Widget.png"));
            ImageManager.Add("BuyFull", new HCImage(typeof(AnimatorForm), "Images.BuyFull.png"));
            ImageManager.Add("ClipArt", new HCImage(typeof(AnimatorForm), "Images.ClipArt.png"));
            ImageManager.Add("HotSpot", new HCImage(typeof(AnimatorForm), "Images.HotSpot.png"));
            ImageManager.Add("ImageGrid", new HCImage(typeof(AnimatorForm), "Images.ImageGrid.png"));
            ImageManager.Add("SoundLink", new HCImage(typeof(AnimatorForm), "Images.SoundLink.png"));
            ImageManager.Add("TiltX", new HCImage(typeof(AnimatorForm), "Images.TiltX.png"));
            ImageManager.Add("TiltY", new HCImage(typeof(AnimatorForm), "Images.TiltY.png"));
            ImageManager.Add("FloodFill", new HCImage(typeof(AnimatorForm), "Images.FloodFill.png"));
            ImageManager.Add("ImportLibrary", new HCImage(typeof(AnimatorForm), "Images.ImportLibrary.png"));
            ImageManager.Add("OptionList", new HCImage(typeof(AnimatorForm), "Images.OptionList.png"));
            // The key HTML loads Images.Jigsaw.png, so the key and the file stem differ. Renaming
            // Jigsaw.png means editing this line, and searching the image names for HTML finds
            // nothing.
            ImageManager.Add("HTML", new HCImage(typeof(AnimatorForm), "Images.Jigsaw.png"));
            ImageManager.Add("ResizeMovie", new HCImage(typeof(AnimatorForm), "Images.ResizeMovie.png"));
            ImageManager.Add("Video", new HCImage(typeof(AnimatorForm), "Images.Video.png"));
            ImageManager.Add("GIF", new HCImage(typeof(AnimatorForm), "Images.GIF.png"));
            ImageManager.Add("Import", new HCImage(typeof(AnimatorForm), "Images.Import.png"));
            ImageManager.Add("Frame", new HCImage(typeof(AnimatorForm), "Images.Frame.png"));
            ImageManager.Add("Close", new HCImage(typeof(AnimatorForm), "Images.Close.png"));
            ImageManager.Add("Color", new HCImage(typeof(AnimatorForm), "Images.Color.png"));
            // Alert and Error sit next to each other but are two keys with two files; nothing here
            // makes one a fallback for the other.
            ImageManager.Add("Alert", new HCImage(typeof(AnimatorForm), "Images.Alert.png"));
            ImageManager.Add("Error", new HCImage(typeof(AnimatorForm), "Images.Error.png"));
            ImageManager.Add("ShapeLayer", new HCImage(typeof(AnimatorForm), "Images.ShapeLayer.png"));
            ImageManager.Add("LineLayer", new HCImage(typeof(AnimatorForm), "Images.LineLayer.png"));
            ImageManager.Add("ZoomPlus", new HCImage(typeof(AnimatorForm), "Images.ZoomPlus.png"));
            ImageManager.Add("ZoomMinus", new HCImage(typeof(AnimatorForm), "Images.ZoomMinus.png"));
            // New and Play map to NewMovie.png and PlayMovie.png. Only the short names are
            // registered, so NewMovie and PlayMovie are not keys, while Movie is a separate key
            // for Movie.png.
            ImageManager.Add("New", new HCImage(typeof(AnimatorForm), "Images.NewMovie.png"));
            ImageManager.Add("Play", new HCImage(typeof(AnimatorForm), "Images.PlayMovie.png"));
            ImageManager.Add("Save", new HCImage(typeof(AnimatorForm), "Images.Save.png"));
            ImageManager.Add("SaveAs", new HCImage(typeof(AnimatorForm), "Images.SaveAs.png"));
            // A second key for Images.Folder.png, the same file the Folder key uses.
            ImageManager.Add("Open", new HCImage(typeof(AnimatorForm), "Images.Folder.png"));
            ImageManager.Add("Export", new HCImage(typeof(AnimatorForm), "Images.Export.png"));
            ImageManager.Add("Movie", new HCImage(typeof(AnimatorForm), "Images.Movie.png"));
            ImageManager.Add("Help", new HCImage(typeof(AnimatorForm), "Images.Help.png"));
            ImageManager.Add("AddFolder", new HCImage(typeof(AnimatorForm), "Images.AddFolder.png"));
            // Image is a key of its own, distinct from ImageGrid, ImageViewer, ImageSequence and
            // ResizeImage, each of which has a separate file.
            ImageManager.Add("Image", new HCImage(typeof(AnimatorForm), "Images.Image.png"));
            ImageManager.Add("Cut", new HCImage(typeof(AnimatorForm), "Images.Cut.png"));
            ImageManager.Add("Copy", new HCImage(typeof(AnimatorForm), "Images.Copy.png"));
            ImageManager.Add("Paste", new HCImage(typeof(AnimatorForm), "Images.Paste.png"));
            ImageManager.Add("Undo", new HCImage(typeof(AnimatorForm), "Images.Undo.png"));
            ImageManager.Add("Redo", new HCImage(typeof(AnimatorForm), "Images.Redo.png"));
            ImageManager.Add("Info", new HCImage(typeof(AnimatorForm), "Images.Info.png"));
            ImageManager.Add("Delete", new HCImage(typeof(AnimatorForm), "Images.Delete.png"));
            ImageManager.Add("Top", new HCImage(typeof(AnimatorForm), "Images.Top.png"));
            ImageManager.Add("Up", new HCImage(typeof(AnimatorForm), "Images.Up.png"));
            ImageManager.Add("Down", new HCImage(typeof(AnimatorForm), "Images.Down.png"));
            ImageManager.Add("Bottom", new HCImage(typeof(AnimatorForm), "Images.Bottom.png"));
            // Drarevex follows the usual rule: the key and the file stem are the same text.
            ImageManager.Add("Drarevex", new HCImage(typeof(AnimatorForm), "Images.Drarevex.png"));
            ImageManager.Add("Mail", new HCImage(typeof(AnimatorForm), "Images.Mail.png"));
            ImageManager.Add("Edit", new HCImage(typeof(AnimatorForm), "Images.Edit.png"));
            ImageManager.Add("Text", new HCImage(typeof(AnimatorForm), "Images.Text.png"));
            ImageManager.Add("Button", new HCImage(typeof(AnimatorForm), "Images.Button.png"));
            ImageManager.Add("Rectangle", new HCImage(typeof(AnimatorForm), "Images.Rectangle.png"));
            ImageManager.Add("RoundRectangle", new HCImage(typeof(AnimatorForm), "Images.RoundRectangle.png"));
            ImageManager.Add("Line", new HCImage(typeof(AnimatorForm), "Images.Line.png"));
            // Circle and VectorCircle, like Rectangle and VectorRectangle, are separate keys with
            // separate files, so changing one image leaves its partner unchanged.
            ImageManager.Add("Circle", new HCImage(typeof(AnimatorForm), "Images.Circle.png"));
            ImageManager.Add("Triangle", new HCImage(typeof(AnimatorForm), "Images.Triangle.png"));
            ImageManager.Add("Lock", new HCImage(typeof(AnimatorForm), "Images.Lock.png"));
            ImageManager.Add("AddTime", new HCImage(typeof(AnimatorForm), "Images.AddTime.png"));
            ImageManager.Add("RemoveTime", new HCImage(typeof(AnimatorForm), "Images.RemoveTime.png"));
            ImageManager.Add("Swap", new HCImage(typeof(AnimatorForm), "Images.Swap.png"));
            ImageManager.Add("Update", new HCImage(typeof(AnimatorForm), "Images.Update.png"));
            ImageManager.Add("FlipH", new HCImage(typeof(AnimatorForm), "Images.FlipH.png"));
            ImageManager.Add("FlipV", new HCImage(typeof(AnimatorForm), "Images.FlipV.png"));
            ImageManager.Add("Feedback", new HCImage(typeof(AnimatorForm), "Images.Feedback.png"));
            ImageManager.Add("Sound", new HCImage(typeof(AnimatorForm), "Images.Sound.png"));
            ImageManager.Add("Grid", new HCImage(typeof(AnimatorForm), "Images.Grid.png"));
            ImageManager.Add("Document", new HCImage(typeof(AnimatorForm), "Images.Document.png"));

            ImageManager.Add("MoreButton", new HCImage(typeof(AnimatorForm), "Images.MoreButton.png"));

            // Check and CheckOff are two keys backed by two files; this method does not derive
            // either one from the other.
            ImageManager.Add("Check", new HCImage(typeof(AnimatorForm), "Images.Check.png"));
            ImageManager.Add("CheckOff", new HCImage(typeof(AnimatorForm), "Images.CheckOff.png"));

            ImageManager.Add("HelpDocument", new HCImage(typeof(AnimatorForm), "Images.HelpDocument.png"));

            ImageManager.Add("Cutout", new HCImage(typeof(AnimatorForm), "Images.Cutout.png"));
            ImageManager.Add("Crop", new HCImage(typeof(AnimatorForm), "Images.Crop.png"));

            // From Blur to Negative each key equals its file stem, so this run needs no special
            // handling when an entry is added, renamed or removed. Only the key and the file name
            // must change together.
            ImageManager.Add("Blur", new HCImage(typeof(AnimatorForm), "Images.Blur.png"));
            ImageManager.Add("Sharpen", new HCImage(typeof(AnimatorForm), "Images.Sharpen.png"));
            ImageManager.Add("Grayscale", new HCImage(typeof(AnimatorForm), "Images.Grayscale.png"));
            ImageManager.Add("Shadow", new HCImage(typeof(AnimatorForm), "Images.Shadow.png"));
            ImageManager.Add("Sepia", new HCImage(typeof(AnimatorForm), "Images.Sepia.png"));
            ImageManager.Add("Brighten", new HCImage(typeof(AnimatorForm), "Images.Brighten.png"));
            ImageManager.Add("Darken", new HCImage(typeof(AnimatorForm), "Images.Darken.png"));
            ImageManager.Add("IncreaseContrast", new HCImage(typeof(AnimatorForm), "Images.IncreaseContrast.png"));
            ImageManager.Add("DecreaseContrast", new HCImage(typeof(AnimatorForm), "Images.DecreaseContrast.png"));
            ImageManager.Add("Noise", new HCImage(typeof(AnimatorForm), "Images.Noise.png"));
            ImageManager.Add("Negative", new HCImage(typeof(AnimatorForm), "Images.Negative.png"));

            // No key in this method appears twice, so no line competes with an earlier one for the
            // same name. Keep any added key unique too, such as Plus here against ZoomPlus and
            // Google+.
            ImageManager.Add("RightTriangle", new HCImage(typeof(AnimatorForm), "Images.RightTriangle.png"));
            ImageManager.Add("Star", new HCImage(typeof(AnimatorForm), "Images.Star.png"));
            ImageManager.Add("Segment", new HCImage(typeof(AnimatorForm), "Images.Segment.png"));
            ImageManager.Add("Donut", new HCImage(typeof(AnimatorForm), "Images.Donut.png"));
            ImageManager.Add("DonutSegment", new HCImage(typeof(AnimatorForm), "Images.DonutSegment.png"));
            ImageManager.Add("Arrow", new HCImage(typeof(AnimatorForm), "Images.Arrow.png"));
            ImageManager.Add("Plus", new HCImage(typeof(AnimatorForm), "Images.Plus.png"));
            ImageManager.Add("Diamond", new HCImage(typeof(AnimatorForm), "Images.Diamond.png"));

            ImageManager.Add("RegularShape", new HCImage(typeof(AnimatorForm), "Images.RegularShape.png"));
            ImageManager.Add("Tear", new HCImage(typeof(AnimatorForm), "Images.Tear.png"));
            ImageManager.Add("RegularBorder", new HCImage(typeof(AnimatorForm), "Images.RegularBorder.png"));

            ImageManager.Add("Printer", new HCImage(typeof(AnimatorForm), "Images.Printer.png"));

            ImageManager.Add("RemoveFolder", new HCImage(typeof(AnimatorForm), "Images.RemoveFolder.png"));
            ImageManager.Add("DrawLine", new HCImage(typeof(AnimatorForm), "Images.DrawLine.png"));
            ImageManager.Add("Adjust", new HCImage(typeof(AnimatorForm), "Images.Adjust.png"));
            ImageManager.Add("SizeAll", new HCImage(typeof(AnimatorForm), "Images.SizeAll.png"));

            ImageManager.Add("Eraser", new HCImage(typeof(AnimatorForm), "Images.Eraser.png"));

            ImageManager.Add("Visible", new HCImage(typeof(AnimatorForm), "Images.Visible.png"));
            ImageManager.Add("Transition", new HCImage(typeof(AnimatorForm), "Images.Transition.png"));

            ImageManager.Add("Search", new HCImage(typeof(AnimatorForm), "Images.Search.png"));

            ImageManager.Add("YouTube", new HCImage(typeof(AnimatorForm), "Images.YouTube.png"));

            ImageManager.Add("Script", new HCImage(typeof(AnimatorForm), "Images.Script.png"));

            ImageManager.Add("Link", new HCImage(typeof(AnimatorForm), "Images.Link.png"));

            ImageManager.Add("Ruler", new HCImage(typeof(AnimatorForm), "Images.Ruler.png"));
            ImageManager.Add("Loader", new HCImage(typeof(AnimatorForm), "Images.Loader.png"));
            ImageManager.Add("Facebook", new HCImage(typeof(AnimatorForm), "Images.Facebook.png"));

            ImageManager.Add("Twitter", new HCImage(typeof(AnimatorForm), "Images.Twitter.png"));
            // The key Google+ contains a plus sign, while the file is GooglePlus.png. Lookups pass
            // Google+, and GooglePlus is not a key.
            ImageManager.Add("Google+", new HCImage(typeof(AnimatorForm), "Images.GooglePlus.png"));

            ImageManager.Add("Trace", new HCImage(typeof(AnimatorForm), "Images.Trace.png"));
            ImageManager.Add("Guides", new HCImage(typeof(AnimatorForm), "Images.Guides.png"));

            // The Align keys all follow the form Align<Name> and match their files exactly, so a
            // new alignment icon can take its key string and resource stem from one name.
            ImageManager.Add("AlignLeft", new HCImage(typeof(AnimatorForm), "Images.AlignLeft.png"));
            ImageManager.Add("AlignRight", new HCImage(typeof(AnimatorForm), "Images.AlignRight.png"));
            ImageManager.Add("AlignTop", new HCImage(typeof(AnimatorForm), "Images.AlignTop.png"));
            ImageManager.Add("AlignBottom", new HCImage(typeof(AnimatorForm), "Images.AlignBottom.png"));
            ImageManager.Add("AlignHorizontalCenter", new HCImage(typeof(AnimatorForm), "Images.AlignHorizontalCenter.png"));
            ImageManager.Add("AlignVerticalCenter", new HCImage(typeof(AnimatorForm), "Images.AlignVerticalCenter.png"));
            ImageManager.Add("AlignSameWidth", new HCImage(typeof(AnimatorForm), "Images.AlignSameWidth.png"));
            ImageManager.Add("AlignSameHeight", new HCImage(typeof(AnimatorForm), "Images.AlignSameHeight.png"));
            ImageManager.Add("AlignSameSize", new HCImage(typeof(AnimatorForm), "Images.AlignSameSize.png"));
            ImageManager.Add("AlignSpaceHorizontally", new HCImage(typeof(AnimatorForm), "Images.AlignSpaceHorizontally.png"));
            ImageManager.Add("AlignSpaceVertically", new HCImage(typeof(AnimatorForm), "Images.AlignSpaceVertically.png"));
            ImageManager.Add("AlignSpaceCenterHorizontally", new HCImage(typeof(AnimatorForm), "Images.AlignSpaceCenterHorizontally.png"));
            ImageManager.Add("AlignSpaceCenterVertically", new HCImage(typeof(AnimatorForm), "Images.AlignSpaceCenterVertically.png"));
            ImageManager.Add("AlignCenterHorizontally", new HCImage(typeof(AnimatorForm), "Images.AlignCenterHorizontally.png"));
            ImageManager.Add("AlignCenterVertically", new HCImage(typeof(AnimatorForm), "Images.AlignCenterVertically.png"));

            ImageManager.Add("VectorCircle", new HCImage(typeof(AnimatorForm), "Images.VectorCircle.png"));
            ImageManager.Add("VectorRectangle", new HCImage(typeof(AnimatorForm), "Images.VectorRectangle.png"));

            ImageManager.Add("Page", new HCImage(typeof(AnimatorForm), "Images.Page.png"));

            ImageManager.Add("Vimeo", new HCImage(typeof(AnimatorForm), "Images.Vimeo.png"));

            ImageManager.Add("ImageViewer", new HCImage(typeof(AnimatorForm), "Images.ImageViewer.png"));

            ImageManager.Add("ResizeImage", new HCImage(typeof(AnimatorForm), "Images.ResizeImage.png"));
            ImageManager.Add("ResizeDrawing", new HCImage(typeof(AnimatorForm), "Images.ResizeDrawing.png"));

            ImageManager.Add("Drawing", new HCImage(typeof(AnimatorForm), "Images.Drawing.png"));

            ImageManager.Add("Stamp", new HCImage(typeof(AnimatorForm), "Images.Stamp.png"));

            ImageManager.Add("Earth", new HCImage(typeof(AnimatorForm), "Images.Earth.png"));

            ImageManager.Add("Scene", new HCImage(typeof(AnimatorForm), "Images.Scene.png"));

            ImageManager.Add("Eye", new HCImage(typeof(AnimatorForm), "Images.Eye.png"));

            ImageManager.Add("Sort", new HCImage(typeof(AnimatorForm), "Images.Sort.png"));
            ImageManager.Add("ImageSequence", new HCImage(typeof(AnimatorForm), "Images.ImageSequence.png"));
            ImageManager.Add("TextBox", new HCImage(typeof(AnimatorForm), "Images.TextBox.png"));
            ImageManager.Add("ToggleButton", new HCImage(typeof(AnimatorForm), "Images.ToggleButton.png"));

            ImageManager.Add("Rotate", new HCImage(typeof(AnimatorForm), "Images.Rotate.png"));
            ImageManager.Add("Scale", new HCImage(typeof(AnimatorForm), "Images.Scale.png"));
            ImageManager.Add("Wave", new HCImage(typeof(AnimatorForm), "Images.Wave.png"));

            ImageManager.Add("Indent", new HCImage(typeof(AnimatorForm), "Images.Indent.png"));
            ImageManager.Add("Unindent", new HCImage(typeof(AnimatorForm), "Images.Unindent.png"));
            ImageManager.Add("Comment", new HCImage(typeof(AnimatorForm), "Images.Comment.png"));
            ImageManager.Add("Uncomment", new HCImage(typeof(AnimatorForm), "Images.Uncomment.png"));

            ImageManager.Add("Dropper", new HCImage(typeof(AnimatorForm), "Images.Dropper.png"));

            // The Input keys match their files. InputCheckbox, InputOption and InputSelect belong
            // to the same family but are added in a separate run further down, which makes no
            // difference because every key is distinct.
            ImageManager.Add("InputText", new HCImage(typeof(AnimatorForm), "Images.InputText.png"));
            ImageManager.Add("InputPassword", new HCImage(typeof(AnimatorForm), "Images.InputPassword.png"));
            ImageManager.Add("InputHidden", new HCImage(typeof(AnimatorForm), "Images.InputHidden.png"));
            ImageManager.Add("AddPoint", new HCImage(typeof(AnimatorForm), "Images.AddPoint.png"));
            ImageManager.Add("Download", new HCImage(typeof(AnimatorForm), "Images.Download.png"));
            ImageManager.Add("InputMultilineText", new HCImage(typeof(AnimatorForm), "Images.InputMultilineText.png"));
            // CSSFile, XMLFile and TextFile keep the same capitalisation in the key and the file
            // name; each key reaches ImageManager as the literal written here.
            ImageManager.Add("CSSFile", new HCImage(typeof(AnimatorForm), "Images.CSSFile.png"));
            ImageManager.Add("XMLFile", new HCImage(typeof(AnimatorForm), "Images.XMLFile.png"));

            ImageManager.Add("Timeline", new HCImage(typeof(AnimatorForm), "Images.Timeline.png"));
            ImageManager.Add("Tint", new HCImage(typeof(AnimatorForm), "Images.Tint.png"));

            ImageManager.Add("InputCheckbox", new HCImage(typeof(AnimatorForm), "Images.InputCheckbox.png"));
            ImageManager.Add("InputOption", new HCImage(typeof(AnimatorForm), "Images.InputOption.png"));
            ImageManager.Add("InputSelect", new HCImage(typeof(AnimatorForm), "Images.InputSelect.png"));

            // Tools.IsRunningOnMac decides, at the moment Load runs, whether the eight keys below
            // exist at all. On other platforms they are never added, so any lookup of Resize,
            // DragCopy, MacNone or the others has to sit behind the same check or cope with the
            // key being absent.
            if (Tools.IsRunningOnMac) // mac cursors
            {
                // Resize and its four variants come from five separate files rather than from one
                // image reused.
                ImageManager.Add("Resize", new HCImage(typeof(AnimatorForm), "Images.Resize.png"));
                ImageManager.Add("ResizeNS", new HCImage(typeof(AnimatorForm), "Images.ResizeNS.png"));
                ImageManager.Add("ResizeWE", new HCImage(typeof(AnimatorForm), "Images.ResizeWE.png"));
                ImageManager.Add("ResizeNWSE", new HCImage(typeof(AnimatorForm), "Images.ResizeNWSE.png"));
                ImageManager.Add("ResizeSWNE", new HCImage(typeof(AnimatorForm), "Images.ResizeSWNE.png"));
                // DragCopy and DragNone fall under the same condition as the resize cursors, so
                // they too exist only on the Mac, although their names do not say so.
                ImageManager.Add("DragCopy", new HCImage(typeof(AnimatorForm), "Images.DragCopy.png"));
                ImageManager.Add("DragNone", new HCImage(typeof(AnimatorForm), "Images.DragNone.png"));
                // MacNone is the one key here whose name mentions the platform. Registering it
                // outside this block would make it exist on every platform.
                ImageManager.Add("MacNone", new HCImage(typeof(AnimatorForm), "Images.MacNone.png"));
            }
        }
    }
}
