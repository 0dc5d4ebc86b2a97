/*
 * Collection book coin cell: unlike the base cell, it activates by totalCount instead of
 * haveCount, skips scaleRate and the used marker, and also shows the coin name.
 */
using UnityEngine;

public class UICollectionGridItem : UICoinGridItem {
	
	public UILabel coinNumberLabel;

	public override UICoinBase coin {
		get { return _coin; }
		set {
			_coin = value;
			if (_coin == null) return;
			if (_coin.coinInfo.rank == CoinRank.Legend)
				_coin.transform.localScale *= 0.85f; 
			// Active when totalCount is nonzero, even if haveCount is zero; the count label is
			// blank at zero owned.
			if (_coin.coinInfo.totalCount == 0)
				Activate(false);
			else
				Activate(true);
			if (coinCountLabel != null) {
				if (_coin.coinInfo.haveCount > 0)
					coinCountLabel.text = _coin.coinInfo.haveCount.ToString();
				else
					coinCountLabel.text = string.Empty;
			}
			_coin.transform.SetParent(transform, false);
			_coin.transform.localPosition += Vector3.back * 100f;
			coinNumberLabel.text = _coin.coinInfo.coinName;
		}
	}
}
