// Stand-in of the Spine runtime's core types (Spine namespace), which draw skeletal animations.
// Nothing is drawn here: a Skeleton holds what the game sets on it (flip, colour, skin) and its
// SkeletonData, which holds no skins since there are no skeleton assets. The game drives unit
// animations through UnityEngine.Animator and subscribes to no Spine animation events, so the
// animation state is a type only.
namespace Spine {
	public class Skin {
	}

	public class SkeletonData {
		/// <summary>Null: with no skeleton assets, no skin has that name.</summary>
		public Skin FindSkin(string skinName) {
			return null;
		}
	}

	public class Skeleton {
		internal SkeletonData data;

		public bool FlipX { get; set; }
		public Skin Skin { get; private set; }
		public float R = 1f, G = 1f, B = 1f, A = 1f;

		public Skeleton(SkeletonData data) {
			this.data = data;
		}

		public void SetSkin(Skin newSkin) {
			Skin = newSkin;
		}

		/// <summary>There are no slots without skeleton assets, so there is no pose to reset.</summary>
		public void SetSlotsToSetupPose() {
		}
	}

	public class AnimationState {
	}

	public class AtlasPage {
	}
}
