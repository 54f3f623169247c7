/// <summary>
/// Names seven debuffs, each ending in a percentage, numbered 0–6 in declaration order.
/// </summary>
public enum DebuffType
{
    DamageDown25,
    AimSpeedDown25,
    BarLengthUp25,
    CritMayNotAppearUp25,
    DebuffChanceUp25,
    EnemyDamageUp30,
    BaseShrinkSpeedUp25
}
