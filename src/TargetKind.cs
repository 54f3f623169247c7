// 선택 가능한 타깃 분류

public enum TargetKind 
{ 
    /// <summary>
    /// Reordering kinds changes what saved target selections point to.
    /// </summary>
    Base,
    Crit,
    Defense,
    Heal

}
