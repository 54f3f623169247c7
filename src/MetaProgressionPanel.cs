using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Экран мета-прокачки: здесь тратится валюта (опыт), заработанная за забеги, на постоянные улучшения по веткам.
/// Активен только пока открыт (показывается из VictoryScreen).
/// 
/// Каждая ветка — строка MetaProgressionRowView; клик по строке покупает одно улучшение ветки через Upgrade.
/// После покупки экран обновляет текст валюты и все строки одним проходом (Refresh).
/// </summary>
public class MetaProgressionPanel : MonoBehaviour
{
    [Tooltip("Текст с текущим количеством валюты (опыта) на мета-прокачку")]
    [SerializeField] private TMP_Text currencyLabel;
    [Tooltip("Строки веток меты на сцене — экземпляры одного и того же префаба MetaProgressionRowView")]
    [SerializeField] private List<MetaProgressionRowView> rows = new List<MetaProgressionRowView>();

    public static MetaProgressionPanel Instance { get; private set; }

    private void Awake()
    {
        // Awake runs only if this object starts active in the scene. Instance is set before hiding
        // so other screens can reach the panel while it is inactive.
        Instance = this;
        gameObject.SetActive(false);
    }

    /// <summary>Показать экран мета-прокачки (вызывается кнопкой меню победы «Открыть мета-улучшения»).</summary>
    public void Show()
    {
        // Refresh before activating so the first visible frame already shows current currency and
        // rows.
        Refresh();
        gameObject.SetActive(true);
    }

    /// <summary>Скрыть экран мета-прокачки.</summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>Метод, которым каждая строка сообщает о клике по своей кнопке — покупает одно улучшение ветки.</summary>
    public void Upgrade(MetaBranch branch)
    {
        MetaProgressionData.Instance.TryUpgrade(branch);
        // Refresh runs whatever TryUpgrade returns, so the screen always mirrors the data after a
        // click.
        Refresh();
    }

    /// <summary>
    /// Один шаг обновления всего экрана: выводит текст текущей валюты и просит каждую строку обновиться.
    /// </summary>
    private void Refresh()
    {
        currencyLabel.text = $"Опыт на прокачку: {MetaProgressionData.Instance.Currency}";
        foreach (MetaProgressionRowView row in rows)
            row.Refresh();
    }
}
