namespace Spine.Unity {
	/// <summary>
	/// Arbitrary Skeleton-driven class. Currently it is a placeholder used by some other MonoBehaviours.
	/// </summary>
	public interface ISkeletonComponent {
		/// <summary>
		/// Both members are read-only, and the data asset and the live Skeleton are exposed
		/// separately.
		/// </summary>
		SkeletonDataAsset SkeletonDataAsset { get; }
		Skeleton Skeleton { get; }
	}
}
