using DG.Tweening;
using UnityEngine;

/// <summary>
/// Управляет визуалом спрайта врага: выставляет текущий спрайт и проигрывает
/// тряску при попадании героя. Висит на дочернем объекте с SpriteRenderer,
/// сам не общается с игровой логикой.
/// </summary>
public class EnemySpriteView : MonoBehaviour
{
    /// <summary>
    /// Scale factors multiply the size captured in Awake, not the current one. With the defaults
    /// the sprite goes to 1.2×, then 0.9×, then back to 1×.
    /// </summary>
    [Tooltip("Во сколько раз спрайт раздувается на первой фазе тряски при попадании героя")]
    [SerializeField] private float hitInflateScale = 1.2f;

    [Tooltip("Во сколько раз спрайт сжимается на второй фазе тряски при попадании героя")]
    [SerializeField] private float hitShrinkScale = 0.9f;

    [Tooltip("Длительность каждой фазы масштаба (раздутие/сжатие/возврат к норме), сек")]
    [SerializeField] private float scalePhaseDuration = 0.08f;

    [Tooltip("Длительность тряски поворотом при попадании героя, сек")]
    [SerializeField] private float rotationShakeDuration = 0.2f;

    [Tooltip("Сила тряски поворотом, градусы")]
    [SerializeField] private float rotationShakeStrength = 15f;

    [Tooltip("Количество колебаний тряски поворотом")]
    [SerializeField] private int rotationShakeVibrato = 10;

    [Tooltip("SpriteRenderer на объекте врага, куда подставляется спрайт")]
    [SerializeField] private SpriteRenderer spriteRenderer;

    /// <summary>
    /// Captured once in Awake. Every shake starts from these values and ends on them, so any other
    /// runtime change to this transform is undone by the next hit.
    /// </summary>
    private Vector3 baseScale;
    private Quaternion baseRotation;

    private void Awake()
    {
        if (spriteRenderer == null)
            return;

        baseScale = spriteRenderer.transform.localScale;
        baseRotation = spriteRenderer.transform.localRotation;
    }

    public void SetSprite(Sprite sprite)
    {
        if (spriteRenderer != null)
            spriteRenderer.sprite = sprite;
    }

    /// <summary>
    /// Тряска при попадании героя: спрайт кратковременно раздувается, потом сжимается,
    /// потом возвращается к норме, параллельно плавно поворачивается, тоже с возвратом.
    /// </summary>
    public void PlayHitShake()
    {
        if (spriteRenderer == null)
            return;

        Transform t = spriteRenderer.transform;
        // Killing tweens first keeps a half-finished shake from fighting the new one. The resets
        // then give each shake the same reference pose.
        t.DOKill();                        // прерываем предыдущую тряску, если ещё идёт
        t.localScale = baseScale;          // сбрасываем масштаб к исходному перед новой попыткой
        t.localRotation = baseRotation;    // и поворот тоже — иначе старый поворот будет сдвигать угол отсчёта

        // The target lets the next hit's DOKill reach this sequence, not only the tweens inside it.
        Sequence scaleSequence = DOTween.Sequence().SetTarget(t);
        // With the defaults the three scale phases take 3 × 0.08 = 0.24 s. The 0.2 s rotation
        // shake runs alongside them, not after them.
        scaleSequence.Append(t.DOScale(baseScale * hitInflateScale, scalePhaseDuration));
        scaleSequence.Append(t.DOScale(baseScale * hitShrinkScale, scalePhaseDuration));
        scaleSequence.Append(t.DOScale(baseScale, scalePhaseDuration));

        // Shake strength is applied only on Z, so the sprite tilts in its own plane.
        t.DOShakeRotation(rotationShakeDuration, new Vector3(0f, 0f, rotationShakeStrength), rotationShakeVibrato);
    }
}
