using UnityEngine;

/// <summary>
/// Данные одной карточки бафа — пулы серых/синих карточек собираются из ассетов этого типа
/// (список BuffManager.allCards).
/// Новая карточка = новый ассет BuffCardData + назначение в allCards — код трогать не нужно.
/// </summary>
[CreateAssetMenu(fileName = "BuffCard", menuName = "Combat/Buff Card")]
public class BuffCardData : ScriptableObject
{
    /// <summary>
    /// buffType decides the effect in BuffManager.ApplyBuff. colorType only picks the pool and the
    /// card colour.
    /// </summary>
    [Tooltip("Какой баф применяется при выборе этой карточки")]
    public BuffType buffType;

    [Tooltip("Тип карточки — серая (прокачка характеристик) или синяя (влияние на дебафы). Определяет цвет карточки в RewardPanel")]
    public CardColorType colorType;

    [Tooltip("Текст описания на карточке. Если оставить пустым — подставится текст по умолчанию из BuffManager.Describe")]
    [TextArea]
    public string description;

    [Tooltip("Иконка/лого карточки — необязательно, можно оставить пустым (None)")]
    public Sprite icon;

    /// <summary>Отображаемый текст карточки — явно заданный в инспекторе или стандартный по типу бафа.</summary>
    public string GetDisplayText()
    {
        // Null and empty descriptions both fall back to the default text. Whitespace alone counts
        // as set and is shown as is.
        return !string.IsNullOrEmpty(description) ? description : BuffManager.Describe(buffType);
    }
}
