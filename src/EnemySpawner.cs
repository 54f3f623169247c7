/*
 * Keeps one enemy at a time in front of the hero. Enemies are drawn from the current level's pool
 * with weights that discourage repeats, followed by a boss and then an exit object. LoadLevel
 * copies the level's pool, boss and kill target, clears objects left on the scene and resets the
 * weights. SpawnNext spawns an enemy, and OnEnemyKilled, after each defeat, chooses between
 * another enemy, the boss and the exit. Every spawn replaces the previous enemy and points
 * HeroMover.CurrentEnemy at the new one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Спавнит врагов из пула уровня с динамическим взвешиванием.
/// После каждого спавна выпавший тип снижает свой вес (dropPenalty), остальные возвращаются к базовому.
/// После enemiesBeforeBoss убийств появляется босс, после босса — выход.
/// Расстояние спавна случайное (minDistance–maxDistance).
/// </summary>
public class EnemySpawner : MonoBehaviour
{
    public static EnemySpawner Instance { get; private set; }

    [Tooltip("Минимальное расстояние от героя до следующего спавна")]
    [SerializeField] private float minDistance = 15f;
    [Tooltip("Максимальное расстояние от героя до следующего спавна")]
    [SerializeField] private float maxDistance = 40f;
    [Tooltip("Множитель штрафа при повторном выпадении (0–1). 0.5 = режет шанс вдвое")]
    [SerializeField, Range(0f, 1f)] private float dropPenalty = 0.5f;

    [Tooltip("Трансформ героя — спавн происходит впереди него")]
    [SerializeField] private Transform hero;
    [Tooltip("Префаб объекта выхода — один на всю игру")]
    [SerializeField] private GameObject exitPrefab;

    private List<EnemyPoolEntry> _enemyPool = new List<EnemyPoolEntry>();
    private int _enemiesBeforeBoss;
    private EnemyDataSO _bossData;

    private HeroMover heroMover;
    private GameObject currentEnemy;
    private GameObject currentExitObject;

    /// <summary>
    /// Parallel to _enemyPool by index; it is null until ResetWeights sizes it.
    /// </summary>
    private float[] _currentWeights;
    private int _killCount;
    private bool _bossSpawned;
    private bool _exitSpawned;

    void Awake()
    {
        Instance = this;
        // hero must be assigned in the inspector, because its HeroMover receives each spawned
        // enemy and the exit.
        heroMover = hero.GetComponent<HeroMover>();
    }

    /// <summary>Загружает пул врагов и босса уровня.</summary>
    public void LoadLevel(LevelDataSO level)
    {
        _enemyPool = new List<EnemyPoolEntry>(level.enemyPool);
        _enemiesBeforeBoss = level.enemiesBeforeBoss;
        _bossData = level.bossData;
        CleanupCurrentObjects();
        ResetWeights();
    }

    /// <summary>Spawns the next enemy from the pool.</summary>
    public void SpawnNext()
    {
        // An empty pool, including the state before any LoadLevel, spawns nothing.
        if (_enemyPool.Count == 0) return;
        int index = PickWeightedIndex();
        ApplyWeightUpdate(index);
        SpawnFromData(_enemyPool[index].data);
    }

    /// <summary>Called after an enemy is defeated.</summary>
    public void OnEnemyKilled()
    {
        // Once the boss is up, the next kill leads to the exit instead of counting toward the
        // boss.
        if (_bossSpawned)
        {
            SpawnExit();
            return;
        }

        _killCount++;
        // With _enemiesBeforeBoss = 3, kills one and two spawn regular enemies and kill three
        // spawns the boss; a value of 0 or less brings the boss on the first kill.
        if (_killCount >= _enemiesBeforeBoss)
            SpawnBoss();
        else
            SpawnNext();
    }

    /// <summary>Resets weights to their base values.</summary>
    public void ResetWeights()
    {
        _killCount = 0;
        _bossSpawned = false;
        _exitSpawned = false;
        _currentWeights = new float[_enemyPool.Count];
        for (int i = 0; i < _enemyPool.Count; i++)
            _currentWeights[i] = _enemyPool[i].weight;
    }

    /// <summary>Уничтожает текущие объекты на сцене (врага, выход). Вызывается при смене уровня.</summary>
    private void CleanupCurrentObjects()
    {
        if (currentEnemy != null)
        {
            Destroy(currentEnemy);
            currentEnemy = null;
        }
        if (currentExitObject != null)
        {
            Destroy(currentExitObject);
            currentExitObject = null;
        }
        // Cleared even when no enemy existed, so HeroMover never keeps a destroyed transform.
        heroMover.CurrentEnemy = null;
    }

    private void SpawnBoss()
    {
        // Without boss data nothing spawns and _bossSpawned stays false.
        if (_bossData == null)
        {
            Debug.LogWarning("EnemySpawner: bossData не назначен в LevelData.");
            return;
        }
        _bossSpawned = true;
        Debug.Log("Появляется босс!");
        SpawnFromData(_bossData);
    }

    private void SpawnExit()
    {
        // The flag is set only after the prefab check, so a missing exit prefab lets later calls
        // try again; with a prefab, the exit appears once per level.
        if (_exitSpawned || exitPrefab == null) return;
        _exitSpawned = true;

        if (currentEnemy != null)
        {
            Destroy(currentEnemy);
            currentEnemy = null;
        }
        heroMover.CurrentEnemy = null;

        float distance = Random.Range(minDistance, maxDistance);
        // Placement runs along world forward from the hero, at a distance drawn uniformly between
        // minDistance and maxDistance.
        Vector3 spawnPos = hero.position + Vector3.forward * distance;
        currentExitObject = Instantiate(exitPrefab, spawnPos, Quaternion.identity);
        currentExitObject.GetComponent<ExitObject>()?.Init(heroMover);
    }

    private void SpawnFromData(EnemyDataSO data)
    {
        if (currentEnemy != null)
        {
            Destroy(currentEnemy);
            currentEnemy = null;
        }

        float distance = Random.Range(minDistance, maxDistance);
        Vector3 spawnPos = hero.position + Vector3.forward * distance;
        currentEnemy = Instantiate(data.prefab, spawnPos, Quaternion.identity);

        EnemyStats stats = currentEnemy.GetComponent<EnemyStats>();
        if (stats != null)
            stats.Initialize(data);

        EnemySpriteView spriteView = currentEnemy.GetComponent<EnemySpriteView>();
        if (spriteView != null)
            spriteView.SetSprite(data.sprite);

        heroMover.CurrentEnemy = currentEnemy.transform;
    }

    private int PickWeightedIndex()
    {
        float total = 0f;
        for (int i = 0; i < _currentWeights.Length; i++)
            total += _currentWeights[i];

        // Float Range can return total itself, and comparing with <= keeps that roll on the last
        // weight. If all weights are zero, roll and cumulative are both 0 and index 0 wins.
        float roll = Random.Range(0f, total);
        float cumulative = 0f;
        for (int i = 0; i < _currentWeights.Length; i++)
        {
            cumulative += _currentWeights[i];
            if (roll <= cumulative)
                return i;
        }
        // Fallback for a roll left above the final cumulative sum by float rounding.
        return _currentWeights.Length - 1;
    }

    private void ApplyWeightUpdate(int pickedIndex)
    {
        for (int i = 0; i < _currentWeights.Length; i++)
        {
            if (i != pickedIndex)
                _currentWeights[i] = _enemyPool[i].weight;
        }
        // With base weights 1, 1, 1 and dropPenalty 0.5, picking type 0 gives 0.5, 1, 1. Picking
        // it again gives 0.25, while any other pick restores it to 1. The 0.01 floor keeps a type
        // drawable even at dropPenalty 0.
        _currentWeights[pickedIndex] = Mathf.Max(0.01f, _currentWeights[pickedIndex] * dropPenalty);
    }
}
