using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using LordaNo.Scripting;
using LordaNo.Scripting.Blocks;
using LordaNo.Scripting.Objects;
using LordaNo.Scripting.Objects.Errors;
using Xunit;

namespace Tests.Scripting
{
    /// <summary>Drives the script engine as MoviePlayer does: Initialise, AddScript, AddFunction,
    /// AddGlobal/AddObject, the dialog events, then Run, RunFunction and Stop.</summary>
    public class EngineTests
    {
        readonly List<string> Out = new List<string>();
        readonly List<ScriptErrorEventArgs> Errors = new List<ScriptErrorEventArgs>();

        Engine Make()
        {
            var E = new Engine(null);
            E.Initialise();
            E.ScriptError += (S, A) => { Errors.Add(A); Out.Add("error"); };
            E.ScriptAlert += M => Out.Add(M);
            E.ScriptConfirm += M => { Out.Add("confirm " + M); return true; };
            E.ScriptPrompt += (M, D) => { Out.Add("prompt " + M + " " + D); return "Ann"; };
            return E;
        }

        string Run(string Script)
        {
            var E = Make();
            Assert.True(E.AddScript(Script, "Test"));
            // The run has a thread of its own, so a script caught in an endless loop inside the
            // engine ends as "hang" after 20 s instead of holding up the whole test run.
            var T = new Thread(() => E.Run(false));
            T.Start();
            if (!T.Join(20000)) { T.Abort(); return "hang"; }
            return string.Join("|", Out);
        }

        [Fact]
        public void VariablesAndAssignments() => Assert.Equal("3|undefined|2|3|13,4|xy", Run(
            "var a = 1, b = 2; var c; alert(a + b); alert(typeof c); a += 3; a -= 1; a *= 2; a /= 3; alert(a);" +
            "a++; a--; a++; alert(a); var d = a++ + 10; alert(d + ',' + a); var s = 'x'; s += \"y\"; alert(s);"));

        [Fact]
        public void ArithmeticStringAndBitOperators() => Assert.Equal("5|14|3.5|1|-6|9|n=7|7x|a1|1|7|6|8|-4|-6", Run(
            "alert(7 - 2); alert(7 * 2); alert(7 / 2); alert(7 % 2); alert(-7 + 1); alert((1 + 2) * 3); alert('n=' + 7);" +
            "alert(7 + 'x'); alert('a' + 'b'.length); alert(5 & 3); alert(5 | 3); alert(5 ^ 3); alert(1 << 3); alert(-16 >> 2); alert(~5);"));

        [Fact]
        public void ComparisonAndLogic() => Assert.Equal("false|true|true|false|true|true|true|true|true", Run(
            "alert(1 == 1 && 2 < 1); alert(!(1 > 2) || false); alert(3 >= 3); alert(2 <= 1); alert(1 != 2);" +
            "alert(null == null); alert('a' == 'a'); alert('a' != 'b'); alert(1 == '1');"));

        [Fact]
        public void IfElse() => Assert.Equal("big|yes|5", Run(
            "var a = 5; if (a > 3) { alert('big'); } else { alert('small'); } if (a < 3) alert('no'); else alert('yes');" +
            "if (a == 4) alert(4); else if (a == 5) alert(5); else alert(0);"));

        [Fact]
        public void LoopsBreakContinueAndLabels() => Assert.Equal("5|3|8|15|2,0", Run(
            "var t = 0; for (var i = 0; i < 5; i++) { if (i == 1) continue; if (i == 4) break; t += i; } alert(t);" +
            "var w = 0; while (w < 3) w++; alert(w); var d = 0; do { d += 2; } while (d < 7); alert(d);" +
            "var s = 0; for (var v in new Array(4, 5, 6)) s += v; alert(s); var x; var y;" +
            "outer: for (x = 0; x < 3; x++) { for (y = 0; y < 3; y++) { if (y == 1) continue outer; if (x == 2) break outer; } } alert(x + ',' + y);"));

        [Fact]
        public void Switch() => Assert.Equal("onetwoother|B", Run(
            "function s(v) { switch (v) { case 1: return 'one'; case 2: return 'two'; default: return 'other'; } } alert(s(1) + s(2) + s(3));" +
            "switch ('b') { case 'a': alert('A'); break; case 'b': alert('B'); break; default: alert('D'); }"));

        [Fact]
        public void FunctionsReturnAndRecursion() => Assert.Equal("5|120|3|5|undefined|3|Function", Run(
            "function add(x, y) { return x + y; } function fact(n) { if (n <= 1) return 1; return n * fact(n - 1); }" +
            "function outer() { function inner() { return 2; } return 1 + inner(); } function args() { return arguments[0] + arguments[1]; }" +
            "function none() { var q = 1; } function twice(f, x) { return f(f(x)); } function inc(x) { return x + 1; }" +
            "alert(add(2, 3)); alert(fact(5)); alert(outer()); alert(args(2, 3)); alert(typeof none()); alert(twice(inc, 1)); alert(typeof add);"));

        [Fact]
        public void NewObjectsAndPrototype() => Assert.Equal("3|12|6|Point|bob3|undefined", Run(
            "function Point(x, y) { this.x = x; this.y = y; } function sum() { return this.x + this.y; } Point.prototype.sum = sum;" +
            "var p = new Point(1, 2); alert(p.sum()); p.x = 10; alert(p.sum()); alert(new Point(3, 3).sum()); alert(typeof p);" +
            "var o = new Object(); o.name = 'bob'; o['age'] = 3; alert(o.name + o.age); delete o.name; alert(typeof o.name);"));

        [Fact]
        public void ArraysAndArrayMethods() => Assert.Equal("3|5-6-7|1,2,3|3|2,1|1|6,7|1|7,6,5|3", Run(
            "var a = new Array(); a[0] = 5; a[1] = 6; a.push(7); alert(a.length); alert(a.join('-')); var b = new Array(3, 1, 2);" +
            "b.sort(); alert(b.join()); alert(b.pop()); b.reverse(); alert(b.join()); a.unshift(1); alert(a.shift());" +
            "alert(a.slice(1, 3).join()); alert(a.indexOf(6)); function down(x, y) { return y - x; } a.sort(down); alert(a.join());" +
            "alert(new Array(3).length);"));

        [Fact]
        public void TryCatchFinallyThrow()
        {
            Assert.Equal("caught oops|Error|fin|6|after|error", Run(
                "try { throw 'oops'; } catch (e) { alert('caught ' + e); } try { var x = nosuch; } catch (err) { alert(err.name); }" +
                " finally { alert('fin'); } function f() { throw 5; } try { f(); } catch (e2) { alert(e2 + 1); } alert('after');" +
                "throw 'boom'; alert('never');"));
            Assert.Equal("The value \"boom\" was thrown and not caught.", Errors[0].Message);
        }

        [Fact]
        public void With() => Assert.Equal("5|6", Run("var o = new Object(); o.a = 5; with (o) { alert(a); a = 6; } alert(o.a);"));

        [Fact]
        public void MathStringNumberBoolean() => Assert.Equal("7|2|4|2|3|4|8|true|11|e|4|7|Hello|HELLO WORLD|2|Hello You|A|72|abc|6|3.14|255|1.5|false|false", Run(
            "alert(Math.max(3, 7)); alert(Math.min(4, 2)); alert(Math.abs(-4)); alert(Math.floor(2.7)); alert(Math.ceil(2.1));" +
            "alert(Math.sqrt(16)); alert(Math.pow(2, 3)); var r = Math.random(); alert(r >= 0 && r < 1);" +
            "var s = 'Hello World'; alert(s.length); alert(s.charAt(1)); alert(s.indexOf('o')); alert(s.lastIndexOf('o'));" +
            "alert(s.substring(0, 5)); alert(s.toUpperCase()); alert(s.split(' ').length); alert(s.replace('World', 'You'));" +
            "alert(String.fromCharCode(65)); alert(s.charCodeAt(0)); alert(new String('ab') + 'c');" +
            "alert(new Number(5) + 1); var m = 3.14159; alert(m.toFixed(2)); alert(parseInt('ff', 16)); alert(parseFloat('1.5'));" +
            "alert(isNaN(5)); alert(new Boolean(false) && true);"));

        [Fact]
        public void DateAndRegExp() => Assert.Equal("2021|5|10|4|8:30|5|true|true|false|2|bb|aXc|3|20|1", Run(
            "var d = new Date(2021, 5, 10, 8, 30, 0, 0); alert(d.getFullYear()); alert(d.getMonth()); alert(d.getDate()); alert(d.getDay());" +
            "alert(d.getHours() + ':' + d.getMinutes()); d.setDate(11); alert(d.getDay()); alert(d.getTime() > new Date(2021, 5, 10).getTime());" +
            "var r = new RegExp('b+', 'g'); alert(r.test('abbc')); alert(r.test('xyz')); var m = 'abbcb'.match(r); alert(m.length); alert(m[0]);" +
            "alert('abbc'.replace(new RegExp('b+'), 'X')); alert('a1b22'.split(new RegExp('[0-9]+')).length);" +
            "alert(new RegExp('(\\\\d+)-(\\\\d+)').exec('10-20')[2]); alert('xAy'.search(new RegExp('A')));"));

        [Fact]
        public void AlertConfirmPromptRaiseTheirEventsAndReturnTheAnswers() => Assert.Equal(
            "hi|confirm sure?|true|prompt name def|Ann", Run("alert('hi'); var c = confirm('sure?'); alert(c); var p = prompt('name', 'def'); alert(p);"));

        [Fact]
        public void SyntaxErrorIsReportedThroughTheErrorEvent()
        {
            // The message names its line through Lang, which picks the language from the culture;
            // under the invariant culture of a bare test machine that lookup reports a missing language.
            var Culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try
            {
                var E = Make();
                Assert.True(E.AddScript("var a = 1;\r\nvar b = ;\r\nalert(a);", "General"));
                E.Run(false);
            }
            finally { CultureInfo.CurrentCulture = Culture; }
            Assert.Equal("error", string.Join("|", Out));
            Assert.Equal("Error", Errors[0].Name);
            Assert.Contains("General", Errors[0].Message);
        }

        public class Host
        {
            public int Ticks;
            [Declared(Foreign = true)] public void Tick() { Ticks++; }
            [Declared(Foreign = true)] public int Twice(int N) { return N * 2; }
        }

        public class Item { public string Name = "box"; public int Size { get; set; } = 3; }

        [Fact]
        public void HostGlobalsObjectsAndFunctionsAsThePlayerUsesThem()
        {
            var E = Make();
            var H = new Host();
            var I = new Item();
            E.AddScript("var count = 1; function bump(n) { count += n; return count; }", "~General");
            var Frame = E.AddFunction("var TimeChange=arguments[0];\r\nTick(); alert(item.Name + Twice(item.Size)); item.Size = 4; return bump(TimeChange);", "Frame 1", 1);
            E.AddGlobal(H);
            E.AddObject(I, "item");
            E.Run(false);
            Assert.Equal(3, E.RunFunction(Frame, null, new NumberObject(2, E)).GetValue());
            Assert.Equal(7, E.RunFunction(Frame, null, new NumberObject(4, E)).GetValue());
            Assert.Equal("box6|box8", string.Join("|", Out));
            Assert.Equal(2, H.Ticks);
            Assert.Equal(4, I.Size);
            Assert.Null(E.AddFunction("", "Empty", 1));
            var Bad = E.AddFunction("throw 'x';", "Bad", 1);
            Assert.Equal(false, E.RunFunction(Bad, null).GetValue());
            Assert.Single(Errors);
        }

        [Fact]
        public void StopEndsABackgroundRun()
        {
            var E = Make();
            var H = new Host();
            E.AddGlobal(H);
            E.AddScript("while (true) { Tick(); }", "Loop");
            E.Run(true);
            for (int i = 0; i < 200 && H.Ticks == 0; i++) Thread.Sleep(10);
            E.Stop();
            Thread.Sleep(100);
            int After = H.Ticks;
            Thread.Sleep(200);
            Assert.True(After > 0);
            Assert.Equal(After, H.Ticks);
            E.Clear();
            Assert.False(E.AddScript("alert(1);", "Cleared"));
        }

        [Fact]
        public void ClearThenInitialiseAgainBindsTheGlobals()
        {
            var E = Make();
            E.Clear();
            E.Initialise();
            Assert.True(E.AddScript("alert(typeof alert); alert(1 + 1);", "Again"));
            E.Run(false);
            Assert.Equal("Function|2", string.Join("|", Out));
        }

        [Fact]
        public void UnicodeEscapeReadsFourHexDigits() => Assert.Equal("Caf\u00e9|4", Run("var s = 'Caf\\u00e9'; alert(s); alert(s.length);"));

        [Theory]
        [InlineData("alert((3.7).toFixed()); alert((2.5).toFixed(0));", "4|3")]
        [InlineData("var n = 1234567.891; alert(n.toFixed(2)); alert(n.toPrecision(10)); alert(Math.pow(10, 40).toExponential());", "1234567.89|1234567.891|1.000000E+040")]
        [InlineData("alert(Date.parse('2000-01-01T00:00:00Z'));", "946684800000")]
        [InlineData("alert(parseInt('1x2')); alert(parseInt('0x1f', 16));", "1|31")]
        [InlineData("alert(parseInt('10000000000')); alert(parseInt('000000000001'));", "Infinity|1")]
        [InlineData("alert(isNaN(parseInt('abc'))); alert(isNaN(parseInt('')));", "true|true")]
        [InlineData("alert(encodeURIComponent('\\u20ac')); alert(encodeURI('\\ud83d\\ude00'));", "%E2%82%AC|%F0%9F%98%80")]
        [InlineData("try { throw new Error('bad'); } catch (e) { alert(e.message); }", "bad")]
        [InlineData("try { var x = nosuch; } catch (e) { alert(e.message.length > 0); }", "true")]
        [InlineData("alert('a' == null); alert('a' == 5);", "false|false")]
        [InlineData("alert(Math.round(2.5)); alert(Math.pow(2, 10)); alert(1234.5);", "3|1024|1234.5")]
        [InlineData("for (var i = 0; i < 3; i++) { switch (i) { case 1: continue; } alert(i); }", "0|2")]
        [InlineData("var a = 1; ++a; if (a > 1) ++a; alert(a);", "3")]
        [InlineData("var a = new Array(1, 2, 3, 4); var r = a.splice(1); alert(a.length); alert(r.length);", "1|3")]
        [InlineData("alert(isNaN(parseFloat('1.5'))); alert(isNaN(Infinity)); alert(isFinite(1.5)); alert(isFinite(Infinity));", "false|false|true|false")]
        [InlineData("alert(Math.abs(NaN)); alert(Math.floor(NaN)); alert(Math.round(NaN));", "NaN|NaN|NaN")]
        [InlineData("alert(-16 >>> 2); alert(16 >>> 2); alert(-1 >>> 0);", "1073741820|4|4294967295")]
        [InlineData("var r = new RegExp('([a-z]+)-([0-9]+)'); r.exec('ab-12'); alert(RegExp['$1']); alert(RegExp['$2']);", "ab|12")]
        [InlineData("alert(7 % 2.5);", "2")]
        [InlineData("alert(1 == 'abc');", "false")]
        [InlineData("alert('abc'.split('').length);", "3")]
        [InlineData("alert('abc'.replace('', 'X'));", "Xabc")]
        [InlineData("var r = new RegExp(','); var a = 'abc'.split(r); alert(r.global);", "false")]
        [InlineData("alert(5 % 0);", "NaN")]
        [InlineData("var a = 'abc'.split(new RegExp(',')); alert(a.length); alert(a[0]);", "1|abc")]
        [InlineData("var r = new RegExp('x*', 'g'); alert('abc'.replace(r, '-')); alert('abc'.match(r).length); alert('a b'.split(new RegExp('\\\\s*')).join('/'));", "-a-b-c-|4|a/b")]
        [InlineData("function f(m, g, i) { return '<' + m + g + i + '>'; } alert('a1b2'.replace(new RegExp('[a-z]([0-9])', 'g'), f));", "<a110><b222>")]
        [InlineData("alert(-1 && 1); alert(-1 || 0);", "true|true")]
        [InlineData("alert(Number('42') + 1); alert(Number('abc')); alert(Number(''));", "43|NaN|0")]
        [InlineData("var m = -2147483647 - 1; var a = 2147483647; a++; alert(2147483647 + 1); alert(65536 * 65536); alert(m - 1); alert(-m); alert(m % -1); alert(a);", "2147483648|4294967296|-2147483649|2147483648|0|2147483648")]
        public void Faults(string Script, string Expected) => Assert.Equal(Expected, Run(Script));

        /// <summary>The editor's main thread keeps the system culture until its first timer tick,
        /// so a script can run where the decimal separator is a comma; the run's thread takes it on.</summary>
        [Theory]
        [InlineData("alert(0.5 + 1);", "1.5")]
        [InlineData("alert(parseFloat('1.5'));", "1.5")]
        [InlineData("alert(2 * '1.5'); alert(3 / '1.5'); alert(1 == '1.0');", "3|2|true")]
        [InlineData("alert(Math.PI.toFixed(2)); alert(Math.PI.toPrecision(3)); alert(Math.PI.toExponential());", "3.14|3.14|3.141593E+000")]
        public void CommaDecimalCulture(string Script, string Expected)
        {
            var Culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try { Assert.Equal(Expected, Run(Script)); }
            finally { CultureInfo.CurrentCulture = Culture; }
        }

        [Theory]
        [InlineData("var b = 2; alert(10 + 2 * 3); alert(10 + 100 / 100); alert(1 - b * 3); alert(2 * 3 + 4 * 5); alert(20 - 2 - 3);", "16|11|-5|26|15")]
        [InlineData("var a = 3; var x = -1; alert(\"a\" + 2 * 3); alert(2 - -a); alert(a * -2 + 1); alert(-a + 10 % 4); alert(x);", "a6|5|-5|-1|-1")]
        [InlineData("var o = new Object(); o.b = 4; function f(v) { return v * 2; } var r = new Array(1, 2); alert(o.b + f(3) * 2 - 1); alert(r[1] * 3 + r.length);", "15|8")]
        [InlineData("var i = 1; var j = i++ + 2 * i; var s = 1; s += 2 * 3; s -= 1 + 1; alert(j + ',' + i + ',' + s); alert(1 + 2 * 3 == 7 && 10 - 4 / 2 > 7);", "5,2,5|true")]
        [InlineData("function f(x, y) { return x + ',' + y; } alert(f(1 + 2 * 3, 4)); var t = 0; for (var i = 10 - 2 * 3; i < 7 - 1 * 1; i++) t += i; alert(t);", "7,4|9")]
        public void Precedence(string Script, string Expected) => Assert.Equal(Expected, Run(Script));

        [Fact]
        public void NegativeScriptTimeoutTurnsTheTimeoutOff()
        {
            PeldeLia.SoftwareSettings.SetInteger("ScriptTimeout", -1);
            Evaluate.UpdateTimeout();
            try { Assert.Equal("ran", Run("alert('ran');")); }
            finally { PeldeLia.SoftwareSettings.SetString("ScriptTimeout", null); Evaluate.UpdateTimeout(); }
        }

        [Fact]
        public void ForHeaderWithAnIncrementHasThreeParts()
        {
            var Root = new Block(null, Make(), null, -1);
            Parse.Script(Root, "for (var i = 0; i < 3; i++) alert(i);", false, "Test");
            Assert.Equal(3, ((ForBlock)Root.Element(0)).ForBracket.Count);
        }
    }
}
