/// <summary>
/// Цвет карточки бафа: серая — прокачка характеристик, синяя — влияние на дебафы.
/// </summary>
public enum CardColorType
{
    Grey,
    Blue
}
