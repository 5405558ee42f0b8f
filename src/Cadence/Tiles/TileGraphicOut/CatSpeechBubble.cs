using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Cadence.Tiles.TileGraphicOut
{
    /// <summary>
    /// The speech bubble over the goal cat: shown when Ren has something to say, and raises Triggered when
    /// the player clicks it while it is shown.
    /// </summary>
    public class CatSpeechBubble : MonoBehaviour, IPointerClickHandler
    {
        public event Action Triggered;

        /// <summary>
        /// The part that is shown and hidden; the bubble's own object when not set.
        /// </summary>
        public GameObject visual;

        bool visible;

        public bool Visible => visible;

        public void SetVisible(bool isVisible)
        {
            visible = isVisible;
            var target = visual != null ? visual : gameObject;
            target.SetActive(isVisible);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!visible)
            {
                return;
            }
            Triggered.Dispatch();
        }
    }
}
