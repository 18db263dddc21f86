using Xunit;
namespace Tests.Editor { public class Probe { [Fact] public void P() { var a = System.Reflection.Assembly.GetEntryAssembly(); System.Console.WriteLine("ENTRY=" + (a == null ? "null" : a.FullName)); System.Console.WriteLine("V=" + PeldeLia.Tools.Version); } } }
