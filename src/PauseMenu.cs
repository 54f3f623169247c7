using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Меню паузы: кнопка паузы останавливает игровое время и показывает меню (с настройками
/// музыки и звуков), кнопка «Продолжить» прячет меню и запускает время снова.
/// </summary>
public class PauseMenu : MonoBehaviour
{
    public static PauseMenu Instance { get; private set; }

    [Tooltip("Панель меню паузы — видна только на паузе")]
    [SerializeField] private GameObject menuPanel;

    [Tooltip("Ползунок громкости музыки — при открытии меню встаёт на сохранённую громкость")]
    [SerializeField] private Slider musicVolumeSlider;

    [Tooltip("Ползунок громкости звуков — при открытии меню встаёт на сохранённую громкость")]
    [SerializeField] private Slider sfxVolumeSlider;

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
        musicVolumeSlider.SetValueWithoutNotify(MusicManager.Instance.Volume);
        sfxVolumeSlider.SetValueWithoutNotify(SfxManager.Instance.Volume);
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
