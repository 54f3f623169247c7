/// <summary>
/// Общий формат числа во всех метапанельках прокачки - числа раздуваем,
/// чтобы игрок сразу видел, из чего складывается награда.
/// </summary>
public static class RichTextUtility
{
    /// <summary>
    /// Any value is formatted through interpolation. Callers pass "10%" as a string so the sign is
    /// enlarged too.
    /// </summary>
    public static string BigNumber(object value)
    {
        return $"<size=150%>{value}</size>";
    }
}
