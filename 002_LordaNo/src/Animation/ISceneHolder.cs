/*
 * Declares what an object holding a movie's scenes must provide: indexed access to its scenes and
 * to the current scene, canvas settings such as grid, guides, zoom, colours and scale, and its
 * library and cookies. It also covers loading from a file, moving to a time, reporting grab
 * details on mouse move, rendering to a canvas and writing itself as XML.
 */
using System;
using System.Collections.Generic;

using PeldeLia;
using PeldeLia.Utilities;

namespace LordaNo.Animation
{
	/// <summary>
	/// Used as the type of ChangeName, so a holder reports itself as either a Movie or a Timeline.
	/// </summary>
	public enum ISceneNames {Movie, Timeline}

	public interface ISceneHolder
	{
		int SceneCount {get;}

		Scene this [int Index] {get;}

		ISceneNames ChangeName {get;}

		bool Clip {get;}

		bool Trace {get; set;}
	
		bool ShowGrid {get; set;}

		bool LockRatio {get; set;}

		HCColor BackColor {get; set;}

		HCColor GridColor {get; set;}

		HCColor GuideColor {get; set;}

		string BackgroundImage {get;}

		BackImageScale BackgroundImageScale {get;}
	
		MovieScale Scale {get;}

		Library Library {get;}

		bool LockGuide {get; set;}

		bool TransparentBackground {get;}
		
		Sprite FindScriptId(string NewId);

		Scene CurrentScene {get;}

		int Width {get;}

		int Height {get;}

		void Clear();

		string Filename {get; set;}

		int GridSize {get; set;}

		int Zoom {get; set;}

		double ZoomX {get; set;}

		double ZoomY {get; set;}

		bool ShowGuide {get; set;}

		bool SnapToGrid {get; set;}

		bool SnapToGuide {get; set;}

		/// <summary>
		/// Overload of the name-based InUse below that takes the library item itself instead of its
		/// name.
		/// </summary>
		bool InUse(ILibraryItem I, bool HasFrames);

		/// <summary>
		/// Is the given object in use?
		/// </summary>
		/// <param name="Name">
		/// Name of library item to search for.
		/// </param>
		/// <returns>
		/// True if there is a frame with the given library item, false if not.
		/// </returns>
		bool InUse(string Name, bool HasFrames);

		void Load(HCControl NewParent, string NewFilename);

		void LoadLibrary(HCControl NewParent, string NewFilename);

		void MoveToTime(int NewTime);
		/// <summary>
		/// Same as the single-argument form, but the target scene is passed in explicitly.
		/// </summary>
		void MoveToTime(int NewTime, Scene NewScene);

		GrabDetails OnMouseMove(bool Edit, ITimelineFrame CurrentFrame, Library Lib, int X, int Y);

		/// <summary>
		/// Takes the sprite-to-control map and the edit, grab, transparency and background flags,
		/// so one call serves both editing and playback drawing.
		/// </summary>
		void Render(HCGraphics Canvas, HCRectangle Bounds, double Time, Dictionary<Sprite, IControl> ControlItems, bool NewGrabbed, bool AllowTransparency, bool Edit, bool DrawBackground, SpriteBounds SBounds); 
	
		void Reset();

		SceneList SceneList {get; set;}

		CookieManager Cookies {get;}

		string ToXml();
	}
}
