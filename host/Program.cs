// The start: builds the scene and plays it from typed commands, one a line, printing the screen
// after each. Unity's renderer is not rebuilt: the screen is text, sounds are printed lines.
using System;
using System.Globalization;

public static class Program
{
    private const string Help =
        "Команды:\n" +
        "  wait S        — S секунд игры\n" +
        "  mouse X       — мышь над точкой X полоски атаки (от -400 до 400)\n" +
        "  attack        — атака\n" +
        "  click ИМЯ     — нажать кнопку [ИМЯ]\n" +
        "  hover ИМЯ     — навести курсор на объект\n" +
        "  slide ИМЯ V   — поставить ползунок <ИМЯ> на V (0..1)\n" +
        "  tree          — дерево активных объектов\n" +
        "  help          — эта справка\n" +
        "  quit          — выход";

    public static void Main()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        GameScene scene = GameScene.Build();
        Console.WriteLine(Help);
        Console.WriteLine(scene.Screen());

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            if (words[0] == "quit")
                return;

            string error = Execute(scene, words, out bool showScreen);
            if (error != null)
                Console.WriteLine(error);
            else if (showScreen)
                Console.WriteLine(scene.Screen());
        }
    }

    /// <summary>Carries out one command; returns what went wrong, or null.</summary>
    private static string Execute(GameScene scene, string[] words, out bool showScreen)
    {
        showScreen = true;
        string arg = words.Length > 1 ? words[1] : null;
        switch (words[0])
        {
            case "wait" when Number(arg, out float seconds) && seconds > 0f:
                scene.Wait(seconds);
                return null;
            case "mouse" when Number(arg, out float x):
                scene.Mouse(x);
                return null;
            case "attack":
                scene.Attack();
                return null;
            case "click" when arg != null:
                return scene.Click(arg);
            case "hover" when arg != null:
                return scene.Hover(arg);
            case "slide" when arg != null && words.Length > 2 && Number(words[2], out float value):
                return scene.Slide(arg, value);
            case "tree":
                showScreen = false;
                Console.Write(scene.Tree());
                return null;
            case "help":
                showScreen = false;
                Console.WriteLine(Help);
                return null;
            default:
                return $"Не понял команду «{string.Join(" ", words)}». Справка: help";
        }
    }

    private static bool Number(string text, out float value)
    {
        return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }
}
