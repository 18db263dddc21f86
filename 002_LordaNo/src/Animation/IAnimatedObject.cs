namespace LordaNo.Animation
{
	/// <summary>
	/// IAnimatedObject. This interface allows external control of an object.
	/// </summary>
	public interface IAnimatedObject
	{
		/// <summary>
		/// Update. Update the object to its next state.
		/// </summary>
		/// <param name="TimeChange">
		/// TimeChange. This is the time in milliseconds since the last update call.
		/// </param>
		/// <param name="MovieSpeed">
		/// MovieSpeed. This is the movie speed where 1.0 is normal speed, 2.0 is twice as fast and 0.5 is half as fast.
		/// </param>
		void Update(double TimeChange, double MovieSpeed);

		/// <summary>
		/// Reset. Return to the initial state of the object.
		/// Called when the user presses back and returns to a scene.
		/// </summary>
		void Reset();

		/// <summary>
		/// Adds a sprite as a further state of this object.
		/// </summary>
		void AddState(Sprite S);
	}
}
