using UnityEngine;

namespace Pulp
{
    using UnityEngine.EventSystems;

    /// <summary>
    /// Open a url with the system default browser when clicked.
    /// Uses Unity standard <see cref="IPointerDownHandler"/>.
    /// </summary>
    public class OpenUrlButton : MonoBehaviour, IPointerDownHandler
    {
        /// <summary>
        /// Obsolete Url asset; a null reference throws on click.
        /// </summary>
        public Url url;

        public void OnPointerDown(PointerEventData evt)
        {
            // Opens on pointer down, not on click release, so a drag off the button still opens
            // it.
            Application.OpenURL(url.value);
        }
    }
}
