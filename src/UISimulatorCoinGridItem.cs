/*
 * Grid cell that passes its coin, possibly null, to the simulator's coin replacement.
 */
using UnityEngine;

public class UISimulatorCoinGridItem : MonoBehaviour
{
    public UICoinBase coin;

    public void OnSelectItem()
    {
        SimulatorManager.instance.ReplaceCoin(coin);
    }
}
