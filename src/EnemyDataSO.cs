using UnityEngine;

/// <summary>
/// ScriptableObject для описания данных одного типа врага.
/// Создание через Assets → Create → Game → Enemy Data.
/// </summary>
[CreateAssetMenu(fileName = "EnemyData", menuName = "Game/Enemy Data")]
public class EnemyDataSO : ScriptableObject
{
    /// <summary>
    /// EnemySpawner instantiates this prefab. Without EnemyStats the HP and damage below are not
    /// applied, and without EnemySpriteView the sprite is not set.
    /// </summary>
    [Tooltip("Префаб врага (должен иметь компонент EnemyStats)")]
    public GameObject prefab;

    [Tooltip("Спрайт врага, отображаемый на Canvas в 2.5D")]
    public Sprite sprite;

    [Tooltip("Имя врага, отображаемое в бою")]
    public string displayName = "Враг";

    [Tooltip("Максимальное HP")]
    public int maxHP = 50;

    [Tooltip("Урон за атаку")]
    public int damage = 10;

    [Tooltip("Задержка между атаками (сек)")]
    public float attackCooldown = 1.5f;

    [Tooltip("XP за убийство")]
    public int xpReward = 10;
}
