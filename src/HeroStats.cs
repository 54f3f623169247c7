/*
 * Holds the hero's combat and attack-bar stats as ModifiableStat objects built from inspector
 * values, so meta upgrades, run cards and debuffs can each change a stat without overwriting its
 * base. Awake wraps every base value, publishes the instance and then runs the EntityStats setup.
 * Other code reaches the stats through the properties and adds percentages to them. Damage and
 * MaxHP override the base class to return the modified values rounded to whole numbers.
 */
using UnityEngine;

/// <summary>
/// Характеристики героя. Внутри храним не готовые значения, а ModifiableStat, через который
/// слои мета/забег/дебаф накладываются независимо.
/// </summary>
public class HeroStats : EntityStats
{
    /// <summary>
    /// Set in Awake, so the last HeroStats to wake is the one returned.
    /// </summary>
    public static HeroStats Instance { get; private set; }
    public float MoveSpeed => moveSpeed;

    [Tooltip("Скорость перемещения героя по данжону")]
    [SerializeField] private float moveSpeed = 3f;

    [Tooltip("Скорость движения прицела вдоль полоски атаки (базовое абсолютное значение)")]
    [SerializeField] private float aimSpeed = 1f;
    [Tooltip("Размер цели базового урона на полоске атаки (базовое абсолютное значение в юнитах полоски)")]
    [SerializeField] private float precision = 1f;
    [Tooltip("Размер цели крита на полоске атаки (базовое абсолютное значение в юнитах, не зависит от Precision)")]
    [SerializeField] private float critSize = 0.2f;
    [Tooltip("Максимальная длина полоски атаки — потолок: прокачка и дебафы не могут превысить это значение")]
    [SerializeField] private float barLengthMax = 5f;

    [Tooltip("Размер цели 'Защита+удар' на полоске атаки (базовое абсолютное значение в юнитах)")]
    [SerializeField] private float defenseSize = 1f;
    [Tooltip("Размер цели 'Лечение' на полоске атаки (базовое абсолютное значение в юнитах)")]
    [SerializeField] private float healSize = 0.5f;
    [Tooltip("Базовая доля максимального HP, которую восстанавливает попадание в цель 'Лечение' (без бафов), 0.1 = 10%")]
    [SerializeField, Range(0f, 1f)] private float healPercent = 0.1f;

    private ModifiableStat damageStat;
    private ModifiableStat maxHPStat;
    private ModifiableStat aimSpeedStat;
    private ModifiableStat precisionStat;
    private ModifiableStat critSizeStat;
    private ModifiableStat barLengthStat;
    private ModifiableStat defenseSizeStat;
    private ModifiableStat healSizeStat;
    private ModifiableStat healPercentStat;

    public ModifiableStat DamageStat => damageStat;
    public ModifiableStat MaxHPStat => maxHPStat;
    public ModifiableStat AimSpeedStat => aimSpeedStat;
    public ModifiableStat PrecisionStat => precisionStat;
    public ModifiableStat CritSizeStat => critSizeStat;
    public ModifiableStat BarLengthStat => barLengthStat;
    public float BarLengthMax => barLengthMax;
    public ModifiableStat DefenseSizeStat => defenseSizeStat;
    public ModifiableStat HealSizeStat => healSizeStat;
    public ModifiableStat HealPercentStat => healPercentStat;

    /// <summary>
    /// Rounding happens after all layers multiply: a base of 55 with +15% run gives 63.25, shown as
    /// 63.
    /// </summary>
    public override int Damage => Mathf.RoundToInt(damageStat.Value);
    public override int MaxHP => Mathf.RoundToInt(maxHPStat.Value);

    protected override void Awake()
    {
        Instance = this;
        // damage and maxHP are inherited from EntityStats, and only their values at this moment
        // are read into the stats.
        damageStat = new ModifiableStat(damage);
        maxHPStat = new ModifiableStat(maxHP);
        aimSpeedStat = new ModifiableStat(aimSpeed);
        precisionStat = new ModifiableStat(precision);
        critSizeStat = new ModifiableStat(critSize);
        // The bar length stat starts at the ceiling value, so the bar begins at full length and
        // bar-length cards shorten it from there.
        barLengthStat = new ModifiableStat(barLengthMax);
        defenseSizeStat = new ModifiableStat(defenseSize);
        healSizeStat = new ModifiableStat(healSize);
        healPercentStat = new ModifiableStat(healPercent);
        // The stats are built before base.Awake, so the Damage and MaxHP overrides already have
        // their stats if EntityStats reads them during its own setup.
        base.Awake();
    }

    /// <summary>
    /// Сброс бонусов забега (выбранные карточки и дебафы) — вызывается при новом забеге,
    /// чтобы не накапливались при рестарте. Мета-бонусы (прокачка за валюту) сохраняются.
    /// </summary>
    public void ResetRunModifiers()
    {
        // Every stat created in Awake is reset here; a stat added later must also be added to this
        // list, or its card and debuff bonuses will carry between runs.
        damageStat.ResetRun();
        maxHPStat.ResetRun();
        aimSpeedStat.ResetRun();
        precisionStat.ResetRun();
        critSizeStat.ResetRun();
        barLengthStat.ResetRun();
        defenseSizeStat.ResetRun();
        healSizeStat.ResetRun();
        healPercentStat.ResetRun();
    }
}
