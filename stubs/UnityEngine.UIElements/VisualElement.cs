// Stand-in for UnityEngine.UIElements (Unity engine): the namespace is imported but none of its members is called, so VisualElement holds nothing.
namespace UnityEngine.UIElements
{
    public class VisualElement
    {
    }
}
