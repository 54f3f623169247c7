using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Эффект попадания: случайный поворот, выдержка holdDuration, затем плавное затухание,
/// после которого объект уничтожается.
/// </summary>
public class HitImpactView : MonoBehaviour
{
    [Tooltip("Image эффекта попадания")]
    [SerializeField] private Image image;

    [Tooltip("Сколько секунд эффект держится перед началом затухания")]
    [SerializeField] private float holdDuration = 1f;

    [Tooltip("Длительность затухания прозрачности перед удалением, сек")]
    [SerializeField] private float fadeDuration = 0.3f;

    public void Play()
    {
        // The random angle is around Z only, so the effect stays flat in the canvas.
        transform.Rotate(0f, 0f, Random.Range(0f, 360f));

        // Сброс прозрачности на случай, если префаб был сохранён уже с нулевой прозрачностью.
        Color color = image.color;
        color.a = 1f;
        image.color = color;

        // With the defaults the effect lives 1 + 0.3 = 1.3 seconds before Destroy removes it. The
        // image must be assigned.
        DOVirtual.DelayedCall(holdDuration, () =>
            image.DOFade(0f, fadeDuration).OnComplete(() => Destroy(gameObject)));
    }
}
