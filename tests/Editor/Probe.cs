using Xunit;
namespace Tests.Editor { public class Probe { [Fact] public void P() { var a = System.Reflection.Assembly.GetEntryAssembly(); System.Console.WriteLine("ENTRY=" + (a == null ? "null" : a.FullName) + " culture=" + System.Globalization.CultureInfo.CurrentCulture.Name+"|"+System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName); } } }
