using UnityEngine;

/// <summary>
/// Спавнер разлетающихся пикселей при уничтожении мишени в мини-игре атаки — по образцу
/// AttackTargetSpawner (свой синглтон Instance под конкретную задачу). Вызывается из
/// AttackTargetSpawner при удалении мишени — там уже есть позиция/цвет мишени,
/// тут только разлёт — см. reticle.md.
/// </summary>
public class AttackTargetBurstSpawner : MonoBehaviour
{
    public static AttackTargetBurstSpawner Instance { get; private set; }

    [Tooltip("Префаб одного пикселя (со скриптом AttackTargetParticle, Image без спрайта)")]
    [SerializeField] private AttackTargetParticle particlePrefab;

    [Tooltip("Родитель для заспавненных пикселей (тот же Canvas, что и полоска атаки)")]
    [SerializeField] private Transform container;

    [Tooltip("Сколько пикселей разлетается при одном уничтожении мишени")]
    [SerializeField] private int particleCount = 8;

    [Tooltip("Минимальный/максимальный размер одного пикселя, пиксели UI (X = мин, Y = макс)")]
    [SerializeField] private Vector2 sizeRange = new Vector2(4f, 12f);

    [Tooltip("Максимальный разлёт по горизонтали в каждую сторону, пиксели UI")]
    [SerializeField] private float horizontalSpread = 40f;

    [Tooltip("Минимальное/максимальное падение вниз, пиксели UI (X = мин, Y = макс)")]
    [SerializeField] private Vector2 fallDistanceRange = new Vector2(20f, 60f);

    [Tooltip("Минимальная/максимальная длительность разлёта одного пикселя, сек (X = мин, Y = макс)")]
    [SerializeField] private Vector2 durationRange = new Vector2(0.3f, 0.6f);

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>Спавнит particleCount пикселей в точке source, каждый со своим случайным
    /// размером/направлением/длительностью — все одного цвета color.</summary>
    public void Spawn(RectTransform source, Color color)
    {
        // With no prefab or source, no effect is spawned, silently.
        if (particlePrefab == null || source == null)
            return;

        // Each particle is a fresh Instantiate that destroys itself, so every destroyed target
        // allocates particleCount objects.
        for (int i = 0; i < particleCount; i++)
        {
            // Spawned at the source's world position under the container, which must share the
            // bar's canvas so that offsets are in the same UI pixels.
            AttackTargetParticle particle = Instantiate(particlePrefab, source.position, Quaternion.identity, container);
            float size = Random.Range(sizeRange.x, sizeRange.y);
            // Horizontal spread is symmetric, while vertical movement is always downward. With the
            // defaults, x falls in [-40, 40] and y in [-60, -20].
            Vector2 fallOffset = new Vector2(Random.Range(-horizontalSpread, horizontalSpread), -Random.Range(fallDistanceRange.x, fallDistanceRange.y));
            float duration = Random.Range(durationRange.x, durationRange.y);
            particle.Play(color, size, fallOffset, duration);
        }
    }
}
