/*
 * Writes the library items referenced by an export as image files, or encodes them as script text,
 * and records the per-item sizing that decides how large those files are. SaveMediaFiles walks the
 * ImageDetails dictionary. Bitmaps are scaled to the largest zoom their sprites reach and saved as
 * JPEG or another format, or embedded as base64 variables. GIF and cursor streams are copied byte
 * for byte, and text, video, buttons, checkboxes, shapes and drawings are rendered through
 * PNGRender. Every listed output name goes into Files, and embedded script text comes back through
 * EmbeddedImages. AddImageEI fills the MaxZoom, MaxZoomX, MaxZoomY and average-size values that
 * SaveMediaFiles reads, and raises the class-wide feature flags found in sprite frames.
 */
using LordaNo.Animation;
using LordaNo.Utilities;
using PeldeLia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;

namespace DalraNia.Exporters
{
    partial class HTMLExporter
    {
        /// <summary>
        /// Saves all media to the image folder
        /// </summary>
        private static void SaveMediaFiles(ISceneHolder SceneHolder, string ImageFolder, Dictionary<string, ExporterImageDetails> ImageDetails, Dictionary<string, bool> GoogleFonts, Dictionary<string, bool> ScriptsUsed, Dictionary<string, string> RepeatButtons, Dictionary<string, string> RepeatCheckboxes, List<string> Files, WebAppExport App, ref string EmbeddedImages)
        {
            // By C# precedence this reads as (HasVideo and (an MP4 URL, or neither a WebM nor an
            // Ogg URL)) or at least one sound used. AV.swf is copied only in those cases.
            if ((HasVideo) && ((HasMp4Url) || ((!HasWebMUrl)&&(!HasOggUrl))) || (SoundsUsed.Count>0))
                HCIO.SaveResourceContent("DalraNia.AudioVideo.AV.swf", ImageFolder + "AV.swf");
          
            // Both the .cur and .png forms of the empty cursor are written together, whenever any
            // content asked for a hidden cursor.
            if (HasCursorNone)
            {
                HCIO.SaveResourceContent("DalraNia.Images.CursorNone.cur", ImageFolder + "CursorNone.cur");
                HCIO.SaveResourceContent("DalraNia.Images.CursorNone.png", ImageFolder + "CursorNone.png");
            }

            // Buttons and checkboxes already rendered in this call, keyed by their ImageDetails
            // key. Later items with matching content and styles reuse those images instead of
            // being rendered again.
            Dictionary<string, Button> ExportedButtons = new Dictionary<string, Button>();
            Dictionary<string, InputCheckbox> ExportedCheckboxes = new Dictionary<string, InputCheckbox>();

            ILibraryItem Item;

            Button New = null;
            InputCheckbox NewCheckbox = null;

            // Collects the script text for every embedded item in this loop. It is handed back
            // through EmbeddedImages only after all items are processed.
            HCStringBuilder Storage = new HCStringBuilder();

            foreach (KeyValuePair<string, ExporterImageDetails> ImageKVP in ImageDetails)
            {
                // A key missing from the library that ends in "_Thumb" is looked up again without
                // that suffix, so a thumbnail entry exports the bitmap of its base item.
                if (SceneHolder.Library.Items.ContainsKey(ImageKVP.Key))
                    Item = SceneHolder.Library.Items[ImageKVP.Key];
                else
                {
                    if (ImageKVP.Key.EndsWith("_Thumb"))
                        Item = SceneHolder.Library.Items[ImageKVP.Key.Replace("_Thumb", String.Empty)];
                    else
                        Item = SceneHolder.Library.Items[ImageKVP.Key];
                }

                if (Item.Type == LibraryItemTypes.Image)
                {
                    // This is a cast of the library's own bitmap, not a copy. It is only drawn
                    // from and is not disposed here.
                    HCImage BmpClone2 = (Item.Value as HCImage);

                    // A scale factor of 1 means full size. Background images skip the bounding
                    // below and keep this value.
                    float ImgResize2 = 1;

                    if (ImageKVP.Value.ImageExport == ImageExport.ImageExportJPEG)
                    {
                        if (!ImageKVP.Value.BackgroundImage)
                        {
                            // The image is fitted inside a square of 100 * MaxZoom pixels, width
                            // first, then height with the width factor already applied. With
                            // MaxZoom 2 the limit is 200: a 400x300 bitmap gets 0.5 and becomes
                            // 200x150, while a 100x500 bitmap keeps 1 for width, then gets 0.4 and
                            // becomes 40x200.
                            if (BmpClone2.Width > 100 * ImageKVP.Value.MaxZoom)
                            {
                                ImgResize2 = (float)(100 * ImageKVP.Value.MaxZoom) / BmpClone2.Width;
                            }
                            if (BmpClone2.Height * ImgResize2 > 100 * ImageKVP.Value.MaxZoom)
                            {
                                ImgResize2 = (float)(100 * ImageKVP.Value.MaxZoom) / BmpClone2.Height;
                            }
                        }
                       

                        // Math.Ceiling rounds partial pixels up, so 333 * 0.6 = 199.8 gives 200.
                        // If MaxZoom is 0 and the image is not a background, the factor is 0 and
                        // this size is 0x0, which the next branch never uses.
                        HCSize NewSize = new HCSize((int)Math.Ceiling(BmpClone2.Width * ImgResize2), (int)Math.Ceiling(BmpClone2.Height * ImgResize2));

                        // A zero MaxZoom means the item never appeared at any size. A 1x1 image is
                        // encoded or saved under the item's name instead of the scaled bitmap, so
                        // the name still resolves.
                        if (ImageKVP.Value.MaxZoom == 0)
                        {
                            HCImage BmpClone = new HCImage(1,1);
                            if (ImageKVP.Value.Embed)
                            {
                                // ExporterImageDetails is changed in place, and the change is
                                // visible to later readers of the caller's dictionary. Embedded
                                // images are marked as not needing a preload.
                                ImageKVP.Value.Preload = false;

                                // With a loader, the base64 data is emitted twice. It is declared
                                // once as a direct variable, and once as a B+= statement that
                                // rebuilds the same declaration by concatenating that variable's
                                // value, so the data literal is written only once.
                                if (ImageKVP.Value.Loader)
                                {
                                    // ImageQuality is a percentage turned into a 0 to 1 quality,
                                    // for example 85 becomes 0.85. The second argument to
                                    // Base64ToString is the quote sequence that matches the
                                    // literal the data sits in.
                                    Storage.Append("var " + GetBase64VariableName(ImageKVP.Key) + "=\"" + HTMLExportItems.Base64ToString(ImageCompress.SaveBase64Jpeg(BmpClone, ImageKVP.Value.ImageQuality / 100f), "\"") + "\";" + E);
                                    Storage.Append("B+=\"var " + GetBase64VariableName(ImageKVP.Key) + "=\\\"\"+" + GetBase64VariableName(ImageKVP.Key) + "+\"\\\";" + ER + "\";" + E);
                                }
                                else
                                {
                                    // Without a loader, the data goes straight inside the B+=
                                    // string, so the escaped quote form is passed.
                                    Storage.Append("B+=\"var " + GetBase64VariableName(ImageKVP.Key) + "=\\\"" + HTMLExportItems.Base64ToString(ImageCompress.SaveBase64Jpeg(BmpClone, ImageKVP.Value.ImageQuality / 100f), "\\\"") + "\\\";" + ER + "\";" + E);
                                }
                                
                            }
                            else
                            {
                                BmpClone.Save(ImageFolder + GetImageFilename(ImageKVP.Key, ImageKVP.Value.ImageExport), HCImageFormats.Jpeg);
                            }

                            BmpClone.Dispose();
                        }
                        else
                        {
                            // The bitmap is redrawn with smoothing at the bounded size. Every
                            // later encode or save in this branch uses this scaled copy.
                            HCImage BmpClone = new HCImage(NewSize.Width, NewSize.Height);

                            HCGraphics gx = HCGraphics.FromImage(BmpClone);
                            gx.VerySmooth();
                            gx.DrawImage(BmpClone2, 0, 0, BmpClone.Width, BmpClone.Height);
                            gx.Dispose();


                            if (ImageKVP.Value.Embed)
                            {
                                ImageKVP.Value.Preload = false;

                                if (ImageKVP.Value.Loader)
                                {
                                    Storage.Append("var " + GetBase64VariableName(ImageKVP.Key) + "=\"" + HTMLExportItems.Base64ToString(ImageCompress.SaveBase64Jpeg(BmpClone, ImageKVP.Value.ImageQuality / 100f), "\"") + "\";" + E);
                                    Storage.Append("B+=\"var " + GetBase64VariableName(ImageKVP.Key) + "=\\\"\"+" + GetBase64VariableName(ImageKVP.Key) + "+\"\\\";" + ER + "\";" + E);
                                }
                                else
                                {
                                    Storage.Append("B+=\"var " + GetBase64VariableName(ImageKVP.Key) + "=\\\"" + HTMLExportItems.Base64ToString(ImageCompress.SaveBase64Jpeg(BmpClone, ImageKVP.Value.ImageQuality / 100f), "\\\"") + "\\\";" + ER + "\";" + E);
                                }
                            }
                            else
                            {
                                // The scaled image is drawn over a canvas filled with the movie's
                                // background colour, because JPEG keeps no transparency.
                                // Transparent pixels therefore take the stage colour.
                                HCImage NewImage = new HCImage(BmpClone.Width, BmpClone.Height);

                                HCGraphics g = HCGraphics.FromImage(NewImage);
                                // A scene that is the movie itself supplies its own BackColor. Any
                                // other scene is treated as TimelineData, and its ParentMovie's
                                // colour is used.
                                g.Clear((SceneHolder.ChangeName == ISceneNames.Movie ? SceneHolder as ISceneHolder : (SceneHolder as TimelineData).ParentMovie).BackColor);
                                g.DrawImage(BmpClone, 0, 0, BmpClone.Width, BmpClone.Height);
                                g.Dispose();

                                ImageCompress.SaveJpeg(NewImage, ImageFolder + GetImageFilename(ImageKVP.Key, ImageKVP.Value.ImageExport), ImageKVP.Value.ImageQuality / 100f);
                                NewImage.Dispose();
                            }

                            BmpClone.Dispose();
                        }

                        // The name is listed whether the image was embedded or written to disk.
                        Files.Add(GetImageFilename(ImageKVP.Key, ImageKVP.Value.ImageExport));
                    }
                    else
                    {
                        // The same bounding into a 100 * MaxZoom square as the JPEG branch. The
                        // same worked numbers apply.
                        if (!ImageKVP.Value.BackgroundImage)
                        {
                            if (BmpClone2.Width > 100 * ImageKVP.Value.MaxZoom)
                            {
                                ImgResize2 = (float)(100 * ImageKVP.Value.MaxZoom) / BmpClone2.Width;
                            }
                            if (BmpClone2.Height * ImgResize2 > 100 * ImageKVP.Value.MaxZoom)
                            {
                                ImgResize2 = (float)(100 * ImageKVP.Value.MaxZoom) / BmpClone2.Height;
                            }
                        }


                        HCSize NewSize = new HCSize((int)Math.Ceiling(BmpClone2.Width * ImgResize2), (int)Math.Ceiling(BmpClone2.Height * ImgResize2));

                        if (ImageKVP.Value.MaxZoom == 0)
                        {
                            HCImage BmpClone = new HCImage(1,1);
                            if (ImageKVP.Value.Embed)
                            {
                                ImageKVP.Value.Preload = false;

                                if (ImageKVP.Value.Loader)
                                {
                                    // SaveBase64Image encodes in the item's chosen ImageExport
                                    // format rather than as JPEG. No background fill is drawn, so
                                    // transparency is kept.
                                    Storage.Append("var " + GetBase64VariableName(ImageKVP.Key) + "=\"" + HTMLExportItems.Base64ToString(ImageCompress.SaveBase64Image(BmpClone, ImageKVP.Value.ImageExport), "\"") + "\";" + E);
                                    Storage.Append("B+=\"var " + GetBase64VariableName(ImageKVP.Key) + "=\\\"\"+" + GetBase64VariableName(ImageKVP.Key) + "+\"\\\";" + ER + "\";" + E);
                                }
                                else
                                {
                                    Storage.Append("B+=\"var " + GetBase64VariableName(ImageKVP.Key) + "=\\\"" + HTMLExportItems.Base64ToString(ImageCompress.SaveBase64Image(BmpClone, ImageKVP.Value.ImageExport), "\\\"") + "\\\";" + ER + "\";" + E);
                                }

                            }
                            else
                            {
                                // A non-JPEG, zero-zoom item is always written as a 1x1 PNG,
                                // whatever ImageExport requested.
                                BmpClone.Save(ImageFolder + GetImageFilename(ImageKVP.Key, ImageKVP.Value.ImageExport), HCImageFormats.Png);
                            }

                            BmpClone.Dispose();
                        }
                        else
                        {
                            HCImage BmpClone = new HCImage(NewSize.Width, NewSize.Height);

                            HCGraphics gx = HCGraphics.FromImage(BmpClone);
                            gx.VerySmooth();
                            gx.DrawImage(BmpClone2, 0, 0, BmpClone.Width, BmpClone.Height);
                            gx.Dispose();


                            if (ImageKVP.Value.Embed)
                            {
                                ImageKVP.Value.Preload = false;

                                if (ImageKVP.Value.Loader)
                                {
                                    Storage.Append("var " + GetBase64VariableName(ImageKVP.Key) + "=\"" + HTMLExportItems.Base64ToString(ImageCompress.SaveBase64Image(BmpClone, ImageKVP.Value.ImageExport), "\"") + "\";" + E);
                                    Storage.Append("B+=\"var " + GetBase64VariableName(ImageKVP.Key) + "=\\\"\"+" + GetBase64VariableName(ImageKVP.Key) + "+\"\\\";" + ER + "\";" + E);
                                }
                                else
                                {
                                    Storage.Append("B+=\"var " + GetBase64VariableName(ImageKVP.Key) + "=\\\"" + HTMLExportItems.Base64ToString(ImageCompress.SaveBase64Image(BmpClone, ImageKVP.Value.ImageExport), "\\\"") + "\\\";" + ER + "\";" + E);
                                }
                            }
                            else
                            {
                                // SaveHCImage returns the extension it really used. Any result
                                // other than "png" is stored in MyChangeExtension under the item
                                // key, while Files below still gets the name built by
                                // GetImageFilename.
                                string SaveName = ImageCompress.SaveHCImage(BmpClone, ImageFolder + GetImageFilename(ImageKVP.Key, ImageKVP.Value.ImageExport), ImageKVP.Value.ImageExport, true);
                                if (SaveName != "png")
                                    MyChangeExtension.Add(ImageKVP.Key, SaveName);
                            }

                            BmpClone.Dispose();
                        }
                        Files.Add(GetImageFilename(ImageKVP.Key, ImageKVP.Value.ImageExport));
                    }
                }
                else if (Item.Type == LibraryItemTypes.GIF)
                {
                    // GIF items are not re-encoded. Their data stream is copied to disk unchanged.
                    GIFItem T = (Item as GIFItem);

                    int CurSize = 0;

                    FileStream TempFS = HCIO.FileOpenWrite(ImageFolder + GetGIFFilename(ImageKVP.Key));
                    Byte[] TempC = new Byte[1024];
                    // The stream position is reset so the copy starts at the first byte even if
                    // the stream was read earlier.
                    T.Data.Position = 0;

                    // The copy runs in 1024-byte chunks until Read returns 0. The last pass writes
                    // zero bytes, which leaves the file unchanged.
                    do
                    {
                        CurSize = T.Data.Read(TempC, 0, 1024);

                        TempFS.Write(TempC, 0, CurSize);
                    }
                    while (CurSize > 0);

                    TempFS.Close();

                }
                else if (Item.Type == LibraryItemTypes.Cursor)
                {
                    // Cursor data is copied the same way as GIF data, into a name built from the
                    // key plus ".cur".
                    CursorItem T = (Item as CursorItem);

                    int CurSize = 0;

                    FileStream TempFS = HCIO.FileOpenWrite(ImageFolder + GetCursorFilename(ImageKVP.Key + ".cur"));
                    Byte[] TempC = new Byte[1024];
                    T.Data.Position = 0;

                    do
                    {
                        CurSize = T.Data.Read(TempC, 0, 1024);

                        TempFS.Write(TempC, 0, CurSize);
                    }
                    while (CurSize > 0);

                    TempFS.Close();
                }
                else if (Item.Type == LibraryItemTypes.Text)
                {
                    // PNGRender.Text renders the text to an image and returns content that is
                    // embedded below when the item asks for it. Preload is cleared only in that
                    // case.
                    string Content = PNGRender.Text(SceneHolder, (Item as Text), ImageKVP.Key, ImageKVP.Value.MaxZoomX, ImageKVP.Value.MaxZoomY, ImageKVP.Value.MaxZoom, ImageFolder, App);

                    if ((Item as Text).Embed)
                    {
                        ImageKVP.Value.Preload = false;
                        Storage.Append("B+=\"var " + GetBase64VariableName(ImageKVP.Key) + "=\\\"" + HTMLExportItems.Base64ToString(Content, "\\\"") + "\\\";" + ER + "\";" + E);
                    }

                    // The listed name carries a "Text_" prefix and always uses the PNG32 naming,
                    // whatever the item's ImageExport value.
                    Files.Add(LibraryItemTypes.Text + "_" + GetImageFilename(ImageKVP.Key, ImageExport.ImageExportPNG32));
                }
                else if (Item.Type == LibraryItemTypes.Video)
                {
                    // Video is rendered twice: once with false, and once with true, whose variable
                    // and file name get a "_Play" suffix. Preload is cleared for video whether or
                    // not it is embedded.
                    string Content = PNGRender.Video(SceneHolder, (Item as Video), ImageKVP.Key, ImageKVP.Value.MaxZoomX, ImageKVP.Value.MaxZoomY, ImageKVP.Value.MaxZoom, ImageFolder, App, false);

                    ImageKVP.Value.Preload = false;

                    // Unlike other embedded items, video data is emitted as a plain variable
                    // declaration with no B+= wrapper.
                    if ((Item as Video).Embed)
                        Storage.Append("var " + GetBase64VariableName(ImageKVP.Key) + "=\"" + HTMLExportItems.Base64ToString(Content, "\"") + "\";" + E);

                    Files.Add(LibraryItemTypes.Video + "_" + GetImageFilename(ImageKVP.Key, ImageExport.ImageExportPNG32));

                    Content = PNGRender.Video(SceneHolder, (Item as Video), ImageKVP.Key, ImageKVP.Value.MaxZoomX, ImageKVP.Value.MaxZoomY, ImageKVP.Value.MaxZoom, ImageFolder, App, true);

                    ImageKVP.Value.Preload = false;

                    if ((Item as Video).Embed)
                        Storage.Append("var " + GetBase64VariableName(ImageKVP.Key + "_Play") + "=\"" + HTMLExportItems.Base64ToString(Content, "\"") + "\";" + E);

                    Files.Add(LibraryItemTypes.Video + "_" + GetImageFilename(ImageKVP.Key + "_Play", ImageExport.ImageExportPNG32));
                }
                else if (Item.Type == LibraryItemTypes.Button || Item.Type == LibraryItemTypes.ToggleButton)
                {
                    New = (Item as Button);
                    string Use = null;
                    // A button counts as a repeat only if its Content equals an exported button's
                    // Content and all three style comparisons match. The first match found is
                    // used.
                    foreach (KeyValuePair<string, Button> B in ExportedButtons)
                        if (B.Value.Content == New.Content)
                            if (B.Value.MatchesStyle(New))
                                if (B.Value.MatchesOverStyle(New))
                                    if (B.Value.MatchesPressStyle(New))
                                    {
                                        Use = B.Key;
                                        break;
                                    }

                    // The first button with a given look is rendered and remembered. Later
                    // identical ones are recorded in RepeatButtons as their own key mapped to the
                    // key whose images they share.
                    if (Use == null)
                    {
                        ExportedButtons.Add(ImageKVP.Key, New);

                        List<string> Content = PNGRender.Button(SceneHolder, New, ImageKVP.Key, ImageKVP.Value.MaxZoomX, ImageKVP.Value.MaxZoomY, ImageKVP.Value.MaxZoom, ImageKVP.Value.AveRatio, ImageFolder, App);
                        if (New.Embed)
                        {
                            ImageKVP.Value.Preload = false;
                            // The rendered list is read by position: 0 normal, 1 pressed, 2
                            // mouse-over. The Count checks emit only the entries that were
                            // returned.
                            if (Content.Count > 0)
                                Storage.Append("B+=\"var Button_" + GetBase64VariableName(ImageKVP.Key) + "=\\\"" + HTMLExportItems.Base64ToString(Content[0], "\\\"") + "\\\";" + ER + "\";" + E);
                            if (Content.Count > 1)
                                Storage.Append("B+=\"var ButtonPress_" + GetBase64VariableName(ImageKVP.Key) + "=\\\"" + HTMLExportItems.Base64ToString(Content[1], "\\\"") + "\\\";" + ER + "\";" + E);
                            if (Content.Count > 2)
                                Storage.Append("B+=\"var ButtonOver_" + GetBase64VariableName(ImageKVP.Key) + "=\\\"" + HTMLExportItems.Base64ToString(Content[2], "\\\"") + "\\\";" + ER + "\";" + E);
                        }

                        // The normal and pressed names are always listed, and the mouse-over name
                        // only when UseMouseOver is set. The prefix is the item type, so button
                        // and toggle-button files differ.
                        Files.Add(Item.Type + "_" + GetImageFilename(ImageKVP.Key, ImageExport.ImageExportPNG32));
                        
                        if (New.UseMouseOver)
                            Files.Add(Item.Type + "Over_" + GetImageFilename(ImageKVP.Key, ImageExport.ImageExportPNG32));
                        
                        Files.Add(Item.Type + "Press_" + GetImageFilename(ImageKVP.Key, ImageExport.ImageExportPNG32));
                    }
                    else
                    {
                        RepeatButtons.Add(ImageKVP.Key, Use);
                    }
                }
                else if (Item.Type == LibraryItemTypes.InputCheckbox || Item.Type == LibraryItemTypes.InputOption)
                {
                    NewCheckbox = (Item as InputCheckbox);
                    string Use = null;

                    // Checkbox matching compares only the normal, over and focus styles. Unlike
                    // buttons, content is not compared.
                    foreach (KeyValuePair<string, InputCheckbox> B in ExportedCheckboxes)
                        if (B.Value.MatchesStyle(NewCheckbox))
                            if (B.Value.MatchesOverStyle(NewCheckbox))
                                if (B.Value.MatchesFocusStyle(NewCheckbox))
                                {
                                    Use = B.Key;
                                    break;
                                }

                    if (Use == null)
                    {
                        ExportedCheckboxes.Add(ImageKVP.Key, NewCheckbox);

                        List<string> Content = PNGRender.Checkbox(SceneHolder, NewCheckbox, ImageKVP.Key, ImageKVP.Value.MaxZoomX, ImageKVP.Value.MaxZoomY, ImageKVP.Value.MaxZoom, ImageKVP.Value.AveRatio, ImageFolder, App);
                        if (NewCheckbox.Embed)
                        {
                            ImageKVP.Value.Preload = false;
                            // Positions 0 to 5 are normal, focus, over, checked, focus-checked and
                            // over-checked. Focus and over variants are emitted only when UseFocus
                            // or UseMouseOver is set, even if the list holds them.
                            if (Content.Count > 0)
                                Storage.Append("B+=\"var Checkbox_" + GetBase64VariableName(ImageKVP.Key) + "=\\\"" + HTMLExportItems.Base64ToString(Content[0], "\\\"") + "\\\";" + ER + "\";" + E);
                            if (Content.Count > 1 && NewCheckbox.UseFocus)
                                Storage.Append("B+=\"var CheckboxFocus_" + GetBase64VariableName(ImageKVP.Key) + "=\\\"" + HTMLExportItems.Base64ToString(Content[1], "\\\"") + "\\\";" + ER + "\";" + E);
                            if (Content.Count > 2 && NewCheckbox.UseMouseOver)
                                Storage.Append("B+=\"var CheckboxOver_" + GetBase64VariableName(ImageKVP.Key) + "=\\\"" + HTMLExportItems.Base64ToString(Content[2], "\\\"") + "\\\";" + ER + "\";" + E);
                            if (Content.Count > 3)
                                Storage.Append("B+=\"var CheckboxChecked_" + GetBase64VariableName(ImageKVP.Key) + "=\\\"" + HTMLExportItems.Base64ToString(Content[3], "\\\"") + "\\\";" + ER + "\";" + E);
                            if (Content.Count > 4 && NewCheckbox.UseFocus)
                                Storage.Append("B+=\"var CheckboxFocusChecked_" + GetBase64VariableName(ImageKVP.Key) + "=\\\"" + HTMLExportItems.Base64ToString(Content[4], "\\\"") + "\\\";" + ER + "\";" + E);
                            if (Content.Count > 5 && NewCheckbox.UseMouseOver)
                                Storage.Append("B+=\"var CheckboxOverChecked_" + GetBase64VariableName(ImageKVP.Key) + "=\\\"" + HTMLExportItems.Base64ToString(Content[5], "\\\"") + "\\\";" + ER + "\";" + E);
                        }

                        // Only the normal, over and focus names are listed for checkboxes and
                        // options. Checked-state names are not added here.
                        Files.Add(Item.Type + "_" + GetImageFilename(ImageKVP.Key, ImageExport.ImageExportPNG32));
                       
                        if (NewCheckbox.UseMouseOver)
                            Files.Add(Item.Type + "Over_" + GetImageFilename(ImageKVP.Key, ImageExport.ImageExportPNG32));

                        if (NewCheckbox.UseFocus)
                            Files.Add(Item.Type + "Focus_" + GetImageFilename(ImageKVP.Key, ImageExport.ImageExportPNG32));
                    }
                    else
                    {
                        // A repeat checkbox maps its key to the first matching exported checkbox,
                        // as buttons do.
                        RepeatCheckboxes.Add(ImageKVP.Key, Use);
                    }
                }
                else if (Item is Shape)
                {
                    PNGRender.Shape(SceneHolder, (Item as Shape), ImageKVP.Key, ImageKVP.Value.MaxZoomX, ImageKVP.Value.MaxZoomY, ImageKVP.Value.MaxZoom, ImageKVP.Value.AveRatio, ImageFolder);
                    Files.Add(Item.Type + "_" + GetImageFilename(ImageKVP.Key, ImageExport.ImageExportPNG32));
                    
                }
                else if (Item.Type == LibraryItemTypes.Drawing)
                {
                    // Drawings are rendered to disk like shapes, and their names are listed under
                    // the item type prefix.
                    PNGRender.Drawing(SceneHolder, (Item as Drawing), ImageKVP.Key, ImageKVP.Value.MaxZoomX, ImageKVP.Value.MaxZoomY, ImageKVP.Value.MaxZoom, ImageKVP.Value.AveRatio, ImageFolder);
                    Files.Add(Item.Type + "_" + GetImageFilename(ImageKVP.Key, ImageExport.ImageExportPNG32));
                }
            }

            // The whole script collected for embedded items replaces the caller's EmbeddedImages
            // value.
            EmbeddedImages = Storage.ToString();
        }


        /// <summary>
        /// Get the image details and store it in the ImageDetails Dictionary for quicker exporting
        /// </summary>
        private static void AddImageEI(ISceneHolder MyMovie, ExporterImageDetails EI, Sprite S)
        {
            // The library item is looked up by the sprite's ItemName, once for its type and once
            // for the object itself.
            EI.ItemType = MyMovie.Library[S.ItemName].Type;

            ILibraryItem Item = MyMovie.Library[S.ItemName];
            
            // IsShape is only ever set to true here, never reset, so a value set earlier stays
            // true.
            if (Item is Shape || Item is Shapes)
                EI.IsShape = true;

            if (Item.Type == LibraryItemTypes.Button || Item.Type == LibraryItemTypes.ToggleButton)
                EI.HasMouseOver = (Item as Button).UseMouseOver;

            // Every frame is scanned, raising the class-wide flags HasOpacity, HasRotate, HasSkew,
            // HasPivot, HasFlipH and HasFlipV as well as the matching EI flags.
            for (int i = 0; i < S.Count; i++)
            {
                Frame f = S[i];

                if (f.Opacity < 100)
                {
                    HasOpacity = true;
                    EI.HasOpacity = true;
                }

                if (f.Angle != 0 || f.Rotations > 0)
                {
                    HasRotate = true;
                    EI.HasRotate = true;
                }

                if (f.SkewX != 0 || f.SkewY != 0)
                    HasSkew = true;

                if (f.CRadius > 0)
                    HasPivot = true;

                // Custom export sizes are percentages turned into zoom factors. Width 250 and
                // height 120 give MaxZoomX 2.5, MaxZoomY 1.2 and MaxZoom 2.5, so SaveMediaFiles
                // bounds the output to 250 pixels. These values are reassigned on every frame, and
                // AddAverageSize is called once per frame.
                if (((Item.Type == LibraryItemTypes.Button || Item.Type == LibraryItemTypes.ToggleButton) && ((Item as Button).ExportSize == ExportSizeTypes.Custom)))
                {
                    Button T = (Item as Button);
                    EI.MaxZoom = Math.Max(T.ExportWidth * 0.01, T.ExportHeight * 0.01);
                    EI.MaxZoomX = T.ExportWidth * 0.01;
                    EI.MaxZoomY = T.ExportHeight * 0.01;
                    EI.AddAverageSize(T.ExportWidth * 0.01, T.ExportHeight * 0.01);
                }
                else if (Item.Type == LibraryItemTypes.Image && ((Item as BitmapItem).ExportSize == ImageExportSizeTypes.Custom))
                {
                    BitmapItem T = (Item as BitmapItem);
                    EI.MaxZoom = Math.Max(T.ExportWidth * 0.01, T.ExportHeight * 0.01);
                    EI.MaxZoomX = T.ExportWidth * 0.01;
                    EI.MaxZoomY = T.ExportHeight * 0.01;
                    EI.AddAverageSize(T.ExportWidth * 0.01, T.ExportHeight * 0.01);
                }
                else if (Item.Type == LibraryItemTypes.Image && ((Item as BitmapItem).ExportSize == ImageExportSizeTypes.Original))
                {
                    // Original-size images use the bitmap's Size in the same way. A Size of
                    // 300x200 gives MaxZoom 3, MaxZoomX 3 and MaxZoomY 2.
                    BitmapItem T = (Item as BitmapItem);
                    EI.MaxZoom = Math.Max(T.Size.X * 0.01, T.Size.Y * 0.01);
                    EI.MaxZoomX = T.Size.X * 0.01;
                    EI.MaxZoomY = T.Size.Y * 0.01;
                    EI.AddAverageSize(T.Size.X * 0.01, T.Size.Y * 0.01);
                }
                else
                {
                    // Otherwise each zoom only grows to the largest magnitude seen across frames,
                    // so a flipped frame counts by size. Frames of (-1.5, 0.8) then (1.2, 1.2)
                    // give MaxZoom 1.5, MaxZoomX 1.5 and MaxZoomY 1.2, while AddAverageSize
                    // receives the signed values.
                    if (Math.Abs(f.ZoomX) > EI.MaxZoom)
                        EI.MaxZoom = Math.Abs(f.ZoomX);
                    if (Math.Abs(f.ZoomY) > EI.MaxZoom)
                        EI.MaxZoom = Math.Abs(f.ZoomY);

                    if (Math.Abs(f.ZoomX) > EI.MaxZoomX)
                        EI.MaxZoomX = Math.Abs(f.ZoomX);
                    if (Math.Abs(f.ZoomY) > EI.MaxZoomY)
                        EI.MaxZoomY = Math.Abs(f.ZoomY);

                    EI.AddAverageSize(f.ZoomX, f.ZoomY);
                }

                if (f.ZoomX < 0)
                    HasFlipH = true;

                // A negative vertical zoom raises both HasFlipV and HasRotate.
                if (f.ZoomY < 0)
                {
                    HasFlipV = true;
                    HasRotate = true;
                }
            }
        }

        /// <summary>
        /// Returns the image details and store it in the ImageDetails Dictionary for quicker exporting
        /// </summary>
        private static ExporterImageDetails AddImageEI(ISceneHolder MyMovie, Sprite S, string ItemName, Dictionary<string, ExporterImageDetails> ImageDetails, bool InLoader, bool Preload)
        {
            // Forwards to the seven-argument overload with false as its last argument.
            return AddImageEI(MyMovie, S, ItemName, ImageDetails, InLoader, Preload, false);
        }
    }
}
