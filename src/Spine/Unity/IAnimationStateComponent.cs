namespace Spine.Unity {
	/// <summary>
	/// Arbitrary AnimationState-driven class. Currently it is a placeholder used by some other MonoBehaviours.
	/// </summary>
	public interface IAnimationStateComponent {
		/// <summary>
		/// There is only a getter, so callers can read the AnimationState but cannot replace it.
		/// </summary>
		AnimationState AnimationState { get; }
	}
}
