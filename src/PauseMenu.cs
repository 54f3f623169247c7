using UnityEngine;

/// <summary>
/// Меню паузы: кнопка паузы останавливает игровое время и показывает меню (с настройками
/// музыки и звуков), кнопка «Продолжить» прячет меню и запускает время снова.
/// </summary>
public class PauseMenu : MonoBehaviour
{
    public static PauseMenu Instance { get; private set; }

    [Tooltip("Панель меню паузы — видна только на паузе")]
    [SerializeField] private GameObject menuPanel;

    public bool IsPaused { get; private set; }

    private void Awake()
    {
        Instance = this;
        menuPanel.SetActive(false);
    }

    /// <summary>Кнопка паузы.</summary>
    public void Pause()
    {
        IsPaused = true;
        Time.timeScale = 0f;
        menuPanel.SetActive(true);
    }

    /// <summary>Кнопка «Продолжить».</summary>
    public void Resume()
    {
        IsPaused = false;
        Time.timeScale = 1f;
        menuPanel.SetActive(false);
    }
}
