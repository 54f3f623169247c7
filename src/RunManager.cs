/*
 * Runs one play-through: StartRun resets the hero, applies the meta upgrades, rebuilds the tunnel
 * and loads the starting level. NextLevel moves on to the next level in the list. The run's XP
 * accumulates in TotalXP and is credited to MetaProgressionData as currency both on death and on
 * victory. Each entry into a level goes through LoadAndStart, which feeds the level data to
 * EnemySpawner.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Управляет забегом: список уровней, переключение уровней, накопление XP, смерть, победа и рестарт.
/// </summary>
public class RunManager : MonoBehaviour
{
    public static RunManager Instance { get; private set; }

    [Tooltip("Список уровней по порядку. Level 1 = индекс 0")]
    [SerializeField] private List<LevelDataSO> levels = new List<LevelDataSO>();

    [Tooltip("Компонент перемещения героя")]
    [SerializeField] private HeroMover heroMover;

    [Tooltip("Экран смерти с результатами забега")]
    [SerializeField] private DeathScreen deathScreen;

    [Tooltip("Экран победы — показывается вместо перехода на след. уровень, если пройден выход на последнем уровне списка")]
    [SerializeField] private VictoryScreen victoryScreen;

    [Tooltip("TMP текст для отображения названия текущего уровня")]
    [SerializeField] private TMP_Text levelNameText;

    /// <summary>
    /// Captured in Awake, before any run moves the hero, and restored on every StartRun and
    /// NextLevel.
    /// </summary>
    private Vector3 heroStartPosition;

    /// <summary>
    /// Kept in memory only, and turned into currency by OnHeroDied or OnVictory.
    /// </summary>
    public int TotalXP { get; private set; }
    public int CurrentLevelIndex { get; private set; }

    /// <summary>Является ли сейчас текущий уровень последним в списке levels - после его выхода забег заканчивается победой, а не переходом.</summary>
    public bool IsLastLevel => CurrentLevelIndex >= levels.Count - 1;

    private void Awake()
    {
        Instance = this;
        heroStartPosition = heroMover.transform.position;
    }

    /// <summary>
    /// No run starts here; the meta panel is shown and the death and victory screens are hidden.
    /// </summary>
    private void Start()
    {
        deathScreen.Hide();
        victoryScreen.Hide();
        MetaProgressionPanel.Instance.Show();
    }

    public void AddXP(int amount)
    {
        TotalXP += amount;
        Debug.Log($"+{amount} XP. Итого за забег: {TotalXP}");
    }

    /// <summary>
    /// Movement is stopped here because, unlike victory, death does not pass through ExitObject.
    /// </summary>
    public void OnHeroDied()
    {
        heroMover.SetCanMove(false);
        SfxManager.Instance?.Play(SfxType.Defeat);
        MetaProgressionData.Instance.AddCurrency(TotalXP);
        GameShutter.Instance.RollDown();
        deathScreen.Show(TotalXP);
    }

    public void OnVictory()
    {
        MetaProgressionData.Instance.AddCurrency(TotalXP);
        GameShutter.Instance.RollDown();
        victoryScreen.Show(TotalXP);
    }

    public void StartRun()
    {
        TotalXP = 0;
        // The number of start floor upgrades becomes the level index, capped by the list, so 2
        // upgrades with 3 levels gives index 2.
        CurrentLevelIndex = Mathf.Clamp(MetaProgressionData.Instance.StartFloorLevel, 0, levels.Count - 1);

        heroMover.transform.position = heroStartPosition;
        // Without this, the leftover combat flag and enemy would keep HeroMover stopped or start a
        // new fight at once.
        heroMover.ExitCombat();
        heroMover.CurrentEnemy = null;

        HeroStats hero = HeroStats.Instance;
        // Run modifiers are cleared before the meta bonuses are rebuilt, and HP is refilled only
        // after the stats are final.
        hero.ResetRunModifiers();
        MetaProgressionData.Instance.ApplyToHero(hero);
        hero.ResetHP();
        DebuffManager.Instance.ResetRun();
        BuffManager.Instance.ResetRun();
        AttackReticle.Instance.ResetRun();

        DungeonManager.Instance.ResetDungeon();
        LoadAndStart(CurrentLevelIndex);
        // Comes after the level is loaded and combat is cleared, so the footstep loop starts.
        heroMover.SetCanMove(true);
        deathScreen.Hide();
        victoryScreen.Hide();
        MetaProgressionPanel.Instance.Hide();
        GameShutter.Instance.RollUp();
    }

    //Переход на следующий уровень списка — тоннель пересоздаётся, герой возвращается в начало.
    public void NextLevel()
    {
        // Capped at the last index; TotalXP and the hero's stats carry over between levels.
        CurrentLevelIndex = Mathf.Min(CurrentLevelIndex + 1, levels.Count - 1);

        heroMover.transform.position = heroStartPosition;
        heroMover.ExitCombat();
        heroMover.CurrentEnemy = null;

        DungeonManager.Instance.ResetDungeon();

        LoadAndStart(CurrentLevelIndex);
        heroMover.SetCanMove(true);
    }

    private void LoadAndStart(int index)
    {
        // Prevents indexing into an empty list.
        if (levels.Count == 0)
        {
            Debug.LogError("RunManager: список уровней пуст!");
            return;
        }

        LevelDataSO data = levels[index];

        if (levelNameText != null)
            levelNameText.text = data.levelName;

        // The level data is loaded before the first enemy is spawned from it.
        EnemySpawner.Instance.LoadLevel(data);
        EnemySpawner.Instance.SpawnNext();
    }
}
