/*
 * Holds one board's stats, experience and unit deck. The deck is kept twice, as coin numbers in
 * unitDeckNos and as Coin objects in unitDeck. SetDeck writes the numbers and then calls InitDeck
 * to rebuild the objects before saving. GetBattleScore initializes the deck lazily, then scales
 * the summed coin scores by board level.
 */
using UnityEngine;

public class Board {
	public static Board currBoard {
		get { return User.instance.currBoard; }
	}

	public static int maxUnitCoinCount = 4;
	public static int maxLegendCoinCount = 1;
	public static int maxMagicCount = 2;
	
	
	public static int maxTotalUnitCoinCount {
		get { return maxUnitCoinCount + maxLegendCoinCount; }
	}

	public string boardNo; /// 대전 판 아이디
	public int level; /// 보드 레벨
	public string boardName; // 보드 이름
	public string description; // 보드 설명
	public int portalHealth; /// 포탈 체력
	public int maxMana; /// 최대마나량
	public int startMana; /// 전투시작시 마나
	public float manaRecovery; /// 마나 회복량
	public int maxExp; /// 보드 경험치
	public int currExp; /// 현재 경험치
	public bool isUsable; /// 보드 사용여부
	public int availableCoin; // 사용 가능한 레전드코인 개수
	public string objectId; // 리소스 아이디 (이미지)

	// usingDecks관리용 데이터
	public string[] unitDeckNos; // 서버에 저장할 deck정보
	public Coin[] unitDeck; // 클라이언트에서 사용할 deck정보
	private bool isInited = false;

	/// <summary>
	/// True only when more than maxUnitCoinCount coins are available, so with the default of 4 it
	/// needs at least 5.
	/// </summary>
	public bool isUsableLegendCoin {
		get { return availableCoin > maxUnitCoinCount; }
	}
	
	/// <summary>
	/// A maxExp of 0 turns experience off, and exp that is not positive is ignored. At most one
	/// level is gained per call: with maxExp 100 and currExp 90, adding 30 gives level + 1 and
	/// currExp 20.
	/// </summary>
	public int AddExp(int exp) {
		if(this.maxExp == 0)
			return this.level;
		
		if(exp > 0) {
			this.currExp += exp;
			if(this.currExp >= this.maxExp) {
				this.level++;
				this.currExp -= this.maxExp;
				DataManager.instance.UpdateBoard(this, true);
			} else {
				DataManager.instance.UpdateBoard(this, false);
			}
		}
		return this.level;
	}

	/// <summary>
	/// With no argument, allocates unitDeck to the length of unitDeckNos if needed and reloads only
	/// the slots whose coin number differs. A supplied deck is adopted as is, and unitDeckNos is
	/// left untouched.
	/// </summary>
	public void InitDeck(Coin[] newDeck = null) {
		if(newDeck == null) {
			if(unitDeck == null) {
				unitDeck = new Coin[unitDeckNos.Length];
			}
			for(int i = 0; i < unitDeck.Length; i++) {
				if(unitDeck[i] == null || unitDeck[i].coinNo != unitDeckNos[i]) {
					unitDeck[i] = DataManager.instance.GetCoin(unitDeckNos[i]);
				}
			}
		} else {
			unitDeck = newDeck;
		}
		isInited = true;
	}
	public void SetDeck(Coin[] newDeck) {
		for(int i = 0; i < newDeck.Length;i++) {
			unitDeckNos[i] = newDeck[i].coinNo;
		}
		InitDeck();

		DataManager.instance.SetDeckCoins(unitDeck, this);
	}
	public int GetBattleScore() {
		if(!isInited) InitDeck();
		int boardScore = 0;
		for(int i = 0; i < unitDeck.Length; i++) {
			if(!string.IsNullOrEmpty(unitDeck[i].coinNo))
				boardScore += unitDeck[i].GetBattleScore();
		}

		// Each level above 1 multiplies the score by 1.05: a deck score of 100 at level 3 gives
		// 100 × 1.1025 = 110.25, rounded to 110.
		float levelRate = 1f;
		for(int i = 1; i < level; i++) {
			levelRate *= 1.05f;
		}
		return Mathf.RoundToInt(boardScore * levelRate);
	}
}
