/// <summary>
/// Эффект карточки бафа: Grey* меняют характеристики героя, Blue* влияют на дебафы.
/// Unity хранит enum-поля числами, поэтому новые бафы добавляются в конец.
/// </summary>
public enum BuffType
{
    GreyAimSpeedUp15,
    GreyPrecisionUp15,
    GreyCritSizeUp25,
    GreyDefenseSizeUp15,
    GreyBarLengthDown10,
    GreyMaxHealthUp20,
    GreyHealAmountUp10,
    BlueMitigateTwoDebuffs50,
    BlueRemoveOneDebuff,
    BlueDebuffChanceDown10
}
