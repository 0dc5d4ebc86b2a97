/*
 * Holds a named currency amount with persistence and change notification. When update is true, Add
 * and Use report the change to DataManager, then adjust value and fire changeCallback. Money.Get
 * resolves a name against the current user's two gems. MoneyHistory records gem movements, and Use
 * writes one for each persisted pink gem spend.
 */
using UnityEngine;
using UnityEngine.UI;

public class Money {

    public long value;
    public EventDelegate changeCallback;
    public string moneyName = string.Empty;

    public Money (string name, long initValue) {
        moneyName = name;
        value = initValue;
        changeCallback = new EventDelegate ();
    }

    public static Money blueGem {
        get {
            return User.instance.blueGem;
        }
    }
    
    public static Money pinkGem {
        get {
            return User.instance.pinkGem;
        }
    }

    /// <summary>
    /// Returns null when the name matches neither gem.
    /// </summary>
    public static Money Get(string name) {
        if (blueGem.moneyName == name) {
            return blueGem;
        } else if (pinkGem.moneyName == name) {
            return pinkGem;
        }
        return null;
    }
    
    /// <summary>
    /// The change is reported before value is updated, and the return value is the new total.
    /// </summary>
    public long Add (string context, long addMoney, bool update = true) {

        if (update) {
            DataManager.instance.UpdateMoney (this, context, addMoney);
        }

        value += addMoney;

        if (changeCallback != null) {
            changeCallback.Execute ();
        }

        return value;
    }


    public long Use (string context, long useMoney, bool update = true) {
        // Insufficient funds return -1 and change nothing, which callers can tell apart from a
        // zero balance.
        if (value < useMoney) {
            return -1;
        }

        if (update) {
            if (this == pinkGem) {
                // The record stores the balance after the spend and a negative count. With value
                // 100 and useMoney 30, it holds 70 and -30.
                ItemManager.instance.AddPayment(new MoneyHistory(context, (int)(value - useMoney), -(int)useMoney, System.DateTime.Now), true);
            }
            DataManager.instance.UpdateMoney (this, context, -useMoney);
        }

        value -= useMoney;

        if (changeCallback != null) {
            changeCallback.Execute ();
        }

        return value;
    }
}

public struct MoneyHistory {

    public int historyNo;
    public string context;
    public float payment;
    public string currencyCode;
    public int count;
    public int ownedCount;
    public System.DateTime writtenDate;

    public MoneyHistory(string ctxt, int finalCount, int c, System.DateTime date) {
        historyNo = 0;
        context = ctxt;
        payment = 0;
        currencyCode = string.Empty;
        count = c;
        ownedCount = finalCount;
        writtenDate = date;
    }

    public MoneyHistory(string ctxt, float pay, string code, int gemCount, System.DateTime date) {
        historyNo = 0;
        context = ctxt;
        payment = pay;
        currencyCode = code;
        count = gemCount;
        // ownedCount is the pink gem balance at the moment the record is built.
        ownedCount = (int)Money.pinkGem.value;
        writtenDate = date;
    }
    
}
