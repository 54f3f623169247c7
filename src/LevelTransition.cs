using UnityEngine;

/// <summary>
/// Экран перехода между уровнями: появляется у выхода уровня, кнопка ведёт на следующий уровень.
/// </summary>
public class LevelTransition : MonoBehaviour
{
    public static LevelTransition Instance { get; private set; }

    private void Awake()
    {
        // Instance is set before hiding so ExitObject can reach the screen while it is inactive.
        Instance = this;
        gameObject.SetActive(false);
    }

    /// <summary>Показать экран перехода.</summary>
    public void ShowUI()
    {
        gameObject.SetActive(true);
    }

    /// <summary>Кнопка «Дальше»: скрывает экран и загружает следующий уровень.</summary>
    public void OnNextLevelClicked()
    {
        gameObject.SetActive(false);
        RunManager.Instance.NextLevel();
    }
}
