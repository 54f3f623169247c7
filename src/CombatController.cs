using TMPro;
using UnityEngine;

/// <summary>
/// Бой с текущим врагом: замечает, что герой остановился у врага (HeroMover.IsInCombat), запускает
/// мини-игру атаки, по таймеру бьёт героя врагом, принимает попадания героя и по убийству выдаёт награду.
/// </summary>
public class CombatController : MonoBehaviour
{
    public static CombatController Instance { get; private set; }

    [Tooltip("Компонент перемещения героя — по нему видно, что бой начался, и через него герой идёт дальше")]
    [SerializeField] private HeroMover heroMover;

    [Tooltip("Текст с именем и здоровьем текущего врага")]
    [SerializeField] private TMP_Text enemyLabel;

    private EnemyStats enemy;
    private float attackTimer;
    private float blockFraction;
    private bool fighting;
    private bool awaitingReward;

    private void Awake()
    {
        Instance = this;
        enemyLabel.text = "";
    }

    private void Update()
    {
        if (!fighting)
        {
            // A dead hero keeps IsInCombat until the next run, so HP guards against a restart.
            if (heroMover.IsInCombat && !awaitingReward && heroMover.CurrentEnemy != null && HeroStats.Instance.CurrentHP > 0)
                BeginFight();
            return;
        }

        // The enemy can vanish with a level reload.
        if (enemy == null)
        {
            EndFight();
            return;
        }

        attackTimer -= Time.deltaTime;
        if (attackTimer <= 0f)
        {
            attackTimer = enemy.AttackCooldown;
            EnemyAttack();
        }
    }

    private void BeginFight()
    {
        enemy = heroMover.CurrentEnemy.GetComponent<EnemyStats>();
        attackTimer = enemy.AttackCooldown;
        blockFraction = 0f;
        fighting = true;
        RefreshLabel();
        AttackMinigameController.Instance.BeginCombat();
    }

    private void EndFight()
    {
        fighting = false;
        enemyLabel.text = "";
        AttackMinigameController.Instance.EndCombat();
    }

    /// <summary>Удар врага: урон с надбавкой дебафа, уменьшенный накопленным блоком, который на этом тратится.</summary>
    private void EnemyAttack()
    {
        HeroStats hero = HeroStats.Instance;
        float multiplier = (1f + DebuffManager.Instance.EnemyDamageBonus) * (1f - blockFraction);
        blockFraction = 0f;
        hero.TakeDamage(Mathf.RoundToInt(enemy.Damage * multiplier));
        SfxManager.Instance?.Play(SfxType.HitHero);
        HitImpactSpawner.Instance?.Spawn();

        if (hero.CurrentHP <= 0)
        {
            EndFight();
            RunManager.Instance.OnHeroDied();
        }
    }

    /// <summary>Попадание героя по врагу. На убийстве мини-игра завершается до возврата из метода.</summary>
    public void ApplyHeroHit(int damage)
    {
        if (!fighting)
            return;

        enemy.TakeDamage(damage);
        enemy.GetComponent<EnemySpriteView>()?.PlayHitShake();
        RefreshLabel();

        if (enemy.CurrentHP > 0)
            return;

        EndFight();
        awaitingReward = true;
        SfxManager.Instance?.Play(SfxType.Victory);
        RunManager.Instance.AddXP(enemy.XpReward);
        BuffManager.Instance.PresentRewardChoice(OnRewardChosen);
    }

    /// <summary>Блок доли следующего удара врага (0.5 = половина урона).</summary>
    public void GrantBlock(float fraction)
    {
        blockFraction = Mathf.Max(blockFraction, fraction);
    }

    private void OnRewardChosen()
    {
        awaitingReward = false;
        heroMover.ExitCombat();
        EnemySpawner.Instance.OnEnemyKilled();
        // Restarts the walking loop that stopped when combat began.
        heroMover.SetCanMove(true);
    }

    private void RefreshLabel()
    {
        enemyLabel.text = $"{enemy.DisplayName}: {enemy.CurrentHP}/{enemy.MaxHP} HP";
    }
}
