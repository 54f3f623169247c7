// Stand-in for the TextMesh Pro package (TMPro): text components that hold their text. Nothing is
// rendered; the host prints the text. Not TextMesh Pro; just enough for the game's scripts.
using UnityEngine.UI;

namespace TMPro;

public abstract class TMP_Text : Graphic
{
    public string text { get; set; } = "";
}

public class TextMeshProUGUI : TMP_Text { }
