using UnityEngine;

/// <summary>
/// Общая основа характеристик героя и врага: максимальное здоровье, урон и текущее здоровье.
/// </summary>
public abstract class EntityStats : MonoBehaviour
{
    [Tooltip("Максимальное HP")]
    [SerializeField] protected int maxHP = 100;

    [Tooltip("Урон за атаку")]
    [SerializeField] protected int damage = 10;

    public virtual int MaxHP => maxHP;
    public virtual int Damage => damage;
    public int CurrentHP { get; private set; }

    protected virtual void Awake()
    {
        ResetHP();
    }

    /// <summary>Полное здоровье — в начале забега и при появлении врага.</summary>
    public void ResetHP()
    {
        CurrentHP = MaxHP;
    }

    /// <summary>Лечение, не выше максимального здоровья.</summary>
    public void Heal(int amount)
    {
        CurrentHP = Mathf.Min(MaxHP, CurrentHP + amount);
    }

    /// <summary>Получить урон, здоровье не опускается ниже нуля.</summary>
    public void TakeDamage(int amount)
    {
        CurrentHP = Mathf.Max(0, CurrentHP - amount);
    }
}
