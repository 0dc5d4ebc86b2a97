namespace AnimationOrTween
{
	/// <summary>
	/// Direction animation is supposed to play.
	/// </summary>

	public enum Direction
	{
		Reverse = -1,
		/// <summary>
		/// Toggle sits at 0 between Reverse and Forward, so negating Forward gives Reverse.
		/// </summary>
		Toggle = 0,
		Forward = 1,
	}
}
