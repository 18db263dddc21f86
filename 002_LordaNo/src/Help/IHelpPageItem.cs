using System;
using System.Collections.Generic;
using PeldeLia;

namespace LordaNo.Help
{
	/// <summary>
	/// One item on a help page: measured, drawn, clicked and searched by the document viewer.
	/// </summary>
	internal interface IHelpPageItem
	{
		ClickableTypes Clickable { get; }
		Version Version { get; }
		Version MaxVersion { get; }
		string BasicText { get; }
		int Height { get; }
		int PrintHeight { get; }
		bool Click(HCControl Parent, HCPoint P);
		void GetSearchWords(Dictionary<string, int> NewWords);
		bool Contains(List<string> Words);
		void Refresh();
		void Measure(HCGraphics Canvas, int Width, float Scale, bool Print);
		void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search);
	}
}
