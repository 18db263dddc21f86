/*
 * Builds the runtime JavaScript for a set of scenes, but as outer script text: every emitted
 * statement has the form B+="fragment"+ER followed by E, so a quote meant for the final JavaScript
 * is written as an escaped pair. DynamicFunctions walks the scenes, layers and sprites of a scene
 * holder once for each enabled feature flag. Each walk declares per-sprite state variables named
 * ParentId+C<scene>L<layer>S<item>, then writes one update function per library item and any
 * shared helpers. Timelines recurse into their own scene data with the sprite id as the new
 * prefix, and the sizing helpers that the image blocks request are written last.
 */
using System;
using System.Collections.Generic;
using LordaNo.Animation;
using PeldeLia;
using LordaNo.Utilities;
using LordaNo;
using LordaNo.CustomValues;
namespace DalraNia.Exporters
{
	partial class HTMLExporter
	{
		/// <summary>
		/// Returns the generated text for every qualifying sprite of MySceneHolder.
		/// ImageFolderName, ImageDetails and App are not read here and are only passed on to the
		/// nested timeline call. RepeatItem is the one dictionary shared with nested calls, so a
		/// helper group recorded in it is written once across the whole recursion. E and ER are
		/// copied verbatim after and inside each quoted fragment.
		/// </summary>
		static string DynamicFunctions(ISceneHolder MySceneHolder,String ParentId,String ImageFolderName,Dictionary<String,ExporterImageDetails> ImageDetails,
		Dictionary<String,Boolean> RepeatItem,WebAppExport App,String E,String ER){
			// All output goes into this one builder in the order of the feature blocks below, so
			// state variables come before the update functions of the same block, and the SizeImg
			// helpers come last.
			HCStringBuilder Functions=new HCStringBuilder();
			Sprite MySprite;
			ILibraryItem MyItem;
			ImageViewer MyImageViewer;
			ImageSequence MyImageSequence;
			ImageGrid MyImageGrid;
			// Set of SizeImg<scale> names that image sequences and image viewers ask for. It is
			// local to this call, unlike RepeatItem, so each call, nested ones included, writes
			// the helpers it registered.
			Dictionary<String,Boolean> CommonTemplates=new Dictionary<String, Boolean>();
			// These maps are keyed by library item name, and only the first sprite found for a
			// name is stored. The per-item update functions built from them take the sprite id at
			// run time, so one function serves every sprite that uses the same library item.
			Dictionary<String,ImageViewer> ImageViewerItems=new Dictionary<String, ImageViewer>();
			Dictionary<String,ImageSequence> ImageSequenceItems=new Dictionary<String, ImageSequence>();
			Dictionary<String,ImageGrid> ImageGridItems=new Dictionary<String, ImageGrid>();
			Dictionary<String,Timeline> TimelineItems=new Dictionary<String, Timeline>();
			// Shared scratch variable for the library item name used as the key in the maps above.
			String Key=null;
			Scene MyScene;
			// Each feature block repeats the same walk: scenes in index order, then layers and
			// items from the last index down to zero. A block whose flag is false writes nothing.
			if(HasToggle){
				for(Int32 SceneIndex=0;SceneIndex<MySceneHolder.SceneCount;SceneIndex++){
					MyScene=MySceneHolder[SceneIndex];
					for(Int32 LayerIndex=MyScene.LayerCount-1;LayerIndex>=0;LayerIndex--){
						for(Int32 ItemIndex=MyScene[LayerIndex].Count-1;ItemIndex>=0;ItemIndex--){
							MySprite=MyScene[LayerIndex][ItemIndex];
							// Only sprites with at least one frame and an item name found in the
							// library are considered, so the library indexer on the next line is
							// only reached for names it contains.
							if(MySprite.Count>0&&!String.IsNullOrEmpty(MySprite.ItemName)&&MySceneHolder.Library.Contains(MySprite.ItemName)){
								MyItem=MySceneHolder.Library[MySprite.ItemName];
								if(MyItem!=null&&MyItem.Type==LibraryItemTypes.Image){
									// Example: ParentId "P", scene 0, layer 2, item 1 gives the
									// fragment var PC0L2S1Toggle=false; and this is written only
									// for Image items.
									Functions.Append("B+=\""+"var "+ParentId+"C"+SceneIndex+"L"+LayerIndex+"S"+ItemIndex+"Toggle=false;"+ER+"\";"+E);
								}
							}
						}
					}
				}
			}
			if(HasText){
				for(Int32 SceneIndex=0;SceneIndex<MySceneHolder.SceneCount;SceneIndex++){
					MyScene=MySceneHolder[SceneIndex];
					for(Int32 LayerIndex=MyScene.LayerCount-1;LayerIndex>=0;LayerIndex--){
						for(Int32 ItemIndex=MyScene[LayerIndex].Count-1;ItemIndex>=0;ItemIndex--){
							MySprite=MyScene[LayerIndex][ItemIndex];
							if(MySprite.Count>0&&!String.IsNullOrEmpty(MySprite.ItemName)&&MySceneHolder.Library.Contains(MySprite.ItemName)){
								MyItem=MySceneHolder.Library[MySprite.ItemName];
								if(MyItem!=null&&MyItem.Type==LibraryItemTypes.TextBox){
									// The font size is read from the library item at export time,
									// so every sprite of the same text box starts with that item's
									// size. TextBox and Link each need their own cast because they
									// are separate types.
									Functions.Append("B+=\""+"var "+ParentId+"C"+SceneIndex+"L"+LayerIndex+"S"+ItemIndex+"FontSize="+((TextBox)MyItem).Font.FontSize+";"+ER+"\";"+E);
								}else if(MyItem!=null&&MyItem.Type==LibraryItemTypes.Link){
									Functions.Append("B+=\""+"var "+ParentId+"C"+SceneIndex+"L"+LayerIndex+"S"+ItemIndex+"FontSize="+((Link)MyItem).Font.FontSize+";"+ER+"\";"+E);
								}
							}
						}
					}
				}
			}
			// Checkboxes and options share one block because both item types are cast to
			// InputCheckbox below.
			if(HasCheckbox){
				InputCheckbox MyCheckbox;
				// Maps an option group name to the sprite ids of its members. The map is cleared
				// at the start of every scene, so a group never spans two scenes.
				Dictionary<String,List<String>> CheckboxGroups=new Dictionary<String, List<String>>();
				List<String> CheckBoxGroup=null;
				for(Int32 SceneIndex=0;SceneIndex<MySceneHolder.SceneCount;SceneIndex++){
					MyScene=MySceneHolder[SceneIndex];
					CheckboxGroups.Clear();
					for(Int32 LayerIndex=MyScene.LayerCount-1;LayerIndex>=0;LayerIndex--){
						for(Int32 ItemIndex=MyScene[LayerIndex].Count-1;ItemIndex>=0;ItemIndex--){
							MySprite=MyScene[LayerIndex][ItemIndex];
							if(MySprite.Count>0&&!String.IsNullOrEmpty(MySprite.ItemName)&&MySceneHolder.Library.Contains(MySprite.ItemName)){
								MyItem=MySceneHolder.Library[MySprite.ItemName];
								if(MyItem!=null&&(MyItem.Type==LibraryItemTypes.InputCheckbox||MyItem.Type==LibraryItemTypes.InputOption)){
									// InputOption items are cast to InputCheckbox as well, so an
									// option must be an InputCheckbox for this cast to succeed.
									MyCheckbox=(InputCheckbox)MyItem;
									// Checkboxes in native style get no state variables and never
									// join a group.
									if(!MyCheckbox.UseNativeStyle){
										// Boolean.ToString gives "True" or "False", and the
										// lowering turns that into a JavaScript literal, for
										// example var PC0L1S4Checked=true;.
										Functions.Append("B+=\""+"var "+ParentId+"C"+SceneIndex+"L"+LayerIndex+"S"+ItemIndex+"Checked="+MyCheckbox.Checked.ToString().ToLower()+";"+ER+"\";"+E);
										// The Focused flag starts false and is declared only for
										// checkboxes that use focus.
										if(MyCheckbox.UseFocus){
											Functions.Append("B+=\""+"var "+ParentId+"C"+SceneIndex+"L"+LayerIndex+"S"+ItemIndex+"Focused=false;"+ER+"\";"+E);
										}
										// Only options with a non-empty group name are grouped. An
										// option without a group keeps its Checked variable but
										// gets no uncheck function.
										if(MyCheckbox.Option&&!String.IsNullOrEmpty(MyCheckbox.OptionGroup)){
											if(CheckboxGroups.ContainsKey(MyCheckbox.OptionGroup)){
												CheckBoxGroup=CheckboxGroups[MyCheckbox.OptionGroup];
											}else{
												CheckBoxGroup=new List<String>();
												CheckboxGroups.Add(MyCheckbox.OptionGroup,CheckBoxGroup);
											}
											// Members are added in walk order, that is, highest
											// layer and item index first within each layer.
											CheckBoxGroup.Add(ParentId+"C"+SceneIndex+"L"+LayerIndex+"S"+ItemIndex);
										}
									}
								}
							}
						}
					}
					// Runs after the whole scene has been walked, so each group array lists every
					// member of that scene.
					if(CheckboxGroups.Count>0){
						foreach(KeyValuePair<String,List<String>> Group in CheckboxGroups){
							// Example: group "A" with members PC0L0S2 and PC0L0S1 in scene 0 gives
							// an array, named by GetVariableName from "PC0_Group_A", that holds
							// the two quoted ids in that order.
							Functions.Append("B+=\""+"var "+GetVariableName(ParentId+"C"+SceneIndex+"_Group_"+Group.Key)+"=new Array(");
							for(Int32 Index=0;Index<Group.Value.Count;Index++){
								if(Index>0){
									Functions.Append(",");
								}
								Functions.Append("\\\""+Group.Value[Index]+"\\\"");
							}
							Functions.Append(");"+ER+"\";"+E);
							// The uncheck function takes the id of the option being selected and
							// clears every other member. Its name comes from the scene index and
							// group name only; the array it reads also includes ParentId.
							Functions.Append("B+=\""+"function "+GetFunctionName("C"+SceneIndex+"_UnCheck_"+Group.Key)+"(Option){"+ER+"\";"+E);
							Functions.Append("B+=\""+"var ID;"+ER+"\";"+E);
							Functions.Append("B+=\""+"for(var i=0;i<"+GetVariableName(ParentId+"C"+SceneIndex+"_Group_"+Group.Key)+".length;i++){"+ER+"\";"+E);
							Functions.Append("B+=\""+"ID="+GetVariableName(ParentId+"C"+SceneIndex+"_Group_"+Group.Key)+"[i];"+ER+"\";"+E);
							Functions.Append("B+=\""+"if(ID!=Option){"+ER+"\";"+E);
							// For each other member, the element's src is set back to its alt
							// value.
							Functions.Append("B+=\""+"var Div="+GetFunctionName("GetElement")+"(ID);Div.src=Div.alt;"+ER+"\";"+E);
							// window[ID+"Checked"] finds the variable declared above only when
							// those var statements end up at global scope in the final page.
							Functions.Append("B+=\""+"window[ID+\\\"Checked\\\"]=false;"+ER+"\";"+E);
							// Closes the if, the for loop and the function in one fragment.
							Functions.Append("B+=\""+"}}}"+ER+"\";"+E);
						}
					}
				}
			}
			// Video state is written when the scene has video or any sound is in use at all.
			if(HasVideo||SoundsUsed.Count>0){
				for(Int32 SceneIndex=0;SceneIndex<MySceneHolder.SceneCount;SceneIndex++){
					MyScene=MySceneHolder[SceneIndex];
					for(Int32 LayerIndex=MyScene.LayerCount-1;LayerIndex>=0;LayerIndex--){
						for(Int32 ItemIndex=MyScene[LayerIndex].Count-1;ItemIndex>=0;ItemIndex--){
							MySprite=MyScene[LayerIndex][ItemIndex];
							if(MySprite.Count>0&&!String.IsNullOrEmpty(MySprite.ItemName)&&MySceneHolder.Library.Contains(MySprite.ItemName)){
								MyItem=MySceneHolder.Library[MySprite.ItemName];
								if(MyItem!=null&&MyItem.Type==LibraryItemTypes.Video){
									// Each video gets a Details object built by calling a named
									// function expression with new, starting at volume 100 and
									// position, duration and buffer 0.
									Functions.Append("B+=\""+"var "+ParentId+"C"+SceneIndex+"L"+LayerIndex+"S"+ItemIndex+"Details=new function "+GetFunctionName("CreateT")+"(){this.Volume=100;this.Position=0;this.Duration=0;this.Buffer=0;};"+ER+"\";"+E);
								}
							}
						}
					}
				}
				// UpdateVideoJS is written with its fixed name rather than through
				// GetFunctionName. It finds the Details object by the video id and overwrites
				// position, duration and volume.
				Functions.Append("B+=\""+"function UpdateVideoJS(Id,Position,Duration,Volume,Buffer){"+ER+"\";"+E);
				Functions.Append("B+=\""+"var Details=window[Id+\\\"Details\\\"];"+ER+"\";"+E);
				Functions.Append("B+=\""+"Details.Position=Position;"+ER+"\";"+E);
				Functions.Append("B+=\""+"Details.Duration=Duration;"+ER+"\";"+E);
				Functions.Append("B+=\""+"Details.Volume=Volume;"+ER+"\";"+E);
				Functions.Append("B+=\""+"}"+ER+"\";"+E);
			}
			if(HasTimeline){
				Timeline MyTimeline;
				for(Int32 SceneIndex=0;SceneIndex<MySceneHolder.SceneCount;SceneIndex++){
					MyScene=MySceneHolder[SceneIndex];
					for(Int32 LayerIndex=MyScene.LayerCount-1;LayerIndex>=0;LayerIndex--){
						for(Int32 ItemIndex=MyScene[LayerIndex].Count-1;ItemIndex>=0;ItemIndex--){
							MySprite=MyScene[LayerIndex][ItemIndex];
							if(MySprite.Count>0&&!String.IsNullOrEmpty(MySprite.ItemName)&&MySceneHolder.Library.Contains(MySprite.ItemName)){
								MyItem=MySceneHolder.Library[MySprite.ItemName];
								if(MyItem!=null&&MyItem.Type==LibraryItemTypes.Timeline){
									MyTimeline=(Timeline)MyItem;
									// A timeline item with no scenes is skipped entirely: it gets
									// no Details variable, no nested functions and no update
									// function.
									if(MyTimeline.TimelineData.SceneCount>0){
										// Passes speed, autoplay, loop and the last time of the
										// timeline's current scene to CreateT. The two booleans
										// are lowered so they read as JavaScript literals.
										Functions.Append("B+=\""+"var "+ParentId+"C"+SceneIndex+"L"+LayerIndex+"S"+ItemIndex+"Details="+GetFunctionName( "CreateT")+"("+MyTimeline.Speed+","+Tools.StringToLower(MyTimeline.TimelineData.AutoPlay.ToString())+","+Tools.StringToLower(MyTimeline.TimelineData.Loop.ToString())+","+MyTimeline.TimelineData.CurrentScene.LastTime+");"+ER+"\";"+E);
										Key=MySprite.ItemName;
										// Only the first sprite for each timeline name is kept.
										// Its TimelineData drives the sound cues written into the
										// shared update function below.
										if(!TimelineItems.ContainsKey(Key)){TimelineItems.Add(Key,MyTimeline);}
										// Recursion: the sprite id becomes the new prefix, so
										// scene 0, item 3 of the timeline under PC0L2S1 is named
										// PC0L2S1C0L0S3. RepeatItem travels with the call, so
										// helpers already written are not written again.
										Functions.Append(DynamicFunctions(MyTimeline.TimelineData,ParentId+"C"+SceneIndex+"L"+LayerIndex+"S"+ItemIndex,
										                                  ImageFolderName,ImageDetails,RepeatItem,App,E,ER));
									}
								}
							}
						}
					}
				}
				// Writes one TUpdate function per timeline library item. It takes the sprite id
				// and the elapsed span.
				foreach(KeyValuePair<String,Timeline> Item in TimelineItems){
					MyTimeline=Item.Value;
					Functions.Append("B+=\""+"function "+GetFunctionName("TUpdate"+Item.Key)+"(Id,Span){"+ER+"\";"+E);
					Functions.Append("B+=\""+"var Details=window[Id+\\\"Details\\\"];"+ER+"\";"+E);
					// While playing, time advances by Span times the item's Speed times the global
					// Speed variable. Example: Span 0.5, Speed 2 and global Speed 1 add 1 to Time.
					// The opened block is closed by the "}}" written at the end of this loop.
					Functions.Append("B+=\""+"if(Details.Playing){Details.Time+=Span*Details.Speed*"+GetVariableName("Speed")+";"+ER+"\";"+E);
					if(HasTimelineSounds){
						// parseInt truncates Time, and a cue test runs only when that whole part
						// changes. Example: Time 4.2 then 4.9 both give 4, so cues for 4 fire
						// once. A step that jumps from 3 to 5 never equals 4, so a frame at 4 is
						// skipped.
						Functions.Append("B+=\""+"var IntTime=parseInt(Details.Time);if(IntTime!=Details.LastIntTime){Details.LastIntTime=IntTime;"+ER+"\";"+E);
						// Sound cues are taken from the current scene of the first timeline stored
						// under this name.
						MyScene=TimelineItems[Item.Key].TimelineData.CurrentScene;
						for(Int32 LayerIndex=MyScene.LayerCount-1;LayerIndex>=0;LayerIndex--){
							for(Int32 ItemIndex=MyScene[LayerIndex].Count-1;ItemIndex>=0;ItemIndex--){
								MySprite=MyScene[LayerIndex][ItemIndex];
								if(MySprite.Count>0&&!String.IsNullOrEmpty(MySprite.ItemName)&&MySceneHolder.Library.Contains(MySprite.ItemName)){
									// This lookup has the same Contains guard as the scene walks
									// above.
									ILibraryItem SoundOrMovie=MySceneHolder.Library[MySprite.ItemName];
									// Only Sound and SoundLink items produce cues. Other sprites
									// in the timeline scene are passed over.
									if(SoundOrMovie.Type==LibraryItemTypes.Sound||SoundOrMovie.Type==LibraryItemTypes.SoundLink){
										for(Int32 Index=0;Index<MySprite.Count;Index++){
											Frame MyFrame=MySprite[Index];
											// Each frame becomes one cue at its time. A playing
											// frame calls SoundPlay with its loop flag, and any
											// other frame calls SoundStop, both keyed by the
											// sprite's item name.
											if(MyFrame.Play){
												if(MyFrame.Loop){
													Functions.Append("B+=\""+"if(IntTime=="+MyFrame.Time+"){SoundPlay(\\\""+MySprite.ItemName+"\\\",true);}"+ER+"\";"+E);
												}else{
													Functions.Append("B+=\""+"if(IntTime=="+MyFrame.Time+"){SoundPlay(\\\""+MySprite.ItemName+"\\\",false);}"+ER+"\";"+E);
												}
											}else{
												Functions.Append("B+=\""+"if(IntTime=="+MyFrame.Time+"){SoundStop(\\\""+MySprite.ItemName+"\\\");}"+ER+"\";"+E);
											}
										}
									}
								}
							}
						}
						// Closes the IntTime change block opened above.
						Functions.Append("B+=\""+"}"+ER+"\";"+E);
					}
					// End handling depends on the sign of the effective speed, Details.Speed times
					// global Speed. In a clip, reaching EndTime stops playback there. In a loop
					// range, reaching EndTime jumps back to StartTime. Otherwise, time past
					// LastTime (forward) or below 0 (backward) wraps to 0 or LastTime when Loop is
					// set, and stops all three flags when it is not. Example: LastTime 100, Loop
					// true, Time 101 resets to 0.
					Functions.Append("B+=\""+"if(Details.InClip){if(Details.Speed*"+GetVariableName("Speed")+">0&&Details.Time>=Details.EndTime){Details.Time=Details.EndTime;Details.Playing=false;Details.InClip=false;Details.InLoop=false;}if(Details.Speed*"+GetVariableName("Speed")+"<0&&Details.Time<=Details.EndTime){Details.Time=Details.EndTime;Details.Playing=false;Details.InClip=false;Details.InLoop=false;}}else{if(Details.InLoop){if(Details.Speed*"+GetVariableName("Speed")+">0&&Details.Time>=Details.EndTime){Details.Time=Details.StartTime;}if(Details.Speed*"+GetVariableName("Speed")+"<0&&Details.Time<=Details.EndTime){Details.Time=Details.StartTime;}}else{if(Details.Speed*"+GetVariableName("Speed")+">0&&Details.Time>Details.LastTime){if(Details.Loop){Details.Time=0;}else{Details.Playing=false;Details.InClip=false;Details.InLoop=false;}}if(Details.Speed*"+GetVariableName("Speed")+"<0&&Details.Time<0){if(Details.Loop){Details.Time=Details.LastTime;}else{Details.Playing=false;Details.InClip=false;Details.InLoop=false;}}}}"+ER+"\";"+E);
					// Closes the Playing test and the TUpdate function.
					Functions.Append("B+=\""+"}}"+ER+"\";"+E);
				}
			}
			if(HasImageGrid){
				for(Int32 SceneIndex=0;SceneIndex<MySceneHolder.SceneCount;SceneIndex++){
					MyScene=MySceneHolder[SceneIndex];
					for(Int32 LayerIndex=MyScene.LayerCount-1;LayerIndex>=0;LayerIndex--){
						for(Int32 ItemIndex=MyScene[LayerIndex].Count-1;ItemIndex>=0;ItemIndex--){
							MySprite=MyScene[LayerIndex][ItemIndex];
							if(MySprite.Count>0&&!String.IsNullOrEmpty(MySprite.ItemName)&&MySceneHolder.Library.Contains(MySprite.ItemName)){
								MyItem=MySceneHolder.Library[MySprite.ItemName];
								if(MyItem!=null&&MyItem.Type==LibraryItemTypes.ImageGrid){
									MyImageGrid=(ImageGrid)MyItem;
									// Each grid gets a Details object with layout fields that
									// start at zero and two arrays of natural image sizes.
									Functions.Append("B+=\""+"var "+ParentId+"C"+SceneIndex+"L"+LayerIndex+"S"+ItemIndex+"Details=new function "+GetFunctionName("CreateIG")+"(){this.InnerWidth=0;this.InnerHeight=0;this.MaxWidth=0;this.MaxHeight=0;this.ImgWidths=new Array(");
									// Sizes are written as quoted strings. The JavaScript
									// comparisons and products below turn them into numbers. A
									// list entry that is not a BitmapItem writes "0".
									for(Int32 Index=0;Index<MyImageGrid.ImageList.Count;Index++){
										if(Index>0){Functions.Append(",");}
										MyItem=MySceneHolder.Library[MyImageGrid.ImageList[Index].Name];
										if(MyItem is BitmapItem){
											Functions.Append("\\\""+((HCImage)MyItem.Value).Width+"\\\"");
										}else{
											Functions.Append("\\\"0\\\"");
										}
									}
									// The heights array is built in the same order as the widths,
									// so index i in both arrays refers to the same image.
									Functions.Append(");"+"this.ImgHeights=new Array(");
									for(Int32 Index=0;Index<MyImageGrid.ImageList.Count;Index++){
										if(Index>0){Functions.Append(",");}
										MyItem=MySceneHolder.Library[MyImageGrid.ImageList[Index].Name];
										if(MyItem is BitmapItem){
											Functions.Append("\\\""+((HCImage)MyItem.Value).Height+"\\\"");
										}else{
											Functions.Append("\\\"0\\\"");
										}
									}
									Functions.Append(");};"+ER+"\";"+E);
									Key=MySprite.ItemName;
									// As with timelines, only the first grid found for each
									// library item name is stored.
									if(!ImageGridItems.ContainsKey(Key)){ImageGridItems.Add(Key,MyImageGrid);}
								}
							}
						}
					}
				}
				// Writes one IGUpdate function per grid library item. It lays out every cell again
				// on each call.
				foreach(KeyValuePair<String,ImageGrid> Item in ImageGridItems){
					MyImageGrid=Item.Value;
					Functions.Append("B+=\""+"function "+GetFunctionName("IGUpdate"+Item.Key)+"(Id,Span){"+ER+"\";"+E);
					// The grid element is found as window[Id] and its state as
					// window[Id+"Details"]. Both lookups need globals or named elements with those
					// exact names.
					Functions.Append("B+=\""+"var Div=window[Id];"+ER+"\";"+E);
					Functions.Append("B+=\""+"var Details=window[Id+\\\"Details\\\"];"+ER+"\";"+E);
					// ImgH starts at the first cell, the first child of the grid's first child.
					// The loop moves it forward one sibling per image, so there must be at least
					// as many cells as images.
					Functions.Append("B+=\""+"var ImgP=Div.firstChild,ImgH=Div.firstChild.firstChild,Img;"+ER+"\";"+E);
					// Padding and every size below are multiplied by the PScale variable. The
					// designer values are baked into the text as numbers.
					Functions.Append("B+=\""+"var PosX="+MyImageGrid.Padding+"*"+GetVariableName("PScale")+",PosY="+MyImageGrid.Padding+"*"+GetVariableName("PScale")+",ScaleX=1,ScaleY=1;"+ER+"\";"+E);
					// The inner size is measured again on every update, so the wrapping follows
					// the current client size.
					Functions.Append("B+=\""+"Details.InnerWidth=Div.clientWidth;"+ER+"\";"+E);
					Functions.Append("B+=\""+"Details.InnerHeight=Div.clientHeight;"+ER+"\";"+E);
					Functions.Append("B+=\""+"Details.MaxWidth=0;Details.MaxHeight=0;"+ER+"\";"+E);
					// One loop pass per image: choose a scale, place the cell, place the image in
					// it, then move on.
					Functions.Append("B+=\""+"for(var i=0;i<Details.ImgWidths.length;i++){"+ER+"\";"+E);
					
					switch(MyImageGrid.ImageScale){
						// Center only shrinks an image. Each axis scale is capped at 1 and the
						// smaller one is used for both. Example: a 200x100 image in a 100x100 cell
						// gives 0.5 and 1, so both become 0.5 (100x50).
						case ImageViewScale.Center:Functions.Append("B+=\""+"if(Details.ImgWidths[i]>"+MyImageGrid.ImageWidth+"*"+GetVariableName("PScale")+"){ScaleX=("+MyImageGrid.ImageWidth+"*"+GetVariableName("PScale")+")/Details.ImgWidths[i];}else{ScaleX=1;}"+ER+"\";"+E);
						Functions.Append("B+=\""+"if(Details.ImgHeights[i]>"+MyImageGrid.ImageHeight+"*"+GetVariableName("PScale")+"){ScaleY=("+MyImageGrid.ImageHeight+"*"+GetVariableName("PScale")+")/Details.ImgHeights[i];}else{ScaleY=1;}"+ER+"\";"+E);
						Functions.Append("B+=\""+"if(ScaleX<ScaleY){ScaleY=ScaleX;}else{ScaleX=ScaleY;}"+ER+"\";"+E);
						break;
						// Fit always scales to the cell using the smaller ratio, so the image
						// grows or shrinks with its aspect kept and fits inside the cell.
						case ImageViewScale.Fit:Functions.Append("B+=\""+"ScaleX=("+MyImageGrid.ImageWidth+"*"+GetVariableName("PScale")+")/Details.ImgWidths[i];"+ER+"\";"+E);
						Functions.Append("B+=\""+"ScaleY=("+MyImageGrid.ImageHeight+"*"+GetVariableName("PScale")+")/Details.ImgHeights[i];"+ER+"\";"+E);
						Functions.Append("B+=\""+"if(ScaleX<ScaleY){ScaleY=ScaleX;}else{ScaleX=ScaleY;}"+ER+"\";"+E);
						break;
						// Fill uses the larger ratio, so the image covers the whole cell and
						// overflows on one axis. Example: 200x100 in 100x100 gives 1 for both, so
						// it draws at 200x100.
						case ImageViewScale.Fill:Functions.Append("B+=\""+"ScaleX=("+MyImageGrid.ImageWidth+"*"+GetVariableName("PScale")+")/Details.ImgWidths[i];"+ER+"\";"+E);
						Functions.Append("B+=\""+"ScaleY=("+MyImageGrid.ImageHeight+"*"+GetVariableName("PScale")+")/Details.ImgHeights[i];"+ER+"\";"+E);
						Functions.Append("B+=\""+"if(ScaleX>ScaleY){ScaleY=ScaleX;}else{ScaleX=ScaleY;}"+ER+"\";"+E);
						break;
						// Any other scale mode stretches each axis on its own to the cell size,
						// without keeping the aspect ratio.
						default:Functions.Append("B+=\""+"ScaleX=("+MyImageGrid.ImageWidth+"*"+GetVariableName("PScale")+")/Details.ImgWidths[i];"+ER+"\";"+E);
						Functions.Append("B+=\""+"ScaleY=("+MyImageGrid.ImageHeight+"*"+GetVariableName("PScale")+")/Details.ImgHeights[i];"+ER+"\";"+E);
						break;
					}
					// The cell is placed at the running position and given the fixed image width
					// and height.
					Functions.Append("B+=\""+"ImgH.style.left=PosX+"+GetVariableName("PX")+";"+ER+"\";"+E);
					Functions.Append("B+=\""+"ImgH.style.top=PosY+"+GetVariableName("PX")+";"+ER+"\";"+E);
					Functions.Append("B+=\""+"ImgH.style.width=("+MyImageGrid.ImageWidth+"*"+GetVariableName("PScale")+")+"+GetVariableName("PX")+";"+ER+"\";"+E);
					Functions.Append("B+=\""+"ImgH.style.height=("+MyImageGrid.ImageHeight+"*"+GetVariableName("PScale")+")+"+GetVariableName("PX")+";"+ER+"\";"+E);
					// MaxWidth and MaxHeight keep the furthest cell edge plus padding seen so far.
					// They were reset to 0 before the loop.
					Functions.Append("B+=\""+"if(Details.MaxWidth<PosX+("+(MyImageGrid.ImageWidth+MyImageGrid.Padding)+"*"+GetVariableName("PScale")+")){Details.MaxWidth=PosX+("+(MyImageGrid.ImageWidth+MyImageGrid.Padding)+"*"+GetVariableName("PScale")+");}"+ER+"\";"+E);
					Functions.Append("B+=\""+"if(Details.MaxHeight<PosY+("+(MyImageGrid.ImageHeight+MyImageGrid.Padding)+"*"+GetVariableName("PScale")+")){Details.MaxHeight=PosY+("+(MyImageGrid.ImageHeight+MyImageGrid.Padding)+"*"+GetVariableName("PScale")+");}"+ER+"\";"+E);
					Functions.Append("B+=\""+"Img=ImgH.firstChild;"+ER+"\";"+E);
					// The image is centred in its cell. Example: cell width 100, natural width 200
					// at scale 0.4 gives width 80 and left offset (100-80)/2 = 10.
					Functions.Append("B+=\""+"Img.style.left=((("+MyImageGrid.ImageWidth+"*"+GetVariableName("PScale")+")-(Details.ImgWidths[i]*ScaleX))/2)+"+GetVariableName("PX")+";"+ER+"\";"+E);
					Functions.Append("B+=\""+"Img.style.top=((("+MyImageGrid.ImageHeight+"*"+GetVariableName("PScale")+")-(Details.ImgHeights[i]*ScaleY))/2)+"+GetVariableName("PX")+";"+ER+"\";"+E);
					Functions.Append("B+=\""+"Img.style.width=(Details.ImgWidths[i]*ScaleX)+"+GetVariableName("PX")+";"+ER+"\";"+E);
					Functions.Append("B+=\""+"Img.style.height=(Details.ImgHeights[i]*ScaleY)+"+GetVariableName("PX")+";"+ER+"\";"+E);
					// Both horizontal modes fill rows and wrap to a new row once the next cell
					// plus padding would pass InnerWidth. Example with PScale 1, width 100,
					// padding 10, spacing 5 and inner width 300: cells go at x=10 and x=115, then
					// 220+110=330 passes 300, so the next cell wraps to x=10 on the next row.
					if(MyImageGrid.ArrangeType==GridArrangeTypes.Horizontal||MyImageGrid.ArrangeType==GridArrangeTypes.HorizontalScroll){
						Functions.Append("B+=\""+"PosX+="+(MyImageGrid.ImageWidth+MyImageGrid.ImageSpacing)+"*"+GetVariableName("PScale")+";"+ER+"\";"+E);
						Functions.Append("B+=\""+"if(PosX+("+(MyImageGrid.ImageWidth+MyImageGrid.Padding)+"*"+GetVariableName("PScale")+")>Details.InnerWidth){PosX="+MyImageGrid.Padding+"*"+GetVariableName("PScale")+";PosY+="+(MyImageGrid.ImageHeight+MyImageGrid.ImageSpacing)+"*"+GetVariableName("PScale")+";}"+ER+"\";"+E);
					}else{
						// All other arrangements fill columns and wrap to the next column by the
						// same rule, using heights and InnerHeight.
						Functions.Append("B+=\""+"PosY+="+(MyImageGrid.ImageHeight+MyImageGrid.ImageSpacing)+"*"+GetVariableName("PScale")+";"+ER+"\";"+E);
						Functions.Append("B+=\""+"if(PosY+("+(MyImageGrid.ImageHeight+MyImageGrid.Padding)+"*"+GetVariableName("PScale")+")>Details.InnerHeight){PosY="+MyImageGrid.Padding+"*"+GetVariableName("PScale")+";PosX+="+(MyImageGrid.ImageWidth+MyImageGrid.ImageSpacing)+"*"+GetVariableName("PScale")+";}"+ER+"\";"+E);
					}
					// Redeclaring with var is legal in JavaScript and just moves ImgH to the next
					// cell.
					Functions.Append("B+=\""+"var ImgH=ImgH.nextSibling;"+ER+"\";"+E);
					// The first brace closes the image loop and the second closes IGUpdate.
					Functions.Append("B+=\""+"}"+ER+"\";"+E);
					Functions.Append("B+=\""+"}"+ER+"\";"+E);
				}
			}
			if(HasImageSequence){
				for(Int32 SceneIndex=0;SceneIndex<MySceneHolder.SceneCount;SceneIndex++){
					MyScene=MySceneHolder[SceneIndex];
					for(Int32 LayerIndex=MyScene.LayerCount-1;LayerIndex>=0;LayerIndex--){
						for(Int32 ItemIndex=MyScene[LayerIndex].Count-1;ItemIndex>=0;ItemIndex--){
							MySprite=MyScene[LayerIndex][ItemIndex];
							if(MySprite.Count>0&&!String.IsNullOrEmpty(MySprite.ItemName)&&MySceneHolder.Library.Contains(MySprite.ItemName)){
								MyItem=MySceneHolder.Library[MySprite.ItemName];
								if(MyItem!=null&&MyItem.Type==LibraryItemTypes.ImageSequence){
									MyImageSequence=(ImageSequence)MyItem;
									// Each sequence gets a Details object. ISpeed and IPlaying
									// hold the same starting values as Speed and Playing. Img is
									// -1 until the first frame is set, and StateTime counts
									// progress toward the next frame.
									Functions.Append("B+=\""+"var "+ParentId+"C"+SceneIndex+"L"+LayerIndex+"S"+ItemIndex+"Details=new function "+GetFunctionName("CreateIS")+"(){this.StateTime=0;this.ISpeed="+MyImageSequence.Speed+";this.Speed="+MyImageSequence.Speed+";this.IPlaying="+Tools.StringToLower(MyImageSequence.AutoPlay.ToString())+";this.Playing="+Tools.StringToLower(MyImageSequence.AutoPlay.ToString())+";this.Img=-1;this.Loop="+Tools.StringToLower(MyImageSequence.Loop.ToString())+";this.Imgs=new Array(");
									for(Int32 Index=0;Index<MyImageSequence.ImageList.Count;Index++){
										if(Index>0){Functions.Append(",");}
										// Embeddable images are written as a variable name,
										// without quotes. Others are written as a quoted file name
										// from GetImageFilename.
										if(CanEmbedImage(MySceneHolder,MyImageSequence.ImageList[Index].Name)){
											Functions.Append(GetBase64VariableName(MyImageSequence.ImageList[Index].Name));
										}else{
											Functions.Append("\\\""
											                 +GetImageFilename(MyImageSequence.ImageList[Index].Name,FindExport(MySceneHolder,MyImageSequence.ImageList[Index].Name))+"\\\"");
										}
									}
									// ImgNames keeps the library names in the same order as Imgs.
									Functions.Append(");this.ImgNames=new Array(");
									for(Int32 Index=0;Index<MyImageSequence.ImageList.Count;Index++){
										if(Index>0){Functions.Append(",");}
										Functions.Append("\\\""+MyImageSequence.ImageList[Index].Name+"\\\"");
									}
									// ImgUrls has one false per image. ISSetImg prefixes MF to an
									// entry that is not a data: URI while its flag is false.
									Functions.Append(");this.ImgUrls=new Array(");
									for(Int32 Index=0;Index<MyImageSequence.ImageList.Count;Index++){
										if(Index>0){Functions.Append(",");}
										Functions.Append("false");
									}
									Functions.Append(");};"+ER+"\";"+E);
									Key=MySprite.ItemName;
									if(!ImageSequenceItems.ContainsKey(Key)){ImageSequenceItems.Add(Key,MyImageSequence);}
								}
							}
						}
					}
				}
				// RepeatItem is shared with nested timeline calls, so the three shared sequence
				// helpers are written once per export even when sequences appear at several
				// nesting levels.
				if(!RepeatItem.ContainsKey("ImageSequence")){
					RepeatItem.Add("ImageSequence",true);
					// Runs when a frame has loaded: it resets StateTime, records the natural size,
					// and inserts the new image in front of the one shown now.
					Functions.Append("B+=\""+"function "+GetFunctionName("ISImgLoaded")+"(Details,Inner,NewImg,Img,Id){"+ER+"\";"+E);
					Functions.Append("B+=\""+"Details.StateTime=0;"+ER+"\";"+E);
					Functions.Append("B+=\""+"Details.ImgWidth=NewImg.width;"+ER+"\";"+E);
					Functions.Append("B+=\""+"Details.ImgHeight=NewImg.height;"+ER+"\";"+E);
					Functions.Append("B+=\""+"NewImg.className=\\\"ViewImg\\\";"+ER+"\";"+E);
					Functions.Append("B+=\""+"Inner.insertBefore(NewImg,Img);"+ER+"\";"+E);
					Functions.Append("B+=\""+"}"+ER+"\";"+E);
					
					// Starts loading frame Index for the sequence with this Id. The old image
					// stays visible until the new one loads.
					Functions.Append("B+=\""+"function "+GetFunctionName("ISSetImg")+"(Id,Div,Index){"+ER+"\";"+E);
					Functions.Append("B+=\""+"var Details=window[Id+\\\"Details\\\"];"+ER+"\";"+E);
					Functions.Append("B+=\""+"var Inner=Div.firstChild;"+ER+"\";"+E);
					Functions.Append("B+=\""+"var Img=Inner.firstChild;"+ER+"\";"+E);
					Functions.Append("B+=\""+"var Png=Details.Imgs[Index];"+ER+"\";"+E);
					Functions.Append("B+=\""+"if(Png.indexOf(\\\"data:\\\")!=0&&!Details.ImgUrls[Index]){Png=MF+Png;}"+ER+"\";"+E);
					// Moves StateTime one unit back toward zero after a step. Example: 1.2 becomes
					// 0.2 and -1.1 becomes -0.1. ISImgLoaded then sets it to 0 once the frame has
					// loaded.
					Functions.Append("B+=\""+"if(Details.StateTime>0){Details.StateTime--;}else{Details.StateTime++;}"+ER+"\";"+E);
					Functions.Append("B+=\""+"Details.Img=Index;"+ER+"\";"+E);
					Functions.Append("B+=\""+"var NewImg=new Image();"+ER+"\";"+E);
					// The onload handler is attached before src is set, so an image that loads at
					// once still reaches ISImgLoaded.
					Functions.Append("B+=\""+"NewImg.onload=function(){"+GetFunctionName("ISImgLoaded")+"(Details,Inner,NewImg,Img,Id);};"+ER+"\";"+E);
					Functions.Append("B+=\""+"NewImg.src=Png;"+ER+"\";"+E);
					Functions.Append("B+=\""+"}"+ER+"\";"+E);
					
					// Advances a sequence by Span. Nothing happens while it is paused or has no
					// images.
					Functions.Append("B+=\""+"function "+GetFunctionName("ISUpdateState")+"(Id,Div,Details,Span){"+ER+"\";"+E);
					Functions.Append("B+=\""+"if(Details.Playing&&Details.Imgs.length>0){"+ER+"\";"+E);
					// Without Loop, a sequence stops accumulating time at the last frame when
					// running forward and at the first frame when running backward.
					Functions.Append("B+=\""+"if (Details.Loop || (Details.Speed*"+GetVariableName("Speed")+">0&&Details.Img < Details.Imgs.length-1)||(Details.Speed*"+GetVariableName("Speed")+"<0&&Details.Img >0)){"+ER+"\";"+E);
					Functions.Append("B+=\""+"Details.StateTime+=Span*Details.Speed*"+GetVariableName("Speed")+";"+ER+"\";"+E);
					// A step happens when StateTime reaches 1 going forward or -1 going backward,
					// and the index wraps around at either end. Example: Speed 2, global Speed 1,
					// Span 0.3 gives 0.6, then 1.2, so the next frame loads.
					Functions.Append("B+=\""+"if (Details.Speed*"+GetVariableName("Speed")+">0&&Details.StateTime >= 1){"+ER+"\";"+E);
					Functions.Append("B+=\""+"Details.Img++;"+ER+"\";"+E);
					Functions.Append("B+=\""+"if(Details.Img>=Details.Imgs.length){Details.Img=0;}"+ER+"\";"+E);
					Functions.Append("B+=\""+""+GetFunctionName("ISSetImg")+"(Id,Div,Details.Img);"+ER+"\";"+E);
					Functions.Append("B+=\""+"}else if (Details.Speed*"+GetVariableName("Speed")+"<0&&Details.StateTime <= -1){"+ER+"\";"+E);
					Functions.Append("B+=\""+"Details.Img--;"+ER+"\";"+E);
					Functions.Append("B+=\""+"if(Details.Img<0){Details.Img=Details.Imgs.length-1;}"+ER+"\";"+E);
					Functions.Append("B+=\""+""+GetFunctionName("ISSetImg")+"(Id,Div,Details.Img);"+ER+"\";"+E);
					// Closes the two if blocks, the outer if and the function.
					Functions.Append("B+=\""+"}}}}"+ER+"\";"+E);
				}
				// Writes one ISUpdate function per sequence library item, using that item's scale
				// mode.
				foreach(KeyValuePair<String,ImageSequence> Item in ImageSequenceItems){
					MyImageSequence=Item.Value;
					Functions.Append("B+=\""+"function "+GetFunctionName("ISUpdate"+Item.Key)+"(Id,Span){"+ER+"\";"+E);
					Functions.Append("B+=\""+"var Div=window[Id];"+ER+"\";"+E);
					Functions.Append("B+=\""+"var Details=window[Id+\\\"Details\\\"];"+ER+"\";"+E);
					// State advances first, so any newly inserted image is already the first child
					// when sizing runs below.
					Functions.Append("B+=\""+""+GetFunctionName("ISUpdateState")+"(Id,Div,Details,Span);"+ER+"\";"+E);
					Functions.Append("B+=\""+"var Inner=Div.firstChild;"+ER+"\";"+E);
					Functions.Append("B+=\""+"var Img=Inner.firstChild;"+ER+"\";"+E);
					Functions.Append("B+=\""+"var InnerWidth=Div.clientWidth;"+ER+"\";"+E);
					Functions.Append("B+=\""+"var InnerHeight=Div.clientHeight;"+ER+"\";"+E);
					// The inner holder is reset to the full client size of the element on every
					// update.
					Functions.Append("B+=\""+"Inner.style.left=\\\"0px\\\";"+ER+"\";"+E);
					Functions.Append("B+=\""+"Inner.style.top=\\\"0px\\\";"+ER+"\";"+E);
					Functions.Append("B+=\""+"Inner.style.width=InnerWidth+"+GetVariableName("PX")+";"+ER+"\";"+E);
					Functions.Append("B+=\""+"Inner.style.height=InnerHeight+"+GetVariableName("PX")+";"+ER+"\";"+E);
					// The helper name comes from the scale mode. Scale Fit calls SizeImgFit, with
					// the size recorded in Details when the current frame loaded.
					Functions.Append("B+=\""+""+GetFunctionName("SizeImg"+MyImageSequence.ImageScale)+"(Img,Details.ImgWidth,Details.ImgHeight,InnerWidth,InnerHeight);"+ER+"\";"+E);
					// When the shown image is not also the last child, a newer one was inserted in
					// front of it. The first child is made visible and the last child is removed.
					Functions.Append("B+=\""+"if(Img!=Inner.lastChild){Img.style.display="+GetVariableName("Visible")+";Inner.removeChild(Inner.lastChild);}"+ER+"\";"+E);
					Functions.Append("B+=\""+"}"+ER+"\";"+E);
					// Registers the SizeImg helper this item needs. The helpers are written once
					// at the end of this call.
					if(!CommonTemplates.ContainsKey("SizeImg"+MyImageSequence.ImageScale)){CommonTemplates.Add("SizeImg"+MyImageSequence.ImageScale,true);}
				}
			}
			if(HasImageViewer){
				// Collects the swipe directions in use. Unlike the checkbox groups, it is never
				// cleared between scenes.
				Dictionary<ImageViewTransitionDirection,Boolean> Directions=new Dictionary<ImageViewTransitionDirection, Boolean>();
				for(Int32 SceneIndex=0;SceneIndex<MySceneHolder.SceneCount;SceneIndex++){
					MyScene=MySceneHolder[SceneIndex];
					for(Int32 LayerIndex=MyScene.LayerCount-1;LayerIndex>=0;LayerIndex--){
						for(Int32 ItemIndex=MyScene[LayerIndex].Count-1;ItemIndex>=0;ItemIndex--){
							MySprite=MyScene[LayerIndex][ItemIndex];
							if(MySprite.Count>0&&!String.IsNullOrEmpty(MySprite.ItemName)&&MySceneHolder.Library.Contains(MySprite.ItemName)){
								MyItem=MySceneHolder.Library[MySprite.ItemName];
								if(MyItem!=null&&MyItem.Type==LibraryItemTypes.ImageViewer){
									MyImageViewer=(ImageViewer)MyItem;
									if(MyImageViewer.AllowSwipe){
										// A swipeable viewer with no direction of its own is
										// treated as RightToLeft.
										if(MyImageViewer.HasDirection){
											if(!Directions.ContainsKey(MyImageViewer.TransitionDirection)){
												Directions.Add(MyImageViewer.TransitionDirection,true);
											}
										}else{
											if(!Directions.ContainsKey(ImageViewTransitionDirection.RightToLeft))
											{Directions.Add(ImageViewTransitionDirection.RightToLeft,true);}
										}
									}
									// Each viewer starts in state "Loading" with Img -1 and
									// MoveNext true, and Playing taken from AutoPlay.
									Functions.Append("B+=\""+"var "+ParentId+"C"+SceneIndex+"L"+LayerIndex+"S"+ItemIndex+"Details=new function "+GetFunctionName("CreateIV")+"(){this.State=\\\"Loading\\\";this.StateTime=0;this.IPlaying="
									                 +Tools.StringToLower(MyImageViewer.AutoPlay.ToString())+";this.Playing="+Tools.StringToLower(MyImageViewer.AutoPlay.ToString())
									                 +";this.Img=-1;this.MoveNext=true;this.Loop="+Tools.StringToLower(MyImageViewer.Loop.ToString())+";this.Imgs=new Array(");
									// BodyId is overwritten for each sprite that uses this library
									// item, so it holds the id of the sprite walked most recently.
									// The OnChange dispatch below compares against it.
									MyImageViewer.BodyId=ParentId+"C"+SceneIndex+"L"+LayerIndex+"S"+ItemIndex;
									// The Imgs, ImgNames and ImgUrls arrays follow the same rules
									// as for image sequences.
									for(Int32 Index=0;Index<MyImageViewer.ImageList.Count;Index++){
										if(Index>0){Functions.Append(",");}
										if(CanEmbedImage(MySceneHolder,MyImageViewer.ImageList[Index].Name)){
											Functions.Append(GetBase64VariableName(MyImageViewer.ImageList[Index].Name));
										}else{
											Functions.Append("\\\""
											                 +GetImageFilename(MyImageViewer.ImageList[Index].Name,FindExport(MySceneHolder,MyImageViewer.ImageList[Index].Name))+"\\\"");
										}
									}
									Functions.Append(");this.ImgNames=new Array(");
									for(Int32 Index=0;Index<MyImageViewer.ImageList.Count;Index++){
										if(Index>0){Functions.Append(",");}
										Functions.Append("\\\""+MyImageViewer.ImageList[Index].Name+"\\\"");
									}
									Functions.Append(");this.ImgUrls=new Array(");
									for(Int32 Index=0;Index<MyImageViewer.ImageList.Count;Index++){
										if(Index>0){Functions.Append(",");}
										Functions.Append("false");
									}
									Functions.Append(");};"+ER+"\";"+E);
									Key=MySprite.ItemName;
									if(!ImageViewerItems.ContainsKey(Key)){ImageViewerItems.Add(Key,MyImageViewer);}
								}
							}
						}
					}
					// This test and everything down to the end of the viewer block sit inside the
					// scene loop. They run after each scene's walk, using the directions and
					// viewers gathered up to and including that scene.
					if(Directions.Count>0){
						// GrabX and GrabY hold the pointer position where a swipe began.
						// IVStartSwipe also copies that position into MoveX and MoveY.
						Functions.Append("B+=\""+"var "+GetVariableName("GrabX")+"=0,"+GetVariableName("GrabY")+"=0;"+ER+"\";"+E);
						Functions.Append("B+=\""+"function "+GetFunctionName("IVStartSwipe")+"(e){e="+GetFunctionName("GetEvent")+"(e);if(e!=null){"+GetVariableName("GrabX")+"=e.clientX;"+GetVariableName("GrabY")+"=e.clientY;MoveX="+GetVariableName("GrabX")+";MoveY="+GetVariableName("GrabY")+";}}"+ER+"\";"+E);
						// The touch version reads the first touch point.
						Functions.Append("B+=\""+"function "+GetFunctionName("IVStartSwipeT")+"(evnt){"+GetVariableName("GrabX")+"=evnt.touches[0].clientX;"+GetVariableName("GrabY")+"=evnt.touches[0].clientY;}"+ER+"\";"+E);
						// Minimum movement in pixels before a swipe counts. With a grab at x=300,
						// a touch at x=270 gives MX=-30, which passes -20.
						Int32 SwipeVariance=20;
						foreach(KeyValuePair<ImageViewTransitionDirection,Boolean> Pair in Directions){
							// The touch (T) and mouse (M) wrappers pass the offset from the grab
							// point to the core function, and only while GrabX is above 0. The
							// core sets GrabX to -1 once it fires, so one gesture changes the
							// image at most once.
							Functions.Append("B+=\""+"function "+GetFunctionName("IVEndSwipe"+Pair.Key+"T")+"(Id,evnt){if("+GetVariableName("GrabX")+">0){return "+GetFunctionName("IVEndSwipe"+Pair.Key)+"(Id,evnt.touches[0].clientX-"+GetVariableName("GrabX")+",evnt.touches[0].clientY-"+GetVariableName("GrabY")+");}else{return false;}}"+ER+"\";"+E);
							Functions.Append("B+=\""+"function "+GetFunctionName("IVEndSwipe"+Pair.Key+"M")+"(Id,e){e="+GetFunctionName("GetEvent")+"(e);if(e!=null&&"+GetVariableName("GrabX")+">0){return "+GetFunctionName("IVEndSwipe"+Pair.Key)+"(Id,e.clientX-"+GetVariableName("GrabX")+",e.clientY-"+GetVariableName("GrabY")+");}else{return false;}}"+ER+"\";"+E);
							// The core function returns true only when it started a change of
							// image. Every other path reaches the return false written at the end.
							Functions.Append("B+=\""+"function "+GetFunctionName("IVEndSwipe"+Pair.Key)+"(Id,MX,MY){"+ER+"\";"+E);
							switch(Pair.Key){
								case ImageViewTransitionDirection.RightToLeft:
									// RightToLeft: a leftward swipe goes to the next image and a
									// rightward one to the previous image, which also clears
									// MoveNext so transitions run in reverse. Either move needs
									// the viewer to be Waiting, and without Loop it needs a
									// neighbour on that side.
									Functions.Append("B+=\""+"if(MX<-"+SwipeVariance+"){"+GetVariableName("GrabX")+"=-1;var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&(Details.Loop||Details.Img<Details.Imgs.length-1)){Details.Img++;if(Details.Img>=Details.Imgs.length){Details.Img=0;}"+GetFunctionName("IVSetImg")+"(Id,"+GetFunctionName("GetElement")+"(Id),Details.Img,false);return true;}}"+ER+"\";"+E);
									Functions.Append("B+=\""+"if(MX>"+SwipeVariance+"){"+GetVariableName("GrabX")+"=-1;var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&(Details.Loop||Details.Img>0)){Details.Img--;if(Details.Img<0){Details.Img=Details.Imgs.length-1;}Details.MoveNext=false;"+GetFunctionName("IVSetImg")+"(Id,"+GetFunctionName("GetElement")+"(Id),Details.Img,false);return true;}}"+ER+"\";"+E);
								break;
								case ImageViewTransitionDirection.LeftToRight:
									// LeftToRight mirrors this: a rightward swipe goes to the next
									// image.
									Functions.Append("B+=\""+"if(MX>"+SwipeVariance+"){"+GetVariableName("GrabX")+"=-1;var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&(Details.Loop||Details.Img<Details.Imgs.length-1)){Details.Img++;if(Details.Img>=Details.Imgs.length){Details.Img=0;}"+GetFunctionName("IVSetImg")+"(Id,"+GetFunctionName("GetElement")+"(Id),Details.Img,false);return true;}}"+ER+"\";"+E);
									Functions.Append("B+=\""+"if(MX<-"+SwipeVariance+"){"+GetVariableName("GrabX")+"=-1;var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&(Details.Loop||Details.Img>0)){Details.Img--;if(Details.Img<0){Details.Img=Details.Imgs.length-1;}Details.MoveNext=false;"+GetFunctionName("IVSetImg")+"(Id,"+GetFunctionName("GetElement")+"(Id),Details.Img,false);return true;}}"+ER+"\";"+E);
								break;
								case ImageViewTransitionDirection.BottomToTop:
									// The vertical directions test MY the same way. An upward
									// swipe goes to the next image for BottomToTop and a downward
									// one for TopToBottom.
									Functions.Append("B+=\""+"if(MY<-"+SwipeVariance+"){"+GetVariableName("GrabX")+"=-1;var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&(Details.Loop||Details.Img<Details.Imgs.length-1)){Details.Img++;if(Details.Img>=Details.Imgs.length){Details.Img=0;}"+GetFunctionName("IVSetImg")+"(Id,"+GetFunctionName("GetElement")+"(Id),Details.Img,false);return true;}}"+ER+"\";"+E);
									Functions.Append("B+=\""+"if(MY>"+SwipeVariance+"){"+GetVariableName("GrabX")+"=-1;var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&(Details.Loop||Details.Img>0)){Details.Img--;if(Details.Img<0){Details.Img=Details.Imgs.length-1;}Details.MoveNext=false;"+GetFunctionName("IVSetImg")+"(Id,"+GetFunctionName("GetElement")+"(Id),Details.Img,false);return true;}}"+ER+"\";"+E);
								break;
								case ImageViewTransitionDirection.TopToBottom:
									Functions.Append("B+=\""+"if(MY>"+SwipeVariance+"){"+GetVariableName("GrabX")+"=-1;var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&(Details.Loop||Details.Img<Details.Imgs.length-1)){Details.Img++;if(Details.Img>=Details.Imgs.length){Details.Img=0;}"+GetFunctionName("IVSetImg")+"(Id,"+GetFunctionName("GetElement")+"(Id),Details.Img,false);return true;}}"+ER+"\";"+E);
									Functions.Append("B+=\""+"if(MY<-"+SwipeVariance+"){"+GetVariableName("GrabX")+"=-1;var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&(Details.Loop||Details.Img>0)){Details.Img--;if(Details.Img<0){Details.Img=Details.Imgs.length-1;}Details.MoveNext=false;"+GetFunctionName("IVSetImg")+"(Id,"+GetFunctionName("GetElement")+"(Id),Details.Img,false);return true;}}"+ER+"\";"+E);
								break;
							}
							Functions.Append("B+=\""+"return false;}"+ER+"\";"+E);
						}
					}
					// Runs when a new image has loaded. The first image goes straight to Waiting
					// and every later one enters Transition. The image starts at zero size, and
					// the update function sizes it on its next pass.
					Functions.Append("B+=\""+"function "+GetFunctionName("IVImgLoaded")+"(Details,NewImg,Img,Id,Png,First){"+ER+"\";"+E);
					Functions.Append("B+=\""+"if(First){Details.State=\\\"Waiting\\\";}else{Details.State=\\\"Transition\\\";}"+ER+"\";"+E);
					Functions.Append("B+=\""+"Details.StateTime=0;"+ER+"\";"+E);
					// The loaded size becomes the B size, for the incoming image.
					Functions.Append("B+=\""+"Details.ImgBWidth=NewImg.width;"+ER+"\";"+E);
					Functions.Append("B+=\""+"Details.ImgBHeight=NewImg.height;"+ER+"\";"+E);
					Functions.Append("B+=\""+"Img.src=Png;"+ER+"\";"+E);
					Functions.Append("B+=\""+"Img.style.width=\\\"0px\\\";"+ER+"\";"+E);
					Functions.Append("B+=\""+"Img.style.height=\\\"0px\\\";"+ER+"\";"+E);
					Functions.Append("B+=\""+"Img.style.display="+GetVariableName("Visible")+";"+ER+"\";"+E);
					Functions.Append("B+=\""+"if(!First){"+ER+"\";"+E);
					// On a change of image, Index (one-based, so image 0 gives 1) and the library
					// name Image are in scope for the OnChange code inserted below.
					Functions.Append("B+=\""+"var Index=Details.Img+1,Image=Details.ImgNames[Details.Img];"+ER+"\";"+E);
					foreach(KeyValuePair<String,ImageViewer> Item in ImageViewerItems){
						MyImageViewer=Item.Value;
						if(!String.IsNullOrEmpty(MyImageViewer.OnChange)){
							// The OnChange code runs only when the id matches the BodyId recorded
							// for that viewer.
							Functions.Append("B+=\""+"if(Id==\\\""+MyImageViewer.BodyId+"\\\"){"+GetIndexImageButtonFunction(Item.Key+"_OnChange",MyImageViewer.OnChange,false)+"}"+ER+"\";"+E);
						}
					}
					Functions.Append("B+=\""+"}}"+ER+"\";"+E);
					// Starts a change of image by swapping the two inner holders and loading Index
					// into the one that will come in.
					Functions.Append("B+=\""+"function "+GetFunctionName("IVSetImg")+"(Id,Div,Index,First){"+ER+"\";"+E);
					Functions.Append("B+=\""+"var Details=window[Id+\\\"Details\\\"];"+ER+"\";"+E);
					// Moving the first holder to the end swaps the pair. The holder that was last,
					// showing the current image, becomes first (A), and the moved one becomes the
					// incoming holder (B).
					Functions.Append("B+=\""+"var InnerA=Div.firstChild;"+ER+"\";"+E);
					Functions.Append("B+=\""+"Div.removeChild(InnerA);"+ER+"\";"+E);
					Functions.Append("B+=\""+"Div.appendChild(InnerA);"+ER+"\";"+E);
					// The outgoing image was the B image before the swap, so its size moves to the
					// A fields.
					Functions.Append("B+=\""+"Details.ImgAWidth=Details.ImgBWidth;"+ER+"\";"+E);
					Functions.Append("B+=\""+"Details.ImgAHeight=Details.ImgBHeight;"+ER+"\";"+E);
					Functions.Append("B+=\""+"var Img=InnerA.firstChild;"+ER+"\";"+E);
					// The incoming image stays hidden until IVImgLoaded sets its source and shows
					// it.
					Functions.Append("B+=\""+"Img.style.display="+GetVariableName("Hidden")+";"+ER+"\";"+E);
					Functions.Append("B+=\""+"var Png=Details.Imgs[Index];"+ER+"\";"+E);
					// Same path rule as sequences: MF is prefixed to entries that are not data:
					// URIs when their ImgUrls flag is false.
					Functions.Append("B+=\""+"if(Png.indexOf(\\\"data:\\\")!=0&&!Details.ImgUrls[Index]){Png=MF+Png;}"+ER+"\";"+E);
					// While Loading, IVUpdateState has no case for the state, so time does nothing
					// until the image has loaded.
					Functions.Append("B+=\""+"Details.State=\\\"Loading\\\";"+ER+"\";"+E);
					Functions.Append("B+=\""+"Details.StateTime=0;"+ER+"\";"+E);
					Functions.Append("B+=\""+"Details.Img=Index;"+ER+"\";"+E);
					Functions.Append("B+=\""+"var NewImg=new Image();"+ER+"\";"+E);
					Functions.Append("B+=\""+"NewImg.onload=function(){"+GetFunctionName("IVImgLoaded")+"(Details,NewImg,Img,Id,Png,First);};"+ER+"\";"+E);
					Functions.Append("B+=\""+"NewImg.src=Png;"+ER+"\";"+E);
					Functions.Append("B+=\""+"}"+ER+"\";"+E);
					// Runs the viewer's state machine. WaitLength and TransitionLength come from
					// each item's IVUpdate call and use the same units as Span.
					Functions.Append("B+=\""+"function "+GetFunctionName("IVUpdateState")+"(Id,Div,Details,Span,WaitLength,TransitionLength){"+ER+"\";"+E);
					// Time also runs during a Transition while paused, so a change started by a
					// swipe still finishes.
					Functions.Append("B+=\""+"if((Details.Playing||Details.State==\\\"Transition\\\")&&Details.Imgs.length>0){"+ER+"\";"+E);
					Functions.Append("B+=\""+"Details.StateTime+=Span;"+ER+"\";"+E);
					Functions.Append("B+=\""+"switch(Details.State){"+ER+"\";"+E);
					Functions.Append("B+=\""+"case \\\"Waiting\\\":"+ER+"\";"+E);
					// In Waiting, after WaitLength the next image is loaded, wrapping to 0 only
					// when Loop is set. Without Loop the last image stays.
					Functions.Append("B+=\""+"if (Details.Loop || Details.Img < Details.Imgs.length-1){"+ER+"\";"+E);
					Functions.Append("B+=\""+"if (Details.StateTime > WaitLength){"+ER+"\";"+E);
					Functions.Append("B+=\""+"Details.Img++;"+ER+"\";"+E);
					Functions.Append("B+=\""+"if(Details.Img>=Details.Imgs.length){Details.Img=0;}"+ER+"\";"+E);
					Functions.Append("B+=\""+""+GetFunctionName("IVSetImg")+"(Id,Div,Details.Img,false);"+ER+"\";"+E);
					Functions.Append("B+=\""+"}}break;case \\\"Transition\\\":"+ER+"\";"+E);
					// At the end of a Transition the viewer returns to Waiting, MoveNext is set
					// back to true, and the outgoing image in the first holder is hidden.
					Functions.Append("B+=\""+"if (Details.StateTime > TransitionLength){"+ER+"\";"+E);
					Functions.Append("B+=\""+"Details.StateTime=0;"+ER+"\";"+E);
					Functions.Append("B+=\""+"Details.State=\\\"Waiting\\\";"+ER+"\";"+E);
					Functions.Append("B+=\""+"Details.MoveNext=true;"+ER+"\";"+E);
					Functions.Append("B+=\""+"Div.firstChild.firstChild.style.display="+GetVariableName("Hidden")+";"+ER+"\";"+E);
					Functions.Append("B+=\""+"}break;}"+ER+"\";"+E);
					Functions.Append("B+=\""+"}"+ER+"\";"+E);
					Functions.Append("B+=\""+"}"+ER+"\";"+E);
					foreach(KeyValuePair<String,ImageViewer> Item in ImageViewerItems){
						MyImageViewer=Item.Value;
						// Writes one IVUpdate function per viewer library item, with that item's
						// timings, padding, transition and scale baked in.
						Functions.Append("B+=\""+"function "+GetFunctionName("IVUpdate"+Item.Key)+"(Id,Span){"+ER+"\";"+E);
						Functions.Append("B+=\""+"var Div=window[Id];"+ER+"\";"+E);
						Functions.Append("B+=\""+"var Details=window[Id+\\\"Details\\\"];"+ER+"\";"+E);
						Functions.Append("B+=\""+""+GetFunctionName("IVUpdateState")+"(Id,Div,Details,Span,"+MyImageViewer.WaitLength+","+MyImageViewer.TransitionLength+");"+ER+"\";"+E);
						Functions.Append("B+=\""+"var InnerA=Div.firstChild;"+ER+"\";"+E);
						Functions.Append("B+=\""+"var InnerB=Div.lastChild;"+ER+"\";"+E);
						Functions.Append("B+=\""+"var ImgA=InnerA.firstChild;"+ER+"\";"+E);
						Functions.Append("B+=\""+"var ImgB=InnerB.firstChild;"+ER+"\";"+E);
						// The usable area is the client size less padding on both sides. Example:
						// clientWidth 320 and padding 10 give 300.
						Functions.Append("B+=\""+"var InnerWidth=Div.clientWidth-"+(MyImageViewer.Padding*2)+";"+ER+"\";"+E);
						Functions.Append("B+=\""+"var InnerHeight=Div.clientHeight-"+(MyImageViewer.Padding*2)+";"+ER+"\";"+E);
						
						if(MyImageViewer.ImageTransition!=ImageViewTransition.None){
							// Tran runs from 0 to 1 across TransitionLength. Example: StateTime
							// 250 with TransitionLength 500 gives 0.5.
							Functions.Append("B+=\""+("var Tran=Details.StateTime/"+MyImageViewer.TransitionLength+";")+ER+"\";"+E);
							// Strength 100 uses the easing function alone. A strength between 0
							// and 100 blends linear and eased, so 40 gives about 0.6*Tran +
							// 0.4*ease(Tran). Linear easing or a strength of 0 or less leaves Tran
							// unchanged.
							if(MyImageViewer.EasingType!=EasingTypes.EaseLinear&&MyImageViewer.EasingStrength==100){
								Functions.Append("B+=\""+("Tran="+GetFunctionName(MyImageViewer.EasingType.ToString())+"(Tran);")+ER+"\";"+E);
							}else if(MyImageViewer.EasingType!=EasingTypes.EaseLinear&&MyImageViewer.EasingStrength>0){
								Functions.Append("B+=\""+("Tran=("+(1-0.01*MyImageViewer.EasingStrength)+"*Tran)+("+(0.01*MyImageViewer.EasingStrength)+"*"+GetFunctionName(MyImageViewer.EasingType.ToString())+"(Tran));")+ER+"\";"+E);
							}
							
							// The Transition branch animates the two holders. The else branch
							// written further down holds the resting layout.
							Functions.Append("B+=\""+("if(Details.State==\\\"Transition\\\"){")+ER+"\";"+E);
							switch(MyImageViewer.ImageTransition){
								// Fade keeps both holders at full size and cross-fades the images,
								// with A from opacity 1 to 0 and B from 0 to 1.
								case ImageViewTransition.Fade:
									Functions.Append("B+=\""+("InnerA.style.left=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.top=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.width=InnerWidth+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.height=InnerHeight+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.left=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.top=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.width=InnerWidth+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.height=InnerHeight+"+GetVariableName("PX")+";")+ER+"\";"+E);
									// This if/else is written without the B+= wrapper, so the
									// outer script tests IE while building B. Only one of the two
									// opacity variants ends up in the generated function.
									Functions.Append("if(IE>-1&&IE<9){"+E);
									Functions.Append("B+=\""+("ImgA.style.cssText="+GetFunctionName("AddFilter")+"(\\\"display:block;\\\",\\\"Alpha(opacity=\\\"+((1-Tran)*100)+\\\")\\\")"+";"+ER)+"\";"+E);
									Functions.Append("B+=\""+("ImgB.style.cssText="+GetFunctionName("AddFilter")+"(\\\"display:block;\\\",\\\"Alpha(opacity=\\\"+(Tran*100)+\\\")\\\")"+";"+ER)+"\";"+E);
									Functions.Append("}else{"+E);
									Functions.Append("B+=\""+("ImgA.style.opacity=1-Tran;")+ER+"\";"+E);
									Functions.Append("B+=\""+("ImgB.style.opacity=Tran;")+ER+"\";"+E);
									Functions.Append("}"+E);
									break;
								// SlideOver keeps A still and slides B in over it. Example for
								// LeftToRight with clientWidth 320, padding 10 and Tran 0.5: B's
								// left is 10-320+160 = -150. When MoveNext is false, B comes in
								// from the other side.
								case ImageViewTransition.SlideOver:
									Functions.Append("B+=\""+("InnerA.style.left=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.top=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.width=InnerWidth+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.height=InnerHeight+"+GetVariableName("PX")+";")+ER+"\";"+E);
									switch(MyImageViewer.TransitionDirection){
										case ImageViewTransitionDirection.LeftToRight:Functions.Append("B+=\""+("if(Details.MoveNext){InnerB.style.left=("+(MyImageViewer.Padding)+"-Div.clientWidth+(Tran*Div.clientWidth))+"+GetVariableName("PX")+";}else{InnerB.style.left=("+(MyImageViewer.Padding)+"+Div.clientWidth-(Tran*Div.clientWidth))+"+GetVariableName("PX")+";}")+ER+"\";"+E);Functions.Append("B+=\""+("InnerB.style.top=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);break;
										case ImageViewTransitionDirection.RightToLeft:Functions.Append("B+=\""+("if(Details.MoveNext){InnerB.style.left=("+(MyImageViewer.Padding)+"+Div.clientWidth-(Tran*Div.clientWidth))+"+GetVariableName("PX")+";}else{InnerB.style.left=("+(MyImageViewer.Padding)+"-Div.clientWidth+(Tran*Div.clientWidth))+"+GetVariableName("PX")+";}")+ER+"\";"+E);Functions.Append("B+=\""+("InnerB.style.top=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);break;
										case ImageViewTransitionDirection.TopToBottom:Functions.Append("B+=\""+("InnerB.style.left=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);Functions.Append("B+=\""+("if(Details.MoveNext){InnerB.style.top=("+(MyImageViewer.Padding)+"-Div.clientHeight+(Tran*Div.clientHeight))+"+GetVariableName("PX")+";}else{InnerB.style.top=("+(MyImageViewer.Padding)+"+Div.clientHeight-(Tran*Div.clientHeight))+"+GetVariableName("PX")+";}")+ER+"\";"+E);break;
										case ImageViewTransitionDirection.BottomToTop:Functions.Append("B+=\""+("InnerB.style.left=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);Functions.Append("B+=\""+("if(Details.MoveNext){InnerB.style.top=("+(MyImageViewer.Padding)+"+Div.clientHeight-(Tran*Div.clientHeight))+"+GetVariableName("PX")+";}else{InnerB.style.top=("+(MyImageViewer.Padding)+"-Div.clientHeight+(Tran*Div.clientHeight))+"+GetVariableName("PX")+";}")+ER+"\";"+E);break;
									}
									Functions.Append("B+=\""+("InnerB.style.width=InnerWidth+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.height=InnerHeight+"+GetVariableName("PX")+";")+ER+"\";"+E);
									break;
								// Slide moves A out by Tran times the client size and brings B in
								// from the opposite side at the same rate, so the two holders stay
								// edge to edge. Clearing MoveNext reverses both.
								case ImageViewTransition.Slide:
									switch(MyImageViewer.TransitionDirection){
										case ImageViewTransitionDirection.LeftToRight:Functions.Append("B+=\""+("if(Details.MoveNext){InnerA.style.left=("+(MyImageViewer.Padding)+"+(Tran*Div.clientWidth))+"+GetVariableName("PX")+";}else{InnerA.style.left=("+(MyImageViewer.Padding)+"-(Tran*Div.clientWidth))+"+GetVariableName("PX")+";}")+ER+"\";"+E);Functions.Append("B+=\""+("InnerA.style.top=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);break;
										case ImageViewTransitionDirection.RightToLeft:Functions.Append("B+=\""+("if(Details.MoveNext){InnerA.style.left=("+(MyImageViewer.Padding)+"-(Tran*Div.clientWidth))+"+GetVariableName("PX")+";}else{InnerA.style.left=("+(MyImageViewer.Padding)+"+(Tran*Div.clientWidth))+"+GetVariableName("PX")+";}")+ER+"\";"+E);Functions.Append("B+=\""+("InnerA.style.top=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);break;
										case ImageViewTransitionDirection.TopToBottom:Functions.Append("B+=\""+("InnerA.style.left=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);Functions.Append("B+=\""+("if(Details.MoveNext){InnerA.style.top=("+(MyImageViewer.Padding)+"+(Tran*Div.clientHeight))+"+GetVariableName("PX")+";}else{InnerA.style.top=("+(MyImageViewer.Padding)+"-(Tran*Div.clientHeight))+"+GetVariableName("PX")+";}")+ER+"\";"+E);break;
										case ImageViewTransitionDirection.BottomToTop:Functions.Append("B+=\""+("InnerA.style.left=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);Functions.Append("B+=\""+("if(Details.MoveNext){InnerA.style.top=("+(MyImageViewer.Padding)+"-(Tran*Div.clientHeight))+"+GetVariableName("PX")+";}else{InnerA.style.top=("+(MyImageViewer.Padding)+"+(Tran*Div.clientHeight))+"+GetVariableName("PX")+";}")+ER+"\";"+E);break;
									}
									Functions.Append("B+=\""+("InnerA.style.width=InnerWidth+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.height=InnerHeight+"+GetVariableName("PX")+";")+ER+"\";"+E);
									switch(MyImageViewer.TransitionDirection){
										case ImageViewTransitionDirection.LeftToRight:Functions.Append("B+=\""+("if(Details.MoveNext){InnerB.style.left=("+(MyImageViewer.Padding)+"-Div.clientWidth+(Tran*Div.clientWidth))+"+GetVariableName("PX")+";}else{InnerB.style.left=("+(MyImageViewer.Padding)+"+Div.clientWidth-(Tran*Div.clientWidth))+"+GetVariableName("PX")+";}")+ER+"\";"+E);Functions.Append("B+=\""+("InnerB.style.top=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);break;
										case ImageViewTransitionDirection.RightToLeft:Functions.Append("B+=\""+("if(Details.MoveNext){InnerB.style.left=("+(MyImageViewer.Padding)+"+Div.clientWidth-(Tran*Div.clientWidth))+"+GetVariableName("PX")+";}else{InnerB.style.left=("+(MyImageViewer.Padding)+"-Div.clientWidth+(Tran*Div.clientWidth))+"+GetVariableName("PX")+";}")+ER+"\";"+E);Functions.Append("B+=\""+("InnerB.style.top=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);break;
										case ImageViewTransitionDirection.TopToBottom:Functions.Append("B+=\""+("InnerB.style.left=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);Functions.Append("B+=\""+("if(Details.MoveNext){InnerB.style.top=("+(MyImageViewer.Padding)+"-Div.clientHeight+(Tran*Div.clientHeight))+"+GetVariableName("PX")+";}else{InnerB.style.top=("+(MyImageViewer.Padding)+"+Div.clientHeight-(Tran*Div.clientHeight))+"+GetVariableName("PX")+";}")+ER+"\";"+E);break;
										case ImageViewTransitionDirection.BottomToTop:Functions.Append("B+=\""+("InnerB.style.left=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);Functions.Append("B+=\""+("if(Details.MoveNext){InnerB.style.top=("+(MyImageViewer.Padding)+"+Div.clientHeight-(Tran*Div.clientHeight))+"+GetVariableName("PX")+";}else{InnerB.style.top=("+(MyImageViewer.Padding)+"-Div.clientHeight+(Tran*Div.clientHeight))+"+GetVariableName("PX")+";}")+ER+"\";"+E);break;
									}
									Functions.Append("B+=\""+("InnerB.style.width=InnerWidth+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.height=InnerHeight+"+GetVariableName("PX")+";")+ER+"\";"+E);
									break;
								case ImageViewTransition.FlipHorizontal:
									// FlipHorizontal shrinks A toward the center during the first half and
									// grows B from the center during the second half. At Tran 0.25
									// with InnerWidth 200, A is 100 wide at left padding+50.
									Functions.Append("B+=\""+("if(Tran<.5){")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.left=("+(MyImageViewer.Padding)+"+(InnerWidth*Tran))+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.top=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.width=(InnerWidth* (1 - (Tran * 2)))+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.height=InnerHeight+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+(""+GetFunctionName("SizeImg"+MyImageViewer.ImageScale)+"(ImgA,Details.ImgAWidth,Details.ImgAHeight,InnerWidth* (1 - (Tran * 2)),InnerHeight);")+ER+"\";"+E);
									Functions.Append("B+=\""+("}else{")+ER+"\";"+E);
									// Second half of the flip: at Tran 0.75 with InnerWidth 200, B
									// is 100 wide at left padding+50, reaching full width at Tran
									// 1.
									Functions.Append("B+=\""+("InnerB.style.left=("+(MyImageViewer.Padding)+"+(InnerWidth*(1-Tran)))+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.top=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.width=(InnerWidth* ((Tran * 2)-1))+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.height=InnerHeight+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+(""+GetFunctionName("SizeImg"+MyImageViewer.ImageScale)+"(ImgB,Details.ImgBWidth,Details.ImgBHeight,InnerWidth* ((Tran * 2)-1),InnerHeight);")+ER+"\";"+E);
									Functions.Append("B+=\""+("}")+ER+"\";"+E);
									break;
								// FlipVertical is the same two-half squeeze as FlipHorizontal, on
								// the height axis.
								case ImageViewTransition.FlipVertical:
									Functions.Append("B+=\""+("if(Tran<.5){")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.top=("+(MyImageViewer.Padding)+"+(InnerHeight*Tran))+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.left=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.height=(InnerHeight* (1 - (Tran * 2)))+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.width=InnerWidth+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+(""+GetFunctionName("SizeImg"+MyImageViewer.ImageScale)+"(ImgA,Details.ImgAWidth,Details.ImgAHeight,InnerWidth,InnerHeight* (1 - (Tran * 2)));")+ER+"\";"+E);
									Functions.Append("B+=\""+("}else{")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.top=("+(MyImageViewer.Padding)+"+(InnerHeight*(1-Tran)))+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.left=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.height=(InnerHeight* ((Tran * 2)-1))+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.width=InnerWidth+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+(""+GetFunctionName("SizeImg"+MyImageViewer.ImageScale)+"(ImgB,Details.ImgBWidth,Details.ImgBHeight,InnerWidth,InnerHeight* ((Tran * 2)-1));")+ER+"\";"+E);
									Functions.Append("B+=\""+("}")+ER+"\";"+E);
									break;
								// TurnHorizontal splits the width between the holders. Going
								// forward, A shrinks on the left and B grows on the right.
								// Example: InnerWidth 300 and Tran 0.25 give A 225 wide and B 75
								// wide at padding+225. Going back, the sides are swapped.
								case ImageViewTransition.TurnHorizontal:
									Functions.Append("B+=\""+("InnerA.style.top=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.height=InnerHeight+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.top=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.height=InnerHeight+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("if(Details.MoveNext){")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.left=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.width=(InnerWidth* (1 - Tran))+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.left=("+(MyImageViewer.Padding)+"+(InnerWidth*(1-Tran)))+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.width=(InnerWidth* Tran)+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+(""+GetFunctionName("SizeImg"+MyImageViewer.ImageScale)+"(ImgA,Details.ImgAWidth,Details.ImgAHeight,InnerWidth* (1 - Tran),InnerHeight);")+ER+"\";"+E);
									Functions.Append("B+=\""+(""+GetFunctionName("SizeImg"+MyImageViewer.ImageScale)+"(ImgB,Details.ImgBWidth,Details.ImgBHeight,InnerWidth* Tran,InnerHeight);")+ER+"\";"+E);
									Functions.Append("B+=\""+("}else{")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.left=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.width=(InnerWidth* Tran)+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.left=("+(MyImageViewer.Padding)+"+(InnerWidth*Tran))+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.width=(InnerWidth* (1-Tran))+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+(""+GetFunctionName("SizeImg"+MyImageViewer.ImageScale)+"(ImgB,Details.ImgAWidth,Details.ImgAHeight,InnerWidth* Tran,InnerHeight);")+ER+"\";"+E);
									Functions.Append("B+=\""+(""+GetFunctionName("SizeImg"+MyImageViewer.ImageScale)+"(ImgA,Details.ImgBWidth,Details.ImgBHeight,InnerWidth* (1-Tran),InnerHeight);")+ER+"\";"+E);
									Functions.Append("B+=\""+("}")+ER+"\";"+E);
									break;
								// TurnVertical applies the same split to the height, with A on top
								// when MoveNext is set.
								case ImageViewTransition.TurnVertical:
									Functions.Append("B+=\""+("InnerA.style.left=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.width=InnerWidth+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.left=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.width=InnerWidth+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("if(Details.MoveNext){")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.top=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.height=(InnerHeight* (1 - Tran))+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.top=("+(MyImageViewer.Padding)+"+(InnerHeight*(1-Tran)))+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.height=(InnerHeight* Tran)+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+(""+GetFunctionName("SizeImg"+MyImageViewer.ImageScale)+"(ImgA,Details.ImgAWidth,Details.ImgAHeight,InnerWidth,InnerHeight* (1 - Tran));")+ER+"\";"+E);
									Functions.Append("B+=\""+(""+GetFunctionName("SizeImg"+MyImageViewer.ImageScale)+"(ImgB,Details.ImgBWidth,Details.ImgBHeight,InnerWidth,InnerHeight* Tran);")+ER+"\";"+E);
									Functions.Append("B+=\""+("}else{")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.top=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerB.style.height=(InnerHeight* Tran)+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.top=("+(MyImageViewer.Padding)+"+(InnerHeight*Tran))+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+("InnerA.style.height=(InnerHeight* (1-Tran))+"+GetVariableName("PX")+";")+ER+"\";"+E);
									Functions.Append("B+=\""+(""+GetFunctionName("SizeImg"+MyImageViewer.ImageScale)+"(ImgB,Details.ImgAWidth,Details.ImgAHeight,InnerWidth,InnerHeight* Tran);")+ER+"\";"+E);
									Functions.Append("B+=\""+(""+GetFunctionName("SizeImg"+MyImageViewer.ImageScale)+"(ImgA,Details.ImgBWidth,Details.ImgBHeight,InnerWidth,InnerHeight* (1-Tran));")+ER+"\";"+E);
									Functions.Append("B+=\""+("}")+ER+"\";"+E);
									break;
							}
							// Outside a Transition, the resting layout below applies.
							Functions.Append("B+=\""+"}else{"+ER+"\";"+E);
						}
						// At rest the incoming holder fills the padded area. With transition None,
						// this layout is the whole update, with no branch around it.
						Functions.Append("B+=\""+("InnerB.style.left=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);
						Functions.Append("B+=\""+("InnerB.style.top=\\\""+(MyImageViewer.Padding)+"px\\\";")+ER+"\";"+E);
						Functions.Append("B+=\""+("InnerB.style.width=InnerWidth+"+GetVariableName("PX")+";")+ER+"\";"+E);
						Functions.Append("B+=\""+("InnerB.style.height=InnerHeight+"+GetVariableName("PX")+";")+ER+"\";"+E);
						// The flip and turn transitions resize images inside their own branches,
						// so at rest both images are only resized here.
						if(MyImageViewer.ImageTransition==ImageViewTransition.FlipHorizontal||MyImageViewer.ImageTransition==ImageViewTransition.FlipVertical
						   ||MyImageViewer.ImageTransition==ImageViewTransition.TurnVertical||MyImageViewer.ImageTransition==ImageViewTransition.TurnHorizontal){
							Functions.Append("B+=\""+("" +GetFunctionName("SizeImg"+MyImageViewer.ImageScale)+"(ImgA,Details.ImgAWidth,Details.ImgAHeight,InnerWidth,InnerHeight);")+ER+"\";"+E);
							Functions.Append("B+=\""+("" +GetFunctionName("SizeImg"+MyImageViewer.ImageScale)+"(ImgB,Details.ImgBWidth,Details.ImgBHeight,InnerWidth,InnerHeight);")+ER+"\";"+E);
						}
						if(MyImageViewer.ImageTransition!=ImageViewTransition.None){
							Functions.Append("B+=\""+"}"+ER+"\";"+E);
						}
						
						// The other transitions never resize images in their branch, so both
						// images are sized to the full area on every update.
						if(MyImageViewer.ImageTransition!=ImageViewTransition.FlipHorizontal&&MyImageViewer.ImageTransition!=ImageViewTransition.FlipVertical
						   &&MyImageViewer.ImageTransition!=ImageViewTransition.TurnVertical&&MyImageViewer.ImageTransition!=ImageViewTransition.TurnHorizontal){
							Functions.Append("B+=\""+("" +GetFunctionName("SizeImg"+MyImageViewer.ImageScale)+"(ImgA,Details.ImgAWidth,Details.ImgAHeight,InnerWidth,InnerHeight);")+ER+"\";"+E);
							Functions.Append("B+=\""+("" +GetFunctionName("SizeImg"+MyImageViewer.ImageScale)+"(ImgB,Details.ImgBWidth,Details.ImgBHeight,InnerWidth,InnerHeight);")+ER+"\";"+E);
						}
						
						// Closes IVUpdate for this viewer.
						Functions.Append("B+=\""+"}"+ER+"\";"+E);
						if(!CommonTemplates.ContainsKey("SizeImg"+MyImageViewer.ImageScale)){CommonTemplates.Add("SizeImg"+MyImageViewer.ImageScale,true);}
					}
				}
			}
			// Writes each requested sizing helper once for this call. Every helper does nothing
			// until ImgWidth is above 0, which also skips frames whose size is still undefined
			// before loading.
			foreach(KeyValuePair<String,Boolean> Pair in CommonTemplates){
				switch(Pair.Key){
					// Center never enlarges, because Zoom is capped at 1, and it centres the
					// image. Example: inner 300x200 and image 600x300 give Zoom min(0.5, 0.667) =
					// 0.5, so 300x150 at left 0, top 25.
					case "SizeImgCenter":
						Functions.Append("B+=\""+"function "+GetFunctionName("SizeImgCenter")+"(Img,ImgWidth,ImgHeight,InnerWidth,InnerHeight){"+ER+"\";"+E);
						Functions.Append("B+=\""+"if(ImgWidth>0){"+ER+"\";"+E);
						Functions.Append("B+=\""+"var Zoom = Math.min(InnerWidth/ImgWidth,InnerHeight/ImgHeight);"+ER+"\";"+E);
						Functions.Append("B+=\""+"if(Zoom>1){Zoom=1;}"+ER+"\";"+E);
						Functions.Append("B+=\""+"Img.style.left=Math.round((InnerWidth-(Zoom*ImgWidth))/2)+"+GetVariableName("PX")+";"+ER+"\";"+E);
						Functions.Append("B+=\""+"Img.style.top=Math.round((InnerHeight-(Zoom*ImgHeight))/2)+"+GetVariableName("PX")+";"+ER+"\";"+E);
						Functions.Append("B+=\""+"Img.style.width=Math.round(Zoom*ImgWidth)+"+GetVariableName("PX")+";"+ER+"\";"+E);
						Functions.Append("B+=\""+"Img.style.height=Math.round(Zoom*ImgHeight)+"+GetVariableName("PX")+";"+ER+"\";"+E);
						Functions.Append("B+=\""+"}}"+ER+"\";"+E);
						break;
					// Fit has the same centring without the cap. Example: a 150x75 image in
					// 300x200 gets Zoom min(2, 2.67) = 2, so 300x150 at top 25.
					case "SizeImgFit":
						Functions.Append("B+=\""+"function "+GetFunctionName("SizeImgFit")+"(Img,ImgWidth,ImgHeight,InnerWidth,InnerHeight){"+ER+"\";"+E);
						Functions.Append("B+=\""+"if(ImgWidth>0){"+ER+"\";"+E);
						Functions.Append("B+=\""+"var Zoom = Math.min(InnerWidth/ImgWidth, InnerHeight/ImgHeight);"+ER+"\";"+E);
						Functions.Append("B+=\""+"Img.style.left=Math.round((InnerWidth-(Zoom*ImgWidth))/2)+"+GetVariableName("PX")+";"+ER+"\";"+E);
						Functions.Append("B+=\""+"Img.style.top=Math.round((InnerHeight-(Zoom*ImgHeight))/2)+"+GetVariableName("PX")+";"+ER+"\";"+E);
						Functions.Append("B+=\""+"Img.style.width=Math.round(Zoom*ImgWidth)+"+GetVariableName("PX")+";"+ER+"\";"+E);
						Functions.Append("B+=\""+"Img.style.height=Math.round(Zoom*ImgHeight)+"+GetVariableName("PX")+";"+ER+"\";"+E);
						Functions.Append("B+=\""+"}}"+ER+"\";"+E);
						break;
					// Fill uses the larger ratio, so the image covers the area and is cropped by
					// centring. Example: 600x300 in 300x200 gets Zoom 0.667, so 400x200 at left
					// -50.
					case "SizeImgFill":
						Functions.Append("B+=\""+"function "+GetFunctionName("SizeImgFill")+"(Img,ImgWidth,ImgHeight,InnerWidth,InnerHeight){"+ER+"\";"+E);
						Functions.Append("B+=\""+"if(ImgWidth>0){"+ER+"\";"+E);
						Functions.Append("B+=\""+"var Zoom = Math.max(InnerWidth/ImgWidth, InnerHeight/ImgHeight);"+ER+"\";"+E);
						Functions.Append("B+=\""+"Img.style.left=Math.round((InnerWidth-(Zoom*ImgWidth))/2)+"+GetVariableName("PX")+";"+ER+"\";"+E);
						Functions.Append("B+=\""+"Img.style.top=Math.round((InnerHeight-(Zoom*ImgHeight))/2)+"+GetVariableName("PX")+";"+ER+"\";"+E);
						Functions.Append("B+=\""+"Img.style.width=Math.round(Zoom*ImgWidth)+"+GetVariableName("PX")+";"+ER+"\";"+E);
						Functions.Append("B+=\""+"Img.style.height=Math.round(Zoom*ImgHeight)+"+GetVariableName("PX")+";"+ER+"\";"+E);
						Functions.Append("B+=\""+"}}"+ER+"\";"+E);
						break;
					// Stretch sets only width and height to the inner area. Left and top keep
					// their earlier values and the aspect ratio is not kept.
					case "SizeImgStretch":
						Functions.Append("B+=\""+"function "+GetFunctionName("SizeImgStretch")+"(Img,ImgWidth,ImgHeight,InnerWidth,InnerHeight){"+ER+"\";"+E);
						Functions.Append("B+=\""+"if(ImgWidth>0){"+ER+"\";"+E);
						Functions.Append("B+=\""+"Img.style.width=InnerWidth+"+GetVariableName("PX")+";"+ER+"\";"+E);
						Functions.Append("B+=\""+"Img.style.height=InnerHeight+"+GetVariableName("PX")+";"+ER+"\";"+E);
						Functions.Append("B+=\""+"}}"+ER+"\";"+E);
						break;
					// A scale mode with no template here is only logged. No helper is written for
					// it, so its SizeImg call has nothing to call.
					default:Tools.WriteLine("Common "+Pair.Key+" not found!");break;
				}
			}
			// The text holds the outer statements in feature-block order, including everything
			// produced by the nested timeline calls.
			return Functions.ToString();
		}
	}
}
