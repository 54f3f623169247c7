/*
 * Stores five upgrade levels and a currency, spends currency on upgrades and writes the stats they
 * grant into HeroStats. Awake loads every value from PlayerPrefs under its own "meta_" key, and
 * each method that changes a value saves all six at once. TryUpgrade prices the next level through
 * CostCurveFor and GetLevel, takes the currency and raises the level. ApplyToHero turns the stored
 * levels into stat bonuses, and the Describe methods build the panel text, with numbers wrapped by
 * RichTextUtility.BigNumber.
 */
using UnityEngine;

/// <summary>
/// Пятиветочная меж-забежная прокачка: пять наборов уровней, каждый со своей стоимостью и кривой роста.
/// (1) Базовая прокачка - по кругу Урон -> Скорость атаки -> Точность, бонусы прибавляются к базе.
/// (2) Защита - размер АЗ на +10% за уровень.
/// (3) Лечение - размер ЛЗ на +10% за уровень.
/// (4) Крит - размер КЗ на +10% за уровень.
/// (5) Стартовый этаж - каждый уровень = старт с +1 этажа.
/// </summary>
public class MetaProgressionData : MonoBehaviour
{
    public static MetaProgressionData Instance { get; private set; }

    /// <summary>
    /// With the defaults, the basic branch costs 10, 15, 22 (22.5 rounds to the even 22), then 34
    /// for levels 0 to 3.
    /// </summary>
    [Header("Кривые стоимости по веткам")]
    [Tooltip("Кривая стоимости ветки 'Базовая прокачка' (Урон/Скорость атаки/Точность по кругу) — по умолчанию старт 10, ×1.5 за уровень")]
    [SerializeField] private MetaCostCurve basicCost = new MetaCostCurve { baseCost = 10, growthMultiplier = 1.5f };

    /// <summary>
    /// With the defaults, defense costs 100, then 300, then 900, because each purchase multiplies
    /// the price by 3.
    /// </summary>
    [Tooltip("Кривая стоимости ветки 'Защита' — по умолчанию старт 100, ×3 за уровень")]
    [SerializeField] private MetaCostCurve defenseCost = new MetaCostCurve { baseCost = 100, growthMultiplier = 3f };

    [Tooltip("Кривая стоимости ветки 'Крит' — по умолчанию старт 50, ×3 за уровень")]
    [SerializeField] private MetaCostCurve critCost = new MetaCostCurve { baseCost = 50, growthMultiplier = 3f };

    [Tooltip("Кривая стоимости ветки 'Лечение' — по умолчанию старт 300, ×2.5 за уровень")]
    [SerializeField] private MetaCostCurve healCost = new MetaCostCurve { baseCost = 300, growthMultiplier = 2.5f };

    /// <summary>
    /// With the defaults, start floor costs 500 and then 5000, and after that IsMaxed blocks it.
    /// </summary>
    [Tooltip("Кривая стоимости ветки 'Стартовый этаж' — по умолчанию старт 500, ×10 за уровень")]
    [SerializeField] private MetaCostCurve startFloorCost = new MetaCostCurve { baseCost = 500, growthMultiplier = 10f };

    /// <summary>
    /// Compared with startFloorLevel in IsMaxed, so the branch stops at this level count.
    /// </summary>
    [Tooltip("Максимальный уровень ветки 'Стартовый этаж' — всего 2 прокачки (старт с этажа 2, потом с этажа 3), дальше ветка недоступна")]
    [SerializeField] private int startFloorMaxLevel = 2;

    /// <summary>
    /// Each level counts the purchases in its branch, where 0 means the branch was never bought.
    /// </summary>
    private int basicLevel;
    private int defenseLevel;
    private int healLevel;
    private int critLevel;
    private int startFloorLevel;
    /// <summary>
    /// Points left to spend; AddCurrency raises them and TryUpgrade lowers them.
    /// </summary>
    private int currency;

    public int BasicLevel => basicLevel;
    public int DefenseLevel => defenseLevel;
    public int HealLevel => healLevel;
    public int CritLevel => critLevel;
    public int StartFloorLevel => startFloorLevel;
    public int Currency => currency;

    /// <summary>
    /// Loading in Awake means the stored levels are ready for code that reads them in Start or
    /// later.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        Load();
    }

    /// <summary>
    /// An unknown branch reports level 0.
    /// </summary>
    public int GetLevel(MetaBranch branch)
    {
        return branch switch
        {
            MetaBranch.Basic => basicLevel,
            MetaBranch.Defense => defenseLevel,
            MetaBranch.Heal => healLevel,
            MetaBranch.Crit => critLevel,
            MetaBranch.StartFloor => startFloorLevel,
            _ => 0
        };
    }

    /// <summary>
    /// An unknown branch falls back to the basic curve.
    /// </summary>
    private MetaCostCurve CostCurveFor(MetaBranch branch)
    {
        return branch switch
        {
            MetaBranch.Basic => basicCost,
            MetaBranch.Defense => defenseCost,
            MetaBranch.Heal => healCost,
            MetaBranch.Crit => critCost,
            MetaBranch.StartFloor => startFloorCost,
            _ => basicCost
        };
    }

    /// <summary>
    /// The current level is the exponent, so the first purchase costs exactly baseCost.
    /// </summary>
    public int CostForNextLevel(MetaBranch branch)
    {
        return CostCurveFor(branch).CostForLevel(GetLevel(branch));
    }

    /// <summary>
    /// Only the start floor branch has a cap, so every other branch is never reported as maxed.
    /// </summary>
    public bool IsMaxed(MetaBranch branch)
    {
        return branch == MetaBranch.StartFloor && startFloorLevel >= startFloorMaxLevel;
    }

    /// <summary>
    /// Runs the same checks as TryUpgrade but changes nothing.
    /// </summary>
    public bool CanAfford(MetaBranch branch)
    {
        return !IsMaxed(branch) && currency >= CostForNextLevel(branch);
    }

    /// <summary>
    /// Returns false and changes nothing when the branch is maxed or the currency is too low.
    /// </summary>
    public bool TryUpgrade(MetaBranch branch)
    {
        if (IsMaxed(branch))
            return false;

        int cost = CostForNextLevel(branch);
        if (currency < cost)
            return false;

        // Both the currency and the level change before Save, so they are written to storage
        // together.
        currency -= cost;

        switch (branch)
        {
            case MetaBranch.Basic: basicLevel++; break;
            case MetaBranch.Defense: defenseLevel++; break;
            case MetaBranch.Heal: healLevel++; break;
            case MetaBranch.Crit: critLevel++; break;
            case MetaBranch.StartFloor: startFloorLevel++; break;
        }

        Save();
        SfxManager.Instance?.Play(SfxType.MetaLevelUp);
        return true;
    }

    /// <summary>
    /// Saves at once, so points earned in a run are kept even if the upgrade panel is never opened.
    /// </summary>
    public void AddCurrency(int amount)
    {
        currency += amount;
        Save();
    }

    /// <summary>
    /// Ради теста - сбросить всю прокачку и валюту.
    /// </summary>
    [ContextMenu("Сбросить прогресс (тест)")]
    public void ResetProgress()
    {
        // The fields are cleared too, so the running session matches storage without a reload.
        basicLevel = 0;
        defenseLevel = 0;
        healLevel = 0;
        critLevel = 0;
        startFloorLevel = 0;
        currency = 0;

        // With the keys removed, a later Load falls back to 0 for every value.
        PlayerPrefs.DeleteKey("meta_basicLevel");
        PlayerPrefs.DeleteKey("meta_defenseLevel");
        PlayerPrefs.DeleteKey("meta_healLevel");
        PlayerPrefs.DeleteKey("meta_critLevel");
        PlayerPrefs.DeleteKey("meta_startFloorLevel");
        PlayerPrefs.DeleteKey("meta_currency");
        PlayerPrefs.Save();

        Debug.Log("MetaProgressionData: прогресс сброшен.");
    }

    /// <summary>
    /// Применяет прокачку к герою: мета-надстройки обнуляются и пересчитываются заново,
    /// база урона ставится как OriginalBase + базовая ветка (чтобы база предыдущего забега не копилась).
    /// Вызывается в начале каждого нового забега, до ResetHP().
    /// </summary>
    public void ApplyToHero(HeroStats hero)
    {
        // Clearing all meta additions first keeps a repeated call, such as at the start of each
        // run, from stacking bonuses.
        hero.DamageStat.ResetAll();
        hero.AimSpeedStat.ResetAll();
        hero.PrecisionStat.ResetAll();
        hero.DefenseSizeStat.ResetAll();
        hero.CritSizeStat.ResetAll();
        hero.HealSizeStat.ResetAll();

        (int damageBonus, float aimBonus, float precisionBonus) = ComputeBasicBonuses();
        // The base is rebuilt from OriginalBase and not from the current base, so the damage bonus
        // is added only once.
        hero.DamageStat.SetBaseValue(hero.DamageStat.OriginalBase + damageBonus);
        hero.AimSpeedStat.AddMetaPercent(aimBonus);
        hero.PrecisionStat.AddMetaPercent(precisionBonus);

        // Each level adds 0.10, so level 2 adds 0.20.
        if (defenseLevel >= 1)
            hero.DefenseSizeStat.AddMetaPercent(defenseLevel * 0.10f);
        if (critLevel >= 1)
            hero.CritSizeStat.AddMetaPercent(critLevel * 0.10f);
        if (healLevel >= 1)
            hero.HealSizeStat.AddMetaPercent(healLevel * 0.10f);
    }

    public string BranchName(MetaBranch branch)
    {
        return branch switch
        {
            MetaBranch.Basic => "База",
            MetaBranch.Defense => "Защита",
            MetaBranch.Heal => "Лечение",
            MetaBranch.Crit => "Крит",
            MetaBranch.StartFloor => "Стартовый этаж",
            _ => branch.ToString()
        };
    }

    /// <summary>
    /// The start floor is shown one-based, so level 0 reads as floor 1.
    /// </summary>
    public string DescribeCurrent(MetaBranch branch)
    {
        return branch switch
        {
            MetaBranch.Basic => DescribeBasic(),
            MetaBranch.Defense => defenseLevel <= 0 ? "Не открыта" : $"Открыта, размер +{RichTextUtility.BigNumber($"{defenseLevel * 10}%")}",
            MetaBranch.Heal => healLevel <= 0 ? "Не открыто" : $"Открыто, размер +{RichTextUtility.BigNumber($"{healLevel * 10}%")}",
            MetaBranch.Crit => critLevel <= 0 ? "Не открыт" : $"Открыт, размер +{RichTextUtility.BigNumber($"{critLevel * 10}%")}",
            MetaBranch.StartFloor => $"Старт с этажа {RichTextUtility.BigNumber(startFloorLevel + 1)}",
            _ => ""
        };
    }

    /// <summary>
    /// The next start floor is the current level plus 2, so level 0 offers floor 2.
    /// </summary>
    public string DescribeNext(MetaBranch branch)
    {
        return branch switch
        {
            MetaBranch.Basic => DescribeNextBasic(),
            MetaBranch.Defense => defenseLevel <= 0 ? $"Открывает способность, размер +{RichTextUtility.BigNumber("10%")}" : $"Размер +{RichTextUtility.BigNumber("10%")} (итого +{(defenseLevel + 1) * 10}%)",
            MetaBranch.Heal => healLevel <= 0 ? $"Открывает способность, размер +{RichTextUtility.BigNumber("10%")}" : $"Размер +{RichTextUtility.BigNumber("10%")} (итого +{(healLevel + 1) * 10}%)",
            MetaBranch.Crit => critLevel <= 0 ? $"Открывает способность, размер +{RichTextUtility.BigNumber("10%")}" : $"Размер +{RichTextUtility.BigNumber("10%")} (итого +{(critLevel + 1) * 10}%)",
            MetaBranch.StartFloor => IsMaxed(MetaBranch.StartFloor) ? "Максимум достигнут" : $"Старт с этажа {RichTextUtility.BigNumber(startFloorLevel + 2)}",
            _ => ""
        };
    }

    private string DescribeBasic()
    {
        (int damageBonus, float aimBonus, float precisionBonus) = ComputeBasicBonuses();
        return $"Урон +{RichTextUtility.BigNumber(damageBonus)}, скорость атаки +{RichTextUtility.BigNumber($"{Mathf.RoundToInt(aimBonus * 100f)}%")}, точность +{RichTextUtility.BigNumber($"{Mathf.RoundToInt(precisionBonus * 100f)}%")}";
    }

    private string DescribeNextBasic()
    {
        // The next level is basicLevel + 1, and (basicLevel + 1 - 1) % 3 picks the same slot that
        // ComputeBasicBonuses will give it.
        return (basicLevel % 3) switch
        {
            0 => $"Урон +{RichTextUtility.BigNumber(1)}",
            1 => $"Скорость атаки +{RichTextUtility.BigNumber("10%")}",
            _ => $"Точность +{RichTextUtility.BigNumber("10%")}"
        };
    }

    private (int damage, float aimPercent, float precisionPercent) ComputeBasicBonuses()
    {
        int damage = 0;
        float aimPercent = 0f;
        float precisionPercent = 0f;

        // The bonuses cycle through damage, aim and precision, so basicLevel 4 gives damage +2,
        // aim +0.10 and precision +0.10.
        for (int level = 1; level <= basicLevel; level++)
        {
            switch ((level - 1) % 3)
            {
                case 0: damage += 1; break;
                case 1: aimPercent += 0.10f; break;
                default: precisionPercent += 0.10f; break;
            }
        }

        return (damage, aimPercent, precisionPercent);
    }

    private void Load()
    {
        // A missing key reads as 0, so the first launch starts with no upgrades and no currency.
        basicLevel = PlayerPrefs.GetInt("meta_basicLevel", 0);
        defenseLevel = PlayerPrefs.GetInt("meta_defenseLevel", 0);
        healLevel = PlayerPrefs.GetInt("meta_healLevel", 0);
        critLevel = PlayerPrefs.GetInt("meta_critLevel", 0);
        startFloorLevel = PlayerPrefs.GetInt("meta_startFloorLevel", 0);
        currency = PlayerPrefs.GetInt("meta_currency", 0);
    }

    /// <summary>
    /// Writes all six values even when only one of them changed.
    /// </summary>
    private void Save()
    {
        PlayerPrefs.SetInt("meta_basicLevel", basicLevel);
        PlayerPrefs.SetInt("meta_defenseLevel", defenseLevel);
        PlayerPrefs.SetInt("meta_healLevel", healLevel);
        PlayerPrefs.SetInt("meta_critLevel", critLevel);
        PlayerPrefs.SetInt("meta_startFloorLevel", startFloorLevel);
        PlayerPrefs.SetInt("meta_currency", currency);
        PlayerPrefs.Save();
    }
}
