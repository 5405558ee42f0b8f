/*
 * Passes the underlying CadenceButton's press on as its own Triggered event. Each time the button
 * is enabled, it restarts the label's typewriter and plays a tween that fades the icon from
 * transparent to its authored color.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils.UI;

namespace Views.Gospel
{
    public class GospelNextButton : MonoBehaviour
    {
        public Image icon;
        public Sprite backIcon;
        public Sprite nextLvlIcon;
        public TextMeshProUGUI label;
        public MonsterLove.TweenInstance tween;
        Color startColor;
        Color endColor;

        public event Action Triggered;

        private void Awake()
        {
            GetComponent<CadenceButton>().Triggered += btn => Triggered.Dispatch();
            // The icon's authored color is the fade target, and the start color differs from it
            // only in having zero alpha.
            endColor = icon.color;
            startColor = endColor;
            startColor.a = 0;

            tween.Updated += t =>
            {
                icon.color = Color.Lerp(startColor, endColor, t);
            };
        }

        private void OnEnable()
        {
            label.GetComponent<Febucci.UI.TypewriterByCharacter>().StartShowingText(true);
            tween.Play(false);
        }

        public void SetSize(FontSizeConfig config)
        {
            label.fontSize = config.GetGospelNextSize();
        }
    }
}
