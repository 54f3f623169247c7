using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Один разлетающийся пиксель взрыва мишени — висит на префабе, спавнится
/// AttackTargetBurstSpawner'ом. Только разлёт + самоуничтожение
/// по завершении твина — см. reticle.md.
/// </summary>
public class AttackTargetParticle : MonoBehaviour
{
    [Tooltip("Image этого пикселя — заливается переданным цветом")]
    [SerializeField] private Image image;

    private RectTransform rectTransform;

    private void Awake()
    {
        rectTransform = (RectTransform)transform;
        // Particles must not block UI clicks.
        image.raycastTarget = false;
    }

    /// <summary>Подготавливает и запускает разлёт: размер size, цвет color, случайный наклон,
    /// смещение на fallOffset от текущей позиции за duration, затем самоуничтожение.</summary>
    public void Play(Color color, float size, Vector2 fallOffset, float duration)
    {
        rectTransform.sizeDelta = new Vector2(size, size);
        // Alpha is forced to 1, so a target that has already faded still bursts opaque.
        color.a = 1f;
        image.color = color;

        transform.DORotate(new Vector3(0f, 0f, Random.Range(-180f, 180f)), duration, RotateMode.FastBeyond360);

        rectTransform.DOAnchorPos(rectTransform.anchoredPosition + fallOffset, duration)
            .SetEase(Ease.InQuad);

        // The fade covers the last 60% of the movement, e.g. for 0.5 s it starts at 0.2 s and
        // lasts 0.3 s. Destruction happens when the fade completes, at the same moment the
        // movement ends.
        image.DOFade(0f, duration * 0.6f)
            .SetDelay(duration * 0.4f)
            .OnComplete(() => Destroy(gameObject));
    }
}
