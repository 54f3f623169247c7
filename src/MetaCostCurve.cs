using UnityEngine;

/// <summary>
/// Кривая стоимости одной ветки прокачки: стоимость следующего уровня = базовая × множитель ^ текущий уровень.
/// Каждая ветка (База, Защита, Крит, Лечение, Стартовый этаж) настраивается своей кривой.
/// </summary>
[System.Serializable]
public class MetaCostCurve
{
    [Tooltip("Стоимость первого уровня этой ветки, очки опыта")]
    public int baseCost = 10;

    [Tooltip("Во сколько раз растёт стоимость каждого следующего уровня")]
    public float growthMultiplier = 1.5f;

    public int CostForLevel(int level)
    {
        // The argument is the current level, so level 0 costs exactly baseCost. Example: 10 × 1.5³
        // = 33.75, which rounds to 34.
        return Mathf.RoundToInt(baseCost * Mathf.Pow(growthMultiplier, level));
    }
}
