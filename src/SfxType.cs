/// <summary>
/// Add new effects last so existing inspector selections keep their sounds.
/// </summary>
public enum SfxType
{
    HitHero,   // 캐릭터 피격
    HitEnemy,  // 적 피격
    Miss,      // 미스
    Victory,   // 전투에서 승리
    Defeat,    // 전투에서 패배
    BuffLevelUp, // 버프 레벨 업
    MetaLevelUp, // 메타 레벨 업
    DebuffReceived
}
