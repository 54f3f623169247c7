/// <summary>
/// Names eight sound events, HitHero through DebuffReceived, valued 0–7 in order.
/// </summary>
public enum SfxType
{
    HitHero,
    HitEnemy,
    Miss,
    Victory,
    Defeat,
    BuffLevelUp,
    MetaLevelUp,
    DebuffReceived
}
