using System;

using PeldeLia;

namespace LordaNo.Animation
{
	/// <summary>
	/// ILibraryItem. This interface is used to clone, dispose, show or export a library item.
	/// </summary>
	public interface ILibraryItem
	{
		/// <summary>
		/// Type. Which library item type is this?
		/// </summary>
		LibraryItemTypes Type {get;}

		/// <summary>
		/// Duplicate. Deep copy a library item.
		/// </summary>
		/// <returns>
		/// ILibraryItem that is an exact copy of this one. (Deep copy)
		/// </returns>
		ILibraryItem Duplicate();

		/// <summary>
		/// Value. Get/Set this library item. This sets whatever the library item needs to be set and returns Value when requested.
		/// </summary>
		object Value {get; set;}

		/// <summary>
		/// Folder. Library folder its in.
		/// </summary>
		string Folder {get; set;}

		/// <summary>
		/// DefaultSize. The default size of the library item.
		/// </summary>
		HCSize DefaultSize {get;}

		/// <summary>
		/// Dispose. Dispose of any external (non-SceneManager based) memory.
		/// </summary>
		void Dispose();

		/// <summary>
		/// SortName (CompareTo not SortProperty), our sort function.
		/// </summary>
		string SortName {get;}

		/// <summary>
		/// The user can add one of these in a movie.
		/// </summary>
		bool AllowInTimeline {get;}

		/// <summary>
		/// This item can be reloaded from a file.
		/// </summary>
		bool AllowReload {get;}

		/// <summary>
		/// This object can be renamed in the library.
		/// </summary>
		bool AllowRename {get;}

		/// <summary>
		/// This object can be saved to a file.
		/// </summary>
		bool AllowSave {get;}

		/// <summary>
		/// This item can be added to it own library item.
		/// </summary>
		bool AllowInMovie {get;}

		/// <summary>
		/// This item can be converted to a image library item.
		/// </summary>
		bool AllowConvertToImage {get;}

		/// <summary>
		/// This item can be flipped.
		/// </summary>
		bool AllowFlip {get;}

		/// <summary>
		/// This item can be skewed.
		/// </summary>
		bool AllowSkew {get;}

		/// <summary>
		/// This item can be changed using the '...' button in properties.
		/// </summary>
		bool AllowEdit {get;}

		/// <summary>
		/// True when this item holds one or more images.
		/// </summary>
		bool ContainsImages {get;}

		/// <summary>
		/// Contains the given image.
		/// </summary>
		bool ContainsImage(string Image);

		/// <summary>
		/// Is there a script id to modify?
		/// </summary>
		bool HasScriptId {get;}

		/// <summary>
		/// Has text with a vertical mode?
		/// </summary>
		bool HasVerticalText {get;}

		/// <summary>
		/// A web page.
		/// </summary>
		bool HasWebPage {get;}

		/// <summary>
		/// Has an outerborder property
		/// </summary>
		bool HasOuterBorder {get;}

		/// <summary>
		/// Does this library item have a rotate button? If zero, it doesn't, save some memory and processing.
		/// </summary>
		int RotateDivision {get;}


		/// <summary>
		/// Convert this library item to an xml element.
		/// </summary>
		string ToXml(string Name);
	}
}
