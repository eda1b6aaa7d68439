// Stand-in for Unity's UI library (UnityEngine.UI and UnityEngine.EventSystems; Unity is not available
// here): nothing is drawn or laid out; widgets keep their state and a Button's onClick runs its listeners.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class BaseRaycaster : UIBehaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;

        // Width of the text on one line, each character taken as half the font size wide.
        public float preferredWidth => (text ?? "").Length * fontSize * 0.5f;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent
        {
            readonly List<Action> calls = new List<Action>();

            public void AddListener(Action call) { calls.Add(call); }
            public void RemoveListener(Action call) { calls.Remove(call); }
            public void RemoveAllListeners() { calls.Clear(); }
            public void Invoke() { foreach (Action a in calls.ToArray()) a(); }
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100), spacing;
    }

    public class GraphicRaycaster : BaseRaycaster { }
}
