/*
 * Holds an InputSelect model together with a script identifier, and offers focus, blur and
 * key-press events, each backed by a private delegate field. The model is fixed at construction
 * and exposed read-only, while ScriptId can be reassigned freely.
 */
using LordaNo.Animation;
using LordaNo.CustomValues;
using PeldeLia;
using System;
namespace LordaNo.Controls
{
	public class InputSelectViewer : HCControl
	{
		/// <summary>
		/// Backing delegate for OnFocus; it is null until the first handler is added.
		/// </summary>
		private VObject MyOnFocus;
		public event VObject OnFocus
		{
			// Lock-free subscribe: it reads the current delegate, builds the combined one, and
			// swaps it in only if the field is unchanged. It retries when another thread changed
			// the field in between, so concurrent adds are not lost.
			add
			{
				VObject vObject = this.MyOnFocus;
				VObject vObject2;
				do
				{
					vObject2 = vObject;
					vObject = System.Threading.Interlocked.CompareExchange<VObject>(ref this.MyOnFocus, (VObject)System.Delegate.Combine(vObject2, value), vObject);
				}
				while ((object)vObject != (object)vObject2);
			}
			// Same retry loop as add, but using Delegate.Remove; removing a handler that was never
			// added leaves the list as it was.
			remove
			{
				VObject vObject = this.MyOnFocus;
				VObject vObject2;
				do
				{
					vObject2 = vObject;
					vObject = System.Threading.Interlocked.CompareExchange<VObject>(ref this.MyOnFocus, (VObject)System.Delegate.Remove(vObject2, value), vObject);
				}
				while ((object)vObject != (object)vObject2);
			}
		}
		private VObject MyOnBlur;
		public event VObject OnBlur
		{
			add
			{
				VObject vObject = this.MyOnBlur;
				VObject vObject2;
				do
				{
					vObject2 = vObject;
					vObject = System.Threading.Interlocked.CompareExchange<VObject>(ref this.MyOnBlur, (VObject)System.Delegate.Combine(vObject2, value), vObject);
				}
				while ((object)vObject != (object)vObject2);
			}
			remove
			{
				VObject vObject = this.MyOnBlur;
				VObject vObject2;
				do
				{
					vObject2 = vObject;
					vObject = System.Threading.Interlocked.CompareExchange<VObject>(ref this.MyOnBlur, (VObject)System.Delegate.Remove(vObject2, value), vObject);
				}
				while ((object)vObject != (object)vObject2);
			}
		}
		/// <summary>
		/// Backing delegate for OnKeyPressed, whose handlers receive the sender and an integer key
		/// value.
		/// </summary>
		private VObjectInt MyOnKeyPressed;
		public event VObjectInt OnKeyPressed
		{
			add
			{
				VObjectInt vObjectInt = this.MyOnKeyPressed;
				VObjectInt vObjectInt2;
				do
				{
					vObjectInt2 = vObjectInt;
					vObjectInt = System.Threading.Interlocked.CompareExchange<VObjectInt>(ref this.MyOnKeyPressed, (VObjectInt)System.Delegate.Combine(vObjectInt2, value), vObjectInt);
				}
				while ((object)vObjectInt != (object)vObjectInt2);
			}
			remove
			{
				VObjectInt vObjectInt = this.MyOnKeyPressed;
				VObjectInt vObjectInt2;
				do
				{
					vObjectInt2 = vObjectInt;
					vObjectInt = System.Threading.Interlocked.CompareExchange<VObjectInt>(ref this.MyOnKeyPressed, (VObjectInt)System.Delegate.Remove(vObjectInt2, value), vObjectInt);
				}
				while ((object)vObjectInt != (object)vObjectInt2);
			}
		}
		public string Content
		{
			get
			{
				return null;
			}
			set
			{
			}
		}
		private string MyScriptId;
		private InputSelect MyInputSelect;
		public InputSelect InputSelect
		{
			get
			{
				return this.MyInputSelect;
			}
		}
		public string ScriptId
		{
			get
			{
				return this.MyScriptId;
			}
			set
			{
				this.MyScriptId = value;
			}
		}
		/// <summary>
		/// The InputSelect reference is stored as given, with no null check here.
		/// </summary>
		public InputSelectViewer(InputSelect NewInputSelect)
		{
			this.MyInputSelect = NewInputSelect;
		}
	}
}
