using UnityEngine;
using TMPro;

/// <summary>
/// Пассивный вывод характеристик героя: здоровье, урон, параметры полоски атаки
/// (скорость прицела, точность, крит, длина полоски, защита, лечение).
/// </summary>
public class HeroStatsDisplay : MonoBehaviour
{
    [Tooltip("Текстовый элемент, в который выводится список характеристик героя")]
    [SerializeField] private TMP_Text label;

    /// <summary>
    /// Rebuilt every frame in LateUpdate, after Update, so changes made this frame show at once.
    /// Needs HeroStats.Instance and label to be set.
    /// </summary>
    void LateUpdate()
    {
        HeroStats hero = HeroStats.Instance;
        label.text =
            $"Здоровье: {hero.CurrentHP}/{hero.MaxHP}\n" +
            $"Урон: {hero.Damage}\n" +
            $"Скорость атаки: {hero.AimSpeedStat.Value:0.00}\n" +
            $"Точность: {hero.PrecisionStat.Value:0.00}\n" +
            $"Крита: {hero.CritSizeStat.Value:0.00}\n" +
            $"Собранность: {hero.BarLengthStat.Value:0.00}/{hero.BarLengthMax:0.00}\n" +
            $"Защита: {hero.DefenseSizeStat.Value:0.00}\n" +
            $"Лечение: {hero.HealSizeStat.Value:0.00}";
    }
}
