// Stand-in of the spine-unity components (Spine.Unity namespace), which render Spine skeletons in
// Unity. Nothing is rendered: SkeletonRenderer/SkeletonAnimator hold the Skeleton the game flips,
// tints and re-skins. With no skeleton data assets, the Skeleton gets empty SkeletonData on Awake.
using UnityEngine;

namespace Spine.Unity {
	public class SkeletonRenderer : MonoBehaviour {
		public Skeleton skeleton;

		public virtual void Awake() {
			skeleton = new Skeleton(new SkeletonData());
		}
	}

	public class SkeletonAnimator : SkeletonRenderer {
	}

	public class SkeletonDataAsset : ScriptableObject {
	}

	public class MeshGenerator {
	}

	public static class SkeletonExtensions {
		public static void SetColor(this Skeleton skeleton, Color color) {
			skeleton.R = color.r;
			skeleton.G = color.g;
			skeleton.B = color.b;
			skeleton.A = color.a;
		}
	}
}
