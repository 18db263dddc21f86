/*
 * Builds pieces of JavaScript for an HTML export: placement expressions that fit, fill or anchor a
 * movie against run-time page-size variables, and a sound runtime written as statements that
 * append text to a script variable B. Sounds are driven by the static SoundsUsed collection:
 * AddAudioVarObjects declares one Details variable per sound, AddAudioObjects builds and registers
 * each object through AddSoundObject, and GetAudioFunctions emits that registry and the load and
 * playback functions that look objects up by name. The audio methods take two separators, E ending
 * each emitted statement and ER placed inside the text appended to B. Clear resets the shared
 * static collections and flags, including HasOggAudio, which changes the emitted loader.
 */
namespace DalraNia.Exporters
{
    using System;
	using System.Threading;
    using System.Collections.Generic;
	using PeldeLia;
    using PeldeLia.Languages;
	using LordaNo.Animation;

	internal partial class HTMLExporter
    {
		#region Custom Functions for Properties

		/// <summary>
		/// Returns four JavaScript expressions as text, in the order x offset, y offset, width and
		/// height. The movie's dimensions are baked in as literals at export time, while the page
		/// size stays symbolic through the page-width and page-height variables, so every returned
		/// string is evaluated later by the generated script.
		/// </summary>
		static String[] GetBoundsCalculations(Movie MyMovie)
		{
			String Ratio = null;

			switch (MyMovie.Scale)
			{
				case MovieScale.Center:
					// Centering divides the gap by -2, giving minus half the spare space: a
					// 1000x600 page and an 800x400 movie give x = (1000-800)/-2 = -100 and y =
					// (600-400)/-2 = -100. Width and height stay the page size because the
					// unscaled modes apply no ratio.
					return new String[] { "(" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ")/-2", "(" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ")/-2", GetVariableName("PageWidth"), GetVariableName("PageHeight") };
				case MovieScale.None:
					// None pins the movie to the origin at page size, the same result TopLeft
					// returns further down.
					return new String[] { "0", "0", GetVariableName("PageWidth"), GetVariableName("PageHeight") };
				case MovieScale.Fit:
					// The Fit modes take the smaller of the two page-to-movie ratios, so the
					// whole movie fits inside the page. For a 1000x600 page and an 800x400 movie,
					// Ratio = min(1.25, 1.5) = 1.25, x = (1000-1000)/-2 = 0, y = (600-500)/-2 =
					// -50, width = 1000/1.25 = 800 and height = 600/1.25 = 480.
					Ratio = "Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ")";
					// The Ratio expression is pasted as text into each string that needs it, so
					// the generated script evaluates Math.min once per coordinate.
					return new String[] { "((" + GetVariableName("PageWidth") + "-(" + Ratio + "*" + MyMovie.Width + "))/-2)", "((" + GetVariableName("PageHeight") + "-(" + Ratio + "*" + MyMovie.Height + "))/-2)", GetVariableName("PageWidth") + "/" + Ratio, GetVariableName("PageHeight") + "/" + Ratio };
				// The anchored variants differ from Fit only in the divisor of each offset: a
				// literal 0 pins to the left or top edge, -2 centers, and -1 moves all of the
				// spare space to one side.
				case MovieScale.FitTopLeft:
					Ratio = "Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ")";
					return new String[] { "0", "0", GetVariableName("PageWidth") + "/" + Ratio, GetVariableName("PageHeight") + "/" + Ratio };
				case MovieScale.FitTop:
					Ratio = "Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ")";
					return new String[] { "((" + GetVariableName("PageWidth") + "-(" + Ratio + "*" + MyMovie.Width + "))/-2)", "0", GetVariableName("PageWidth") + "/" + Ratio, GetVariableName("PageHeight") + "/" + Ratio };
				case MovieScale.FitTopRight:
					Ratio = "Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ")";
					// On a 1400x600 page with the 800x400 movie, Ratio = min(1.75, 1.5) = 1.5, the
					// scaled width is 1200, x = (1400-1200)/-1 = -200 and width = 1400/1.5 ≈ 933.
					return new String[] { "((" + GetVariableName("PageWidth") + "-(" + Ratio + "*" + MyMovie.Width + "))/-1)", "0", GetVariableName("PageWidth") + "/" + Ratio, GetVariableName("PageHeight") + "/" + Ratio };
				case MovieScale.FitLeft:
					Ratio = "Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ")";
					return new String[] { "0", "((" + GetVariableName("PageHeight") + "-(" + Ratio + "*" + MyMovie.Height + "))/-2)", GetVariableName("PageWidth") + "/" + Ratio, GetVariableName("PageHeight") + "/" + Ratio };
				case MovieScale.FitBottomLeft:
					Ratio = "Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ")";
					return new String[] { "0", "((" + GetVariableName("PageHeight") + "-(" + Ratio + "*" + MyMovie.Height + "))/-1)", GetVariableName("PageWidth") + "/" + Ratio, GetVariableName("PageHeight") + "/" + Ratio };
				case MovieScale.FitBottom:
					Ratio = "Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ")";
					return new String[] { "((" + GetVariableName("PageWidth") + "-(" + Ratio + "*" + MyMovie.Width + "))/-2)", "((" + GetVariableName("PageHeight") + "-(" + Ratio + "*" + MyMovie.Height + "))/-1)", GetVariableName("PageWidth") + "/" + Ratio, GetVariableName("PageHeight") + "/" + Ratio };
				case MovieScale.FitBottomRight:
					Ratio = "Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ")";
					// With the 1000x600 page and 800x400 movie, the scaled height is 500, so y =
					// (600-500)/-1 = -100, twice the centered Fit value.
					return new String[] { "((" + GetVariableName("PageWidth") + "-(" + Ratio + "*" + MyMovie.Width + "))/-1)", "((" + GetVariableName("PageHeight") + "-(" + Ratio + "*" + MyMovie.Height + "))/-1)", GetVariableName("PageWidth") + "/" + Ratio, GetVariableName("PageHeight") + "/" + Ratio };
				case MovieScale.FitRight:
					Ratio = "Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ")";
					return new String[] { "((" + GetVariableName("PageWidth") + "-(" + Ratio + "*" + MyMovie.Width + "))/-1)", "((" + GetVariableName("PageHeight") + "-(" + Ratio + "*" + MyMovie.Height + "))/-2)", GetVariableName("PageWidth") + "/" + Ratio, GetVariableName("PageHeight") + "/" + Ratio };
				case MovieScale.Fill:
					// The Fill modes take the larger ratio instead, so the movie covers the
					// whole page and the overflow is cropped. With the same 1000x600 page and
					// 800x400 movie, Ratio = max(1.25, 1.5) = 1.5, x = (1000-1200)/-2 = 100 and
					// width = 1000/1.5 ≈ 667.
					Ratio = "Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ")";
					return new String[] { "((" + GetVariableName("PageWidth") + "-(" + Ratio + "*" + MyMovie.Width + "))/-2)", "((" + GetVariableName("PageHeight") + "-(" + Ratio + "*" + MyMovie.Height + "))/-2)", GetVariableName("PageWidth") + "/" + Ratio, GetVariableName("PageHeight") + "/" + Ratio };
				case MovieScale.FillTopLeft:
					Ratio = "Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ")";
					// With the 1000x600 page and 800x400 movie, Ratio = 1.5, both offsets are 0,
					// width = 1000/1.5 ≈ 667 and height = 600/1.5 = 400.
					return new String[] { "0", "0", GetVariableName("PageWidth") + "/" + Ratio, GetVariableName("PageHeight") + "/" + Ratio };
				case MovieScale.FillTop:
					Ratio = "Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ")";
					return new String[] { "((" + GetVariableName("PageWidth") + "-(" + Ratio + "*" + MyMovie.Width + "))/-2)", "0", GetVariableName("PageWidth") + "/" + Ratio, GetVariableName("PageHeight") + "/" + Ratio };
				case MovieScale.FillTopRight:
					Ratio = "Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ")";
					// Here x = (1000-1200)/-1 = 200 for the same page and movie, twice the
					// centered Fill offset of 100.
					return new String[] { "((" + GetVariableName("PageWidth") + "-(" + Ratio + "*" + MyMovie.Width + "))/-1)", "0", GetVariableName("PageWidth") + "/" + Ratio, GetVariableName("PageHeight") + "/" + Ratio };
				case MovieScale.FillLeft:
					Ratio = "Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ")";
					return new String[] { "0", "((" + GetVariableName("PageHeight") + "-(" + Ratio + "*" + MyMovie.Height + "))/-2)", GetVariableName("PageWidth") + "/" + Ratio, GetVariableName("PageHeight") + "/" + Ratio };
				case MovieScale.FillBottomLeft:
					Ratio = "Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ")";
					return new String[] { "0", "((" + GetVariableName("PageHeight") + "-(" + Ratio + "*" + MyMovie.Height + "))/-1)", GetVariableName("PageWidth") + "/" + Ratio, GetVariableName("PageHeight") + "/" + Ratio };
				case MovieScale.FillBottom:
					Ratio = "Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ")";
					return new String[] { "((" + GetVariableName("PageWidth") + "-(" + Ratio + "*" + MyMovie.Width + "))/-2)", "((" + GetVariableName("PageHeight") + "-(" + Ratio + "*" + MyMovie.Height + "))/-1)", GetVariableName("PageWidth") + "/" + Ratio, GetVariableName("PageHeight") + "/" + Ratio };
				case MovieScale.FillBottomRight:
					Ratio = "Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ")";
					return new String[] { "((" + GetVariableName("PageWidth") + "-(" + Ratio + "*" + MyMovie.Width + "))/-1)", "((" + GetVariableName("PageHeight") + "-(" + Ratio + "*" + MyMovie.Height + "))/-1)", GetVariableName("PageWidth") + "/" + Ratio, GetVariableName("PageHeight") + "/" + Ratio };
				case MovieScale.FillRight:
					Ratio = "Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ")";
					return new String[] { "((" + GetVariableName("PageWidth") + "-(" + Ratio + "*" + MyMovie.Width + "))/-1)", "((" + GetVariableName("PageHeight") + "-(" + Ratio + "*" + MyMovie.Height + "))/-2)", GetVariableName("PageWidth") + "/" + Ratio, GetVariableName("PageHeight") + "/" + Ratio };
				// The unscaled anchors reuse the center formula with the movie size unchanged; for
				// example TopRight with a 1000-wide page and an 800-wide movie gives x =
				// (1000-800)/-1 = -200.
				case MovieScale.TopLeft:
					return new String[] { "0", "0", GetVariableName("PageWidth"), GetVariableName("PageHeight") };
				case MovieScale.Top:
					return new String[] { "(" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ")/-2", "0", GetVariableName("PageWidth"), GetVariableName("PageHeight") };
				case MovieScale.TopRight:
					return new String[] { "(" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ")/-1", "0", GetVariableName("PageWidth"), GetVariableName("PageHeight") };
				case MovieScale.Right:
					return new String[] { "(" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ")/-1", "(" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ")/-2", GetVariableName("PageWidth"), GetVariableName("PageHeight") };
				case MovieScale.BottomRight:
					return new String[] { "(" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ")/-1", "(" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ")/-1", GetVariableName("PageWidth"), GetVariableName("PageHeight") };
				case MovieScale.Bottom:
					return new String[] { "(" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ")/-2", "(" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ")/-1", GetVariableName("PageWidth"), GetVariableName("PageHeight") };
				case MovieScale.BottomLeft:
					return new String[] { "0", "(" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ")/-1", GetVariableName("PageWidth"), GetVariableName("PageHeight") };
				case MovieScale.Left:
					return new String[] { "0", "(" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ")/-2", GetVariableName("PageWidth"), GetVariableName("PageHeight") };
				default:
					// Any scale value not listed falls back to the origin and the movie's own size
					// as fixed numbers, so this result does not depend on the page variables.
					return new String[] { "0", "0", MyMovie.Width.ToString(), MyMovie.Height.ToString() };
			}
		}

		/// <summary>
		/// Emits one statement per sound in SoundsUsed, each appending to B a declaration of that
		/// sound's Details variable. The variables declared here are the ones AddAudioObjects
		/// assigns for the same keys.
		/// </summary>
		static string AddAudioVarObjects(string E, string ER)
		{
			HCStringBuilder Results = new HCStringBuilder();
			// Each key is a sound name, and AddAudioObjects walks the same collection.
			foreach (KeyValuePair<string, bool> Keys in SoundsUsed)
			{
				Results.Append("B+=\"var " + GetVariableName(Keys.Key) + "Details;" + ER + "\";" + E);
			}
			return Results.ToString();
		}
		/// <summary>
		/// Emits, for each sound, the construction of its Details object and its registration under
		/// the sound's name. The object's shape depends on UsePlugins: the plugin form keeps a Loop
		/// flag and a Status callback, while the other form carries the fields that the Web Audio
		/// and HTML audio functions from GetAudioFunctions read and write.
		/// </summary>
		static string AddAudioObjects(bool UsePlugins, string E, string ER)
		{
			HCStringBuilder Results = new HCStringBuilder();

			foreach (KeyValuePair<string, bool> Keys in SoundsUsed)
			{
				if (UsePlugins)
				{
					// The Status callback restarts playback when the media reports it has stopped
					// and Loop is set, which is how looping works on this path. It finds its own
					// Details by name through GetAudioObject, so it depends on the registration
					// emitted below. Element stays null until LoadSound creates the media object.
					Results.Append("B+=\"" + GetVariableName(Keys.Key) + "Details=new function " + GetFunctionName("CreateA") + "(){this.Volume=100;this.Loop=false;this.Start=new Date();this.Pause=0;this.Element=null;this.Status=function(status){var Details=" + GetFunctionName("GetAudioObject") + "('" + Keys.Key + "');if(status===Media.MEDIA_STOPPED&&Details.Loop){Details.Element.play();}};};" + ER + "\";" + E);
				}
				else
				{
					// The escaped quotes pass through three layers: C# turns \\\" into \", the
					// emitted string literal turns that into a plain quote, so B contains
					// GetElement("Sound_name"). Buffer, Source and Gain stay null until the Web
					// Audio loader and SoundPlay fill them.
					Results.Append("B+=\"" + GetVariableName(Keys.Key) + "Details=new function " + GetFunctionName("CreateA") + "(){this.Volume=100;this.Position=0;this.Duration=0;this.Timer=0;this.Buffer=null;this.Source=null;this.Gain=null;this.Start=new Date();this.Pause=0;this.Element=" + GetFunctionName("GetElement") + "(\\\"Sound_" + Keys.Key + "\\\");};" + ER + "\";" + E);
				}
				// Registration adds the name and object to the registry arrays, so later lookups
				// by this name return this object.
				Results.Append("B+=\"" + GetFunctionName("AddSoundObject") + "(\\\"" + Keys.Key + "\\\"," + GetVariableName(Keys.Key) + "Details);" + ER + "\";" + E);
			}
			return Results.ToString();
		}

		/// <summary>
		/// Emits the shared sound runtime: a name-to-object registry plus functions that load and
		/// control sounds. With UsePlugins the functions drive a Media object. Otherwise the
		/// emitted script chooses at run time between Web Audio, an HTML audio element and an
		/// element driven by JSMessage, and only the chosen set is appended to B. ShowErrors and
		/// HasOggAudio affect only the HTML audio branch.
		/// </summary>
		static string GetAudioFunctions(bool UsePlugins, bool ShowErrors, string E, string ER)
		{
			HCStringBuilder Results = new HCStringBuilder();
			Results.Append("B+=\"var " + GetVariableName("AudioNames") + "=new Array();" + ER + "\";" + E);
			Results.Append("B+=\"var " + GetVariableName("AudioObjects") + "=new Array();" + ER + "\";" + E);
			// Lookup is a linear scan of the name array that returns the object at the same index.
			// If a name was added twice, the first registration wins, and an unknown name yields
			// null.
			Results.Append("B+=\"function " + GetFunctionName("GetAudioObject") + "(Sound){var i=0;for(var i;i<" + GetVariableName("AudioNames") + ".length;i++){if(" + GetVariableName("AudioNames") + "[i]==Sound){return " + GetVariableName("AudioObjects") + "[i];}}return null;}" + ER + "\";" + E);
			// Names and objects are pushed together, keeping index i of both arrays on the same
			// sound.
			Results.Append("B+=\"function " + GetFunctionName("AddSoundObject") + "(Name,Details){" + GetVariableName("AudioNames") + ".push(Name);" + GetVariableName("AudioObjects") + ".push(Details);}" + ER + "\";" + E);

			if (UsePlugins)
			{
				Results.Append("B+=\"function " + GetFunctionName("LoadSound") + "(Sound,HasOgg,Url,OggUrl,Wait){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);if(Url==null){var P=window.location.pathname;var S=P.lastIndexOf('/');P=P.substr( 0, S+1 );Details.Element=new Media('file://'+P+MF+'Sound_'+Sound+'.mp3'," + GetFunctionName("OnPluginSuccess") + "," + GetFunctionName("OnPluginError") + ",Details.Status);}else{Details.Element=new Media(Url," + GetFunctionName("OnPluginSuccess") + "," + GetFunctionName("OnPluginError") + ",Details.Status);}" + GetVariableName("LoaderIndex") + "++;}" + ER + "\";" + E);
				// seekTo(0) makes every play start from the beginning, and Start is reset so that
				// SoundPause can measure elapsed time.
				Results.Append("B+=\"function SoundPlay(Sound,Loop){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Loop=Loop;Details.Pause=0;Details.Start=new Date();Details.Element.seekTo(0);Details.Element.play();}" + ER + "\";" + E);
				Results.Append("B+=\"function SoundStop(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Element.pause();Details.Loop=false;Details.Pause=0;}" + ER + "\";" + E);
				// The elapsed-time wrap here reads the media duration in the same way as the
				// Web Audio branch reads the buffer duration.
				Results.Append("B+=\"function SoundPause(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Element.pause();var End=new Date();Details.Pause=(End.getTime()-Details.Start.getTime())/1000;var D=Details.Element.getDuration();while(Details.Pause>D&&D>0){Details.Pause-=D;}}" + ER + "\";" + E);
				// Start is moved back by Pause seconds so the next SoundPause again measures from
				// the sound's logical beginning: pausing at 3 s and then resuming sets Start to
				// now minus 3 s.
				Results.Append("B+=\"function SoundResume(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);var Loop=false;Details.Element.play();Details.Start=new Date();Details.Start.setSeconds(Details.Start.getSeconds()-Details.Pause);Details.Pause=0;}" + ER + "\";" + E);
			}
			else
			{
				// This if, like the else-if and else below, is written straight into the output
				// rather than into B, so the branch is chosen when the emitted script runs and
				// only that branch's functions are added to B.
				Results.Append("if(HasWebAudio){" + E);
				// The function body is split over this Append and the next one; neither half is
				// complete alone, so the two must stay adjacent and in this order. The timer calls
				// SoundLoaded after Wait milliseconds, so a slow download does not hold the loader
				// indefinitely.
				Results.Append("B+=\"function " + GetFunctionName("LoadSound") + "(Sound,HasOgg,Url,OggUrl,Wait){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Timer=window.setTimeout(function(){" + GetFunctionName("SoundLoaded") + "(Sound)},Wait);" + ER + "\";" + E);
				// The file is fetched as an array buffer, either MF plus Sound_name.mp3 or the
				// given Url, and decoded by the audio context. SoundLoaded runs in the decode
				// callback, and a Gain node is created for later playback. If decoding fails, the
				// timer set above is what calls SoundLoaded.
				Results.Append("B+=\"var r=new XMLHttpRequest();if(Url==null){r.open('GET',MF+'Sound_'+Sound+'.mp3',true);}else{r.open('GET',Url,true);}r.responseType='arraybuffer';r.onload=function(){" + GetVariableName("AudioContext") + ".decodeAudioData(r.response, function(buffer){" + GetFunctionName("SoundLoaded") + "(Sound);Details.Buffer=buffer;Details.Gain=" + GetVariableName("AudioContext") + ".createGain();}, null);};r.send();}" + ER + "\";" + E);
				// clearTimeout stops the pending timer when loading finishes first, and
				// LoaderIndex advances only while Timer is positive.
				Results.Append("B+=\"function " + GetFunctionName("SoundLoaded") + "(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);if(Details.Timer>0){window.clearTimeout(Details.Timer);" + GetVariableName("LoaderIndex") + "++;}}" + ER + "\";" + E);
				// A new buffer source is created on every play because a Web Audio buffer source
				// can be started only once. Any previous source is stopped first so two copies do
				// not overlap. The audio path is source to gain to destination.
				Results.Append("B+=\"function SoundPlay(Sound,Loop){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);if(Details.Source!=null){Details.Source.stop(0);};Details.Source=" + GetVariableName("AudioContext") + ".createBufferSource();Details.Source.buffer=Details.Buffer;Details.Source.connect(Details.Gain);Details.Gain.connect(" + GetVariableName("AudioContext") + ".destination);Details.Source.loop=Loop;Details.Source.start(0);Details.Pause=0;Details.Start=new Date();}" + ER + "\";" + E);
				Results.Append("B+=\"function SoundStop(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);if(Details.Source!=null){Details.Source.stop(0);Details.Source=null;}Details.Loop=false;Details.Pause=0;}" + ER + "\";" + E);
				// Pause stores the playback offset in seconds, wrapping elapsed time by the buffer
				// duration for looped sounds: 23 s elapsed on a 10 s buffer gives 23, 13, then 3.
				// The loop flag is saved from the source before the source is dropped, so
				// SoundResume can restore it, and the duration > 0 test stops the wrap on an empty
				// buffer.
				Results.Append("B+=\"function SoundPause(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);if(Details.Source!=null){Details.Loop=Details.Source.loop;Details.Source.stop(0);Details.Source=null;}var End=new Date();Details.Pause=(End.getTime()-Details.Start.getTime())/1000;while(Details.Pause>Details.Buffer.duration&&Details.Buffer.duration>0){Details.Pause-=Details.Buffer.duration;}}" + ER + "\";" + E);
				// Resume starts a fresh source at offset Pause through start(0, Pause). It takes
				// the loop setting from a live source if there is one, else from the flag
				// SoundPause saved; Loop==true turns an undefined flag into false.
				Results.Append("B+=\"function SoundResume(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);var Loop=Details.Loop==true;if(Details.Source!=null){Loop=Details.Source.loop;Details.Source.stop(0);};Details.Source=" + GetVariableName("AudioContext") + ".createBufferSource();Details.Source.buffer=Details.Buffer;Details.Source.connect(Details.Gain);Details.Gain.connect(" + GetVariableName("AudioContext") + ".destination);Details.Source.loop=Loop;Details.Source.start(0,Details.Pause);Details.Start=new Date();Details.Start.setSeconds(Details.Start.getSeconds()-Details.Pause);Details.Pause=0;}" + ER + "\";" + E);
				Results.Append("}else if(HasAudio){" + E);

				string ErrorShow = null;
				if (ShowErrors)
				{
					// When ShowErrors is false, ErrorShow stays null, and C# concatenation treats
					// null as empty, so no alert appears in the emitted handlers.
					ErrorShow = "alert('" + Lang.Get("ErrorLoadHTMLSound") + " '+Sound+': '+Url+' '+OggUrl);";
				}
				// HasOggAudio is read at export time to choose which LoadSound text to emit.
				if (HasOggAudio)
				{
					// The sequence \"+HasOggAudio+\" closes the string literal in the emitted
					// statement, splices in the script's own HasOggAudio value while B is being
					// built, and reopens the literal. Ogg is chosen only when the sound has an Ogg
					// version and that value is true; otherwise the mp3 or Url is used. Timeout,
					// load and error all call SoundLoaded, so loading continues when a sound
					// fails.
					Results.Append("B+=\"function " + GetFunctionName("LoadSound") + "(Sound,HasOgg,Url,OggUrl,Wait){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Timer=window.setTimeout(function(){" + ErrorShow + GetFunctionName("SoundLoaded") + "(Sound)},Wait);Details.Element.onloadeddata=function(){" + GetFunctionName("SoundLoaded") + "(Sound);};Details.Element.onerror=function(){" + ErrorShow + GetFunctionName("SoundLoaded") + "(Sound);};if(Url==null){if(HasOgg&&\"+HasOggAudio+\"){Details.Element.src=MF+'Sound_'+Sound+'.ogg';}else{Details.Element.src=MF+'Sound_'+Sound+'.mp3';}}else{if(HasOgg&&\"+HasOggAudio+\"){Details.Element.src=OggUrl;}else{Details.Element.src=Url;}}}" + ER + "\";" + E);
				}
				else
				{
					// Without Ogg support at export time, the loader always picks MF plus
					// Sound_name.mp3 or the given Url.
					Results.Append("B+=\"function " + GetFunctionName("LoadSound") + "(Sound,HasOgg,Url,OggUrl,Wait){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Timer=window.setTimeout(function(){" + ErrorShow + GetFunctionName("SoundLoaded") + "(Sound)},Wait);Details.Element.onloadeddata=function(){" + GetFunctionName("SoundLoaded") + "(Sound);};Details.Element.onerror=function(){" + ErrorShow + GetFunctionName("SoundLoaded") + "(Sound);};if(Url==null){Details.Element.src=MF+'Sound_'+Sound+'.mp3';}else{Details.Element.src=Url;}}" + ER + "\";" + E);
				}
				Results.Append("B+=\"function " + GetFunctionName("SoundLoaded") + "(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);if(Details.Timer>0){window.clearTimeout(Details.Timer);" + GetVariableName("LoaderIndex") + "++;}}" + ER + "\";" + E);
				// Looping uses the element's loop property when it exists; without it, an ended
				// listener, AudioLoop, is added or removed according to Loop. The rewind is
				// wrapped in try, so an element that rejects the currentTime change still plays.
				Results.Append("B+=\"function SoundPlay(Sound,Loop){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);if(Details.Element.loop!=undefined){Details.Element.loop=Loop;}else{if(Details.Element.addEventListener){if(Loop){Details.Element.addEventListener('ended', " + GetVariableName("AudioLoop") + ", false);}else{Details.Element.removeEventListener('ended', " + GetVariableName("AudioLoop") + ", false);}}}try{Details.Element.currentTime=0;}catch(e){}Details.Element.play();}" + ER + "\";" + E);
				// Stop undoes looping the same way SoundPlay set it and then pauses; the rewind
				// happens on the next SoundPlay.
				Results.Append("B+=\"function SoundStop(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);if(Details.Element.loop==undefined&&Details.Element.removeEventListener){Details.Element.removeEventListener('ended', " + GetVariableName("AudioLoop") + ", false);}else{Details.Element.loop=false;}Details.Element.pause();}" + ER + "\";" + E);
				// On this path, pause and resume keep no position of their own; the element holds
				// its current time between pause() and play().
				Results.Append("B+=\"function SoundPause(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Element.pause();}" + ER + "\";" + E);
				Results.Append("B+=\"function SoundResume(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Element.play();}" + ER + "\";" + E);
				Results.Append("}else{" + E);
				// This last branch talks to the element only through JSMessage with pipe-separated
				// commands, and each call is wrapped in try so a missing method does not stop the
				// script. The timeout here is a fifth of Wait.
				Results.Append("B+=\"function " + GetFunctionName("LoadSound") + "(Sound,HasOgg,Url,OggUrl,Wait){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Timer=window.setTimeout(function(){" + GetFunctionName("SoundLoaded") + "(Sound)},Wait/5);try{if(Url==null){Details.Element.JSMessage(\\\"Open|\\\"+MF+\\\"Sound_\\\"+Sound+\\\".mp3|false|false|false\\\");}else{Details.Element.JSMessage(\\\"Open|\\\"+Url+\\\"|false|false|false\\\");}}catch(err){}}" + ER + "\";" + E);
				Results.Append("B+=\"function " + GetFunctionName("SoundLoaded") + "(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);if(Details.Timer>0){window.clearTimeout(Details.Timer);" + GetVariableName("LoaderIndex") + "++;}};" + ER + "\";" + E);
				// The loop state goes as its own command before Play, sent as the text true or
				// false after the pipe.
				Results.Append("B+=\"function SoundPlay(Sound,Loop){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);try{Details.Element.JSMessage('Loop|'+Loop);Details.Element.JSMessage('Play');}catch(err){}}" + ER + "\";" + E);
				Results.Append("B+=\"function SoundStop(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);try{Details.Element.JSMessage('Loop|false');Details.Element.JSMessage('Stop');}catch(err){}}" + ER + "\";" + E);
				Results.Append("B+=\"function SoundPause(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);try{Details.Element.JSMessage('Pause');}catch(err){}}" + ER + "\";" + E);
				Results.Append("B+=\"function SoundResume(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);try{Details.Element.JSMessage('Resume');}catch(err){}}" + ER + "\";" + E);
				Results.Append("}" + E);
			}
			return Results.ToString();
		}

		/// <summary>
		/// Resets the static export state: the sound list, the function and variable name maps, the
		/// extension map and the Has flags. Because every audio method here walks SoundsUsed and
		/// GetAudioFunctions reads HasOggAudio, skipping this between exports would carry one
		/// export's sounds and flags into the next.
		/// </summary>
		static void Clear()
		{
			SoundsUsed.Clear();
			MyFuncNames.Clear();
			MyVarNames.Clear();
			MyChangeExtension.Clear();

			HasFullscreen = false;
			HasStates = false;
			HasTimeline = false;
			HasImageGrid = false;
			HasImageSequence = false;
			HasImageViewer = false;
			HasPage = false;
			HasVimeo = false;
			HasYouTube = false;
			HasVideo = false;
			HasOpacity = false;
			HasRotate = false;
			HasSkew = false;
			HasPivot = false;
			HasCustomStyles = false;
			HasSVG = false;
			HasButton = false;
			HasCheckbox = false;
			HasText = false;
			HasFlipH = false;
			HasFlipV = false;
			HasMovieTimelineSounds = false;
			HasFrameScripts = false;
			HasTimelineSounds = false;
			HasToggle = false;
			HasCursorNone = false;
			HasFocus = false;
			HasOuterBorder = false;
			HasKeys = false;
			HasPlaceHolder = false;
			HasMouseButton = false;
			HasMp4Url = false;
			HasWebMUrl = false;
			HasOggUrl = false;
			// HasOggAudio selects the Ogg-aware LoadSound in GetAudioFunctions, so after this
			// reset the mp3-only loader is emitted unless the flag is set again.
			HasOggAudio = false;
		}
        #endregion
	}
}
