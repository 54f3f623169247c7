using TMPro;
using UnityEngine;

/// <summary>
/// Экран смерти: показывает опыт за забег и ведёт на экран мета-прокачки.
/// </summary>
public class DeathScreen : MonoBehaviour
{
    [Tooltip("Текст с итоговым опытом за забег")]
    [SerializeField] private TMP_Text xpLabel;

    /// <summary>Показать экран с итоговым опытом за забег.</summary>
    public void Show(int xp)
    {
        gameObject.SetActive(true);
        xpLabel.text = $"Опыт за забег: {xp}";
    }

    /// <summary>Скрыть экран.</summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>Кнопка «Открыть мета-улучшения» на экране смерти: скрывает экран и открывает мета-прокачку.</summary>
    public void OnOpenMetaProgressionClicked()
    {
        gameObject.SetActive(false);
        MetaProgressionPanel.Instance.Show();
    }
}
