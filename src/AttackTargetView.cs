using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Мишень на полоске атаки — висит на единственном префабе мишени, экземпляры переиспользуются
/// AttackTargetSpawner'ом под все типы. За время жизни мишень сжимается к заданной доле ширины
/// и тускнеет; базовые мишени под дебафом сжимаются быстрее.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class AttackTargetView : MonoBehaviour
{
    [Tooltip("Image мишени — заливается цветом её типа")]
    [SerializeField] private Image image;

    [Tooltip("Цвет мишени 'Базовый урон'")]
    [SerializeField] private Color baseColor = Color.white;

    [Tooltip("Цвет мишени крита")]
    [SerializeField] private Color critColor = Color.red;

    [Tooltip("Цвет мишени 'Защита+удар'")]
    [SerializeField] private Color defenseColor = Color.cyan;

    [Tooltip("Цвет мишени 'Лечение'")]
    [SerializeField] private Color healColor = Color.green;

    [Tooltip("Прозрачность мишени к концу её жизни (1 = не тускнеет)")]
    [Range(0f, 1f)]
    [SerializeField] private float endAlpha = 0.3f;

    private float startWidth;
    private float lifetime;
    private float shrinkToFraction;
    private float age;
    private float shrinkProgress;

    public TargetKind Kind { get; private set; }
    public RectTransform RectTransform => (RectTransform)transform;
    public bool IsExpired => age >= lifetime;

    /// <summary>Цвет типа мишени с прозрачностью по возрасту.</summary>
    public Color CurrentColor
    {
        get
        {
            Color color = ColorFor(Kind);
            color.a = Mathf.Lerp(1f, endAlpha, age / lifetime);
            return color;
        }
    }

    /// <summary>Включает мишень типа kind в точке x шириной width на lifetime секунд.</summary>
    public void Activate(TargetKind kind, float x, float width, float lifetime, float shrinkToFraction)
    {
        Kind = kind;
        startWidth = width;
        this.lifetime = lifetime;
        this.shrinkToFraction = shrinkToFraction;
        age = 0f;
        shrinkProgress = 0f;
        AttackZoneUtility.SetX(RectTransform, x);
        AttackZoneUtility.SetWidth(RectTransform, width);
        image.color = CurrentColor;
        gameObject.SetActive(true);
    }

    public void Tick(float deltaTime)
    {
        age += deltaTime;
        // The base-shrink debuff speeds up the shrink only; the lifetime stays the same.
        float speed = Kind == TargetKind.Base ? 1f + DebuffManager.Instance.BaseShrinkSpeedBonus : 1f;
        shrinkProgress = Mathf.Clamp01(shrinkProgress + deltaTime * speed / lifetime);
        AttackZoneUtility.SetWidth(RectTransform, startWidth * Mathf.Lerp(1f, shrinkToFraction, shrinkProgress));
        image.color = CurrentColor;
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    private Color ColorFor(TargetKind kind)
    {
        switch (kind)
        {
            case TargetKind.Crit: return critColor;
            case TargetKind.Defense: return defenseColor;
            case TargetKind.Heal: return healColor;
            default: return baseColor;
        }
    }
}
