using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Панель выбора награды после убийства врага: по карточке RewardCardView на каждую предложенную
/// карту, лишние карточки скрыты. Клик по карточке прячет панель и сообщает индекс выбранной карты.
/// </summary>
public class RewardPanel : MonoBehaviour
{
    public static RewardPanel Instance { get; private set; }

    [Tooltip("Карточки наград на панели — их число задаёт, сколько карт предлагается")]
    [SerializeField] private List<RewardCardView> cards = new List<RewardCardView>();

    public int SlotCount => cards.Count;

    private void Awake()
    {
        // Instance is set before hiding so BuffManager can reach the panel while it is inactive.
        Instance = this;
        gameObject.SetActive(false);
    }

    /// <summary>Показать карты choices; после клика вызывается onChosen с индексом карты в choices.</summary>
    public void Show(List<BuffCardData> choices, Action<int> onChosen)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            if (i >= choices.Count)
            {
                cards[i].Hide();
                continue;
            }

            int index = i;
            cards[i].Show(choices[i], () =>
            {
                gameObject.SetActive(false);
                onChosen?.Invoke(index);
            });
        }
        gameObject.SetActive(true);
    }
}
