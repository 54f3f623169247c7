// 영웅 스탯 종류
public enum HeroStatKind
{
    /// <summary>
    /// Keep this order, because inspector-assigned values are saved by position.
    /// </summary>
    Health,
    Damage,
    AimSpeed,
    Precision,
    CritSize,
    BarLength,
    DefenseSize,
    HealSize
}
