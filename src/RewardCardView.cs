using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Префаб одной карточки бафа на экране выбора награды.
/// Один и тот же префаб переиспользуется: каждый раз заново заполняется данными карточки,
/// а клик по кнопке вызывает переданный обработчик выбора.
/// </summary>
public class RewardCardView : MonoBehaviour
{
    [Tooltip("Кнопка выбора карточки")]
    [SerializeField] private Button button;
    [Tooltip("Текст описания на карточке")]
    [SerializeField] private TMP_Text label;
    [Tooltip("Фон карточки — его цвет меняется в зависимости от типа карточки (серая/синяя)")]
    [SerializeField] private Image background;
    [Tooltip("Иконка/лого карточки — необязательная, скрывается, если у карточки не задана иконка")]
    [SerializeField] private Image icon;
    [Tooltip("Цвет фона серой карточки")]
    [SerializeField] private Color greyColor = Color.gray;
    [Tooltip("Цвет фона синей карточки")]
    [SerializeField] private Color blueColor = Color.blue;

    private Action onClick;

    private void Awake()
    {
        // The listener is added once and calls whatever handler is current, so reuse swaps the
        // handler instead of stacking listeners. A click before any Show does nothing.
        button.onClick.AddListener(() => onClick?.Invoke());
    }

    /// <summary>Вывести карточку с заданным описанием и обработчиком выбора.</summary>
    public void Show(BuffCardData card, Action onClicked)
    {
        // This replaces the previous handler, so only the latest Show's callback fires.
        onClick = onClicked;
        label.text = card.GetDisplayText();
        // Any colorType other than Grey gets the blue background.
        background.color = card.colorType == CardColorType.Grey ? greyColor : blueColor;
        // Иконка опциональна: ставим спрайт, только если он задан, иначе просто прячем Image (не ломаем вёрстку).
        bool hasIcon = card.icon != null;
        icon.enabled = hasIcon;
        if (hasIcon)
            icon.sprite = card.icon;
        // Сбросить анимацию наведения при каждом показе, чтобы карточка не осталась в состоянии от прошлого показа.
        HoverScaleLift hover = GetComponent<HoverScaleLift>();
        // HoverScaleLift is optional on the prefab, so the card works without it.
        if (hover != null)
            hover.ResetState();
        gameObject.SetActive(true);
    }

    /// <summary>Скрыть карточку.</summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
