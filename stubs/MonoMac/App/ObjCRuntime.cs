// Stand-in for MonoMac (ObjCRuntime): class and selector handles are indexes into name tables, and
// a message is sent by calling the managed member of the same name through reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using MonoMac.Foundation;

namespace MonoMac.ObjCRuntime
{
	public static class Selector
	{
		internal static readonly List<string> Names = new List<string>();

		public static IntPtr GetHandle(string name)
		{
			return Runtime.Intern(Names, name);
		}
	}

	public static class Class
	{
		internal static readonly List<string> Names = new List<string>();

		public static IntPtr GetHandle(string name)
		{
			return Runtime.Intern(Names, name);
		}
	}

	public static class Runtime
	{
		// Table handles count down from -1, so they never meet the positive NSObject handles.
		internal static IntPtr Intern(List<string> Table, string Name)
		{
			lock (Table)
			{
				int I = Table.IndexOf(Name);
				if (I < 0) { Table.Add(Name); I = Table.Count - 1; }
				return new IntPtr(-(I + 1));
			}
		}

		internal static string NameOf(List<string> Table, IntPtr Handle)
		{
			int I = -(int)Handle - 1;
			lock (Table) return I >= 0 && I < Table.Count ? Table[I] : null;
		}

		public static NSObject GetNSObject(IntPtr ptr)
		{
			return NSObject.Lookup(ptr);
		}
	}

	public static class Messaging
	{
		/// <summary>
		/// Sends a selector without arguments to a class (static member) or an object. "currentContext"
		/// reads the member CurrentContext; an object result is returned as its Handle.
		/// </summary>
		public static IntPtr IntPtr_objc_msgSend(IntPtr receiver, IntPtr selector)
		{
			string Sel = Runtime.NameOf(Selector.Names, selector);
			string ClassName = Runtime.NameOf(Class.Names, receiver);
			object Target = null;
			Type T = null;
			if (ClassName != null)
			{
				foreach (string Space in new string[] { "MonoMac.AppKit.", "MonoMac.Foundation.", "MonoMac.CoreGraphics." })
					if (T == null) T = typeof(NSObject).Assembly.GetType(Space + ClassName);
			}
			else
			{
				Target = NSObject.Lookup(receiver);
				if (Target != null) T = Target.GetType();
			}
			if (T == null || string.IsNullOrEmpty(Sel)) throw new InvalidOperationException("Unknown receiver or selector " + Sel);
			string Member = char.ToUpperInvariant(Sel[0]) + Sel.Substring(1);
			BindingFlags Flags = BindingFlags.Public | (Target == null ? BindingFlags.Static : BindingFlags.Instance);
			object Result;
			PropertyInfo P = T.GetProperty(Member, Flags);
			if (P != null) Result = P.GetValue(Target, null);
			else
			{
				MethodInfo M = T.GetMethod(Member, Flags, null, Type.EmptyTypes, null);
				if (M == null) throw new MissingMemberException(T.Name, Member);
				Result = M.Invoke(Target, null);
			}
			if (Result is NSObject) return ((NSObject)Result).Handle;
			if (Result is IntPtr) return (IntPtr)Result;
			return IntPtr.Zero;
		}
	}
}
