/*
 * Keeps a named collection of library items (bitmaps, GIFs, cursors, sounds, text, script, CSS and
 * XML files, shapes, controls, timelines) and the folders they are grouped into. Each item is held
 * twice: by name in a dictionary for lookup, and in an ordered list of names that sets display and
 * save order. Every add, remove and rename path updates both, and Sort reorders only the list and
 * the folders. Load walks the children of an XML node and builds one item per recognised element,
 * reading media files from a folder and settling name clashes through AddItem. ToXml and SaveMedia
 * write the collection back out, and the OnRename and OnDelete events tell listeners about name
 * changes and removals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PeldeLia;
using PeldeLia.Xml;
using PeldeLia.Languages;
using LordaNo;
using LordaNo.CustomValues;
using LordaNo.VectorDrawing;

namespace LordaNo.Animation {
	/// <summary>
	/// Implements the undo list, named item and named folder contracts plus the controls-side
	/// library interface, so the same object is edited directly and through undo records.
	/// </summary>
	public class Library : IUndoItemList, IUndoNamedItem, IUndoNamedFolder, LordaNo.Controls.ILibrary {
		/// <summary>
		/// Ordered item names; their order is the order used by ToXml and the integer indexer. It
		/// must hold exactly the keys of MyItems, and the auto-naming loops check only this list
		/// for that reason.
		/// </summary>
		List<string> MyItemNames = new List<string>();
		/// <summary>
		/// Name-to-item lookup; it is kept in step with MyItemNames, and Count reads from it.
		/// </summary>
		Dictionary<string, ILibraryItem> MyItems = new Dictionary<string, ILibraryItem>();
		
		/// <summary>
		/// Folder list; names are kept distinct by ContainsFolder checks in Load, AddFolder and
		/// RenameFolder.
		/// </summary>
		List<LibraryFolder> MyFolders = new List<LibraryFolder>();

		/// <summary>
		/// Raised by RenameItem with the old and new name after the library and every item that
		/// holds references have been updated.
		/// </summary>
		public event VStringString OnRename;
		/// <summary>
		/// Raised by both Remove overloads, and so also by the Add methods that replace an existing
		/// name and by ClearTemp.
		/// </summary>
		public event VString OnDelete;

		/// <summary>
		/// Owning movie; Import casts it back to Movie, which holds because both constructors only
		/// accept a Movie.
		/// </summary>
		ISceneHolder MyMovie;

		public ISceneHolder Movie { get { return MyMovie; } }

		/// <summary>
		/// Names added by AddTempTimeline, kept so ClearTemp can remove exactly those entries
		/// later.
		/// </summary>
		List<string> MyTempNames = new List<string>();

		/// <summary>
		/// Creates an empty library; items arrive later through Import or the Add methods.
		/// </summary>
		public Library(Movie NewParent) {
			MyMovie = NewParent;
		}
		/// <summary>
		/// Loads the library from its XML node at once; passing null as the owner means any dialog
		/// Load shows has no owner control.
		/// </summary>
		public Library(Movie NewParent, XmlNode N, string NewFolder) {
			MyMovie = NewParent;
			Load(null, NewParent, N, NewFolder);
		}

		/// <summary>
		/// Merges another library's XML into this one, using NewOwner as the parent of the replace
		/// prompt and the alert Load may show.
		/// </summary>
		public void Import(HCControl NewOwner, XmlNode N, string NewFolder) {
			Load(NewOwner, (Movie)MyMovie, N, NewFolder);
		}

		/// <summary>
		/// Adds one loaded item under its name and settles a clash with an existing name. Overwrite
		/// is shared across a whole Load call: 0 means not asked yet, 1 means replace, -1 means
		/// keep both. The first clash shows a yes/no prompt, and that answer then applies to every
		/// later clash in the same import.
		/// </summary>
		void AddItem(HCControl NewOwner, string Name, ILibraryItem BI, ref int Overwrite) {
			// A name that is not yet present skips all of this and is added as is.
			if (MyItems.ContainsKey(Name)) {
				// Only the first clash asks; once Overwrite is 1 or -1 the prompt is not shown
				// again.
				if (Overwrite == 0) {
					DialogResult DR = MessageForm.Show(
						NewOwner,
						Lang.Get("LibraryImportReplace"),
						Lang.Get("ImportLibrary"),
						"ImportLibrary",
						MessageBoxButtons.YesNo
					);
					if (DR == DialogResult.Yes) {
						Overwrite = 1;
					} else {
						Overwrite = -1;
					}
				}
				// Replacing drops the old entry from both collections without raising OnDelete and
				// without disposing it.
				if (Overwrite == 1) {
					MyItems.Remove(Name);
					MyItemNames.Remove(Name);
				} else {
					// Keep-both finds the lowest free numeric suffix: with "Logo" and "Logo (1)"
					// present, Num goes 1 (taken), then 2, giving "Logo (2)".
					int Num = 0;
					do {
						Num++;
					} while (MyItems.ContainsKey(Name + " (" + Num + ")"));

					// Name is a by-value parameter, so only this method sees the suffixed name;
					// the caller's Name variable is unchanged.
					Name = Name + " (" + Num + ")";
				}
			}
			// Both collections get the same key here, and the new name goes to the end of the list
			// until Load's final Sort.
			MyItems.Add(Name, BI);
			MyItemNames.Add(Name);
		}

		/// <summary>
		/// Tells whether Folder + FileName resolves to a path that lies inside Folder, so an item
		/// name can't make Load or SaveMedia use a file elsewhere. Folder is joined by plain
		/// concatenation, so it is expected to end with a separator.
		/// </summary>
		static bool IsInFolder(string Folder, string FileName) {
			try {
				// Appending "_" and taking the directory part yields Folder itself, fully resolved
				// and without its trailing separator: "C:\m\" gives "C:\m\_" and then "C:\m".
				string Base = Path.GetDirectoryName(Path.GetFullPath(Folder + "_"));
				// Resolves any "." or ".." parts of the name: Folder "C:\m\" with "..\x.png"
				// becomes "C:\x.png".
				string Full = Path.GetFullPath(Folder + FileName);
				// Adds exactly one separator so that "C:\m" cannot match a sibling such as
				// "C:\media\..."; in the example the prefix is "C:\m\", which "C:\x.png" does not
				// start with, so the result is false.
				string Prefix = Base.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
				// Ordinal comparison, so the check is case-sensitive even on file systems that are
				// not.
				return Full.StartsWith(Prefix, StringComparison.Ordinal);
			} catch {
				// Path methods throw on invalid characters or overlong paths, and any such name
				// counts as outside the folder.
				return false;
			}
		}

		/// <summary>
		/// Builds items from each child element of N, dispatching on the lower-cased element name;
		/// unknown elements are ignored. Each item needs a "name" attribute. File-backed kinds read
		/// NewFolder + name + extension, and only if IsInFolder allows it and the file exists.
		/// Every item goes through AddItem so clashes with existing names are settled. The list is
		/// sorted once at the end.
		/// </summary>
		void Load(HCControl NewOwner, Movie NewParent, XmlNode N, string NewFolder) {
			// Walks siblings via NextSibling, which visits every child node, comments and text
			// included.
			XmlNode Ch = N.FirstChild;
			string Name = null;
			HCImage Image = null;

			// One clash decision for the whole call; see AddItem.
			int Overwrite = 0;

			// Records whether any element was skipped by the IsPro check, so a single alert is
			// shown after the loop rather than one per element.
			bool HasProError = false;
			while (Ch != null) {
				// IsPro matches the element name exactly and case-sensitively, while the switch
				// below lower-cases it. Skipped elements are only written to the console.
				if (Keyboard.F5 == false && IsPro(Ch.Name)) {
					HasProError = true;
					Console.WriteLine("Pro Control " + Ch.Name);
				} else {
					// Case labels are lower-case, so "Image", "IMAGE" and "image" all take the
					// same branch.
					switch (Tools.StringToLower(Ch.Name)) {
						case "folder":
							// A folder element without a name, or with a name already present, is
							// dropped; this keeps folder names unique.
							if (Ch["name"] != null && ContainsFolder(Ch["name"].Value) == false) {
								MyFolders.Add(new LibraryFolder(Ch));
							}
							break;
						// Image items need their .png; if it is missing or outside the folder, no
						// item is created at all.
						case "image":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								// The containment check runs first so File.Exists is never asked
								// about a path outside NewFolder.
								if (IsInFolder(NewFolder, Name + ".png") && File.Exists(NewFolder + Name + ".png") == true) {
									try {
										// Reset before construction so that, if the HCImage
										// constructor itself throws, the catch does not dispose an
										// image from an earlier element.
										Image = null;
										Image = new HCImage(NewFolder + Name + ".png");
										BitmapItem BII = new BitmapItem(Image, Ch);
										AddItem(NewOwner, Name, BII, ref Overwrite);
									} catch {
										// An image that loaded but whose BitmapItem or AddItem
										// failed is disposed here; the element is then skipped
										// without any message.
										if (Image != null) {
											Image.Dispose();
										}
									}
								}
							}
							break;
						// GIF and cursor elements are skipped silently if their file is missing or
						// any step throws.
						case "gif":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								if (IsInFolder(NewFolder, Name + ".gif") && File.Exists(NewFolder + Name + ".gif") == true) {
									try {
										GIFItem GI = new GIFItem(HCIO.LoadBytes(NewFolder + Name + ".gif"), Ch);
										AddItem(NewOwner, Name, GI, ref Overwrite);
									} catch {
									}
								}
							}
							break;
						// Unlike the other kinds, a cursor's file extension comes from the
						// element, defaulting to "cur".
						case "cursor":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								string Extension = "cur";
								if (Ch["extension"] != null) {
									Extension = Ch["extension"].Value;
								}
								if (IsInFolder(NewFolder, Name + "." + Extension) && File.Exists(NewFolder + Name + "." + Extension) == true) {
									try {
										CursorItem CI = new CursorItem(HCIO.LoadBytes(NewFolder + Name + "." + Extension), Ch);
										AddItem(NewOwner, Name, CI, ref Overwrite);
									} catch {
									}
								}
							}
							break;
						// Sound, ogg, CSS, XML and script items are created even when their file
						// is absent, with null data or text, so the entry survives in the library.
						case "sound":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								byte[] SoundData = null;
								if (IsInFolder(NewFolder, Name + ".mp3") && File.Exists(NewFolder + Name + ".mp3") == true) {
									SoundData = HCIO.LoadBytes(NewFolder + Name + ".mp3");
								}
								// The optional attributes are copied only when present; otherwise
								// the item keeps its constructor defaults.
								SoundItem SI = new SoundItem(SoundData);
								if (Ch["folder"] != null) {
									SI.Folder = Ch["folder"].Value;
								}
								if (Ch["source"] != null) {
									SI.Source = Ch["source"].Value;
								}
								if (Ch["ogg"] != null) {
									SI.OggFile = Ch["ogg"].Value;
								}
								if (Ch["exportquality"] != null) {
									SI.ExportQuality = Ch["exportquality"].Value;
								}
								AddItem(NewOwner, Name, SI, ref Overwrite);
							}
							break;
						// Same as the sound case but for .ogg data, and without the ogg and
						// exportquality attributes.
						case "ogg":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								byte[] SoundData = null;
								if (IsInFolder(NewFolder, Name + ".ogg") && File.Exists(NewFolder + Name + ".ogg") == true) {
									SoundData = HCIO.LoadBytes(NewFolder + Name + ".ogg");
								}
								OggItem OI = new OggItem(SoundData);
								if (Ch["folder"] != null) {
									OI.Folder = Ch["folder"].Value;
								}
								if (Ch["source"] != null) {
									OI.Source = Ch["source"].Value;
								}
								AddItem(NewOwner, Name, OI, ref Overwrite);
							}
							break;
						// The text is read as a string and passed with the node to the item
						// constructor; XML and script files follow the same pattern.
						case "cssfile":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								string CSSString = null;
								if (IsInFolder(NewFolder, Name + ".css") && File.Exists(NewFolder + Name + ".css") == true) {
									CSSString = HCIO.Load(NewFolder + Name + ".css");
								}
								CSSFile CSS = new CSSFile(Ch, CSSString);
								AddItem(NewOwner, Name, CSS, ref Overwrite);
							}
							break;
						case "xmlfile":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								string XMLString = null;
								if (IsInFolder(NewFolder, Name + ".xml") && File.Exists(NewFolder + Name + ".xml") == true) {
									XMLString = HCIO.Load(NewFolder + Name + ".xml");
								}
								XMLFile XML = new XMLFile(Ch, XMLString);
								AddItem(NewOwner, Name, XML, ref Overwrite);
							}
							break;
						case "scriptfile":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								string JSString = null;
								if (IsInFolder(NewFolder, Name + ".js") && File.Exists(NewFolder + Name + ".js") == true) {
									JSString = HCIO.Load(NewFolder + Name + ".js");
								}
								ScriptFile Script = new ScriptFile(Ch, JSString);
								AddItem(NewOwner, Name, Script, ref Overwrite);
							}
							break;
						// From here on, items are built wholly from the element's own attributes
						// and children, with no separate file.
						case "drawing":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new Drawing(Ch), ref Overwrite);
							}
							break;
						case "timeline":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								// Timelines also receive the parent movie, the only kind that
								// does.
								AddItem(NewOwner, Name, new Timeline(NewParent, Ch), ref Overwrite);
							}
							break;
						case "soundlink":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new SoundItem(Ch), ref Overwrite);
							}
							break;
						case "text":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new Text(Ch), ref Overwrite);
							}
							break;
						case "textbox":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new TextBox(Ch), ref Overwrite);
							}
							break;
						// The checkbox and option kinds share InputCheckbox; the boolean flag
						// alone tells them apart (true for option).
						case "inputcheckbox":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new InputCheckbox(Ch, false), ref Overwrite);
							}
							break;
						case "inputoption":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new InputCheckbox(Ch, true), ref Overwrite);
							}
							break;
						// The text, multiline text and password kinds all use the same node
						// constructor.
						case "inputtext":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new InputText(Ch), ref Overwrite);
							}
							break;
						case "inputselect":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new InputSelect(Ch), ref Overwrite);
							}
							break;						
						case "inputmultilinetext":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new InputText(Ch), ref Overwrite);
							}
							break;
						case "inputpassword":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new InputText(Ch), ref Overwrite);
							}
							break;
						case "inputhidden":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new InputHidden(Ch), ref Overwrite);
							}
							break;
						case "box":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new Box(Ch), ref Overwrite);
							}
							break;
						case "roundbox":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new RoundBox(Ch), ref Overwrite);
							}
							break;
						case "line":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new Line(Ch), ref Overwrite);
							}
							break;
						case "circle":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new Circle(Ch), ref Overwrite);
							}
							break;
						case "hotspot":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new HotSpot(Ch), ref Overwrite);
							}
							break;
						case "button":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								// Button and toggle button share Button and differ only in the
								// boolean flag (true for toggle).
								AddItem(NewOwner, Name, new Button(Ch, false), ref Overwrite);
							}
							break;
						case "togglebutton":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new Button(Ch, true), ref Overwrite);
							}
							break;						
						case "triangle":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new Triangle(Ch), ref Overwrite);
							}
							break;
						case "righttriangle":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new RightTriangle(Ch), ref Overwrite);
							}
							break;
						case "star":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new Star(Ch), ref Overwrite);
							}
							break;
						case "segment":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new Segment(Ch), ref Overwrite);
							}
							break;
						case "donut":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new Donut(Ch), ref Overwrite);
							}
							break;
						case "donutsegment":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new DonutSegment(Ch), ref Overwrite);
							}
							break;
						case "arrow":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new Arrow(Ch), ref Overwrite);
							}
							break;
						case "plus":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new Plus(Ch), ref Overwrite);
							}
							break;
						case "diamond":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new Diamond(Ch), ref Overwrite);
							}
							break;
						case "regularshape":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new RegularShape(Ch), ref Overwrite);
							}
							break;
						case "tear":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new Tear(Ch), ref Overwrite);
							}
							break;
						case "regularborder":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new RegularBorder(Ch), ref Overwrite);
							}
							break;						
						case "stamp":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new Stamp(Ch), ref Overwrite);
							}
							break;						
						case "youtube":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new YouTube(Ch), ref Overwrite);
							}
							break;						
						case "vimeo":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new Vimeo(Ch), ref Overwrite);
							}
							break;						
						case "imageviewer":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new ImageViewer(Ch), ref Overwrite);
							}
							break;						
						case "imagesequence":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new ImageSequence(Ch), ref Overwrite);
							}
							break;						
						case "imagegrid":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new ImageGrid(Ch), ref Overwrite);
							}
							break;						
						case "page":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new Page(Ch), ref Overwrite);
							}
							break;						
						case "html":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new HTMLItem(Ch), ref Overwrite);
							}
							break;						
						case "video":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new Video(Ch), ref Overwrite);
							}
							break;						
						case "link":
							if (Ch["name"] != null) {
								Name = Ch["name"].Value;
								AddItem(NewOwner, Name, new Link(Ch), ref Overwrite);
							}
							break;
					}
				}
				Ch = Ch.NextSibling;
			}
			// Applies the configured sort once after the whole batch rather than after each
			// AddItem.
			Sort();
			
			// Shown once, after loading, if any element was skipped by the IsPro check.
			if (HasProError == true) {
				MessageForm.Show(
					NewOwner,
					Lang.Get("ErrorFreeVersionItems"),
					Lang.Get("Open"),
					"Alert",
					MessageBoxButtons.OK
				);
			}
		}
		
		/// <summary>
		/// Exact, case-sensitive list of element names that Load skips unless Keyboard.F5 is true.
		/// The names use the capitalised XML spelling, for example "Diamond" or "InputText".
		/// </summary>
		public static bool IsPro(string Name) {
			return Name == "Diamond" || Name == "Plus" || Name == "DonutSegment" || 
				Name == "Segment" || Name == "Donut" || Name == "RightTriangle" || 
				Name == "Arrow" || Name == "RegularBorder" || Name == "RegularShape" || 
				Name == "Stamp" || Name == "Tear" || Name == "GIF" || 
				Name == "Video" || Name == "ImageViewer" || Name == "InputHidden" || 
				Name == "Vimeo" || Name == "HTML" || Name == "SoundLink" || 
				Name == "InputSelect" || Name == "InputText" || Name == "InputPassword" || 
				Name == "InputCheckbox" || Name == "InputOption" || Name == "InputMultilineText" || 
				Name == "Timeline" || Name == "ImageGrid" || Name == "ImageSequence" || 
				Name == "Page" || Name == "ToggleButton" || Name == "Cursor" || 
				Name == "Ogg";
		}

		/// <summary>
		/// The library has no parent for the undo interfaces: the getter always returns null and
		/// the setter discards its value.
		/// </summary>
		public object ParentItem {
			get { return null; }
			set { }
		}
		
		/// <summary>
		/// Exposes the live dictionary; callers that add or remove through it bypass MyItemNames
		/// and the events.
		/// </summary>
		public Dictionary<string, ILibraryItem> Items { get { return MyItems; } }

		/// <summary>
		/// Name at a position in display order; throws ArgumentOutOfRangeException outside
		/// 0..Count-1.
		/// </summary>
		public string this[int Index] { get { return MyItemNames[Index]; } }


		/// <summary>
		/// Counts dictionary entries, which equals the length of the name list while both stay in
		/// step.
		/// </summary>
		public int Count { get { return MyItems.Count; } }
		public int FolderCount { get { return MyFolders.Count; } }


		/// <summary>
		/// Deletes every folder with this name and every item whose Folder equals it. Items are
		/// removed without OnDelete and without Dispose.
		/// </summary>
		public void RemoveFolder(string Name) {
			// Both loops run backwards so that RemoveAt does not shift entries that have not been
			// visited yet.
			for (int I = MyFolders.Count - 1; I >= 0; I--) {
				if (MyFolders[I].Name == Name) {
					MyFolders.RemoveAt(I);
				}
			}
			for (int I = MyItemNames.Count - 1; I >= 0; I--) {
				ILibraryItem BI = MyItems[MyItemNames[I]];
				if (BI.Folder == Name) {
					MyItems.Remove(MyItemNames[I]);
					MyItemNames.RemoveAt(I);
				}
			}
		}

		/// <summary>
		/// True if any item reports that it uses the named image; items whose ContainsImages is
		/// false are not asked.
		/// </summary>
		public bool ImageInUse(string Image) {
			for (int I = MyItemNames.Count - 1; I >= 0; I--) {
				ILibraryItem BI = MyItems[MyItemNames[I]];
				// ContainsImages is a cheap pre-check before the per-item search.
				if (BI.ContainsImages == true) {
					if (BI.ContainsImage(Image) == true) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// True if any item is of type Sound or SoundLink; Ogg items are not counted.
		/// </summary>
		public bool HasAudio {
			get {
				for (int I = MyItemNames.Count - 1; I >= 0; I--) {
					ILibraryItem BI = MyItems[MyItemNames[I]];
					// Returns at the first match; an empty library returns false.
					if (BI.Type == LibraryItemTypes.Sound || BI.Type == LibraryItemTypes.SoundLink) {
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Collects script files whose LinkFile is not None, keyed by library name; the CSS and XML
		/// versions below work the same way.
		/// </summary>
		public Dictionary<string, ScriptFile> GetScriptFiles() {
			Dictionary<string, ScriptFile> TheList = new Dictionary<string, ScriptFile>();
			foreach (KeyValuePair<string, ILibraryItem> Pair in MyItems) {
				if (Pair.Value.Type == LibraryItemTypes.ScriptFile) {
					// The cast is valid because the type check above selected ScriptFile entries.
					if (((ScriptFile)Pair.Value).LinkFile != LinkFileTypes.None) {
						TheList.Add(Pair.Key, (ScriptFile)Pair.Value);
					}
				}
			}
			return TheList;
		}

		public Dictionary<string, CSSFile> GetCSSFiles() {
			Dictionary<string, CSSFile> TheList = new Dictionary<string, CSSFile>();
			foreach (KeyValuePair<string, ILibraryItem> Pair in MyItems) {
				if (Pair.Value.Type == LibraryItemTypes.CSSFile) {
					if (((CSSFile)Pair.Value).LinkFile != LinkFileTypes.None) {
						TheList.Add(Pair.Key, (CSSFile)Pair.Value);
					}
				}
			}
			return TheList;
		}

		public Dictionary<string, XMLFile> GetXMLFiles() {
			Dictionary<string, XMLFile> TheList = new Dictionary<string, XMLFile>();
			foreach (KeyValuePair<string, ILibraryItem> Pair in MyItems) {
				if (Pair.Value.Type == LibraryItemTypes.XMLFile) {
					// XML files use the LinkOnlyFileTypes enum rather than LinkFileTypes.
					if (((XMLFile)Pair.Value).LinkFile != LinkOnlyFileTypes.None) {
						TheList.Add(Pair.Key, (XMLFile)Pair.Value);
					}
				}
			}
			return TheList;
		}

		/// <summary>
		/// Folder by position; throws outside 0..FolderCount-1.
		/// </summary>
		public LibraryFolder GetFolder(int Index) {
			return MyFolders[Index];
		}

		/// <summary>
		/// Renames an item and pushes the change to every item that may reference it by name.
		/// Returns false, changing nothing, if NewName is taken or OldName is missing.
		/// </summary>
		public bool RenameItem(string OldName, string NewName) {
			// Rejecting a taken NewName keeps keys unique. It also means renaming to the same name
			// returns false, because that name exists.
			if (MyItems.ContainsKey(NewName) == true || MyItems.ContainsKey(OldName) == false) {
				return false;
			}

			ILibraryItem Item = MyItems[OldName];
			// Dictionary keys can't be changed, so the item is removed and re-added under the new
			// key.
			MyItems.Remove(OldName);
			MyItems.Add(NewName, Item);

			// Only the name is replaced in place, so the item keeps its position; no Sort is run
			// here.
			for (int I = 0; I < MyItemNames.Count; I++) {
				if (MyItemNames[I] == OldName) {
					MyItemNames[I] = NewName;
					break;
				}
			}
			// Every item of the listed kinds is asked to rewrite references from OldName to
			// NewName; other kinds are not touched.
			foreach (KeyValuePair<string, ILibraryItem> Pair in MyItems) {
				if (Pair.Value is Button) {
					((Button)Pair.Value).Rename(OldName, NewName);
				} else if (Pair.Value is HotSpot) {
					((HotSpot)Pair.Value).Rename(OldName, NewName);
				} else if (Pair.Value is BitmapItem) {
					((BitmapItem)Pair.Value).Rename(OldName, NewName);
				} else if (Pair.Value is GIFItem) {
					((GIFItem)Pair.Value).Rename(OldName, NewName);
				} else if (Pair.Value is Timeline) {
					((Timeline)Pair.Value).Rename(OldName, NewName);
				} else if (Pair.Value is Video) {
					((Video)Pair.Value).Rename(OldName, NewName);
				} else if (Pair.Value is SoundItem) {
					((SoundItem)Pair.Value).Rename(OldName, NewName);
				}
			}
			// Listeners are told only after the library and its items already use the new name.
			if (OnRename != null) {
				OnRename(OldName, NewName);
			}
			return true;
		}

		/// <summary>
		/// Renames a folder and moves its items to the new name. Returns false only when NewName
		/// already exists; if no folder has OldName, the matching items are still reassigned and
		/// the result is true.
		/// </summary>
		public bool RenameFolder(string OldName, string NewName) {
			// Keeps folder names unique, as in Load and AddFolder.
			if (ContainsFolder(NewName) == true) {
				return false;
			}
			// Stops at the first match; ContainsFolder guarantees at most one folder with a given
			// name.
			for (int I = 0; I < MyFolders.Count; I++) {
				if (MyFolders[I].Name == OldName) {
					MyFolders[I].Name = NewName;
					break;
				}
			}
			// Membership is by name, so each item's Folder string must change with the folder.
			for (int I = 0; I < MyItemNames.Count; I++) {
				ILibraryItem BI = MyItems[MyItemNames[I]];
				if (BI.Folder == OldName) {
					BI.Folder = NewName;
				}
			}
			// Unlike RenameItem, no event is raised and no Sort is run.
			return true;
		}

		/// <summary>
		/// Adds sound data under a given name, first removing any item already holding that name.
		/// The named Add methods below for ogg, script, CSS, XML, image, GIF and cursor follow the
		/// same replace, insert and sort steps.
		/// </summary>
		public SoundItem AddSound(string NewName, byte[] NewImage, string NewSource) {
			// Replacement goes through Remove(int), so OnDelete fires for the old item before the
			// new one is added.
			if (MyItems.ContainsKey(NewName) == true) {
				for (int I = 0; I < MyItemNames.Count; I++) {
					if (MyItemNames[I] == NewName) {
						Remove(I);
						break;
					}
				}
			}
			// NewImage holds the sound bytes despite its name.
			SoundItem BI = new SoundItem(NewImage);
			BI.Source = NewSource;
			MyItems.Add(NewName, BI);
			// Inserted at the front, so with the "SortNone" setting the newest item is listed
			// first.
			MyItemNames.Insert(0, NewName);
			// Re-sorting after each insert keeps the list in the configured order.
			Sort();
			return BI;
		}

		/// <summary>
		/// Same as AddSound, for ogg data.
		/// </summary>
		public OggItem AddOgg(string NewName, byte[] NewImage, string NewSource) {
			if (MyItems.ContainsKey(NewName) == true) {
				for (int I = 0; I < MyItemNames.Count; I++) {
					if (MyItemNames[I] == NewName) {
						Remove(I);
						break;
					}
				}
			}
			OggItem BI = new OggItem(NewImage);
			BI.Source = NewSource;
			MyItems.Add(NewName, BI);
			MyItemNames.Insert(0, NewName);
			Sort();
			// Reports a change through GlobalChange; the image, GIF and cursor adders do the same
			// with their own values.
			GlobalChange.ChangeValue("GlobalChoice", "#LibraryOgg");
			return BI;
		}

		/// <summary>
		/// Adds a script file with the given text and link mode, replacing any item with that name.
		/// </summary>
		public ScriptFile AddScriptFile(string NewName, string Value, LinkFileTypes NewLinkFile, string NewSource) {
			if (MyItems.ContainsKey(NewName) == true) {
				for (int I = 0; I < MyItemNames.Count; I++) {
					if (MyItemNames[I] == NewName) {
						Remove(I);
						break;
					}
				}
			}
			// A null node builds the item from the text alone; Source and LinkFile are set
			// afterwards.
			ScriptFile BI = new ScriptFile(null, Value);
			BI.Source = NewSource;
			BI.LinkFile = NewLinkFile;
			MyItems.Add(NewName, BI);
			MyItemNames.Insert(0, NewName);
			Sort();
			return BI;
		}

		/// <summary>
		/// CSS counterpart of AddScriptFile.
		/// </summary>
		public CSSFile AddCSSFile(string NewName, string Value, LinkFileTypes NewLinkFile, string NewSource) {
			if (MyItems.ContainsKey(NewName) == true) {
				for (int I = 0; I < MyItemNames.Count; I++) {
					if (MyItemNames[I] == NewName) {
						Remove(I);
						break;
					}
				}
			}
			CSSFile BI = new CSSFile(null, Value);
			BI.Source = NewSource;
			BI.LinkFile = NewLinkFile;
			MyItems.Add(NewName, BI);
			MyItemNames.Insert(0, NewName);
			Sort();
			return BI;
		}

		/// <summary>
		/// XML counterpart, using LinkOnlyFileTypes for the link mode.
		/// </summary>
		public XMLFile AddXMLFile(string NewName, string Value, LinkOnlyFileTypes NewLinkFile, string NewSource) {
			if (MyItems.ContainsKey(NewName) == true) {
				for (int I = 0; I < MyItemNames.Count; I++) {
					if (MyItemNames[I] == NewName) {
						Remove(I);
						break;
					}
				}
			}
			// Built from text alone with a null node, as in the script and CSS cases.
			XMLFile BI = new XMLFile(null, Value);
			BI.Source = NewSource;
			BI.LinkFile = NewLinkFile;
			MyItems.Add(NewName, BI);
			MyItemNames.Insert(0, NewName);
			Sort();
			return BI;
		}

		/// <summary>
		/// Adds the caller's image under a given name, replacing any item that has that name.
		/// </summary>
		public BitmapItem AddImage(string NewName, HCImage NewImage, string NewSource) {
			if (MyItems.ContainsKey(NewName) == true) {
				for (int I = 0; I < MyItemNames.Count; I++) {
					if (MyItemNames[I] == NewName) {
						Remove(I);
						break;
					}
				}
			}
			BitmapItem BI = new BitmapItem(NewImage);
			BI.Source = NewSource;
			MyItems.Add(NewName, BI);
			MyItemNames.Insert(0, NewName);
			Sort();
			// Only this named overload reports the change; the auto-named overload below does not.
			GlobalChange.ChangeValue("GlobalChoice", "#LibraryImage");
			return BI;
		}
		/// <summary>
		/// Adds an image under an automatic name. The item holds a new copy of the image, so the
		/// caller keeps ownership of the one passed in.
		/// </summary>
		public BitmapItem AddImage(HCImage NewImage, string NewSource) {
			// Finds the lowest unused "ImageN": with Image1 and Image2 present the name is Image3;
			// with only Image2 present it is Image1. Every auto-naming loop below uses the same
			// search.
			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("Image" + Num));

			// A new image of the same size receives the copy, drawn over the full area from 0,0.
			HCImage NewJimage = new HCImage(NewImage.Width, NewImage.Height);
			HCGraphics Gr = HCGraphics.FromImage(NewJimage);
			// Rough is called on the graphics before DrawImage, so it applies to this copy.
			Gr.Rough();
			Gr.DrawImage(NewImage, 0, 0, NewJimage.Width, NewJimage.Height);
			Gr.Dispose();
			// The item wraps the copy; the graphics object has already been disposed.
			BitmapItem BI = new BitmapItem(NewJimage);
			BI.Source = NewSource;
			MyItems.Add("Image" + Num, BI);
			MyItemNames.Insert(0, "Image" + Num);
			Sort();
			return BI;
		}

		/// <summary>
		/// Adds GIF data under a given name, replacing any item with that name.
		/// </summary>
		public GIFItem AddGIF(string NewName, byte[] NewData, string NewSource) {
			if (MyItems.ContainsKey(NewName) == true) {
				for (int I = 0; I < MyItemNames.Count; I++) {
					if (MyItemNames[I] == NewName) {
						Remove(I);
						break;
					}
				}
			}
			GIFItem BI = new GIFItem(NewData);
			BI.Source = NewSource;
			MyItems.Add(NewName, BI);
			MyItemNames.Insert(0, NewName);
			Sort();
			GlobalChange.ChangeValue("GlobalChoice", "#LibraryGIF");
			return BI;
		}

		/// <summary>
		/// Auto-named GIF ("GIF1", "GIF2", ...); no change is reported.
		/// </summary>
		public GIFItem AddGIF(byte[] NewData, string NewSource) {
			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("GIF" + Num));

			GIFItem BI = new GIFItem(NewData);
			BI.Source = NewSource;
			MyItems.Add("GIF" + Num, BI);
			MyItemNames.Insert(0, "GIF" + Num);
			Sort();
			return BI;
		}

		/// <summary>
		/// Adds cursor data under a given name, replacing any item with that name.
		/// </summary>
		public CursorItem AddCursor(string NewName, byte[] NewData, string NewSource) {
			if (MyItems.ContainsKey(NewName) == true) {
				for (int I = 0; I < MyItemNames.Count; I++) {
					if (MyItemNames[I] == NewName) {
						Remove(I);
						break;
					}
				}
			}
			// The bytes are kept as given; SaveMedia later writes them out with a .cur extension.
			CursorItem BI = new CursorItem(NewData);
			BI.Source = NewSource;
			MyItems.Add(NewName, BI);
			MyItemNames.Insert(0, NewName);
			Sort();
			GlobalChange.ChangeValue("GlobalChoice", "#LibraryCursor");
			return BI;
		}

		/// <summary>
		/// Auto-named cursor ("Cursor1", ...).
		/// </summary>
		public CursorItem AddCursor(byte[] NewData, string NewSource) {
			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("Cursor" + Num));

			CursorItem BI = new CursorItem(NewData);
			BI.Source = NewSource;
			MyItems.Add("Cursor" + Num, BI);
			MyItemNames.Insert(0, "Cursor" + Num);
			Sort();
			return BI;
		}

		/// <summary>
		/// Creates a text item under the next free "TextN" and returns the name through NewName.
		/// The remaining auto-named adders work the same way with their own prefixes.
		/// </summary>
		public Text AddText(string NewText, out string NewName) {
			Text BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("Text" + Num));
			BI = new Text(NewText);
			MyItems.Add("Text" + Num, BI);
			MyItemNames.Insert(0, "Text" + Num);
			NewName = "Text" + Num;
			Sort();
			return BI;
		}

		/// <summary>
		/// A SoundItem built without data is stored as a link; its name uses the "SoundLink"
		/// prefix.
		/// </summary>
		public SoundItem AddSoundLink(out string NewName) {
			SoundItem BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("SoundLink" + Num));
			// The parameterless constructor is used here, unlike the data and node constructors in
			// Load and AddSound.
			BI = new SoundItem();
			MyItems.Add("SoundLink" + Num, BI);
			MyItemNames.Insert(0, "SoundLink" + Num);
			NewName = "SoundLink" + Num;
			Sort();
			return BI;
		}

		/// <summary>
		/// New empty CSS file named "CSSFileN".
		/// </summary>
		public CSSFile AddCSSFile(out string NewName) {
			CSSFile BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("CSSFile" + Num));
			// Starts with empty text rather than null.
			BI = new CSSFile(null, string.Empty);
			MyItems.Add("CSSFile" + Num, BI);
			MyItemNames.Insert(0, "CSSFile" + Num);
			NewName = "CSSFile" + Num;
			Sort();
			return BI;
		}

		/// <summary>
		/// New XML file named "XMLFileN".
		/// </summary>
		public XMLFile AddXMLFile(out string NewName) {
			XMLFile BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("XMLFile" + Num));
			// Seeded with just an XML declaration, so the new file starts with a valid header.
			BI = new XMLFile(null, "<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
			MyItems.Add("XMLFile" + Num, BI);
			MyItemNames.Insert(0, "XMLFile" + Num);
			NewName = "XMLFile" + Num;
			Sort();
			return BI;
		}

		/// <summary>
		/// New empty script file named "ScriptFileN".
		/// </summary>
		public ScriptFile AddScriptFile(out string NewName) {
			ScriptFile BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("ScriptFile" + Num));
			BI = new ScriptFile(null, string.Empty);
			MyItems.Add("ScriptFile" + Num, BI);
			MyItemNames.Insert(0, "ScriptFile" + Num);
			NewName = "ScriptFile" + Num;
			Sort();
			return BI;
		}

		/// <summary>
		/// Text box with initial text, named "TextBoxN".
		/// </summary>
		public TextBox AddTextBox(string NewText, out string NewName) {
			TextBox BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("TextBox" + Num));
			BI = new TextBox(NewText);
			MyItems.Add("TextBox" + Num, BI);
			MyItemNames.Insert(0, "TextBox" + Num);
			NewName = "TextBox" + Num;
			Sort();
			return BI;
		}

		/// <summary>
		/// Checkbox named "InputCheckboxN", with NewValue as its initial value.
		/// </summary>
		public InputCheckbox AddInputCheckbox(bool NewValue, out string NewName) {
			InputCheckbox BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("InputCheckbox" + Num));
			// The false flag marks a checkbox; AddInputOption passes true.
			BI = new InputCheckbox(NewValue, false);
			MyItems.Add("InputCheckbox" + Num, BI);
			MyItemNames.Insert(0, "InputCheckbox" + Num);
			NewName = "InputCheckbox" + Num;
			Sort();
			return BI;
		}

		/// <summary>
		/// Option item; it shares the InputCheckbox type with the checkbox.
		/// </summary>
		public InputCheckbox AddInputOption(bool NewValue, out string NewName) {
			InputCheckbox BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("InputOption" + Num));
			// The true flag marks an option, as in the "inputoption" case in Load.
			BI = new InputCheckbox(NewValue, true);
			MyItems.Add("InputOption" + Num, BI);
			MyItemNames.Insert(0, "InputOption" + Num);
			NewName = "InputOption" + Num;
			Sort();
			return BI;
		}

		/// <summary>
		/// Single-line, non-password text input.
		/// </summary>
		public InputText AddInputText(string NewText, out string NewName) {
			InputText BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("InputText" + Num));
			// The two flags are the password and multiline switches: false, false here; the
			// password adder passes true, false and the multiline adder false, true.
			BI = new InputText(NewText, false, false);
			MyItems.Add("InputText" + Num, BI);
			MyItemNames.Insert(0, "InputText" + Num);
			NewName = "InputText" + Num;
			Sort();
			return BI;
		}

		public InputSelect AddInputSelect(out string NewName) {
			InputSelect BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("InputSelect" + Num));
			BI = new InputSelect();
			MyItems.Add("InputSelect" + Num, BI);
			MyItemNames.Insert(0, "InputSelect" + Num);
			NewName = "InputSelect" + Num;
			Sort();
			return BI;
		}

		/// <summary>
		/// Multiline text input sharing the InputText type.
		/// </summary>
		public InputText AddInputMultilineText(string NewText, out string NewName) {
			InputText BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("InputMultilineText" + Num));
			// Multiline flag set, password flag clear.
			BI = new InputText(NewText, false, true);
			MyItems.Add("InputMultilineText" + Num, BI);
			MyItemNames.Insert(0, "InputMultilineText" + Num);
			NewName = "InputMultilineText" + Num;
			Sort();
			return BI;
		}

		/// <summary>
		/// Password input sharing the InputText type.
		/// </summary>
		public InputText AddInputPassword(string NewText, out string NewName) {
			InputText BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("InputPassword" + Num));
			// Password flag set, multiline flag clear.
			BI = new InputText(NewText, true, false);
			MyItems.Add("InputPassword" + Num, BI);
			MyItemNames.Insert(0, "InputPassword" + Num);
			NewName = "InputPassword" + Num;
			Sort();
			return BI;
		}

		/// <summary>
		/// Hidden input holding NewText, named "InputHiddenN".
		/// </summary>
		public InputHidden AddInputHidden(string NewText, out string NewName) {
			InputHidden BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("InputHidden" + Num));
			BI = new InputHidden(NewText);
			MyItems.Add("InputHidden" + Num, BI);
			MyItemNames.Insert(0, "InputHidden" + Num);
			NewName = "InputHidden" + Num;
			Sort();
			return BI;
		}

		/// <summary>
		/// Link item built from NewLink, named "LinkN".
		/// </summary>
		public Link AddLink(string NewLink, out string NewName) {
			Link BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("Link" + Num));
			BI = new Link(NewLink);
			MyItems.Add("Link" + Num, BI);
			MyItemNames.Insert(0, "Link" + Num);
			NewName = "Link" + Num;
			Sort();
			return BI;
		}

		/// <summary>
		/// Empty hotspot named "HotSpotN".
		/// </summary>
		public HotSpot AddHotSpot(out string NewName) {
			HotSpot BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("HotSpot" + Num));
			BI = new HotSpot();
			MyItems.Add("HotSpot" + Num, BI);
			MyItemNames.Insert(0, "HotSpot" + Num);
			NewName = "HotSpot" + Num;
			Sort();
			return BI;
		}

		/// <summary>
		/// Button with caption text, named "ButtonN".
		/// </summary>
		public Button AddButton(string NewText, out string NewName) {
			Button BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("Button" + Num));
			// The false flag makes a normal button; AddToggleButton passes true.
			BI = new Button(NewText, false);
			MyItems.Add("Button" + Num, BI);
			MyItemNames.Insert(0, "Button" + Num);
			NewName = "Button" + Num;
			Sort();
			return BI;
		}

		/// <summary>
		/// Toggle button sharing the Button type.
		/// </summary>
		public Button AddToggleButton(string NewText, out string NewName) {
			Button BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("ToggleButton" + Num));
			BI = new Button(NewText, true);
			MyItems.Add("ToggleButton" + Num, BI);
			MyItemNames.Insert(0, "ToggleButton" + Num);
			NewName = "ToggleButton" + Num;
			Sort();
			return BI;
		}

		/// <summary>
		/// Empty YouTube item named "YouTubeN".
		/// </summary>
		public YouTube AddYouTube(out string NewName) {
			YouTube BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("YouTube" + Num));
			BI = new YouTube();
			MyItems.Add("YouTube" + Num, BI);
			MyItemNames.Insert(0, "YouTube" + Num);
			NewName = "YouTube" + Num;
			Sort();
			return BI;
		}

		public Vimeo AddVimeo(out string NewName) {
			Vimeo BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("Vimeo" + Num));
			BI = new Vimeo();
			MyItems.Add("Vimeo" + Num, BI);
			MyItemNames.Insert(0, "Vimeo" + Num);
			NewName = "Vimeo" + Num;
			Sort();
			return BI;
		}

		/// <summary>
		/// New timeline bound to the given movie, named "TimelineN".
		/// </summary>
		public Timeline AddTimeline(Movie NewParent, out string NewName) {
			Timeline BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("Timeline" + Num));
			BI = new Timeline(NewParent);
			MyItems.Add("Timeline" + Num, BI);
			MyItemNames.Insert(0, "Timeline" + Num);
			NewName = "Timeline" + Num;
			Sort();
			return BI;
		}

		/// <summary>
		/// Adds a timeline under the next free "TEMPN" name and records it for ClearTemp. No Sort
		/// is run, so it stays at index 0.
		/// </summary>
		public string AddTempTimeline(Timeline NewTimeline) {
			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("TEMP" + Num));
			// Both collections get the entry, so it is visible through the indexers and ToXml
			// until ClearTemp runs.
			MyItems.Add("TEMP" + Num, NewTimeline);
			MyItemNames.Insert(0, "TEMP" + Num);
			// Only names recorded here are removed by ClearTemp.
			MyTempNames.Add("TEMP" + Num);
			return "TEMP" + Num;
		}

		/// <summary>
		/// Removes every timeline added by AddTempTimeline, raising OnDelete for each, then forgets
		/// the names.
		/// </summary>
		public void ClearTemp() {
			for (int I = 0; I < MyTempNames.Count; I++) {
				// Remove(string) does nothing to the collections if the name is already gone, but
				// still raises OnDelete.
				Remove(MyTempNames[I]);
			}
			MyTempNames.Clear();
		}

		/// <summary>
		/// Empty image viewer named "ImageViewerN".
		/// </summary>
		public ImageViewer AddImageViewer(out string NewName) {
			ImageViewer BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("ImageViewer" + Num));
			BI = new ImageViewer();
			MyItems.Add("ImageViewer" + Num, BI);
			MyItemNames.Insert(0, "ImageViewer" + Num);
			NewName = "ImageViewer" + Num;
			Sort();
			return BI;
		}
		/// <summary>
		/// Empty image sequence named "ImageSequenceN".
		/// </summary>
		public ImageSequence AddImageSequence(out string NewName) {
			ImageSequence BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("ImageSequence" + Num));
			BI = new ImageSequence();
			MyItems.Add("ImageSequence" + Num, BI);
			MyItemNames.Insert(0, "ImageSequence" + Num);
			NewName = "ImageSequence" + Num;
			Sort();
			return BI;
		}
		/// <summary>
		/// Empty image grid named "ImageGridN".
		/// </summary>
		public ImageGrid AddImageGrid(out string NewName) {
			ImageGrid BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("ImageGrid" + Num));
			BI = new ImageGrid();
			MyItems.Add("ImageGrid" + Num, BI);
			MyItemNames.Insert(0, "ImageGrid" + Num);
			NewName = "ImageGrid" + Num;
			Sort();
			return BI;
		}

		/// <summary>
		/// Empty page named "PageN".
		/// </summary>
		public Page AddPage(out string NewName) {
			Page BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("Page" + Num));
			BI = new Page();
			MyItems.Add("Page" + Num, BI);
			MyItemNames.Insert(0, "Page" + Num);
			NewName = "Page" + Num;
			Sort();
			return BI;
		}
		
		/// <summary>
		/// Empty HTML item named "HTMLN".
		/// </summary>
		public HTMLItem AddHTML(out string NewName) {
			HTMLItem BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("HTML" + Num));
			BI = new HTMLItem();
			MyItems.Add("HTML" + Num, BI);
			MyItemNames.Insert(0, "HTML" + Num);
			NewName = "HTML" + Num;
			Sort();
			return BI;
		}

		/// <summary>
		/// Empty video item named "VideoN".
		/// </summary>
		public Video AddVideo(out string NewName) {
			Video BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("Video" + Num));
			BI = new Video();
			MyItems.Add("Video" + Num, BI);
			MyItemNames.Insert(0, "Video" + Num);
			NewName = "Video" + Num;
			Sort();
			return BI;
		}

		/// <summary>
		/// Stores drawing data under the given name, replacing any item with that name; pair it
		/// with GetNewDrawingName for a fresh name.
		/// </summary>
		public Drawing AddDrawing(DrawingData NewData, string NewName) {
			if (MyItems.ContainsKey(NewName) == true) {
				for (int I = 0; I < MyItemNames.Count; I++) {
					if (MyItemNames[I] == NewName) {
						Remove(I);
						break;
					}
				}
			}
			// Created empty, then given the data, unlike Load, which builds drawings from a node.
			Drawing BI = new Drawing();

			BI.DrawingData = NewData;
			MyItems.Add(NewName, BI);
			MyItemNames.Insert(0, NewName);
			Sort();
			return BI;
		}
		/// <summary>
		/// Returns the next free "DrawingN" without reserving it; two calls before an AddDrawing
		/// return the same name.
		/// </summary>
		public string GetNewDrawingName() {
			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("Drawing" + Num));
			return "Drawing" + Num;
		}
		/// <summary>
		/// Creates a folder under the lowest unused "FolderN" name and returns it.
		/// </summary>
		public LibraryFolder AddFolder() {
			int Num = 0;
			do {
				Num++;
			} while (ContainsFolder("Folder" + Num));
			string FolderName = "Folder" + Num;

			LibraryFolder BI = new LibraryFolder(FolderName);
			// Inserted at the front; Sort then moves it only when alphabetical sorting is active.
			MyFolders.Insert(0, BI);
			Sort();
			return BI;
		}
		/// <summary>
		/// Exact, case-sensitive name comparison over all folders.
		/// </summary>
		bool ContainsFolder(string Name) {
			for (int I = 0; I < MyFolders.Count; I++) {
				if (MyFolders[I].Name == Name) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Adds a ready-made item named from its Type enum text plus the lowest free number, and
		/// returns that name. For example a Box type gives "Box1" when nothing of that name exists
		/// yet.
		/// </summary>
		public string AddItem(ILibraryItem NewItem) {
			int Num = 0;
			do {
				// The enum's ToString is the prefix, so it matches the prefixes the dedicated
				// adders use only when the enum member has the same spelling.
				Num++;
			} while (MyItemNames.Contains(NewItem.Type.ToString() + Num));
			MyItems.Add(NewItem.Type.ToString() + Num, NewItem);
			MyItemNames.Insert(0, NewItem.Type.ToString() + Num);
			Sort();
			return NewItem.Type.ToString() + Num;
		}

		/// <summary>
		/// Empty box named "BoxN".
		/// </summary>
		public Box AddBox(out string NewName) {
			Box BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("Box" + Num));

			BI = new Box();
			MyItems.Add("Box" + Num, BI);
			MyItemNames.Insert(0, "Box" + Num);
			NewName = "Box" + Num;
			Sort();
			return BI;
		}
		
		public RoundBox AddRoundBox(out string NewName) {
			RoundBox BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("RoundBox" + Num));

			BI = new RoundBox();
			MyItems.Add("RoundBox" + Num, BI);
			MyItemNames.Insert(0, "RoundBox" + Num);
			NewName = "RoundBox" + Num;
			Sort();
			return BI;
		}

		public Line AddLine(out string NewName) {
			Line BI = null;

			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains("Line" + Num));
			BI = new Line();
			MyItems.Add("Line" + Num, BI);
			MyItemNames.Insert(0, "Line" + Num);
			NewName = "Line" + Num;
			Sort();
			return BI;
		}
		/// <summary>
		/// Adds a caller-built shape named from its Type plus a number, returning the same shape
		/// and its new name.
		/// </summary>
		public Shape AddShape(Shape NewShape, out string NewName) {
			int Num = 0;
			do {
				Num++;
			} while (MyItemNames.Contains(NewShape.Type.ToString() + Num));

			MyItems.Add(NewShape.Type.ToString() + Num, NewShape);
			MyItemNames.Insert(0, NewShape.Type.ToString() + Num);
			NewName = NewShape.Type.ToString() + Num;
			Sort();
			return NewShape;
		}

		/// <summary>
		/// Removes the entry at Index from both collections and raises OnDelete; the item is not
		/// disposed. Throws for an index outside the list.
		/// </summary>
		public void Remove(int Index) {
			string Name = MyItemNames[Index];
			MyItemNames.RemoveAt(Index);
			MyItems.Remove(Name);

			// Raised after removal, so listeners see the library without the item.
			if (OnDelete != null) {
				OnDelete(Name);
			}
		}
		/// <summary>
		/// Removes an item by name. If the name is not found the collections are untouched, but
		/// OnDelete is raised in both cases.
		/// </summary>
		public void Remove(string Name) {
			int Index = -1;
			for (int I = 0; I < MyItemNames.Count; I++) {
				if (MyItemNames[I] == Name) {
					Index = I;
					break;
				}
			}
			// Index stays -1 when no name matched.
			if (Index > -1) {
				MyItemNames.RemoveAt(Index);
				MyItems.Remove(Name);
			}
			// Runs even when nothing was removed.
			if (OnDelete != null) { OnDelete(Name); }
		}

		/// <summary>
		/// Key lookup only; it does not check the name list.
		/// </summary>
		public bool Contains(string Name) {
			return MyItems.ContainsKey(Name);
		}

		/// <summary>
		/// Returns null for a null or unknown name instead of throwing, so callers can test the
		/// result.
		/// </summary>
		public ILibraryItem this[string Name] {
			get {
				// The null check comes first because Dictionary.ContainsKey throws on a null key.
				if (Name != null && MyItems.ContainsKey(Name) == true) {
					return MyItems[Name];
				}
				return null;
			}
		}

		/// <summary>
		/// Disposes every item and empties items, names and folders; OnDelete is not raised.
		/// </summary>
		public void Clear() {
			foreach (KeyValuePair<string, ILibraryItem> Pair in MyItems) {
				// Disposal happens while enumerating, before the dictionary is cleared, so every
				// item is disposed exactly once.
				Pair.Value.Dispose();
			}
			// Both name collections are cleared together so they stay in step.
			MyItems.Clear();
			MyItemNames.Clear();
			MyFolders.Clear();
		}

		/// <summary>
		/// Reverse lookup by reference: the key whose value is this exact object, or null when Obj
		/// is not a library item or not stored here.
		/// </summary>
		public string FindId(object Obj) {
			if (Obj is ILibraryItem) {
				ILibraryItem BI = (ILibraryItem)Obj;
				// A linear scan in dictionary order; if the same object were stored under two
				// keys, whichever comes first is returned.
				foreach (KeyValuePair<string, ILibraryItem> Pair in MyItems) {
					if (Pair.Value == BI) {
						return Pair.Key;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same reverse lookup as FindId, for a value already typed as ILibraryItem.
		/// </summary>
		public string GetName(ILibraryItem Item) {
			foreach (KeyValuePair<string, ILibraryItem> Pair in MyItems) {
				if (Pair.Value == Item) {
					return Pair.Key;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the timeline whose TimelineData is this exact object and returns its name, or
		/// null.
		/// </summary>
		public string GetName(TimelineData Data) {
			foreach (KeyValuePair<string, ILibraryItem> Pair in MyItems) {
				// The type check guards the cast to Timeline.
				if (Pair.Value.Type == LibraryItemTypes.Timeline) {
					if (((Timeline)Pair.Value).TimelineData == Data) {
						return Pair.Key;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Writes the binary and text items out as files in Folder, named by item key plus a fixed
		/// extension that matches what Load reads. Kinds without a case here (drawings, timelines,
		/// controls) write no file. A failure on one item is logged and reported, and the loop goes
		/// on with the next.
		/// </summary>
		public void SaveMedia(string Folder) {
			// Creates the folder if needed; Folder is joined to names by concatenation, so it
			// needs a trailing separator.
			if (Directory.Exists(Folder) == false) {
				Directory.CreateDirectory(Folder);
			}
			foreach (KeyValuePair<string, ILibraryItem> Pair in MyItems) {
				ILibraryItem BI = Pair.Value;

				// Items whose key would resolve outside Folder are skipped with no message.
				if (IsInFolder(Folder, Pair.Key) == false) {
					continue;
				}

				// Set before each write so that the error report can name the file that failed.
				string FileName = null;
				// The try wraps one item, so one bad file does not stop the rest.
				try {
					switch (BI.Type) {
						// The bitmap is saved as PNG under the key, which Load reads back from the
						// "image" element.
						case LibraryItemTypes.Image:
							FileName = Folder + Pair.Key + ".png";
							((HCImage)BI.Value).Save(Folder + Pair.Key + ".png");
							break;
						// GIF data is a stream, copied in 1024-byte blocks from position 0 so that
						// an earlier read does not shorten the copy.
						case LibraryItemTypes.GIF:
							GIFItem GI = (GIFItem)BI;
							int Num = 0;
							FileName = Folder + Pair.Key + ".gif";
							FileStream Writer = HCIO.FileOpenWrite(Folder + Pair.Key + ".gif");
							// The loop ends when Read returns 0; that last pass writes zero bytes,
							// which has no effect.
							byte[] Buffer = new byte[1024];
							// Rewinding is needed because the same stream may have been read
							// before.
							GI.Data.Position = 0;
							// A 2500-byte stream takes three full passes (1024, 1024, 452) and a
							// fourth that reads 0.
							do {
								Num = GI.Data.Read(Buffer, 0, 1024);
								// Writes only the Num bytes actually read, not the whole buffer.
								Writer.Write(Buffer, 0, Num);
							} while (Num > 0);
							Writer.Close();
							break;
						// Cursor data is copied the same way and always saved with .cur, while
						// Load takes the extension from the element.
						case LibraryItemTypes.Cursor:
							CursorItem CI = (CursorItem)BI;
							Num = 0;
							FileName = Folder + Pair.Key + ".cur";
							Writer = HCIO.FileOpenWrite(Folder + Pair.Key + ".cur");
							Buffer = new byte[1024];
							CI.Data.Position = 0;
							do {
								Num = CI.Data.Read(Buffer, 0, 1024);
								Writer.Write(Buffer, 0, Num);
							} while (Num > 0);
							Writer.Close();
							break;
						// Sound bytes are written in one call; a SoundLink has a different Type
						// and so writes nothing here.
						case LibraryItemTypes.Sound:
							SoundItem SI = (SoundItem)BI;
							FileName = Folder + Pair.Key + ".mp3";
							HCIO.SaveBytes(Folder + Pair.Key + ".mp3", (byte[])SI.Value);
							break;
						case LibraryItemTypes.Ogg:
							OggItem OI = (OggItem)BI;
							FileName = Folder + Pair.Key + ".ogg";
							HCIO.SaveBytes(Folder + Pair.Key + ".ogg", (byte[])OI.Value);
							break;
						// The item's value is cast to CSS and then to string, and the CSS, XML and
						// script cases all write text the same way.
						case LibraryItemTypes.CSSFile:
							CSSFile CSSItem = (CSSFile)BI;
							FileName = Folder + Pair.Key + ".css";
							HCIO.Save(Folder + Pair.Key + ".css", (string)(CSS)CSSItem.Value);
							break;
						case LibraryItemTypes.XMLFile:
							XMLFile XML = (XMLFile)BI;
							FileName = Folder + Pair.Key + ".xml";
							HCIO.Save(Folder + Pair.Key + ".xml", (string)(XMLSource)XML.Value);
							break;
						case LibraryItemTypes.ScriptFile:
							ScriptFile JS = (ScriptFile)BI;
							FileName = Folder + Pair.Key + ".js";
							HCIO.Save(Folder + Pair.Key + ".js", (string)(Script)JS.Value);
							break;
					}
				} catch (Exception E) {
					// Logs the full exception with the file name before the dialog is shown.
					Tools.TrackError("Save Media " + E.ToString() + " " + FileName);
					// The dialog is shown with a null owner; the localised message gets the file's
					// base name and folder, followed by the exception message.
					MessageForm.Show((HCForm)null, Lang.Get("ErrorSaveMedia", Path.GetFileNameWithoutExtension(FileName), Path.GetDirectoryName(FileName)) + "\r\n\r\n" + E.Message, Lang.Get("Save"), "Save", MessageBoxButtons.OK);
				}
			}
		}

		/// <summary>
		/// Reorders the name list (and the folder list) according to the "LibarySort" setting and
		/// returns true if anything moved. "SortNone" leaves both lists alone, "SortType" orders
		/// items by type, and any other value orders items and folders alphabetically.
		/// </summary>
		public bool Sort() {
			// Read on every call, so a changed setting takes effect at the next add or load.
			string SortMethod = SoftwareSettings.GetString("LibarySort", "SortNone");
			bool Done = false;
			bool DidSort = false;

			// With "SortNone" nothing changes and the result is false.
			if (SortMethod != "SortNone") {
				int SortType = 0;
				// SortType 1 means by type; every other value falls through to 0, alphabetical.
				if (SortMethod == "SortType") {
					SortType = 1;
				}
				string Name1 = null;
				string Name2 = null;
				string SortName1 = null;
				string SortName2 = null;

				// A bubble sort that repeats full passes until one pass makes no swap.
				do {
					Done = false;
					// Compares each neighbouring pair; a list of 0 or 1 names makes no pass.
					for (int I = 0; I < MyItemNames.Count - 1; I++) {
						Name1 = MyItemNames[I];
						Name2 = MyItemNames[I + 1];
						// The type rule swaps when the first item's Type is smaller, so higher
						// enum values end up first.
						if (SortType == 1) {
							// Items with the same Type keep their relative order, because equal
							// types never swap.
							if (MyItems[Name1].Type < MyItems[Name2].Type) {
								MyItemNames[I] = Name2;
								MyItemNames[I + 1] = Name1;
								Done = true;
								DidSort = true;
							}
						} else if (SortType == 0) {
							// The alphabetical rule uses the item's SortName, or its key when
							// SortName is null.
							SortName1 = MyItems[Name1].SortName;
							if (SortName1 == null) {
								SortName1 = Name1;
							}
							SortName2 = MyItems[Name2].SortName;
							if (SortName2 == null) {
								SortName2 = Name2;
							}
							// Case-insensitive comparison that swaps when the first is greater:
							// keys "b" then "A" give a positive result and become "A", "b".
							if (string.Compare(SortName1, SortName2, true) > 0) {
								MyItemNames[I] = Name2;
								MyItemNames[I + 1] = Name1;
								Done = true;
								DidSort = true;
							}
						}
					}
				} while (Done == true);

				// Folders are sorted only for alphabetical order; the type rule leaves them as
				// they are.
				if (SortType == 0) {
					LibraryFolder TheItem = null;
					do {
						Done = false;
						// Same bubble sort applied to the folder names.
						for (int I = 0; I < MyFolders.Count - 1; I++) {
							if (string.Compare(MyFolders[I].Name, MyFolders[I + 1].Name, true) > 0) {
								TheItem = MyFolders[I];
								MyFolders[I] = MyFolders[I + 1];
								MyFolders[I + 1] = TheItem;
								Done = true;
								DidSort = true;
							}
						}
					} while (Done == true);
				}
			}
			// True if either list changed during this call.
			return DidSort;
		}

		/// <summary>
		/// Produces the library element: all folders first, then each item in name-list order, so
		/// saved order follows the current sort.
		/// </summary>
		public string ToXml() {
			HCStringBuilder Builder = new HCStringBuilder();
			
			// Tab indentation and CRLF endings are written literally into the element.
			Builder.Append("\t<Library>\r\n");
			for (int I = 0; I < MyFolders.Count; I++) {
				Builder.Append(MyFolders[I].ToXml());
			}
			// Each item writes its own element given its key, which Load later reads back from the
			// "name" attribute.
			foreach (string Str in MyItemNames) {
				ILibraryItem BI = MyItems[Str];
				Builder.Append(BI.ToXml(Str));
			}
			Builder.Append("\t</Library>\r\n");

			return Builder.ToString();
		}

		/// <summary>
		/// False for a null or unknown name; otherwise the item's own AllowSkew.
		/// </summary>
		public bool AllowSkew(string Name) {
			if (Name != null && MyItems.ContainsKey(Name) == true) {
				return MyItems[Name].AllowSkew;
			}
			return false;
		}
		/// <summary>
		/// True for Sound and SoundLink items only; Ogg does not count, in line with HasAudio.
		/// </summary>
		public bool IsSound(string Name) {
			if (Name != null && MyItems.ContainsKey(Name) == true) {
				ILibraryItem BI = MyItems[Name];
				return BI.Type == LibraryItemTypes.Sound || BI.Type == LibraryItemTypes.SoundLink;
			}
			return false;
		}
		/// <summary>
		/// True only when the named item has type Timeline.
		/// </summary>
		public bool IsTimeline(string Name) {
			if (Name != null && MyItems.ContainsKey(Name) == true) {
				ILibraryItem BI = MyItems[Name];
				return BI.Type == LibraryItemTypes.Timeline;
			}
			return false;
		}
		/// <summary>
		/// Undo hook that restores an item: NewItem must be an UndoNameObject, or the cast throws.
		/// The name goes in at Index, but the Sort that follows can move it.
		/// </summary>
		public void AddItem(int Index, object NewItem) {
			UndoNameObject BI = (UndoNameObject)NewItem;
			// Adding a name that is still present makes Dictionary.Add throw after the list insert
			// has already happened.
			MyItemNames.Insert(Index, BI.Name);
			MyItems.Add(BI.Name, (ILibraryItem)BI.Object);
			// Re-sorting keeps the restored list in the configured order.
			Sort();
		}

		/// <summary>
		/// Undo hook that takes an item back out by name from both collections, without raising
		/// OnDelete or disposing it.
		/// </summary>
		public void RemoveItem(object NewItem) {
			UndoNameObject BI = (UndoNameObject)NewItem;
			// List.Remove deletes the first matching name only, which is enough while names are
			// unique.
			MyItemNames.Remove(BI.Name);
			MyItems.Remove(BI.Name);
		}

		/// <summary>
		/// Maps a movie cursor to the desktop cursor used in the editor; anything not listed,
		/// including CursorCustom, gives the arrow.
		/// </summary>
		public static HCCursor GetHCCursor(MovieCursors Cursor) {
			switch (Cursor) {
				case MovieCursors.CursorCrosshair:
					return HCCursor.Cross;
				case MovieCursors.CursorPointer:
					return HCCursor.Hand;
				case MovieCursors.CursorMove:
					return HCCursor.SizeAll;
				case MovieCursors.CursorNSResize:
					return HCCursor.SizeNS;
				case MovieCursors.CursorEWResize:
					return HCCursor.SizeWE;
				case MovieCursors.CursorNESWResize:
					return HCCursor.SizeNESW;
				case MovieCursors.CursorNWSEResize:
					return HCCursor.SizeNWSE;
				case MovieCursors.CursorText:
					return HCCursor.IBeam;
				// Wait and progress both map to WaitCursor, since a separate progress cursor is
				// not used here.
				case MovieCursors.CursorWait:
					return HCCursor.WaitCursor;
				case MovieCursors.CursorHelping:
					return HCCursor.Help;
				case MovieCursors.CursorProgress:
					return HCCursor.WaitCursor;
				case MovieCursors.CursorNone:
					return HCCursor.None;
				// Covers the default cursor and any value not listed above.
				default:
					return HCCursor.Arrow;
			}
		}

		/// <summary>
		/// Maps a movie cursor to CSS cursor text. The CursorNone and CursorCustom results are
		/// url(...) lists that contain literal "+MF+" fragments between double quotes and end with
		/// pointer as the fallback.
		/// </summary>
		public static string GetCSSCursor(MovieCursors Cursor, string CustomCursor) {
			switch (Cursor) {
				case MovieCursors.CursorCrosshair:
					return "crosshair";
				case MovieCursors.CursorPointer:
					return "pointer";
				case MovieCursors.CursorMove:
					return "move";
				// Both vertical and horizontal resize map to one-sided keywords ("n-resize",
				// "e-resize"), and the diagonal ones do the same below.
				case MovieCursors.CursorNSResize:
					return "n-resize";
				case MovieCursors.CursorEWResize:
					return "e-resize";
				case MovieCursors.CursorNESWResize:
					return "ne-resize";
				case MovieCursors.CursorNWSEResize:
					return "nw-resize";
				case MovieCursors.CursorText:
					return "text";
				case MovieCursors.CursorWait:
					return "wait";
				case MovieCursors.CursorHelping:
					return "help";
				case MovieCursors.CursorProgress:
					return "progress";
				// Uses an image file first and a .cur file second, then falls back to pointer.
				case MovieCursors.CursorNone:
					return "url('\"+MF+\"CursorNone.png'),url('\"+MF+\"CursorNone.cur'),pointer";
				// Quotes and spaces are removed from the custom name first: "My Cur" becomes
				// url('"+MF+"MyCur.cur'),pointer.
				case MovieCursors.CursorCustom:
					if (!string.IsNullOrEmpty(CustomCursor))
						return "url('\"+MF+\"" + CustomCursor.Replace("\"", string.Empty).Replace(" ", string.Empty) + ".cur'),pointer";
					// A null or empty custom name leaves the switch and returns "default".
					break;
			}
			// Also reached for any value without a case, including the plain default cursor.
			return "default";
		}
	}
}
