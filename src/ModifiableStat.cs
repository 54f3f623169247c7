/// <summary>
/// Характеристика с независимыми слоями бонуса:
/// - metaPercent (от метапрогрессии) живёт между забегами,
/// - runPercent (от выбранных карточек) и debuffPercent (от дебафов) сбрасываются при новом забеге.
/// Итоговое значение = baseValue * (1 + metaPercent) * (1 + runPercent) * (1 + debuffPercent).
/// Внутри каждого слоя проценты складываются, а слои между собой перемножаются.
/// </summary>
public class ModifiableStat
{
    private readonly float originalBase;
    private float baseValue;
    private float metaPercent;
    private float runPercent;
    private float debuffPercent;

    public ModifiableStat(float baseValue)
    {
        this.baseValue = baseValue;
        originalBase = baseValue;
    }

    /// <summary>
    /// Example: base 10, meta +0.2 and two run cards of +0.1 give 10 * 1.2 * 1.2 * 1 = 14.4. A
    /// layer summing to -1 makes the value zero.
    /// </summary>
    public float Value =>
        baseValue * (1f + metaPercent) * (1f + runPercent) * (1f + debuffPercent);

    public float OriginalBase => originalBase;

    /// <summary>
    /// This changes only the working base. OriginalBase keeps the constructor value, and neither
    /// reset restores it.
    /// </summary>
    public void SetBaseValue(float newBaseValue)
    {
        baseValue = newBaseValue;
    }

    public void AddMetaPercent(float percent)
    {
        metaPercent += percent;
    }

    public void AddRunPercent(float percent)
    {
        runPercent += percent;
    }

    public void AddDebuffPercent(float percent)
    {
        debuffPercent += percent;
    }

    /// <summary>Сброс забеговых слоёв (карточки и дебафы) — мета-слой сохраняется.</summary>
    public void ResetRun()
    {
        runPercent = 0f;
        debuffPercent = 0f;
    }

    public void ResetAll()
    {
        metaPercent = 0f;
        ResetRun();
    }
}
