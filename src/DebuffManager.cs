using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Дебафы забега: промах может наложить случайный дебаф, синие карточки смягчают, снимают
/// или делают дебафы реже. Каждый дебаф хранит долю своего действия (1 = в полную силу),
/// смягчение и снятие возвращают эту долю обратно.
/// </summary>
public class DebuffManager : MonoBehaviour
{
    public static DebuffManager Instance { get; private set; }

    [Tooltip("Базовый шанс получить дебаф при промахе (0..1)")]
    [SerializeField, Range(0f, 1f)] private float baseDebuffChance = 0.3f;

    [Tooltip("Текст со списком активных дебафов")]
    [SerializeField] private TMP_Text label;

    private class ActiveDebuff
    {
        public DebuffType type;
        public float strength = 1f;
    }

    private readonly List<ActiveDebuff> active = new List<ActiveDebuff>();
    private float chanceReduction;

    /// <summary>Шанс, что у новой базы не будет крита (каждый дебаф — +25%).</summary>
    public float CritSkipChance => Strength(DebuffType.CritMayNotAppearUp25) * 0.25f;
    /// <summary>Надбавка к урону врага (каждый дебаф — +30%), её читает CombatController.</summary>
    public float EnemyDamageBonus => Strength(DebuffType.EnemyDamageUp30) * 0.3f;
    /// <summary>Надбавка к скорости сжатия базовых мишеней (каждый дебаф — +25%), её читает AttackTargetView.</summary>
    public float BaseShrinkSpeedBonus => Strength(DebuffType.BaseShrinkSpeedUp25) * 0.25f;
    /// <summary>Итоговый шанс дебафа при промахе.</summary>
    private float DebuffChance => Mathf.Clamp01(baseDebuffChance + Strength(DebuffType.DebuffChanceUp25) * 0.25f - chanceReduction);

    private void Awake()
    {
        Instance = this;
        RefreshLabel();
    }

    /// <summary>Промах: с шансом DebuffChance накладывается случайный дебаф.</summary>
    public void RollForDebuff()
    {
        if (Random.value >= DebuffChance)
            return;

        DebuffType type = (DebuffType)Random.Range(0, System.Enum.GetValues(typeof(DebuffType)).Length);
        active.Add(new ActiveDebuff { type = type });
        ApplyShare(type, 1f);
        SfxManager.Instance?.Play(SfxType.DebuffReceived);
        RefreshLabel();
    }

    /// <summary>Новый забег: дебафы и снижение шанса сбрасываются. Слой дебафов характеристик сбрасывает HeroStats.ResetRunModifiers.</summary>
    public void ResetRun()
    {
        active.Clear();
        chanceReduction = 0f;
        RefreshLabel();
    }

    /// <summary>Смягчает до двух разных случайных дебафов на долю fraction от их текущей силы.</summary>
    public void MitigateTwoRandom(float fraction)
    {
        List<ActiveDebuff> candidates = new List<ActiveDebuff>(active);
        for (int i = 0; i < 2 && candidates.Count > 0; i++)
        {
            int index = Random.Range(0, candidates.Count);
            ActiveDebuff debuff = candidates[index];
            candidates.RemoveAt(index);

            float removed = debuff.strength * fraction;
            debuff.strength -= removed;
            ApplyShare(debuff.type, -removed);
        }
        RefreshLabel();
    }

    /// <summary>Снимает один случайный дебаф целиком.</summary>
    public void RemoveOneRandom()
    {
        if (active.Count == 0)
            return;

        ActiveDebuff debuff = active[Random.Range(0, active.Count)];
        active.Remove(debuff);
        ApplyShare(debuff.type, -debuff.strength);
        RefreshLabel();
    }

    /// <summary>Дебафы до конца забега появляются реже на amount (0.1 = на 10%).</summary>
    public void AddRunDebuffChanceReduction(float amount)
    {
        chanceReduction += amount;
    }

    /// <summary>Суммарная сила всех дебафов этого типа.</summary>
    private float Strength(DebuffType type)
    {
        float sum = 0f;
        foreach (ActiveDebuff debuff in active)
        {
            if (debuff.type == type)
                sum += debuff.strength;
        }
        return sum;
    }

    /// <summary>Накладывает (или при отрицательной доле снимает) часть действия дебафа на слой дебафов характеристик героя.
    /// Остальные типы читаются через свойства выше.</summary>
    private static void ApplyShare(DebuffType type, float share)
    {
        HeroStats hero = HeroStats.Instance;
        switch (type)
        {
            case DebuffType.DamageDown25:
                hero.DamageStat.AddDebuffPercent(-0.25f * share);
                break;
            case DebuffType.AimSpeedDown25:
                hero.AimSpeedStat.AddDebuffPercent(-0.25f * share);
                break;
            case DebuffType.BarLengthUp25:
                hero.BarLengthStat.AddDebuffPercent(0.25f * share);
                break;
        }
    }

    private void RefreshLabel()
    {
        if (active.Count == 0)
        {
            label.text = "";
            return;
        }

        List<string> lines = new List<string> { "Дебафы:" };
        foreach (ActiveDebuff debuff in active)
            lines.Add(Describe(debuff));
        label.text = string.Join("\n", lines);
    }

    private static string Describe(ActiveDebuff debuff)
    {
        // Shows the effect that is still in force, e.g. a halved -25% reads -12.5%.
        float s = debuff.strength;
        switch (debuff.type)
        {
            case DebuffType.DamageDown25: return $"Урон -{25f * s:0.#}%";
            case DebuffType.AimSpeedDown25: return $"Скорость прицела -{25f * s:0.#}%";
            case DebuffType.BarLengthUp25: return $"Полоска длиннее на {25f * s:0.#}%";
            case DebuffType.CritMayNotAppearUp25: return $"Крит может не появиться: +{25f * s:0.#}%";
            case DebuffType.DebuffChanceUp25: return $"Шанс дебафа +{25f * s:0.#}%";
            case DebuffType.EnemyDamageUp30: return $"Урон врагов +{30f * s:0.#}%";
            case DebuffType.BaseShrinkSpeedUp25: return $"Базовые мишени сжимаются быстрее на {25f * s:0.#}%";
            default: return debuff.type.ToString();
        }
    }
}
