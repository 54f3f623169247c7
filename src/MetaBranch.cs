/// <summary>
/// Lists five branches numbered 0–4, so an unset MetaBranch defaults to Basic.
/// </summary>
public enum MetaBranch
{
    Basic,
    Defense,
    Heal,
    Crit,
    StartFloor
}
