// Stand-in for Unity's TextMesh Pro (namespace TMPro). The game imports the namespace
// (ButtonScript.cs) but calls nothing in it; one empty type makes the namespace exist.
namespace TMPro
{
    /// <summary>
    /// Not a component here, unlike TextMesh Pro's UI Graphic.
    /// </summary>
    public class TextMeshProUGUI { }
}
