// Stand-in for UnityEngine.UI.Image (Unity UI): a UI element showing a sprite.
namespace UnityEngine.UI
{
    /// <summary>
    /// Shows a sprite, tinted by color. The sprite is kept; nothing is drawn.
    /// </summary>
    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }
    }
}
