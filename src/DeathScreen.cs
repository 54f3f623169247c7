/// <summary>
/// Экран смерти: как и экран победы, показывает опыт за забег и ведёт на экран мета-прокачки.
/// </summary>
public class DeathScreen : VictoryScreen
{
}
