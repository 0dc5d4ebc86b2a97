public enum UnitCondition
{
    None = 0,
    /// <summary>
    /// Bit 12 (4096) marks debuffs and the low bits pick the effect, so Rooted is 4097.
    /// </summary>
    Rooted = (1 << 12) + 1,                         // 속박
    Blind = (1 << 12) + (1 << 1),                   // 실명
    /// <summary>
    /// Stunned is 4111, a superset of Rooted's and Blind's bits, so a bit test for either also
    /// matches Stunned.
    /// </summary>
    Stunned = (1 << 12) + (1 << 1) + (1 << 2) + (1 << 3) + 1,  // 기절
    AttackSlow = (1 << 12) + (1 << 4),              // 공격속도 감소
    MoveSlow = (1 << 12) + (1 << 5),                // 이동속도 감소
    DamageDown = (1 << 12) + (1 << 6),              // 공격력 감소
    ElementDown = (1 << 12) + (1 << 7),             // 속성공격력 감소
    HealthDown = (1 << 12) + (1 << 8),              // 체력 감소

    /// <summary>
    /// Confusion uses bit 16 (69632 in all), which is outside Multiple's mask.
    /// </summary>
    Confusion = (1 << 12) + (1 << 16),              // 혼란

    /// <summary>
    /// Bit 13 (8192) marks buffs.
    /// </summary>
    Shield = (1 << 13) + 1,                         // 보호막
    ImmuneDebuff = (1 << 13) + (1 << 1),            // 디버프 면역
    /// <summary>
    /// Invincibility is 8195, so it contains both the Shield and ImmuneDebuff bits.
    /// </summary>
    Invincibility = (1 << 13) + (1 << 1) + 1,       // 무적
    AttackFast = (1 << 13) + (1 << 2),              // 공격속도 증가
    MoveFast = (1 << 13) + (1 << 3),                // 이동속도 증가
    DamageUp = (1 << 13) + (1 << 4),                // 공격력 증가
    ElementUp = (1 << 13) + (1 << 5),               // 속성공격력 증가
    HealthUp = (1 << 13) + (1 << 6),                // 체력 증가

    /// <summary>
    /// Multiple is 65535, all of bits 0 to 15, covering both group bits 12 and 13.
    /// </summary>
    Multiple = (1 << 16) - 1,

    Recovery = (1 << 13) + (1 << 7),     // 재생
    InstantHeal = (1 << 13) + (1 << 8),     // 즉시 치료
    Vampire = (1 << 13) + (1 << 9),  // 흡혈
}
