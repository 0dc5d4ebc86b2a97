/// <summary>
/// Values are Head 1, Tail 2, BothHT 3, Rolling 4 and BothTH 7, which is Rolling plus BothHT.
/// </summary>
public enum UICoinState
{
    None, Head, Tail, BothHT = (1 << 1) + Head, BothTH = (1 << 2) + (1 << 1) + Head, Rolling = 1 << 2
}
