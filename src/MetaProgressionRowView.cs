using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Строка одной ветки на экране мета-прокачки: название и уровень, текущий и следующий эффект,
/// цена (или максимум) и кнопка покупки, доступная только когда хватает опыта.
/// </summary>
public class MetaProgressionRowView : MonoBehaviour
{
    [Tooltip("Ветка прокачки, которую показывает эта строка")]
    [SerializeField] private MetaBranch branch;

    [Tooltip("Текст с названием ветки и её уровнем")]
    [SerializeField] private TMP_Text titleLabel;

    [Tooltip("Текст с текущим эффектом ветки")]
    [SerializeField] private TMP_Text currentLabel;

    [Tooltip("Текст с эффектом следующего уровня")]
    [SerializeField] private TMP_Text nextLabel;

    [Tooltip("Текст с ценой следующего уровня или отметкой максимума")]
    [SerializeField] private TMP_Text costLabel;

    [Tooltip("Кнопка покупки следующего уровня ветки")]
    [SerializeField] private Button upgradeButton;

    private void Awake()
    {
        upgradeButton.onClick.AddListener(() => MetaProgressionPanel.Instance.Upgrade(branch));
    }

    /// <summary>Перерисовать строку по текущим данным прокачки.</summary>
    public void Refresh()
    {
        MetaProgressionData data = MetaProgressionData.Instance;
        titleLabel.text = $"{data.BranchName(branch)}, уровень {data.GetLevel(branch)}";
        currentLabel.text = $"Сейчас: {data.DescribeCurrent(branch)}";
        nextLabel.text = $"Дальше: {data.DescribeNext(branch)}";
        costLabel.text = data.IsMaxed(branch) ? "Максимум" : $"Цена: {data.CostForNextLevel(branch)}";
        upgradeButton.interactable = data.CanAfford(branch);
    }
}
