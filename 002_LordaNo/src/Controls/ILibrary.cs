namespace LordaNo.Controls
{
	/// <summary>
	/// Library Interface
	/// </summary>
	public interface ILibrary
	{
		/// <summary>
		/// Find an library object Id.
		/// </summary>
		/// <param name="Obj">Object</param>
		/// <returns>Id string.</returns>
		string FindId(object Obj);
	}
}
