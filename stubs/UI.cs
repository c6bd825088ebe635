// Stand-in for the engine's UI module (not the real engine): graphics with a colour, images,
// texts and buttons; nothing is drawn.
namespace UnityEngine.UI;

public class Graphic : MonoBehaviour
{
    [SerializeField] Color m_Color = Color.white;
    public virtual Color color { get => m_Color; set => m_Color = value; }
    public virtual bool IsActive() => isActiveAndEnabled;
}
public class Image : Graphic { public Sprite sprite; }
public class Text : Graphic { [SerializeField] string m_Text = ""; public virtual string text { get => m_Text; set => m_Text = value ?? ""; } }

public class Selectable : MonoBehaviour
{
    public bool interactable = true;
    public Image image => GetComponent<Image>();
}
public class Button : Selectable { }
