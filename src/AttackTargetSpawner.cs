using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Конфиг одного типа мишеней (база, защита, лечение) — лимит, время жизни,
/// сжатие к концу жизни и вес при выборе.
/// </summary>
[System.Serializable]
public class TargetSpawnConfig
{
    [Tooltip("Максимум одновременно активных мишеней этого типа")]
    public int maxCount = 1;

    [Tooltip("Время жизни мишени, сек — по истечении она исчезает сама")]
    public float lifetimeSeconds = 3f;

    [Tooltip("До какой доли исходного размера мишень сжимается к концу жизни (1 = не сжимается)")]
    [Range(0f, 1f)]
    public float shrinkToFraction = 0.5f;

    [Tooltip("Вес при взвешенном случайном выборе, какой тип заспавнить следующим")]
    public float spawnWeight = 1f;
}

/// <summary>
/// Спавнер мишеней мини-игры атаки. Пул предсоздан под суммарный maxCount всех видов,
/// на бой переиспользуется без пересоздания. Общий минимум активных мишеней на полоске
/// (без учёта крита); позиции случайные. Крит привязан к базе — ни своего минимума, ни своей
/// позиции, только рождается и умирает вместе с ней. Защита/лечение — только при метовом
/// открытии. См. reticle.md.
/// </summary>
public class AttackTargetSpawner : MonoBehaviour
{
    public static AttackTargetSpawner Instance { get; private set; }

    [Tooltip("Единственный префаб мишени — переиспользуется под все типы (Base/Crit/Defense/Heal)")]
    [SerializeField] private AttackTargetView targetPrefab;

    [Tooltip("Минимум одновременно активных мишеней на полоске, не считая крит")]
    [SerializeField] private int minActiveTargets = 4;

    [Tooltip("Сколько случайных позиций пробовать перед тем, как отложить спавн на следующий тик")]
    [SerializeField] private int positionSearchAttempts = 10;

    [Tooltip("Настройки мишени 'Базовый урон'")]
    [SerializeField] private TargetSpawnConfig baseConfig = new TargetSpawnConfig { maxCount = 3 };

    [Tooltip("Настройки мишени 'Защита+удар' (спавнится только если открыта метой)")]
    [SerializeField] private TargetSpawnConfig defenseConfig = new TargetSpawnConfig { maxCount = 1 };

    [Tooltip("Настройки мишени 'Лечение' (спавнится только если открыта метой)")]
    [SerializeField] private TargetSpawnConfig healConfig = new TargetSpawnConfig { maxCount = 1 };

    [Tooltip("Максимум одновременно активных критов (крит не входит в minActiveTargets)")]
    [SerializeField] private int critMaxCount = 1;

    [Tooltip("До какой доли исходного размера сжимается крит к концу жизни своей мишени-базы")]
    [Range(0f, 1f)]
    [SerializeField] private float critShrinkToFraction = 0.5f;

    private readonly List<AttackTargetView> pool = new List<AttackTargetView>();
    private readonly List<AttackTargetView> active = new List<AttackTargetView>();
    private readonly Dictionary<AttackTargetView, AttackTargetView> critByBase = new Dictionary<AttackTargetView, AttackTargetView>();

    /// <summary>Активные мишени, включая криты.</summary>
    public IReadOnlyList<AttackTargetView> ActiveTargets => active;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Every active target must fit in the pool, e.g. 3 + 1 + 1 + 1 = 6. Changing the max
        // counts after Start has no effect on it.
        int poolSize = baseConfig.maxCount + defenseConfig.maxCount + healConfig.maxCount + critMaxCount;
        for (int i = 0; i < poolSize; i++)
        {
            // Parented to the bar so that anchoredPosition uses the bar's coordinates.
            pool.Add(Instantiate(targetPrefab, AttackBar.Instance.RectTransform));
        }
    }

    /// <summary>Старт боя — очистка и первичный спавн до минимума.</summary>
    public void BeginCombat()
    {
        ClearAll();
        FillToMinimum();
    }

    /// <summary>Конец боя — очистка всех активных.</summary>
    public void EndCombat()
    {
        ClearAll();
    }

    /// <summary>Каждый фрейм мини-игры: списание времени, удаление отживших, доспавн минимума.</summary>
    public void Tick(float deltaTime)
    {
        // Iterates over a copy because Remove changes active. The copy may still hold a crit that
        // was already removed together with its base earlier in this loop.
        foreach (AttackTargetView target in active.ToArray())
        {
            target.Tick(deltaTime);
            if (target.IsExpired)
                Remove(target);
        }

        // Refills once more after all removals; Remove already refills on its own, and an extra
        // call is harmless at the minimum.
        FillToMinimum();
    }

    /// <summary>Удар срабатывает — мишень (и привязанный к ней крит) исчезает (reticle.md, Адд. правила).</summary>
    public void NotifyHit(AttackTargetView target)
    {
        Remove(target);
    }

    private void ClearAll()
    {
        // Crits are deactivated too, and critByBase is cleared so that no stale links survive into
        // the next combat.
        foreach (AttackTargetView target in active)
            target.Deactivate();
        active.Clear();
        critByBase.Clear();
    }

    /// <summary>Если мишень — база с привязанным критом, крит исчезает первым; если мишень — крит,
    /// исчезает его база. Затем исчезает сама мишень и идёт доспавн до минимума.</summary>
    private void Remove(AttackTargetView target)
    {
        // A base carries its crit away with it.
        if (critByBase.TryGetValue(target, out AttackTargetView attachedCrit))
        {
            SpawnDestroyEffect(attachedCrit);
            attachedCrit.Deactivate();
            active.Remove(attachedCrit);
            critByBase.Remove(target);
        }
        else if (target.Kind == TargetKind.Crit)
        {
            AttackTargetView ownerBase = FindBaseForCrit(target);
            if (ownerBase != null)
            {
                SpawnDestroyEffect(ownerBase);
                ownerBase.Deactivate();
                active.Remove(ownerBase);
                critByBase.Remove(ownerBase);
            }
        }

        SpawnDestroyEffect(target);
        target.Deactivate();
        active.Remove(target);
        FillToMinimum();
    }

    /// <summary>Разлетающиеся пиксели при уничтожении мишени — позиция и цвет этой конкретной
    /// мишени; сам разлёт — в AttackTargetBurstSpawner.</summary>
    private static void SpawnDestroyEffect(AttackTargetView target)
    {
        AttackTargetBurstSpawner.Instance?.Spawn(target.RectTransform, target.CurrentColor);
    }

    private AttackTargetView FindBaseForCrit(AttackTargetView crit)
    {
        foreach (KeyValuePair<AttackTargetView, AttackTargetView> pair in critByBase)
        {
            if (pair.Value == crit)
                return pair.Key;
        }
        return null;
    }

    private void FillToMinimum()
    {
        int safety = 0;
        // Crits are not counted. Stops at the first failed spawn and retries next tick; the safety
        // counter caps the loop at 50 iterations.
        while (ActiveCount(null) < minActiveTargets && safety++ < 50)
        {
            if (!TrySpawnOne())
                break;
        }
    }

    /// <summary>
    /// Один шаг догоняющего спавна — из FillToMinimum(). Взвешенный случайный выбор типа среди тех,
    /// чьи открытия (и их собственный maxCount) позволяют; затем подбор позиции по типу:
    /// Base пробует случайные позиции, Defense — сначала края (левый, потом правый, потом случайные),
    /// Heal — от центра наружу (extraOffset растёт с индексом попытки).
    /// positionSearchAttempts — общий для всех типов.
    /// </summary>
    private bool TrySpawnOne()
    {
        List<TargetSpawnConfig> configs = new List<TargetSpawnConfig>();
        List<TargetKind> kinds = new List<TargetKind>();

        // configs and kinds are kept parallel, so a single index selects both.
        if (ActiveCount(TargetKind.Base) < baseConfig.maxCount)
        {
            configs.Add(baseConfig);
            kinds.Add(TargetKind.Base);
        }
        // Defense and Heal only spawn once their meta level is at least 1.
        if (MetaProgressionData.Instance.DefenseLevel >= 1 && ActiveCount(TargetKind.Defense) < defenseConfig.maxCount)
        {
            configs.Add(defenseConfig);
            kinds.Add(TargetKind.Defense);
        }
        if (MetaProgressionData.Instance.HealLevel >= 1 && ActiveCount(TargetKind.Heal) < healConfig.maxCount)
        {
            configs.Add(healConfig);
            kinds.Add(TargetKind.Heal);
        }

        // When every unlocked type is at its max, filling stops below the minimum, e.g. min 4 with
        // only Base (max 3) unlocked gives 3.
        if (configs.Count == 0)
            return false;

        int chosenIndex = WeightedPick(configs);
        return TrySpawnKind(kinds[chosenIndex], configs[chosenIndex]);
    }

    /// <summary>Спавн одной мишени заданного типа: свободный экземпляр из пула + подбор позиции.
    /// true — нашёл и заспавнил, false — нет свободного экземпляра или все попытки исчерпаны.</summary>
    private bool TrySpawnKind(TargetKind kind, TargetSpawnConfig config)
    {
        AttackTargetView instance = GetFreeInstance();
        // The pool is exhausted.
        if (instance == null)
            return false;

        float width = AttackBar.Instance.UnitsToPixels(SizeStatFor(kind).Value);
        if (!TryFindPosition(kind, width, out float candidateX))
            return false;

        instance.Activate(kind, candidateX, width, config.lifetimeSeconds, config.shrinkToFraction);
        active.Add(instance);
        if (kind == TargetKind.Base)
            TryAttachCrit(instance, config.lifetimeSeconds);

        return true;
    }

    /// <summary>
    /// Попытка привязать крит к только что заспавненной мишени-базе: лимит по числу (critMaxCount),
    /// открытие метой (CritLevel), шанс на скип (CritSkipChance). Позиция — центр базы, свой фактор
    /// сжатия (critShrinkToFraction), крит НЕ входит в minActiveTargets. Любой провал — молча
    /// (крита просто нет). reticle.md — "крит не входит в..." + "Позиции крита и базы...".
    /// </summary>
    private void TryAttachCrit(AttackTargetView baseInstance, float lifetimeSeconds)
    {
        if (ActiveCount(TargetKind.Crit) >= critMaxCount)
            return;
        if (MetaProgressionData.Instance.CritLevel < 1)
            return;
        // A skip chance comes from DebuffManager; a skip means this base simply has no crit.
        if (Random.value < DebuffManager.Instance.CritSkipChance)
            return;

        AttackTargetView instance = GetFreeInstance();
        if (instance == null)
            return;

        float width = AttackBar.Instance.UnitsToPixels(HeroStats.Instance.CritSizeStat.Value);
        // Centred on the base and not checked for overlap, since crits are excluded from occupied
        // slots.
        float candidateX = baseInstance.RectTransform.anchoredPosition.x;

        instance.Activate(TargetKind.Crit, candidateX, width, lifetimeSeconds, critShrinkToFraction);
        active.Add(instance);
        critByBase[baseInstance] = instance;
    }

    /// <summary>Двух-этапная проверка, одна на все типы мишеней: кандидат не должен налезать на уже
    /// занятые мишени (криты не учитываются), потом — на позицию/ширину прицела; пробуется по очереди
    /// до <see cref="positionSearchAttempts"/> разных позиций. true — нашёл, x — уже
    /// выбранная позиция.</summary>
    private bool TryFindPosition(TargetKind kind, float width, out float x)
    {
        AttackBar bar = AttackBar.Instance;
        AttackReticle reticle = AttackReticle.Instance;
        float halfWidth = width / 2f;
        // Keeps the whole target inside the bar; if the target is wider than the bar, min exceeds
        // max.
        float min = bar.MinX + halfWidth;
        float max = bar.MaxX - halfWidth;
        RectTransform[] occupied = OccupiedRects();

        for (int attempt = 0; attempt < positionSearchAttempts; attempt++)
        {
            float candidateX = CandidatePosition(kind, attempt, min, max);
            // The reticle is avoided as well, so a new target never appears under it.
            if (!AttackZoneUtility.Overlaps(candidateX, width, occupied) && !AttackZoneUtility.Overlaps(candidateX, width, reticle.PositionX, reticle.Width))
            {
                x = candidateX;
                return true;
            }
        }

        x = 0f;
        return false;
    }

    /// <summary>Очередность попыток по типу — см. <see cref="TrySpawnOne"/>.</summary>
    private float CandidatePosition(TargetKind kind, int attemptIndex, float min, float max)
    {
        switch (kind)
        {
            case TargetKind.Defense:
                // Defense tries the left edge, then the right edge, then random positions.
                if (attemptIndex == 0) return min;
                if (attemptIndex == 1) return max;
                return Random.Range(min, max);
            case TargetKind.Heal:
                // The heal radius grows linearly. With 10 attempts, attempt 0 gives the centre and
                // attempt 5 gives half of maxOffset.
                float maxOffset = Mathf.Max(Mathf.Abs(min), Mathf.Abs(max));
                float extraOffset = Mathf.Lerp(0f, maxOffset, (float)attemptIndex / positionSearchAttempts);
                return Mathf.Clamp(Random.Range(-extraOffset, extraOffset), min, max);
            default:
                return Random.Range(min, max);
        }
    }

    private RectTransform[] OccupiedRects()
    {
        List<RectTransform> rects = new List<RectTransform>();
        foreach (AttackTargetView target in active)
        {
            // Crits sit on their bases, so they are not counted as blocking.
            if (target.Kind == TargetKind.Crit)
                continue;
            rects.Add(target.RectTransform);
        }
        return rects.ToArray();
    }

    private int ActiveCount(TargetKind? kind)
    {
        int count = 0;
        foreach (AttackTargetView target in active)
        {
            // null counts every non-crit target.
            if (kind == null)
            {
                if (target.Kind != TargetKind.Crit)
                    count++;
            }
            else if (target.Kind == kind.Value)
            {
                count++;
            }
        }
        return count;
    }

    private AttackTargetView GetFreeInstance()
    {
        foreach (AttackTargetView target in pool)
        {
            // An instance is free when it is not in active.
            if (!active.Contains(target))
                return target;
        }
        return null;
    }

    /// <summary>ModifiableStat, из которого берётся ширина мишени данного типа, — в тех же юнитах, что и прицел (см. reticle.md).</summary>
    private static ModifiableStat SizeStatFor(TargetKind kind)
    {
        return kind switch
        {
            TargetKind.Base => HeroStats.Instance.PrecisionStat,
            TargetKind.Defense => HeroStats.Instance.DefenseSizeStat,
            TargetKind.Heal => HeroStats.Instance.HealSizeStat,
            TargetKind.Crit => HeroStats.Instance.CritSizeStat,
            _ => HeroStats.Instance.PrecisionStat,
        };
    }

    private static int WeightedPick(List<TargetSpawnConfig> configs)
    {
        float totalWeight = 0f;
        // Negative weights count as 0.
        foreach (TargetSpawnConfig config in configs)
            totalWeight += Mathf.Max(0f, config.spawnWeight);

        // When all weights are zero, the pick is uniform.
        if (totalWeight <= 0f)
            return Random.Range(0, configs.Count);

        float roll = Random.Range(0f, totalWeight);
        float cumulative = 0f;
        for (int i = 0; i < configs.Count; i++)
        {
            cumulative += Mathf.Max(0f, configs[i].spawnWeight);
            // Example: weights 3, 1, 1 give a total of 5, and a roll of 3.5 picks index 1.
            if (roll <= cumulative)
                return i;
        }
        // Fallback for float rounding at the top of the range.
        return configs.Count - 1;
    }
}
