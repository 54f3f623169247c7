using UnityEngine;

/// <summary>
/// Полоска атаки — рабочая зона мини-игры. Длина пересчитывается из
/// HeroStats.BarLengthStat в каждом фрейме — её используют AttackReticle, AttackTargetSpawner.
/// macro-design.md §3.3.
/// </summary>
public class AttackBar : MonoBehaviour
{
    public static AttackBar Instance { get; private set; }

    private RectTransform rectTransform;
    private float maxWidthPixels;

    public RectTransform RectTransform => rectTransform;

    /// <summary>Сколько пикселей занимает 1 юнит длины полоски — согласованная связь "юниты длины/размера ↔ пиксели UI" для всех систем.</summary>
    private float PixelsPerUnit => maxWidthPixels / HeroStats.Instance.BarLengthMax;

    public float UnitsToPixels(float units) => units * PixelsPerUnit;

    /// <summary>Текущая длина полоски в пикселях — по BarLengthStat, не больше максимальной длины.</summary>
    public float CurrentLength => UnitsToPixels(Mathf.Min(HeroStats.Instance.BarLengthStat.Value, HeroStats.Instance.BarLengthMax));

    /// <summary>Левая граница полоски, пиксели (одинаковая для AttackReticle и AttackTargetSpawner).</summary>
    public float MinX => -CurrentLength / 2f;

    /// <summary>Правая граница полоски, пиксели.</summary>
    public float MaxX => CurrentLength / 2f;

    private void Awake()
    {
        Instance = this;
        rectTransform = GetComponent<RectTransform>();
        // Read once, before Update first resizes the rect; reading it later would capture an
        // already shrunk width.
        maxWidthPixels = rectTransform.rect.width;
    }

    private void Update()
    {
        // Resized every frame, so stat changes show up without any event.
        AttackZoneUtility.SetWidth(rectTransform, CurrentLength);
    }
}
