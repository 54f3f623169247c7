/*
 * Offers a choice of buff cards after a fight and applies the picked one to the hero or to the
 * debuffs. PresentRewardChoice rolls a set of BuffCardData from allCards and hands it to
 * RewardPanel. When the panel reports an index, it applies that card's buff through ApplyBuff and
 * then runs the caller's callback. Rolling filters the pool by card color and by meta-progression
 * unlocks, draws cards without repeats and shuffles the result. The firstRewardGiven flag is
 * shared run state: it makes the first roll grey-only until ResetRun clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Менеджер наград за бой: показывает RewardPanel с картами бафов и применяет выбранный баф.
/// Первая награда забега — только серые карты, дальше — смесь серых и синих.
/// </summary>
public class BuffManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one other code reaches, and it stays
    /// null until then.
    /// </summary>
    public static BuffManager Instance { get; private set; }

    [Tooltip("Все карточки бафов (серые и синие) — ассеты BuffCardData, из них собираются пулы наград")]
    [SerializeField] private List<BuffCardData> allCards = new List<BuffCardData>();

    private bool firstRewardGiven;

    /// <summary>Карта крита доступна с первого уровня прокачки крита.</summary>
    private bool CritUnlocked => MetaProgressionData.Instance.CritLevel >= 1;
    /// <summary>Карта 'Защита+удар' доступна с первого уровня прокачки защиты.</summary>
    private bool DefenseUnlocked => MetaProgressionData.Instance.DefenseLevel >= 1;
    /// <summary>Карта 'Лечение' доступна с первого уровня прокачки лечения.</summary>
    private bool HealUnlocked => MetaProgressionData.Instance.HealLevel >= 1;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>Показать RewardPanel с картами; после выбора вызывается onChosen.</summary>
    public void PresentRewardChoice(Action onChosen)
    {
        // The callback below captures this list, so the index the panel returns refers to this
        // exact roll.
        List<BuffCardData> choices = RollRewardCards();
        RewardPanel.Instance.Show(choices, index =>
        {
            // The buff is applied before onChosen runs, so the caller already sees the updated
            // stats or debuffs.
            ApplyBuff(choices[index].buffType);
            onChosen?.Invoke();
        });
    }

    public void ResetRun()
    {
        firstRewardGiven = false;
    }

    private List<BuffCardData> RollRewardCards()
    {
        // The hand is sized to the panel's slot count, though fewer cards come back when the pools
        // together hold fewer eligible cards.
        int slotCount = RewardPanel.Instance.SlotCount;

        List<BuffCardData> greyPool = AvailableCards(CardColorType.Grey);

        if (!firstRewardGiven)
        {
            // Первая награда забега: только серые карты.
            firstRewardGiven = true;
            return PickRandom(greyPool, slotCount);
        }

        List<BuffCardData> bluePool = AvailableCards(CardColorType.Blue);

        // Пропорция N / 2 : N / 2 округлённое в большую сторону, слоты — случайно чей тип будет большим.
        int largeCount = Mathf.CeilToInt(slotCount / 2f);
        // With largeCount = ceil(N / 2), N = 3 gives 2 and 1, N = 4 gives 2 and 2, and N = 1 gives
        // 1 and 0.
        int smallCount = slotCount - largeCount;

        bool greyIsLarge = UnityEngine.Random.value < 0.5f;
        List<BuffCardData> cards = PickRandom(greyIsLarge ? greyPool : bluePool, largeCount);
        cards.AddRange(PickRandom(greyIsLarge ? bluePool : greyPool, smallCount));

        // Если не хватило карт какого-то типа — добираем из оставшейся общей массы.
        int shortfall = slotCount - cards.Count;
        // A shortfall appears when a pool is smaller than its share. For example, with N = 3, blue
        // drawn as the large side and only one blue card, the hand gets 1 blue and 1 grey, so
        // shortfall is 1 and is filled from the cards not yet picked.
        if (shortfall > 0)
        {
            List<BuffCardData> combined = new List<BuffCardData>(greyPool);
            combined.AddRange(bluePool);
            foreach (BuffCardData card in cards)
            {
                // Remove drops one matching entry per picked card, so a card already in the hand
                // is not offered again unless allCards lists the same asset more than once.
                combined.Remove(card);
            }
            cards.AddRange(PickRandom(combined, shortfall));
        }

        // Чтобы не было фиксированного порядка "сначала все серые, потом все синие" — тасуем итоговый набор.
        Shuffle(cards);
        return cards;
    }

    private static void Shuffle(List<BuffCardData> list)
    {
        // Fisher–Yates.
        for (int i = list.Count - 1; i > 0; i--)
        {
            // Range with int arguments excludes the upper bound, so i + 1 lets j equal i and the
            // element may stay in place.
            int j = UnityEngine.Random.Range(0, i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }

    private List<BuffCardData> AvailableCards(CardColorType colorType)
    {
        List<BuffCardData> result = new List<BuffCardData>();
        foreach (BuffCardData card in allCards)
        {
            // Null entries in allCards are skipped, so an unassigned inspector slot only shrinks
            // the pool.
            if (card == null || card.colorType != colorType)
            {
                continue;
            }

            // Карты крита, защиты+удара и лечения доступны только с первого уровня своей прокачки.
            if (card.buffType == BuffType.GreyCritSizeUp25 && !CritUnlocked)
            {
                continue;
            }

            if (card.buffType == BuffType.GreyDefenseSizeUp15 && !DefenseUnlocked)
            {
                continue;
            }

            if (card.buffType == BuffType.GreyHealAmountUp10 && !HealUnlocked)
            {
                continue;
            }

            result.Add(card);
        }
        return result;
    }

    private static List<BuffCardData> PickRandom(List<BuffCardData> pool, int count)
    {
        // Works on a copy so the caller's pool is left intact, and each drawn card is removed from
        // the copy, which keeps the result free of repeats.
        List<BuffCardData> copy = new List<BuffCardData>(pool);
        List<BuffCardData> result = new List<BuffCardData>();
        // Capping count at the pool size makes an oversized request return the whole pool in
        // random order, and an empty pool return an empty list.
        count = Mathf.Min(count, copy.Count);

        for (int i = 0; i < count; i++)
        {
            int index = UnityEngine.Random.Range(0, copy.Count);
            result.Add(copy[index]);
            copy.RemoveAt(index);
        }

        return result;
    }

    private void ApplyBuff(BuffType type)
    {
        // The sound plays for every type, including one the switch below does not handle.
        SfxManager.Instance?.Play(SfxType.BuffLevelUp);
        HeroStats hero = HeroStats.Instance;
        switch (type)
        {
            case BuffType.GreyAimSpeedUp15:
                // Run percentages add up within their layer: two such picks give runPercent 0.30,
                // so a base of 1 with no other bonus becomes 1.3.
                hero.AimSpeedStat.AddRunPercent(0.15f);
                break;
            case BuffType.GreyPrecisionUp15:
                hero.PrecisionStat.AddRunPercent(0.15f);
                break;
            case BuffType.GreyCritSizeUp25:
                hero.CritSizeStat.AddRunPercent(0.25f);
                break;
            case BuffType.GreyDefenseSizeUp15:
                hero.DefenseSizeStat.AddRunPercent(0.15f);
                break;
            case BuffType.GreyBarLengthDown10:
                // Чем короче полоска, тем легче попадать.
                hero.BarLengthStat.AddRunPercent(-0.1f);
                break;
            case BuffType.GreyMaxHealthUp20:
                hero.MaxHPStat.AddRunPercent(0.2f);
                break;
            case BuffType.GreyHealAmountUp10:
                hero.HealPercentStat.AddRunPercent(1f);
                break;
            case BuffType.BlueMitigateTwoDebuffs50:
                DebuffManager.Instance.MitigateTwoRandom(0.5f);
                break;
            case BuffType.BlueRemoveOneDebuff:
                DebuffManager.Instance.RemoveOneRandom();
                break;
            case BuffType.BlueDebuffChanceDown10:
                DebuffManager.Instance.AddRunDebuffChanceReduction(0.1f);
                break;
        }
    }

    /// <summary>Подписи карт по умолчанию — берутся, когда у BuffCardData.description в инспекторе не задан.</summary>
    public static string Describe(BuffType type)
    {
        switch (type)
        {
            case BuffType.GreyAimSpeedUp15: return $"Скорость прицела +{RichTextUtility.BigNumber("15%")}";
            case BuffType.GreyPrecisionUp15: return $"Точность +{RichTextUtility.BigNumber("15%")}";
            case BuffType.GreyCritSizeUp25: return $"Размер цели крита +{RichTextUtility.BigNumber("25%")}";
            case BuffType.GreyDefenseSizeUp15: return $"Размер цели \"Защита+удар\" +{RichTextUtility.BigNumber("15%")}";
            case BuffType.GreyBarLengthDown10: return $"Собранность -{RichTextUtility.BigNumber("10%")} (полоска короче — легче попадать)";
            case BuffType.GreyMaxHealthUp20: return $"Максимальное здоровье +{RichTextUtility.BigNumber("20%")}";
            case BuffType.GreyHealAmountUp10: return $"Лечение больше на {RichTextUtility.BigNumber("10%")} от макс. HP (прибавляется к текущему проценту)";
            case BuffType.BlueMitigateTwoDebuffs50: return $"Смягчить 2 случайных дебафа на {RichTextUtility.BigNumber("50%")}";
            case BuffType.BlueRemoveOneDebuff: return "Удалить один случайный дебаф";
            case BuffType.BlueDebuffChanceDown10: return $"Дебафы появляются на {RichTextUtility.BigNumber("10%")} реже";
            // Types without a case show the enum member name, so a new BuffType still gets a
            // label.
            default: return type.ToString();
        }
    }
}
