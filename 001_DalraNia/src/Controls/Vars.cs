using System;

namespace DalraNia.Controls
{
	/// <summary>
	/// Numbers the stage editor's geometry shares.
	/// </summary>
	static class Vars
	{
		/// <summary>
		/// Degrees times this gives radians.
		/// </summary>
		public const double RadianFactor = Math.PI / 180.0;
	}
}
