using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Отклик карточки на наведение: при наведении она плавно увеличивается и приподнимается,
/// при уходе курсора возвращается. ResetState мгновенно ставит её в исходное положение.
/// </summary>
public class HoverScaleLift : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Tooltip("Во сколько раз карточка увеличивается при наведении")]
    [SerializeField] private float hoverScale = 1.1f;

    [Tooltip("На сколько пикселей UI карточка приподнимается при наведении")]
    [SerializeField] private float liftPixels = 20f;

    [Tooltip("Длительность анимации наведения, сек")]
    [SerializeField] private float duration = 0.15f;

    private RectTransform rectTransform;
    private Vector3 baseScale;
    private Vector2 basePosition;

    private void Awake()
    {
        rectTransform = (RectTransform)transform;
        baseScale = rectTransform.localScale;
        basePosition = rectTransform.anchoredPosition;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        AnimateTo(baseScale * hoverScale, basePosition + Vector2.up * liftPixels);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        AnimateTo(baseScale, basePosition);
    }

    /// <summary>Мгновенно вернуть исходный размер и позицию.</summary>
    public void ResetState()
    {
        // Before Awake the card has never moved, so there is nothing to reset.
        if (rectTransform == null)
            return;

        rectTransform.DOKill();
        rectTransform.localScale = baseScale;
        rectTransform.anchoredPosition = basePosition;
    }

    private void AnimateTo(Vector3 scale, Vector2 position)
    {
        rectTransform.DOKill();
        rectTransform.DOScale(scale, duration).SetEase(Ease.OutQuad);
        rectTransform.DOAnchorPos(position, duration).SetEase(Ease.OutQuad);
    }
}
