/// <summary>
/// Характеристики врага — висят на префабе врага и заполняются из EnemyDataSO при спавне.
/// </summary>
public class EnemyStats : EntityStats
{
    public float AttackCooldown { get; private set; }
    public int XpReward { get; private set; }
    public string DisplayName { get; private set; }

    /// <summary>Берёт HP, урон, задержку атаки, награду и имя из данных врага и заполняет здоровье.</summary>
    public void Initialize(EnemyDataSO data)
    {
        maxHP = data.maxHP;
        damage = data.damage;
        AttackCooldown = data.attackCooldown;
        XpReward = data.xpReward;
        DisplayName = data.displayName;
        ResetHP();
    }
}
