/*
 * Builds, as one string, the shared runtime script for an exported HTML movie: JavaScript
 * statements that append more JavaScript to a variable B, so some choices (the values of IE, MF
 * and HasWebAudio) are made in the browser while B is built. The single method reads the movie's
 * size, scale mode, speed, autoplay and scene list, plus static flags of the partial class such as
 * HasKeys, HasStates or SoundsUsed, and emits only the globals and helpers those features need.
 * The flags are only read here, so they must hold their final values before the call. The emitted
 * pieces refer to each other by name: GetMouse reads PageWidth and PageHeight, StopBubble calls
 * GetEvent, and OnResize fills in the page size. Each reference must therefore use the same
 * GetVariableName or GetFunctionName call as the declaration it points to.
 */
using System;
using LordaNo;
using LordaNo.Animation;
using PeldeLia;

namespace DalraNia.Exporters
{
	partial class HTMLExporter
	{
		/// <summary>
		/// E ends each outer statement, and ER is placed inside each quoted fragment just before it
		/// closes, so both layers of the output stay line-separated. ObjectList is pasted verbatim
		/// after "var ", so it must already be a complete declaration list. The result is the whole
		/// fragment, ready to be spliced into the exported page.
		/// </summary>
		private static string BasicFunctions(Movie MyMovie,string ObjectList,string ImageFolderName,int Rate,
											bool UsePlugins,string E,string ER,bool HasScripts)
		{
			// Collects every emitted statement in order; the order matters because GetMouse is
			// opened, extended by the scale switch and closed in separate appends.
			HCStringBuilder MyData = new HCStringBuilder();
			
			//init the playing and looping and speed and total variables
			MyData.Append("var "+GetVariableName("Total")+"=0;"+E);
			//variable used by 3D movers to get file from Master
			MyData.Append("B+=\"var MF=\\\""+"\"+MF+\""+"\\\";"+ER+"\";"+E);
			// Only the -1 rate declares FrameRate, fixed at 1; any other rate emits no FrameRate
			// declaration here.
			if(Rate==-1)
			{
				MyData.Append("B+=\"var "+GetVariableName("FrameRate")+"=1;"+ER+"\";"+E);
			}
			MyData.Append("B+=\"var "+GetVariableName("Speed")+"="+MyMovie.Speed+";"+ER+"\";"+E);
			// CountFrames is a static flag of the class, so these two counters exist only when it
			// is set before the call.
			if(CountFrames)
			{
				MyData.Append("B+=\"var CountFrames=0,CountTime=0;"+ER+"\";"+E);
			}
			//current scene
			MyData.Append("B+=\"var "+GetVariableName("CurrentScene")+";"+ER+"\";"+E);
			//scene lengths
			MyData.Append("B+=\""+"var "+GetVariableName("SceneLengths")+"=new Array(");
			// Emits one entry per scene, in scene order, with no separators around a single scene;
			// for scenes with LastTime 100 and 250 the fragment reads new Array(100,250), and with
			// no scenes it reads new Array().
			for(int i=0;i<MyMovie.SceneCount;i++)
			{
				if(i>0)
				{
					MyData.Append(",");
				}
				MyData.Append(MyMovie[i].LastTime);
			}
			MyData.Append(");"+ER+"\";"+E);
			//scene names
			MyData.Append("B+=\""+"var "+GetVariableName("SceneNames")+"=new Array(");
			for(int i=0;i<MyMovie.SceneCount;i++)
			{
				if(i>0)
				{
					MyData.Append(",");
				}
				// The quotes must survive two string literals: the outer B+="..." literal and the
				// literal inside B. A name such as Intro "A" therefore ends up in B as "Intro
				// \"A\"".
				MyData.Append("\\\"" + MyMovie[i].Name.Replace("\"","\\\\\\\"") + "\\\"");
			}
			MyData.Append(");"+ER+"\";"+E);
			//add objects array
			MyData.Append("B+=\"var "+ObjectList+";"+ER+"\";"+E);
			//Scale for any objects that move 3D in a scene
			MyData.Append("B+=\"var "+GetVariableName("PScale")+"=1;"+ER+"\";"+E);
			//add poster picture for video
			if(HasVideo)
			{
				MyData.Append("B+=\"var "+GetVariableName("Poster")+"=null;"+ER+"\";"+E);
			}
			if(HasToggle||HasButton)
			{
				MyData.Append("B+=\"var "+GetVariableName("RunRelease")+"=false;"+ER+"\";"+E);
			}
			//are sounds being used?
			//only use WebAudio when the player can load sound files and there are sounds
			if(SoundsUsed.Count>0&&!UsePlugins)
			{
				//only load if WebKit and Webaudio is enabled
				MyData.Append("if(HasWebAudio){B+=\"window.AudioContext=window.AudioContext||window.webkitAudioContext;var "+GetVariableName("AudioContext")+"=new AudioContext();"+ER+"\";}"+E);
			}
			//var to count time passing for timeline
			MyData.Append("B+=\"var "+GetVariableName("LTime")+"=new Date();"+ER+"\";"+E);
			//two pi divided by 360
			MyData.Append("B+=\"var "+GetVariableName("Rad")+"=(Math.PI*2)/360,"+GetVariableName("Time")+"=0;"+ER+"\";"+E);
			// Stays -1 when the movie has no scenes, so CurrentSceneLength is emitted as -1
			// instead of indexing a missing scene.
			int FirstSceneLength=-1;
			if(MyMovie.SceneCount>0)
			{
				FirstSceneLength=MyMovie[0].LastTime;
			}
			// LastIntTime, LastWidth and LastHeight start at -1, a value a real time or page size
			// never takes, so the first comparison against them always counts as a change.
			MyData.Append("B+=\""+"var "+GetVariableName("Timer")+","+GetVariableName("LastIntTime")+"=-1,"+GetVariableName("LastWidth")+"=-1,"+GetVariableName("LastHeight")+"=-1,"+GetVariableName("LastSpanGap")+"=0,");
			MyData.Append(GetVariableName("Scene")+"=0,"+GetVariableName("Scenes")+"="+MyMovie.SceneCount+","+GetVariableName("CurrentSceneLength")+"="+FirstSceneLength+";"+ER+"\";"+E);
			//CSS styles
			MyData.Append("B+=\""+"var "+GetVariableName("Hidden")+"=\\\"none\\\","+GetVariableName("Visible")+
					"=\\\"block\\\","+GetVariableName("Table")+"=\\\"TABLE\\\","+GetVariableName("PX")+"=\\\"px\\\","+
					GetVariableName("Style")+"=\\\"\\\";"+ER+"\";"+E);
			// The outer script's runtime IE value is written into B as a literal, so code inside B
			// sees a fixed number.
			MyData.Append("B+=\"var IE="+"\"+IE+\""+","+GetVariableName("LoaderIndex")+"=0;"+ER+"\";"+E);
			//autostart?
			MyData.Append("B+=\""+"var "+GetVariableName("Playing")+"="+
				Tools.StringToLower(MyMovie.AutoPlay.ToString())+","+GetVariableName("Resized")+"=false;"+ER+"\";"+E);
			// Clip and loop bookkeeping globals are emitted only for movies with scripts.
			if(HasScripts)
			{
				MyData.Append("B+=\""+"var "+GetVariableName("InClip")+"=false,"+GetVariableName("InLoop")+"=false;"+ER+"\";"+E);
				MyData.Append("B+=\""+"var "+GetVariableName("StartTime")+"=0,"+GetVariableName("EndTime")+"=0;"+ER+"\";"+E);
			}
			// Uses both the standard calls (stopPropagation, preventDefault) and the older
			// cancelBubble and returnValue properties, so one handler works in both event models.
			// It returns false so it can also serve as a handler's return value.
			MyData.Append("B+=\""+"function "+GetFunctionName("StopBubble")+
						"(e){e="+GetFunctionName("GetEvent")+"(e);if(e!=null){if(e.stopPropagation){e.stopPropagation();}"+
						"if(e.preventDefault){e.preventDefault();}e.cancelBubble = true;e.returnValue=false;}return false;}"+
						ER+"\";"+E);

			//get keycode for a keypress
			if(HasKeys)
			{
				// Prefers window.event.keyCode and falls back to e.which; it returns 0 when
				// neither event source exists.
				MyData.Append("B+=\"function GetKey(e){if(window.event){return window.event.keyCode;}else if (e){return e.which;}else{return 0;}}"+ER+"\";"+E);
			}

			//get current mouse x and y
			MyData.Append("B+=\"var "+GetVariableName("LastMouse")+"=null;function "+GetFunctionName("GetMouse")+
							"(e){if(window.event){e=window.event;}if(e.touches){if(e.touches.length==0){return "+
							GetVariableName("LastMouse")+";}e=e.touches[0];}var Mouse=new Object();Mouse.X=e.clientX;Mouse.Y=e.clientY;"+ER+"\";"+E);
			//add mouse scale update
			//adjust mouse x and y to correct location on scaled movie
			switch(MyMovie.Scale)
			{
				case MovieScale.Top:
					//offset the horizontal to start in middle
					MyData.Append("B+=\"Mouse.X-=("+GetVariableName("PageWidth")+"-"+MyMovie.Width+")/2;"+ER+"\";"+E);
					break;
				// Example: page 1000x800, movie 800x600: X is reduced by 100 and Y by 100, so the
				// movie's top-left corner maps to 0,0.
				case MovieScale.Center:
					//offset the horizontal and vertical to start in middle
					MyData.Append("B+=\"Mouse.X-=("+GetVariableName("PageWidth")+"-"+MyMovie.Width+")/2;"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y-=("+GetVariableName("PageHeight")+"-"+MyMovie.Height+")/2;"+ER+"\";"+E);
					break;
				// Fill covers the page, so the larger ratio wins. Example: page 1600x900, movie
				// 800x600 gives Scale=max(2,1.5)=2. The scaled height is 1200, so the vertical
				// offset is (900-1200)/2=-150, and a click at clientY 0 maps to (0+150)/2=75 in
				// movie units.
				case MovieScale.Fill:
					MyData.Append("B+=\"var Scale=Math.max("+GetVariableName("PageWidth")+"/"+MyMovie.Width+","+GetVariableName("PageHeight")+"/"+MyMovie.Height+");"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.X=(Mouse.X-("+GetVariableName("PageWidth")+"-(Scale*"+MyMovie.Width+"))/2)/Scale;"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y=(Mouse.Y-("+GetVariableName("PageHeight")+"-(Scale*"+MyMovie.Height+"))/2)/Scale;"+ER+"\";"+E);
					break;
				// Fit keeps the whole movie visible, so the smaller ratio wins. Example: page
				// 1600x900, movie 800x600 gives Scale=1.5 and a scaled width of 1200. A click at
				// clientX 200, the left edge of the centred movie, maps to (200-200)/1.5=0.
				case MovieScale.Fit:
					MyData.Append("B+=\"var Scale=Math.min("+GetVariableName("PageWidth")+"/"+MyMovie.Width+","+GetVariableName("PageHeight")+"/"+MyMovie.Height+");"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.X=(Mouse.X-("+GetVariableName("PageWidth")+"-(Scale*"+MyMovie.Width+"))/2)/Scale;"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y=(Mouse.Y-("+GetVariableName("PageHeight")+"-(Scale*"+MyMovie.Height+"))/2)/Scale;"+ER+"\";"+E);
					break;
				case MovieScale.VerticalDocument:
				case MovieScale.HorizontalDocument:
					// One scale taken from the width is applied to both axes, matching OnResize,
					// which derives the page height from the width for VerticalDocument.
					MyData.Append("B+=\"var Scale=("+GetVariableName("PageWidth")+"/"+MyMovie.Width+");"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.X=Mouse.X/Scale;"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y=Mouse.Y/Scale;"+ER+"\";"+E);
					break;
				case MovieScale.None:
					//no change in mouse
					break;
				// The emitted text lacks parentheses, but JavaScript evaluates the right side of
				// -= first, so X drops by the whole difference; with page width 1000 and movie
				// width 800 it drops by 200.
				case MovieScale.TopRight:
					//offset by the difference between the page width and the movie width
					MyData.Append("B+=\"Mouse.X-="+GetVariableName("PageWidth")+"-"+MyMovie.Width+";"+ER+"\";"+E);
					break;
				case MovieScale.BottomLeft:
					//offset by the difference between the page height and the movie height
					MyData.Append("B+=\"Mouse.Y-="+GetVariableName("PageHeight")+"-"+MyMovie.Height+";"+ER+"\";"+E);
					break;
				case MovieScale.Left:
					//offset the vertical to start in middle
					MyData.Append("B+=\"Mouse.Y-=("+GetVariableName("PageHeight")+"-"+MyMovie.Height+")/2;"+ER+"\";"+E);
					break;
				case MovieScale.Right:
					//offset by the difference between the page width and the movie width
					MyData.Append("B+=\"Mouse.X-="+GetVariableName("PageWidth")+"-"+MyMovie.Width+";"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y-=("+GetVariableName("PageHeight")+"-"+MyMovie.Height+")/2;"+ER+"\";"+E);
					break;
				case MovieScale.BottomRight:
					//offset by the difference between the page width and the movie width
					MyData.Append("B+=\"Mouse.X-="+GetVariableName("PageWidth")+"-"+MyMovie.Width+";"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y-="+GetVariableName("PageHeight")+"-"+MyMovie.Height+";"+ER+"\";"+E);
					break;
				case MovieScale.Bottom:
					//offset by the difference between the page width and the movie width
					MyData.Append("B+=\"Mouse.X-=("+GetVariableName("PageWidth")+"-"+MyMovie.Width+")/2;"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y-="+GetVariableName("PageHeight")+"-"+MyMovie.Height+";"+ER+"\";"+E);
					break;
				// The movie is pinned to the top-left, so there is no offset and both axes are
				// simply divided by the scale.
				case MovieScale.FillTopLeft:
					MyData.Append("B+=\"var Scale=Math.max("+GetVariableName("PageWidth")+"/"+MyMovie.Width+","+GetVariableName("PageHeight")+"/"+MyMovie.Height+");"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.X/=Scale;"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y/=Scale;"+ER+"\";"+E);
					break;
				case MovieScale.FillTop:
					MyData.Append("B+=\"var Scale=Math.max("+GetVariableName("PageWidth")+"/"+MyMovie.Width+","+GetVariableName("PageHeight")+"/"+MyMovie.Height+");"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.X=(Mouse.X-("+GetVariableName("PageWidth")+"-(Scale*"+MyMovie.Width+"))/2)/Scale;"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y/=Scale;"+ER+"\";"+E);
					break;
				case MovieScale.FillTopRight:
					MyData.Append("B+=\"var Scale=Math.max("+GetVariableName("PageWidth")+"/"+MyMovie.Width+","+GetVariableName("PageHeight")+"/"+MyMovie.Height+");"+ER+"\";"+E);
					// Right alignment subtracts the whole width gap rather than half; the top
					// alignment leaves Y with division only.
					MyData.Append("B+=\"Mouse.X=(Mouse.X-("+GetVariableName("PageWidth")+"-(Scale*"+MyMovie.Width+")))/Scale;"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y/=Scale;"+ER+"\";"+E);
					break;
				case MovieScale.FillRight:
					MyData.Append("B+=\"var Scale=Math.max("+GetVariableName("PageWidth")+"/"+MyMovie.Width+","+GetVariableName("PageHeight")+"/"+MyMovie.Height+");"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.X=(Mouse.X-("+GetVariableName("PageWidth")+"-(Scale*"+MyMovie.Width+")))/Scale;"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y=(Mouse.Y-("+GetVariableName("PageHeight")+"-(Scale*"+MyMovie.Height+"))/2)/Scale;"+ER+"\";"+E);
					break;
				case MovieScale.FillBottomRight:
					MyData.Append("B+=\"var Scale=Math.max("+GetVariableName("PageWidth")+"/"+MyMovie.Width+","+GetVariableName("PageHeight")+"/"+MyMovie.Height+");"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.X=(Mouse.X-("+GetVariableName("PageWidth")+"-(Scale*"+MyMovie.Width+")))/Scale;"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y=(Mouse.Y-("+GetVariableName("PageHeight")+"-(Scale*"+MyMovie.Height+")))/Scale;"+ER+"\";"+E);
					break;
				case MovieScale.FillBottom:
					MyData.Append("B+=\"var Scale=Math.max("+GetVariableName("PageWidth")+"/"+MyMovie.Width+","+GetVariableName("PageHeight")+"/"+MyMovie.Height+");"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.X=(Mouse.X-("+GetVariableName("PageWidth")+"-(Scale*"+MyMovie.Width+"))/2)/Scale;"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y=(Mouse.Y-("+GetVariableName("PageHeight")+"-(Scale*"+MyMovie.Height+")))/Scale;"+ER+"\";"+E);
					break;
				case MovieScale.FillBottomLeft:
					MyData.Append("B+=\"var Scale=Math.max("+GetVariableName("PageWidth")+"/"+MyMovie.Width+","+GetVariableName("PageHeight")+"/"+MyMovie.Height+");"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.X/=Scale;"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y=(Mouse.Y-("+GetVariableName("PageHeight")+"-(Scale*"+MyMovie.Height+")))/Scale;"+ER+"\";"+E);
					break;
				case MovieScale.FillLeft:
					MyData.Append("B+=\"var Scale=Math.max("+GetVariableName("PageWidth")+"/"+MyMovie.Width+","+GetVariableName("PageHeight")+"/"+MyMovie.Height+");"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.X/=Scale;"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y=(Mouse.Y-("+GetVariableName("PageHeight")+"-(Scale*"+MyMovie.Height+"))/2)/Scale;"+ER+"\";"+E);
					break;
				// Fit variants use min of the two ratios, where Fill variants use max.
				case MovieScale.FitTopLeft:
					MyData.Append("B+=\"var Scale=Math.min("+GetVariableName("PageWidth")+"/"+MyMovie.Width+","+GetVariableName("PageHeight")+"/"+MyMovie.Height+");"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.X/=Scale;"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y/=Scale;"+ER+"\";"+E);
					break;
				case MovieScale.FitTop:
					MyData.Append("B+=\"var Scale=Math.min("+GetVariableName("PageWidth")+"/"+MyMovie.Width+","+GetVariableName("PageHeight")+"/"+MyMovie.Height+");"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.X=(Mouse.X-("+GetVariableName("PageWidth")+"-(Scale*"+MyMovie.Width+"))/2)/Scale;"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y/=Scale;"+ER+"\";"+E);
					break;
				case MovieScale.FitTopRight:
					MyData.Append("B+=\"var Scale=Math.min("+GetVariableName("PageWidth")+"/"+MyMovie.Width+","+GetVariableName("PageHeight")+"/"+MyMovie.Height+");"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.X=(Mouse.X-("+GetVariableName("PageWidth")+"-(Scale*"+MyMovie.Width+")))/Scale;"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y/=Scale;"+ER+"\";"+E);
					break;
				case MovieScale.FitRight:
					MyData.Append("B+=\"var Scale=Math.min("+GetVariableName("PageWidth")+"/"+MyMovie.Width+","+GetVariableName("PageHeight")+"/"+MyMovie.Height+");"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.X=(Mouse.X-("+GetVariableName("PageWidth")+"-(Scale*"+MyMovie.Width+")))/Scale;"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y=(Mouse.Y-("+GetVariableName("PageHeight")+"-(Scale*"+MyMovie.Height+"))/2)/Scale;"+ER+"\";"+E);
					break;
				case MovieScale.FitBottomRight:
					MyData.Append("B+=\"var Scale=Math.min("+GetVariableName("PageWidth")+"/"+MyMovie.Width+","+GetVariableName("PageHeight")+"/"+MyMovie.Height+");"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.X=(Mouse.X-("+GetVariableName("PageWidth")+"-(Scale*"+MyMovie.Width+")))/Scale;"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y=(Mouse.Y-("+GetVariableName("PageHeight")+"-(Scale*"+MyMovie.Height+")))/Scale;"+ER+"\";"+E);
					break;
				case MovieScale.FitBottom:
					MyData.Append("B+=\"var Scale=Math.min("+GetVariableName("PageWidth")+"/"+MyMovie.Width+","+GetVariableName("PageHeight")+"/"+MyMovie.Height+");"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.X=(Mouse.X-("+GetVariableName("PageWidth")+"-(Scale*"+MyMovie.Width+"))/2)/Scale;"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y=(Mouse.Y-("+GetVariableName("PageHeight")+"-(Scale*"+MyMovie.Height+")))/Scale;"+ER+"\";"+E);
					break;
				case MovieScale.FitBottomLeft:
					MyData.Append("B+=\"var Scale=Math.min("+GetVariableName("PageWidth")+"/"+MyMovie.Width+","+GetVariableName("PageHeight")+"/"+MyMovie.Height+");"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.X/=Scale;"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y=(Mouse.Y-("+GetVariableName("PageHeight")+"-(Scale*"+MyMovie.Height+")))/Scale;"+ER+"\";"+E);
					break;
				case MovieScale.FitLeft:
					MyData.Append("B+=\"var Scale=Math.min("+GetVariableName("PageWidth")+"/"+MyMovie.Width+","+GetVariableName("PageHeight")+"/"+MyMovie.Height+");"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.X/=Scale;"+ER+"\";"+E);
					MyData.Append("B+=\"Mouse.Y=(Mouse.Y-("+GetVariableName("PageHeight")+"-(Scale*"+MyMovie.Height+"))/2)/Scale;"+ER+"\";"+E);
					break;
			}
			// Closes the GetMouse body opened above and stores the result, so a later touch event
			// with no touches can reuse it.
			MyData.Append("B+=\""+GetVariableName("LastMouse")+"=Mouse;return Mouse;}"+ER+"\";"+E);
			if(HasMouseButton)
			{
				// Reports 2 for a right click, detected as which==3 or button==2, and 1 for
				// everything else, including middle clicks.
				MyData.Append("B+=\"function "+GetFunctionName("GetButton")+"(e){var R=false;if(!e){var e=window.event;}"+
								"if(e.which){R=(e.which==3);}else if(e.button){R=(e.button==2);}if(R){"+
								"return 2;}else{return 1;}}"+ER+"\";"+E);
			}
			// Returns window.event when the browser provides it, otherwise the argument;
			// StopBubble relies on it.
			MyData.Append("B+=\""+"function "+GetFunctionName("GetEvent")+"(e){if(window.event){return window.event;}else{return e;}}"+ER+"\";"+E);
			//convert angle to nearest 90 degree angle
			MyData.Append("B+=\"function "+GetFunctionName("ToNinety")+"(Angle){return 90*Math.round(Angle/90);}"+ER+"\";"+E);

			if(HasStates)
			{
				// SetBounds converts a left/top box into the centre form the state keeps. Example:
				// L=10, T=20, W=100, H=40 gives X=60 and Y=40.
				MyData.Append("B+=\"function "+GetFunctionName("GetState")+"(X,Y,W,H,A,O,V,SX,SY,CA,CR,FS,BW,SC,TP,ID,OID,FN1,FN2){var S=new Object();S.X=X;S.Y=Y;S.Width=W;S.Height=H;S.Angle=A;S.Opacity=O;S.Visible=V;S.SkewX=SX;S.SkewY=SY;S.CAngle=CA;S.CRadius=CR;S.FontSize=FS;S.BorderWidth=BW;S.Scene=SC;S.Type=TP;S.ID=ID;S.ObjectId=OID;S.Function1=FN1;S.Function2=FN2;S.SetBounds=function(L,T,W,H){this.Width=W;this.Height=H;this.X=L+(W/2);this.Y=T+(H/2);};S.SetCenter=function(X,Y){this.X=X;this.Y=Y;};S.SetSize=function(W,H){this.Width=W;this.Height=H;};return S;}"+ER+"\";"+E);
				// The state definitions from AddStates are appended right after GetState, inside
				// the same HasStates branch.
				MyData.Append(AddStates(MyMovie));
			}
			if(HasTimeline)
			{
				// Each of speed, playing, loop and last time is stored twice: ISpeed, IPlaying,
				// ILoop and ILastTime keep the passed values, beside working copies that start
				// equal to them.
				MyData.Append("B+=\""+"function "+GetFunctionName("CreateT")+"(SP,PL,LO,LT){var T=new Object();T.Time=0;T.ISpeed=SP;T.Speed=SP;T.IPlaying=PL;T.Playing=PL;T.ILoop=LO;T.Loop=LO;T.ILastTime=LT;T.LastTime=LT;T.InClip=false;T.InLoop=false;T.StartTime=0;T.EndTime=0;T.LastIntTime=-1;return T;}"+ER+"\";"+E);
			}
			MyData.Append(AddEasingScripts(MyMovie,E,ER));
			//if IE<9, then define filter function, else not needed
			MyData.Append("if(IE>-1"+"&&IE<9){"+E);
			MyData.Append("B+=\"function "+GetFunctionName("AddFilter")+"(Style,NewFilter){"+ER+"\";"+E);
			// The offset 7 is the length of "filter:". A new filter is inserted right after an
			// existing property name, ahead of the filters already there, instead of adding a
			// second property.
			MyData.Append("B+=\"var Filter=Style.indexOf(\\\"filter:\\\");"+ER+"\";"+E);
			MyData.Append("B+=\"if(Filter==-1){"+ER+"\";"+E);
			MyData.Append("B+=\"Style+=\\\"filter: progid:DXImageTransform.Microsoft.\\\"+NewFilter+\\\";\\\";"+ER+"\";"+E);
			MyData.Append("B+=\"}else{"+ER+"\";"+E);
			MyData.Append("B+=\"Style=Style.substring(0,Filter+7)+\\\" progid:DXImageTransform.Microsoft.\\\"+NewFilter+Style.substring(Filter+7,Style.length);"+ER+"\";"+E);
			MyData.Append("B+=\"}"+ER+"\";"+E);
			// The offset 12 is the length of "-ms-filter:'", including the opening quote. Here the
			// new filter is prepended with a comma and space, while the plain filter property
			// above uses only a space.
			MyData.Append("B+=\"var MSFilter=Style.indexOf(\\\"-ms-filter:\'\\\");"+ER+"\";"+E);
			MyData.Append("B+=\"if(MSFilter==-1){"+ER+"\";"+E);
			MyData.Append("B+=\"Style+=\\\"-ms-filter:\'progid:DXImageTransform.Microsoft.\\\"+NewFilter+\\\"\';\\\";"+ER+"\";"+E);
			MyData.Append("B+=\"}else{"+ER+"\";"+E);
			MyData.Append("B+=\"Style=Style.substring(0,MSFilter+12)+\\\"progid:DXImageTransform.Microsoft.\\\"+NewFilter+\\\", \\\"+Style.substring(MSFilter+12,Style.length);"+ER+"\";"+E);
			MyData.Append("B+=\"}"+ER+"\";"+E);
			MyData.Append("B+=\"return Style;"+ER+"\";"+E);
			MyData.Append("B+=\"}"+ER+"\";"+E);
			MyData.Append("}"+E);

			//if not IE<9, then define transform functions, else not needed
			if(HasRotate||HasFlipH||HasFlipV||HasSkew)
			{
				// This is the exact complement of the IE<9 test above, so a browser gets either
				// AddFilter or AddTransform, never both. Even that happens only when rotation,
				// flipping or skewing is used.
				MyData.Append("if(IE==-1"+"||IE>=9){"+E);
				MyData.Append("B+=\""+"var "+GetVariableName("Prefix")+"=new Array(\\\"\\\",\\\"-webkit-\\\",\\\"-moz-\\\",\\\"-o-\\\",\\\"-ms-\\\");"+ER+"\";"+E);
				MyData.Append("B+=\"function "+GetFunctionName("AddTransform")+"(Style,NewTransform){"+ER+"\";"+E);
				// The loop bound 5 must match the five entries in Prefix, the empty prefix plus
				// four vendor prefixes.
				MyData.Append("B+=\"for(var i=0;i<5;i++){"+ER+"\";"+E);
				MyData.Append("B+=\"var Trans=Style.indexOf("+GetVariableName("Prefix")+"[i]+\\\"transform:\\\");"+ER+"\";"+E);
				MyData.Append("B+=\"if(Trans==-1){"+ER+"\";"+E);
				MyData.Append("B+=\"Style+="+GetVariableName("Prefix")+"[i]+\\\"transform: \\\"+NewTransform+\\\";\\\";"+ER+"\";"+E);
				MyData.Append("B+=\"}else{"+ER+"\";"+E);
				// The offset 10 is the length of "transform:". The new transform is inserted right
				// after each prefixed property name, so it runs ahead of those already present.
				MyData.Append("B+=\"Style=Style.substring(0,Trans+"+GetVariableName("Prefix")+"[i].length+10)+\\\" \\\"+NewTransform+Style.substring(Trans+"+GetVariableName("Prefix")+"[i].length+10,Style.length);"+ER+"\";"+E);
				MyData.Append("B+=\"}"+ER+"\";"+E);
				MyData.Append("B+=\"}"+ER+"\";"+E);
				MyData.Append("B+=\"return Style;"+ER+"\";"+E);
				MyData.Append("B+=\"}"+ER+"\";"+E);
				MyData.Append("}"+E);
			}
			//get page width and height
			MyData.Append("B+=\""+"var "+GetVariableName("PageWidth")+"=0,"+GetVariableName("PageHeight")+"=0;"+ER+"\";"+E);
			// Prefers the parent document's clientWidth when it is positive; otherwise it takes
			// the larger valid value from Max2.
			MyData.Append("B+=\"function "+GetFunctionName("GetPageWidth")+"() {"+
							"if (parent.document.documentElement.clientWidth > 0){"+
							"return parent.document.documentElement.clientWidth;}else{return "+
							GetFunctionName("Max2")+"(parent.window.innerWidth, parent.document.body.clientWidth);}}"+ER+"\";"+E);
			MyData.Append("B+=\"function "+GetFunctionName("GetPageHeight")+"() {"+
							"if (parent.document.documentElement.clientHeight > 0){"+
							"return parent.document.documentElement.clientHeight;}else{return "+
							GetFunctionName("Max2")+"(parent.window.innerHeight, parent.document.body.clientHeight);}}"+ER+"\";"+E);
			MyData.Append("B+=\"function "+GetFunctionName("Max2")+"(Value1, Value2) {"+ER+"\";"+E);
			MyData.Append("B+=\"var Value=0;"+ER+"\";"+E);
			// Returns the largest argument that is a number above 0, or 0 otherwise. Example:
			// Max2(NaN,500)=500, and Max2(-3,NaN)=0.
			MyData.Append("B+=\"if (!isNaN(Value1) && Value1 > Value) {Value= Value1;}if (!isNaN(Value2) && Value2 > Value) {Value= Value2;}"+ER+"\";"+E);
			MyData.Append("B+=\"return Value;"+ER+"\";"+E);
			MyData.Append("B+=\"}"+ER+"\";"+E);
			//scale the movie on the screen
		   
			switch(MyMovie.Scale)			
			{
				case MovieScale.VerticalDocument:
					// The width is measured and the height is derived from the movie's aspect
					// ratio, which is baked in as a literal. Example: for a movie of 800x600 and
					// page width 1200, PageHeight becomes 1200*0.75=900.
					MyData.Append("B+=\"function "+GetFunctionName("OnResize")+"() {"+GetVariableName("PageWidth")+
										"="+GetFunctionName("GetPageWidth")+"();"+GetVariableName("PageHeight")+
										"="+GetVariableName("PageWidth")+"*"+
										ToDoubleString((double)MyMovie.Height/(double)MyMovie.Width)+";"+
										"if(!" + GetVariableName("Resized") + "){" + GetVariableName("Resized") + "=" +
										GetVariableName("PageWidth") + "!=" + GetVariableName("LastWidth") + "||" + 
										GetVariableName("PageHeight") + "!=" + GetVariableName("LastHeight") + ";}" +
										GetVariableName("LastWidth") + "=" + GetVariableName("PageWidth") + ";" +
										GetVariableName("LastHeight") + "=" + GetVariableName("PageHeight") + ";}"+ER+"\"" +
										";"+E);
					break;
				// The reverse of VerticalDocument: the height is measured and the width derived. Example:
				// movie 800x600, page height 600 gives PageWidth 600*1.3333=800.
				case MovieScale.HorizontalDocument:
					MyData.Append("B+=\"function "+GetFunctionName("OnResize")+"() {"+GetVariableName("PageHeight")+
								  "="+GetFunctionName("GetPageHeight")+"();"+GetVariableName("PageWidth")+
								  "="+GetVariableName("PageHeight")+"*"+
										ToDoubleString((double)MyMovie.Width/(double)MyMovie.Height)+";"+
										"if(!" + GetVariableName("Resized") + "){" + GetVariableName("Resized") + "=" +
										GetVariableName("PageWidth") + "!=" + GetVariableName("LastWidth") + "||" + 
										GetVariableName("PageHeight") + "!=" + GetVariableName("LastHeight") + ";}" +
										GetVariableName("LastWidth") + "=" + GetVariableName("PageWidth") + ";" +
										GetVariableName("LastHeight") + "=" + GetVariableName("PageHeight") + ";}"+ER+"\"" +
										";"+E);
					break;
				default:
					// The remaining modes measure both page dimensions independently and apply the
					// same change check as the document modes.
					MyData.Append("B+=\"function "+GetFunctionName("OnResize")+"() {"+GetVariableName("PageWidth")+
							"="+GetFunctionName("GetPageWidth")+"();"+GetVariableName("PageHeight")+"="+
							GetFunctionName("GetPageHeight")+"();"+
							"if(!" + GetVariableName("Resized") + "){" + GetVariableName("Resized") + "=" +
							GetVariableName("PageWidth") + "!=" + GetVariableName("LastWidth") + "||" + 
							GetVariableName("PageHeight") + "!=" + GetVariableName("LastHeight") + ";}" +
							GetVariableName("LastWidth") + "=" + GetVariableName("PageWidth") + ";" +
							GetVariableName("LastHeight") + "=" + GetVariableName("PageHeight") + ";}"+ER+"\";"+
							E);
					break;
			}
			//used to get element
			MyData.Append("B+=\""+"function "+GetFunctionName("GetElement")+"(Id) {return document.getElementById(Id);}"+ER+"\";"+E);
			// Returns the whole fragment as one string.
			return MyData.ToString();
		}
	}
}
