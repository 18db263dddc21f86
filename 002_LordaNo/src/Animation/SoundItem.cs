/*
 * Holds one library sound either as embedded bytes or, when IsLink is set, as MP3 and Ogg URLs,
 * and reports which of the two through Type, the editor image and the editor name. The byte
 * constructor makes an embedded sound, the parameterless and XML constructors make links, and the
 * copy constructor follows the kind of its source. The Editable attributes show properties
 * according to IsLink and IsPro, and most setters report only real changes through GlobalChange.
 * ToXml saves a self-closing element, while GetImageData decodes the bytes into waveform points
 * that Render draws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using LordaNo.CustomValues;
using LordaNo.Controls;
using LordaNo.Utilities;

namespace LordaNo.Animation
{
	 [Editable(Requires = new string[]{"!IsLink"})]
	 public class SoundItem : ILibraryItem, IEditableObject, IDisposable, IPropertyPreview
	 {
	 	  private byte[] MySound;
	 	  private string MyMP3Url = String.Empty;
	 	  private string MyOggUrl = String.Empty;
	 	  private string MyFolder;
	 	  private string MySource;
	 	  private string MyOgg;
			public event VObject OnDisposed;
			private bool MyIsLink;
			// ToXml omits the exportquality attribute while the value is still "Hz16".
			private string MyExportQuality = "Hz16";
			private bool MyDrawn;
			private double MySeconds;

	 	  public SoundItem(byte[] NewSound)
	 	  {
	 	  	MySound = NewSound;
	 	  }

			public SoundItem()
			{
				MyIsLink = true;
			}
			
	 	  // Marks the item as a link and reads only the mp3url, oggurl, ogg and exportquality
	 	  // attributes; any that are absent keep their defaults.
	 	  public SoundItem(XmlNode N)
	 	  {
	 	  	MyIsLink = true;
	 	  	if (N["mp3url"] != null) MyMP3Url = N["mp3url"].Value;
	 	  	if (N["oggurl"] != null) MyOggUrl = N["oggurl"].Value;
	 	  	if (N["ogg"] != null) MyOgg = N["ogg"].Value;
	 	  	if (N["exportquality"] != null) MyExportQuality = N["exportquality"].Value;
	 	  }
	 	  
	 	  // A link copy takes the two URLs; an embedded copy gets its own clone of the byte array
	 	  // plus the Ogg reference and export quality, so the two copies share no array. Folder
	 	  // and source are copied for both kinds.
	 	  public SoundItem(SoundItem NewSound)
	 	  {
				if (NewSound.IsLink) {
					MyIsLink = true;
					MyMP3Url = NewSound.MP3Url;
					MyOggUrl = NewSound.OggUrl;
				}
				else {
	 	  		MySound = (byte[])((byte[])NewSound.Value).Clone();
					MyOgg = NewSound.OggFile;
					MyExportQuality = NewSound.ExportQuality;
				}
				MyFolder = NewSound.Folder;
				MySource = NewSound.Source;
	 	  }

			public bool IsLink
			{
				get { return MyIsLink; }
			}

			public bool AllowReload
			{
				get { return !String.IsNullOrEmpty(Source) && File.Exists(Source); }
			}

			public bool HasScriptId
			{
				get { return false; }
			}
			
			public bool HasVerticalText
			{
				get { return false; }
			}

			public bool HasWebPage
			{
				get { return false; }
			}

			public bool HasOuterBorder
			{
				get { return false; }
			}

			public int RotateDivision
			{
				get { return 0; }
			}
			
			public bool AllowInTimeline
			{
				get { return true; }
			}

			public bool AllowRename
			{
				get { return true; }
			}

			public bool AllowSave
			{
				get { return true; }
			}

			public bool AllowInMovie
			{
				get { return true; }
			}

			public bool AllowConvertToImage
			{
				get { return false; }
			}
	
			public bool ContainsImages
			{
				get { return false; }
			}
	
			public bool ContainsImage(string Image)
			{
				return false;
			}
	
			public bool AllowFlip
			{
				get { return false; }
			}
	
			public bool AllowSkew
			{
				get { return false; }
			}
			
			public bool AllowEdit
			{
				get { return false; }
			}

			public string Folder
			{
				get { return MyFolder; }
				set { MyFolder = value; }
			}
			
			public byte[] Sound
			{
				get { return MySound; }
				set
				{
					// The comparison is by reference, so changing the contents of the same array
					// raises no notification.
					if (MySound != value) {
						MySound = value;
						GlobalChange.ChangeValue(this, "Sound");
					}
				}
			}
			
	   [Editable(ReadOnly = true, Requires = new string[] { "SourceExists", "!IsLink" })]
			public string Source
			{
				get { return MySource; }
				set { MySource = value; }
			}
			
			public bool SourceExists
			{
				get { return MySource != null && File.Exists(MySource); }
			}

			// Keeps OggFile pointing at its item after an item named OldName is renamed; other
			// names leave it alone.
			public void Rename(string OldName, string NewName)
			{
				if (MyOgg == OldName) MyOgg = NewName;
			}
			
		[Editable(Choice = new string[] { "#LibraryOgg" }, Requires = new string[] { "IsPro", "!IsLink" }, Help = "~OggFileHelp")]
			public string OggFile
			{
				get { return MyOgg; }
				set
				{
					if (MyOgg != value) {
						MyOgg = value;
						GlobalChange.ChangeValue(this, "Ogg");
					}
				}
			}

			[Editable(Requires = new string[] { "IsLink" }, Help = "~MP3UrlHelp")]
			public string MP3Url
			{
				get { return MyMP3Url; }
				set
				{
					if (MyMP3Url != value) {
						MyMP3Url = value;
						GlobalChange.ChangeValue(this, "MP3Url");
					}
				}
			}

			public bool IsPro
			{
				get { return Keyboard.F5; }
			}
			
			[Editable(Requires = new string[] { "IsPro", "IsLink" }, Help = "~OggSoundUrlHelp")]
			public string OggUrl
			{
				get { return MyOggUrl; }
				set
				{
					if (MyOggUrl != value) {
						MyOggUrl = value;
						GlobalChange.ChangeValue(this, "OggUrl");
					}
				}
			}

		[Editable(Choice = new string[] {"~Hz8", "~Hz11.025", "~Hz12", "~Hz16", "~Hz22.05", "~Hz24", "~Hz32", "~Hz44.1", "~Hz48" }, Requires = new string[] { "!IsLink" }, Help = "~ExportQualityHelp")]
			public string ExportQuality
			{
				get { return MyExportQuality; }
				set
				{
					if (MyExportQuality != value) {
						MyExportQuality = value;
						GlobalChange.ChangeValue(this, "ExportQuality");
					}
				}
			}
			
			public LibraryItemTypes Type
			{
				get
				{
					if (MyIsLink) return LibraryItemTypes.SoundLink;
					return LibraryItemTypes.Sound;
				}
			}
			
			public ILibraryItem Duplicate()
			{
				return new SoundItem(this);
			}
				
	 	  public HCSize DefaultSize
	 	  {
	 	  	get { return new HCSize(100, 100); }
	 	  }

			public int ValueLength
			{
				get
				{
					if (MySound == null) return 0;
					return MySound.Length;
				}
			}
			
	  		// Unlike Sound, this setter raises no change notification; a value that isn't a byte
	  		// array throws InvalidCastException.
	  		public object Value
	  		{
	  			get
	  			{
	  				return MySound;
	  			}
	  			
	  			set
	  			{
	  				MySound = (byte[])value;
	  			}
	  		}

			// Drops the bytes and raises OnDisposed. A call through the IDisposable interface,
			// such as a using block, reaches the explicit Dispose below instead, which only drops
			// the bytes.
			public void Dispose()
			{
				if (MySound != null) MySound = null;
	 		 	if (OnDisposed != null) OnDisposed(this);
			}

			// The element name follows IsLink; each attribute is written only when non-empty, and
			// exportquality only when it differs from "Hz16".
			public string ToXml(String Name)
			{
				HCStringBuilder Xml = new HCStringBuilder();
				
				if (IsLink) {
					Xml.Append("\t\t<SoundLink name=\"" + Name.AttEncode() + "\"");
				}
				else {
					Xml.Append("\t\t<Sound name=\"" + Name.AttEncode() + "\"");
				}
				if (!String.IsNullOrEmpty(MyFolder)) Xml.Append(" folder=\"" + MyFolder.AttEncode() + "\"");
				if (!String.IsNullOrEmpty(MySource)) Xml.Append(" source=\"" + MySource.AttEncode() + "\"");
				if (!String.IsNullOrEmpty(MyMP3Url)) Xml.Append(" mp3url=\"" + MyMP3Url.AttEncode() + "\"");
				if (!String.IsNullOrEmpty(OggUrl)) Xml.Append(" oggurl=\"" + MyOggUrl.AttEncode() + "\"");
				if (!String.IsNullOrEmpty(OggFile)) Xml.Append(" ogg=\"" + MyOgg.AttEncode() + "\"");
				if (ExportQuality != "Hz16") Xml.Append(" exportquality=\"" + MyExportQuality.AttEncode() + "\"");
				
				Xml.Append(" />\r\n");
				
				return Xml.ToString();
			}
			
			public HCImage GetEditorImage()
			{
				if (IsLink) {
					return ImageManager.Get("SoundLink");
				}
				else {
					return ImageManager.Get("Sound");
				}
			}
			
		public LangText GetEditorName()
		{
			if (IsLink) {
				return new LangText("~SoundLink");
			}
			else {
				return new LangText("~Sound");
			}
		}
		
		public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
		{
			// Adds a quoted script id on a second line, then draws the text inset 4 pixels from
			// the left edge.
			if (!String.IsNullOrEmpty(ScriptId)) Name = Name + "\r\n\"" + ScriptId + "\"";
			if (Name != null) Art.DrawTextInCenterLeft(Canvas, Name, Art.TextHeight, TextBrush, new HCRectangle(Box.Left + 4, Box.Top, Box.Width - 4, Box.Height));
		}
			
		  void IDisposable.Dispose()
		  {
		  	if (MySound != null) MySound = null;
		  }

			private bool Drawn
			{
				get { return MyDrawn; }
				set { MyDrawn = value; }
			}
			
			public string SortName
			{
				get { return null; }
			}

			public double Seconds
			{
				get { return MySeconds; }
				set { MySeconds = value; }
			}
			
			public double GetEditorImageRatio()
			{
				return 0.2;
			}

			private List<int> MyWaveData;
			
			// Links give null. Otherwise the bytes are written to a temporary MP3, converted to
			// WAV and reduced to drawing points, and the list is cached. The empty list is stored
			// before the try, so if any step throws, that empty list stays cached and later calls
			// return it without trying again.
			public List<int> GetImageData()
			{
				if (IsLink) return null;
				if (MyWaveData != null) return MyWaveData;
				MyWaveData = new List<int>();
				try {
					// The file names are fixed, so each call overwrites the files left by the
					// previous one.
					string TempFolder = SystemInformation.TempFolder + Path.DirectorySeparatorChar;
					string MP3Path = TempFolder + "Temp.mp3";					
					string WAVPath = TempFolder + "Temp.wav";					
					HCIO.SaveBytes(MP3Path, MySound);
					Lame.MP3ToWav(MP3Path, WAVPath);
					WaveFile File = new WaveFile(WAVPath);
					// The duration from GetDrawData600 lands in this local, not in the Seconds
					// property.
					double Seconds = 0;
					MyWaveData = File.GetDrawData600(ref Seconds);
				}
				catch {
				}
				return MyWaveData;
			}
			
			public void Render(HCGraphics Canvas, HCRectangle Box, PushButtonState Mouse, object State)
			{
				MyWaveData = GetImageData();

				// Drawing needs at least two points. Values are mapped onto a 0 to 200 scale
				// across the box height, so LastY 100 starts the first segment on the centre line.
				// Example: Box.Height 50 gives EachHeight 0.25, placing value 100 at Top+25 and 0
				// at Top.
				if (MyWaveData != null && MyWaveData.Count > 1) {
					int LastY = 100;
					double EachWidth = (double)Box.Width / MyWaveData.Count;
					double EachHeight = (double)Box.Height / 200;
					for (int I = 0; I < MyWaveData.Count; ++I) {
						Canvas.DrawLine(
							ArtColors.InputTextPen,
							Box.Left + (int)Math.Round((I - 1) * EachWidth),
							Box.Top + (int)Math.Round(LastY * EachHeight),
							Box.Left + (int)Math.Round(I * EachWidth),
							Box.Top + (int)Math.Round(MyWaveData[I] * EachHeight));
							LastY = MyWaveData[I];
					}
				}
				
				// The red centre line is drawn even when there is no waveform data, so links and
				// failed decodes still show it.
				Canvas.DrawLine(
					IconColors.RedPen,
					Box.Left,
					Box.Top + Box.Height / 2,
					Box.Right,
					Box.Top + Box.Height / 2);
			}
	 }
}
