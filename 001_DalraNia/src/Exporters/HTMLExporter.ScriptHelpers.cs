/*
 * Builds the text of a script that, when run, appends the source of each requested JavaScript
 * helper to a variable B, one B+="..."; statement at a time. AddScripts walks the keys of
 * ScriptsUsed, emits the matching function text, and raises local flags that decide which shared
 * helpers get emitted once after the loop: FindScriptId with its ScriptId_ table, BoolToInt, the
 * XML loader and placeholder clearing. Video and sound helpers come from later passes over the
 * same keys, some wrapped in raw if/else statements so the choice of variant is made while B is
 * built. Several choices also read class fields such as HasVideo, HasPlaceHolder and SoundsUsed,
 * which must already hold their final values when this method is called.
 */
using System;
using System.Linq;
using PeldeLia;
using PeldeLia.Languages;
using System.Collections.Generic;
using LordaNo.Animation;

namespace DalraNia.Exporters
{
	internal partial class HTMLExporter
	{
		/// <summary>
		/// Returns the helper script text for the keys in ScriptsUsed; only the keys are read,
		/// never the bool values. NewMovie supplies the fixed sizes, the clip setting and the
		/// scene, layer and sprite tree used to name elements. ShowErrors switches between variants
		/// that log or alert and quiet ones, and UsePlugins picks the plugin sound variant at
		/// export time instead of a run-time choice.
		/// </summary>
		private static string AddScripts(Dictionary<string, bool> ScriptsUsed, Movie NewMovie, string ImageFolderName, bool UsePlugins, bool ShowErrors)
		{
			// Collects every emitted fragment; the method returns its ToString once all passes are
			// done.
			HCStringBuilder SB = new HCStringBuilder();
			// With an empty ScriptsUsed nothing in this block runs, and only the audio block at
			// the end can still add text.
			if (ScriptsUsed.Count > 0)
			{
				// These flags are set by cases in the first loop and acted on only after it, so
				// each shared helper is written once however many cases need it.
				bool HasMouseXY = false;
				bool HasYouTube = false;
				bool HasPlaceHolders = false;
				bool HasXML = false;
				// A C# string switch is case-sensitive, so keys must match these lowercase
				// literals exactly; a key with no case emits nothing. Functions are written in the
				// dictionary's enumeration order.
				foreach (KeyValuePair<string, bool> Item in ScriptsUsed)
				{
					switch (Item.Key)
					{
						case "timelineplay":
							// Each fragment is a C# string holding a JavaScript statement
							// B+="...";, so an escaped backslash-quote in the C# literal becomes a
							// plain quote inside B's text. The per-timeline helpers turn ScriptId
							// into an element id through FindScriptId and keep that timeline's
							// state in window[id+"Details"]; setting HasMouseXY makes sure
							// FindScriptId and its lookup table get emitted.
							SB.Append("B+=\"function TimelinePlay(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.InClip=false;Details.InLoop=false;Details.Playing=true;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "timelinestop":
							SB.Append("B+=\"function TimelineStop(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.InClip=false;Details.InLoop=false;Details.Playing=false;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "timelineresume":
							// Resume only sets Playing, so an active clip or loop mode is kept;
							// Play, Stop and the goto variants clear InClip and InLoop first.
							SB.Append("B+=\"function TimelineResume(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Playing=true;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "timelinepause":
							SB.Append("B+=\"function TimelinePause(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Playing=false;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "timelinegotoandplay":
							// GotoAndPlay and GotoAndStop differ only in the final Playing value;
							// both leave clip and loop mode and move Time to NewTime.
							SB.Append("B+=\"function TimelineGotoAndPlay(ScriptId,NewTime){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.InClip=false;Details.InLoop=false;Details.Time=NewTime;Details.Playing=true;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "timelinegotoandstop":
							SB.Append("B+=\"function TimelineGotoAndStop(ScriptId,NewTime){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.InClip=false;Details.InLoop=false;Details.Time=NewTime;Details.Playing=false;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "timelineplayclip":
							// A clip sets InClip with EndTime as its end, but does not set
							// StartTime.
							SB.Append("B+=\"function TimelinePlayClip(ScriptId,NewStart,NewEnd){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.InClip=true;Details.InLoop=false;Details.Time=NewStart;Details.EndTime=NewEnd;Details.Playing=true;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "timelineplayloop":
							// PlayLoop sets Time and StartTime to the same NewStart, with EndTime
							// as the other end of the range.
							SB.Append("B+=\"function TimelinePlayLoop(ScriptId,NewStart,NewEnd){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.InClip=false;Details.InLoop=true;Details.Time=NewStart;Details.StartTime=NewStart;Details.EndTime=NewEnd;Details.Playing=true;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "timelineplaythenloop":
							// PlayThenLoop starts Time at NewStart but stores NewStartLoop as
							// StartTime; for example (0,30,60) gives Time 0, StartTime 30, EndTime
							// 60 and InLoop true.
							SB.Append("B+=\"function TimelinePlayThenLoop(ScriptId,NewStart,NewStartLoop,NewEnd){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.InClip=false;Details.InLoop=true;Details.Time=NewStart;Details.StartTime=NewStartLoop;Details.EndTime=NewEnd;Details.Playing=true;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "timelinegettime":
							SB.Append("B+=\"function TimelineGetTime(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];return Details.Time;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "timelinesettime":
							SB.Append("B+=\"function TimelineSetTime(ScriptId,Frame){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Time=Frame;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "timelinegetframe":
							// GetFrame is the stored Time truncated by parseInt, so a Time of 12.7
							// returns 12; SetFrame truncates its argument the same way before
							// storing it.
							SB.Append("B+=\"function TimelineGetFrame(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];return parseInt(Details.Time);}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "timelinesetframe":
							SB.Append("B+=\"function TimelineSetFrame(ScriptId,Frame){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Time=parseInt(Frame);}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "timelinegetspeed":
							SB.Append("B+=\"function TimelineGetSpeed(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];return Details.Speed;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "timelinesetspeed":
							SB.Append("B+=\"function TimelineSetSpeed(ScriptId,Speed){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Speed=Speed;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "play":
							// The movie-wide variants act on globals whose emitted names come from
							// GetVariableName instead of a Details object, so they need no
							// ScriptId lookup and leave HasMouseXY unset.
							SB.Append("B+=\"function Play(){" + GetVariableName("InClip") + "=false;" + GetVariableName("InLoop") + "=false;" + GetVariableName("Playing") + "=true;}" + ER + "\";" + E);
							break;
						case "stop":
							SB.Append("B+=\"function Stop(){" + GetVariableName("InClip") + "=false;" + GetVariableName("InLoop") + "=false;" + GetVariableName("Playing") + "=false;}" + ER + "\";" + E);
							break;
						case "resume":
							SB.Append("B+=\"function Resume(){" + GetVariableName("Playing") + "=true;}" + ER + "\";" + E);
							break;
						case "pause":
							SB.Append("B+=\"function Pause(){" + GetVariableName("Playing") + "=false;}" + ER + "\";" + E);
							break;
						case "gotoandplay":
							SB.Append("B+=\"function GotoAndPlay(NewTime){" + GetVariableName("InClip") + "=false;" + GetVariableName("InLoop") + "=false;" + GetVariableName("Time") + "=NewTime;" + GetVariableName("Playing") + "=true;}" + ER + "\";" + E);
							break;
						case "gotoandstop":
							SB.Append("B+=\"function GotoAndStop(NewTime){" + GetVariableName("InClip") + "=false;" + GetVariableName("InLoop") + "=false;" + GetVariableName("Time") + "=NewTime;" + GetVariableName("Playing") + "=false;}" + ER + "\";" + E);
							break;
						case "playclip":
							SB.Append("B+=\"function PlayClip(NewStart,NewEnd){" + GetVariableName("InClip") + "=true;" + GetVariableName("InLoop") + "=false;" + GetVariableName("Time") + "=NewStart;" + GetVariableName("EndTime") + "=NewEnd;" + GetVariableName("Playing") + "=true;}" + ER + "\";" + E);
							break;
						case "playloop":
							SB.Append("B+=\"function PlayLoop(NewStart,NewEnd){" + GetVariableName("InClip") + "=false;" + GetVariableName("InLoop") + "=true;" + GetVariableName("Time") + "=NewStart;" + GetVariableName("StartTime") + "=NewStart;" + GetVariableName("EndTime") + "=NewEnd;" + GetVariableName("Playing") + "=true;}" + ER + "\";" + E);
							break;
						case "playthenloop":
							SB.Append("B+=\"function PlayThenLoop(NewStart,NewStartLoop,NewEnd){" + GetVariableName("InClip") + "=false;" + GetVariableName("InLoop") + "=true;" + GetVariableName("Time") + "=NewStart;" + GetVariableName("StartTime") + "=NewStartLoop;" + GetVariableName("EndTime") + "=NewEnd;" + GetVariableName("Playing") + "=true;}" + ER + "\";" + E);
							break;
						case "debug":
							// With ShowErrors the Debug helper writes to the console when one
							// exists; otherwise an empty Debug is still emitted, so user scripts
							// that call it keep running.
							if (ShowErrors)
							{
								SB.Append("B+=\"function Debug(M){if (window.console && window.console.log){window.console.log(M);}}" + ER + "\";" + E);
							}
							else
							{
								SB.Append("B+=\"function Debug(M){}" + ER + "\";" + E);
							}
							break;
						case "geturl":
							// GetUrl navigates the parent window, GetTopUrl the top window,
							// GetNewUrl opens a new one and GetEMail prefixes mailto: to the
							// address.
							SB.Append("B+=\"function GetUrl(NewUrl){parent.location=NewUrl;}" + ER + "\";" + E);
							break;
						case "getquerystring":
							// GetQueryString builds a case-insensitive regex from escape(Name),
							// with dots, pluses and asterisks escaped, and returns the captured
							// value unescaped; for "?a=1&b=2" and Name "b" it returns "2", and an
							// absent name yields an empty string because the whole optional group
							// then matches nothing. The long backslash runs come from four quoting
							// levels: C#, the emitted statement, B's string and the regex.
							SB.Append("B+=\"function GetQueryString(Name){var U=document.location;return unescape(U.search.replace(new RegExp(\\\"^(?:.*[&\\\\\\\\?]\\\" + escape(Name).replace(/[\\\\.\\\\+\\\\*]/g, \\\"\\\\\\\\$&\\\") + \\\"(?:\\\\\\\\=([^&]*))?)?.*$\\\", \\\"i\\\"), \\\"$1\\\"));}" + ER + "\";" + E);
							break;
						case "getemail":
							SB.Append("B+=\"function GetEMail(NewEMail){parent.location='mailto:'+NewEMail;}" + ER + "\";" + E);
							break;
						case "gettopurl":
							SB.Append("B+=\"function GetTopUrl(NewUrl){top.location=NewUrl;}" + ER + "\";" + E);
							break;
						case "getnewurl":
							SB.Append("B+=\"function GetNewUrl(NewUrl){window.open(NewUrl);}" + ER + "\";" + E);
							break;
						case "getframeurl":
							// GetFrameUrl looks the frame up in top.frames and does nothing when
							// no frame has that id.
							SB.Append("B+=\"function GetFrameUrl(NewUrl,FrameId){var F=top.frames[FrameId];if(F!=undefined){F.location=NewUrl;}}" + ER + "\";" + E);
							break;
						case "openyoutube":
							// The embed URL is built in the page, with BoolToInt turning Loop,
							// AutoPlay and ShowControls into 1 or 0 and the playlist parameter
							// repeating VideoId. HasYouTube makes BoolToInt get emitted after the
							// loop; the frame's title is set to the same URL as its src.
							SB.Append("B+=\"function OpenYouTube(ScriptId,VideoId,Loop,AutoPlay,ShowControls){var NewSrc=\\\"http://www.youtube.com/embed/\\\"+VideoId+\\\"?version=3&iv_load_policy=3&rel=0&showinfo=0&showsearch=0&modestbranding=1&loop=\\\"+" + GetFunctionName("BoolToInt") + "(Loop)+\\\"&playlist=\\\"+VideoId+\\\"&autoplay=\\\"+" + GetFunctionName("BoolToInt") + "(AutoPlay)+\\\"&controls=\\\"+" + GetFunctionName("BoolToInt") + "(ShowControls);var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.title=NewSrc;Details.src=NewSrc;}" + ER + "\";" + E);
							HasYouTube = true;
							HasMouseXY = true;
							break;
						case "closeyoutube":
							// Closing only points the frame's src and title at about:blank.
							SB.Append("B+=\"function CloseYouTube(ScriptId){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.title=\\\"about:blank\\\";Details.src=\\\"about:blank\\\";}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "openvimeo":
							// This URL also calls BoolToInt, which is why HasYouTube is raised
							// here as well.
							SB.Append("B+=\"function OpenVimeo(ScriptId,VideoId,Loop,AutoPlay){var NewSrc=\\\"http://player.vimeo.com/video/\\\"+VideoId+\\\"?title=0&byline=0&portrait=0&loop=\\\"+" + GetFunctionName("BoolToInt") + "(Loop)+\\\"&autoplay=\\\"+" + GetFunctionName("BoolToInt") + "(AutoPlay);var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.title=NewSrc;Details.src=NewSrc;}" + ER + "\";" + E);
							HasYouTube = true;
							HasMouseXY = true;
							break;
						case "closevimeo":
							SB.Append("B+=\"function CloseVimeo(ScriptId){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.title=\\\"about:blank\\\";Details.src=\\\"about:blank\\\";}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imagegridscrollby":
							// The grid's first child is shifted by X and Y, then clamped: it is
							// pinned to 0 when the content is narrower than the box, and otherwise
							// kept between InnerWidth-MaxWidth and 0. For example, with InnerWidth
							// 200, MaxWidth 500, offsetLeft -100 and X 250, NewX is -350 and is
							// clamped to -300.
							SB.Append("B+=\"function ImageGridScrollBy(ScriptId,X,Y){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];var Div=" + GetFunctionName("GetElement") + "(Id);var NewX=Div.firstChild.offsetLeft-X;var NewY=Div.firstChild.offsetTop-Y;if(Details.InnerWidth>Details.MaxWidth||NewX>0){NewX=0;}if(Details.InnerHeight>Details.MaxHeight||NewY>0){NewY=0;}if(Details.MaxWidth>Details.InnerWidth&&NewX<Details.InnerWidth-Details.MaxWidth){NewX=Details.InnerWidth-Details.MaxWidth;}if(Details.MaxHeight>Details.InnerHeight&&NewY<Details.InnerHeight-Details.MaxHeight){NewY=Details.InnerHeight-Details.MaxHeight;}Div.firstChild.style.left=NewX+'px';Div.firstChild.style.top=NewY+'px';}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "openimageviewerindex":
							// Index is 1-based for the caller: it is decremented, then ignored
							// unless it lies between 0 and Imgs.length-1 and differs from the
							// current Img, so Index 1 shows the first image. IVSetImg does the
							// actual switch.
							SB.Append("B+=\"function OpenImageViewerIndex(ScriptId,Index){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Index--;if(Index>-1&&Index<Details.Imgs.length&&Index!=Details.Img){" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Index,false);}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "openimageviewerimage":
							// Lookup by name takes the first match in ImgNames; a name that is not
							// found leaves Index at -1 and nothing changes.
							SB.Append("B+=\"function OpenImageViewerImage(ScriptId,Image){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];var Index=-1;for(var i=0;i<Details.ImgNames.length;i++){if(Details.ImgNames[i]==Image){Index=i;break;}}if(Index>-1&&Index!=Details.Img){" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Index,false);}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imageviewersetindex":
							// Same body as OpenImageViewerIndex under a second script name; the
							// SetImage case below likewise repeats OpenImageViewerImage.
							SB.Append("B+=\"function ImageViewerSetIndex(ScriptId,Index){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Index--;if(Index>-1&&Index<Details.Imgs.length&&Index!=Details.Img){" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Index,false);}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imageviewersetimage":
							SB.Append("B+=\"function ImageViewerSetImage(ScriptId,Image){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];var Index=-1;for(var i=0;i<Details.ImgNames.length;i++){if(Details.ImgNames[i]==Image){Index=i;break;}}if(Index>-1&&Index!=Details.Img){" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Index,false);}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imageviewergetindex":
							// Returns Img+1 to match the 1-based index the setters accept.
							SB.Append("B+=\"function ImageViewerGetIndex(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];return Details.Img+1;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imageviewergetimage":
							// Returns 0 instead of a name when the viewer holds no images.
							SB.Append("B+=\"function ImageViewerGetImage(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];if(Details.Imgs.length==0){return 0;}else{return Details.ImgNames[Details.Img];}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imagevieweraddurl":
							// Pushes into three parallel arrays together, so Imgs, ImgNames and
							// ImgUrls keep the same length; the ImgUrls entry for an added URL is
							// true.
							SB.Append("B+=\"function ImageViewerAddUrl(ScriptId,Name,Url){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Imgs.push(Url);Details.ImgNames.push(Name);Details.ImgUrls.push(true);}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imagesequenceaddurl":
							SB.Append("B+=\"function ImageSequenceAddUrl(ScriptId,Name,Url){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Imgs.push(Url);Details.ImgNames.push(Name);Details.ImgUrls.push(true);}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imageviewerplay":
							// Play sets Playing and, only while the viewer is in the Waiting
							// state, also sets StateTime to 1000000.
							SB.Append("B+=\"function ImageViewerPlay(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Playing=true;if(Details.State==\\\"Waiting\\\"){Details.StateTime=1000000;}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imageviewerstop":
							SB.Append("B+=\"function ImageViewerStop(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Playing=false;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imageviewernext":
							// Next acts only in the Waiting state and, without Loop, not on the
							// last image; with Loop it wraps, so with 3 images an Img of 2 becomes
							// 3 and then 0.
							SB.Append("B+=\"function ImageViewerNext(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&(Details.Loop||Details.Img<Details.Imgs.length-1)){Details.Img++;if(Details.Img>=Details.Imgs.length){Details.Img=0;}" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img,false);}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imageviewerprevious":
							// Previous wraps to the last image when Img drops below 0 and sets
							// MoveNext to false before calling IVSetImg; Next leaves MoveNext as
							// it was.
							SB.Append("B+=\"function ImageViewerPrevious(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&(Details.Loop||Details.Img>0)){Details.Img--;if(Details.Img<0){Details.Img=Details.Imgs.length-1;}Details.MoveNext=false;" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img,false);}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imageviewerlast":
							// Last and First skip the call when the viewer already shows that
							// image, and First also sets MoveNext to false.
							SB.Append("B+=\"function ImageViewerLast(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&Details.Img!=Details.Imgs.length-1){Details.Img=Details.Imgs.length-1;" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img,false);}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imageviewerfirst":
							SB.Append("B+=\"function ImageViewerFirst(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&Details.Img!=0){Details.Img=0;Details.MoveNext=false;" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img,false);}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imagesequencegetindex":
							SB.Append("B+=\"function ImageSequenceGetIndex(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];return Details.Img+1;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imagesequencegetspeed":
							SB.Append("B+=\"function ImageSequenceGetSpeed(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];return Details.Speed;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imagesequencegetimage":
							SB.Append("B+=\"function ImageSequenceGetImage(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];if(Details.Imgs.length==0){return 0;}else{return Details.ImgNames[Details.Img];}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "openimagesequenceindex":
							// The sequence helpers mirror the viewer ones but call ISSetImg with
							// three arguments; the same 1-based index and first-match name rules
							// apply.
							SB.Append("B+=\"function OpenImageSequenceIndex(ScriptId,Index){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Index--;if(Index>-1&&Index<Details.Imgs.length&&Index!=Details.Img){" + GetFunctionName("ISSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Index);}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "openimagesequenceimage":
							SB.Append("B+=\"function OpenImageSequenceImage(ScriptId,Image){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];var Index=-1;for(var i=0;i<Details.ImgNames.length;i++){if(Details.ImgNames[i]==Image){Index=i;break;}}if(Index>-1&&Index!=Details.Img){" + GetFunctionName("ISSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Index);}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imagesequencesetindex":
							SB.Append("B+=\"function ImageSequenceSetIndex(ScriptId,Index){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Index--;if(Index>-1&&Index<Details.Imgs.length&&Index!=Details.Img){" + GetFunctionName("ISSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Index);}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imagesequencesetspeed":
							SB.Append("B+=\"function ImageSequenceSetSpeed(ScriptId,Speed){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Speed=Speed;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imagesequencesetimage":
							SB.Append("B+=\"function ImageSequenceSetImage(ScriptId,Image){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];var Index=-1;for(var i=0;i<Details.ImgNames.length;i++){if(Details.ImgNames[i]==Image){Index=i;break;}}if(Index>-1&&Index!=Details.Img){" + GetFunctionName("ISSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Index);}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imagesequenceplay":
							SB.Append("B+=\"function ImageSequencePlay(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Playing=true;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imagesequencestop":
							SB.Append("B+=\"function ImageSequenceStop(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Playing=false;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imagesequencenext":
							// Unlike the viewer version there is no State check: without Loop it
							// stops at the last image, with Loop it wraps to 0.
							SB.Append("B+=\"function ImageSequenceNext(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];if(Details.Loop||Details.Img<Details.Imgs.length-1){Details.Img++;if(Details.Img>=Details.Imgs.length){Details.Img=0;}" + GetFunctionName("ISSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img);}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imagesequenceprevious":
							SB.Append("B+=\"function ImageSequencePrevious(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];if(Details.Loop||Details.Img>0){Details.Img--;if(Details.Img<0){Details.Img=Details.Imgs.length-1;}" + GetFunctionName("ISSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img);}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imagesequencelast":
							SB.Append("B+=\"function ImageSequenceLast(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];if(Details.Img!=Details.Imgs.length-1){Details.Img=Details.Imgs.length-1;" + GetFunctionName("ISSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img);}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "imagesequencefirst":
							SB.Append("B+=\"function ImageSequenceFirst(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];if(Details.Img!=0){Details.Img=0;" + GetFunctionName("ISSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img);}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "openpage":
							// OpenPage sets the frame's src and title to Url; ClosePage resets
							// both to about:blank.
							SB.Append("B+=\"function OpenPage(ScriptId,Url){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.src=Url;Details.title=Url;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "closepage":
							SB.Append("B+=\"function ClosePage(ScriptId){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.src=\\\"about:blank\\\";Details.title=\\\"about:blank\\\";}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "pageexecute":
							// PageExecute hands Script to eval on the frame's contentWindow, so
							// names resolve against the framed page.
							SB.Append("B+=\"function PageExecute(ScriptId,Script){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.contentWindow.eval(Script);}" + ER + "\";" + E);
							HasMouseXY = true;
							break;

						case "textboxset":
							// TextBoxSet descends through firstChild until it reaches a TD or DIV
							// whose first child is not a DIV, then writes innerHTML there. A
							// non-null Text is turned into a string, newlines become <br /> and
							// carriage returns are dropped, so "a\r\nb" is stored as "a<br />b".
							SB.Append("B+=\"function TextBoxSet(ScriptId,Text){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));if(Details==null){return;}while(Details!=null&&((Details.nodeName.toUpperCase()!='TD'&&Details.nodeName.toUpperCase()!='DIV')||(Details.firstChild!=null&&Details.firstChild.nodeName.toUpperCase()=='DIV'))){Details=Details.firstChild};if(Text!=null){Text=Text.toString().replace(/\\\\n/g,'<br />').replace(/\\\\r/g,'');}Details.innerHTML=Text;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "textboxget":
							// TextBoxGet walks down the same way and turns both "<br />" and
							// "<br>" back into CR LF, so "a<br />b" reads back as "a\r\nb".
							SB.Append("B+=\"function TextBoxGet(ScriptId){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));if(Details==null){return null;}while(Details!=null&&((Details.nodeName.toUpperCase()!='TD'&&Details.nodeName.toUpperCase()!='DIV')||(Details.firstChild!=null&&Details.firstChild.nodeName.toUpperCase()=='DIV'))){Details=Details.firstChild};var Text=Details.innerHTML;if(Text!=null){Text=Text.replace(/<br \\\\/>/g,'\\\\r\\\\n').replace(/<br>/g,'\\\\r\\\\n');}return Text;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "textboxsetfontsize":
							// The size lives in window[id+"FontSize"], and a stored 0 is never
							// replaced, so only items that already have a non-zero size change.
							SB.Append("B+=\"function TextBoxSetFontSize(ScriptId,FontSize){if(window[" + GetFunctionName("FindScriptId") + "(ScriptId)+\\\"FontSize\\\"]!=0){window[" + GetFunctionName("FindScriptId") + "(ScriptId)+\\\"FontSize\\\"]=FontSize;}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "textboxgetfontsize":
							SB.Append("B+=\"function TextBoxGetFontSize(ScriptId){return window[" + GetFunctionName("FindScriptId") + "(ScriptId)+\\\"FontSize\\\"];}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "linkset":
							// The link helpers repeat the text box walk but stop at an A element
							// instead of a TD.
							SB.Append("B+=\"function LinkSet(ScriptId,Text){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));if(Details==null){return;}while(Details!=null&&((Details.nodeName.toUpperCase()!='A'&&Details.nodeName.toUpperCase()!='DIV')||(Details.firstChild!=null&&Details.firstChild.nodeName.toUpperCase()=='DIV'))){Details=Details.firstChild};if(Text!=null){Text=Text.toString().replace(/\\\\n/g,'<br />').replace(/\\\\r/g,'');}Details.innerHTML=Text;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "linkget":
							SB.Append("B+=\"function LinkGet(ScriptId){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));if(Details==null){return null;}while(Details!=null&&((Details.nodeName.toUpperCase()!='A'&&Details.nodeName.toUpperCase()!='DIV')||(Details.firstChild!=null&&Details.firstChild.nodeName.toUpperCase()=='DIV'))){Details=Details.firstChild};var Text=Details.innerHTML;if(Text!=null){Text=Text.replace(/<br \\\\/>/g,'\\\\r\\\\n').replace(/<br>/g,'\\\\r\\\\n');}return Text;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "linksetfontsize":
							SB.Append("B+=\"function LinkSetFontSize(ScriptId,FontSize){if(window[" + GetFunctionName("FindScriptId") + "(ScriptId)+\\\"FontSize\\\"]!=0){window[" + GetFunctionName("FindScriptId") + "(ScriptId)+\\\"FontSize\\\"]=FontSize;}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "linkgetfontsize":
							SB.Append("B+=\"function LinkGetFontSize(ScriptId){return window[" + GetFunctionName("FindScriptId") + "(ScriptId)+\\\"FontSize\\\"];}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "htmlset":
							// HTMLSet and HTMLGet use the element itself with no descent, and
							// return quietly, or return null, when the element is missing.
							SB.Append("B+=\"function HTMLSet(ScriptId,Text){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));if(Details==null){return;}Details.innerHTML=Text;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "htmlget":
							SB.Append("B+=\"function HTMLGet(ScriptId){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));if(Details==null){return null;}return Details.innerHTML;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "htmlsetcolor":
							// The colour is written both as the inline background colour and into
							// a cstyle attribute; HasCustomStyles is raised for both the setter
							// and the getter.
							SB.Append("B+=\"function HTMLSetColor(ScriptId,Color){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));if(Details==null){return;}Details.style.backgroundColor=Color;Details.setAttribute('cstyle','background-color:'+Color+';');}" + ER + "\";" + E);
							HasMouseXY = true;
							HasCustomStyles = true;
							break;
						case "htmlgetcolor":
							SB.Append("B+=\"function HTMLGetColor(ScriptId){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));if(Details==null){return null;}return Details.style.backgroundColor;}" + ER + "\";" + E);
							HasMouseXY = true;
							HasCustomStyles = true;
							break;
						case "inputset":
							// For a control with a src, the text goes to the companion element
							// whose id ends in Hidden: its alt takes the text, and its value is
							// replaced when it still equals alt and again by the last statement. A
							// plain input only gets its value set.
							SB.Append("B+=\"function InputSet(ScriptId,Text){var DetailsId=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=" + GetFunctionName("GetElement") + "(DetailsId);if(Details.src){Details=" + GetFunctionName("GetElement") + "(DetailsId+'Hidden');if(Details!=null){if(Details.alt==Details.value){Details.value=Text;}Details.alt=Text;}};if(Details!=null){Details.value=Text;}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "inputget":
							// With HasPlaceHolder set, InputGet treats a value equal to alt as
							// empty and returns an empty string; for a control with a src, both
							// variants return alt of the Hidden companion.
							if (HasPlaceHolder)
							{
								SB.Append("B+=\"function InputGet(ScriptId){var DetailsId=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=" + GetFunctionName("GetElement") + "(DetailsId);if(Details.src){Details=" + GetFunctionName("GetElement") + "(DetailsId+'Hidden');return Details.alt;};if(Details.alt==Details.value){return '';}else{return Details.value;}}" + ER + "\";" + E);
							}
							else
							{
								SB.Append("B+=\"function InputGet(ScriptId){var DetailsId=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=" + GetFunctionName("GetElement") + "(DetailsId);if(Details.src){Details=" + GetFunctionName("GetElement") + "(DetailsId+'Hidden');return Details.alt;};return Details.value;}" + ER + "\";" + E);
							}
							HasMouseXY = true;
							break;
						case "inputgetchecked":
							// A control with a src keeps its checked state in window[id+"Checked"]
							// instead of the checked property.
							SB.Append("B+=\"function InputGetChecked(ScriptId){var DetailsId=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=" + GetFunctionName("GetElement") + "(DetailsId);if(Details.src){return window[DetailsId+'Checked'];};return Details.checked;}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "inputsetchecked":
							// For a control with a src the state changes by calling onmouseup, and
							// only when the stored state differs from Checked, so repeated calls
							// do not flip it back; a plain checkbox gets checked set and onchange
							// fired.
							SB.Append("B+=\"function InputSetChecked(ScriptId,Checked){var DetailsId=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=" + GetFunctionName("GetElement") + "(DetailsId);if(Details.src){if(window[DetailsId+'Checked']!=Checked){Details.onmouseup();}return;};Details.checked=Checked;Details.onchange();}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "inputfocus":
							SB.Append("B+=\"function InputFocus(ScriptId){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.focus();}" + ER + "\";" + E);
							HasMouseXY = true;
							break;

						case "togglebuttonpress":
							// Press simulates mousedown followed by mouseup, and only when
							// window[id+"Toggle"] is not already true.
							SB.Append("B+=\"function ToggleButtonPress(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=" + GetFunctionName("GetElement") + "(Id);var Toggle=window[Id+\\\"Toggle\\\"];if(!Toggle){Details.onmousedown();Details.onmouseup();}}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
						case "togglebuttonrelease":
							// Release clears the toggle flag, then calls onmouseout while the
							// RunRelease global is true, setting it back to false right after.
							SB.Append("B+=\"function ToggleButtonRelease(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=" + GetFunctionName("GetElement") + "(Id);var Toggle=window[Id+\\\"Toggle\\\"];if(Toggle){window[Id+\\\"Toggle\\\"]=false;" + GetVariableName("RunRelease") + "=true;Details.onmouseout();" + GetVariableName("RunRelease") + "=false;}}" + ER + "\";" + E);
							HasMouseXY = true;
							HasToggle = true;
							break;
						case "togglebuttontoggle":
							// Toggle does the Release steps when the flag is set and the Press
							// steps otherwise.
							SB.Append("B+=\"function ToggleButtonToggle(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=" + GetFunctionName("GetElement") + "(Id);var Toggle=window[Id+\\\"Toggle\\\"];if(Toggle){window[Id+\\\"Toggle\\\"]=false;" + GetVariableName("RunRelease") + "=true;Details.onmouseout();" + GetVariableName("RunRelease") + "=false;}else{Details.onmousedown();Details.onmouseup();}}" + ER + "\";" + E);
							HasMouseXY = true;
							HasToggle = true;
							break;
						case "togglebuttonpressed":
							SB.Append("B+=\"function ToggleButtonPressed(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=" + GetFunctionName("GetElement") + "(Id);return window[Id+\\\"Toggle\\\"];}" + ER + "\";" + E);
							HasMouseXY = true;
							HasToggle = true;
							break;

						case "scenenext":
							SB.Append("B+=\"function SceneNext(){" + GetFunctionName("NextScene") + "();}" + ER + "\";" + E);
							break;
						case "sceneprevious":
							// Previous wraps: from scene 0 it loads Scenes-1, the last scene.
							SB.Append("B+=\"function ScenePrevious(){if(" + GetVariableName("Scene") + ">0){" + GetFunctionName("LoadScene") + "(" + GetVariableName("Scene") + "-1);}else{" + GetFunctionName("LoadScene") + "(" + GetVariableName("Scenes") + "-1);}}" + ER + "\";" + E);
							break;
						case "scenelast":
							SB.Append("B+=\"function SceneLast(){" + GetFunctionName("LoadScene") + "(" + GetVariableName("Scenes") + "-1);}" + ER + "\";" + E);
							break;
						case "scenefirst":
							SB.Append("B+=\"function SceneFirst(){" + GetFunctionName("LoadScene") + "(0);}" + ER + "\";" + E);
							break;
						case "gotosceneindex":
							// Scene indexes given to and returned by these helpers are 1-based, so
							// GotoSceneIndex(1) loads scene 0 and GetSceneIndex returns Scene+1.
							SB.Append("B+=\"function GotoSceneIndex(Index){" + GetFunctionName("LoadScene") + "(Index-1);}" + ER + "\";" + E);
							break;
						case "gotoscenename":
							SB.Append("B+=\"function GotoSceneName(Name){for(var i=0;i<" + GetVariableName("SceneNames") + ".length;i++){if(" + GetVariableName("SceneNames") + "[i]==Name){" + GetFunctionName("LoadScene") + "(i);}}}" + ER + "\";" + E);
							break;
						case "fullscreen":
							// Fullscreen is emitted only when Keyboard.F5 is true. It calls the
							// first request or exit method the browser offers and, when none
							// exists, opens the page in a screen-sized window named "fs" or closes
							// the top window.
							if (Keyboard.F5)
							{
								SB.Append("B+=\"function Fullscreen(Show){var el=document.documentElement;var CM;if(Show){CM=el.requestFullScreen||el.webkitRequestFullScreen||el.mozRequestFullScreen||el.msRequestFullScreen||el.oRequestFullScreen;}else{el=document;CM=el.cancelFullScreen||el.webkitCancelFullScreen||el.mozCancelFullScreen||el.exitFullscreen||el.msExitFullscreen;}if(CM){CM.call(el);}else{if(Show){window.open(document.location,'fs','fullscreen=yes,left=0,top=0,width='+screen.width+',height='+screen.height);}else{window.top.close();}}}" + ER + "\";" + E);
							}
							break;
						case "fullscreentoggle":
							if (Keyboard.F5)
							{
								// Show is true unless the page already counts as full screen: a
								// fullScreenElement, the moz or webkit flags, a page at least as
								// large as the screen (PageWidth 1920 on a 1920 screen passes
								// 1920>1919), or a top window named "fs" like the one the fallback
								// opens.
								SB.Append("B+=\"function FullscreenToggle(){var el=document.documentElement;var Show=!((document.fullScreenElement&&document.fullScreenElement!==null)||(document.mozFullScreen||document.webkitIsFullScreen)||(" + GetVariableName("PageHeight") + ">screen.height-1&&" + GetVariableName("PageWidth") + ">screen.width-1)||window.top.name=='fs');var CM;if(Show){CM=el.requestFullScreen||el.webkitRequestFullScreen||el.mozRequestFullScreen||el.msRequestFullScreen||el.oRequestFullScreen;}else{el=document;CM=el.cancelFullScreen||el.webkitCancelFullScreen||el.mozCancelFullScreen||el.exitFullscreen||el.msExitFullscreen;}if(CM){CM.call(el);}else{if(Show){window.open(document.location,'fs', 'fullscreen=yes,left=0,top=0,width='+screen.width+',height='+screen.height)}else{window.top.close('fs');}}}" + ER + "\";" + E);
							}
							break;
						case "gettime":
							SB.Append("B+=\"function GetTime(){return " + GetVariableName("Time") + ";}" + ER + "\";" + E);
							break;
						case "settime":
							SB.Append("B+=\"function SetTime(Frame){" + GetVariableName("Time") + "=Frame;}" + ER + "\";" + E);
							break;
						case "getframe":
							SB.Append("B+=\"function GetFrame(){return parseInt(" + GetVariableName("Time") + ");}" + ER + "\";" + E);
							break;
						case "setframe":
							SB.Append("B+=\"function SetFrame(Frame){" + GetVariableName("Time") + "=parseInt(Frame);}" + ER + "\";" + E);
							break;
						case "getsceneindex":
							SB.Append("B+=\"function GetSceneIndex(){return " + GetVariableName("Scene") + "+1;}" + ER + "\";" + E);
							break;
						case "getscenename":
							SB.Append("B+=\"function GetSceneName(){return " + GetVariableName("SceneNames") + "[" + GetVariableName("Scene") + "];}" + ER + "\";" + E);
							break;
						case "submitgeturl":
							// HasPlaceHolders copies the class field, so ClearPlaceHolders is
							// emitted after the loop only when placeholders exist, and the submit
							// helper then clears them before submitting so that values still equal
							// to alt are not sent.
							HasPlaceHolders = HasPlaceHolder;
							if (HasPlaceHolder)
							{
								// The form is found by id "M" plus the current scene number, for
								// example M2 for scene 2.
								SB.Append("B+=\"function SubmitGetUrl(NewUrl){" + GetVariableName("ClearPlaceHolders") + "();var F=document.getElementById('M'+" + GetVariableName("Scene") + ");F.method='get';F.action=NewUrl;F.submit();}" + ER + "\";" + E);
							}
							else
							{
								SB.Append("B+=\"function SubmitGetUrl(NewUrl){var F=document.getElementById('M'+" + GetVariableName("Scene") + ");F.method='get';F.action=NewUrl;F.submit();}" + ER + "\";" + E);
							}
							break;
						case "submitposturl":
							HasPlaceHolders = HasPlaceHolder;
							if (HasPlaceHolder)
							{
								SB.Append("B+=\"function SubmitPostUrl(NewUrl){" + GetVariableName("ClearPlaceHolders") + "();var F=document.getElementById('M'+" + GetVariableName("Scene") + ");F.method='post';F.action=NewUrl;F.submit();}" + ER + "\";" + E);
							}
							else
							{
								SB.Append("B+=\"function SubmitPostUrl(NewUrl){var F=document.getElementById('M'+" + GetVariableName("Scene") + ");F.method='post';F.action=NewUrl;F.submit();}" + ER + "\";" + E);
							}
							break;
						case "setcookie":
							// SetCookie escapes Text and sets the expiry Days days from now, in
							// UTC form; a negative Days gives a past expiry.
							SB.Append("B+=\"function SetCookie(Name,Text,Days){var E=new Date();E.setDate(E.getDate()+Days);var C=escape(Text) + ((E==null) ? \\\"\\\" : \\\"; expires=\\\"+E.toUTCString());document.cookie=Name+\\\"=\\\"+C;}" + ER + "\";" + E);
							break;
						case "getcookie":
							// GetCookie splits document.cookie on ";", trims spaces around each
							// name and returns the unescaped value of the first match, or null
							// when none matches.
							SB.Append("B+=\"function GetCookie(Name){var i,x,y,C=document.cookie.split(\\\";\\\");for (i=0;i<C.length;i++){x=C[i].substr(0,C[i].indexOf(\\\"=\\\"));y=C[i].substr(C[i].indexOf(\\\"=\\\")+1);x=x.replace(/^\\\\s+|\\\\s+$/g,\\\"\\\");if (x==Name){return unescape(y);}}return null;}" + ER + "\";" + E);
							break;
						case "removecookie":
							// Removing writes an empty value with an expiry date of yesterday.
							SB.Append("B+=\"function RemoveCookie(Name){var E=new Date();E.setDate(E.getDate()-1);var C=((E==null) ? \\\"\\\" : \\\"; expires=\\\"+E.toUTCString());document.cookie=Name+\\\"=\\\"+C;}" + ER + "\";" + E);
							break;
						case "getmoviewidth":
							// Width and height are written in as numbers from NewMovie at export
							// time; GetAvailableWidth and GetAvailableHeight read the page globals
							// in the page instead.
							SB.Append("B+=\"function GetMovieWidth(){return " + NewMovie.Width + ";}" + ER + "\";" + E);
							break;
						case "getmovieheight":
							SB.Append("B+=\"function GetMovieHeight(){return " + NewMovie.Height + ";}" + ER + "\";" + E);
							break;
						case "getavailablewidth":
							SB.Append("B+=\"function GetAvailableWidth(){return " + GetVariableName("PageWidth") + ";}" + ER + "\";" + E);
							break;
						case "getavailableheight":
							SB.Append("B+=\"function GetAvailableHeight(){return " + GetVariableName("PageHeight") + ";}" + ER + "\";" + E);
							break;
						case "getleft":
							// For a clipped movie left and top are 0 and the size is the movie's
							// own; otherwise GetBoundsCalculations supplies expression text that
							// is rounded in the page, index 0 for left, 1 top, 2 width and 3
							// height.
							if (NewMovie.Clip)
							{
								SB.Append("B+=\"function GetLeft(){return 0;}" + ER + "\";" + E);
							}
							else
							{
								SB.Append("B+=\"function GetLeft(){return Math.round(" + GetBoundsCalculations(NewMovie)[0] + ");}" + ER + "\";" + E);
							}
							break;
						case "gettop":
							if (NewMovie.Clip)
							{
								SB.Append("B+=\"function GetTop(){return 0;}" + ER + "\";" + E);
							}
							else
							{
								SB.Append("B+=\"function GetTop(){return Math.round(" + GetBoundsCalculations(NewMovie)[1] + ");}" + ER + "\";" + E);
							}
							break;
						case "getwidth":
							if (NewMovie.Clip)
							{
								SB.Append("B+=\"function GetWidth(){return " + NewMovie.Width + ";}" + ER + "\";" + E);
							}
							else
							{
								SB.Append("B+=\"function GetWidth(){return Math.round(" + GetBoundsCalculations(NewMovie)[2] + ");}" + ER + "\";" + E);
							}
							break;
						case "getheight":
							if (NewMovie.Clip)
							{
								SB.Append("B+=\"function GetHeight(){return " + NewMovie.Height + ";}" + ER + "\";" + E);
							}
							else
							{
								SB.Append("B+=\"function GetHeight(){return Math.round(" + GetBoundsCalculations(NewMovie)[3] + ");}" + ER + "\";" + E);
							}
							break;
						case "ismovietop":
							SB.Append("B+=\"function IsMovieTop(){return parent==top;}" + ER + "\";" + E);
							break;
						case "ishippo":
							// IsHippo is emitted as a constant false.
							SB.Append("B+=\"function IsHippo(){return false;}" + ER + "\";" + E);
							break;
						case "ismobile":
							// Here the escaped quotes close and reopen B's string in the emitted
							// statement, so Mob is joined in while B is assembled and its value at
							// that moment becomes the literal IsMobile returns; CanAutoPlay bakes
							// in its negation the same way.
							SB.Append("B+=\"function IsMobile(){return \"+Mob+\";}" + ER + "\";" + E);
							break;
						case "canautoplay":
							SB.Append("B+=\"function CanAutoPlay(){return \"+(!Mob)+\";}" + ER + "\";" + E);
							break;
						case "setspeed":
							// SetSpeed and GetSpeed are emitted only when Keyboard.F5 is true; the
							// getter does not read its Value parameter.
							if (Keyboard.F5)
							{
								SB.Append("B+=\"function SetSpeed(Value){" + GetVariableName("Speed") + "=Value;}" + ER + "\";" + E);
							}
							break;
						case "getspeed":
							if (Keyboard.F5)
							{
								SB.Append("B+=\"function GetSpeed(Value){return " + GetVariableName("Speed") + ";}" + ER + "\";" + E);
							}
							break;

						case "openxml":
							HasXML = true;
							// OpenXML prefixes MF and appends ".xml", so Name "data" loads
							// MF+"data.xml", then hands off to OpenXMLUrl, which the HasXML block
							// below defines.
							SB.Append("B+=\"function OpenXML(Name,Function){OpenXMLUrl(MF+Name+\\\".xml\\\",Function);}" + ER + "\";" + E);
							break;
						case "openxmlurl":
							// Nothing is written here because OpenXMLUrl itself comes from the
							// HasXML block; raising the flag is enough.
							HasXML = true;
							break;
						case "scrollby":
							SB.Append("B+=\"function ScrollBy(X,Y){window.scrollBy(X,Y);}" + ER + "\";" + E);
							break;
						case "scrollto":
							SB.Append("B+=\"function ScrollTo(X,Y){window.scrollTo(X,Y);}" + ER + "\";" + E);
							break;
						case "itemmovetofront":
							HasMouseXY = true;
							// The node is removed and appended again, so it becomes the parent's
							// last child.
							SB.Append("B+=\"function ItemMoveToFront(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id];if(Id){var Parent=Details.parentNode;Parent.removeChild(Details);Parent.appendChild(Details,Parent.firstChild);}}" + ER + "\";" + E);
							break;
						case "itemmovetoback":
							HasMouseXY = true;
							// The node is reinserted before the parent's first child.
							SB.Append("B+=\"function ItemMoveToBack(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id];if(Id){var Parent=Details.parentNode;Parent.removeChild(Details);Parent.insertBefore(Details,Parent.firstChild);}}" + ER + "\";" + E);
							break;
						case "itemmoveforward":
							HasMouseXY = true;
							// Forward reinserts the node before the sibling after its next one, or
							// appends it when the next sibling is the last child; with no next
							// sibling nothing changes.
							SB.Append("B+=\"function ItemMoveForward(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id];if(Id){var Next=Details.nextSibling;if(Next){var Parent=Details.parentNode;Parent.removeChild(Details);if(Next.nextSibling){Parent.insertBefore(Details,Next.nextSibling);}else{Parent.appendChild(Details);}}}}" + ER + "\";" + E);
							break;
						case "itemmovebackward":
							HasMouseXY = true;
							// Backward reinserts the node before its previous sibling; a first
							// child stays where it is.
							SB.Append("B+=\"function ItemMoveBackward(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id];if(Id){var Next=Details.previousSibling;if(Next){var Parent=Details.parentNode;Parent.removeChild(Details);Parent.insertBefore(Details,Next);}}}" + ER + "\";" + E);
							break;
						case "itemdelete":
							HasMouseXY = true;
							// Delete removes the node, clears window[Id] and the ScriptId_ entry
							// so FindScriptId returns null for it afterwards, and splices out
							// States entries whose ID equals ScriptId.
							SB.Append("B+=\"function ItemDelete(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id];if(Id){var Parent=Details.parentNode;Parent.removeChild(Details);window[Id]=null;window[\\\"ScriptId_\\\"+ScriptId]=null;for(var i=0;i<" + GetVariableName("States") + ".length;i++){if(" + GetVariableName("States") + "[i].ID==ScriptId){" + GetVariableName("States") + ".splice(i,1);}}}}" + ER + "\";" + E);
							break;
						case "itemduplicate":
							HasMouseXY = true;
							// The node is cloned through outerHTML in a scratch element when
							// available, else with cloneNode, named "Duplicate" plus the
							// incremented StateId (StateId 4 gives Duplicate5), registered under
							// window and ScriptId_ plus NewScriptId, and inserted just before the
							// original. GetState builds the new state from each field of
							// window[ScriptId]. B's string stays open here: the type-specific
							// parts below continue it, and the return is appended at the end.
							SB.Append("B+=\"function ItemDuplicate(ScriptId,NewScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id];if(Id){var Parent=Details.parentNode;var NewDetails=null;if(Details.outerHTML){NewDetails=document.createElement('DUP');NewDetails.innerHTML=Details.outerHTML;NewDetails=NewDetails.firstChild;}else{NewDetails=Details.cloneNode(true);}" + GetVariableName("StateId") + "++;NewDetails.id=\\\"Duplicate\\\"+" + GetVariableName("StateId") + ";window[NewDetails.id]=NewDetails;window[\\\"ScriptId_\\\"+NewScriptId]=NewDetails.id;Parent.insertBefore(NewDetails,Details);var State=window[ScriptId];var NewState=" + GetFunctionName("GetState") + "(State.X,State.Y,State.Width,State.Height,State.Angle,State.Opacity,State.Visible,State.SkewX,State.SkewY,State.CAngle,State.CRadius,State.FontSize,State.BorderWidth,State.Scene,State.Type,NewScriptId,NewDetails.id,State.Function1,State.Function2);" + GetVariableName("States") + ".push(NewState);");
							if (HasTimeline)
							{
								// A timeline's child elements have ids that start with the owner's
								// id. The old owner's id at the start of each copied child id is swapped
								// for the new owner's id, so each child stays reachable as
								// window[id].
								SB.Append("if(NewState.Type==" + ((int)LibraryItemTypes.Timeline) + "){var D=window[Id+\\\"Details\\\"];var NewD=" + GetFunctionName("CreateT") + "(D.ISpeed,D.IPlaying,D.ILoop,D.ILastTime);window[NewDetails.id+\\\"Details\\\"]=NewD;var M=Details.firstChild,N=NewDetails.firstChild;while(M!=null){if(M.id){N.id=NewDetails.id+N.id.substring(Id.length,N.id.length);window[N.id]=N;}M=M.nextSibling;N=N.nextSibling;}}");
							}
							// A grid copy starts with zero inner and max sizes and shares the
							// width and height arrays with the original.
							if (HasImageGrid)
							{
								SB.Append("if(NewState.Type==" + ((int)LibraryItemTypes.ImageGrid) + "){var D=window[Id+\\\"Details\\\"];var NewD=new Object();NewD.InnerWidth=0;NewD.InnerHeight=0;NewD.MaxWidth=0;NewD.MaxHeight=0;NewD.ImgWidths=D.ImgWidths;NewD.ImgHeights=D.ImgHeights;window[NewDetails.id+\\\"Details\\\"]=NewD;}");
							}
							// A viewer copy starts in the Waiting state with Img -1 and shares the
							// image arrays by reference, so ImageViewerAddUrl on either item adds
							// to both.
							if (HasImageViewer)
							{
								SB.Append("if(NewState.Type==" + ((int)LibraryItemTypes.ImageViewer) + "){var D=window[Id+\\\"Details\\\"];var NewD=new Object();NewD.State=\\\"Waiting\\\";NewD.StateTime=0;NewD.Playing=D.IPlaying;NewD.Img=-1;NewD.MoveNext=true;NewD.Loop=D.Loop;NewD.Imgs=D.Imgs;NewD.ImgNames=D.ImgNames;NewD.ImgUrls=D.ImgUrls;window[NewDetails.id+\\\"Details\\\"]=NewD;};");
							}
							// A sequence copy takes its Speed from the original's ISpeed and
							// Playing from the original's current Playing, again sharing the image
							// arrays.
							if (HasImageSequence)
							{
								SB.Append("if(NewState.Type==" + ((int)LibraryItemTypes.ImageSequence) + "){var D=window[Id+\\\"Details\\\"];var NewD=new Object();NewD.StateTime=0;NewD.Speed=D.ISpeed;NewD.Playing=D.Playing;NewD.Img=-1;NewD.Loop=D.Loop;NewD.Imgs=D.Imgs;NewD.ImgNames=D.ImgNames;NewD.ImgUrls=D.ImgUrls;window[NewDetails.id+\\\"Details\\\"]=NewD;}");
							}
							// Closes the function text opened above, returning the new state, and
							// ends B's string.
							SB.Append("return NewState;}}" + ER + "\";" + E);
							break;
						case "videocanplay":
							SB.Append("B+=\"function VideoCanPlay(Ext){var TestVideo=document.createElement(\\\"video\\\");return ((TestVideo.canPlayType)? true : false)&&TestVideo.canPlayType(\\\"video/\\\"+Ext);}" + ER + "\";" + E);
							HasMouseXY = true;
							break;
					}
				}
				// Video helpers come from a second pass over ScriptsUsed and only when the class
				// field HasVideo is set.
				if (HasVideo)
				{
					// When an MP4 URL exists, or neither a WebM nor an Ogg URL does, the HTML5
					// variants go inside a raw if(HasVideo) and the messaging variants into its
					// else; otherwise only the HTML5 variants are written. The same condition
					// guards the else block below, so the raw braces always balance.
					if (HasMp4Url || (!HasWebMUrl && !HasOggUrl))
					{
						SB.Append("if(HasVideo){" + E);
					}
					foreach (KeyValuePair<string, bool> Item in ScriptsUsed)
					{
						switch (Item.Key)
						{
							case "videosetvolume":
								// Volume is clamped to 0..100 and then scaled to the element's
								// 0..1 range, so 150 becomes 100 and then 1.0; VideoGetVolume
								// scales back by 100.
								SB.Append("B+=\"function VideoSetVolume(ScriptId,Volume){if(Volume>100){Volume=100;}if(Volume<0){Volume=0;}var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.volume=Volume*.01;}" + ER + "\";" + E);
								HasMouseXY = true;
								break;
							case "videogetvolume":
								SB.Append("B+=\"function VideoGetVolume(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));return Details.volume*100;}" + ER + "\";" + E);
								HasMouseXY = true;
								break;
							case "videosetposition":
								// Setting currentTime sits in a try with an empty catch, so a
								// failed seek is ignored.
								SB.Append("B+=\"function VideoSetPosition(ScriptId,Seconds){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));try{Details.currentTime=Seconds;}catch(Error){}}" + ER + "\";" + E);
								HasMouseXY = true;
								break;
							case "videogetposition":
								SB.Append("B+=\"function VideoGetPosition(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));return Details.currentTime;}" + ER + "\";" + E);
								HasMouseXY = true;
								break;
							case "videogetduration":
								SB.Append("B+=\"function VideoGetDuration(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));return Details.duration;}" + ER + "\";" + E);
								HasMouseXY = true;
								break;
							case "videoplay":
								// VideoPlay starts playback and then sets currentTime to 0, so it
								// plays from the start; VideoResume only calls play.
								SB.Append("B+=\"function VideoPlay(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.play();Details.currentTime=0;}" + ER + "\";" + E);
								HasMouseXY = true;
								break;
							case "videoresume":
								SB.Append("B+=\"function VideoResume(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.play();}" + ER + "\";" + E);
								HasMouseXY = true;
								break;
							case "videopause":
								SB.Append("B+=\"function VideoPause(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.pause();}" + ER + "\";" + E);
								HasMouseXY = true;
								break;
							case "videostop":
								// Stop is a pause followed by a reset of currentTime to 0.
								SB.Append("B+=\"function VideoStop(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.pause();Details.currentTime=0;}" + ER + "\";" + E);
								HasMouseXY = true;
								break;
							case "closevideo":
								SB.Append("B+=\"function CloseVideo(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.src=null;}" + ER + "\";" + E);
								HasMouseXY = true;
								break;
							case "openvideo":
								SB.Append("B+=\"function OpenVideo(ScriptId,MP4Url,Loop, AutoPlay,ShowControls){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.loop=Loop;Details.autoplay=AutoPlay;Details.src=MP4Url;Details.controls=ShowControls;}" + ER + "\";" + E);
								HasMouseXY = true;
								break;
						}
					}
					if (HasMp4Url || (!HasWebMUrl && !HasOggUrl))
					{
						// The messaging variants send pipe-separated commands through the
						// element's JSMessage, for example "SetVolume|50", and read volume,
						// position and duration back from the Details object instead of the
						// element.
						SB.Append("}else{" + E);
						foreach (KeyValuePair<string, bool> Item in ScriptsUsed)
						{
							switch (Item.Key)
							{
								case "videosetvolume":
									SB.Append("B+=\"function VideoSetVolume(ScriptId,Volume){if(Volume>100){Volume=100;}if(Volume<0){Volume=0;}var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.JSMessage('SetVolume|'+Volume);}" + ER + "\";" + E);
									HasMouseXY = true;
									break;
								case "videogetvolume":
									SB.Append("B+=\"function VideoGetVolume(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];return Details.Volume;}" + ER + "\";" + E);
									HasMouseXY = true;
									break;
								case "videosetposition":
									SB.Append("B+=\"function VideoSetPosition(ScriptId,Seconds){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.JSMessage('SetPosition|'+Seconds);}" + ER + "\";" + E);
									HasMouseXY = true;
									break;
								case "videogetposition":
									SB.Append("B+=\"function VideoGetPosition(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];return Details.Position;}" + ER + "\";" + E);
									HasMouseXY = true;
									break;
								case "videogetduration":
									SB.Append("B+=\"function VideoGetDuration(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];return Details.Duration;}" + ER + "\";" + E);
									HasMouseXY = true;
									break;
								case "videoplay":
									SB.Append("B+=\"function VideoPlay(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.JSMessage('Play');}" + ER + "\";" + E);
									HasMouseXY = true;
									break;
								case "videoresume":
									SB.Append("B+=\"function VideoResume(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.JSMessage('Resume');}" + ER + "\";" + E);
									HasMouseXY = true;
									break;
								case "videopause":
									SB.Append("B+=\"function VideoPause(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.JSMessage('Pause');}" + ER + "\";" + E);
									HasMouseXY = true;
									break;
								case "videostop":
									SB.Append("B+=\"function VideoStop(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.JSMessage('Stop');}" + ER + "\";" + E);
									HasMouseXY = true;
									break;
								case "closevideo":
									SB.Append("B+=\"function CloseVideo(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.JSMessage('Close');}" + ER + "\";" + E);
									HasMouseXY = true;
									break;
								case "openvideo":
									// OpenVideo joins the URL and three flags with pipes, for
									// example "Open|clip.mp4|true|false|true".
									SB.Append("B+=\"function OpenVideo(ScriptId,MP4Url,Loop, AutoPlay,ShowControls){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.JSMessage('Open|'+MP4Url+'|'+Loop+'|'+AutoPlay+'|'+ShowControls);}" + ER + "\";" + E);
									HasMouseXY = true;
									break;
							}
						}
						SB.Append("}" + E);
					}
				}
				// Sound helpers are written only when SoundsUsed has entries; UsePlugins decides
				// at export time whether only the plugin variant is written.
				if (SoundsUsed.Count > 0)
				{
					if (UsePlugins)
					{
						foreach (KeyValuePair<string, bool> Item in ScriptsUsed)
						{
							switch (Item.Key)
							{
								case "soundsetvolume":
									// The plugin variant keeps the 0..100 volume in Details.Volume
									// for the getter and passes the element a value scaled by .01.
									SB.Append("B+=\"function SoundSetVolume(Sound,Volume){if(Volume>100){Volume=100;}if(Volume<0){Volume=0;}var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Volume=Volume;Details.Element.setVolume(Volume*.01);}" + ER + "\";" + E);
									break;
								case "soundgetvolume":
									SB.Append("B+=\"function SoundGetVolume(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);return Details.Volume;}" + ER + "\";" + E);
									break;
								case "soundsetposition":
									// Seconds are converted to milliseconds, times 1000, before
									// seekTo.
									SB.Append("B+=\"function SoundSetPosition(Sound,Seconds){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Element.seekTo(Seconds*1000);}" + ER + "\";" + E);
									break;
								case "soundgetposition":
									// Position is the time since Details.Start minus whole
									// durations, so 130 seconds elapsed on a 60 second sound gives
									// 130, 70, then 10; the duration-above-zero test keeps the
									// loop from running forever on a zero length.
									SB.Append("B+=\"function SoundGetPosition(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);var End=new Date();var Pause=(End.getTime()-Details.Start.getTime())/1000;while(Pause>Details.Element.getDuration()&&Details.Element.getDuration()>0){Pause-=Details.Element.getDuration();}return Pause;}" + ER + "\";" + E);
									break;
								case "soundgetduration":
									SB.Append("B+=\"function SoundGetDuration(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);return Details.Element.getDuration();}" + ER + "\";" + E);
									break;
							}
						}
					}
					else
					{
						// Without plugins three variants are written around raw if, else if and
						// else statements, so HasWebAudio and HasAudio choose Web Audio, the audio
						// element or JSMessage while B is built.
						SB.Append("if(HasWebAudio){" + E);
						foreach (KeyValuePair<string, bool> Item in ScriptsUsed)
						{
							switch (Item.Key)
							{
								case "soundsetvolume":
									// Web Audio volume goes through the gain node, scaled to 0..1
									// on set and back to 0..100 on get.
									SB.Append("B+=\"function SoundSetVolume(Sound,Volume){if(Volume>100){Volume=100;}if(Volume<0){Volume=0;}var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Gain.gain.value=Volume*.01;}" + ER + "\";" + E);
									break;
								case "soundgetvolume":
									SB.Append("B+=\"function SoundGetVolume(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);return Details.Gain.gain.value*100;}" + ER + "\";" + E);
									break;
								case "soundsetposition":
									// The new position is stored in Details.Pause, and SoundResume
									// is called only when a source exists.
									SB.Append("B+=\"function SoundSetPosition(Sound,Seconds){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Pause=Seconds;if(Details.Source!=null){SoundResume(Sound);}}" + ER + "\";" + E);
									break;
								case "soundgetposition":
									// Returns 0 when Source is null; otherwise the elapsed time
									// since Start, reduced by whole buffer durations as in the
									// plugin variant.
									SB.Append("B+=\"function SoundGetPosition(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);if(Details.Source==null){return 0};var End=new Date();var Pause=(End.getTime()-Details.Start.getTime())/1000;while(Pause>Details.Buffer.duration&&Details.Buffer.duration>0){Pause-=Details.Buffer.duration;}return Pause;}" + ER + "\";" + E);
									break;
								case "soundgetduration":
									SB.Append("B+=\"function SoundGetDuration(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);return Details.Buffer.duration;}" + ER + "\";" + E);
									break;
							}
						}
						SB.Append("}else if(HasAudio){" + E);
						foreach (KeyValuePair<string, bool> Item in ScriptsUsed)
						{
							switch (Item.Key)
							{
								case "soundsetvolume":
									SB.Append("B+=\"function SoundSetVolume(Sound,Volume){if(Volume>100){Volume=100;}if(Volume<0){Volume=0;}var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Element.volume=Volume*.01;}" + ER + "\";" + E);
									break;
								case "soundgetvolume":
									SB.Append("B+=\"function SoundGetVolume(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);return Details.Element.volume*100;}" + ER + "\";" + E);
									break;
								case "soundsetposition":
									SB.Append("B+=\"function SoundSetPosition(Sound,Seconds){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Element.currentTime=Seconds;}" + ER + "\";" + E);
									break;
								case "soundgetposition":
									SB.Append("B+=\"function SoundGetPosition(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);return Details.Element.currentTime;}" + ER + "\";" + E);
									break;
								case "soundgetduration":
									SB.Append("B+=\"function SoundGetDuration(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);return Details.Element.duration;}" + ER + "\";" + E);
									break;
							}
						}
						// The last branch sends commands through JSMessage and reads Volume,
						// Position and Duration back from the Details object.
						SB.Append("}else{" + E);
						foreach (KeyValuePair<string, bool> Item in ScriptsUsed)
						{
							switch (Item.Key)
							{
								case "soundsetvolume":
									SB.Append("B+=\"function SoundSetVolume(Sound,Volume){if(Volume>100){Volume=100;}if(Volume<0){Volume=0;}var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Element.JSMessage('SetVolume|'+Volume);}" + ER + "\";" + E);
									break;
								case "soundgetvolume":
									SB.Append("B+=\"function SoundGetVolume(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);return Details.Volume;}" + ER + "\";" + E);
									break;
								case "soundsetposition":
									SB.Append("B+=\"function SoundSetPosition(Sound,Seconds){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Element.JSMessage('SetPosition|'+Seconds);}" + ER + "\";" + E);
									break;
								case "soundgetposition":
									SB.Append("B+=\"function SoundGetPosition(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);return Details.Position;}" + ER + "\";" + E);
									break;
								case "soundgetduration":
									SB.Append("B+=\"function SoundGetDuration(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);return Details.Duration;}" + ER + "\";" + E);
									break;
							}
						}
						SB.Append("}" + E);
					}
				}
				// XMLs and XMLFs are parallel arrays: a pending request and its callback share an
				// index, and RemoveXML drops both together so they stay aligned.
				if (HasXML)
				{
					SB.Append("B+=\"var " + GetVariableName("XMLs") + "=new Array()," + GetVariableName("XMLFs") + "=new Array();" + ER + "\";" + E);
					SB.Append("B+=\"function OpenXMLUrl(Url,Function){" + ER + "\";" + E);
					if (ShowErrors)
					{
						// With ShowErrors, a page opened from file: that asks for a URL longer
						// than 6 characters not starting with http: or https: raises an alert with
						// the localized ErrorXMLSecurity text before the request is tried.
						SB.Append("B+=\"if(document.location.href.substring(0,5)=='file:'&&Url&&Url.length>6&&Url.substring(0,5)!='http:'&&Url.substring(0,6)!='https:'){alert('XML : " + Lang.Get("ErrorXMLSecurity") + " '+Url);}" + ER + "\";" + E);
					}
					// XMLHttpRequest is used unless ActiveXObject exists, in which case the two
					// ActiveX ids are tried in turn; XMLRequest stays false when every attempt
					// fails.
					SB.Append("B+=\"var XMLRequest=false;if(window.XMLHttpRequest && !(window.ActiveXObject)){try{XMLRequest=new XMLHttpRequest();}catch(e){XMLRequest=false;}}else if(window.ActiveXObject){try{XMLRequest = new ActiveXObject(\\\"Msxml2.XMLHTTP\\\");}catch(e){try{XMLRequest = new ActiveXObject(\\\"Microsoft.XMLHTTP\\\");}catch(e){XMLRequest=false;}}}" + ER + "\";" + E);
					if (ShowErrors)
					{
						// The request and callback are registered before open and send, so
						// ReceiveXML can find them; the ShowErrors variant wraps open and send in
						// a try and alerts the error message.
						SB.Append("B+=\"if(XMLRequest){" + GetVariableName("XMLs") + ".push(XMLRequest);" + GetVariableName("XMLFs") + ".push(Function);XMLRequest.onreadystatechange=" + GetFunctionName("ReceiveXML") + ";try{XMLRequest.open(\\\"GET\\\",Url,true);XMLRequest.send();}catch(err){alert('XML : '+err.message);}}else{" + GetVariableName("XMLFs") + "[i].call(this," + GetFunctionName("CreateXML") + "(-1,null));" + GetFunctionName("RemoveXML") + "(" + GetVariableName("XMLs") + ".length-1);}" + ER + "\";" + E);
					}
					else
					{
						SB.Append("B+=\"if(XMLRequest){" + GetVariableName("XMLs") + ".push(XMLRequest);" + GetVariableName("XMLFs") + ".push(Function);XMLRequest.onreadystatechange=" + GetFunctionName("ReceiveXML") + ";XMLRequest.open(\\\"GET\\\",Url,true);XMLRequest.send();}else{" + GetVariableName("XMLFs") + "[i].call(this," + GetFunctionName("CreateXML") + "(-1,null));" + GetFunctionName("RemoveXML") + "(" + GetVariableName("XMLs") + ".length-1);}" + ER + "\";" + E);
					}
					SB.Append("B+=\"}" + ER + "\";" + E);
					// ReceiveXML runs on every state change of any pending request and scans from
					// the end, so removing a finished entry does not shift the indexes still to be
					// visited; each request in readyState 4 gets its callback with a CreateXML
					// wrapper and is then removed.
					SB.Append("B+=\"function " + GetFunctionName("ReceiveXML") + "(){for(var i=" + GetVariableName("XMLs") + ".length-1;i>=0;i--){if(" + GetVariableName("XMLs") + "[i]!=null){if(" + GetVariableName("XMLs") + "[i].readyState==4){" + GetVariableName("XMLFs") + "[i].call(this," + GetFunctionName("CreateXML") + "(" + GetVariableName("XMLs") + "[i].status," + GetVariableName("XMLs") + "[i]));" + GetFunctionName("RemoveXML") + "(i);}}}}" + ER + "\";" + E);
					if (ShowErrors)
					{
						// CreateXML returns an object with status and documentElement, the latter
						// null when there is no responseXML. Status 12007 is stored as 0, and with
						// ShowErrors only a status that is 0 on arrival raises the localized
						// ErrorXML alert.
						SB.Append("B+=\"function " + GetFunctionName("CreateXML") + "(Status,Root){if(Status==0){alert('" + Lang.Get("ErrorXML") + "');}var XML=new Object();if(Status==12007){Status=0;}XML.status=Status;if(Root!=null&&Root.responseXML!=null){XML.documentElement=Root.responseXML.documentElement;}else{XML.documentElement=null;};return XML;}" + ER + "\";" + E);
					}
					else
					{
						SB.Append("B+=\"function " + GetFunctionName("CreateXML") + "(Status,Root){var XML=new Object();if(Status==12007){Status=0;}XML.status=Status;if(Root!=null&&Root.responseXML!=null){XML.documentElement=Root.responseXML.documentElement;}else{XML.documentElement=null;};return XML;}" + ER + "\";" + E);
					}
					// RemoveXML rebuilds both arrays without Index; removing index 1 from three
					// entries keeps entries 0 and 2 as the new 0 and 1.
					SB.Append("B+=\"function " + GetFunctionName("RemoveXML") + "(Index){var NewXMLs=new Array(),NewXMLFs=new Array();for(var i=0;i<" + GetVariableName("XMLs") + ".length;i++){if(i!=Index){NewXMLs.push(" + GetVariableName("XMLs") + "[i]);NewXMLFs.push(" + GetVariableName("XMLFs") + "[i]);}}" + GetVariableName("XMLs") + "=NewXMLs;" + GetVariableName("XMLFs") + "=NewXMLFs;}" + ER + "\";" + E);
				}
				// BoolToInt is needed by both embed URL builders.
				if (HasYouTube)
				{
					SB.Append("B+=\"function " + GetFunctionName("BoolToInt") + "(Value){if(Value){return 1}else{return 0;}}" + ER + "\";" + E);
				}
				// The function is named through GetVariableName, matching the name the submit
				// helpers call.
				if (HasPlaceHolders)
				{
					SB.Append("B+=\"function " + GetVariableName("ClearPlaceHolders") + "(){" + ER + "\";" + E);
					// The if(!HasPlaceHolders) and its closing brace are raw statements around the
					// B+= lines, so the clearing lines join B only when that page variable is
					// false; the declaration and closing brace of the function are added either
					// way.
					SB.Append("if(!" + GetVariableName("HasPlaceHolders") + "){" + E);
					for (int S = 0; S < NewMovie.SceneCount; S++)
					{
						Scene CurrentScene = NewMovie[S];
						// Layers and sprites are visited from last to first, which only sets the
						// order of the emitted lines.
						for (int LayerNum = CurrentScene.LayerCount - 1; LayerNum >= 0; LayerNum--)
						{
							for (int SpriteNum = CurrentScene[LayerNum].Count - 1; SpriteNum >= 0; SpriteNum--)
							{
								Sprite NewSprite = CurrentScene[LayerNum][SpriteNum];
								// Only sprites with entries whose item name is found in the
								// library are checked.
								if (NewSprite.Count > 0 && !string.IsNullOrEmpty(NewSprite.ItemName) && NewMovie.Library.Contains(NewSprite.ItemName))
								{
									ILibraryItem NewItem = NewMovie.Library[NewSprite.ItemName];
									if (NewItem.Type == LibraryItemTypes.InputText)
									{
										InputText NewInput = (InputText)NewItem;
										// Only inputs with empty content and a non-empty
										// placeholder get a clearing line.
										if (string.IsNullOrEmpty(NewInput.GetContent()) && !string.IsNullOrEmpty(NewInput.PlaceHolder))
										{
											// The element variable is named C, scene, L, layer, S,
											// sprite, for example C0L1S3; its value is blanked
											// while it still equals alt, the same test InputGet
											// uses for untouched placeholder text.
											SB.Append("B+=\"if(C" + S + "L" + LayerNum + "S" + SpriteNum + ".alt==C" + S + "L" + LayerNum + "S" + SpriteNum + ".value){C" + S + "L" + LayerNum + "S" + SpriteNum + ".value='';}" + ER + "\";" + E);
										}
									}
								}
							}
						}
					}
					SB.Append("}" + E);
					SB.Append("B+=\"}" + ER + "\";" + E);
				}
				// Every per-item helper goes through FindScriptId, so this block maps each
				// ScriptId to its element id and defines the lookup.
				if (HasMouseXY)
				{
					ILibraryItem Item;
					Sprite NewSprite;
					bool First = true;
					for (int S = 0; S < NewMovie.SceneCount; S++)
					{
						Scene CurrentScene = NewMovie[S];
						for (int L = 0; L < CurrentScene.LayerCount; L++)
						{
							for (int I = 0; I < CurrentScene[L].Count; I++)
							{
								Item = NewMovie.Library[CurrentScene[L][I].ItemName];
								NewSprite = CurrentScene[L][I];
								if (Item != null && !string.IsNullOrEmpty(NewSprite.ScriptId))
								{
									// First makes the list one var statement: "var " before the
									// first entry and a comma before each later one.
									if (First)
									{
										SB.Append("B+=\"var ");
										First = false;
									}
									else
									{
										SB.Append(",");
									}
									// ScriptId "btn" on scene 0, layer 2, sprite 5 emits
									// ScriptId_btn="C0L2S5", so FindScriptId("btn") returns
									// "C0L2S5"; if two sprites share a ScriptId, the later
									// initializer in the list wins.
									SB.Append("ScriptId_" + NewSprite.ScriptId + "=\\\"C" + S + "L" + L + "S" + I + "\\\"");
								}
							}
						}
					}
					// When no sprite has a ScriptId no var statement is written, yet FindScriptId
					// is still defined and returns undefined for any id.
					if (!First)
					{
						SB.Append(";" + ER + "\";" + E);
					}
					SB.Append("B+=\"function " + GetFunctionName("FindScriptId") + "(Id){return window[\\\"ScriptId_\\\"+Id];}" + ER + "\";" + E);
				}
			}
			// Audio functions are appended whenever SoundsUsed has entries, even when ScriptsUsed
			// is empty.
			if (SoundsUsed.Count > 0)
			{
				SB.Append(GetAudioFunctions(UsePlugins, ShowErrors, E, ER));
			}
			return SB.ToString();
		}
	}
}
