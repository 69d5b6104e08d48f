// Stand-in for TMPro.TextMeshProUGUI (TextMeshPro): the text component used on UI canvases.
namespace TMPro
{
    /// <summary>
    /// Text on a UI canvas.
    /// </summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
