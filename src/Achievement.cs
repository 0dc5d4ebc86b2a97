/// <summary>
/// 업적 데이타
/// </summary>
public class Achievement : Quest
{
    /// <summary>
    /// 업적 고유 번호
    /// </summary>
    public string achieveNo = string.Empty;
    /// <summary>
    /// 업적고유번호(AA00001)
    /// </summary>
    public string achieveID = string.Empty;
    /// <summary>
    /// 업적 점수.
    /// </summary>
    public int score;
    /// <summary>
    /// 완료 후 다음 업적 번호.
    /// </summary>
    public string[] nextAchieves;

    public void SetNextAchievements(string achvNos)
    {
        // Splits the comma separated list given in achvNos into the next achievement numbers,
        // replacing any earlier list.
        nextAchieves = Commons.ParseAll(achvNos, ',');
    }
}
