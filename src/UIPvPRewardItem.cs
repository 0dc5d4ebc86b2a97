/*
 * Draws one reward row from a PvPClass: "Weekly" entries show a sprite named by objectId and a
 * count, other entries place the reward item, or each item of a package, into the rewards slots.
 */
using UnityEngine;

public class UIPvPRewardItem : MonoBehaviour {
	public UISprite rewardClass;
	public UILabel rewardName;
	public GameObject[] rewards;
	public UILabel rewardCount;

	public PvPClass pvpRewardClass {
		set {
			rewardName.text = value.pvpRankName;
			if(value.pvpRankType == "Weekly") {
				if(rewardClass != null)rewardClass.spriteName = value.objectId;
				rewardCount.text = value.rewardCount.ToString();
			} else {
				Item reward = value.reward;
				if(reward.itemType == ItemType.Package) {
					ItemPack pack = reward as ItemPack;
					for(int i = 0; i < rewards.Length; i++) {
						// Slots past the package's item count are emptied: 2 items in 3 slots fill
						// slots 0 and 1 and clear slot 2; items beyond the slot count are not
						// shown.
						if(pack.itemList.Count <= i) {
							NGUITools.DestroyChildren(rewards[i].transform);
							continue;
						}
						pack.itemList[i].Show(Vector3.zero, rewards[i].transform, 0.5f, 1f);
					}
				} else {
					for(int i = 0; i < rewards.Length; i++) {
						if(i > 0) {
							NGUITools.DestroyChildren(rewards[i].transform);
							continue;
						}
						reward.Show(Vector3.zero, rewards[i].transform, 0.5f, 1f);
					}
				}
			}
		}
	}
}
