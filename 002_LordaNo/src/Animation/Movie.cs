/*
 * Holds one animation document in memory: stage size and scaling, colours, editor grid and guide
 * settings, movie-level event scripts and HTML snippets, an asset library, and an ordered list of
 * scenes of which one is current. Load unpacks a zip archive into a temp folder, reads
 * Animation.xml, puts fields back to defaults and then applies the root attributes and child
 * nodes. ToXml writes those same attribute names back, so the two methods must change together.
 * GetZoom places the stage inside a target rectangle, and Render then draws the background, grid,
 * layers, controls, selection handles and guides. Library rename and delete events pass through
 * the movie so that references follow renamed assets; property setters report edits through
 * GlobalChange, while time and selection live in LocalChange.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LordaNo.CustomValues;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Xml;
using PeldeLia.Utilities;
using ICSharpCode.SharpZipLib.Zip;

namespace LordaNo.Animation
{
    /// <summary>
    /// Top of the object tree: ParentItem is null and its setter does nothing. Rendering, mouse
    /// handling and the zoom properties work only on the current scene. Scenes reach layers and
    /// sprites through chained indexers, so MyScenes[i][j][k] is sprite k of layer j of scene i.
    /// </summary>
    public class Movie : IUndoItemList, IEditableObject, ISceneHolder
    {
        /// <summary>
        /// Has no initializer, so a new movie starts at the enum's default member. Load and Clear
        /// both set it to Stretch explicitly.
        /// </summary>
        BackImageScale MyBackgroundImageScale;
        bool MyUseRelease;
        bool MyClip;
        bool MyDoNotCache;
        bool MyDisableMenu;
        bool MyLoop;
        bool MyShowGrid;
        bool MySnapToGrid;
        bool MyLockGuide;
        bool MyTransparentBackground;
        /// <summary>
        /// Asset library that scenes and the image properties refer to by name. Load can replace
        /// this object with a new Library, which is why the rename and delete handlers are attached
        /// at the end of Load to whichever instance is current then.
        /// </summary>
        Library MyLibrary;
        string MyCustomCursor;
        string MyOutputFolder;
        string MyBackgroundImage;
        string MyFilename;
        string MyTitle;
        string MyIcon;
        string MyDescription;
        string MyWebsite;
        string MyAppId;
        string MyEMail;
        string MyGoogleAnalytics;
        HTMLSource MyNoScript;
        HTMLSource MyHeader;
        HTMLSource MyBody;
        Script MyOnClick;
        Script MyOnRelease;
        Script MyOnMove;
        Script MyOnStart;
        Script MyOnEnd;
        Script MyOnUpdate;
        Script MyGeneral;
        Script MyOnKeyPress;
        Script MyOnKeyRelease;
        Script MyOnOver;
        Script MyOnOut;
        /// <summary>
        /// Scene that is shown, edited and hit-tested. Load and the SceneList setter set it to null
        /// on purpose and then rely on CheckSceneExists to pick or create one.
        /// </summary>
        Scene MyCurrentScene;
        CookieManager MyCookies;
        MovieCursors MyCursor;
        /// <summary>
        /// Scene that was current the last time Render reconciled control visibility. Render
        /// compares against it to notice a scene change, and it is only updated when ControlItems
        /// holds entries.
        /// </summary>
        Scene OldScene;
        int MyWidth = 600;
        int MyHeight = 400;
        /// <summary>
        /// Load clamps a stored value to 1..100, and Render never draws grid lines closer than 10
        /// units apart, whatever this holds.
        /// </summary>
        int MyGridSize = 20;
        MovieScale MyScale = MovieScale.Fit;
        Loader MyLoader = new Loader();
        /// <summary>
        /// Default gesture mode. ToXml leaves the allowgestures attribute out when the value equals
        /// this, and Load maps the plain "true" value onto it.
        /// </summary>
        Gestures MyAllowGestures = Gestures.GestureBlockZoom;
        bool MyTrace = true;
        bool MyAutoPlay = true;
        bool MyShowGuide = true;
        bool MySnapToGuide = true;
        bool MyLockRatio = true;
        HCColor MyBackColor = HCColors.White;
        HCColor MyAmbientColor = HCColors.White;
        HCColor MyGridColor = IconColors.LightBlue;
        HCColor MyGuideColor = IconColors.DarkGreen;
        /// <summary>
        /// The parameterless constructor overwrites this initializer with SoftwareSettings.Author,
        /// and the copy constructor takes the source's author instead.
        /// </summary>
        string MyAuthor = "www.studio.example";
        /// <summary>
        /// Scenes in play order. ToXml writes them in this order, NextScene steps through it, and
        /// FindScriptId and InUse search it front to back.
        /// </summary>
        List<Scene> MyScenes = new List<Scene>();
        /// <summary>
        /// Playback speed factor. ToXml writes the speed attribute only when this differs from 1.
        /// </summary>
        double MySpeed = 1;

        /// <summary>
        /// Builds a blank movie: an empty library wired to the rename and delete handlers, a fresh
        /// scene assigned as current, and a cookie manager bound to this movie. MyScenes stays
        /// empty here until Clear, Load or the SceneList setter fills it.
        /// </summary>
        public Movie()
        {
            MyLibrary = new Library(this);
            MyCurrentScene = new Scene(this);
            MyAuthor = SoftwareSettings.Author;
            // The -= calls in Load and LoadLibrary build new delegate instances, and they still
            // detach these handlers because C# delegates compare equal when both target and method
            // match.
            MyLibrary.OnRename += new VStringString(MyLibrary_OnRename);
            MyLibrary.OnDelete += new VString(MyLibrary_OnDelete);
            MyCookies = new CookieManager(this);
        }
        /// <summary>
        /// Copy constructor used by Duplicate. Each source scene goes through Duplicate(true) and
        /// the loader through Duplicate(); every other field is assigned from the matching property
        /// of the source. The new current scene is the copy that sits at the same index as the
        /// source's current scene.
        /// </summary>
        public Movie(Movie NewMovie)
        {
            MySpeed = NewMovie.Speed;
            MyCookies = NewMovie.Cookies;
            MyWidth = NewMovie.Width;
            MyHeight = NewMovie.Height;
            MyGridSize = NewMovie.GridSize;
            MyScale = NewMovie.Scale;
            MyBackgroundImageScale = NewMovie.BackgroundImageScale;
            MyCustomCursor = NewMovie.CustomCursor;
            MyLoader = NewMovie.Loader.Duplicate();
            MyUseRelease = NewMovie.UseRelease;
            MyTrace = NewMovie.Trace;
            MyClip = NewMovie.Clip;
            MyAllowGestures = NewMovie.AllowGestures;
            MyDisableMenu = NewMovie.DisableMenu;
            MyLoop = NewMovie.Loop;
            MyAutoPlay = NewMovie.AutoPlay;
            MyShowGrid = NewMovie.ShowGrid;
            MySnapToGrid = NewMovie.SnapToGrid;
            MyShowGuide = NewMovie.ShowGuide;
            MySnapToGuide = NewMovie.SnapToGuide;
            MyLockGuide = NewMovie.LockGuide;
            MyLockRatio = NewMovie.LockRatio;
            MyTransparentBackground = NewMovie.TransparentBackground;
            MyBackColor = NewMovie.BackColor;
            MyAmbientColor = NewMovie.AmbientColor;
            MyGridColor = NewMovie.GridColor;
            MyGuideColor = NewMovie.GuideColor;
            MyLibrary = NewMovie.Library;
            MyOutputFolder = NewMovie.OutputFolder;
            MyBackgroundImage = NewMovie.BackgroundImage;
            MyFilename = NewMovie.Filename;
            MyTitle = NewMovie.Title;
            MyIcon = NewMovie.Icon;
            MyDoNotCache = NewMovie.DoNotCache;
            MyAuthor = NewMovie.Author;
            MyDescription = NewMovie.Description;
            MyWebsite = NewMovie.Website;
            MyAppId = NewMovie.AppId;
            MyEMail = NewMovie.EMail;
            MyGoogleAnalytics = NewMovie.GoogleAnalytics;
            MyNoScript = NewMovie.NoScript;
            MyHeader = NewMovie.Header;
            MyBody = NewMovie.Body;
            MyOnClick = NewMovie.OnClick;
            MyOnRelease = NewMovie.OnRelease;
            MyOnMove = NewMovie.OnMove;
            MyOnOver = NewMovie.OnOver;
            MyOnOut = NewMovie.OnOut;
            MyOnStart = NewMovie.OnStart;
            MyOnEnd = NewMovie.OnEnd;
            MyOnUpdate = NewMovie.OnUpdate;
            MyGeneral = NewMovie.General;
            MyOnKeyPress = NewMovie.OnKeyPress;
            MyOnKeyRelease = NewMovie.OnKeyRelease;
            MyCursor = NewMovie.Cursor;
            // Example: the source holds scenes A, B and C with B current, so CurrentIndex becomes
            // 1 and MyScenes[1], the copy of B, becomes current. If the source's current scene is
            // not in its list, the index stays 0.
            int CurrentIndex = 0;
            for (int i = 0; i < NewMovie.SceneList.Count; i++)
            {
                if (NewMovie.SceneList[i] == NewMovie.CurrentScene)
                {
                    CurrentIndex = i;
                }
                MyScenes.Add(NewMovie.SceneList[i].Duplicate(true));
            }
            // With an empty source list nothing is assigned, and MyCurrentScene keeps its default
            // of null in this constructor.
            if (MyScenes.Count > 0)
            {
                MyCurrentScene = MyScenes[CurrentIndex];
            }
        }

        /// <summary>
        /// Fixed tag identifying this holder as the movie level, as opposed to a scene-level
        /// holder.
        /// </summary>
        public ISceneNames ChangeName
        {
            get
            {
                return ISceneNames.Movie;
            }
        }

        /// <summary>
        /// Merges the library of another saved archive into this movie's library and leaves scenes
        /// and settings alone. It extracts NewFilename into its own temp folder, separate from the
        /// one Load uses, reads Animation.xml and passes each root-level library node to
        /// Library.Import together with the extracted Images folder. Nothing happens when MyLibrary
        /// is null.
        /// </summary>
        public void LoadLibrary(HCControl NewParent, string NewFilename)
        {
            if (MyLibrary != null)
            {
                // Detached so that MyLibrary_OnRename and MyLibrary_OnDelete cannot run during the
                // import. Both are attached again at the end even if the import fails, because the
                // failure is caught above that point.
                MyLibrary.OnRename -= new VStringString(MyLibrary_OnRename);
                MyLibrary.OnDelete -= new VString(MyLibrary_OnDelete);

                String Folder = SystemInformation.TempFolder + Path.DirectorySeparatorChar;
                String newFolder = Folder + "DrarevexAnimationLoadLibrary" + Path.DirectorySeparatorChar;

                try
                {
                    // A leftover folder from an earlier run is removed before extraction so that
                    // old files are not mixed in. Here the deletion sits inside the main try, so
                    // if it fails the import stops and the error dialog is shown.
                    if (Directory.Exists(newFolder))
                    {
                        Tools.DeleteDirectory(newFolder);
                    }
                    FastZip fz = new FastZip();

                    // Extracts the whole archive, with no file filter, into the temp folder. The
                    // XML file and the Images subfolder are then read from there.
                    fz.ExtractZip(NewFilename, newFolder, null);

                    String fLoad = newFolder + "Animation.xml";

                    XmlDocument Doc = new XmlDocument();
                    Doc.Load(fLoad);

                    XmlNode xLoad = Doc.DocumentElement;

                    // Files without a version attribute are treated as 1.0, which never triggers
                    // the newer-version notice.
                    Version loadVersion = new Version(1, 0);

                    if (xLoad["version"] != null)
                    {
                        try
                        {
                            // Only the Build parts are compared. Example: a file at 2.1.50 opened
                            // by a running 2.1.40 shows the notice because 50 > 40, while a file
                            // at 3.0.10 against 2.5.40 does not. A malformed string is swallowed
                            // and loading continues either way.
                            loadVersion = new Version(xLoad["version"].Value);
                            if (loadVersion.Build > Tools.Version.Build)
                            {
                                MessageForm.Show(NewParent, Lang.Get("MovieNewerVersion", Path.GetFileName(NewFilename)), Lang.Get("Open"), "Info", MessageBoxButtons.OK);
                            }
                        }
                        catch
                        {
                        }
                    }

                    // Only children whose lower-cased name is "library" are used; scenes, layers
                    // and guides in the archive are ignored by this method.
                    for (XmlNode x = xLoad.FirstChild; x != null; x = x.NextSibling)
                    {
                        switch (Tools.StringToLower(x.Name))
                        {
                            case "library":
                                MyLibrary.Import(NewParent, x, newFolder + "Images" + Path.DirectorySeparatorChar);
                                break;
                        }
                    }

                }
                catch (Exception ex)
                {
                    // The dialog appends the exception message to the localized error text. The
                    // temp folder cleanup and the handler reattachment below still run.
                    MessageForm.Show(NewParent, Lang.Get("ErrorLoadMovie", Path.GetFileName(NewFilename)) + "\r\n\r\n" + ex.Message, "Load Movie", "Open", MessageBoxButtons.OK);
                }
                // Best-effort removal of the extracted files. A failure here is ignored so that it
                // cannot stop the handlers from being reattached.
                try
                {

                    if (Directory.Exists(newFolder))
                    {
                        Tools.DeleteDirectory(newFolder);
                    }
                }
                catch
                {
                }
                MyLibrary.OnRename += new VStringString(MyLibrary_OnRename);
                MyLibrary.OnDelete += new VString(MyLibrary_OnDelete);
            }
        }

        /// <summary>
        /// True when the two timestamps lie strictly less than SystemInformation.BoobySeconds apart
        /// in either direction, since Math.Abs drops the sign.
        /// </summary>
        bool CloseTimes(DateTime A, DateTime B)
        {
            return Math.Abs((A - B).TotalSeconds) < SystemInformation.BoobySeconds;
        }
        /// <summary>
        /// Replaces this movie with the contents of a saved archive. It extracts the archive to a
        /// temp folder, loads Animation.xml, resets fields to defaults, then applies the root
        /// attributes and walks the child nodes for scenes, loose layers, the library and guides.
        /// Failures are reported in a dialog rather than thrown, and the temp folder is removed
        /// afterwards.
        /// </summary>
        public void Load(HCControl NewParent, String NewFilename)
        {
            // Reads the last-write times of the running executable and of the two assemblies
            // beside it. Tools.WriteLine logs the first assembly path.
            String PathName = Path.GetDirectoryName(SystemInformation.ExecutablePath);
            DateTime MyEXETimeC = new FileInfo(SystemInformation.ExecutablePath).LastWriteTime;
            Tools.WriteLine(PathName + Path.DirectorySeparatorChar + "PeldeLia.dll");
            DateTime MyHCTime = new FileInfo(PathName + Path.DirectorySeparatorChar + "PeldeLia.dll").LastWriteTime;
            DateTime MyHACTime = new FileInfo(PathName + Path.DirectorySeparatorChar + "LordaNo.dll").LastWriteTime;

            // Unless Tools.IsDebugPC is set, the method returns at once when either assembly's
            // timestamp is not close to the executable's. In that case nothing is cleared, no
            // dialog appears, and the library handlers stay attached.
            if (!Tools.IsDebugPC)
            {
                if (!CloseTimes(MyEXETimeC, MyHCTime) || !CloseTimes(MyEXETimeC, MyHACTime))
                {
                    return;
                }
            }

            // Cookies are cleared and the handlers detached before the try block. Because the try
            // block's exceptions are caught below, control always reaches the reattach at the end
            // of the method.
            MyCookies.Clear();
            MyLibrary.OnRename -= new VStringString(MyLibrary_OnRename);
            MyLibrary.OnDelete -= new VString(MyLibrary_OnDelete);
            String Folder = SystemInformation.TempFolder + Path.DirectorySeparatorChar;
            String newFolder = Folder + "DrarevexAnimationLoad" + Path.DirectorySeparatorChar;
            try
            {
                // Unlike LoadLibrary, a failure to delete the stale folder is ignored here, and
                // extraction proceeds over whatever is left.
                if (Directory.Exists(newFolder))
                {
                    try
                    {
                        Tools.DeleteDirectory(newFolder);
                    }
                    catch
                    {

                    }
                }
                FastZip fz = new FastZip();

                fz.ExtractZip(NewFilename, newFolder, null);

                String fLoad = newFolder + "Animation.xml";

                XmlDocument Doc = new XmlDocument();
                // The document is parsed before any field is reset. If extraction or parsing
                // throws, the previous movie's settings, scenes and library remain, apart from the
                // cookies already cleared.
                Doc.Load(fLoad);
                // Set before the reset so that the newer-version notice below can name the file
                // through the Filename property.
                MyFilename = NewFilename;
                // The reset matters because ToXml leaves many attributes out when they hold their
                // default. Example: a file saved with speed 1 has no speed attribute, so without
                // resetting MySpeed a value of 2 from the previous movie would survive the load.
                MyScenes.Clear();
                MyLibrary.Clear();
                MyWidth = 600;
                MyHeight = 400;
                MyScale = MovieScale.Fit;
                MyBackgroundImageScale = BackImageScale.Stretch;
                MyBackColor = HCColors.White;
                MyAmbientColor = HCColors.White;
                MyLoader = new Loader();
                // Cleared so that the first scene node read below becomes current unless a later
                // one is marked Chosen.
                MyCurrentScene = null;
                MyClip = true;
                MyAllowGestures = Gestures.GestureBlockZoom;
                MyDisableMenu = false;
                MyTransparentBackground = false;
                MyTrace = true;
                MyLoop = true;
                MySpeed = 1;
                MyAutoPlay = true;
                MyDescription = null;
                MyGoogleAnalytics = null;
                MyWebsite = null;
                MyAppId = null;
                MyEMail = null;
                MyBackgroundImage = null;
                MyCustomCursor = null;
                MyAuthor = SoftwareSettings.Author;
                MyTitle = null;
                MyOutputFolder = null;
                MyIcon = null;
                MyDoNotCache = false;
                MyUseRelease = false;
                MyOnClick = new Script();
                MyOnMove = new Script();
                MyOnOver = new Script();
                MyOnOut = new Script();
                MyOnRelease = new Script();
                MyOnStart = new Script();
                MyOnEnd = new Script();
                MyOnUpdate = new Script();
                MyGeneral = new Script();
                MyOnKeyPress = new Script();
                MyOnKeyRelease = new Script();
                MyNoScript = new HTMLSource();
                MyHeader = new HTMLSource();
                MyBody = new HTMLSource();
                MyCursor = MovieCursors.CursorArrow;
                XmlNode xLoad = Doc.DocumentElement;

                Version loadVersion = new Version(1,0);

                // Same version check as in LoadLibrary: the notice is informational and a
                // malformed version string is ignored.
                if (xLoad["version"] != null)
                {
                    try
                    {
                        loadVersion = new Version(xLoad["version"].Value);
                        if (loadVersion.Build > Tools.Version.Build)
                        {
                            MessageForm.Show(NewParent, Lang.Get("MovieNewerVersion", Path.GetFileName(Filename)), Lang.Get("Open"), "Info", MessageBoxButtons.OK);
                        }
                    }
                    catch
                    {
                    }

                }

                // Tools.ToInt turns the attribute text into the stage width. The Render guard
                // skips drawing entirely when the result is zero or less.
                if (xLoad["width"] != null)
                {
                    MyWidth = Tools.ToInt(xLoad["width"].Value);
                }
                if (xLoad["height"] != null)
                {
                    MyHeight = Tools.ToInt(xLoad["height"].Value);
                }
                if (xLoad["clip"] != null)
                {
                    // Convert.ToBoolean accepts "True" or "False" in any case, which matches what
                    // bool.ToString produces in ToXml. Any other text throws FormatException,
                    // which ends the load in the general catch below with an error dialog.
                    MyClip = Convert.ToBoolean(xLoad["clip"].Value);
                }
                // The plain values "true" and "false" map to GestureBlockZoom and GestureBlockAll.
                // Anything else must be a Gestures member name.
                if (xLoad["allowgestures"] != null)
                {
                    String s = xLoad["allowgestures"].Value;

                    if (s.ToLower() == "true")
                    {
                        MyAllowGestures = Gestures.GestureBlockZoom;
                    }
                    else if (s.ToLower() == "false")
                    {
                        MyAllowGestures = Gestures.GestureBlockAll;
                    }
                    else
                    {
                        // Case-insensitive parse with no local try. An unknown name throws and
                        // aborts the rest of the load through the general catch, unlike scale,
                        // which falls back silently.
                        MyAllowGestures = (Gestures)Enum.Parse(typeof(Gestures), xLoad["allowgestures"].Value, true);
                    }
                }
                if (xLoad["disablemenu"] != null)
                {
                    MyDisableMenu = Convert.ToBoolean(xLoad["disablemenu"].Value);
                }
                if (xLoad["loop"] != null)
                {
                    MyLoop = Convert.ToBoolean(xLoad["loop"].Value);
                }
                if (xLoad["speed"] != null)
                {
                    MySpeed = Tools.ToDouble(xLoad["speed"].Value);
                }
                if (xLoad["trace"] != null)
                {
                    MyTrace = Convert.ToBoolean(xLoad["trace"].Value);
                }
                if (xLoad["autoplay"] != null)
                {
                    MyAutoPlay = Convert.ToBoolean(xLoad["autoplay"].Value);
                }
                if (xLoad["backcolor"] != null)
                {
                    // An unreadable colour falls back to white rather than aborting the load.
                    MyBackColor = Tools.ToColor(xLoad["backcolor"].Value, HCColors.White);
                }
                if (xLoad["ambientcolor"] != null)
                {
                    MyAmbientColor = Tools.ToColor(xLoad["ambientcolor"].Value, HCColors.White);
                }
                // Each script attribute replaces the empty Script created during the reset. A
                // missing attribute leaves that empty script in place.
                if (xLoad["onclick"] != null)
                {
                    MyOnClick = new Script(xLoad["onclick"].Value);
                }
                if (xLoad["userelease"] != null)
                {
                    MyUseRelease = Convert.ToBoolean(xLoad["userelease"].Value);
                }
                if (xLoad["onrelease"] != null)
                {
                    MyOnRelease = new Script(xLoad["onrelease"].Value);
                }
                if (xLoad["onmove"] != null)
                {
                    MyOnMove = new Script(xLoad["onmove"].Value);
                }
                if (xLoad["onover"] != null)
                {
                    MyOnOver = new Script(xLoad["onover"].Value);
                }
                if (xLoad["onout"] != null)
                {
                    MyOnOut = new Script(xLoad["onout"].Value);
                }
                if (xLoad["onstart"] != null)
                {
                    MyOnStart = new Script(xLoad["onstart"].Value);
                }
                if (xLoad["onend"] != null)
                {
                    MyOnEnd = new Script(xLoad["onend"].Value);
                }
                if (xLoad["onupdate"] != null)
                {
                    MyOnUpdate = new Script(xLoad["onupdate"].Value);
                }
                if (xLoad["general"] != null)
                {
                    MyGeneral = new Script(xLoad["general"].Value);
                }
                if (xLoad["onkeypress"] != null)
                {
                    MyOnKeyPress = new Script(xLoad["onkeypress"].Value);
                }
                if (xLoad["onkeyrelease"] != null)
                {
                    MyOnKeyRelease = new Script(xLoad["onkeyrelease"].Value);
                }
                if (xLoad["noscript"] != null)
                {
                    MyNoScript = new HTMLSource(xLoad["noscript"].Value);
                }
                if (xLoad["header"] != null)
                {
                    MyHeader = new HTMLSource(xLoad["header"].Value);
                }
                if (xLoad["body"] != null)
                {
                    MyBody = new HTMLSource(xLoad["body"].Value);
                }
                // The Loader reads its own settings from the root node, where Loader.ToXml placed
                // them inside the Movie start tag.
                MyLoader = new Loader(xLoad);
                if (xLoad["author"] != null)
                {
                    // The stored author overrides the SoftwareSettings.Author value applied during
                    // the reset.
                    MyAuthor = xLoad["author"].Value;
                }
                if (xLoad["title"] != null)
                {
                    MyTitle = xLoad["title"].Value;
                }
                if (xLoad["outputfolder"] != null)
                {
                    MyOutputFolder = xLoad["outputfolder"].Value;
                }
                if (xLoad["icon"] != null)
                {
                    MyIcon = xLoad["icon"].Value;
                }
                if (xLoad["description"] != null)
                {
                    MyDescription = xLoad["description"].Value;
                }
                if (xLoad["website"] != null)
                {
                    MyWebsite = xLoad["website"].Value;
                }
                if (xLoad["appid"] != null)
                {
                    MyAppId = xLoad["appid"].Value;
                }
                if (xLoad["email"] != null)
                {
                    MyEMail = xLoad["email"].Value;
                }
                if (xLoad["googleanalytics"] != null)
                {
                    MyGoogleAnalytics = xLoad["googleanalytics"].Value;
                }
                if (xLoad["backgroundimage"] != null)
                {
                    MyBackgroundImage = xLoad["backgroundimage"].Value;
                }
                if (xLoad["customcursor"] != null)
                {
                    MyCustomCursor = xLoad["customcursor"].Value;
                }
                // A bad or unknown scale name is swallowed, leaving the Fit value set during the
                // reset.
                if (xLoad["scale"] != null)
                {
                    try
                    {
                        MyScale = (MovieScale)Enum.Parse(typeof(MovieScale), xLoad["scale"].Value, true);
                    }
                    catch
                    {
                    }
                }
                // Same fallback as scale: an unparsable value leaves Stretch.
                if (xLoad["backgroundimagescale"] != null)
                {
                    try
                    {
                        MyBackgroundImageScale = (BackImageScale)Enum.Parse(typeof(BackImageScale), xLoad["backgroundimagescale"].Value, true);
                    }
                    catch
                    {
                    }
                }
                if (xLoad["donotcache"] != null)
                {
                    MyDoNotCache = Convert.ToBoolean(xLoad["donotcache"].Value);
                }
                if (xLoad["showgrid"] != null)
                {
                    MyShowGrid = Convert.ToBoolean(xLoad["showgrid"].Value);
                }
                if (xLoad["snaptogrid"] != null)
                {
                    MySnapToGrid = Convert.ToBoolean(xLoad["snaptogrid"].Value);
                }
                if (xLoad["gridcolor"] != null)
                {
                    MyGridColor = Tools.ToColor(xLoad["gridcolor"].Value, IconColors.LightBlue);
                }
                if (xLoad["showguide"] != null)
                {
                    MyShowGuide = Convert.ToBoolean(xLoad["showguide"].Value);
                }
                if (xLoad["snaptoguide"] != null)
                {
                    MySnapToGuide = Convert.ToBoolean(xLoad["snaptoguide"].Value);
                }
                if (xLoad["lockguide"] != null)
                {
                    MyLockGuide = Convert.ToBoolean(xLoad["lockguide"].Value);
                }
                if (xLoad["guidecolor"] != null)
                {
                    MyGuideColor = Tools.ToColor(xLoad["guidecolor"].Value, IconColors.DarkGreen);
                }
                if (xLoad["lockratio"] != null)
                {
                    MyLockRatio = Convert.ToBoolean(xLoad["lockratio"].Value);
                }
                if (xLoad["transparentbackground"] != null)
                {
                    MyTransparentBackground = Convert.ToBoolean(xLoad["transparentbackground"].Value);
                }
                if (xLoad["gridsize"] != null)
                {
                    // Clamped to 1..100. Example: 0 becomes 1, 250 becomes 100, 35 stays 35.
                    MyGridSize = Tools.ToInt(xLoad["gridsize"].Value);
                    if (MyGridSize < 1)
                    {
                        MyGridSize = 1;
                    }
                    else if (MyGridSize > 100)
                    {
                        MyGridSize = 100;
                    }
                }
                if (xLoad["cursor"] != null)
                {
                    try
                    {
                        // This parse is case-sensitive, because no ignoreCase argument is passed,
                        // unlike scale and backgroundimagescale. A failure leaves CursorArrow.
                        MyCursor = (MovieCursors)Enum.Parse(typeof(MovieCursors), xLoad["cursor"].Value);
                    }
                    catch
                    {
                    }
                }


                Scene NewScene = null;
                // Child nodes are handled in document order, so loose layers and guides attach to
                // whichever scene is current at the moment they appear.
                for (XmlNode x = xLoad.FirstChild; x != null; x = x.NextSibling)
                {
                    switch (Tools.StringToLower(x.Name))
                    {
                        case "scene":
                            // The first scene becomes current, and any later scene marked Chosen
                            // takes over. Example: A (not chosen), B (chosen), C (not chosen)
                            // gives A, then B, and B stays current. If two scenes are chosen, the
                            // last one wins.
                            NewScene = new Scene(this, x);
                            MyScenes.Add(NewScene);
                            if (MyCurrentScene == null || NewScene.Chosen)
                            {
                                MyCurrentScene = NewScene;
                            }
                            break;

                        case "layer":
                            // Layers placed directly under the root go into the current scene. A
                            // scene is created and added first if none has been read yet.
                            if (MyCurrentScene == null)
                            {
                                MyCurrentScene = new Scene(this);
                                MyScenes.Add(MyCurrentScene);
                            }
                            MyCurrentScene.AddLayer(new Layer(MyCurrentScene, x));
                            break;

                        case "library":
                            // Replaces the library object itself, with images read from the
                            // extracted Images folder. This new instance is the one the handlers
                            // are attached to at the end.
                            MyLibrary = new Library(this, x, newFolder + "Images" + Path.DirectorySeparatorChar);
                            break;



                        case "guides":
                            // Guides under the root attach to the current scene, creating one when
                            // none exists yet, just as loose layers do.
                            if (MyCurrentScene == null)
                            {
                                MyCurrentScene = new Scene(this);
                                MyScenes.Add(MyCurrentScene);
                            }
                            MyCurrentScene.LoadGuides(x);
                            break;
                    }
                }
                // Guarantees a current scene, makes the Chosen flags agree with it, and selects
                // its first layer.
                CheckSceneExists();
            }
            catch (IOException ex)
            {
                // File-system errors only get the dialog, with no diagnostic report.
                MessageForm.Show(NewParent, Lang.Get("ErrorLoadMovie", Path.GetFileName(NewFilename)) + "\r\n\r\n" + ex.Message, Lang.Get("Open"), "Open", MessageBoxButtons.OK);
            }
            catch (Exception ex)
            {
                // For other failures on .hani files, a diagnostic report goes to Tools.TrackError:
                // whether the archive exists and its length, the temp folder path, and whether
                // that folder exists with its subfolder and file counts. Example suffix: " true
                // 20480 Dir=… true 1 3".
                if (NewFilename.EndsWith(".hani"))
                {
                    String s = null;
                    try
                    {
                        if (File.Exists(NewFilename))
                        {
                            s = " true " + new FileInfo(NewFilename).Length;
                        }
                        else
                        {
                            s = " false";
                        }
                    }
                    catch
                    {
                        s = " error!!";
                    }
                    s += " Dir=" + newFolder;
                    try
                    {
                        if (Directory.Exists(newFolder))
                        {
                            s += " true";
                            s += " " + Directory.GetDirectories(newFolder).Length + " " + Directory.GetFiles(newFolder).Length;
                        }
                        else
                        {
                            s += " false";
                        }
                    }
                    catch
                    {
                        s += " dir error!!";
                    }
                    Tools.TrackError("Load " + NewFilename + "-" + ex.ToString() + s);
                }
                MessageForm.Show(NewParent, Lang.Get("ErrorLoadMovie", Path.GetFileName(NewFilename)) + "\r\n\r\n" + ex.Message, Lang.Get("Open"), "Open", MessageBoxButtons.OK);
            }
            try
            {

                // Best-effort cleanup that runs after success or failure; errors are ignored.
                if (Directory.Exists(newFolder))
                {
                    Tools.DeleteDirectory(newFolder);
                }
            }
            catch
            {
            }
            // Attaches to MyLibrary as it stands now, which may be the new instance created from a
            // library node. The instance that was current at entry was detached earlier.
            MyLibrary.OnRename += new VStringString(MyLibrary_OnRename);
            MyLibrary.OnDelete += new VString(MyLibrary_OnDelete);
        }

        /// <summary>
        /// Returns a deep-ish copy through the copy constructor, with scenes and loader duplicated.
        /// </summary>
        public Movie Duplicate()
        {
            return new Movie(this);
        }
        public CookieManager Cookies
        {
            get
            {
                return MyCookies;
            }
        }

        /// <summary>
        /// Sum of LastTime + 1 over all scenes, counting frame 0. Example: scenes with LastTime 9
        /// and 19 give 10 + 20 = 30. An empty scene list gives 0.
        /// </summary>
        public int TotalFrames
        {
            get
            {
                int c = 0;
                for (int i = 0; i < MyScenes.Count; i++)
                {
                    c += MyScenes[i].LastTime + 1;
                }
                return c;
            }
        }
        /// <summary>
        /// The movie reports a fixed editor image ratio of 1.
        /// </summary>
        public double GetEditorImageRatio()
        {
            return 1;
        }
        /// <summary>
        /// Makes the scene state consistent after a bulk change. It picks the first scene, or
        /// creates and adds one when the list is empty, if there is no current scene. It then sets
        /// each scene's Chosen flag to match the current one, and points LocalChange's selected
        /// layer at layer 0 of the current scene.
        /// </summary>
        void CheckSceneExists()
        {
            if (MyCurrentScene == null)
            {
                if (MyScenes.Count > 0)
                {
                    MyCurrentScene = MyScenes[0];
                    // The first scene is marked Chosen here, and the loop below sets the same
                    // flags again for every scene.
                    MyScenes[0].Chosen = true;
                }
                else
                {
                    MyCurrentScene = new Scene(this);
                    MyScenes.Add(MyCurrentScene);
                }
            }
            for (int i = 0; i < MyScenes.Count; i++)
            {
                MyScenes[i].Chosen = (MyScenes[i] == MyCurrentScene);
            }
            if (MyCurrentScene.LayerCount > 0)
            {
                // Selects the first layer so the editor has a target right after a load or a
                // scene-list swap. A scene with no layers leaves the selection null.
                LocalChange.Get(this).SelectedLayer = MyCurrentScene[0];
            }
            else
            {
                LocalChange.Get(this).SelectedLayer = null;
            }

            for (int i = 0; i < MyScenes.Count; i++)
            {
                MyScenes[i].Chosen = (MyScenes[i] == CurrentScene);
            }
        }
        /// <summary>
        /// Searches scenes, then layers, then sprites in index order and returns the first sprite
        /// whose ScriptId equals NewId. It returns null when there is no match, including when
        /// NewId matches nothing because the list is empty.
        /// </summary>
        public Sprite FindScriptId(string NewId)
        {
            for (int i = 0; i < SceneCount; i++)
            {
                for (int j = 0; j < MyScenes[i].LayerCount; j++)
                {
                    for (int k = 0; k < MyScenes[i][j].Count; k++)
                    {
                        if (MyScenes[i][j][k].ScriptId == NewId)
                        {
                            return MyScenes[i][j][k];
                        }
                    }
                }
            }
            return null;
        }
        public Scene CurrentScene
        {
            get
            {
                return MyCurrentScene;
            }
        }

        /// <summary>
        /// Raised by MyLibrary_OnDelete with the movie as sender and the string the library
        /// reported.
        /// </summary>
        public event VObjectString OnDeleteItem;

        /// <summary>
        /// Always null at movie level; assignments are discarded.
        /// </summary>
        public object ParentItem
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Renames go to every scene first, then to the movie's own image references through
        /// Rename, so both old-name lookups see the new name.
        /// </summary>
        void MyLibrary_OnRename(string Value1, string Value2)
        {
            for (int i = 0; i < MyScenes.Count; i++)
            {
                MyScenes[i].Rename(Value1, Value2);
            }
            Rename(Value1, Value2);
        }
        /// <summary>
        /// Forwards the library's delete notice. The null check avoids raising the event when no
        /// subscriber is attached.
        /// </summary>
        void MyLibrary_OnDelete(string Value1)
        {
            if (OnDeleteItem != null)
            {
                OnDeleteItem(this, Value1);
            }
        }
        /// <summary>
        /// Resets to a new-movie state: no filename, empty library, a single fresh scene that is
        /// current, and no selected frame. Unlike Load, it also resets the grid and guide settings
        /// and sets the grid size to 10. It does not clear cookies or touch the library event
        /// handlers.
        /// </summary>
        public void Clear()
        {
            MyFilename = null;
            MyLibrary.Clear();
            MyScenes.Clear();
            MyWidth = 600;
            MyHeight = 400;
            MyScale = MovieScale.Fit;
            MyBackgroundImageScale = BackImageScale.Stretch;
            MyCustomCursor = null;
            MyLoader = new Loader();
            MyBackColor = HCColors.White;
            MyAmbientColor = HCColors.White;
            MyClip = true;
            MyAllowGestures = Gestures.GestureBlockZoom;
            MyDisableMenu = false;
            MyAutoPlay = true;
            MyLoop = true;
            MySpeed = 1;
            MyTrace = true;
            MyShowGrid = false;
            MySnapToGrid = false;
            MyGridColor = IconColors.LightBlue;
            MyShowGuide = true;
            MySnapToGuide = true;
            MyLockGuide = false;
            MyGuideColor = IconColors.DarkGreen;
            MyLockRatio = true;
            MyTransparentBackground = false;
            MyGridSize = 10;
            MyDescription = null;
            MyGoogleAnalytics = null;
            MyWebsite = null;
            MyAppId = null;
            MyEMail = null;
            MyBackgroundImage = null;
            MyAuthor = SoftwareSettings.Author;
            MyTitle = null;
            MyOutputFolder = null;
            MyIcon = null;
            MyDoNotCache = false;
            MyUseRelease = false;
            MyOnClick = new Script();
            MyOnRelease = new Script();
            MyOnMove = new Script();
            MyOnOver = new Script();
            MyOnOut = new Script();
            MyOnStart = new Script();
            MyOnEnd = new Script();
            MyOnUpdate = new Script();
            MyGeneral = new Script();
            MyOnKeyPress = new Script();
            MyOnKeyRelease = new Script();
            MyNoScript =  new HTMLSource();
            MyHeader =  new HTMLSource();
            MyBody = new HTMLSource();
            MyCursor = MovieCursors.CursorArrow;
            MyCurrentScene = new Scene(this);
            // The fresh scene is both current and the only entry in MyScenes, so the scene list is
            // never left empty after Clear.
            MyScenes.Add(MyCurrentScene);
            // Clearing SelectedFrame keeps the editor from holding a frame that belonged to a
            // discarded scene.
            LocalChange.Get(this).SelectedFrame = null;
        }
        public string Filename
        {
            get
            {
                return MyFilename;
            }
            set
            {
                MyFilename = value;
            }
        }
        /// <summary>
        /// Returns playback to time 0 in the current scene; the scene itself is not changed.
        /// </summary>
        public void Reset()
        {
            MoveToTime(0);
        }
        /// <summary>
        /// Advances to the scene after the current one and wraps to the first after the last.
        /// Example: with three scenes and index 2 current, N becomes 3, which is not below 3, so N
        /// wraps to 0. If the current scene is not found, N goes from -1 to 0. At least one scene
        /// must exist.
        /// </summary>
        public void NextScene()
        {
            int N = -1;
            for (int i = 0; i < MyScenes.Count; i++)
            {
                if (MyScenes[i] == MyCurrentScene)
                {
                    N = i;
                    break;
                }
            }
            N++;
            if (N >= MyScenes.Count)
            {
                N = 0;
            }
            MyCurrentScene = MyScenes[N];
        }
        /// <summary>
        /// The time lives in the per-movie LocalChange state. The assignment is skipped when the
        /// time is already equal.
        /// </summary>
        public void MoveToTime(int NewTime)
        {
            if (LocalChange.Get(this).Time != NewTime)
            {
                LocalChange.Get(this).Time = NewTime;
            }
        }
        /// <summary>
        /// Only swaps the reference. There is no change notification, and no check that NewScene
        /// belongs to this movie.
        /// </summary>
        public void MoveToScene(Scene NewScene)
        {
            if (MyCurrentScene != NewScene)
            {
                MyCurrentScene = NewScene;
            }
        }
        /// <summary>
        /// Scene first, then time, so the new time is set while the new scene is already current.
        /// </summary>
        public void MoveToTime(int NewTime, Scene NewScene)
        {
            if (MyCurrentScene != NewScene)
            {
                MyCurrentScene = NewScene;
            }
            if (LocalChange.Get(this).Time != NewTime)
            {
                LocalChange.Get(this).Time = NewTime;
            }
        }
        /// <summary>
        /// Hit-testing order: a selected frame that is not a script gets the first chance, through
        /// its parent, to report a grab handle. Any result other than GrabType.None wins. Otherwise
        /// the current scene performs its normal hit test and also receives CurrentFrame.
        /// </summary>
        public GrabDetails OnMouseMove(bool Edit, ITimelineFrame CurrentFrame, Library Lib, int X, int Y)
        {
            if (CurrentFrame != null && !CurrentFrame.IsScript)
            {
                GrabDetails G = CurrentFrame.Parent.OnMouseMove(this, Lib, Edit, X, Y);
                if (G != null && G.Type != GrabType.None)
                {
                    return G;
                }
            }
            return MyCurrentScene.OnMouseMove(this, Lib, Edit, CurrentFrame, X, Y);
        }

        /// <summary>
        /// Zoom is stored per scene. With no current scene the getter reports 100 and the setter
        /// does nothing.
        /// </summary>
        public int Zoom
        {
            get
            {
                if (MyCurrentScene == null)
                {
                    return 100;
                }
                return MyCurrentScene.Zoom;
            }
            set
            {
                if (MyCurrentScene != null)
                {
                    MyCurrentScene.Zoom = value;
                }
            }
        }
        /// <summary>
        /// ZoomX and ZoomY fall back to 50 when there is no current scene, and are otherwise
        /// forwarded to it.
        /// </summary>
        public double ZoomX
        {
            get
            {
                if (MyCurrentScene == null)
                {
                    return 50;
                }
                return MyCurrentScene.ZoomX;
            }
            set
            {
                if (MyCurrentScene != null)
                {
                    MyCurrentScene.ZoomX = value;
                }
            }
        }
        public double ZoomY
        {
            get
            {
                if (MyCurrentScene == null)
                {
                    return 50;
                }
                return MyCurrentScene.ZoomY;
            }
            set
            {
                if (MyCurrentScene != null)
                {
                    MyCurrentScene.ZoomY = value;
                }
            }
        }

        /// <summary>
        /// Plain assignment with no clamping and no GlobalChange notification. Only Load limits the
        /// value to 1..100, and Render uses at least 10.
        /// </summary>
        public int GridSize
        {
            get
            {
                return MyGridSize;
            }
            set
            {
                MyGridSize = value;
            }
        }
        /// <summary>
        /// The grid and guide properties below are editor-only state. Their setters assign without
        /// raising GlobalChange, unlike the Editable properties further down.
        /// </summary>
        public bool ShowGrid
        {
            get
            {
                return MyShowGrid;
            }
            set
            {
                MyShowGrid = value;
            }
        }
        public bool SnapToGrid
        {
            get
            {
                return MySnapToGrid;
            }
            set
            {
                MySnapToGrid = value;
            }
        }

        public HCColor GridColor
        {
            get
            {
                return MyGridColor;
            }
            set
            {
                MyGridColor = value;
            }
        }
        public bool ShowGuide
        {
            get
            {
                return MyShowGuide;
            }
            set
            {
                MyShowGuide = value;
            }
        }
        public bool SnapToGuide
        {
            get
            {
                return MySnapToGuide;
            }
            set
            {
                MySnapToGuide = value;
            }
        }
        public bool LockGuide
        {
            get
            {
                return MyLockGuide;
            }
            set
            {
                MyLockGuide = value;
            }
        }
        public HCColor GuideColor
        {
            get
            {
                return MyGuideColor;
            }
            set
            {
                MyGuideColor = value;
            }
        }
        public bool LockRatio
        {
            get
            {
                return MyLockRatio;
            }
            set
            {
                MyLockRatio = value;
            }
        }
        /// <summary>
        /// Replaces the field only. The rename and delete handlers stay on whichever library
        /// instance they were attached to.
        /// </summary>
        public Library Library
        {
            get
            {
                return MyLibrary;
            }
            set
            {
                MyLibrary = value;
            }
        }
        /// <summary>
        /// The Editable properties share one pattern: the setter assigns only when the value
        /// changes and then reports the property name to GlobalChange. Help keys starting with "~"
        /// name localized text.
        /// </summary>
        [Editable(Help = "~ScaleHelp")]
        public MovieScale Scale
        {
            get
            {
                return MyScale;
            }
            set
            {
                if (MyScale != value)
                {
                    MyScale = value;
                    GlobalChange.ChangeValue(this, "Scale");
                }
            }
        }
        /// <summary>
        /// Render ignores this colour when TransparentBackground is set and paints a plaid hatch
        /// instead; the Requires entry ties the two together.
        /// </summary>
        [Editable(Requires = new string[] { "!TransparentBackground" }, Help = "~BackColorHelp")]
        public HCColor BackColor
        {
            get
            {
                return MyBackColor;
            }
            set
            {
                if (MyBackColor != value)
                {
                    MyBackColor = value;
                    GlobalChange.ChangeValue(this, "BackColor");
                }
            }
        }
        /// <summary>
        /// Gated on IsPro. When transparency is not allowed, Render substitutes a white and
        /// dark-gray plaid for BackColor.
        /// </summary>
        [Editable(Help = "~TransparentBackgroundHelp", Requires = new string[] { "IsPro" })]
        public bool TransparentBackground
        {
            get
            {
                return MyTransparentBackground;
            }
            set
            {
                if (MyTransparentBackground != value)
                {
                    MyTransparentBackground = value;
                    GlobalChange.ChangeValue(this, "TransparentBackground");
                }
            }
        }
        /// <summary>
        /// Library item name. Render draws it only when the library entry is a BitmapItem, and
        /// Rename updates it when that item is renamed.
        /// </summary>
        [Editable(Choice = new string[] { "#LibraryImage" }, Help = "~BackgroundImageHelp")]
        public string BackgroundImage
        {
            get
            {
                return MyBackgroundImage;
            }
            set
            {
                if (MyBackgroundImage != value)
                {
                    MyBackgroundImage = value;
                    GlobalChange.ChangeValue(this, "BackgroundImage");
                }
            }
        }
        [Editable(Help = "~BackgroundImageScaleHelp")]
        public BackImageScale BackgroundImageScale
        {
            get
            {
                return MyBackgroundImageScale;
            }
            set
            {
                if (MyBackgroundImageScale != value)
                {
                    MyBackgroundImageScale = value;
                    GlobalChange.ChangeValue(this, "BackgroundImageScale");
                }
            }
        }
        /// <summary>
        /// Divisor in GetZoom. Render returns before drawing anything when Width or Height is zero
        /// or negative.
        /// </summary>
        [Editable(Help = "~WidthHelp")]
        public int Width
        {
            get
            {
                return MyWidth;
            }
            set
            {
                if (MyWidth != value)
                {
                    MyWidth = value;
                    GlobalChange.ChangeValue(this, "Width");
                }
            }
        }
        [Editable(Help = "~HeightHelp")]
        public int Height
        {
            get
            {
                return MyHeight;
            }
            set
            {
                if (MyHeight != value)
                {
                    MyHeight = value;
                    GlobalChange.ChangeValue(this, "Height");
                }
            }
        }
        [Editable(Help = "~AllowGesturesHelp")]
        public Gestures AllowGestures
        {
            get
            {
                return MyAllowGestures;
            }
            set
            {
                if (MyAllowGestures != value)
                {
                    MyAllowGestures = value;
                    GlobalChange.ChangeValue(this, "AllowGestures");
                }
            }
        }
        [Editable(Help = "~DisableMenuHelp", Requires = new string[] { "IsPro" })]
        public bool DisableMenu
        {
            get
            {
                return MyDisableMenu;
            }
            set
            {
                if (MyDisableMenu != value)
                {
                    MyDisableMenu = value;
                    GlobalChange.ChangeValue(this, "DisableMenu");
                }
            }
        }
        [Editable(Help = "~ClipHelp")]
        public bool Clip
        {
            get
            {
                return MyClip;
            }
            set
            {
                if (MyClip != value)
                {
                    MyClip = value;
                    GlobalChange.ChangeValue(this, "Clip");
                }
            }
        }
        [Editable(Help = "~LoopHelp")]
        public bool Loop
        {
            get
            {
                return MyLoop;
            }
            set
            {
                if (MyLoop != value)
                {
                    MyLoop = value;
                    GlobalChange.ChangeValue(this, "Loop");
                }
            }
        }
        /// <summary>
        /// Has no Editable attribute. ToXml writes the trace attribute only when this is false,
        /// because true is the default Load restores.
        /// </summary>
        public bool Trace
        {
            get
            {
                return MyTrace;
            }
            set
            {
                if (MyTrace != value)
                {
                    MyTrace = value;
                    GlobalChange.ChangeValue(this, "Trace");
                }
            }
        }
        [Editable(Help = "~AutoPlayHelp")]
        public bool AutoPlay
        {
            get
            {
                return MyAutoPlay;
            }
            set
            {
                if (MyAutoPlay != value)
                {
                    MyAutoPlay = value;
                    GlobalChange.ChangeValue(this, "AutoPlay");
                }
            }
        }
        /// <summary>
        /// Unlike the other setters, this one raises GlobalChange on every assignment, even when
        /// the value is unchanged. The Min and Max metadata are not enforced here.
        /// </summary>
        [Editable(Min = -100, Max = 100, Help = "~MovieSpeedHelp", Requires = new string[] { "IsPro" })]
        public double Speed
        {
            get
            {
                return MySpeed;
            }
            set
            {
                MySpeed = value;
                GlobalChange.ChangeValue(this, "Speed");
            }
        }
        [Editable(Help = "~GeneralHelp")]
        public Script General
        {
            get
            {
                return MyGeneral;
            }
            set
            {
                if (MyGeneral != value)
                {
                    MyGeneral = value;
                    GlobalChange.ChangeValue(this, "General");
                }
            }
        }
        [Editable(Help = "~OnStartHelp")]
        public Script OnStart
        {
            get
            {
                return MyOnStart;
            }
            set
            {
                if (MyOnStart != value)
                {
                    MyOnStart = value;
                    GlobalChange.ChangeValue(this, "OnStart");
                }
            }
        }
        /// <summary>
        /// The Variables entries list the names and types made available to this script, here the
        /// time and seconds elapsed.
        /// </summary>
        [Editable(Help = "~OnUpdateHelp", Variables = new string[] { "TimeChange:Number", "SecondsChange:Number" })]
        public Script OnUpdate
        {
            get
            {
                return MyOnUpdate;
            }
            set
            {
                if (MyOnUpdate != value)
                {
                    MyOnUpdate = value;
                    GlobalChange.ChangeValue(this, "OnUpdate");
                }
            }
        }
        /// <summary>
        /// Only offered when Loop is off, as the Requires entry "!Loop" states.
        /// </summary>
        [Editable(Requires = new string[] { "!Loop" }, Help = "~OnEndHelp")]
        public Script OnEnd
        {
            get
            {
                return MyOnEnd;
            }
            set
            {
                if (MyOnEnd != value)
                {
                    MyOnEnd = value;
                    GlobalChange.ChangeValue(this, "OnEnd");
                }
            }
        }
        [Editable(Help = "~OnClickHelp", Variables = new string[] { "X:Number", "Y:Number", "MouseButton:Number" })]
        public Script OnClick
        {
            get
            {
                return MyOnClick;
            }
            set
            {
                if (MyOnClick != value)
                {
                    MyOnClick = value;
                    GlobalChange.ChangeValue(this, "OnClick");
                }
            }
        }
        [Editable(Help = "~MovieUseReleaseHelp")]
        public bool UseRelease
        {
            get
            {
                return MyUseRelease;
            }
            set
            {
                if (MyUseRelease != value)
                {
                    MyUseRelease = value;
                    GlobalChange.ChangeValue(this, "UseRelease");
                }
            }
        }
        /// <summary>
        /// Only offered when UseRelease is set. ToXml still writes the script whenever it is
        /// non-empty.
        /// </summary>
        [Editable(Requires = new string[] { "UseRelease" }, Help = "~OnReleaseHelp", Variables = new string[] { "X:Number", "Y:Number", "MouseButton:Number" })]
        public Script OnRelease
        {
            get
            {
                return MyOnRelease;
            }
            set
            {
                if (MyOnRelease != value)
                {
                    MyOnRelease = value;
                    GlobalChange.ChangeValue(this, "OnRelease");
                }
            }
        }
        [Editable(Help = "~OnMoveHelp", Variables = new string[] { "X:Number", "Y:Number", "MouseButton:Number" })]
        public Script OnMove
        {
            get
            {
                return MyOnMove;
            }
            set
            {
                if (MyOnMove != value)
                {
                    MyOnMove = value;
                    GlobalChange.ChangeValue(this, "OnMove");
                }
            }
        }
        [Editable(Help = "~OnOverMovieHelp")]
        public Script OnOver
        {
            get
            {
                return MyOnOver;
            }
            set
            {
                if (MyOnOver != value)
                {
                    MyOnOver = value;
                    GlobalChange.ChangeValue(this, "OnOver");
                }
            }
        }
        [Editable(Help = "~OnOutMovieHelp")]
        public Script OnOut
        {
            get
            {
                return MyOnOut;
            }
            set
            {
                if (MyOnOut != value)
                {
                    MyOnOut = value;
                    GlobalChange.ChangeValue(this, "OnOut");
                }
            }
        }
        [Editable(Help = "~OnKeyPressHelp", Variables = new string[] { "Key:Number" })]
        public Script OnKeyPress
        {
            get
            {
                return MyOnKeyPress;
            }
            set
            {
                if (MyOnKeyPress != value)
                {
                    MyOnKeyPress = value;
                    GlobalChange.ChangeValue(this, "OnKeyPress");
                }
            }
        }
        [Editable(Help = "~OnKeyReleaseHelp", Variables = new string[] { "Key:Number" })]
        public Script OnKeyRelease
        {
            get
            {
                return MyOnKeyRelease;
            }
            set
            {
                if (MyOnKeyRelease != value)
                {
                    MyOnKeyRelease = value;
                    GlobalChange.ChangeValue(this, "OnKeyRelease");
                }
            }
        }
        [Editable(Help = "~NoScriptHelp", Requires = new string[] { "IsPro" })]
        public HTMLSource NoScript
        {
            get
            {
                return MyNoScript;
            }
            set
            {
                if (MyNoScript != value)
                {
                    MyNoScript = value;
                    GlobalChange.ChangeValue(this, "NoScript");
                }
            }
        }
        /// <summary>
        /// Custom marks this property for a dedicated editor. Its settings are saved as attributes
        /// of the Movie start tag through Loader.ToXml.
        /// </summary>
        [Editable(Custom = true, Icon = "Loader", Help = "~LoaderHelp", Requires = new string[] { "IsPro" })]
        public Loader Loader
        {
            get
            {
                return MyLoader;
            }
            set
            {
                if (MyLoader != value)
                {
                    MyLoader = value;
                    GlobalChange.ChangeValue(this, "Loader");
                }
            }
        }
        [Editable(Help = "~TitleHelp", Version = 2)]
        public string Title
        {
            get
            {
                return MyTitle;
            }
            set
            {
                if (MyTitle != value)
                {
                    MyTitle = value;
                    GlobalChange.ChangeValue(this, "Title");
                }
            }
        }
        /// <summary>
        /// Has no Editable attribute; it is saved and loaded like the other strings but not offered
        /// through the attribute metadata.
        /// </summary>
        public string OutputFolder
        {
            get
            {
                return MyOutputFolder;
            }
            set
            {
                if (MyOutputFolder != value)
                {
                    MyOutputFolder = value;
                    GlobalChange.ChangeValue(this, "OutputFolder");
                }
            }
        }
        [Editable(Choice = new string[] { "#LibraryImage" }, Help = "~IconHelp", Version = 3, Requires = new string[] { "IsPro" })]
        public string Icon
        {
            get
            {
                return MyIcon;
            }
            set
            {
                if (MyIcon != value)
                {
                    MyIcon = value;
                    GlobalChange.ChangeValue(this, "Icon");
                }
            }
        }

        /// <summary>
        /// Returns Keyboard.F5 as it stands. Every Editable property whose Requires list names
        /// "IsPro" depends on this value.
        /// </summary>
        public bool IsPro
        {
            get
            {
                return Keyboard.F5;
            }
        }

        [Editable(Help = "~CursorHelpDetails", Requires = new string[] { "IsPro" })]
        public MovieCursors Cursor
        {
            get
            {
                return MyCursor;
            }
            set
            {
                if (MyCursor != value)
                {
                    MyCursor = value;
                    GlobalChange.ChangeValue(this, "Cursor");
                }
            }
        }

        /// <summary>
        /// RequiresValue offers this property only while Cursor holds the CursorCustom value. The
        /// value is a library cursor name that Rename keeps in sync.
        /// </summary>
        [Editable(Choice = new string[] { "#LibraryCursor" }, Requires = new string[] { "IsPro" }, Help = "~CustomCursorHelp", RequiresValue = new string[] { "Cursor", "CursorCustom" })]
        public string CustomCursor
        {
            get
            {
                return MyCustomCursor;
            }
            set
            {
                if (MyCustomCursor != value)
                {
                    MyCustomCursor = value;
                    GlobalChange.ChangeValue(this, "CustomCursor");
                }
            }
        }

        [Editable(Help = "~DoNotCacheHelp", Version = 3, Requires = new string[] { "IsPro" })]
        public bool DoNotCache
        {
            get
            {
                return MyDoNotCache;
            }
            set
            {
                if (MyDoNotCache != value)
                {
                    MyDoNotCache = value;
                    GlobalChange.ChangeValue(this, "DoNotCache");
                }
            }
        }

        [Editable(Help = "~AmbientColorHelp", Requires = new string[] { "IsPro" })]
        public HCColor AmbientColor
        {
            get
            {
                return MyAmbientColor;
            }
            set
            {
                if (MyAmbientColor != value)
                {
                    MyAmbientColor = value;
                    GlobalChange.ChangeValue(this, "AmbientColor");
                }
            }
        }

        /// <summary>
        /// Besides the movie field, a changed author is written to SoftwareSettings and saved.
        /// Later new, cleared or loaded movies without an author attribute start from it.
        /// </summary>
        [Editable(Help = "~AuthorHelp", Requires = new string[] { "IsPro" })]
        public string Author
        {
            get
            {
                return MyAuthor;
            }
            set
            {
                if (MyAuthor != value)
                {
                    MyAuthor = value;
                    GlobalChange.ChangeValue(this, "Author");
                    SoftwareSettings.Author = value;
                    SoftwareSettings.Save();
                }
            }
        }
        [Editable(Help = "~DescriptionHelp", Requires = new string[] { "IsPro" })]
        public string Description
        {
            get
            {
                return MyDescription;
            }
            set
            {
                if (MyDescription != value)
                {
                    MyDescription = value;
                    GlobalChange.ChangeValue(this, "Description");
                }
            }
        }
        [Editable(Help = "~WebsiteHelp", Requires = new string[] { "IsPro" })]
        public string Website
        {
            get
            {
                return MyWebsite;
            }
            set
            {
                if (MyWebsite != value)
                {
                    MyWebsite = value;
                    GlobalChange.ChangeValue(this, "Website");
                }
            }
        }
        [Editable(Help = "~EMailHelp", Requires = new string[] { "IsPro" })]
        public string EMail
        {
            get
            {
                return MyEMail;
            }
            set
            {
                if (MyEMail != value)
                {
                    MyEMail = value;
                    GlobalChange.ChangeValue(this, "EMail");
                }
            }
        }
        [Editable(Help = "~AppIdHelp", Requires = new string[] { "IsPro" })]
        public string AppId
        {
            get
            {
                return MyAppId;
            }
            set
            {
                if (MyAppId != value)
                {
                    MyAppId = value;
                    GlobalChange.ChangeValue(this, "AppId");
                }
            }
        }

        [Editable(Help = "~HeaderHelp", Requires = new string[] { "IsPro" })]
        public HTMLSource Header
        {
            get
            {
                return MyHeader;
            }
            set
            {
                if (MyHeader != value)
                {
                    MyHeader = value;
                    GlobalChange.ChangeValue(this, "Header");
                }
            }
        }
        [Editable(Help = "~BodyHelp", Requires = new string[] { "IsPro" })]
        public HTMLSource Body
        {
            get
            {
                return MyBody;
            }
            set
            {
                if (MyBody != value)
                {
                    MyBody = value;
                    GlobalChange.ChangeValue(this, "Body");
                }
            }
        }
        [Editable(Help = "~GoogleAnalyticsHelp", Requires = new string[] { "IsPro" })]
        public string GoogleAnalytics
        {
            get
            {
                return MyGoogleAnalytics;
            }
            set
            {
                if (MyGoogleAnalytics != value)
                {
                    MyGoogleAnalytics = value;
                    GlobalChange.ChangeValue(this, "GoogleAnalytics");
                }
            }
        }

        /// <summary>
        /// Inserts at Index without changing the current scene, then reports "AddItem". Index must
        /// be between 0 and SceneCount inclusive.
        /// </summary>
        public void AddScene(int Index, Scene NewScene)
        {
            MyScenes.Insert(Index, NewScene);
            GlobalChange.ChangeValue(this, "AddItem");
        }
        /// <summary>
        /// Removes by reference and reports "RemoveItem" even when the scene was not in the list.
        /// </summary>
        public void RemoveScene(Scene NewScene)
        {
            MyScenes.Remove(NewScene);
            GlobalChange.ChangeValue(this, "RemoveItem");
        }
        /// <summary>
        /// The getter builds a new SceneList wrapper on each call. The setter replaces the whole
        /// list; the last scene whose Chosen flag is set becomes current, and CheckSceneExists
        /// resolves the case where none is.
        /// </summary>
        public SceneList SceneList
        {
            get
            {
                return new SceneList(this);
            }
            set
            {
                MyScenes.Clear();
                MyCurrentScene = null;
                for (int i = 0; i < value.Count; i++)
                {
                    MyScenes.Add(value[i]);
                    if (value[i].Chosen)
                    {
                        // Later Chosen scenes overwrite earlier ones, so with several flagged
                        // scenes the last wins.
                        MyCurrentScene = value[i];
                    }
                }
                CheckSceneExists();
                // Reported as "CurrentScene" because the replacement usually changes which scene
                // is shown.
                GlobalChange.ChangeValue(this, "CurrentScene");
            }
        }
        public int SceneCount
        {
            get
            {
                return MyScenes.Count;
            }
        }
        /// <summary>
        /// Read-only access by position; an out-of-range index throws from the underlying List.
        /// </summary>
        public Scene this[int Index]
        {
            get
            {
                return MyScenes[Index];
            }
        }
        /// <summary>
        /// Updates movie-level references from OldName to NewName: background image, custom cursor,
        /// icon and loader image. Matching is exact string equality, and scene contents are handled
        /// by each scene's own Rename.
        /// </summary>
        public void Rename(string OldName, string NewName)
        {
            if (MyBackgroundImage == OldName)
            {
                MyBackgroundImage = NewName;
            }
            if (MyCustomCursor == OldName)
            {
                MyCustomCursor = NewName;
            }
            if (MyIcon == OldName)
            {
                MyIcon = NewName;
            }
            if (MyLoader.LoaderImage == OldName)
            {
                MyLoader.LoaderImage = NewName;
            }
        }
        /// <summary>
        /// Writes the movie as a Movie element. Core settings always appear as attributes; optional
        /// ones appear only when they differ from the defaults Load restores, and strings pass
        /// through Tools.AttEncode. The library XML and each scene's XML follow as child content in
        /// list order.
        /// </summary>
        public string ToXml()
        {
            HCStringBuilder SB = new HCStringBuilder();
            // Booleans are written through bool.ToString as "True" or "False", which
            // Convert.ToBoolean reads back. Colours go through Tools.FromColor, matching
            // Tools.ToColor in Load. The version attribute carries the running Tools.Version for
            // Load's Build comparison.
            SB.Append("<Movie version=\"" + Tools.Version + "\" width=\"" + Width + "\" height=\"" + Height + "\" scale=\"" + Scale + "\" backgroundimagescale=\"" + BackgroundImageScale + "\" loop=\"" + Loop + "\" autoplay=\"" + AutoPlay + "\" clip=\"" + Clip + "\" backcolor=\"" + Tools.FromColor(BackColor) + "\" ambientcolor=\"" + Tools.FromColor(AmbientColor) + "\" showgrid=\"" + ShowGrid + "\" snaptogrid=\"" + SnapToGrid + "\" gridsize=\"" + GridSize + "\" gridcolor=\"" + Tools.FromColor(GridColor) + "\" showguide=\"" + ShowGuide + "\" snaptoguide=\"" + SnapToGuide + "\" lockguide=\"" + LockGuide + "\" guidecolor=\"" + Tools.FromColor(GuideColor) + "\" lockratio=\"" + LockRatio + "\"");
            if (!string.IsNullOrEmpty(BackgroundImage))
            {
                SB.Append(" backgroundimage=\"" + Tools.AttEncode(BackgroundImage) + "\"");
            }
            if (!string.IsNullOrEmpty(CustomCursor))
            {
                SB.Append(" customcursor=\"" + Tools.AttEncode(CustomCursor) + "\"");
            }
            // Omitted at the default GestureBlockZoom; otherwise written as the enum name, which
            // Load's case-insensitive parse accepts.
            if (AllowGestures != Gestures.GestureBlockZoom)
            {
                SB.Append(" allowgestures=\"" + AllowGestures + "\"");
            }
            if (DisableMenu)
            {
                SB.Append(" disablemenu=\"" + DisableMenu + "\"");
            }
            if (TransparentBackground)
            {
                SB.Append(" transparentbackground=\"" + TransparentBackground + "\"");
            }
            // Scripts and HTML snippets are written only when non-empty. A missing attribute loads
            // back as an empty Script or HTMLSource.
            if (!string.IsNullOrEmpty(OnClick))
            {
                SB.Append(" onclick=\"" + Tools.AttEncode(OnClick) + "\"");
            }
            if (!string.IsNullOrEmpty(OnMove))
            {
                SB.Append(" onmove=\"" + Tools.AttEncode(OnMove) + "\"");
            }
            if (!string.IsNullOrEmpty(OnOver))
            {
                SB.Append(" onover=\"" + Tools.AttEncode(OnOver) + "\"");
            }
            if (!string.IsNullOrEmpty(OnOut))
            {
                SB.Append(" onout=\"" + Tools.AttEncode(OnOut) + "\"");
            }
            if (UseRelease)
            {
                SB.Append(" userelease=\"" + MyUseRelease + "\"");
            }
            if (!string.IsNullOrEmpty(OnRelease))
            {
                SB.Append(" onrelease=\"" + Tools.AttEncode(OnRelease) + "\"");
            }
            if (!string.IsNullOrEmpty(General))
            {
                SB.Append(" general=\"" + Tools.AttEncode(General) + "\"");
            }
            if (!string.IsNullOrEmpty(OnStart))
            {
                SB.Append(" onstart=\"" + Tools.AttEncode(OnStart) + "\"");
            }
            if (!string.IsNullOrEmpty(OnUpdate))
            {
                SB.Append(" onupdate=\"" + Tools.AttEncode(OnUpdate) + "\"");
            }
            if (!string.IsNullOrEmpty(OnEnd))
            {
                SB.Append(" onend=\"" + Tools.AttEncode(OnEnd) + "\"");
            }
            if (!string.IsNullOrEmpty(OnKeyPress))
            {
                SB.Append(" onkeypress=\"" + Tools.AttEncode(OnKeyPress) + "\"");
            }
            if (!string.IsNullOrEmpty(OnKeyRelease))
            {
                SB.Append(" onkeyrelease=\"" + Tools.AttEncode(OnKeyRelease) + "\"");
            }

            if (!string.IsNullOrEmpty(NoScript))
            {
                SB.Append(" noscript=\"" + Tools.AttEncode(NoScript) + "\"");
            }
            if (!string.IsNullOrEmpty(Header))
            {
                SB.Append(" header=\"" + Tools.AttEncode(Header) + "\"");
            }
            if (!string.IsNullOrEmpty(Body))
            {
                SB.Append(" body=\"" + Tools.AttEncode(Body) + "\"");
            }

            // Only false is written, because Load restores true as the default.
            if (!Trace)
            {
                SB.Append(" trace=\"" + Trace + "\"");
            }
            // Inserted before the start tag is closed, so Loader.ToXml must produce attribute
            // text. Load hands the same root node to new Loader(xLoad) to read it back.
            SB.Append(MyLoader.ToXml());

            if (!string.IsNullOrEmpty(Title))
            {
                SB.Append(" title=\"" + Tools.AttEncode(Title) + "\"");
            }
            if (!string.IsNullOrEmpty(OutputFolder))
            {
                SB.Append(" outputfolder=\"" + Tools.AttEncode(OutputFolder) + "\"");
            }
            if (!string.IsNullOrEmpty(Icon))
            {
                SB.Append(" icon=\"" + Tools.AttEncode(Icon) + "\"");
            }
            if (DoNotCache)
            {
                SB.Append(" donotcache=\"" + DoNotCache + "\"");
            }
            if (!string.IsNullOrEmpty(Author))
            {
                SB.Append(" author=\"" + Tools.AttEncode(Author) + "\"");
            }
            if (!string.IsNullOrEmpty(Description))
            {
                SB.Append(" description=\"" + Tools.AttEncode(Description) + "\"");
            }
            if (!string.IsNullOrEmpty(Website))
            {
                SB.Append(" website=\"" + Tools.AttEncode(Website) + "\"");
            }
            if (!string.IsNullOrEmpty(AppId))
            {
                SB.Append(" appid=\"" + Tools.AttEncode(AppId) + "\"");
            }
            if (!string.IsNullOrEmpty(EMail))
            {
                SB.Append(" email=\"" + Tools.AttEncode(EMail) + "\"");
            }
            if (!string.IsNullOrEmpty(GoogleAnalytics))
            {
                SB.Append(" googleanalytics=\"" + Tools.AttEncode(GoogleAnalytics) + "\"");
            }
            // Written as the enum name only when it is not CursorArrow. Load's cursor parse is
            // case-sensitive, so the name must round-trip exactly.
            if (MyCursor != MovieCursors.CursorArrow)
            {
                SB.Append(" cursor=\"" + MyCursor + "\"");
            }
            if (Speed != 1)
            {
                SB.Append(" speed=\"" + Speed + "\"");
            }
            // Closes the start tag; library and scenes follow, so Load's child loop sees them as
            // root children.
            SB.Append(" >\r\n");
            SB.Append(MyLibrary.ToXml());
            for (int i = 0; i < MyScenes.Count; i++)
            {
                SB.Append(MyScenes[i].ToXml());
            }
            SB.Append("</Movie>\r\n");
            return SB.ToString();
        }
        /// <summary>
        /// Computes the stage's top-left corner (BLeft, BTop) and the X and Y scale factors inside
        /// Bounds. Editing always fits and centres the stage. Playback follows Scale: Fit variants
        /// keep the aspect ratio using the smaller ratio, Fill variants using the larger,
        /// Stretch-like modes scale each axis on its own, and unscaled modes only position the
        /// stage.
        /// </summary>
        public void GetZoom(HCRectangle Bounds, bool Edit, ref int BLeft, ref int BTop, ref double ZoomX, ref double ZoomY)
        {
            ZoomX = 1;
            ZoomY = 1;
            // Defaults for any Scale value that no case matches: zoom 1 with the stage at Bounds'
            // top-left corner.
            BLeft = Bounds.Left;
            BTop = Bounds.Top;
            if (Edit)
            {
                // Example: Bounds of 800×400 with a 600×400 stage gives ZoomX 1.333 and ZoomY 1.
                // The smaller value, 1, is used for both, and BLeft = Left + (800 − 600) / 2 =
                // Left + 100, while BTop = Top.
                ZoomX = Bounds.Width / (Width * 1.0);
                ZoomY = Bounds.Height / (Height * 1.0);
                if (ZoomX < ZoomY)
                {
                    ZoomY = ZoomX;
                }
                else
                {
                    ZoomX = ZoomY;
                }
                BLeft = Bounds.Left + (int)((Bounds.Width - ZoomX * Width) / 2);
                BTop = Bounds.Top + (int)((Bounds.Height - ZoomY * Height) / 2);
            }
            else
            {
                switch (MyScale)
                {
                    case MovieScale.Center:
                        // No scaling. Half the spare space goes on each side; when the stage is
                        // larger the offset is negative. Example: Bounds width 500 with Width 600
                        // gives BLeft = Left − 50.
                        BLeft = Bounds.Left + (Bounds.Width - Width) / 2;
                        BTop = Bounds.Top + (Bounds.Height - Height) / 2;
                        break;

                    case MovieScale.Fit:
                        // Same arithmetic as the editing path: the whole stage is visible and
                        // centred, with bars on the unused axis.
                        ZoomX = Bounds.Width / (Width * 1.0);
                        ZoomY = Bounds.Height / (Height * 1.0);
                        if (ZoomX < ZoomY)
                        {
                            ZoomY = ZoomX;
                        }
                        else
                        {
                            ZoomX = ZoomY;
                        }
                        BLeft = Bounds.Left + (int)((Bounds.Width - ZoomX * Width) / 2);
                        BTop = Bounds.Top + (int)((Bounds.Height - ZoomY * Height) / 2);
                        break;

                    case MovieScale.Fill:
                        // Takes the larger ratio so the stage covers Bounds and overflows one
                        // axis. Example: 800×400 with 600×400 gives zoom 1.333 on both axes. BTop
                        // = Top + (int)((400 − 533.3) / 2) = Top − 66, truncated toward zero.
                        ZoomX = Bounds.Width / (Width * 1.0);
                        ZoomY = Bounds.Height / (Height * 1.0);
                        if (ZoomX > ZoomY)
                        {
                            ZoomY = ZoomX;
                        }
                        else
                        {
                            ZoomX = ZoomY;
                        }
                        BLeft = Bounds.Left + (int)((Bounds.Width - ZoomX * Width) / 2);
                        BTop = Bounds.Top + (int)((Bounds.Height - ZoomY * Height) / 2);
                        break;

                    case MovieScale.Stretch:
                    case MovieScale.HorizontalDocument:
                    case MovieScale.VerticalDocument:
                        // Each axis gets its own ratio, so the aspect ratio is not kept, and the
                        // origin stays at Bounds' top-left. Example: 800×400 over 600×400 gives
                        // 1.333 horizontally and 1 vertically.
                        ZoomX = Bounds.Width / (Width * 1.0);
                        ZoomY = Bounds.Height / (Height * 1.0);
                        break;

                    case MovieScale.FitTopLeft:
                        // The Fit variants that follow share Fit's zoom and differ only in the
                        // anchor. Left or Top place the stage flush with that edge, Right or
                        // Bottom subtract the full spare space, and centre positions subtract half
                        // of it.
                        ZoomX = Bounds.Width / (Width * 1.0);
                        ZoomY = Bounds.Height / (Height * 1.0);
                        if (ZoomX < ZoomY)
                        {
                            ZoomY = ZoomX;
                        }
                        else
                        {
                            ZoomX = ZoomY;
                        }
                        BLeft = Bounds.Left;
                        BTop = Bounds.Top;
                        break;

                    case MovieScale.FitTop:
                        ZoomX = Bounds.Width / (Width * 1.0);
                        ZoomY = Bounds.Height / (Height * 1.0);
                        if (ZoomX < ZoomY)
                        {
                            ZoomY = ZoomX;
                        }
                        else
                        {
                            ZoomX = ZoomY;
                        }
                        BLeft = Bounds.Left + (int)((Bounds.Width - ZoomX * Width) / 2);
                        BTop = Bounds.Top;
                        break;

                    case MovieScale.FitTopRight:
                        ZoomX = Bounds.Width / (Width * 1.0);
                        ZoomY = Bounds.Height / (Height * 1.0);
                        if (ZoomX < ZoomY)
                        {
                            ZoomY = ZoomX;
                        }
                        else
                        {
                            ZoomX = ZoomY;
                        }
                        // Flush right: the whole spare width goes to the left. Example: Bounds
                        // width 800 with a scaled stage width of 600 gives BLeft = Left + 200.
                        BLeft = Bounds.Left + (int)((Bounds.Width - ZoomX * Width));
                        BTop = Bounds.Top;
                        break;

                    case MovieScale.FitRight:
                        ZoomX = Bounds.Width / (Width * 1.0);
                        ZoomY = Bounds.Height / (Height * 1.0);
                        if (ZoomX < ZoomY)
                        {
                            ZoomY = ZoomX;
                        }
                        else
                        {
                            ZoomX = ZoomY;
                        }
                        BLeft = Bounds.Left + (int)((Bounds.Width - ZoomX * Width));
                        BTop = Bounds.Top + (int)((Bounds.Height - ZoomY * Height) / 2);
                        break;

                    case MovieScale.FitBottomRight:
                        ZoomX = Bounds.Width / (Width * 1.0);
                        ZoomY = Bounds.Height / (Height * 1.0);
                        if (ZoomX < ZoomY)
                        {
                            ZoomY = ZoomX;
                        }
                        else
                        {
                            ZoomX = ZoomY;
                        }
                        BLeft = Bounds.Left + (int)((Bounds.Width - ZoomX * Width));
                        BTop = Bounds.Top + (int)((Bounds.Height - ZoomY * Height));
                        break;

                    case MovieScale.FitBottom:
                        ZoomX = Bounds.Width / (Width * 1.0);
                        ZoomY = Bounds.Height / (Height * 1.0);
                        if (ZoomX < ZoomY)
                        {
                            ZoomY = ZoomX;
                        }
                        else
                        {
                            ZoomX = ZoomY;
                        }
                        BLeft = Bounds.Left + (int)((Bounds.Width - ZoomX * Width) / 2);
                        BTop = Bounds.Top + (int)(Bounds.Height - ZoomY * Height);
                        break;

                    case MovieScale.FitBottomLeft:
                        ZoomX = Bounds.Width / (Width * 1.0);
                        ZoomY = Bounds.Height / (Height * 1.0);
                        if (ZoomX < ZoomY)
                        {
                            ZoomY = ZoomX;
                        }
                        else
                        {
                            ZoomX = ZoomY;
                        }
                        BLeft = Bounds.Left;
                        BTop = Bounds.Top + (int)(Bounds.Height - ZoomY * Height);
                        break;

                    case MovieScale.FitLeft:
                        ZoomX = Bounds.Width / (Width * 1.0);
                        ZoomY = Bounds.Height / (Height * 1.0);
                        if (ZoomX < ZoomY)
                        {
                            ZoomY = ZoomX;
                        }
                        else
                        {
                            ZoomX = ZoomY;
                        }
                        BLeft = Bounds.Left;
                        BTop = Bounds.Top + (int)((Bounds.Height - ZoomY * Height) / 2);
                        break;

                    case MovieScale.TopLeft:
                        // The unscaled anchored modes keep zoom 1 and only move the stage. Right
                        // and Bottom anchors subtract the full difference, and centre anchors
                        // subtract half. Example for TopRight: Bounds width 800 with Width 600
                        // gives BLeft = Left + 200.
                        BLeft = Bounds.Left;
                        BTop = Bounds.Top;
                        break;

                    case MovieScale.Top:
                        BLeft = Bounds.Left + (Bounds.Width - Width) / 2;
                        BTop = Bounds.Top;
                        break;

                    case MovieScale.TopRight:
                        BLeft = Bounds.Left + (Bounds.Width - Width);
                        BTop = Bounds.Top;
                        break;

                    case MovieScale.Right:
                        BLeft = Bounds.Left + (Bounds.Width - Width);
                        BTop = Bounds.Top + (Bounds.Height - Height) / 2;
                        break;

                    case MovieScale.BottomRight:
                        BLeft = Bounds.Left + (Bounds.Width - Width);
                        BTop = Bounds.Top + (Bounds.Height - Height);
                        break;

                    case MovieScale.Bottom:
                        BLeft = Bounds.Left + (Bounds.Width - Width) / 2;
                        BTop = Bounds.Top + (Bounds.Height - Height);
                        break;

                    case MovieScale.BottomLeft:
                        BLeft = Bounds.Left;
                        BTop = Bounds.Top + (Bounds.Height - Height);
                        break;

                    case MovieScale.Left:
                        BLeft = Bounds.Left;
                        BTop = Bounds.Top + (Bounds.Height - Height) / 2;
                        break;

                    case MovieScale.FillTopLeft:
                        // The Fill variants use the larger ratio like Fill and anchor the overflow
                        // the same way the matching Fit variants do. For example, FillTopLeft
                        // keeps the top-left corner fixed and lets the stage run past the right or
                        // bottom edge.
                        ZoomX = Bounds.Width / (Width * 1.0);
                        ZoomY = Bounds.Height / (Height * 1.0);
                        if (ZoomX > ZoomY)
                        {
                            ZoomY = ZoomX;
                        }
                        else
                        {
                            ZoomX = ZoomY;
                        }
                        BLeft = Bounds.Left;
                        BTop = Bounds.Top;
                        break;

                    case MovieScale.FillTop:
                        ZoomX = Bounds.Width / (Width * 1.0);
                        ZoomY = Bounds.Height / (Height * 1.0);
                        if (ZoomX > ZoomY)
                        {
                            ZoomY = ZoomX;
                        }
                        else
                        {
                            ZoomX = ZoomY;
                        }
                        BLeft = Bounds.Left + (int)((Bounds.Width - ZoomX * Width) / 2);
                        BTop = Bounds.Top;
                        break;

                    case MovieScale.FillTopRight:
                        ZoomX = Bounds.Width / (Width * 1.0);
                        ZoomY = Bounds.Height / (Height * 1.0);
                        if (ZoomX > ZoomY)
                        {
                            ZoomY = ZoomX;
                        }
                        else
                        {
                            ZoomX = ZoomY;
                        }
                        BLeft = Bounds.Left + (int)((Bounds.Width - ZoomX * Width));
                        BTop = Bounds.Top;
                        break;

                    case MovieScale.FillRight:
                        ZoomX = Bounds.Width / (Width * 1.0);
                        ZoomY = Bounds.Height / (Height * 1.0);
                        if (ZoomX > ZoomY)
                        {
                            ZoomY = ZoomX;
                        }
                        else
                        {
                            ZoomX = ZoomY;
                        }
                        BLeft = Bounds.Left + (int)((Bounds.Width - ZoomX * Width));
                        BTop = Bounds.Top + (int)((Bounds.Height - ZoomY * Height) / 2);
                        break;

                    case MovieScale.FillBottomRight:
                        ZoomX = Bounds.Width / (Width * 1.0);
                        ZoomY = Bounds.Height / (Height * 1.0);
                        if (ZoomX > ZoomY)
                        {
                            ZoomY = ZoomX;
                        }
                        else
                        {
                            ZoomX = ZoomY;
                        }
                        BLeft = Bounds.Left + (int)((Bounds.Width - ZoomX * Width));
                        BTop = Bounds.Top + (int)((Bounds.Height - ZoomY * Height));
                        break;

                    case MovieScale.FillBottom:
                        ZoomX = Bounds.Width / (Width * 1.0);
                        ZoomY = Bounds.Height / (Height * 1.0);
                        if (ZoomX > ZoomY)
                        {
                            ZoomY = ZoomX;
                        }
                        else
                        {
                            ZoomX = ZoomY;
                        }
                        BLeft = Bounds.Left + (int)((Bounds.Width - ZoomX * Width) / 2);
                        BTop = Bounds.Top + (int)(Bounds.Height - ZoomY * Height);
                        break;

                    case MovieScale.FillBottomLeft:
                        ZoomX = Bounds.Width / (Width * 1.0);
                        ZoomY = Bounds.Height / (Height * 1.0);
                        if (ZoomX > ZoomY)
                        {
                            ZoomY = ZoomX;
                        }
                        else
                        {
                            ZoomX = ZoomY;
                        }
                        BLeft = Bounds.Left;
                        BTop = Bounds.Top + (int)(Bounds.Height - ZoomY * Height);
                        break;

                    case MovieScale.FillLeft:
                        ZoomX = Bounds.Width / (Width * 1.0);
                        ZoomY = Bounds.Height / (Height * 1.0);
                        if (ZoomX > ZoomY)
                        {
                            ZoomY = ZoomX;
                        }
                        else
                        {
                            ZoomX = ZoomY;
                        }
                        BLeft = Bounds.Left;
                        BTop = Bounds.Top + (int)((Bounds.Height - ZoomY * Height) / 2);
                        break;
                }
            }


        }
        /// <summary>
        /// Draws one frame of the current scene at Time into Bounds. The steps run in order: the
        /// background fill or image, then in edit mode the grid and drop shadow, then layer drawing
        /// inside a saved clip state, and after that control visibility, the edit-mode clip overlay
        /// and grab handles. Guides are drawn last, outside the clip.
        /// </summary>
        public void Render(HCGraphics Canvas, HCRectangle Bounds, double Time, Dictionary<Sprite, IControl> ControlItems, bool NewGrabbed, bool AllowTransparency, bool Edit, bool DrawBackground, SpriteBounds SBounds)
        {
            // Avoids division by zero in GetZoom and zero-sized stage rectangles.
            if (Width <= 0 || Height <= 0)
            {
                return;
            }
            double ZoomX = 1;
            double ZoomY = 1;
            int BLeft = Bounds.Left;
            int BTop = Bounds.Top;

            GetZoom(Bounds, Edit, ref BLeft, ref BTop, ref ZoomX, ref ZoomY);
            // Stage rectangle in target coordinates, with sizes truncated to whole pixels.
            // Example: 600×400 at zoom 1.333 becomes 800×533.
            HCRectangle BoundsRect = new HCRectangle(BLeft, BTop, (int)(Width * ZoomX), (int)(Height * ZoomY));
            
            // Skipped when the caller allows transparency. Otherwise TransparentBackground selects
            // a white and dark-gray plaid hatch and BackColor is used in every other case.
            if (!AllowTransparency)
            {
                HCBrush B = null;
                if (TransparentBackground)
                {
                    B = new HCBrush(HatchStyle.Plaid, HCColors.White, HCColors.DarkGray);
                }
                else
                {
                    B = new HCBrush(BackColor);
                }
                // Editing fills only the stage rectangle, while playback fills the whole of Bounds
                // so that areas outside a fitted stage also get the background.
                if (Edit)
                {
                    Canvas.FillFlatRectangle(B, BoundsRect);
                }
                else
                {
                    Canvas.FillFlatRectangle(B, Bounds);
                }
                B.Dispose();
            }
            if (!string.IsNullOrEmpty(BackgroundImage))
            {
                // Only bitmap library items are drawn as the background. Other item types under
                // that name are skipped without error.
                if (MyLibrary[BackgroundImage] is BitmapItem)
                {
                    HCImage I = (HCImage)MyLibrary[BackgroundImage].Value;
                    Art.DrawBackImageScale(Canvas, I, BoundsRect, Width, Height, Bounds, BackgroundImageScale, Edit);
                }
            }

            if (Edit)
            {
                if (ShowGrid)
                {
                    // Lines are at least 10 units apart in movie coordinates and scaled by the
                    // zoom. Every tenth line uses the pen adjusted by −80 from GridColor.
                    int G = Math.Max(10, GridSize);

                    HCPen P = new HCPen(GridColor);
                    HCPen LP = new HCPen(Art.Adjust(GridColor, -80));

                    for (int X = 0; X <= Width; X += G)
                    {
                        // Example: GridSize 20 and Width 600 draw 31 vertical lines at X = 0, 20,
                        // …, 600. X = 0, 200 and 400 give X / G of 0, 10 and 20, so those three
                        // use the adjusted pen.
                        if ((X / G) % 10 == 0)
                        {
                            Canvas.DrawLine(LP, BLeft + (int)(X * ZoomX), BTop, BLeft + (int)(X * ZoomX), BTop + (int)(Height * ZoomY));
                        }
                        else
                        {
                            Canvas.DrawLine(P, BLeft + (int)(X * ZoomX), BTop, BLeft + (int)(X * ZoomX), BTop + (int)(Height * ZoomY));
                        }
                    }
                    for (int Y = 0; Y <= Height; Y += G)
                    {
                        if ((Y / G) % 10 == 0)
                        {
                            Canvas.DrawLine(LP, BLeft, BTop + (int)(Y * ZoomY), BLeft + (int)(Width * ZoomX), BTop + (int)(Y * ZoomY));
                        }
                        else
                        {
                            Canvas.DrawLine(P, BLeft, BTop + (int)(Y * ZoomY), BLeft + (int)(Width * ZoomX), BTop + (int)(Y * ZoomY));
                        }
                    }
                    P.Dispose();
                    LP.Dispose();
                }
                // Two 2-pixel strips along the bottom and right edges of the stage, offset by 2,
                // which are filled with the shadow brush.
                HCPath SP = new HCPath();
                SP.AddRectangle(new HCRectangle(BoundsRect.Left + 2, BoundsRect.Bottom, BoundsRect.Width - 2,  2));
                SP.AddRectangle(new HCRectangle(BoundsRect.Right, BoundsRect.Top + 2, 2, BoundsRect.Height));
                Canvas.FillPath(ArtColors.ShadowBrush, SP);
            }


            // Paired with the RestoreState below. The playback clip to the stage therefore covers
            // layers, controls and grab handles but not the guides drawn afterwards.
            Canvas.SaveState();
            if (!Edit && Clip)
            {
                Canvas.ClipRectangle(BoundsRect, GraphicsClipTypes.Intersect);
            }

            bool HasObjects = false;
            if (MyCurrentScene != null)
            {
                // Carries the stage origin and zoom into each layer's drawing.
                SpriteBounds SB = new SpriteBounds(BLeft, BTop, 0, 100, ZoomX, ZoomY, ZoomY);

                // Runs from the highest index down to 0, so layer 0 is painted last and ends up on
                // top.
                for (int i = MyCurrentScene.LayerCount - 1; i >= 0; i--)
                {
                    // Each layer sets HasObjects when it holds items that need the second
                    // RenderObjects pass with ControlItems.
                    MyCurrentScene[i].Render(Canvas, Bounds, Time, Library, SB, ref HasObjects, Edit);
                }

                if (HasObjects)
                {
                    for (int i = MyCurrentScene.LayerCount - 1; i >= 0; i--)
                    {
                        MyCurrentScene[i].RenderObjects(Canvas, Bounds, Time, Library, SB, ControlItems, Edit);
                    }
                }

                // remove any controls in the wrong scene
                if (ControlItems != null && ControlItems.Count > 0 && OldScene != MyCurrentScene)
                {
                    // OldScene is updated first so that this hiding pass runs once per scene
                    // change rather than on every frame. Controls whose sprite's grandparent is
                    // not the current scene are made invisible; visible ones are only touched when
                    // they need hiding.
                    OldScene = MyCurrentScene;
                    foreach (KeyValuePair<Sprite, IControl> Item in ControlItems)
                    {
                        if (Item.Key.Parent.Parent != MyCurrentScene)
                        {
                            if (Item.Value.Visible)
                            {
                                Item.Value.Visible = false;
                            }
                        }
                    }
                }
                else if (!HasObjects && ControlItems != null && ControlItems.Count > 0 )
                {
                    // When the current scene produced no objects this frame, its own controls are
                    // hidden as well.
                    foreach (KeyValuePair<Sprite, IControl> Item in ControlItems)
                    {
                        if (Item.Key.Parent.Parent == MyCurrentScene)
                        {
                            if (Item.Value.Visible)
                            {
                                Item.Value.Visible = false;
                            }
                        }
                    }
                }

            }
            if (Clip)
            {
                if (Edit)
                {
                    // In edit mode with Clip set, a path of a 20000-unit square centred on the
                    // origin plus Bounds is filled with the GUI adjust brush.
                    HCPath P = new HCPath();
                    P.AddRectangle(new HCRectangle(-10000, -10000, 20000, 20000));
                    P.AddRectangle(Bounds);
                    Canvas.FillPath(ArtColors.CurrentGUI.GetAdjustBrush(255), P);
                }
            }
            // Edit-mode selection feedback. The primary selected frame gets full grab handles, and
            // the other selected frames get secondary handles. Script frames, frames hidden by
            // flag, and frames not visible at Time are skipped.
            if (Edit && LocalChange.Get(this).SelectedFrame != null)
            {
                ITimelineFrame Fram = LocalChange.Get(this).SelectedFrame;
                if (!Fram.IsScript && Fram.IsVisibleAt(Time) && !Fram.Hidden)
                {
                    Fram.Parent.RenderGrab(this, Canvas, NewGrabbed);
                }
                ITimelineFrame[] Frams = LocalChange.Get(this).GetSelectedFrames(false);
                for (int i = 0; i < Frams.Length; i++)
                {
                    if (!Frams[i].IsScript && Frams[i].IsVisibleAt(Time) && !Frams[i].Hidden)
                    {
                        Frams[i].Parent.RenderOtherGrab(Canvas, NewGrabbed);
                    }
                }
            }
            Canvas.RestoreState();
            // Guides are drawn after RestoreState, so the playback clip never applies to them.
            // Vertical guides span from 0 to H and horizontal ones from 0 to W.
            if (Edit && ShowGuide && MyCurrentScene != null)
            {
                // Right + Left rather than a width. Example: Left 10 and Right 810 give W = 820,
                // so horizontal guides run from x 0 to 820.
                int W = Bounds.Right + Bounds.Left;
                int H = Bounds.Bottom + Bounds.Top;

                HCPen P = new HCPen(GuideColor);
                Guide G;
                for (int i = 0; i < MyCurrentScene.GuideCount; i++)
                {
                    G = MyCurrentScene.GetGuide(i);
                    if (G.Vertical)
                    {
                        Canvas.DrawLine(P, BLeft + Tools.RoundDouble(ZoomX * G.Value), 0, BLeft + Tools.RoundDouble(ZoomX * G.Value), H);
                    }
                    else
                    {
                        Canvas.DrawLine(P, 0, BTop + Tools.RoundDouble(ZoomY * G.Value), W, BTop + Tools.RoundDouble(ZoomY * G.Value));
                    }
                }
                P.Dispose();
            }
        }
        /// <summary>
        /// Undo-list entry point that accepts only Scene objects; anything else is ignored without
        /// notification.
        /// </summary>
        public void AddItem(int Index, object NewItem)
        {
            if (NewItem is Scene)
            {
                MyScenes.Insert(Index, (Scene)NewItem);
                GlobalChange.ChangeValue(this, "AddItem");
            }
        }
        /// <summary>
        /// Counterpart of AddItem: only Scene objects are removed and reported.
        /// </summary>
        public void RemoveItem(object NewItem)
        {
            if (NewItem is Scene)
            {
                MyScenes.Remove((Scene)NewItem);
                GlobalChange.ChangeValue(this, "RemoveItem");
            }
        }

        public bool InUse(ILibraryItem I, bool HasFrames)
        {
            string name = Library.GetName(I);
            string cname = null;
            for (int i = 0; i < SceneCount; i++)
            {
                for (int j = 0; j < MyScenes[i].LayerCount; j++)
                {
                    for (int k = 0; k < MyScenes[i][j].Count; k++)
                    {
                        cname = MyScenes[i][j][k].ItemName;
                        if (cname == name)
                        {
                            // Example: HasFrames true with a matching sprite that has Count 0 does
                            // not count, and the search moves on to the next sprite.
                            if (!HasFrames || MyScenes[i][j][k].Count > 0)
                            {
                                return true;
                            }
                        }
                        else if (MyLibrary.Contains(cname))
                        {
                            if (!HasFrames || MyScenes[i][j][k].Count > 0)
                            {
                                ILibraryItem li = MyLibrary[cname];
                                if (li.Type == LibraryItemTypes.Timeline)
                                {
                                    if (((Timeline)li).TimelineData.InUse(I, HasFrames))
                                    {
                                        return true;
                                    }
                                }
                                else if (li.ContainsImages && li.ContainsImage(name))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            // Last check, after every sprite has been searched: references held inside the library
            // itself.
            return this.Library.ImageInUse(name);
        }
        /// <summary>
        /// Name-based variant. It counts direct sprite references and Timeline items whose data
        /// uses Name, with the same HasFrames rule. It does not check image containment or the
        /// library's own references, and returns false when nothing matches.
        /// </summary>
        public bool InUse(string Name, bool HasFrames)
        {
            for (int i = 0; i < SceneCount; i++)
            {
                for (int j = 0; j < MyScenes[i].LayerCount; j++)
                {
                    for (int k = 0; k < MyScenes[i][j].Count; k++)
                    {
                        if (MyScenes[i][j][k].ItemName == Name)
                        {
                            if (!HasFrames || MyScenes[i][j][k].Count > 0)
                            {
                                return true;
                            }
                        }
                        else if (MyLibrary.Contains(MyScenes[i][j][k].ItemName))
                        {
                            if (!HasFrames || MyScenes[i][j][k].Count > 0)
                            {
                                ILibraryItem li = MyLibrary[MyScenes[i][j][k].ItemName];
                                if (li.Type == LibraryItemTypes.Timeline)
                                {
                                    if (((Timeline)li).TimelineData.InUse(Name, HasFrames))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }


            return false;
        }
        public HCImage GetEditorImage()
        {
            // Editor icon for the movie node, looked up by the fixed key "Movie".
            return ImageManager.Get("Movie");
        }
        public LangText GetEditorName()
        {
            // Localized name key built from the runtime type name, "~Movie" for this class; a
            // derived class would use its own name.
            return new LangText("~" + GetType().Name);
        }
        public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
        {
            
        }
    }
}
