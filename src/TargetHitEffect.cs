using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Анимация попадания по цели на полоске атаки: сжатие — растяжение — возврат к обычному размеру,
/// каждая фаза занимает phaseDuration, всего 3 * phaseDuration.
/// Одновременно targetImage вспыхивает цветом hitColor и плавно возвращается к цвету
/// AttackTargetView.CurrentColor (или к своему исходному цвету, если AttackTargetView нет).
/// </summary>
public class TargetHitEffect : MonoBehaviour
{
    [Tooltip("Image, у которого меняется цвет при попадании (обычно фон цели)")]
    [SerializeField] private Image targetImage;

    [Tooltip("Во сколько раз цель сжимается на первой фазе эффекта")]
    [SerializeField] private float squashScale = 0.8f;

    [Tooltip("Во сколько раз цель растягивается на второй фазе эффекта")]
    [SerializeField] private float stretchScale = 1.2f;

    [Tooltip("Длительность каждой фазы (сжатие/растяжение/возврат к обычному размеру), сек")]
    [SerializeField] private float phaseDuration = 0.08f;

    [Tooltip("Цвет вспышки при попадании")]
    [SerializeField] private Color hitColor = Color.red;

    [Tooltip("Длительность возврата к исходному цвету, сек")]
    [SerializeField] private float colorFadeDuration = 0.25f;

    private Vector3 baseScale;
    private Color baseColor;
    private AttackTargetView targetView;

    void Awake()
    {
        // Scale and colour are captured once, so every hit returns to what the object had on Awake.
        baseScale = transform.localScale;
        if (targetImage != null)
            baseColor = targetImage.color;
        targetView = GetComponent<AttackTargetView>();
    }

    public void Play()
    {
        // Stops the sequence still scaling this transform from an earlier hit and snaps back to
        // baseScale, so fast repeated hits don't compound the squash.
        DOTween.Kill(transform);
        transform.localScale = baseScale;

        // Append добавляет в конец очереди, поэтому фазы проигрываются строго последовательно.
        // The target lets the next hit's Kill(transform) reach the sequence itself.
        Sequence seq = DOTween.Sequence().SetTarget(transform);
        seq.Append(transform.DOScale(baseScale * squashScale, phaseDuration));
        seq.Append(transform.DOScale(baseScale * stretchScale, phaseDuration));
        // With the default 0.08 s per phase the scale runs 0.24 s, just under the 0.25 s colour
        // fade.
        seq.Append(transform.DOScale(baseScale, phaseDuration));

        if (targetImage != null)
        {
            // Without an AttackTargetView the image fades back to its colour from Awake, not to
            // a colour read mid-fade of an earlier hit.
            Color returnColor = targetView != null ? targetView.CurrentColor : baseColor;

            DOTween.Kill(targetImage);
            targetImage.color = hitColor;
            targetImage.DOColor(returnColor, colorFadeDuration);
        }
    }
}
