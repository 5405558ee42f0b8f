/*
 * Drives the credits screen through three states. The screen shows and hides with
 * CreditsPModel.visible, and every enable restarts it at the top with both groups transparent.
 * WarmUp fades the outer container in over delay seconds, then Scrolling fades the text in and
 * moves the scroll view down by itself. A pointer press switches to Interactive, which shows
 * everything at full alpha and leaves scrolling to the user.
 */
using MonsterLove.StateMachine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Views.Credits
{
    public class CreditsView : MonoBehaviour, IPointerDownHandler
    {
        public ScrollRect scrollRect;
        public CadenceButton backButton;
        public CadenceButton closeButton;
        CreditsPModel viewModel;

        public CanvasGroup container;
        public CanvasGroup textContainer;

        /// <summary>
        /// Seconds the crawl takes from top (1) to bottom (0): each frame subtracts deltaTime /
        /// crawlSpeed, so a crawlSpeed of 20 takes 20 seconds.
        /// </summary>
        public float crawlSpeed;

        /// <summary>
        /// Seconds used for both the container fade in WarmUp and the text fade in Scrolling.
        /// </summary>
        public float delay;

        float crawlPos;

        float warmStartTime;

        float scrollingStartTime;

        private enum States { WarmUp, Scrolling, Interactive }

        StateMachine<States> fsm;

        private void Awake()
        {
            closeButton.Triggered += OnCloseTriggered;
            backButton.Triggered += OnCloseTriggered;
            viewModel = Main.GetView<CreditsPModel>();
            viewModel.visible.Bind(OnVisibleChanged);
            fsm = StateMachine<States>.Initialize(this, States.WarmUp);
            fsm.Changed += (States s) => { Debug.Log($"Credits State {s}"); };
        }

        private void OnEnable()
        {
            // A normalized y of 1 is the top of the content, matching the crawlPos start value.
            scrollRect.normalizedPosition = new Vector2(0, 1);
            crawlPos = 1.0f;
            container.alpha = 0f;
            textContainer.alpha = 0f;
            fsm.ChangeState(States.WarmUp);
        }

        private void OnCloseTriggered(CadenceButton btn)
        {
            viewModel.Close();
        }

        void OnVisibleChanged(bool isVisible)
        {
            gameObject.SetActive(isVisible);
        }

        void WarmUp_Enter()
        {
            warmStartTime = Time.time;
            container.alpha = 0f;
            textContainer.alpha = 0f;
        }

        void WarmUp_Update()
        {
            // With delay 2, one second in gives alpha 0.5, and the state changes once more than 2
            // seconds have passed.
            float blend = (Time.time - warmStartTime) / delay;
            container.alpha = blend;

            if (Time.time - warmStartTime > delay)
            {
                fsm.ChangeState(States.Scrolling);
            }
        }

        void Scrolling_Enter()
        {
            container.alpha = 1.0f;
            textContainer.alpha = 0f;
            scrollingStartTime = Time.time;
        }

        void Scrolling_Update()
        {
            float blend = (Time.time - scrollingStartTime) / delay;
            // blend is not clamped and keeps growing after delay seconds.
            textContainer.alpha = blend;
            crawlPos -= Time.deltaTime / crawlSpeed;
            // Stops the crawl at the bottom instead of letting it go negative.
            crawlPos = Mathf.Clamp01(crawlPos);
            scrollRect.normalizedPosition = new Vector2(0, crawlPos);
        }

        void Interactive_Enter()
        {
            container.alpha = 1.0f;
            textContainer.alpha = 1.0f;
        }

        /// <summary>
        /// Any press hands control to the user, and the crawl stops because only Scrolling_Update
        /// moves the position.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            fsm.ChangeState(States.Interactive);
        }
    }
}
