/*
 * Turns a Loader's settings into the HTML rows and CSS rules of a loading indicator, decodes sound
 * waveforms in the background, and shortens base64 text for output into script. LoaderToHTML and
 * LoaderToCSS repeat the same visibility tests for text, image, bar and percentage, so the classes
 * one emits match the rules the other writes. GetWaveData and CollectWaveData share the static
 * MySounds cache: a first request queues a background decode, and later requests read the stored
 * result. SoundOnDisposed drops a sound's entry once that sound is disposed. Base64ToString works
 * on its own, collapsing long runs of one character into script expressions.
 */
using System;
using System.Collections.Generic;

using PeldeLia;
using PeldeLia.Utilities;
using LordaNo;
using LordaNo.Animation;
using LordaNo.Utilities;
using LordaNo.CustomValues;

namespace DalraNia.Exporters
{
	internal class HTMLExportItems
	{
		/// <summary>
		/// Holds CollectWaveData as the callback passed to HCSafeThread.Start. It is assigned on
		/// the first GetWaveData call that starts a decode.
		/// </summary>
		private static VObject CollectWaveDataHandler;

		///////////////////////////////////////////////////////
		/// 
		/// Constructor
		///
		///////////////////////////////////////////////////////

		public HTMLExportItems() { }

		///////////////////////////////////////////////////////
		/// 
		/// Loader
		///
		///////////////////////////////////////////////////////

		public static string LoaderToHTML(Loader MyLoader, Library Lib, WebAppExport App)
		{
			// Every quote is written as backslash plus quote, so the markup is meant to sit inside
			// a double-quoted string literal in generated script. When no part is visible, the
			// method returns an empty string.
			HCStringBuilder Out = new HCStringBuilder();

			// The bar shows for a Custom loader only when it is enabled and at least 5 by 5 pixels; a
			// Basic loader always shows it. LoaderToCSS repeats this test, and the two must
			// agree.
			bool Bar = MyLoader.ShowLoaderBar && MyLoader.LoaderType == LoaderTypes.Custom && (MyLoader.LoaderBarSize.X >= 5 && MyLoader.LoaderBarSize.Y >= 5) ? true : (MyLoader.LoaderType == LoaderTypes.Basic ? true : false);
			// Percentage and text appear only for Custom loaders, and text also needs a non-empty
			// LoaderText.
			bool Percentage = MyLoader.ShowLoaderPercentage && MyLoader.LoaderType == LoaderTypes.Custom;
			bool Text = MyLoader.ShowLoaderText && MyLoader.LoaderType == LoaderTypes.Custom && !String.IsNullOrEmpty(MyLoader.LoaderText);
			// ShowDrarevex forces the built-in image regardless of loader type. A custom image also
			// requires the named item to exist in the library.
			bool Img = (Loader.ShowHippo || (MyLoader.ShowLoaderImage && MyLoader.LoaderType == LoaderTypes.Custom && !String.IsNullOrEmpty(MyLoader.LoaderImage) && Lib.Contains(MyLoader.LoaderImage)));

			// Rows go out in a fixed order: text, image, bar, percentage.
			if(Bar || Percentage || Text || Img)
			{
				Out.Append("<table id=\\\"L\\\" class=\\\"Loader\\\">");

				if(Text)
				{
					Out.Append("<tr><td class=\\\"LoaderText\\\">" + Tools.HtmlEncode(MyLoader.LoaderText) + "</td></tr>");
				}

				if(Img)
				{
					if(Loader.ShowHippo)
					{
						// The built-in image is fixed at 32 by 32 px, which matches the 32 px that
						// LoaderToCSS adds to the height for it.
						Out.Append("<tr><td ><img src=\\\"data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAACAAAAAgCAYAAAEEfUpiAAAAB3RJTUUH3QcTFR0pNcsU2wAAAAlwSFlzAAAOwgAADsIBFShKgAAAAARnQU1BAACxjwv8YQUAAAbmSURBVHja7Rd9UJNl/Pe+78Y+nMONEYmuMRHTFAlMk0TNk1IHplkXaXYl15lXV10flmZ3lpdeX2eXlUIll2iZqEliiBlOFEuYfASiIsIG2/gYY4w19r29Pc+rmxuwnP1R//S7e/c8v++v5/097wCGAIF/OjWl+pam9fECIQ9ImqbZlaWKeN4oNmL5gHS7LV9iqVkP1hOtjbUAI9oo2gl0RlYBuJxaIDCCiXFSObC5AmD5RXu0ahgRLOYLjUZDZW/FMTkdsLn3U6A5nOsCiclpIQqktvVQh5+JweFYARVljehpAMtA5nWipnm/+cSB6dgkH+Mmk+md4t0xdF5e3gq4bag5m0Ybu0/3GbqK7RgPpOXPFwgKurXbxXfIdl0PEhVzjJ/Z2Y2ipb3gdOhA27wUNJqWo+TBXUS/38rYOGfAlX3QClEsnjpQygDDwQW7kw8ClI9YIgEymGnjf5szejQbxNEmiGKbYJx8OQ1FRUVUSaGU1rVX1/sFK48vp+vPveGLOHWUyIs31ti+nmNWtE4I6X8YpecGLZpst8c7u+3SE3HBPL5gKky+tzCWIAgjcUNYVLidMPH5LLT3BAQNBgLSF6YCQbChpFwBj2dfBIdNAx3Gt2FywiF0QjatZRrRfvU7NY8HIcoYPB5/NG5QzP8RKVMMLo3ZAjYr8u2zy0na6/6kunx19EhpxMfTkDrnApMpSVE3jyDJZugcb8kGlrq58IVwdbhjfCa0Nn1ta22s4Q/lXWsggc0REUwNTh6cQff31oQI3Dtnh2tSystcnIHT0Z/3U4Ho+aFGuj07Ho24lf8doBanomcm3jvt+mOD1tazwXzWrQzUVs5g5o/b7f5IWSzNEsUyZ0qMHhPekCMpIY9JNO3dYTLUlQtFCxlaw/n734y5M55pp8167bhflhii+LSyeG6hsauSwfWdFMxblAJjZS+Az4eH2U6QJb0HA4MTQSSK/VAslmxgItBc3fdn/lag0csdUMYwfWYSs4okD8G7719PnS+YAkeOHIW+znffCkSgvrLHU178DCUUhqYydAgOhRlzayk8cySqU8OVMTjsbmb1uN0hdLfLCbxRk/DWhybr4UvhPFSdaWFWi6k3hG42GuBceQOzJ2sr1saGM5A8YxXEy14EcVx8aOjz8kGC2llQUJDMcjlNYXPsbt+PQk2Axqo68BE4RxpYxJ/g9mrA2l8BGVn5K//2IM3NOqCrPf3U+JgYPFgHAvSOS68BvlBQ/e4k2VEjjgJISn4FEpIekSpWtxWFc6BUKotIxWrNrhEL2DTlMbxyebE5YyTD25masdO5bt26EwyCrqtNeFQX7xajcf06nZ+f/1iwMAqVUl/ZP3Cs8C76xIEUWqdhRjwf/gcMqDxPdbZ/471U+yStU+/y2e32tZjuchj3NVQ9TOP7vO63DLrfdPl3RKaG6hO37XEIWMyqiy2Nz0/14xyuFF1HFvB6rOgVdKAhOIiuIyfMXHhav3LVS6llZWUhr9UtA0AZohsPcvu6q9Z2tZckG/SnCHPfH8iBDbxegK4ePqQvmAhRUX8/W0lqFDqRCWicbVb19FLz5HK5Y1gAyJmiR6/8zGU3xEjGztH/8dub07TX9o9o0OUiwOWLhZSZ4xmcy0+Ee9KKYNmyZdDW1galxU9Db9cBiOKOg2n3HYXMzExQqVTQVLcFVUk+uOf7qxPWr19vIIKcP1B96tlzp0r3wAB6aVNSUMOo8BnpdGhYL56OPhtu5kCxhCAcMxtN/MvoK0wblL0AokXpYBtsQS3RILsCEI3bu1smkz0XXLc0p70XEhMj6z1BDr+NvKj3/cZfhtF9Xiuin7yJ+xzocePhRjFWvF7n1uPf3/15d0dpZN4RRAs90HbVGNw+UDfVQ5emdUT5vm494O97t9MJQtFyuHKl5RB2TSDFRedPrizTXvshYud+GBggIXHaCoge0xaxTpc+Hoy6n2HB8lK1bOKSKaTJULPxnzjHMCnlVViQfRDSMmrAYsmAnk4LU4mQ8vto0HeY0Z+dlYxcVk4JSMY9Ch3NX8jr6upWEW2XCwYvKHP/9bkaxRFD8oOqPJLLi9PfrjKLLYD07Mazz7zOk06d35SWPPsDz+3a4AmkYDabTfgMpF2s2qS6XLuNjESRpLhw/6Iz9dKEWQ8hlDmFyMZ9Dec3VjfXfRDRZKUoHsxaXFErlc1a5P+LEGW3dh5UKZ99pEd3Mqzj6bM/drV2Tty4ZMmSPESyBfOxDZtVe1ilzM026H4NayMlfbuzRZewQaFQfIVtDIt48+bN4pycnGwOh5Pm8XiENputp76+vnLNmjXVNzKm4Rawbdu2mKVLl2bx+XxsYzS2gQ5cZW5uripSG/8a/AVKgiR9ZzfJ2AAAAABJRU5ErkJggg==\\\" style=\\\"width:32px;height:32px;position:relative;padding-bottom:2px;display:block;padding-left:" + 44 + "px\\\" /></td></tr>");
					}
					else
					{
						HCImage Bitmap = null;
						float BitmapScale = 1;

						if(Img)
						{
							// Img has already confirmed through Lib.Contains that this key exists.
							ILibraryItem LibraryItem = Lib[MyLoader.LoaderImage];

							if(LibraryItem.Type == LibraryItemTypes.Image)
							{
								BitmapItem Item = (BitmapItem)LibraryItem;
								// The file path is built even when the image is embedded, but it
								// is used only in the non-embedded branch.
								string Src = GetImageFilename(MyLoader.LoaderImage, Item.Export);

								if(Item.Bitmap != null)
								{
									Bitmap = Item.Bitmap;

									// With a 200 px bar, LoaderImageSize 50 and a 400x300 bitmap,
									// Width2 is 100 and the scale is 0.25. The image is then drawn
									// at 100x75 px with (200 - 100) / 2 = 50 px of left padding,
									// which centres it.
									int Width = 120;
									if(Bar) Width = (int)MyLoader.LoaderBarSize.X;

									float Width2 = Width * MyLoader.LoaderImageSize.Value * 0.01F;
									BitmapScale = Width2 / Bitmap.Width;

									// An embedded image closes the string literal and concatenates
									// the variable named by GetBase64VariableName. Any other image
									// concatenates MF with the encoded file name instead.
									if(Lib[MyLoader.LoaderImage] != null && Lib[MyLoader.LoaderImage].Type == LibraryItemTypes.Image && ((BitmapItem)Lib[MyLoader.LoaderImage]).Embed)
									{
										Out.Append("<tr><td ><img src=\\\"\"+" + HTMLExporter.GetBase64VariableName(MyLoader.LoaderImage) + "+\"\\\" style=\\\"width:" + (int)Math.Round(Bitmap.Width * BitmapScale) + "px;height:" + (int)Math.Round(Bitmap.Height * BitmapScale) + "px;position:relative;padding-bottom:" + MyLoader.LoaderImageBorderWidth + "px;padding-left:" + ((Width - Width2) / 2f) + "px\\\" /></td></tr>");
									}
									else
									{
										Out.Append("<tr><td ><img src=\\\"\"+MF+\"" + Tools.AttEncode(Src) + "\\\" style=\\\"width:" + (int)Math.Round(Bitmap.Width * BitmapScale) + "px;height:" + (int)Math.Round(Bitmap.Height * BitmapScale) + "px;position:relative;padding-bottom:" + MyLoader.LoaderImageBorderWidth + "px;padding-left:" + ((Width - Width2) / 2f) + "px\\\" /></td></tr>");
									}
								}
							}
						}
					}
				}

				if(Bar)
				{
					// The bar starts empty, because LoaderToCSS gives LoaderBar width:0%.
					Out.Append("<tr><td class=\\\"LoaderBorder\\\"><div id=\\\"LB\\\" class=\\\"LoaderBar\\\"></div></td></tr>");
				}

				if(Percentage)
				{
					// The percentage cell starts at 0%.
					Out.Append("<tr><td id=\\\"LP\\\" class=\\\"LoaderPercent\\\">0%</td></tr>");
				}

				Out.Append("</table>");
			}

			return Out.ToString();
		}

		/// <summary>
		/// Writes the LoaderText, LoaderPercent, LoaderBorder, LoaderBar and Loader rules used by
		/// LoaderToHTML's markup. The 1x1 image exists only to get a graphics context for measuring
		/// text, and both are disposed before returning.
		/// </summary>
		public static string LoaderToCSS(Loader MyLoader, Library Lib, HCColor BackColor, HCSize MaxSize)
		{
			HCStringBuilder Out = new HCStringBuilder();

			HCImage Img = new HCImage(1, 1);
			HCGraphics G = HCGraphics.FromImage(Img);

			bool Bar = MyLoader.ShowLoaderBar && MyLoader.LoaderType == LoaderTypes.Custom && (MyLoader.LoaderBarSize.X >= 5 && MyLoader.LoaderBarSize.Y >= 5) ? true : (MyLoader.LoaderType == LoaderTypes.Basic ? true : false);

			bool Percentage = MyLoader.ShowLoaderPercentage && MyLoader.LoaderType == LoaderTypes.Custom;
			bool Text = MyLoader.ShowLoaderText && MyLoader.LoaderType == LoaderTypes.Custom && !String.IsNullOrEmpty(MyLoader.LoaderText);
			bool Pic = (Loader.ShowHippo || (MyLoader.ShowLoaderImage && MyLoader.LoaderType == LoaderTypes.Custom && !String.IsNullOrEmpty(MyLoader.LoaderImage) && Lib.Contains(MyLoader.LoaderImage)));

			int TotalH = 0;

			// The defaults of 120 by 18 px apply to Basic loaders and to any loader whose bar is
			// hidden.
			int W = 120;
			int H = 18;

			if(Bar && MyLoader.LoaderType == LoaderTypes.Custom)
			{
				W = (int)Math.Round(MyLoader.LoaderBarSize.X);
				H = (int)Math.Round(MyLoader.LoaderBarSize.Y);
			}

			// The box is kept 20 px inside MaxSize. For example, a 150 px bar with MaxSize.Width
			// 100 becomes 80 px.
			if(W > MaxSize.Width - 20) W = MaxSize.Width - 20;
			if(H > MaxSize.Height - 20) H = MaxSize.Height - 20;

			if(Bar) TotalH += H;

			HCImage Bitmap = null;
			float BitmapScale = 1;

			if(Pic)
			{
				if(Loader.ShowHippo)
				{
					TotalH += 32 + MyLoader.LoaderImageBorderWidth;
				}
				else
				{
					ILibraryItem LibraryItem = Lib[MyLoader.LoaderImage];

					if(LibraryItem.Type == LibraryItemTypes.Image)
					{
						BitmapItem Item = (BitmapItem)LibraryItem;

						if(Item.Bitmap != null)
						{
							Bitmap = Item.Bitmap;

							// The image is scaled from the clamped W, so a clamped bar also
							// shrinks the image.
							float Width2 = W * MyLoader.LoaderImageSize.Value * 0.01F;
							BitmapScale = Width2 / Bitmap.Width;

							TotalH += (int)(BitmapScale * Bitmap.Height) + MyLoader.LoaderImageBorderWidth;
						}
					}
				}
			}

			int DistanceFromBottomText = 0;

			HCFont FontText = null;

			if(Text)
			{
				Out.Append(".LoaderText{" + MyLoader.LoaderTextFont.ToFontCSS() + "color:" + Tools.FromColor(MyLoader.LoaderTextColor) + ";");

				FontText = new HCFont(MyLoader.LoaderTextFont.GetFontName(), MyLoader.LoaderTextFont.FontSize, MyLoader.LoaderTextFont.GetFontStyle());
				// The text is measured wrapped to W, so long text that spans several lines raises
				// the measured height.
				HCSizeD ST = G.MeasureString(MyLoader.LoaderText, FontText, W, Art.SFormat);

				// Left alignment is left out and falls back to the default.
				if(MyLoader.LoaderTextFont.Align != HAligns.Left)
					Out.Append("text-align:" + Tools.StringToLower(MyLoader.LoaderTextFont.Align.ToString()) + ";");

				Out.Append("font-size:" + MyLoader.LoaderTextFont.FontSize + "px;");

				// The cell height is a multiple of the text height: once for Bottom, twice for
				// Middle and three times for Top. Measuring 14.6 px with Middle gives (int)29.2 =
				// 29 px.
				switch(MyLoader.LoaderTextFont.VerticalAlign)
				{
					case VAligns.Bottom: DistanceFromBottomText = (int)ST.Height; break;
					case VAligns.Middle: DistanceFromBottomText = (int)(ST.Height * 2); break;
					case VAligns.Top: DistanceFromBottomText = (int)(ST.Height * 3); break;
				}

				Out.Append("vertical-align:top;padding:0;");

				Out.Append("width:" + W + "px;height:" + DistanceFromBottomText + "px;}");

				TotalH += DistanceFromBottomText;
			}

			int DistanceFromBottomPercentage = 0;

			HCFont FontPerc = null;

			if(Percentage)
			{
				Out.Append(".LoaderPercent{" + MyLoader.LoaderPercentageFont.ToFontCSS() + "color:" + Tools.FromColor(MyLoader.LoaderPercentageColor) + ";");

				FontPerc = new HCFont(MyLoader.LoaderPercentageFont.GetFontName(), MyLoader.LoaderPercentageFont.FontSize, MyLoader.LoaderPercentageFont.GetFontStyle());
				// "100%" is measured because it is the widest value the cell shows.
				HCSizeD ST = G.MeasureString("100%", FontPerc, W, Art.SFormat);

				if(MyLoader.LoaderPercentageFont.Align != HAligns.Left)
					Out.Append("text-align:" + Tools.StringToLower(MyLoader.LoaderPercentageFont.Align.ToString()) + ";");

				Out.Append("font-size:" + MyLoader.LoaderPercentageFont.FontSize + "px;");

				// The multipliers here run the other way from the text's, and the cell is
				// bottom-aligned instead of top-aligned.
				switch(MyLoader.LoaderPercentageFont.VerticalAlign)
				{
					case VAligns.Top: DistanceFromBottomPercentage = (int)ST.Height; break;
					case VAligns.Middle: DistanceFromBottomPercentage = (int)(ST.Height * 2); break;
					case VAligns.Bottom: DistanceFromBottomPercentage = (int)(ST.Height * 3); break;
				}

				Out.Append("vertical-align:bottom;padding:0;");

				Out.Append("width:" + W + "px;height:" + DistanceFromBottomPercentage + "px;}");

				TotalH += DistanceFromBottomPercentage;
			}

			if(Bar)
			{
				HCColor Border = MyLoader.LoaderBarBorderColor;
				HCColor BarColor = MyLoader.LoaderBarColor;
				HCColor BarBack = MyLoader.LoaderBarBackColor;

				// A Basic loader ignores its own colours and derives them from the page
				// background. A background averaging below 128 counts as dark, and its bar is
				// drawn lighter; for example (40,40,40) averages 40, so the border is adjusted by
				// +60 and the bar by +30.
				if(MyLoader.LoaderType == LoaderTypes.Basic)
				{
					if((BackColor.R + BackColor.G + BackColor.B) / 3 < 128)
					{
						BarBack = Art.Adjust(BackColor, -20);
					}
					else
					{
						BarBack = Art.Adjust(BackColor, 20);
					}

					if((BackColor.R + BackColor.G + BackColor.B) / 3 < 128)
					{
						Border = Art.Adjust(BackColor, 60);
					}
					else
					{
						Border = Art.Adjust(BackColor, -60);
					}

					if((BackColor.R + BackColor.G + BackColor.B) / 3 < 128)
					{
						BarColor = Art.Adjust(BackColor, 30);
					}
					else
					{
						BarColor = Art.Adjust(BackColor, -30);
					}
				}

				// LoaderBorder is the fixed-size track; LoaderBar inside it is grown from 0%.
				Out.Append(".LoaderBorder{width:" + W + "px;height:" + H + "px;background-color:" + Tools.FromColor(BarBack) + ";");

				// Non-Custom loaders always get a 2 px border; a Custom loader gets one only when its
				// border width is above zero.
				if(MyLoader.LoaderType != LoaderTypes.Custom || MyLoader.LoaderBarBorderWidth > 0)
				{
					int BorderWidth = 2;

					if(MyLoader.LoaderType == LoaderTypes.Custom)
						BorderWidth = MyLoader.LoaderBarBorderWidth;

					Out.Append("border:" + BorderWidth + "px solid " + Tools.FromColor(Border) + ";padding:0;font-size:1px;");
				}

				Out.Append("}.LoaderBar{position:relative;background-color:" + Tools.FromColor(BarColor) + ";font-size:1px;width:0%;height:100%;margin:0;}");
			}

			Out.Append(".Loader{width:" + W + "px;}");

			// The graphics object is disposed before the image it draws on.
			G.Dispose();
			Img.Dispose();

			return Out.ToString();
		}

		///////////////////////////////////////////////////////
		/// 
		/// Bitmaps and Sounds
		///
		///////////////////////////////////////////////////////

		private static string GetImageFilename(string Filename, ImageExport Export)
		{
			// Quotes are removed and an extension is added, so "a\"b" with a non-JPEG export
			// becomes "ab.png".
			if(Export == ImageExport.ImageExportJPEG)
			{
				return Filename.Replace("\"", string.Empty) + ".jpg";
			}
			else
			{
				return Filename.Replace("\"", string.Empty) + ".png";
			}
		}

		/// <summary>
		/// A null value means a decode has been queued but has not yet stored data.
		/// </summary>
		private static Dictionary<SoundItem, List<int>> MySounds = new Dictionary<SoundItem, List<int>>();

		/// <summary>
		/// The first call for a sound records a null entry and starts a background job, then
		/// returns null. Later calls return null until the job stores the data, so a sound is never
		/// decoded twice at once. The dictionary is locked on its own, not with the jobs' lock, so
		/// a caller does not wait for a running decode.
		/// </summary>
		public static List<int> GetWaveData(SoundItem Item)
		{
			lock(MySounds)
			{
				if(MySounds.ContainsKey(Item))
				{
					return MySounds[Item];
				}

				MySounds.Add(Item, null);
			}

			// The lock is released before the thread starts, so a caller never waits on the
			// decode.
			if(CollectWaveDataHandler == null)
				CollectWaveDataHandler = CollectWaveData;

			HCSafeThread.Start(HTMLExportItems.CollectWaveDataHandler, Item);

			return null;
		}

		private static void SoundOnDisposed(object Obj)
		{
			SoundItem Sound = (SoundItem)Obj;

			lock(MySounds)
			{
				if(MySounds.ContainsKey(Sound))
				{
					MySounds.Remove(Sound);
				}
			}
		}

		/// <summary>
		/// Runs on a background thread with a SoundItem whose Value must be a byte array. If Value
		/// is null, nothing is stored and no change is signalled.
		/// </summary>
		public static void CollectWaveData(object Obj)
		{
			SoundItem Sound = (SoundItem)Obj;

			byte[] B = (byte[])Sound.Value;

			if(B != null)
			{
				// Subscribing here means a disposed sound drops its cache entry, and the next
				// GetWaveData call decodes it again.
				Sound.OnDisposed += HTMLExportItems.SoundOnDisposed;

				// Seconds goes by ref to GetDrawData, and whatever that returns is written back to
				// the sound.
				double Seconds = Sound.Seconds;

				try
				{
					// Every decode writes the same Temp.mp3 and Temp.wav paths. This type-wide
					// lock runs one decode at a time so they cannot overwrite each other's files.
					lock(typeof(HTMLExportItems))
					{
						string Folder = SystemInformation.TempFolder + System.IO.Path.DirectorySeparatorChar;

						string TempFile = Folder + "Temp.mp3";
						string WavFile = Folder + "Temp.wav";

						HCIO.SaveBytes(TempFile, B);
						Lame.MP3ToWav(TempFile, WavFile);

						WaveFile WF = new WaveFile(WavFile);

						List<int> Data = WF.GetDrawData(ref Seconds);
						Sound.Seconds = Seconds;

						lock(MySounds)
						{
							MySounds[Sound] = Data;
						}
					}
				}
				catch(Exception Ex)
				{
					// A failure is only printed; the MySounds entry keeps its previous value, and
					// the change below is still signalled.
					Console.WriteLine(Ex);
				}

				// Tells listeners that the sound's WaveImage changed, whether or not the decode
				// succeeded.
				GlobalChange.ChangeThreadValue(Sound, "WaveImage");
			}
		}

		///////////////////////////////////////////////////////
		/// 
		/// base64 Conversion
		///
		///////////////////////////////////////////////////////

		//This function greatly reduces the size of the output which consists of many repeating values in the base64 source string
		//Repeating values (over 30 characters in length) are transformed into a JavaScript command such as
		//new Array(40).join("A") which is much shorter than 40 letter A's

		public static string Base64ToString(string Source, string Quote)
		{
			// Sb holds the current run of identical characters, and Output holds the finished
			// text.
			HCStringBuilder Output = new HCStringBuilder();
			HCStringBuilder Sb = new HCStringBuilder();
			char Ch;
			// '?' is not a base64 character, so the first character of Source always starts a new
			// run.
			char Prev = '?';

			for(int C = 0; C < Source.Length; C++)
			{
				Ch = Source[C];

				if(Ch != Prev)
				{
					if(Sb.Length > 0)
					{
						// A run of 40 'A' becomes Quote+"+new Array(41).join('A')+"+Quote. Joining
						// 41 empty slots yields 40 letters, hence the +1. A run of exactly 30
						// stays literal.
						if(Sb.Length > 30)
						{
							Output.Append(Quote + "+new Array(" + (Sb.Length + 1) + ").join('" + Prev + "')+" + Quote);
						}
						else
						{
							Output.Append(Sb);
						}

						Sb.Length = 0;
					}

					Prev = Ch;
				}

				Sb.Append(Ch);
			}

			// The last run has no following character to close it, so it is flushed here. An empty
			// Source returns an empty string.
			if(Sb.Length > 0)
			{
				if(Sb.Length > 30)
				{
					Output.Append(Quote + "+new Array(" + (Sb.Length + 1) + ").join('" + Prev + "')+" + Quote);
				}
				else
				{
					Output.Append(Sb);
				}

				Sb.Length = 0;
			}

			return Output.ToString();
		}
	}
}
