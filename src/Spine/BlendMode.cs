namespace Spine {
	/// Determines how images are alpha blended. The section of the Spine user guide dealing with blend modes
	/// explains further.
	/// <seealso cref="Slot.BlendMode"/>
	public enum BlendMode {
		/// <summary>
		/// Values are implicit, running from Normal = 0 to Screen = 3, so reordering renumbers
		/// them.
		/// </summary>
		Normal, Additive, Multiply, Screen
	}
}
