using System;
using UnityEngine;

/// <summary>
/// Одна запись в пуле врагов уровня: ссылка на данные врага и его базовый вес появления.
/// Вес динамически изменяется в EnemySpawner после каждого спавна.
/// </summary>
[Serializable]
public class EnemyPoolEntry
{
    [Tooltip("ScriptableObject с данными типа врага")]
    public EnemyDataSO data;

    /// <summary>
    /// Weights are relative to the sum of all weights. A picked entry never drops below 0.01.
    /// </summary>
    [Tooltip("Базовый вес (шанс появления)")]
    public float weight = 1f;
}
