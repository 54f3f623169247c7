/// <summary>
/// Names eight hero stats numbered 0–7; inserting a member renumbers later ones.
/// </summary>
public enum HeroStatKind
{
    Health,
    Damage,
    AimSpeed,
    Precision,
    CritSize,
    BarLength,
    DefenseSize,
    HealSize
}
