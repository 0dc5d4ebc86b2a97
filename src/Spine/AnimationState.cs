namespace Spine {
	/// <summary>Controls blending between two poses.</summary>
	public enum MixDirection {
		/// <summary>
		/// In is 0, so a field that was never set mixes in.
		/// </summary>
		In, Out
	}

	/// <summary>How the mix is applied for a pose that is not present for any animations in the mix.</summary>
	public enum MixPose {
		/// <summary>Use the setup pose.</summary>
		Setup,

		/// <summary>Use the current pose. Without animation layering, the value is left unchanged or mixed
		/// out.
		/// <p>
		/// Using this setting disables animation layering, so that animations keyed in lower layers
		/// can not have an effect at the same time animations are keyed in higher layers. This
		/// feature (off by default) allows clearing the {@link Skeleton} pose, setting the draw order, activating
		/// constraints, etc.</summary>
		Current,

		/// <summary>When animation layering is disabled, use the current pose. With animation layering enabled,
		/// clear the pose so it is not affected by animations keyed in lower layers.</summary>
		CurrentLayered
	}

}
