/*
 * Collects the media and feature flags an HTML export needs from one scene holder, then writes
 * that holder's sounds to disk. SaveMedia first reads movie-level settings: background image,
 * cursor, loader image and key handlers. It then walks every scene, layer and sprite, looks up
 * each sprite's library item and acts on its type. It registers images through AddImageEI or
 * AddGridImage and sprites through AddSpriteEI, records Google fonts and sounds, and switches on
 * class-level Has flags. Timeline items are walked by calling SaveMedia again on their own scene
 * data with the same collections, so results gather in one set of dictionaries. After the walk,
 * each non-link sound found in the library is written as an MP3 and, when it has one, an Ogg file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LordaNo;
using LordaNo.Animation;
using LordaNo.CustomValues;
using LordaNo.Utilities;
using PeldeLia;
using PeldeLia.Utilities;

namespace DalraNia.Exporters
{
    // <summary>
    // HTML Exporter
    // </summary>
    internal partial class HTMLExporter
    { 
		/// <summary>
		/// Recursive entry point. Every dictionary and list passed in is filled in place and handed
		/// unchanged to nested timeline calls, so callers read the combined result after the
		/// outermost call returns. The Has flags and SoundsUsed are class members, not parameters,
		/// because the method is static. This method only ever sets the flags to true and never
		/// clears them, so any reset must happen before the call. ImageFolder is joined to file
		/// names by plain string concatenation, so it must already end in a path separator.
		/// </summary>
		private static void SaveMedia(ISceneHolder SceneHolder, string ImageFolder, Dictionary<String, ExporterImageDetails> ImageDetails, Dictionary<String, bool> GoogleFonts, Dictionary<string, bool> ScriptsUsed, Dictionary<string, string> RepeatButtons, List<string> Files, WebAppExport App) {

            // These locals are declared once and reused by several type branches below; each
            // branch assigns them before reading them.
            Button b = null;
            InputCheckbox e = null;
            ExporterImageDetails f;
            ExporterImageDetails details;
            Sprite sprite;
            ILibraryItem item;
            Scene s;

            // Only a Movie has a background, a movie cursor, a loader and key handlers. Nested
            // timeline data passed in by the recursive call takes none of these steps.
            if (SceneHolder is Movie) {
                Movie movie = (Movie)SceneHolder;
                // The background image is registered with no sprite. It is marked embeddable only
                // when CanEmbedImage finds it as an embedded library bitmap.
                if (!string.IsNullOrEmpty(SceneHolder.BackgroundImage)) {
                    details = AddImageEI(movie, null, movie.BackgroundImage, ImageDetails, false, true, CanEmbedImage(SceneHolder, SceneHolder.BackgroundImage));
                    // AddImageEI can return null, so the BackgroundImage mark is set only on a
                    // details entry it actually produced.
                    if (details != null) {
                        details.BackgroundImage = true;
                    }
                }

                // A custom cursor is exported as an image only when it has a name. CursorNone
                // instead sets a flag so the page can hide the pointer.
                if (movie.Cursor == MovieCursors.CursorCustom && !string.IsNullOrEmpty(movie.CustomCursor)) {
                    details = AddImageEI(movie, null, movie.CustomCursor, ImageDetails, false, false);
                }
                else if (movie.Cursor == MovieCursors.CursorNone) {
                    HasCursorNone = true;
                }

                // The loader image is exported only when all three conditions hold: a custom
                // loader, its image switched on, and a non-empty image name. Here the fifth
                // AddImageEI argument is true, while every other call passes false.
                if (movie.Loader.LoaderType == LoaderTypes.Custom && movie.Loader.ShowLoaderImage && !string.IsNullOrEmpty(movie.Loader.LoaderImage)) {
                    details = AddImageEI(SceneHolder, null, movie.Loader.LoaderImage, ImageDetails, true, false, CanEmbedImage(movie, movie.Loader.LoaderImage));
                }

                // A single non-empty handler, press or release, is enough to turn on key support.
                if (!string.IsNullOrEmpty(movie.OnKeyPress) || !string.IsNullOrEmpty(movie.OnKeyRelease)) {
                    HasKeys = true;
                }
            }

            // Timelines already walked in this call. The dictionary is local, so each nested call
            // starts with its own empty set.
            Dictionary<Timeline, bool> visitedTimelines = new Dictionary<Timeline, bool>();

            for (int i = 0; i < SceneHolder.SceneCount; i++)
            {
                s = SceneHolder[i];
                // Layers are visited from the highest index down to 0, and sprites within each
                // layer also from last to first.
                for (int k = s.LayerCount - 1; k >= 0; k--)
                {
                    for (int lay = s[k].Count - 1; lay >= 0; lay--)
                    {
                        sprite = s[k][lay];

                        // Sprites whose Count is zero are skipped without a library lookup.
                        if (sprite.Count > 0) {

                            // The library indexer may yield null for an unknown name. Such sprites
                            // are then ignored entirely.
                            item = SceneHolder.Library[sprite.ItemName];


                            if (item != null)
                            {
                                // A sprite with a state frame and a script id that does not use a
                                // timeline turns on the whole group of transform, opacity and
                                // style features at once, whatever its item type.
                                if (!sprite.UseTimeline && sprite.StateFrame != null && !string.IsNullOrEmpty(sprite.ScriptId)) {
                                    HasStates = true;
                                    HasFlipH = true;
                                    HasFlipV = true;
                                    HasRotate = true;
                                    HasSkew = true;
                                    HasPivot = true;
                                    HasOpacity = true;
                                    HasCustomStyles = true;
                                }

                                // Plain bitmap: the sprite's item is registered under the item's
                                // own name, passing its Preload and Embed flags. The item may also
                                // carry its own cursor, handled like the movie cursor.
                                if (item.Type == LibraryItemTypes.Image)
                                {
                                    AddImageEI(SceneHolder, sprite, sprite.ItemName, ImageDetails, false, ((BitmapItem)item).Preload, ((BitmapItem)item).Embed);
                                    BitmapItem bmpItem = (BitmapItem)item;
                                    if (bmpItem.Cursor == MovieCursors.CursorCustom && !string.IsNullOrEmpty(bmpItem.CustomCursor)) {
                                        details = AddImageEI(SceneHolder, null, bmpItem.CustomCursor, ImageDetails, false, false);
                                    }
                                    else if (bmpItem.Cursor == MovieCursors.CursorNone) {
                                        HasCursorNone = true;
                                    }
                                }
                                else if (item.Type == LibraryItemTypes.GIF)
                                {
                                    // GIFs pass their Preload flag but no embed argument, unlike
                                    // bitmaps.
                                    AddImageEI(SceneHolder, sprite, sprite.ItemName, ImageDetails, false, ((GIFItem)item).Preload);
                                    GIFItem gifItem = (GIFItem)item;
                                    if (gifItem.Cursor == MovieCursors.CursorCustom && !string.IsNullOrEmpty(gifItem.CustomCursor)) {
                                        details = AddImageEI(SceneHolder, null, gifItem.CustomCursor, ImageDetails, false, false);
                                    }
                                    else if (gifItem.Cursor == MovieCursors.CursorNone) {
                                        HasCursorNone = true;
                                    }
                                }
                                else if (item.Type == LibraryItemTypes.ImageViewer)
                                {
                                    HasImageViewer = true;
                                    // Each image in the viewer list is registered against this
                                    // sprite. When the name resolves to a library bitmap, that
                                    // bitmap's Embed flag is passed. When the name is missing or
                                    // of another type, the call is made without one. The cast at
                                    // the else branch depends on that type check.
                                    var imgv = (ImageViewer)item;
                                    ILibraryItem imgitem = null;
                                    for (int im = 0; im < imgv.ImageList.Count; im++)
                                    {
                                        imgitem = SceneHolder.Library[imgv.ImageList[im].Name];
                                        if (imgitem == null || imgitem.Type != LibraryItemTypes.Image)
                                        {
                                            AddImageEI(SceneHolder, sprite, imgv.ImageList[im].Name, ImageDetails, false, false);
                                        }
                                        else
                                        {
                                            AddImageEI(SceneHolder, sprite, imgv.ImageList[im].Name, ImageDetails, false, false, ((BitmapItem)imgitem).Embed);
                                        }
                                    }
                                    // The viewer sprite itself is registered once, after all its
                                    // images.
                                    AddSpriteEI(sprite);
                                }
                                else if (item.Type == LibraryItemTypes.ImageSequence)
                                {
                                    HasImageSequence = true;
                                    // Same lookup as the image viewer. The only difference is that
                                    // sequence images are registered with the sixth argument set
                                    // to true.
                                    var imgs = (ImageSequence)item;
                                    ILibraryItem imgitem = null;
                                    for (int im = 0; im < imgs.ImageList.Count; im++)
                                    {
                                        imgitem = SceneHolder.Library[imgs.ImageList[im].Name];
                                        if (imgitem == null || imgitem.Type != LibraryItemTypes.Image)
                                        {
                                            AddImageEI(SceneHolder, sprite, imgs.ImageList[im].Name, ImageDetails, false, true);
                                        }
                                        else
                                        {
                                            AddImageEI(SceneHolder, sprite, imgs.ImageList[im].Name, ImageDetails, false, true, ((BitmapItem)imgitem).Embed);
                                        }
                                    }
                                    AddSpriteEI(sprite);
                                }
                                else if (item.Type == LibraryItemTypes.ImageGrid)
                                {
                                    HasImageGrid = true;
                                    // Grid images go through AddGridImage with the grid's cell
                                    // width and height, so every cell image shares one size.
                                    var imgs = (ImageGrid)item;
                                    for (int im = 0; im < imgs.ImageList.Count; im++)
                                    {
                                        AddGridImage(SceneHolder, sprite, imgs.ImageList[im].Name, ImageDetails, imgs.ImageWidth, imgs.ImageHeight);
                                    }
                                    AddSpriteEI(sprite);
                                }
                                else if (item.Type == LibraryItemTypes.Timeline)
                                {
                                    var timeline = (Timeline)item;
                                    // Only the first sprite using a given timeline in this call
                                    // triggers registration and recursion. Later sprites with the
                                    // same timeline get no AddSpriteEI call here.
                                    if (!visitedTimelines.ContainsKey(timeline))
                                    {
                                        visitedTimelines.Add(timeline, true);
                                        // A timeline with no scenes is still marked as visited but
                                        // sets no flag and is not walked.
                                        if (timeline.TimelineData.SceneCount > 0)
                                        {
                                            HasTimeline = true;
                                            AddSpriteEI(sprite);
                                            // The nested call shares ImageDetails, GoogleFonts,
                                            // Files and the rest. It also runs the sound-writing
                                            // step at its end for the SoundsUsed entries present
                                            // at that time.
                                            SaveMedia(timeline.TimelineData, ImageFolder, ImageDetails, GoogleFonts, ScriptsUsed, RepeatButtons, Files, App);
                                        }
                                    }
                                }
                                else if (item.Type == LibraryItemTypes.HotSpot)
                                {
                                    HasButton = true;
                                    // Hot spots export no image of their own; only their cursor
                                    // setting matters here.
                                    var btns = (LordaNo.Animation.HotSpot)item;
                                    if (btns.Cursor == MovieCursors.CursorCustom && !string.IsNullOrEmpty(btns.CustomCursor)) {
                                        details = AddImageEI(SceneHolder, null, btns.CustomCursor, ImageDetails, false, false);
                                    }
                                    else if (btns.Cursor == MovieCursors.CursorNone) {
                                        HasCursorNone = true;
                                    }
                                }
                                else if (item.Type == LibraryItemTypes.Image) {
                                    BitmapItem bmp = (BitmapItem)item;

                                    if (bmp.Cursor == MovieCursors.CursorCustom && !string.IsNullOrEmpty(bmp.CustomCursor)) {
                                        details = AddImageEI(SceneHolder, null, bmp.CustomCursor, ImageDetails, false, false);
                                    }
                                    else if (bmp.Cursor == MovieCursors.CursorNone) {
                                        HasCursorNone = true;
                                    }
                                }
                                else if (item.Type == LibraryItemTypes.GIF) {
                                    GIFItem gif = (GIFItem)item;

                                    if (gif.Cursor == MovieCursors.CursorCustom && !string.IsNullOrEmpty(gif.CustomCursor)) {
                                        details = AddImageEI(SceneHolder, null, gif.CustomCursor, ImageDetails, false, false);
                                    }
                                    else if (gif.Cursor == MovieCursors.CursorNone) {
                                        HasCursorNone = true;
                                    }
                                }
                                else if (item.Type == LibraryItemTypes.Button || item.Type == LibraryItemTypes.ToggleButton)
                                {
                                    // Toggle buttons set both HasToggle and HasButton, and plain
                                    // buttons set only HasButton. Both are handled through the
                                    // Button type.
                                    if (item.Type == LibraryItemTypes.ToggleButton)
                                    {
                                        HasToggle = true;
                                    }

                                    HasButton = true;
                                    b = (Button)item;

                                    if (b.Cursor == MovieCursors.CursorCustom && !string.IsNullOrEmpty(b.CustomCursor)) {
                                        details = AddImageEI(SceneHolder, null, b.CustomCursor, ImageDetails, false, false);
                                    }
                                    else if (b.Cursor == MovieCursors.CursorNone) {
                                        HasCursorNone = true;
                                    }

                                    // HTML buttons need no bitmap. Image buttons export their
                                    // separate state images instead of a single image named after
                                    // the item.
                                    if (b.FillType != ButtonFillTypes.HTML)
                                    {
                                        // Fills other than HTML and Image are exported as one
                                        // bitmap named after the library item, using the button's
                                        // Embed flag.
                                        if (b.FillType != ButtonFillTypes.Image)
                                        {
                                            AddImageEI(SceneHolder, sprite, sprite.ItemName, ImageDetails, false, true, b.Embed);
                                        }
                                        else
                                        {
                                            AddImageEI(SceneHolder, sprite, b.Image, ImageDetails, false, true, CanEmbedImage(SceneHolder, b.Image));
                                            // The mouse-over image is exported only when
                                            // mouse-over is enabled. The normal and pressed images
                                            // are always exported for Image fills. Each state
                                            // image is embeddable only if it resolves to an
                                            // embedded library bitmap.
                                            if (b.UseMouseOver)
                                            {
                                                AddImageEI(SceneHolder, sprite, b.OverImage, ImageDetails, false, true, CanEmbedImage(SceneHolder, b.OverImage));
                                            }
                                            AddImageEI(SceneHolder, sprite, b.PressImage, ImageDetails, false, true, CanEmbedImage(SceneHolder, b.PressImage));
                                        }
                                    }
                                }
                                else if (item.Type == LibraryItemTypes.InputCheckbox || item.Type == LibraryItemTypes.InputOption)
                                {
                                    // Checkboxes and option buttons both turn on key support. Both
                                    // types are cast to InputCheckbox, so an InputOption item must
                                    // be one.
                                    HasCheckbox = true;
                                    HasKeys = true;
                                    e = (InputCheckbox)item;
                                    // Natively styled checkboxes are drawn by the browser and need
                                    // no bitmap. Others export one image under the item name.
                                    if (!e.UseNativeStyle)
                                    {
                                        AddImageEI(SceneHolder, sprite, sprite.ItemName, ImageDetails, false, true, e.Embed);
                                    }
                                }
                                else if (item.Type == LibraryItemTypes.Link)
                                {
                                    HasText = true;
                                    AddSpriteEI(sprite);
                                }
                                else if (item.Type == LibraryItemTypes.Text)
                                {
                                    Text txt = (Text)item;

                                    // The ContainsKey check keeps Dictionary.Add from throwing
                                    // when a second text uses the same Google font. The same guard
                                    // appears in each text-like branch below.
                                    if (txt.Font.FontType == FontTypes.GoogleFont && !GoogleFonts.ContainsKey(txt.Font.GoogleFont)) {
                                        GoogleFonts.Add(txt.Font.GoogleFont, true);
                                    }

                                    // A text converted to an image becomes a bitmap export and
                                    // does not set HasText. Otherwise it is registered as a live
                                    // text sprite.
                                    if (txt.ConvertToImage)
                                    {
                                        AddImageEI(SceneHolder, sprite, sprite.ItemName, ImageDetails, false, true, txt.Embed);
                                    }
                                    else
                                    {
                                        HasText = true;
                                        AddSpriteEI(sprite);
                                    }
                                }
                                else if (item.Type == LibraryItemTypes.TextBox)
                                {
                                    TextBox txt = (TextBox)item;
                                    if (txt.Font.FontType == FontTypes.GoogleFont && !GoogleFonts.ContainsKey(txt.Font.GoogleFont)) {
                                        GoogleFonts.Add(txt.Font.GoogleFont, true);
                                    }

                                    HasText = true;
                                    AddSpriteEI(sprite);
                                }
                                else if (item.Type == LibraryItemTypes.InputText || item.Type == LibraryItemTypes.InputPassword || item.Type == LibraryItemTypes.InputMultilineText)
                                {
                                    HasText = true;
                                    HasKeys = true;
                                    InputText txt = (InputText)item;
                                    if (txt.Font.FontType == FontTypes.GoogleFont && !GoogleFonts.ContainsKey(txt.Font.GoogleFont))
                                    {
                                        GoogleFonts.Add(txt.Font.GoogleFont, true);
                                    }
                                    // The placeholder flag is set only when the field starts empty
                                    // and a placeholder is given. For example, content "" with
                                    // placeholder "Name" sets it, while content "Bob" does not.
                                    if (string.IsNullOrEmpty(txt.GetContent()) && !string.IsNullOrEmpty(txt.PlaceHolder))
                                    {
                                        HasPlaceHolder = true;
                                    }
                                    // Either focus or mouse-over styling turns on both the focus
                                    // and outer-border features.
                                    if (txt.UseFocus || txt.UseMouseOver)
                                    {
                                        HasFocus = true;
                                        HasOuterBorder = true;
                                    }
                                    AddSpriteEI(sprite);
                                }
                                else if (item.Type == LibraryItemTypes.InputSelect)
                                {
                                    HasText = true;
                                    HasKeys = true;
                                    InputSelect field = (InputSelect)item;
                                    if (field.Font.FontType == FontTypes.GoogleFont && !GoogleFonts.ContainsKey(field.Font.GoogleFont))
                                    {
                                        GoogleFonts.Add(field.Font.GoogleFont, true);
                                    }
                                    if (field.UseFocus || field.UseMouseOver)
                                    {
                                        HasFocus = true;
                                        HasOuterBorder = true;
                                    }
                                    AddSpriteEI(sprite);
                                }
                                else if (item is Shape || item is Shapes)
                                {
                                    HasSVG = true;
                                    // Shapes share one details entry per item name: it is fetched
                                    // if present, or created and stored first. That entry is then
                                    // passed straight to the AddImageEI overload that takes
                                    // details and a sprite.
                                    if (ImageDetails.ContainsKey(sprite.ItemName))
                                    {
                                        f = ImageDetails[sprite.ItemName];
                                    }
                                    else
                                    {
                                        f = new ExporterImageDetails();
                                        ImageDetails.Add(sprite.ItemName, f);
                                    }
                                    AddImageEI(SceneHolder, f, sprite);
                                }
                                else if (item.Type == LibraryItemTypes.YouTube)
                                {
                                    HasYouTube = true;
                                }
                                else if (item.Type == LibraryItemTypes.Video)
                                {
                                    HasVideo = true;

                                    Video vid = (Video)item;
                                    // The preview branch runs only when the preview name exists in
                                    // the library. It registers the video sprite under its own
                                    // item name.
                                    if (!string.IsNullOrEmpty(vid.PreviewImage) && SceneHolder.Library.Contains(vid.PreviewImage))
                                    {
                                        AddImageEI(SceneHolder, sprite, sprite.ItemName, ImageDetails, false, true);
                                    }
                                    // Each non-empty source URL turns on support for that
                                    // container format separately.
                                    if (!string.IsNullOrEmpty(vid.MP4Url)) {
                                        HasMp4Url = true;
                                    }
                                    if (!string.IsNullOrEmpty(vid.OggUrl)) {
                                        HasOggUrl = true;
                                    }
                                    if (!string.IsNullOrEmpty(vid.WebMUrl)) {
                                        HasWebMUrl = true;
                                    }
                                }
                                else if (item.Type == LibraryItemTypes.Vimeo)
                                {
                                    HasVimeo = true;
                                }
                                else if (item.Type == LibraryItemTypes.HTML)
                                {
                                    HasPage = true;
                                }
                                else if (item.Type == LibraryItemTypes.Sound || item.Type == LibraryItemTypes.SoundLink)
                                {
                                    // Sounds placed directly on the movie set a different flag
                                    // from sounds found inside nested timelines.
                                    if (SceneHolder.ChangeName == ISceneNames.Movie)
                                    {
                                        HasMovieTimelineSounds = true;
                                    }
                                    else
                                    {
                                        HasTimelineSounds = true;
                                    }

                                    // Each sound name is recorded once, in first-seen order, with
                                    // its IsLink value. Later sprites using the same sound skip
                                    // the Ogg check too.
                                    if (!SoundsUsed.ContainsKey(sprite.ItemName))
                                    {
                                        var snd = (SoundItem)item;
                                        SoundsUsed.Add(sprite.ItemName, snd.IsLink);

                                        // The Ogg flag is set from the URL for linked sounds and
                                        // from the Ogg library file for embedded sounds.
                                        if (snd.IsLink && !string.IsNullOrEmpty(snd.OggUrl))
                                        {
                                            HasOggAudio = true;
                                        }
                                        else if (!snd.IsLink && !string.IsNullOrEmpty(snd.OggFile))
                                        {
                                            HasOggAudio = true;
                                        }
                                    }
                                }
                                else
                                {
                                    // Any item type not matched above is registered as a sprite
                                    // and nothing else.
                                    AddSpriteEI(sprite);
                                }
                            }
                        }

                    }
                }
            }

            byte[] Data;
            // SoundsUsed can hold names from other scene holders. Entries whose name is not in
            // this holder's library are skipped.
            foreach (var entry in SoundsUsed)
            {
                if (SceneHolder.Library.Contains(entry.Key))
                {
                    
                        // Linked sounds (Value true) are not written. Only embedded sound data
                        // goes to disk.
                        if (!entry.Value)
                        {
                            ILibraryItem l = SceneHolder.Library.Items[entry.Key];
                            // Only items of type Sound are written; a name that resolves to
                            // another type is passed over.
                            if (l.Type == LibraryItemTypes.Sound)
                            {
                                SoundItem sound = (SoundItem)l;

                            // The raw sound bytes are first saved to a temporary file. For key
                            // "Drum" that file is ImageFolder + "Sound_DrumTemp.mp3".
                            Data = (byte[])sound.Value;

                            string path = ImageFolder + "Sound_" + entry.Key + "Temp.mp3";

                                // A failed write is swallowed, and the compression step below is
                                // still attempted.
                                try
                                {
                                    HCIO.SaveBytes(path, Data);
                                }
                                catch { }

                                try
                                {
                                    // Compression writes the final "Sound_Drum.mp3" at the sound's
                                    // export quality, then removes the temporary file. Files
                                    // receives the bare file name only if compression and deletion
                                    // both succeed, since all three share one try block.
                                    string temppath = ImageFolder + "Sound_" + entry.Key + ".mp3";
                                    Lame.CompressMP3(path, temppath, sound.ExportQuality);
                                    File.Delete(path);
                                    Files.Add("Sound_" + entry.Key + ".mp3");
                                }
                                catch { }

                                
                            // The sound's Ogg companion is written as "Sound_" + key + ".ogg" only
                            // if its name resolves to an OggItem. Any other item type or a missing
                            // name writes nothing.
                            if (!string.IsNullOrEmpty(sound.OggFile)) {
                                ILibraryItem oggitem = SceneHolder.Library[sound.OggFile];
                                if (oggitem is OggItem) {
                                    path = ImageFolder + "Sound_" + entry.Key + ".ogg";
                                    Data = (byte[])((OggItem)oggitem).Value;
                                    try {
                                        HCIO.SaveBytes(path, Data);
                                    }
                                    catch { }
                                }
                            }
                        }
                    }

                }
            }
        }


        /// <summary>
        /// Returns true only when Name resolves to a library item of type Image whose Embed flag is
        /// set. A missing name, a GIF or any other type gives false, so callers fall back to a
        /// non-embedded image.
        /// </summary>
        private static bool CanEmbedImage(ISceneHolder SceneHolder, string Name)
        {
            ILibraryItem i = SceneHolder.Library[Name];
            return (i != null && i.Type == LibraryItemTypes.Image && ((BitmapItem)i).Embed);
        }
    }
}
