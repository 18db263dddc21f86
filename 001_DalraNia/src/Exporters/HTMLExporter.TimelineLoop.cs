/*
 * Generates the JavaScript that animates exported timelines, written as statements that each
 * append one script line to a variable B. A rotation helper RotateAP is emitted once. Then each
 * timeline gets a ShowTimeline function and a HideTimeline function. ShowTimeline reads the
 * instance's current time, finds each sprite's keyframe range and interpolates its position, size,
 * opacity, angle, skew and pivot before showing or hiding it. HideTimeline hides the same sprites.
 * CalculateRotate chooses the direction of angle tweens, FontBorderParams supplies the trailing
 * font-size and border-width arguments, and IsSpriteVisible turns a sprite's visibility changes
 * into a time condition around given script.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using LordaNo.CustomValues;
using LordaNo.Animation;

namespace DalraNia.Exporters
{
	internal partial class HTMLExporter {
		
		/// <summary>
		/// Create and return timeline code.
		/// </summary>
		private static String LoopTimeline(Dictionary<string, TimelineData> MyTimelines, string E, string ER) {
			// Each wrapped piece has the form B+="...ER"; followed by E, so the result is a
			// sequence of statements that build the script in B rather than the script itself; an
			// unwrapped fragment must be closed by a later wrapped append.
			HCStringBuilder builder = new HCStringBuilder();
			// RotateAP rotates (X,Y) about (OX,OY) by Angle degrees; for example, (1,0) about the
			// origin by 90 gives about (0,1). It is written before any timeline because the
			// ShowTimeline bodies call it.
			builder.Append("B+=\"function " + GetFunctionName("RotateAP") +
			              "(X,Y,OX,OY,Angle){X-=OX;Y-=OY;var r=Angle*(Math.PI/180);var ct=Math.cos(r);var st=Math.sin(r);" +
			              "var x=ct*X-st*Y;var y=st*X+ct*Y;var Point=new Object();Point.X=x+OX;Point.Y=y+OY;return Point;}" +
			              ER + "\";" + E);
			
			
			// Each entry yields ShowTimeline and HideTimeline functions named from its key; a
			// nested timeline sprite calls ShowTimeline plus its item name, which resolves only if
			// some key equals that name.
			foreach (KeyValuePair<string, TimelineData> kvp in MyTimelines)
			{
				String Id = kvp.Key;
				TimelineData TD = kvp.Value;
				
				// HasPivot adds CAngle and CRadius parameters; the pivot arguments written at
				// nested call sites depend on the same flag, so the signature and the calls stay
				// aligned.
				if (HasPivot)
					builder.Append("B+=\"function " + GetFunctionName("ShowTimeline" + Id) + "(Span,ParentId,X,Y,Width,Height,Opacity,Angle,CAngle,CRadius){" + ER + "\";" + E);
				else
					builder.Append("B+=\"function " + GetFunctionName("ShowTimeline" + Id) + "(Span,ParentId,X,Y,Width,Height,Opacity,Angle){" + ER + "\";" + E);

				// The anchor is moved onto a circle of radius CRadius around (X,Y) at angle
				// CAngle+Angle, scaled by the Rad script variable before cos and sin.
				if (HasPivot)
					builder.Append("B+=\"if(CRadius>0){var CA=(CAngle+Angle)*" + GetVariableName("Rad") + ";" +
					               "X+=CRadius*Math.cos(CA);Y+=CRadius*Math.sin(CA);}" + ER + "\";" + E);
				
				// X,Y is the centre of the target box, so CX,CY is its top-left corner, and every
				// keyframe position is an offset from it.
				builder.Append("B+=\"var CX=X-(Width*.5),CY=Y-(Height*.5);" + ER + "\";" + E);
				// CW and CH map timeline units to the requested size: a timeline 400 wide shown at
				// Width 200 gives CW=0.5, so a keyframe X of 100 lands 50 from CX.
				builder.Append("B+=\"var CW=Width/" + TD.Width+",CH=Height/"+TD.Height+";" + ER + "\";" + E);
				
				builder.Append("B+=\"var NX,NY,NA,Point;" + ER + "\";" + E);
				// The time is looked up by ParentId, so a nested timeline, called with ParentId
				// extended by its sprite id, reads its own details object.
				builder.Append("B+=\"var TTime=window[ParentId+\\\"Details\\\"].Time;" + ER + "\";" + E);
				// The caller's opacity becomes a factor and each frame's Opacity is multiplied in
				// later: a caller at 50 and a frame at 80 give 40.
				builder.Append("B+=\"Opacity*=.01;" + ER + "\";" + E);
				
				// The show pass and the hide pass both rebuild SpriteId from the same indexes, so
				// the element names they address match.
				string SpriteId = null;
				// mult scales zoom on both axes; multY is reset per item to 0 for Line items, so a
				// line always receives a height of zero, tweened or not.
				int mult = 100;
				int multY = 100;
				// Scenes run first to last, layers and sprites last to first; HideTimeline below
				// repeats this walk and filter.
				for (int C = 0; C < TD.SceneCount; C++)
				{
					Scene S = TD[C];
					for (int L = S.LayerCount - 1; L >= 0; L--)
					{
						if (S[L].HasVisibleSprites())
						{
							for (int Z = S[L].Count - 1; Z >= 0; Z--)
							{
								Sprite SP = S[L][Z];
								
								// Sprites with no frames, no item name, or an item missing from
								// the timeline's library emit nothing.
								if (SP.Count > 0 && !String.IsNullOrEmpty(SP.ItemName) && TD.Library.Contains(SP.ItemName))
								{
									ILibraryItem Item = TD.Library[SP.ItemName];
									
									// Sound items have no visual element and are skipped in both
									// passes.
									if (Item.Type != LibraryItemTypes.SoundLink && Item.Type != LibraryItemTypes.Ogg && Item.Type != LibraryItemTypes.Sound)
									{
										// For example, scene 0, layer 2 and sprite 5 give C0L2S5,
										// found at run time as window[ParentId+"C0L2S5"].
										SpriteId = "C" + C + "L" + L + "S" + Z;
										multY = ((Item.Type == LibraryItemTypes.Line) ? 0 : 100);
										
										// A sprite whose first keyframe is at 500 stays hidden
										// while TTime is below 500.
										if (SP[0].Time > 0)
											builder.Append("B+=\"if(TTime<" + SP[0].Time + "){" + GetFunctionName("HideSprite") + "(" + (Int32)GetShowHideType(Item) + ",window[ParentId+\\\"" +
											               SpriteId + "\\\"]);}" + ER + "\";" + E);
										
										// Each keyframe becomes one if block over its time range;
										// NextFrame is null only for the last frame, whose block
										// is open-ended.
										for (int w = 0; w < SP.Count; w++)
										{
											Frame FrameVar = SP[w];
											Frame NextFrame;
											if (w < SP.Count - 1)
												NextFrame = SP[w + 1];
											else
												NextFrame = null;
											
											if (NextFrame != null)
											{
												// This leaves the string literal and the if block
												// open; the append after the frame's body closes
												// both.
												builder.Append("B+=\"if(TTime>=" + FrameVar.Time + "&&TTime<"+ NextFrame.Time +"){");
												
												// Pos is written only for transitions where HasMoved
												// is true; frames at 100 and 300 with TTime 150 give
												// Pos=(150-100)/200=0.25.
												if (FrameVar.Transition && HasMoved(FrameVar, NextFrame))
												{
													builder.Append("Pos=(TTime-" + FrameVar.Time + ")/" + (NextFrame.Time - FrameVar.Time) + ";");
													
													// Strength 100 applies the easing function fully; a
													// strength between 0 and 100 blends, so 40 gives
													// Pos=(0.6*Pos)+(0.4*Ease(Pos)); zero strength keeps
													// Pos linear.
													if (FrameVar.EasingType != 0 && (Int32)FrameVar.EasingStrength == 100)
														builder.Append("Pos=" + GetFunctionName(FrameVar.EasingType.ToString()) + "(Pos);");
													else if (FrameVar.EasingType != 0 && (Int32)FrameVar.EasingStrength > 0)
														builder.Append("Pos=(" + ToDoubleString(1.0 - 0.01*(Int32)FrameVar.EasingStrength) + "*Pos)+(" + ToDoubleString(0.01*(Int32)FrameVar.EasingStrength) + "*" + GetFunctionName(FrameVar.EasingType.ToString()) + "(Pos));");
												}
											}
											else
												builder.Append("B+=\"if(TTime>=" + FrameVar.Time + "){");
											
											// An invisible keyframe emits a HideSprite call for
											// its range instead of a show call.
											if (FrameVar.Visible)
											{
												// With no transition, or on the last frame, the
												// sprite stays at the frame's own position for the
												// whole range.
												if (NextFrame == null || !FrameVar.Transition)
													builder.Append("NX=CX+(CW*" + ToDoubleString(FrameVar.X) + ");NY=CY+(CH*" + ToDoubleString(FrameVar.Y) + ");");
												else
												{
													bool Curved = false;
													
													// An arc is used only for a nonzero curve on a
													// timeline-driven frame that actually moves;
													// otherwise the straight-line code below runs.
													if ((double)FrameVar.Curve != 0.0 && NextFrame != null && FrameVar.UseTimeline)
													{
														if (FrameVar.X != NextFrame.X || FrameVar.Y != NextFrame.Y)
														{
															// In timeline units the angle runs from StartAngle
															// through SweepAngle as Pos goes 0 to 1; the point
															// is the centre plus the radius times cos and sin of
															// that angle, then scaled by CW and CH.
															CurveDetails CD = CurveDetails.GetCurve(FrameVar.X, FrameVar.Y, NextFrame.X, NextFrame.Y, (double)FrameVar.Curve);
															builder.Append("NA=(" + ToDoubleString(CD.StartAngle) + "+(Pos*" + ToDoubleString(CD.SweepAngle) + "))*" + GetVariableName("Rad") + ";");
															builder.Append("NX=CX+(CW*(" + ToDoubleString(CD.Center.X) + "+(" + ToDoubleString(CD.Radius) + "*Math.cos(NA))));");
															builder.Append("NY=CY+(CH*(" + ToDoubleString(CD.Center.Y) + "+(" + ToDoubleString(CD.Radius) + "*Math.sin(NA))));");
															Curved = true;
														}
													}
													
													// Each axis is tweened separately, and an axis that
													// does not change drops Pos; X from 10 to 50 emits
													// 10+(Pos*40).
													if (!Curved)
													{
														if (FrameVar.X == NextFrame.X)
															builder.Append("NX=CX+(CW*" + ToDoubleString(FrameVar.X) + ");");
														else
															builder.Append("NX=CX+(CW*(" + ToDoubleString(FrameVar.X) + "+(Pos*" + ToDoubleString(NextFrame.X - FrameVar.X) + ")));");
														
														if (FrameVar.Y == NextFrame.Y)
															builder.Append("NY=CY+(CH*" + ToDoubleString(FrameVar.Y) + ");");
														else
															builder.Append("NY=CY+(CH*(" + ToDoubleString(FrameVar.Y) + "+(Pos*" + ToDoubleString(NextFrame.Y - FrameVar.Y) + ")));");
													}
												}
												
												// The point is rotated about the anchor (X,Y) by the
												// caller's angle so a rotated parent carries its
												// children around; the call is skipped at angle 0.
												builder.Append("if(Angle!=0){Point=" + GetFunctionName("RotateAP") + "(NX,NY,X,Y,Angle);NX=Point.X;NY=Point.Y;}");
												
												// A nested timeline gets its own ShowTimeline with
												// ParentId extended by this sprite's id; other items
												// go to ShowSprite with a numeric show/hide type and
												// the element found by id.
												if (Item.Type == LibraryItemTypes.Timeline)
													builder.Append(String.Empty + GetFunctionName("ShowTimeline" + SP.ItemName) + 
													               "(Span,ParentId+\\\"" + SpriteId + "\\\"");
												else
													builder.Append(String.Empty + GetFunctionName("ShowSprite") + "(" + (int)GetShowHideType(Item) + ",window[ParentId+\\\"" +
													               SpriteId + "\\\"]");
												
												// Arguments follow a fixed order: x, y, width,
												// height, opacity and angle, then skew and pivot
												// when enabled, then font and border values.
												if (NextFrame == null || !FrameVar.Transition)
												{
													builder.Append(",NX,NY");
													
													// Items that cannot flip get absolute zoom, so a
													// zoom of -1 still gives a positive size; flippable
													// items keep the sign.
													if (!Item.AllowFlip)
														builder.Append(",CW*" + ToDoubleString(Math.Abs(FrameVar.ZoomX) * mult) + ",CH*" + ToDoubleString(Math.Abs(FrameVar.ZoomY) * multY));
													else
														builder.Append(",CW*" + ToDoubleString(FrameVar.ZoomX * mult) + ",CH*" + ToDoubleString(FrameVar.ZoomY * multY));
													
													builder.Append(",Opacity*" + FrameVar.Opacity);
													
													// Division 360 and scrolling text boxes always pass
													// angle 0, division 90 snaps through ToNinety, and
													// any other division passes the summed angle.
													if (Item.RotateDivision == 360 || (Item.Type == LibraryItemTypes.TextBox && ((TextBox)Item).Scroll))
														builder.Append(",0");
													else if (Item.RotateDivision == 90)
														builder.Append("," + GetFunctionName("ToNinety") + "(Angle+" + ToDoubleString(FrameVar.Angle) + ")");
													else
														builder.Append(",Angle+" + ToDoubleString((double)FrameVar.Angle));

													// Skew is never passed to a nested timeline, which
													// keeps the call matching the ShowTimeline
													// parameters, since they have no skew slots.
													if (HasSkew && Item.Type != LibraryItemTypes.Timeline)
													{
														builder.Append("," + ToDoubleString((Double)FrameVar.SkewX));
														builder.Append("," + ToDoubleString((Double)FrameVar.SkewY));
													}
													
													if (HasPivot)
													{
														builder.Append("," + ToDoubleString(FrameVar.CAngle));
														builder.Append("," + ToDoubleString(FrameVar.CRadius));
													}
												}
												else
												{
													// In the tween branch, a value that is equal at both
													// ends is written once; a changing value becomes
													// start+(Pos*delta).
													builder.Append(",NX,NY");
													
													if (!Item.AllowFlip)
													{
														// Magnitudes are used here, so zoom -1 to 2 with
														// mult 100 gives CW*(100+(Pos*100)).
														if (FrameVar.ZoomX == NextFrame.ZoomX)
															builder.Append(",CW*" + ToDoubleString(Math.Abs(FrameVar.ZoomX) * mult));
														else
															builder.Append(",CW*(" + ToDoubleString(Math.Abs(FrameVar.ZoomX) * mult) + "+(Pos*" + ToDoubleString(Math.Abs(NextFrame.ZoomX) * mult - Math.Abs(FrameVar.ZoomX) * mult) + "))");
														
														if (FrameVar.ZoomY == NextFrame.ZoomY)
															builder.Append(",CH*" + ToDoubleString(Math.Abs(FrameVar.ZoomY) * multY));
														else
															builder.Append(",CH*(" + ToDoubleString(Math.Abs(FrameVar.ZoomY) * multY) + "+(Pos*" + ToDoubleString(Math.Abs(NextFrame.ZoomY) * multY - Math.Abs(FrameVar.ZoomY) * multY) + "))");
													}
													else
													{
														if (FrameVar.ZoomX == NextFrame.ZoomX)
															builder.Append(",CW*" + ToDoubleString(FrameVar.ZoomX * mult));
														else
															builder.Append(",CW*(" + ToDoubleString(FrameVar.ZoomX * mult) + "+(Pos*" + ToDoubleString(NextFrame.ZoomX * mult - FrameVar.ZoomX * mult) + "))");
														
														if (FrameVar.ZoomY == NextFrame.ZoomY)
															builder.Append(",CH*" + ToDoubleString(FrameVar.ZoomY * multY));
														else
															builder.Append(",CH*(" + ToDoubleString(FrameVar.ZoomY * multY) + "+(Pos*" + ToDoubleString(NextFrame.ZoomY * multY - FrameVar.ZoomY * multY) + "))");
													}
													
													// The opacity delta is taken from integer-cast
													// values; 80 to 20 emits Opacity*(80+(Pos*-60)).
													if (FrameVar.Opacity == NextFrame.Opacity)
														builder.Append(",Opacity*" + FrameVar.Opacity);
													else
														builder.Append(",Opacity*(" + FrameVar.Opacity + "+(Pos*" + ToDoubleString((Int32)NextFrame.Opacity - (Int32)FrameVar.Opacity) + "))");

													// CalculateRotate may shift EndAngle by 360 to fit
													// the chosen direction; the deltas below use that
													// adjusted end, while the start remains
													// FrameVar.Angle.
													double EndAngle = (double)NextFrame.Angle;
													double StartAngle = (double)FrameVar.Angle;
														
													bool dir = CalculateRotate(FrameVar.RotateDir, ref StartAngle, ref EndAngle);
													
													if ((Item.Type == LibraryItemTypes.TextBox && ((TextBox)Item).Scroll) || Item.RotateDivision == 360)
														builder.Append(",0");
													else if (Item.RotateDivision == 0)
													{
														// With no extra turns the sweep is the adjusted end
														// minus the start; equal angles after adjustment
														// mean no rotation.
														if (FrameVar.Rotations == 0)
														{
															if (StartAngle == EndAngle)
																builder.Append(",Angle+" + ToDoubleString((Double)FrameVar.Angle));
															else
																builder.Append(",Angle+" + ToDoubleString((Double)FrameVar.Angle) + "+(Pos*" + ToDoubleString(EndAngle - (Double)FrameVar.Angle) + ")");
														}
														else
														{
															// Extra turns are added in the chosen direction: 0
															// to 90 clockwise with 2 rotations gives 90+720=810;
															// the other way the end becomes -270, giving
															// -270-720=-990.
															if (dir)																			
																builder.Append(",Angle+" + ToDoubleString((Double)FrameVar.Angle) + "+(Pos*" + ToDoubleString(EndAngle + FrameVar.Rotations*360 - (Double)FrameVar.Angle) + ")");
															else
																builder.Append(",Angle+" + ToDoubleString((Double)FrameVar.Angle) + "+(Pos*" + ToDoubleString(EndAngle - FrameVar.Rotations*360 - (Double)FrameVar.Angle) + ")");
														}
													}
													else
													{
														// Any division other than 0 and 360 wraps the
														// tweened angle in ToNinety, with the same delta
														// rules as above.
														if (FrameVar.Rotations == 0)
														{
															if (StartAngle == EndAngle)
																builder.Append("," + GetFunctionName("ToNinety") + "(Angle+" + ToDoubleString(FrameVar.Angle) + ")");
															else
																builder.Append("," + GetFunctionName("ToNinety") + "(Angle+" + ToDoubleString(FrameVar.Angle) + "+(Pos*" + ToDoubleString(EndAngle - (Double)FrameVar.Angle) + "))");
														}
														else if (dir)
															builder.Append("," + GetFunctionName("ToNinety") + "(Angle+" + ToDoubleString(FrameVar.Angle) + "+(Pos*" + ToDoubleString(EndAngle + FrameVar.Rotations*360 - (Double)FrameVar.Angle) + "))");
														else
															builder.Append("," + GetFunctionName("ToNinety") + "(Angle+" + ToDoubleString(FrameVar.Angle) + "+(Pos*" + ToDoubleString(EndAngle - FrameVar.Rotations*360 - (Double)FrameVar.Angle) + "))");
													}
													
													
													// Skew and pivot use the same constant-or-tween
													// pattern, and skew is again left out for nested
													// timelines.
													if (HasSkew && Item.Type != LibraryItemTypes.Timeline)
													{
														if (NextFrame.SkewX == FrameVar.SkewX)
															builder.Append("," + ToDoubleString((Double)FrameVar.SkewX));
														else
															builder.Append("," + ToDoubleString((Double)FrameVar.SkewX) + "+(Pos*" + ToDoubleString((Double)NextFrame.SkewX - (Double)FrameVar.SkewX) + ")");
														
														
														if (NextFrame.SkewY == FrameVar.SkewY)
															builder.Append("," + ToDoubleString((Double)FrameVar.SkewY));
														else
															builder.Append("," + ToDoubleString((Double)FrameVar.SkewY) + "+(Pos*" + ToDoubleString((Double)NextFrame.SkewY - (Double)FrameVar.SkewY) + ")");
													}
													
													if (HasPivot)
													{
														if (NextFrame.CAngle == FrameVar.CAngle)
															builder.Append("," + ToDoubleString(FrameVar.CAngle));
														else
															builder.Append("," + ToDoubleString(FrameVar.CAngle) + "+(Pos*" + ToDoubleString(NextFrame.CAngle - FrameVar.CAngle) + ")");
														
														if (NextFrame.CRadius == FrameVar.CRadius)
															builder.Append("," + ToDoubleString(FrameVar.CRadius));
														else
															builder.Append("," + ToDoubleString(FrameVar.CRadius) + "+(Pos*" + ToDoubleString(NextFrame.CRadius - FrameVar.CRadius) + ")");
													}
												}
												
												// FontBorderParams adds nothing for timelines and
												// two values for every other item, then the call is
												// closed.
												builder.Append(FontBorderParams(Item,null));
												builder.Append(");");
												
												// Image sequences also get an update call after
												// being shown, addressed by the same composed id.
												if (Item.Type == LibraryItemTypes.ImageSequence)
													builder.Append(GetFunctionName("ISUpdate" + SP.ItemName) + "(ParentId+\\\"" + SpriteId + "\\\",Span);");
											}
											else
												builder.Append(String.Empty + GetFunctionName("HideSprite") + "(" + (Int32)GetShowHideType(Item) + ",window[ParentId+\\\"" +
												               SpriteId + "\\\"]);");
											
											builder.Append("}" + ER + "\";" + E);
										}
									}
								}
							}
						}
					}
				}
				
				// Once every sprite is placed, the timeline's TUpdate function runs with the same
				// ParentId and Span.
				builder.Append("B+=\"" + GetFunctionName("TUpdate" + Id) + "(ParentId,Span);" + ER + "\";" + E);
				builder.Append("B+=\"}" + ER + "\";" + E);

				// HideTimeline uses the same walk and filter as above, so it hides exactly the
				// elements ShowTimeline can show.
				builder.Append("B+=\"function " + GetFunctionName("HideTimeline" + Id) + "(ParentId){" + ER + "\";" + E);
				
				for (int C = 0; C < TD.SceneCount; C++)
				{
					Scene S = TD[C];
					for (int L = S.LayerCount - 1; L >= 0; L--)
					{
						if (S[L].HasVisibleSprites())
						{
							for (int Z = S[L].Count - 1; Z >= 0; Z--)
							{
								Sprite SP = S[L][Z];
								
								if (SP.Count > 0 && !String.IsNullOrEmpty(SP.ItemName) && TD.Library.Contains(SP.ItemName))
								{
									ILibraryItem Item = TD.Library[SP.ItemName];
									
									if (Item.Type != LibraryItemTypes.SoundLink && Item.Type != LibraryItemTypes.Ogg && Item.Type != LibraryItemTypes.Sound)
									{
										SpriteId = "C" + C + "L" + L + "S" + Z;
										builder.Append("B+=\"" + GetFunctionName("HideSprite") + "(" + (Int32)GetShowHideType(Item) + ",window[ParentId+\\\"" +
										               SpriteId + "\\\"]);" + ER + "\";" + E);
									}
								}
							}
						}
					}
				}
				
				builder.Append("B+=\"}" + ER + "\";" + E);
			}
			
			
			return builder.ToString();
		}
		
		/// <summary>
		/// Returns true for an increasing-angle sweep, the Clockwise choice, and moves EndAngle by
		/// one turn so that End minus Start has the sign of that direction; StartAngle is left as
		/// passed, and other directions leave Dir false.
		/// </summary>
		private static bool CalculateRotate(RotationDirection RotateDir, ref double StartAngle, ref double EndAngle)
		{
			Double A = 0;
			Double B = 0;
			
			Double StoredStart = StartAngle;
			Boolean Dir = false;
			
			switch (RotateDir)
			{
				case RotationDirection.Clockwise:
					Dir = true;
					break;
				case RotationDirection.Shortest:
					
					// A is the sweep going up from StartAngle and B the sweep going down; Shortest
					// takes whichever is shorter. Example: from 10 to 350, A is 340 and B is 20,
					// so Dir is false and the sweep becomes -20.
					if (EndAngle > StartAngle)
					{
						A = EndAngle - StartAngle;
						B = StartAngle - (EndAngle - 360);
						// On a tie, as with 0 to 180, Dir is false and the end becomes -180; with
						// equal angles A is 0 and B is 360, so the end is unchanged.
						Dir = (A < B);
					}
					else
					{
						A = StartAngle - EndAngle;
						B = EndAngle - (StartAngle - 360);
						Dir = (A > B);
					}
					
					break;
				case RotationDirection.Longest:
					// Longest uses the same A and B as Shortest but with each comparison
					// reversed, so it picks the longer sweep.
					if (EndAngle > StartAngle)
					{
						A = EndAngle - StartAngle;
						B = StartAngle - (EndAngle - 360);
						Dir = (A > B);
					}
					else
					{
						A = StartAngle - EndAngle;
						B = EndAngle - (StartAngle - 360);
						Dir = (A < B);
					}
					
					break;
			}
			
			if (Dir)
			{
				// For example, clockwise from 350 to 10 makes End 370, a sweep of +20.
				if (EndAngle < StoredStart)
					EndAngle = EndAngle + 360;
			}
			else if (EndAngle > StoredStart)
				EndAngle = EndAngle - 360;
			
			return Dir;
		}
		
		/// <summary>
		/// Returns the two trailing arguments, a font size and a border width, for non-group items.
		/// A negative font size is written for text scale types other than TextScaleMovie and
		/// TextScaleNone. When ItemId is given, the size is read from the script variable
		/// ItemId+"FontSize" instead.
		/// </summary>
		private static string FontBorderParams(ILibraryItem Item, String ItemId)
		{
			HCStringBuilder builder = new HCStringBuilder();
			// Timelines get an empty string, so a nested ShowTimeline call receives no extra
			// arguments.
			if (Item.Type == LibraryItemTypes.Timeline)
			{
			}
			else if (Item.Type == LibraryItemTypes.Text)
			{
				Text Txt = (Text)Item;
				// Text converted to an image carries no font size.
				if (Txt.ConvertToImage)
					builder.Append(",0,0");
				else if (Txt.TextScale == TextScaleTypes.TextScaleMovie)
					builder.Append("," + ToDoubleString(Txt.Font.FontSize) + ",0");
				else if (Txt.TextScale == TextScaleTypes.TextScaleNone)
					builder.Append(",0,0");
				else
					builder.Append("," + ToDoubleString(-Txt.Font.FontSize) + ",0");
			}
			else if (Item.Type == LibraryItemTypes.TextBox)
			{
				TextBox TB = (TextBox)Item;
				// The text written names a script variable rather than a literal, so ItemId T1
				// with movie scaling gives ,T1FontSize,0.
				if (!String.IsNullOrEmpty(ItemId))
				{
					if (TB.TextScale == TextScaleTypes.TextScaleMovie)
						builder.Append("," + ItemId + "FontSize,0");
					else if (TB.TextScale == TextScaleTypes.TextScaleNone)
						builder.Append(",0,0");
					else
						builder.Append(",-" + ItemId + "FontSize,0");
				}
				else if (TB.TextScale == TextScaleTypes.TextScaleMovie)
					builder.Append("," + ToDoubleString(TB.Font.FontSize) + ",0");
				else if (TB.TextScale == TextScaleTypes.TextScaleNone)
					builder.Append(",0,0");
				else
					builder.Append(",-" + ToDoubleString(TB.Font.FontSize) + ",0");
			}
			else if (Item.Type == LibraryItemTypes.InputText || Item.Type == LibraryItemTypes.InputMultilineText || Item.Type == LibraryItemTypes.InputPassword)
			{
				// Input fields pass their font size only when ScaleFontSize is set, and their
				// border width only when a border type other than None is set.
				if (((InputText)Item).ScaleFontSize)
					builder.Append("," + ToDoubleString(((InputText)Item).Font.FontSize) + ",");
				else
					builder.Append(",0,");
				
				if (((InputText)Item).BorderType != BorderTypes.None)
					builder.Append(((InputText)Item).BorderWidth.ToString());
				else
					builder.Append("0");
			}
			else if (Item.Type == LibraryItemTypes.InputSelect)
			{
				if (((InputSelect)Item).ScaleFontSize)
					builder.Append("," + ToDoubleString(((InputSelect)Item).Font.FontSize) + ",");
				else
					builder.Append(",0,");
				
				if (((InputSelect)Item).BorderType != BorderTypes.None)
					builder.Append(((InputSelect)Item).BorderWidth);
				else
					builder.Append("0");
			}
			else if (Item.Type == LibraryItemTypes.Video)
			{
				// Video passes a script font-size variable only when ItemId is given.
				if (!String.IsNullOrEmpty(ItemId))
					builder.Append("," + ItemId + "FontSize,0");
				else
					builder.Append(",0,0");
			}
			else if (Item.Type == LibraryItemTypes.ImageViewer)
			{
				if (((ImageViewer)Item).BorderType != BorderTypes.None)
					builder.Append(",0," + ((ImageViewer)Item).BorderWidth);
				else
					builder.Append(",0,0");
			}
			else if (Item.Type == LibraryItemTypes.ImageGrid)
			{
				if (((ImageGrid)Item).BorderType != BorderTypes.None)
					builder.Append(",0," + ((ImageGrid)Item).BorderWidth);
				else
					builder.Append(",0,0");
			}
			else if (Item.Type == LibraryItemTypes.HTML)
			{
				if (((HTMLItem)Item).BorderType != BorderTypes.None)
					builder.Append(",0," + ((HTMLItem)Item).BorderWidth);
				else
					builder.Append(",0,0");
			}
			else if (Item.Type == LibraryItemTypes.Line)
			{
				if (((Line)Item).BorderType != BorderTypes.None)
					builder.Append(",0," + ((Line)Item).BorderWidth);
				else
					builder.Append(",0,0");
			}
			else if (Item.Type == LibraryItemTypes.Button || Item.Type == LibraryItemTypes.ToggleButton)
			{
				// Buttons with an HTML fill pass font size and border width, the width regardless
				// of border type; other fills pass zeros.
				Button B = (Button)Item;
				if (B.FillType == ButtonFillTypes.HTML)
				{
					Int32 FontSize = B.Font.FontSize;
					builder.Append("," + ToDoubleString(FontSize) + "," + ((Button)Item).BorderWidth);
				}
				else
					builder.Append(",0,0");
			}
			else
				builder.Append(",0,0");
			
			return builder.ToString();
		}
		
		/// <summary>
		/// Wraps Content in an if that holds while the sprite is visible; frames visible at 0,
		/// hidden at 30, visible at 60 and hidden at 90, with TimeName T, give
		/// if(T&lt;30||(T&gt;=60&amp;&amp;T&lt;90)){Content}.
		/// </summary>
		private static string IsSpriteVisible(Sprite S, string TimeName, string Content)
		{
			HCStringBuilder builder = new HCStringBuilder();
			// CurrentVis holds visibility before the current frame; Open marks a started range
			// that still needs its closing parenthesis.
			Boolean CurrentVis = false;
			Boolean Open = false;
			
			for (int i = 0; i < S.Count; i++)
			{
				Frame F = S[i];
				
				// A frame visible at time 0 makes the first range start at the beginning, written
				// later as a bare T<t with no parentheses.
				if (F.Time == 0 && F.Visible)
					CurrentVis = true;
				else if (F.Visible != CurrentVis)
				{
					if (CurrentVis)
					{
						if (builder.Length == 0)
							builder.Append(TimeName + "<" + F.Time);
						else
						{
							builder.Append("&&");
							builder.Append(TimeName + "<" + F.Time + ")");
							Open = false;
						}
					}
					else
					{
						if (builder.Length > 0)
							builder.Append("||");
						
						builder.Append("(" + TimeName + ">=" + F.Time);
						Open = true;
					}
					
					CurrentVis = F.Visible;
				}
			}
			
			// A visible range still running after the last frame is closed here and left unbounded
			// above.
			if (Open)
				builder.Append(")");
			
			// When visibility never changes after the start, no condition is built and Content is
			// returned unwrapped.
			if (builder.Length > 0)
				return "if(" + builder.ToString() + "){" + Content + "}";
			else
				return Content;
		}
	}
}
