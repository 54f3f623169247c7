using UnityEngine;

/// <summary>
/// Общие операции с зонами на полоске атаки: ширина и позиция по X, проверка перекрытия.
/// Перекрытие — центры ближе суммы полуширин (касание краями не считается), как в AttackMinigameController.
/// </summary>
public static class AttackZoneUtility
{
    public static void SetWidth(RectTransform rt, float width)
    {
        rt.sizeDelta = new Vector2(width, rt.sizeDelta.y);
    }

    public static void SetX(RectTransform rt, float x)
    {
        rt.anchoredPosition = new Vector2(x, rt.anchoredPosition.y);
    }

    /// <summary>Перекрывает ли зона (x, width) хотя бы одну из занятых.</summary>
    public static bool Overlaps(float x, float width, RectTransform[] others)
    {
        foreach (RectTransform other in others)
        {
            if (Overlaps(x, width, other.anchoredPosition.x, other.sizeDelta.x))
                return true;
        }
        return false;
    }

    public static bool Overlaps(float x, float width, float otherX, float otherWidth)
    {
        return Mathf.Abs(x - otherX) < width / 2f + otherWidth / 2f;
    }
}
