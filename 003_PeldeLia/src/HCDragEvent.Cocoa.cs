/*
 * Carries one dragged object to drop handlers: its only format is the object's runtime type name,
 * GetData returns the object only for that exact name, Effect can be set freely, and X and Y read
 * the live cursor position rather than a stored drop point.
 */
using System;

namespace PeldeLia
{
	public class HCDragEvent
	{
		private Object MyDrag;
		private string[] MyFormats;
		private DragDropEffects MyEffect = DragDropEffects.None;

		public HCDragEvent(object NewDrag, DragDropEffects NewEffect)
		{
			MyDrag = NewDrag;
			MyEffect = NewEffect;
			// GetType needs a non-null NewDrag; a dragged string yields the single format
			// "System.String".
			MyFormats = new string[1]{MyDrag.GetType().ToString()};
		}
		public string[] GetFormats()
		{
			return MyFormats;
		}
		public Object GetData(string Format)
		{
			if (MyDrag == null)
			{
				return null;
			}
			if (MyDrag.GetType().ToString() == Format)
			{
				return MyDrag;
			}
			return null;
		}
		public DragDropEffects Effect
		{
			get {
				return MyEffect;
			}
			set {
			 	MyEffect = value;
			}	
		}
		public int X
		{
			get {
				return SystemInformation.CursorPosition.X;
			}
		}
		public int Y
		{
			get {
				return SystemInformation.CursorPosition.Y;
			}
		}
	}
}
