/*
 * Data for one side of a coin: identity, level, rank, element, cast and cooldown values. PlayMagic
 * hands this object to MagicManager and returns its result.
 */
using UnityEngine;

public class Magic : CoinSide {

    public string unitNo;
	public float magicValue;				// Cast damage or cast spell.
	public float castTime;
	public float coolTime;					// Total cool time
	public float startCoolTime;				// If less than 0, use magic.
	
	public string magicObjectId;

	// Property
	public string no {
		get;
		set;
	}

	public int level {
		get;
		set;
	}

	public long experience {
		get;
		set;
	}

	public string name {
		get;
		set;
	}

	public string description {
		get;
		set;
	}

	public CoinKind kind {
		get;
		set;
	}
	
	public CoinRank rank {
		get;
		set;
	}

	public ElementType type {
		get;
		set;
	}

	public string objectId {
		get;
		set;
	}

    public bool PlayMagic()
    {
        return MagicManager.instance.PlayMagic(this);
    }
}
