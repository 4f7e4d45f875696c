/*
 * Fades the object's UIPanel alpha in or out over Duration seconds, one step per frame in Update.
 * Setting PanelOpen or PanelClose to true starts the fade, and each one clears the other. A
 * finished close deactivates the object.
 */
using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Fades the panel of its object in (PanelOpen) or out and away (PanelClose).
    /// </summary>
    public class PanelFade : MonoBehaviour
    {
        /// <summary>
        /// Seconds for a full fade. At 0.3 and 60 frames a second, each frame moves alpha by about
        /// 0.056, so a fade takes about 18 frames.
        /// </summary>
        public float Duration = 0.3f;

        private UIPanel _panel;
        private bool _panelOpen;
        private bool _panelClose;

        public bool PanelOpen
        {
            get { return _panelOpen; }
            set
            {
                _panelOpen = value;
                // Setting false only stops a fade-in; alpha stays where it is.
                if (!value) return;
                _panelClose = false;
                gameObject.SetActive(true);
                // A fade-in always restarts from fully transparent.
                Panel.alpha = 0;
            }
        }

        public bool PanelClose
        {
            get { return _panelClose; }
            set
            {
                _panelClose = value;
                // A fade-out starts from the current alpha, so closing during a fade-in fades out
                // from that point.
                if (value) _panelOpen = false;
            }
        }

        private UIPanel Panel
        {
            get
            {
                if (_panel == null)
                {
                    _panel = GetComponent<UIPanel>();
                    // A UIPanel is added if the object has none, so alpha always has a panel to
                    // act on.
                    if (_panel == null) _panel = gameObject.AddComponent<UIPanel>();
                }
                return _panel;
            }
        }

        private void Update()
        {
            if (_panelOpen)
            {
                Panel.alpha = System.Math.Min(1f, Panel.alpha + Time.deltaTime / Duration);
                _panelOpen = Panel.alpha < 1;
            }
            else if (_panelClose)
            {
                Panel.alpha = System.Math.Max(0f, Panel.alpha - Time.deltaTime / Duration);
                _panelClose = Panel.alpha > 0;
                // Once alpha reaches 0 the object is deactivated, which also stops Update.
                if (!_panelClose)
                    gameObject.SetActive(false);
            }
        }
    }
}
