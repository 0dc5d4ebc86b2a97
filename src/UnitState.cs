/// <summary>
/// Values are implicit and run from Idle = 0 to Stop = 9. Inserting a member renumbers those
/// after it.
/// </summary>
public enum UnitState
{
    Idle,       // 대기
    Walk,       // 이동
    Attack,     // 공격
    Damaged,    // 데미지
    Dead,       // 사망
    Enter,      // 등장
    Stunned,    // 스턴
    Cast,       // 캐스팅
    Destroy,    // 파괴
    Stop
}
