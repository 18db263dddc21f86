/*
 * Holds the program-wide UI theme state: whether the light or dark interface is active, which
 * toolbar icon style is in use, and the pens, brushes and colors drawn from the current
 * GUIDetails. Load reads saved names from SoftwareSettings and parses them into enums. The
 * interface name goes through the Interface setter, so CurrentGUI and OnInterfaceChanged follow
 * it. Non-default interface and icon values are kept only while Keyboard.F5 is true; otherwise the
 * getters fall back to Light and IconsBigText. Most theme properties read CurrentGUI on every
 * access, so they follow an interface switch without being refreshed.
 */
using System;
using PeldeLia;

namespace PeldeLia.Utilities
{
public class ArtColors
{
	/// <summary>
	/// Backing value for Interface; it starts as Light to match CurrentGUI, which starts as
	/// MyLightGUI, and the two are changed together.
	/// </summary>
	static Interfaces MyInterface = Interfaces.Light;
	static ToolbarIcons MyToolbarIcons = ToolbarIcons.IconsBigText;
	static GUIDetails MyLightGUI = new GUIDetails();
	/// <summary>
	/// Becomes CurrentGUI only when the Interface setter accepts Dark.
	/// </summary>
	static GUIDetails MyDarkGUI = new DarkGUIDetails();
	public static GUIDetails CurrentGUI = MyLightGUI;
	/// <summary>
	/// These shadow and ghost pens and brushes are built once from fixed colors and do not change
	/// with the interface.
	/// </summary>
	public static HCBrush ShadowBrush = new HCBrush(new HCColor(75, 0, 0, 0));
	public static HCPen ShadowPen = new HCPen(new HCColor(75, 0, 0, 0));
	public static HCPen LightShadowPen = new HCPen(new HCColor(25, 0, 0, 0));
	public static HCBrush LightShadowBrush = new HCBrush(new HCColor(25, 0, 0, 0));
	public static HCBrush VeryLightShadowBrush = new HCBrush(new HCColor(6, 0, 0, 0));
	public static HCBrush DarkShadowBrush = new HCBrush(new HCColor(125, 0, 0, 0));
	public static HCPen LightGhostPen = new HCPen(new HCColor(25, 255, 255, 255));

public static ToolbarIcons ToolbarIcons
{
	get
	{
		// While F5 is held, the stored style is returned as is; otherwise the getter forces the
		// default.
		if (Keyboard.F5) return MyToolbarIcons;
		// Reading the property can change state: a non-default style is reset, listeners are told,
		// and the interface is resized.
		if (MyToolbarIcons != ToolbarIcons.IconsBigText)
		{
			MyToolbarIcons = ToolbarIcons.IconsBigText;
			if (OnToolbarIconsChanged != null) OnToolbarIconsChanged();
			Art.ResizeInterface();
		}
		return MyToolbarIcons;
	}
	set
	{
		// Without F5 the assignment is silently dropped, so a caller cannot tell whether its value
		// was kept.
		if (Keyboard.F5)
		{
			if (MyToolbarIcons != value)
			{
				MyToolbarIcons = value;
				if (OnToolbarIconsChanged != null) OnToolbarIconsChanged();
				Art.ResizeInterface();
			}
		}
	}
}
/// <summary>
/// Call before the theme is used, since it sets both the interface and the icon style from saved
/// settings.
/// </summary>
public static void Load()
{
	// The saved default is "Dark", but the Interface setter turns it into Light unless F5 is held.
	string LoadInterface = SoftwareSettings.GetString("Interface", "Dark");
	SetInterfaceFromName(LoadInterface);
	string LoadIcons = SoftwareSettings.GetString("ToolbarIcons", "IconsBigText");
	// Writes the field directly, so no OnToolbarIconsChanged event or resize happens during
	// loading; a name that does not parse leaves the previous style.
	try
	{
		MyToolbarIcons = (ToolbarIcons)Enum.Parse(typeof(ToolbarIcons), LoadIcons, true);
	}
	catch {}
}
	public static event VEmpty OnToolbarIconsChanged;
	public static event VEmpty OnInterfaceChanged;

public static HCPen GrabBackPen
{
	get
	{
		return CurrentGUI.BackGrabPen;
	}
}
/// <summary>
/// Matching ignores case, so "dark" selects Dark; a name that does not parse selects Light.
/// </summary>
public static void SetInterfaceFromName(string NewInterface)
{
	try
	{
		Interface = (Interfaces)Enum.Parse(typeof(Interfaces), NewInterface, true);
	}
	catch
	{
		Interface = Interfaces.Light;
	}
}
public static Interfaces Interface
{
	get
	{
		if (Keyboard.F5) return MyInterface;
		if (MyInterface != Interfaces.Light)
		{
			MyInterface = Interfaces.Light;
			CurrentGUI = MyLightGUI;
		}
		return MyInterface;
	}
	set
	{
		// Without F5 every value is replaced by Light, so a request for Dark still ends with the
		// light GUI.
		if (!Keyboard.F5) value = Interfaces.Light;
		if (MyInterface != value)
		{
			MyInterface = value;
			// Only Light and Dark pick a GUI; any other value updates MyInterface and raises the
			// event but keeps the previous CurrentGUI.
			switch (value)
			{
				case Interfaces.Light:
					CurrentGUI = MyLightGUI;
					break;
				case Interfaces.Dark:
					CurrentGUI = MyDarkGUI;
					break;
			}
			// Raised only when the value actually changes, so setting the same interface twice
			// notifies once.
			if (OnInterfaceChanged != null) OnInterfaceChanged();
		}
	}
}

// get the following colors from current interface
public static HCColor Focus { get { return CurrentGUI.Focus; } }
public static HCColor Over { get { return CurrentGUI.Over; } }
public static HCColor Highlight { get { return CurrentGUI.Highlight; } }
public static HCBrush GrabBrush { get { return CurrentGUI.GrabBrush; } }
public static HCBrush HighlightBrush { get { return CurrentGUI.HighlightBrush; } }
public static HCBrush HighlightTextBrush { get { return CurrentGUI.HighlightTextBrush; } }
public static HCColor HighlightText { get { return CurrentGUI.HighlightText; } }
public static HCBrush FocusBrush { get { return CurrentGUI.FocusBrush; } }
public static HCPen FocusPen { get { return CurrentGUI.FocusPen; } }
public static HCBrush OverBrush { get { return CurrentGUI.OverBrush; } }
public static HCPen GrabPen { get { return CurrentGUI.GrabPen; } }
public static HCPen GrabPen2 { get { return CurrentGUI.GrabPen2; } }
public static HCPen GrabLightPen { get { return CurrentGUI.LightGrabPen; } }
public static HCPen GrabHiddenPen { get { return CurrentGUI.HiddenGrabPen; } }

/// <summary>
/// Disabled beats Press, which beats Over; for example Over and Disabled both true gives the
/// disabled brush.
/// </summary>
public static HCBrush GetTextBrush(bool Over, bool Press, bool Disabled)
{
	if (Disabled) return DisabledTextBrush;
	if (Press) return PressTextBrush;
	if (Over) return OverTextBrush;
	return TextBrush;
}
/// <summary>
/// Focus, not Over, selects the over-text brush here; Over alone gives the same brush as the
/// resting state.
/// </summary>
public static HCBrush GetControlTextBrush(bool Over, bool Focus, bool Press, bool Disabled)
{
	if (Disabled) return DisabledTextBrush;
	if (Press) return PressTextBrush;
	if (Focus) return OverTextBrush;
	if (Over) return TextBrush;
	return TextBrush;
}
/// <summary>
/// Same order as GetTextBrush, but the resting state uses level 50 from CurrentGUI instead of the
/// normal text level.
/// </summary>
public static HCBrush GetShortcutTextBrush(bool Over, bool Press, bool Disabled)
{
	if (Disabled) return DisabledTextBrush;
	if (Press) return PressTextBrush;
	if (Over) return OverTextBrush;
	return CurrentGUI.GetBrush(50);
}
/// <summary>
/// Resting help text uses the input text brush, so it matches text in input fields.
/// </summary>
public static HCBrush GetHelpTextBrush(bool Over, bool Press, bool Disabled)
{
	if (Disabled) return DisabledTextBrush;
	if (Press) return PressTextBrush;
	if (Over) return OverTextBrush;
	return InputTextBrush;
}
public static HCColor GetText(bool Over, bool Press, bool Disabled)
{
	if (Disabled) return DisabledText;
	if (Press) return PressText;
	if (Over) return OverText;
	return Text;
}

/// <summary>
/// A box with zero or negative width or height gets a new black brush; ControlFocus, ControlOver
/// and any other unlisted state return null.
/// </summary>
public static HCBrush GetButtonFaceBrush(HCRectangle Box, PushButtonState State)
{
	if ((Box.Width <= 0) || (Box.Height <= 0)) return new HCBrush(HCColors.Black);
	switch (State)
	{
		case PushButtonState.Normal: return ButtonFaceBrush;
		case PushButtonState.Focus: return FocusBrush;
		case PushButtonState.Over: return OverBrush;
		case PushButtonState.Pressed: return PressBrush;
	}
	return null;
}
/// <summary>
/// Like GetButtonFaceBrush, but also handles ControlFocus, drawn like Focus, and ControlOver, drawn
/// with the button-face-over brush.
/// </summary>
public static HCBrush GetButtonFace(HCRectangle Box, PushButtonState State)
{
	if ((Box.Width <= 0) || (Box.Height <= 0)) return new HCBrush(HCColors.Black);
	switch (State)
	{
		case PushButtonState.Normal: return ButtonFaceBrush;
		case PushButtonState.Focus: return FocusBrush;
		case PushButtonState.ControlFocus: return FocusBrush;
		case PushButtonState.Over: return OverBrush;
		case PushButtonState.ControlOver: return ButtonFaceOverBrush;
		case PushButtonState.Pressed: return PressBrush;
	}
	return null;
}
/// <summary>
/// Each call makes a new pen from the state's base color passed through Art.Adjust, with 10 for
/// Normal and 30 for every other listed state.
/// </summary>
public static HCPen GetButtonEdge(HCRectangle Box, PushButtonState State)
{
	if ((Box.Width <= 0) || (Box.Height <= 0)) return new HCPen(HCColors.Black);
	switch (State)
	{
		case PushButtonState.Normal: return new HCPen(Art.Adjust(ButtonFace, 10));
		case PushButtonState.ControlFocus: case PushButtonState.Focus: return new HCPen(Art.Adjust(Focus, 30));
		case PushButtonState.Over: return new HCPen(Art.Adjust(Over, 30));
		case PushButtonState.ControlOver: return new HCPen(Art.Adjust(ButtonFaceOver, 30));
		case PushButtonState.Pressed: return new HCPen(Art.Adjust(Highlight, 30));
	}
	return null;
}

/// <summary>
/// Each property asks CurrentGUI for a color, brush or pen at a fixed level; a color and brush
/// sharing a level, such as ButtonFace and ButtonFaceBrush at 210, match.
/// </summary>
public static HCBrush DialogMenuBrush { get { return CurrentGUI.GetAdjustBrush(255); } }
public static HCPen BorderPen { get { return CurrentGUI.BorderPen; } }
public static HCBrush ControlBrush { get { return CurrentGUI.GetBrush(230); } }
public static HCColor ButtonFace { get { return CurrentGUI.GetColor(210); } }
public static HCBrush ButtonFaceBrush { get { return CurrentGUI.GetBrush(210); } }
public static HCColor ButtonFaceOver { get { return CurrentGUI.GetColor(180); } }
public static HCBrush ButtonFaceOverBrush { get { return CurrentGUI.GetBrush(180); } }
public static HCBrush ControlDarkBrush { get { return CurrentGUI.GetBrush(160); } }
public static HCColor ControlDark { get { return CurrentGUI.GetColor(160); } }
public static HCColor Window { get { return CurrentGUI.GetColor(250); } }
public static HCBrush WindowBrush { get { return CurrentGUI.GetBrush(250); } }
public static HCBrush InfoBrush { get { return CurrentGUI.InfoBrush; } }
/// <summary>
/// The level is computed on each read as 128 plus whatever CurrentGUI.Lighten(-40) returns, so it
/// can differ between the light and dark GUIs.
/// </summary>
public static HCColor AppWorkspace { get { return CurrentGUI.GetColor(128 + CurrentGUI.Lighten(-40)); } }
public static HCBrush AppWorkspaceBrush { get { return CurrentGUI.GetBrush(128 + CurrentGUI.Lighten(-40)); } }
public static HCColor ControlLight { get { return CurrentGUI.GetColor(245); } }
public static HCBrush ControlLightBrush { get { return CurrentGUI.GetBrush(245); } }
public static HCColor ControlLightLight { get { return CurrentGUI.GetColor(255); } }
public static HCBrush ControlLightLightBrush { get { return CurrentGUI.GetBrush(255); } }
public static HCPen ControlLightPen { get { return CurrentGUI.GetPen(245); } }
public static HCPen ControlDarkPen { get { return CurrentGUI.GetPen(160); } }
public static HCColor Control { get { return CurrentGUI.GetColor(220); } }
public static HCColor ScrollBack { get { return CurrentGUI.GetColor(210); } }
public static HCBrush ScrollBackBrush { get { return CurrentGUI.GetBrush(190); } }
public static HCBrush TextBrush { get { return CurrentGUI.GetBrush(0); } }
public static HCPen TextPen { get { return CurrentGUI.GetPen(0); } }
public static HCBrush PressBrush { get { return CurrentGUI.PressBrush; } }
public static HCBrush CarotBrush { get { return CurrentGUI.CarotBrush; } }
public static HCColor Text { get { return CurrentGUI.GetColor(0); } }
public static HCBrush OverTextBrush { get { return CurrentGUI.OverTextBrush; } }
public static HCColor Input { get { return CurrentGUI.Input; } }
public static HCBrush InputBrush { get { return CurrentGUI.InputBrush; } }
public static HCColor InputText { get { return CurrentGUI.InputText; } }
public static HCBrush InputTextBrush { get { return CurrentGUI.InputTextBrush; } }
public static HCPen InputTextPen { get { return CurrentGUI.InputTextPen; } }
/// <summary>
/// Input edges use the shadow variants of CurrentGUI at level 150, not the plain level colors.
/// </summary>
public static HCColor InputEdge { get { return CurrentGUI.GetShadowColor(150); } }
public static HCPen InputEdgePen { get { return CurrentGUI.GetShadowPen(150); } }
public static HCPen InputFocusEdgePen { get { return CurrentGUI.InputFocusEdgePen; } }
public static HCPen InputOverEdgePen { get { return CurrentGUI.InputOverEdgePen; } }
// text
public static HCColor OverText { get { return CurrentGUI.OverText; } }
/// <summary>
/// Pressed text reuses the highlight text brush and color, so pressed and highlighted text look the
/// same.
/// </summary>
public static HCBrush PressTextBrush { get { return CurrentGUI.HighlightTextBrush; } }
public static HCColor PressText { get { return CurrentGUI.HighlightText; } }
/// <summary>
/// Disabled text uses the disabled variant at level 0, the same level TextBrush and Text use.
/// </summary>
public static HCBrush DisabledTextBrush { get { return CurrentGUI.GetDisabledBrush(0); } }
public static HCColor DisabledText { get { return CurrentGUI.GetDisabledColor(0); } }

}
}
