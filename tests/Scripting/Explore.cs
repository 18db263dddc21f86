using System;
using System.Collections.Generic;
using System.IO;
using LordaNo.Scripting;
using LordaNo.Scripting.Objects;
using Xunit;

namespace Tests.Scripting
{
    public class Explore
    {
        static string Run(string Script)
        {
            var Out = new List<string>();
            var E = new Engine(null);
            E.Initialise();
            E.ScriptError += (s, a) => Out.Add("ERROR " + a);
            E.AddScript(Script, "Test");
            E.ScriptAlert += m => Out.Add(m);
            E.ScriptConfirm += m => { Out.Add("confirm:" + m); return true; };
            E.ScriptPrompt += (m, d) => { Out.Add("prompt:" + m + "/" + d); return "answer"; };
            E.Run(false);
            E.Clear();
            return string.Join("|", Out);
        }
        [Fact]
        public void Tree()
        {
            var W = new System.Text.StringBuilder();
            foreach (string Part in File.ReadAllText("/tmp/scr/tree.txt").Split(new[] { "\n====\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                var E = new Engine(null); E.Initialise();
                var B = new LordaNo.Scripting.Blocks.Block(null, E, "T", 1);
                var Errs = Parse.Script(B, Part, true, "T");
                W.Append("### " + Part + "\n=> " + (Errs == null ? "" : string.Join(" | ", Errs)) + "\n" + B.ToString() + "\n");
            }
            File.WriteAllText("/tmp/scr/tree.out", W.ToString());
        }
        [Fact]
        public void Dump()
        {
            var W = new System.Text.StringBuilder();
            foreach (string Part in File.ReadAllText("/tmp/scr/in.txt").Split(new[] { "\n====\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string R;
                try { R = Run(Part); } catch (Exception Ex) { R = "CRASH " + Ex; }
                W.Append("### " + Part.Trim().Replace("\n", " ⏎ ") + "\n=> " + R + "\n");
            }
            File.WriteAllText("/tmp/scr/out.txt", W.ToString());
        }
    }
}
