// Stand-in for MonoMac.Foundation's NSString, NSData, NSNumber, NSDictionary, NSUrl and NSAttributedString (text
// drawn and measured with System.Drawing), and for ObjCRuntime's Dlfcn.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using MonoMac.AppKit;

namespace MonoMac.Foundation
{
	public class NSString : NSObject
	{
		readonly string Value;

		public NSString(string str)
		{
			Value = str;
		}

		public override string ToString() { return Value; }

		public override bool Equals(object obj) { return obj is NSString && ((NSString)obj).Value == Value; }

		public override int GetHashCode() { return Value == null ? 0 : Value.GetHashCode(); }
	}

	public class NSData : NSObject
	{
		readonly byte[] Bytes;

		internal NSData(byte[] B)
		{
			Bytes = B;
		}

		public Stream AsStream() { return new MemoryStream(Bytes, false); }
	}

	public class NSNumber : NSObject
	{
		double Value;

		public int Int32Value { get { return (int)Value; } }

		public float FloatValue { get { return (float)Value; } }

		public static NSNumber FromInt32(int value) { return new NSNumber { Value = value }; }

		public static NSNumber FromFloat(float value) { return new NSNumber { Value = value }; }
	}

	public class NSDictionary : NSObject
	{
		internal readonly Dictionary<NSObject, NSObject> Items = new Dictionary<NSObject, NSObject>();

		public static NSDictionary FromObjectsAndKeys(NSObject[] objects, NSObject[] keys)
		{
			var D = new NSDictionary();
			for (int i = 0; i < objects.Length; i++)
				D.Items[keys[i]] = objects[i];
			return D;
		}

		public static NSDictionary FromObjectAndKey(NSObject obj, NSObject key)
		{
			return FromObjectsAndKeys(new[] { obj }, new[] { key });
		}

		internal NSObject Get(NSObject Key)
		{
			NSObject V;
			return Items.TryGetValue(Key, out V) ? V : null;
		}
	}

	public class NSUrl : NSObject
	{
		public NSUrl(string urlString)
		{
			AbsoluteString = urlString;
		}

		public NSUrl(string path, bool isDir)
		{
			AbsoluteString = new Uri(System.IO.Path.GetFullPath(path)).AbsoluteUri + (isDir && !path.EndsWith("/") ? "/" : "");
		}

		public string AbsoluteString { get; private set; }

		// The local path of a file URL ("file://localhost/x" gives "/x").
		public string Path
		{
			get
			{
				Uri U;
				return Uri.TryCreate(AbsoluteString, UriKind.Absolute, out U) && U.IsFile ? Uri.UnescapeDataString(U.AbsolutePath) : null;
			}
		}
	}

	public class NSAttributedString : NSObject
	{
		public static readonly NSString FontAttributeName = new NSString("NSFont");
		public static readonly NSString LigatureAttributeName = new NSString("NSLigature");
		public static readonly NSString ForegroundColorAttributeName = new NSString("NSColor");
		public static readonly NSString UnderlineStyleAttributeName = new NSString("NSUnderline");
		public static readonly NSString StrikethroughStyleAttributeName = new NSString("NSStrikethrough");
		readonly string Text;
		readonly Font MyFont;
		readonly Color MyColor = Color.Black;

		public NSAttributedString(string str, NSDictionary attributes)
		{
			Text = str ?? "";
			var F = attributes.Get(FontAttributeName) as NSFont;
			var Style = F != null ? F.Font.Style : FontStyle.Regular;
			Func<NSString, bool> On = Key => attributes.Get(Key) is NSNumber && ((NSNumber)attributes.Get(Key)).Int32Value != 0;
			if (On(UnderlineStyleAttributeName))
				Style |= FontStyle.Underline;
			if (On(StrikethroughStyleAttributeName))
				Style |= FontStyle.Strikeout;
			MyFont = F == null ? new Font(FontFamily.GenericSansSerif, 12, Style, GraphicsUnit.Pixel) : F.Font.Style == Style ? F.Font : new Font(F.Font, Style);
			var C = attributes.Get(ForegroundColorAttributeName) as NSColor;
			if (C != null)
				MyColor = C.Color;
		}

		public SizeF Size
		{
			get
			{
				return Text.Length == 0 ? SizeF.Empty : CoreGraphics.CGContext.MeasureText(Text, MyFont);
			}
		}

		/// <summary>
		/// Draws into the current context: at the top left in a flipped context, else at the bottom left.
		/// </summary>
		public void DrawString(PointF point)
		{
			var Context = NSGraphicsContext.CurrentContext;
			if (Context != null && Context.GraphicsPort != null)
				Context.GraphicsPort.DrawText(Text, MyFont, MyColor, point, Context.IsFlipped, Size.Height);
		}
	}
}

namespace MonoMac.ObjCRuntime
{
	public static class Dlfcn
	{
		// No native frameworks are loaded here; the handle only names where the constants come from.
		public static IntPtr dlopen(string path, int mode) { return IntPtr.Zero; }

		// AppKit's string constants hold their own names (NSImageCompressionFactor is "NSImageCompressionFactor").
		public static MonoMac.Foundation.NSString GetStringConstant(IntPtr handle, string symbol) { return new MonoMac.Foundation.NSString(symbol); }
	}
}
