/*
 * Shows one hero stat as a text line, with an optional icon tinted like the text. Initialize fixes
 * which stat the line shows and sets the icon. Refresh then rebuilds the label from
 * HeroStats.Instance each time it is called, so the line changes only when its owner refreshes it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HeroStatLineView : MonoBehaviour
{
    [Tooltip("Иконка характеристики — цвет берётся из цвета текста")]
    [SerializeField] private Image icon;

    [Tooltip("Текст этой строки (название + значение)")]
    [SerializeField] private TMP_Text label;

    private HeroStatKind stat;

    public void Initialize(HeroStatKind kind, Sprite iconSprite)
    {
        // Until Initialize runs, stat keeps the enum's default value.
        stat = kind;

        if (icon != null)
        {
            // Reading label.color requires label to be assigned whenever icon is.
            icon.sprite = iconSprite;
            // Для иконки берём тот же цвет, что и у текста, чтобы иконка и текст смотрелись цельно.
            icon.color = label.color;
        }
    }

    public void Refresh()
    {
        HeroStats hero = HeroStats.Instance;
        label.text = $"{Prefix()}: {RichTextUtility.BigNumber(FormatValue(hero))}";
    }

    private string Prefix()
    {
        switch (stat)
        {
            case HeroStatKind.Health: return "Здоровье";
            case HeroStatKind.Damage: return "Урон";
            case HeroStatKind.AimSpeed: return "Скорость атаки";
            case HeroStatKind.Precision: return "Точность";
            case HeroStatKind.CritSize: return "Крита";
            case HeroStatKind.BarLength: return "Собранность";
            case HeroStatKind.DefenseSize: return "Защита";
            case HeroStatKind.HealSize: return "Лечение";
            // A kind without a case yields an empty prefix and an empty value.
            default: return "";
        }
    }

    private string FormatValue(HeroStats hero)
    {
        switch (stat)
        {
            case HeroStatKind.Health: return $"{hero.CurrentHP}/{hero.MaxHP}";
            case HeroStatKind.Damage: return $"{hero.Damage}";
            case HeroStatKind.AimSpeed: return $"{hero.AimSpeedStat.Value:0.00}";
            case HeroStatKind.Precision: return $"{hero.PrecisionStat.Value:0.00}";
            case HeroStatKind.CritSize: return $"{hero.CritSizeStat.Value:0.00}";
            // Bar length shows current over ceiling, for example 4.50/5.00, and the other sizes
            // use two decimals, so 1.15 stays 1.15.
            case HeroStatKind.BarLength: return $"{hero.BarLengthStat.Value:0.00}/{hero.BarLengthMax:0.00}";
            case HeroStatKind.DefenseSize: return $"{hero.DefenseSizeStat.Value:0.00}";
            case HeroStatKind.HealSize: return $"{hero.HealSizeStat.Value:0.00}";
            default: return "";
        }
    }
}
