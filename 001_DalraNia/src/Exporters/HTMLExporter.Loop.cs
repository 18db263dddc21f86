/*
 * Generates the JavaScript per-tick animation loop for an HTML export of a Movie, as a series of
 * B+="..." statements appended to an HCStringBuilder. Loop emits an optional Update wrapper and
 * then the Loop function body. The body measures timing and picks the next delay, advances Time,
 * and handles clip, loop and scene-end rules. It then runs a States pass and a per-scene switch
 * that interpolates each sprite between keyframes, followed by a block for frame scripts and
 * timeline sounds that runs when the whole-number time changes, and ends with a setTimeout that
 * calls Loop again. While walking sprites it collects nested Timeline items into a dictionary,
 * with FindLoopTimelines recursing into each timeline's current scene, and LoopTimeline turns that
 * set into code placed after the Loop function. Class flags such as HasStates, HasSkew, HasPivot,
 * CountFrames, HasFrameScripts and HasMovieTimelineSounds decide which parts are emitted and which
 * arguments the show and hide calls receive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LordaNo.Animation;
using PeldeLia;
using LordaNo.CustomValues;

namespace DalraNia.Exporters
{
	/// <summary>
	/// Exports Hippo Movies to HTML format
	/// </summary>
	partial class HTMLExporter
	{
		/// <summary>
		/// Returns the generated text. E follows each B+= statement, and ER goes inside its quoted
		/// string. Rate sets the timer delay: 1 gives a fixed 1, -1 reads the runtime FrameRate
		/// variable, and any other value is written in as a number. HasScripts adds the clip and
		/// loop range checks and guards the scene-end handling.
		/// </summary>
		static string Loop(Movie MyMovie, Dictionary<string, string> RepeatStyle, bool ShowErrors, string E, string ER, bool HasScripts, int Rate)
		{
			int i;
			int j;
			int k;
			// Each Append of the form B+="...ER"; E produces one statement of a script that
			// extends a string B. A quote meant for the final script is written as \\\" in C#,
			// which becomes an escaped quote inside that B string.
			HCStringBuilder builder = new HCStringBuilder();
			// The Update wrapper is defined only when OnUpdate has script text, and the call near
			// the end of Loop uses the same test, so the two must change together.
			if (!String.IsNullOrEmpty(MyMovie.OnUpdate)) {
				builder.Append("B+=\"function " + GetFunctionName("Update") + "(TimeChange,SecondsChange){" + ER + "\";" + E);
				AddScriptToB(builder, MyMovie.OnUpdate, "~OnUpdate", ShowErrors, E, ER);
				builder.Append("B+=\"}" + ER + "\";" + E);
			}
			// Holds each Timeline item reached from a drawn sprite, keyed by item name so each is
			// added once. It is filled during the scene walk and handed to LoopTimeline at the
			// end.
			Dictionary<string, TimelineData> loopTimelines = new Dictionary<string, TimelineData>();
			builder.Append("B+=\"function " + GetFunctionName("Loop") + "(){" + ER + "\";" + E);
			// StackTrace is set to "Loop" here and back to "Event" just before Loop finishes
			// normally, so at runtime it names the phase that is running.
			if (ShowErrors) {
				builder.Append("B+=\"" + GetVariableName("StackTrace") + "=\\\"Loop\\\";" + ER + "\";" + E);
			}
			// For the two document scales the loop checks the page size on every tick. It calls
			// OnResize when the width (vertical) or the height (horizontal) differs from the
			// stored value; other scales emit no check.
			if (MyMovie.Scale == MovieScale.VerticalDocument) {
				builder.Append("B+=\"if(" + GetFunctionName("GetPageWidth") + "()!=" + GetVariableName("PageWidth") + "){" + GetFunctionName("OnResize") + "();}" + ER + "\";" + E);
			} else {
				if (MyMovie.Scale == MovieScale.HorizontalDocument) {
					builder.Append("B+=\"if(" + GetFunctionName("GetPageHeight") + "()!=" + GetVariableName("PageHeight") + "){" + GetFunctionName("OnResize") + "();}" + ER + "\";" + E);
				}
			}
			builder.Append("B+=\"if(" + GetVariableName("Resized") + "){" + GetFunctionName("ResizedLoop") + "();}" + ER + "\";" + E);
			builder.Append("B+=\"var CTime=new Date();" + ER + "\";" + E);
			// TSpan is the wall-clock milliseconds since the previous tick. LTime is replaced
			// right after, so the next tick measures from now.
			builder.Append("B+=\"var TSpan=CTime.getTime()-" + GetVariableName("LTime") + ".getTime();" + ER + "\";" + E);
			builder.Append("B+=\"" + GetVariableName("LTime") + "=CTime;" + ER + "\";" + E);
			// SpanGap is the delay given to setTimeout at the end. Example with Rate 40, TSpan 50
			// and LastSpanGap 40: 40-50+40 = 30, so the next wait drops to 30 ms to absorb the
			// overrun. The max keeps the delay at least 1 and the min caps it at the rate.
			if (Rate == 1) {
				builder.Append("B+=\"var SpanGap=1;" + ER + "\";" + E);
			} else {
				if (Rate == -1) {
					builder.Append("B+=\"var SpanGap=Math.min(" + GetVariableName("FrameRate") + ",Math.max(1," + GetVariableName("FrameRate") + "-TSpan+" + GetVariableName("LastSpanGap") + "));" + ER + "\";" + E);
				} else {
					builder.Append("B+=\"var SpanGap=Math.min(" + string.Concat(new object[] { Rate, ",Math.max(1,", Rate, "-TSpan+", GetVariableName("LastSpanGap"), "));", ER, "\";", E }));
				}
			}
			// Stores SpanGap so the next tick's formula can weigh the delay it asked for against
			// the time that actually passed.
			builder.Append("B+=\"" + GetVariableName("LastSpanGap") + "=SpanGap;" + ER + "\";" + E);
			// Span turns milliseconds into twelfths of a second, so TSpan 50 gives 0.6. The clamp
			// on the next line stops a long gap, or a negative one, from moving Time by more than
			// one unit per tick; TSpan 200 gives 2.4, which is cut to 1.
			builder.Append("B+=\"var Span=(TSpan/1000)*12;" + ER + "\";" + E);
			builder.Append("B+=\"if(Span>1){Span=1;};if(Span<-1){Span=-1;};" + ER + "\";" + E);
			// Time advances only while Playing. Speed scales the step and may reverse it. With
			// Speed between -1 and 1, Time moves at most 1 per tick, so parseInt(Time) cannot skip
			// a whole number and the IntTime checks below see each one.
			builder.Append("B+=\"if(" + GetVariableName("Playing") + "){" + GetVariableName("Time") + "+=Span*" + GetVariableName("Speed") + ";}" + ER + "\";" + E);
			if (HasScripts) {
				// Inside a clip range, reaching EndTime in the direction of play pins Time to
				// EndTime and stops playback.
				builder.Append("B+=\"if(" + GetVariableName("InClip") + "&&((" + GetVariableName("Speed") + ">0&&" + GetVariableName("Time") + ">=" + GetVariableName("EndTime") + ")||(" + GetVariableName("Speed") + "<0&&" + GetVariableName("Time") + "<=" + GetVariableName("EndTime") + "))){" + GetVariableName("Time") + "=" + GetVariableName("EndTime") + ";" + GetVariableName("Playing") + "=false;}" + ER + "\";" + E);
				// Inside a loop range, reaching EndTime wraps Time back to StartTime and playback
				// continues.
				builder.Append("B+=\"if(" + GetVariableName("InLoop") + "&&((" + GetVariableName("Speed") + ">0&&" + GetVariableName("Time") + ">=" + GetVariableName("EndTime") + ")||(" + GetVariableName("Speed") + "<0&&" + GetVariableName("Time") + "<=" + GetVariableName("EndTime") + "))){" + GetVariableName("Time") + "=" + GetVariableName("StartTime") + ";}" + ER + "\";" + E);
			}
			// str stays null when there are no scripts, and concatenating null adds nothing, so
			// the scene-end tests below have no guard. With scripts, those tests also require
			// Playing and that no clip or loop range is active.
			string str = null;
			if (HasScripts) {
				str = "&&" + GetVariableName("Playing") + "&&!" + GetVariableName("InClip") + "&&!" + GetVariableName("InLoop") + string.Empty;
			}
			if (MyMovie.Loop) {
				if (MyMovie.SceneCount > 1) {
					// Passing either end moves to the next scene, resets Time and calls Loop again
					// at once, so the new scene is drawn in this tick. The return stops this call
					// from drawing the old scene and from scheduling a second timer.
					builder.Append("B+=\"if(((" + GetVariableName("Speed") + ">0&&" + GetVariableName("Time") + ">" + GetVariableName("CurrentSceneLength") + ")||(" + GetVariableName("Speed") + "<0&&" + GetVariableName("Time") + "<0))" + str + "){" + GetFunctionName("NextScene") + "();" + GetVariableName("Time") + "=0;" + GetFunctionName("Loop") + "();return;}" + ER + "\";" + E);
				} else {
					builder.Append("B+=\"if(((" + GetVariableName("Speed") + ">0&&" + GetVariableName("Time") + ">" + GetVariableName("CurrentSceneLength") + ")||(" + GetVariableName("Speed") + "<0&&" + GetVariableName("Time") + "<0))" + str + "){" + GetVariableName("Time") + "=0;}" + ER + "\";" + E);
				}
			} else {
				if (!MyMovie.Loop) {
					// Playing forward past the end of a non-looping movie moves to the next scene
					// if one remains; otherwise playback stops.
					builder.Append("B+=\"if(" + GetVariableName("Speed") + ">0&&" + GetVariableName("Time") + ">" + GetVariableName("CurrentSceneLength") + str + "){" + ER + "\";" + E);
					if (MyMovie.SceneCount > 1) {
						// Opens an else that is closed by the extra brace emitted below when
						// SceneCount > 1, so both sides must change together.
						builder.Append("B+=\"if(" + GetVariableName("Scene") + "<" + GetVariableName("Scenes") + "-1){" + GetFunctionName("NextScene") + "();" + GetVariableName("Time") + "=0;" + GetFunctionName("Loop") + "();return;}else{" + ER + "\";" + E);
					}
					if (!String.IsNullOrEmpty(MyMovie.OnEnd)) {
						// OnEnd runs inside if(Playing) after Playing is cleared, so it fires
						// once, on the first tick past the end, and not on later ticks.
						AddScriptToB(builder, "if(" + GetVariableName("Playing") + "){" + GetVariableName("Playing") + "=false;" + MyMovie.OnEnd + "}", "~OnEnd", ShowErrors, E, ER);
					} else {
						builder.Append("B+=\"if(" + GetVariableName("Playing") + "){" + GetVariableName("Playing") + "=false;}" + ER + "\";" + E);
					}
					// With several scenes, two braces close the else and the outer if; with one
					// scene, a single brace closes only the outer if.
					if (MyMovie.SceneCount > 1) {
						builder.Append("B+=\"}}" + ER + "\";" + E);
					} else {
						builder.Append("B+=\"}" + ER + "\";" + E);
					}
					// Playing backward past the start goes to the previous scene at its end time.
					// In the first scene it stops playback and sets Time to 0.
					builder.Append("B+=\"if(" + GetVariableName("Speed") + "<0&&" + GetVariableName("Time") + "<0" + str + "){" + ER + "\";" + E);
					if (MyMovie.SceneCount > 1) {
						builder.Append("B+=\"if(" + GetVariableName("Scene") + ">0){" + GetFunctionName("PreviousScene") + "();" + GetVariableName("Time") + "=" + GetVariableName("CurrentSceneLength") + ";" + GetFunctionName("Loop") + "();return;}else{" + ER + "\";" + E);
					}
					builder.Append("B+=\"if(" + GetVariableName("Playing") + "){" + GetVariableName("Playing") + "=false;" + GetVariableName("Time") + "=0;}" + ER + "\";" + E);
					if (MyMovie.SceneCount > 1) {
						builder.Append("B+=\"}}" + ER + "\";" + E);
					} else {
						builder.Append("B+=\"}" + ER + "\";" + E);
					}
				}
			}
			// CountTime collects Span here, and the readout near the end of Loop uses it.
			if (CountFrames) {
				builder.Append("B+=\"CountTime+=Span;" + ER + "\";" + E);
			}
			// Pos, NX, NY and NA are declared once per tick and shared by the interpolation code
			// of every sprite below.
			builder.Append("B+=\"var Pos=0,NX,NY,NA;" + ER + "\";" + E);
			// Handles States entries for the current scene. Entries with Type 42 are drawn through
			// their own Function1 with the stored position, size, opacity and angle, or passed to
			// Function2 when not visible. Other entries go through HideSprite or ShowSprite and
			// then get an optional Function1 call with Span.
			if (HasStates) {
				builder.Append("B+=\"for(var i=0;i<" + GetVariableName("States") + ".length;i++){" + ER + "\";" + E);
				builder.Append("B+=\"if(" + GetVariableName("States") + "[i].Scene==" + GetVariableName("Scene") + "){" + ER + "\";" + E);
				builder.Append("B+=\"if(" + GetVariableName("States") + "[i].Type==" + 42 + "){" + ER + "\";" + E);
				builder.Append("B+=\"if(!" + GetVariableName("States") + "[i].Visible){" + GetVariableName("States") + "[i].Function2.call(this," + GetVariableName("States") + "[i].ObjectId);}else{");
				builder.Append(string.Empty + (GetVariableName("States") + "[i].Function1.call(this,Span," + GetVariableName("States") + "[i].ObjectId"));
				builder.Append("," + GetVariableName("States") + "[i].X," + GetVariableName("States") + "[i].Y");
				builder.Append("," + GetVariableName("States") + "[i].Width," + GetVariableName("States") + "[i].Height");
				builder.Append("," + GetVariableName("States") + "[i].Opacity");
				builder.Append("," + GetVariableName("States") + "[i].Angle");
				// The argument lists emitted here depend on HasSkew and HasPivot: skew values come
				// first, then pivot values, then font size and border width.
				if (HasPivot) {
					builder.Append("," + GetVariableName("States") + "[i].CAngle");
					builder.Append("," + GetVariableName("States") + "[i].CRadius");
				}
				builder.Append(");}" + ER + "\";" + E);
				builder.Append("B+=\"}else{" + ER + "\";" + E);
				builder.Append("B+=\"if(!" + GetVariableName("States") + "[i].Visible){" + GetFunctionName("HideSprite") + "(0,window[" + GetVariableName("States") + "[i].ObjectId]);}else{");
				builder.Append(string.Empty + (GetFunctionName("ShowSprite") + "(0,window[" + GetVariableName("States") + "[i].ObjectId]"));
				builder.Append("," + GetVariableName("States") + "[i].X," + GetVariableName("States") + "[i].Y");
				builder.Append("," + GetVariableName("States") + "[i].Width," + GetVariableName("States") + "[i].Height");
				builder.Append("," + GetVariableName("States") + "[i].Opacity");
				builder.Append("," + GetVariableName("States") + "[i].Angle");
				if (HasSkew) {
					builder.Append("," + GetVariableName("States") + "[i].SkewX");
					builder.Append("," + GetVariableName("States") + "[i].SkewY");
				}
				if (HasPivot) {
					builder.Append("," + GetVariableName("States") + "[i].CAngle");
					builder.Append("," + GetVariableName("States") + "[i].CRadius");
				}
				builder.Append("," + GetVariableName("States") + "[i].FontSize," + GetVariableName("States") + "[i].BorderWidth");
				builder.Append(");" + ER + "\";" + E);
				builder.Append("B+=\"if(" + GetVariableName("States") + "[i].Function1){" + GetVariableName("States") + "[i].Function1.call(this," + GetVariableName("States") + "[i].ObjectId,Span);}" + ER + "\";" + E);
				// The four braces close the ShowSprite else, the Type else, the Scene test and the
				// for loop.
				builder.Append("B+=\"}}}}" + ER + "\";" + E);
			}
			Scene scene;
			ILibraryItem item;
			Frame frame;
			Frame nextFrame;
			// zoomXScale stays 100, and zoomYScale is set per item below. Frame zoom values are
			// multiplied by them, so a ZoomX of 1.5 is emitted as 150.
			int zoomXScale = 100;
			int zoomYScale = 100;
			// One case per scene index holds the keyframe code of every sprite in that scene. The
			// switch is closed after the scene loop.
			builder.Append("B+=\"switch(" + GetVariableName("Scene") + "){" + ER + "\";" + E);
			Sprite sprite;
			string spriteId = null;
			for (int sceneIndex = 0; sceneIndex < MyMovie.SceneCount; sceneIndex++) {
				scene = MyMovie[sceneIndex];
				builder.Append("B+=\"case " + sceneIndex + ":" + ER + "\";" + E);
				// Layers and sprites are walked from the highest index down, which fixes the order
				// of the emitted show and hide calls within a tick.
				for (int layerIndex = scene.LayerCount - 1; layerIndex >= 0; layerIndex--) {
					if (scene[layerIndex].HasVisibleSprites()) {
						for (int spriteIndex = scene[layerIndex].Count - 1; spriteIndex >= 0; spriteIndex--) {
							sprite = scene[layerIndex][spriteIndex];
							// Sprites with no keyframes, no item name, or a name missing from the
							// library emit nothing.
							if (((sprite.Count > 0) && !String.IsNullOrEmpty(sprite.ItemName)) && MyMovie.Library.Contains(sprite.ItemName)) {
								// Built from the scene, layer and sprite index: scene 2, layer 0,
								// sprite 3 gives C2L0S3. It is written bare as an argument to
								// ShowSprite and HideSprite, but in quotes for the timeline
								// functions.
								spriteId = "C" + sceneIndex + "L" + layerIndex + "S" + spriteIndex;
								item = MyMovie.Library[sprite.ItemName];
								// A sprite that is not on a timeline but has a StateFrame and a
								// ScriptId gets no keyframe code here. Only its Timeline item, if
								// it has one, is registered.
								if (!sprite.UseTimeline && (sprite.StateFrame != null) && !String.IsNullOrEmpty(sprite.ScriptId)) {
									// The ContainsKey test before FindLoopTimelines means a
									// timeline already collected is not walked again. Timelines
									// with no scenes are skipped.
									if (((item.Type == LibraryItemTypes.Timeline) && !loopTimelines.ContainsKey(sprite.ItemName)) && (((Timeline)item).TimelineData.SceneCount > 0)) {
										loopTimelines.Add(sprite.ItemName, ((Timeline)item).TimelineData);
										FindLoopTimelines(MyMovie, ((Timeline)item).TimelineData, loopTimelines);
									}
								} else {
									if (((item.Type == LibraryItemTypes.Timeline) && !loopTimelines.ContainsKey(sprite.ItemName)) && (((Timeline)item).TimelineData.SceneCount > 0)) {
										loopTimelines.Add(sprite.ItemName, ((Timeline)item).TimelineData);
										FindLoopTimelines(MyMovie, ((Timeline)item).TimelineData, loopTimelines);
									}
									// Sound, SoundLink and Ogg items get no drawing code. Sound
									// and SoundLink keyframes are handled in the IntTime block
									// further down.
									if ((item.Type != LibraryItemTypes.Sound) && (item.Type != LibraryItemTypes.SoundLink) && (item.Type != LibraryItemTypes.Ogg)) {
										// Line items get a Y zoom multiplier of 0, so every Y
										// zoom value emitted for them is 0. Other items scale zoom
										// by 100.
										if (item.Type == LibraryItemTypes.Line) {
											zoomYScale = 0;
										} else {
											zoomYScale = 100;
										}
										// A sprite whose first keyframe comes after time 0 is
										// hidden until that time.
										if (sprite[0].Time > 0) {
											if (item.Type == LibraryItemTypes.Timeline) {
												builder.Append("B+=\"if(" + GetVariableName("Time") + "<" + sprite[0].Time + "){" + GetFunctionName("HideTimeline" + sprite.ItemName) + "(\\\"" + spriteId + "\\\");}" + ER + "\";" + E);
											} else {
												builder.Append("B+=\"if(" + GetVariableName("Time") + "<" + sprite[0].Time + "){" + GetFunctionName("HideSprite") + "(" + ((int)GetShowHideType(item)) + "," + spriteId + ");}" + ER + "\";" + E);
											}
										}
										// Each keyframe emits a test covering Time up to the next
										// keyframe, and the last one covers all later time.
										// Keyframes at 12 and 24 emit if(Time>=12&&Time<24){...}
										// followed by if(Time>=24){...}.
										for (int frameIndex = 0; frameIndex < sprite.Count; frameIndex++) {
											frame = sprite[frameIndex];
											if (frameIndex < sprite.Count - 1) {
												nextFrame = sprite[frameIndex + 1];
											} else {
												nextFrame = null;
											}
											if (nextFrame != null) {
												// The brace opened here is closed at the end of this
												// keyframe's iteration.
												builder.Append("B+=\"if(" + GetVariableName("Time") + ">=" + frame.Time + "&&" + GetVariableName("Time") + "<" + nextFrame.Time + "){");
												if (frame.Transition && HasMoved(frame, nextFrame)) {
													// Pos is the fraction of the way to the next
													// keyframe: with times 12 and 24 and Time 18, Pos =
													// (18-12)/12 = 0.5.
													builder.Append(string.Concat(new object[] { "Pos=(", GetVariableName("Time"), "-", frame.Time, ")/", nextFrame.Time - frame.Time, ";" }));
													// A strength of 100 replaces Pos with the easing
													// function, and a lower positive strength blends the
													// two. Strength 40 emits
													// Pos=(0.6*Pos)+(0.4*Ease(Pos)). Linear easing or a
													// strength of 0 leaves Pos linear.
													if ((frame.EasingType != EasingTypes.EaseLinear) && (frame.EasingStrength == 100)) {
														builder.Append("Pos=" + GetFunctionName(frame.EasingType.ToString()) + "(Pos);");
													} else {
														if ((frame.EasingType != EasingTypes.EaseLinear) && (frame.EasingStrength > 0)) {
															builder.Append(string.Concat(new object[] { "Pos=(", ToDoubleString(1.0 - (0.01 * frame.EasingStrength)), "*Pos)+(", ToDoubleString(0.01 * frame.EasingStrength), "*", GetFunctionName(frame.EasingType.ToString()), "(Pos));" }));
														}
													}
												}
											} else {
												builder.Append("B+=\"if(" + GetVariableName("Time") + ">=" + frame.Time + "){");
											}
											if (frame.Visible) {
												// NX and NY are computed only for transitions.
												// Otherwise the fixed frame position is written
												// directly below.
												if ((nextFrame != null) && frame.Transition) {
													// A curved path is used only when Curve is nonzero,
													// UseTimeline is set and the position changes.
													// GetCurve supplies an arc, and NA sweeps from
													// StartAngle by Pos times SweepAngle, converted with
													// the runtime Rad variable. NX and NY are then the
													// point at angle NA on a circle of Radius around
													// Center.
													if ((frame.Curve != 0.0) && frame.UseTimeline && ((frame.X != nextFrame.X) || (frame.Y != nextFrame.Y))) {
														CurveDetails curve = CurveDetails.GetCurve(frame.X, frame.Y, nextFrame.X, nextFrame.Y, frame.Curve);
														builder.Append("NA=(" + ToDoubleString(curve.StartAngle) + "+(Pos*" + ToDoubleString(curve.SweepAngle) + "))*" + GetVariableName("Rad") + ";");
														builder.Append("NX=" + ToDoubleString(curve.Center.X) + "+(" + ToDoubleString(curve.Radius) + "*Math.cos(NA));");
														builder.Append("NY=" + ToDoubleString(curve.Center.Y) + "+(" + ToDoubleString(curve.Radius) + "*Math.sin(NA));");
													} else {
														// Straight-line case: X going from 10 to 50 emits
														// NX=10+(Pos*40), which gives 30 at Pos 0.5. A
														// coordinate that does not change is written as a
														// constant.
														if (frame.X == nextFrame.X) {
															builder.Append("NX=" + ToDoubleString(frame.X) + ";");
														} else {
															builder.Append("NX=" + ToDoubleString(frame.X) + "+(Pos*" + ToDoubleString(nextFrame.X - frame.X) + ");");
														}
														if (frame.Y == nextFrame.Y) {
															builder.Append("NY=" + ToDoubleString(frame.Y) + ";");
														} else {
															builder.Append("NY=" + ToDoubleString(frame.Y) + "+(Pos*" + ToDoubleString(nextFrame.Y - frame.Y) + ");");
														}
													}
												}
												// Each timeline gets its own named show function,
												// which takes Span and the quoted id. Other items
												// share ShowSprite, with a numeric type from
												// GetShowHideType as the first argument.
												if (item.Type == LibraryItemTypes.Timeline) {
													builder.Append(string.Empty + GetFunctionName("ShowTimeline" + sprite.ItemName) + "(Span,\\\"" + spriteId + "\\\"");
												} else {
													builder.Append(string.Concat(new object[] { string.Empty, GetFunctionName("ShowSprite"), "(", (int)GetShowHideType(item), ",", spriteId }));
												}
												// With no transition, or on the last keyframe, every
												// argument is a constant taken from this frame.
												if ((nextFrame == null) || !frame.Transition) {
													builder.Append("," + ToDoubleString(frame.X) + "," + ToDoubleString(frame.Y));
													// Without AllowFlip, Math.Abs makes negative zoom
													// positive, so a ZoomX of -1 is emitted as 100
													// instead of -100.
													if (!item.AllowFlip) {
														builder.Append("," + ToDoubleString(Math.Abs(frame.ZoomX) * zoomXScale) + "," + ToDoubleString(Math.Abs(frame.ZoomY) * zoomYScale));
													} else {
														builder.Append("," + ToDoubleString(frame.ZoomX * zoomXScale) + "," + ToDoubleString(frame.ZoomY * zoomYScale));
													}
													builder.Append(string.Concat(new object[] { ",", frame.Opacity }));
													// A RotateDivision of 360 means the item never
													// rotates, nor does a scrolling text box. A
													// division of 90 snaps the angle to quarter turns.
													if (item.RotateDivision == 360 || ((item.Type == LibraryItemTypes.TextBox) && ((TextBox)item).Scroll)) {
														builder.Append(",0");
													} else {
														if (item.RotateDivision == 90) {
															// ToNinety runs in C# here, so the snapped angle is
															// written as a constant.
															builder.Append(string.Concat(new object[] { ",", ToNinety(frame.Angle) }));
														} else {
															builder.Append("," + ToDoubleString(frame.Angle));
														}
													}
													// Timeline calls get no skew arguments even when
													// HasSkew is set, so their list has two fewer values
													// than ShowSprite's.
													if (HasSkew && (item.Type != LibraryItemTypes.Timeline)) {
														builder.Append("," + ToDoubleString((Double)frame.SkewX));
														builder.Append("," + ToDoubleString((Double)frame.SkewY));
													}
													if (HasPivot) {
														builder.Append("," + ToDoubleString(frame.CAngle));
														builder.Append("," + ToDoubleString(frame.CRadius));
													}
												} else {
													// In a transition each argument becomes the start
													// value plus Pos times the difference, or a constant
													// when both keyframes agree. A zoom going from 1 to
													// 2 emits 100+(Pos*100).
													builder.Append(",NX,NY");
													if (!item.AllowFlip) {
														if (frame.ZoomX == nextFrame.ZoomX) {
															builder.Append("," + ToDoubleString(Math.Abs(frame.ZoomX) * zoomXScale));
														} else {
															builder.Append("," + ToDoubleString(Math.Abs(frame.ZoomX) * zoomXScale) + "+(Pos*" + ToDoubleString(Math.Abs(nextFrame.ZoomX) * zoomXScale - Math.Abs(frame.ZoomX) * zoomXScale) + ")");
														}
														if (frame.ZoomY == nextFrame.ZoomY) {
															builder.Append("," + ToDoubleString(Math.Abs(frame.ZoomY) * zoomYScale));
														} else {
															builder.Append("," + ToDoubleString(Math.Abs(frame.ZoomY) * zoomYScale) + "+(Pos*" + ToDoubleString(Math.Abs(nextFrame.ZoomY) * zoomYScale - Math.Abs(frame.ZoomY) * zoomYScale) + ")");
														}
													} else {
														if (frame.ZoomX == nextFrame.ZoomX) {
															builder.Append("," + ToDoubleString(frame.ZoomX * zoomXScale));
														} else {
															builder.Append("," + ToDoubleString(frame.ZoomX * zoomXScale) + "+(Pos*" + ToDoubleString(nextFrame.ZoomX * zoomXScale - frame.ZoomX * zoomXScale) + ")");
														}
														if (frame.ZoomY == nextFrame.ZoomY) {
															builder.Append("," + ToDoubleString(frame.ZoomY * zoomYScale));
														} else {
															builder.Append("," + ToDoubleString(frame.ZoomY * zoomYScale) + "+(Pos*" + ToDoubleString(nextFrame.ZoomY * zoomYScale - frame.ZoomY * zoomYScale) + ")");
														}
													}
													if (frame.Opacity == nextFrame.Opacity) {
														builder.Append(string.Concat(new object[] { ",", frame.Opacity }));
													} else {
														builder.Append(string.Concat(new object[] { ",", frame.Opacity, "+(Pos*", ToDoubleString(nextFrame.Opacity - frame.Opacity), ")" }));
													}
													// CalculateRotate takes both angles by reference and
													// returns the direction. Only the adjusted endAngle
													// is used below, with frame.Angle as the start.
													double endAngle = nextFrame.Angle;
													double startAngle = frame.Angle;
													bool clockwise = CalculateRotate(frame.RotateDir, ref startAngle, ref endAngle);
													// Scrolling text boxes, and items with a
													// RotateDivision of 360, are never rotated.
													if (((item.Type == LibraryItemTypes.TextBox) && ((TextBox)item).Scroll) || item.RotateDivision == 360) {
														builder.Append(",0");
													} else {
														if (item.RotateDivision == 0) {
															// Free rotation (RotateDivision 0) adds whole extra
															// turns in the rotation direction. With Angle 0, an
															// endAngle of 90 and 2 rotations, the clockwise case
															// emits 0+(Pos*810) and the other case emits
															// 0+(Pos*-630).
															if (frame.Rotations == 0) {
																if (frame.Angle == endAngle) {
																	builder.Append("," + ToDoubleString(frame.Angle));
																} else {
																	builder.Append("," + ToDoubleString(frame.Angle) + "+(Pos*" + ToDoubleString(endAngle - frame.Angle) + ")");
																}
															} else {
																if (clockwise) {
																	builder.Append("," + ToDoubleString(frame.Angle) + "+(Pos*" + ToDoubleString((endAngle + (frame.Rotations * 360)) - frame.Angle) + ")");
																} else {
																	builder.Append("," + ToDoubleString(frame.Angle) + "+(Pos*" + ToDoubleString((endAngle - (frame.Rotations * 360)) - frame.Angle) + ")");
																}
															}
														} else {
															// Any other division interpolates the same way, but
															// wraps the result in the runtime ToNinety function
															// so the angle snaps while it moves.
															if (frame.Rotations == 0) {
																if (frame.Angle == endAngle) {
																	builder.Append(string.Concat(new object[] { ",", ToNinety(frame.Angle) }));
																} else {
																	builder.Append(string.Concat(new object[] { ",", GetFunctionName("ToNinety"), "(", ToDoubleString(frame.Angle), "+(Pos*", ToDoubleString(endAngle - frame.Angle), "))" }));
																}
															} else {
																if (clockwise) {
																	builder.Append(string.Concat(new object[] { ",", GetFunctionName("ToNinety"), "(", ToDoubleString(frame.Angle), "+(Pos*", ToDoubleString((endAngle + (frame.Rotations * 360)) - frame.Angle), "))" }));
																} else {
																	builder.Append(string.Concat(new object[] { ",", GetFunctionName("ToNinety"), "(", ToDoubleString(frame.Angle), "+(Pos*", ToDoubleString((endAngle - (frame.Rotations * 360)) - frame.Angle), "))" }));
																}
															}
														}
													}
													if (HasSkew && (item.Type != LibraryItemTypes.Timeline)) {
														if (frame.SkewX == nextFrame.SkewX) {
															builder.Append("," + ToDoubleString((Double)frame.SkewX));
														} else {
															builder.Append("," + ToDoubleString((Double)frame.SkewX) + "+(Pos*" + ToDoubleString((Double)nextFrame.SkewX - (Double)frame.SkewX) + ")");
														}
														if (frame.SkewY == nextFrame.SkewY) {
															builder.Append("," + ToDoubleString((Double)frame.SkewY));
														} else {
															builder.Append("," + ToDoubleString((Double)frame.SkewY) + "+(Pos*" + ToDoubleString((Double)nextFrame.SkewY - (Double)frame.SkewY) + ")");
														}
													}
													if (HasPivot) {
														if (frame.CAngle == nextFrame.CAngle) {
															builder.Append("," + ToDoubleString(frame.CAngle));
														} else {
															builder.Append("," + ToDoubleString(frame.CAngle) + "+(Pos*" + ToDoubleString(nextFrame.CAngle - frame.CAngle) + ")");
														}
														if (frame.CRadius == nextFrame.CRadius) {
															builder.Append("," + ToDoubleString(frame.CRadius));
														} else {
															builder.Append("," + ToDoubleString(frame.CRadius) + "+(Pos*" + ToDoubleString(nextFrame.CRadius - frame.CRadius) + ")");
														}
													}
												}
												// FontBorderParams supplies the trailing arguments
												// for this item, after skew and pivot and before the
												// call is closed.
												builder.Append(FontBorderParams(item, spriteId));
												builder.Append(");");
												// Image viewers, sequences and grids also get a
												// per-tick update call with Span. That call is
												// passed to IsSpriteVisible along with the Time
												// variable name, and the text it returns is
												// appended.
												if (item.Type == LibraryItemTypes.ImageViewer) {
													builder.Append(IsSpriteVisible(sprite, string.Empty + GetVariableName("Time") + string.Empty, GetFunctionName("IVUpdate" + sprite.ItemName) + "(\\\"" + spriteId + "\\\",Span);"));
												} else {
													if (item.Type == LibraryItemTypes.ImageSequence) {
														builder.Append(IsSpriteVisible(sprite, string.Empty + GetVariableName("Time") + string.Empty, GetFunctionName("ISUpdate" + sprite.ItemName) + "(\\\"" + spriteId + "\\\",Span);"));
													} else {
														if (item.Type == LibraryItemTypes.ImageGrid) {
															builder.Append(IsSpriteVisible(sprite, string.Empty + GetVariableName("Time") + string.Empty, GetFunctionName("IGUpdate" + sprite.ItemName) + "(\\\"" + spriteId + "\\\",Span);"));
														}
													}
												}
											} else {
												// An invisible keyframe hides the sprite for its
												// whole span instead of drawing it.
												if (item.Type == LibraryItemTypes.Timeline) {
													builder.Append(string.Empty + GetFunctionName("HideTimeline" + sprite.ItemName) + "(\\\"" + spriteId + "\\\");");
												} else {
													builder.Append(string.Concat(new object[] { string.Empty, GetFunctionName("HideSprite"), "(", (int)GetShowHideType(item), ",", spriteId, ");" }));
												}
											}
											builder.Append("}" + ER + "\";" + E);
										}
									}
								}
							}
						}
					}
				}
				// Every scene gets a case, even one that emitted no sprite code.
				builder.Append("B+=\"break;" + ER + "\";" + E);
			}
			builder.Append("B+=\"}" + ER + "\";" + E);
			// This block runs only when the whole-number part of Time changes, so frame scripts
			// and sounds fire once, when Time first reaches their time, not on every tick within
			// it. It is closed after the sound switch.
			builder.Append("B+=\"var IntTime=parseInt(" + GetVariableName("Time") + ");if(IntTime!=" + GetVariableName("LastIntTime") + "){" + GetVariableName("LastIntTime") + "=IntTime;" + ER + "\";" + E);
			// Each script calls a function named through GetFunctionName from Frame_ plus the
			// scene index and script index. Scripts with empty text are skipped, and scenes with
			// no scripts get no case.
			if (HasFrameScripts) {
				builder.Append("B+=\"switch(" + GetVariableName("Scene") + "){" + ER + "\";" + E);
				ScriptFrame scriptFrame;
				Scene scriptScene = null;
				for (i = 0; i < MyMovie.SceneCount; i++) {
					scriptScene = MyMovie[i];
					if (scriptScene.Scripts.Count > 0) {
						builder.Append("B+=\"case " + i + ":" + ER + "\";" + E);
						for (k = 0; k < scriptScene.Scripts.Count; k++) {
							scriptFrame = scriptScene.Scripts[k];
							if (!String.IsNullOrEmpty(scriptFrame.Script)) {
								builder.Append("B+=\"if(IntTime==" + scriptFrame.Time + "){" + GetFunctionName("Frame_" + i + "_" + k) + "();}" + ER + "\";" + E);
							}
						}
						builder.Append("B+=\"break;" + ER + "\";" + E);
					}
				}
				builder.Append("B+=\"}" + ER + "\";" + E);
			}
			// For each Sound or SoundLink keyframe, the sound is played (looping or once) or
			// stopped by item name when IntTime equals the keyframe time. Unlike the drawing pass,
			// this walk does not check HasVisibleSprites.
			if (HasMovieTimelineSounds) {
				builder.Append("B+=\"switch(" + GetVariableName("Scene") + "){" + ER + "\";" + E);
				for (j = 0; j < MyMovie.SceneCount; j++) {
					scene = MyMovie[j];
					builder.Append("B+=\"case " + j + ":" + ER + "\";" + E);
					for (int layerIndex = scene.LayerCount - 1; layerIndex >= 0; layerIndex--) {
						for (int spriteIndex = scene[layerIndex].Count - 1; spriteIndex >= 0; spriteIndex--) {
							sprite = scene[layerIndex][spriteIndex];
							if (sprite.Count > 0) {
								item = MyMovie.Library[sprite.ItemName];
								if (item != null) {
									if ((item.Type == LibraryItemTypes.Sound) || (item.Type == LibraryItemTypes.SoundLink)) {
										for (int frameIndex = 0; frameIndex < sprite.Count; frameIndex++) {
											frame = sprite[frameIndex];
											if (frame.Play) {
												if (frame.Loop) {
													builder.Append(string.Concat(new object[] { "B+=\"if(IntTime==", frame.Time, "){SoundPlay(\\\"", sprite.ItemName, "\\\",true);}", ER, "\";", E }));
												} else {
													builder.Append(string.Concat(new object[] { "B+=\"if(IntTime==", frame.Time, "){SoundPlay(\\\"", sprite.ItemName, "\\\",false);}", ER, "\";", E }));
												}
											} else {
												builder.Append(string.Concat(new object[] { "B+=\"if(IntTime==", frame.Time, "){SoundStop(\\\"", sprite.ItemName, "\\\");}", ER, "\";", E }));
											}
										}
									}
								}
							}
						}
					}
					builder.Append("B+=\"break;" + ER + "\";" + E);
				}
				builder.Append("B+=\"}" + ER + "\";" + E);
			}
			builder.Append("B+=\"}" + ER + "\";" + E);
			if (!String.IsNullOrEmpty(MyMovie.OnUpdate)) {
				// Update runs after the frame work and receives Span and the elapsed seconds
				// (TSpan*.001).
				builder.Append("B+=\"" + GetFunctionName("Update") + "(Span,TSpan*.001);" + ER + "\";" + E);
			}
			if (CountFrames) {
				builder.Append("B+=\"CountFrames++;" + ER + "\";" + E);
				// Because CountTime is in twelfths of a second, 12*CountFrames/CountTime is frames
				// per second. The readout is written only while CountTime is under 100 and Time is
				// nonzero.
				builder.Append("B+=\"if(" + GetVariableName("Time") + "!=0&&CountTime<100){document.getElementById(\\\"Debug\\\").innerHTML=CountFrames+\\\" \\\"+CountTime.toFixed(2)+\\\" = \\\"+(12*CountFrames/CountTime).toFixed(4);}" + ER + "\";" + E);
			}
			// Rescheduling is the last step of a normal tick. The early-return paths above have
			// already rescheduled through their recursive Loop call.
			builder.Append("B+=\"" + GetVariableName("Timer") + "=window.setTimeout(\\\"" + GetFunctionName("Loop") + "();\\\",SpanGap);" + ER + "\";" + E);
			if (ShowErrors) {
				builder.Append("B+=\"" + GetVariableName("StackTrace") + "=\\\"Event\\\";" + ER + "\";" + E);
			}


			builder.Append("B+=\"}" + ER + "\";" + E);

			// The code for the collected nested timelines follows the closed Loop function in the
			// returned text.
			builder.Append(LoopTimeline(loopTimelines, E, ER));

			return builder.ToString();
		}

		/// <summary>
		/// Adds to MyTimelines every Timeline item used by a sprite in Data's current scene, then
		/// recurses into each newly added one. Only CurrentScene is walked, and a null CurrentScene
		/// adds nothing. Unlike Loop, it checks no visibility or state-frame conditions beyond
		/// keyframes and a library entry, and it walks layers from 0 upward.
		/// </summary>
		static void FindLoopTimelines(Movie MyMovie, TimelineData Data, Dictionary<string, TimelineData> MyTimelines)
		{
			if (Data.CurrentScene != null) {
				Sprite sprite;
				ILibraryItem item;
				for (int layer = 0; layer < Data.CurrentScene.LayerCount; layer++) {
					for (int spriteIndex = Data.CurrentScene[layer].Count - 1; spriteIndex >= 0; spriteIndex--) {
						sprite = Data.CurrentScene[layer][spriteIndex];
						if ((sprite.Count > 0) && !String.IsNullOrEmpty(sprite.ItemName) && MyMovie.Library.Contains(sprite.ItemName)) {
							item = MyMovie.Library[sprite.ItemName];
							if (item.Type == LibraryItemTypes.Timeline) {
								// Adding the key before recursing stops cycles: a timeline reached
								// again through nesting is already in the dictionary and is
								// skipped.
								if (!MyTimelines.ContainsKey(sprite.ItemName) && ((Timeline)item).TimelineData.SceneCount > 0) {
									MyTimelines.Add(sprite.ItemName, ((Timeline)item).TimelineData);
									FindLoopTimelines(MyMovie, ((Timeline)item).TimelineData, MyTimelines);
								}
							}
						}
					}
				}
			}
		}
	}
}
