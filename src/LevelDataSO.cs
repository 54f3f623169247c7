using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Данные одного уровня: пул обычных врагов с весами и босс.
/// Создаётся через ПКМ → Create → Game → Level Data.
/// </summary>
[CreateAssetMenu(fileName = "LevelData", menuName = "Game/Level Data")]
public class LevelDataSO : ScriptableObject
{
    /// <summary>
    /// Also shown to the player: RunManager writes this name into the level name text when the
    /// level loads.
    /// </summary>
    [Tooltip("Название уровня (для отладки)")]
    public string levelName = "Уровень 1";

    [Tooltip("Сколько обычных врагов убить до появления босса")]
    public int enemiesBeforeBoss = 7;

    [Tooltip("Пул обычных врагов с весами")]
    public List<EnemyPoolEntry> enemyPool = new List<EnemyPoolEntry>();

    [Tooltip("Данные босса уровня")]
    public EnemyDataSO bossData;
}
