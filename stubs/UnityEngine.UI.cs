// Stand-in for Unity's UI (UnityEngine.UI): texts, images and buttons as plain components.
using System;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour
    {
        float fill = 1f;
        public Color color = new Color(1f, 1f, 1f, 1f);

        public float fillAmount
        {
            get => fill;
            set => fill = Math.Clamp(value, 0f, 1f);
        }
    }

    public class Button : MonoBehaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            Action listeners;
            public void AddListener(Action call) => listeners += call;
            // As the engine does, an exception in a listener is logged and the game goes on.
            public void Invoke()
            {
                try
                {
                    listeners?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.Log("Exception: " + e);
                }
            }
        }
    }
}
