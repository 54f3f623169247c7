using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Список характеристик героя: по строке HeroStatLineView на каждый HeroStatKind со своей иконкой,
/// строки обновляются каждый кадр.
/// </summary>
public class HeroStatLinesView : MonoBehaviour
{
    [Tooltip("Префаб строки характеристики")]
    [SerializeField] private HeroStatLineView linePrefab;

    [Tooltip("Родитель, в который складываются строки")]
    [SerializeField] private Transform container;

    [Tooltip("Иконки характеристик по порядку HeroStatKind")]
    [SerializeField] private List<Sprite> icons = new List<Sprite>();

    private readonly List<HeroStatLineView> lines = new List<HeroStatLineView>();

    private void Start()
    {
        foreach (HeroStatKind kind in System.Enum.GetValues(typeof(HeroStatKind)))
        {
            HeroStatLineView line = Instantiate(linePrefab, container);
            line.Initialize(kind, icons[(int)kind]);
            lines.Add(line);
        }
    }

    // Refreshed after Update, as HeroStatsDisplay, so changes made this frame show at once.
    private void LateUpdate()
    {
        foreach (HeroStatLineView line in lines)
            line.Refresh();
    }
}
