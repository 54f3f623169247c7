/// <summary>
/// Lists four target kinds; Base is 0, so default(TargetKind) is Base.
/// </summary>
public enum TargetKind 
{ 
    Base,
    Crit,
    Defense,
    Heal

}
