using System;

namespace LordaNo.CustomValues
{
	/// <summary>
	/// Define attributes for an editable property
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public class EditableAttribute : System.Attribute
	{
		public EditableAttribute()
		{ }

		/// <summary>
		/// Max defaults to int.MaxValue and Min to 0, so an unset range does not limit positive
		/// values.
		/// </summary>
		private int MyMax = int.MaxValue;
		private int MyMin;
		private string[] MyRequires;
		private string[] MyRequiresValue;
		private string[] MyChoice;
		private string[] MyVariables;
		private bool MyReadOnly = false;
		private bool MyMultiLine = false;
		private bool MyCustom = false;
		private bool MyAllowAlpha = false;
		/// <summary>
		/// Version defaults to 1.
		/// </summary>
		private int MyVersion = 1;
		private bool MyXY = false;
		/// <summary>
		/// IsPercent defaults to true, so a property holding an absolute number must set it to
		/// false.
		/// </summary>
		private bool MyIsPercent = true;
		private string MyIcon;
		/// <summary>
		/// The fields hold the values set as named arguments when the attribute is applied. The
		/// Requires and RequiresValue lists are meant to be read together, as described on each
		/// property below.
		/// </summary>
		private string MyHelp;

		/// <summary>
		/// Image for Help
		/// </summary>
		public string Help { get { return MyHelp; } set { MyHelp = value; } }

		/// <summary>
		/// Image for Icon used in Attributes and Tools
		/// </summary>
		public string Icon { get { return MyIcon; } set { MyIcon = value; } }

		/// <summary>
		/// Is this value used for physical placement
		/// </summary>
		public bool XY { get { return MyXY; } set { MyXY = value; } }

		/// <summary>
		/// Is this value a un-named custom value
		/// </summary>
		public bool Custom { get { return MyCustom; } set { MyCustom = value; } }

		/// <summary>
		/// Allow alpha channel in color
		/// </summary>
		public bool AllowAlpha { get { return MyAllowAlpha; } set { MyAllowAlpha = value; } }

		/// <summary>
		/// Does this value represent a percent as opposed to actual values
		/// </summary>
		public bool IsPercent { get { return MyIsPercent; } set { MyIsPercent = value; } }
		
		/// <summary>
		/// Can this value be edited with multi lines
		/// </summary>
		public bool MultiLine { get { return MyMultiLine; } set { MyMultiLine = value; } }
		
		/// <summary>
		/// Is this value read only
		/// </summary>
		public bool ReadOnly { get { return MyReadOnly; } set { MyReadOnly = value; } }
		
		/// <summary>
		/// Is this value a list of variables
		/// </summary>
		public string[] Variables { get { return MyVariables; } set { MyVariables = value; } }
		
		/// <summary>
		/// What are the possible choices
		/// </summary>
		public string[] Choice { get { return MyChoice; } set { MyChoice = value; } }

		/// <summary>
		/// Is this only visible if another attribute is set
		/// </summary>
		public string[] Requires { get { return MyRequires; } set { MyRequires = value; } }
		
		/// <summary>
		/// List of acceptable values of required attribute
		/// </summary>
		public string[] RequiresValue { get { return MyRequiresValue; } set { MyRequiresValue = value; } }

		/// <summary>
		/// Version information
		/// </summary>
		public int Version { get { return MyVersion; } set { MyVersion = value; } }
		
		/// <summary>
		/// Maximum allowable number
		/// </summary>
		public int Max { get { return MyMax; } set { MyMax = value; } }

		/// <summary>
		/// Minimum allowable number
		/// </summary>
		public int Min { get { return MyMin; } set { MyMin = value; } }
	}
}
