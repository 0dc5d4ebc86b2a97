namespace AnimationOrTween
{
	/// <summary>
	/// Animation Active/Inactive states.
	/// </summary>

	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay,
		IgnoreDisabledState,
	}

	/// <summary>
	/// Animation Active/Inactive states.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// These values mirror Direction, with -1 for Reverse and 1 for Forward.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
