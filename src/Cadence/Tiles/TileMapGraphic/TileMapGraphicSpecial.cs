/*
 * Tracks four flags (locked, opened, revealing, reveal pending) and turns them into the closed,
 * opened and locked visuals. The reveal tween's progress drives the opened visual's scale.
 * OnAttach resets the flags from the behaviour's locked value. OnLockedChanged feeds later lock
 * changes and starts any reveal that was waiting for the unlock. Redraw is the one place the
 * visuals are set, and it runs after each change of state.
 */
using System;
using UnityEngine;
using MonsterLove;

namespace Cadence.Tiles.TileMapGraphic
{
    /// <summary>
    /// The end-game piece of the special map tile. Reveal plays the opening (RevealStarted, then
    /// RevealCompeleted when the tween ends) once; SetOpened shows it open at once. A reveal asked for while
    /// the tile is locked waits until it unlocks. Clicking the open piece plays the reveal again.
    /// </summary>
    public class TileMapGraphicSpecial : MonoBehaviour
    {
        public event Action RevealStarted;
        public event Action RevealCompeleted;

        public GameObject closedVisual;
        public GameObject openedVisual;
        public GameObject lockedVisual;
        public TweenInstance tweenReveal;

        TileMapBehaviour behaviour;
        bool isLocked;
        bool isOpened;
        bool isRevealing;
        bool revealPending;

        public TileMapBehaviour Behaviour => behaviour;

        void Awake()
        {
            if (tweenReveal != null)
            {
                // The value handed to Updated becomes the opened visual's uniform scale.
                tweenReveal.Updated += OnRevealUpdated;
                tweenReveal.Completed += OnRevealCompleted;
            }
        }

        public void OnAttach(TileMapBehaviour behaviour)
        {
            this.behaviour = behaviour;
            // Without a behaviour the tile starts unlocked.
            isLocked = behaviour != null && behaviour.locked.Value;
            isOpened = false;
            isRevealing = false;
            revealPending = false;
            Redraw();
        }

        public void OnRemove()
        {
            if (tweenReveal != null)
            {
                // Clearing isRevealing below makes any later Completed callback return early in
                // OnRevealCompleted.
                tweenReveal.Stop(false);
            }
            behaviour = null;
            isRevealing = false;
            revealPending = false;
        }

        public void OnLockedChanged(bool locked)
        {
            isLocked = locked;
            Redraw();

            if (!isLocked && revealPending)
            {
                Reveal();
            }
        }

        public void OnPointerDown()
        {
            if (isLocked || isRevealing)
            {
                return;
            }

            // The open piece plays its reveal again, which leads to the end game once more.
            isOpened = false;
            Reveal();
        }

        public void Reveal()
        {
            // Reveal does nothing while one is playing or once the piece is open, which is why
            // OnPointerDown clears isOpened first.
            if (isRevealing || isOpened)
            {
                return;
            }

            if (isLocked)
            {
                // The request is kept, and OnLockedChanged calls Reveal again once locked turns
                // false.
                revealPending = true;
                return;
            }

            revealPending = false;
            isRevealing = true;
            // With isRevealing set, Redraw hides the closed visual and shows the opened one before
            // the tween starts.
            Redraw();
            RevealStarted.Dispatch();

            if (tweenReveal != null && tweenReveal.duration > 0f)
            {
                tweenReveal.Play();
            }
            else
            {
                // With no tween or a zero duration, RevealStarted and RevealCompeleted both fire
                // within this one call.
                OnRevealCompleted();
            }
        }

        public void SetOpened()
        {
            if (tweenReveal != null)
            {
                tweenReveal.Stop(false);
            }
            isRevealing = false;
            revealPending = false;
            isOpened = true;
            if (openedVisual != null)
            {
                // Full size here because no tween plays to scale the piece.
                openedVisual.transform.localScale = Vector3.one;
            }
            Redraw();
        }

        void OnRevealUpdated(float t)
        {
            if (openedVisual != null)
            {
                openedVisual.transform.localScale = Vector3.one * t;
            }
        }

        void OnRevealCompleted()
        {
            // Once SetOpened or OnRemove has cleared isRevealing, completion is ignored and
            // RevealCompeleted is not raised.
            if (!isRevealing)
            {
                return;
            }
            isRevealing = false;
            isOpened = true;
            Redraw();
            RevealCompeleted.Dispatch();
        }

        void Redraw()
        {
            // For example, a locked tile with a reveal pending shows the closed and locked visuals
            // together.
            if (closedVisual != null) closedVisual.SetActive(!isOpened && !isRevealing);
            if (openedVisual != null) openedVisual.SetActive(isOpened || isRevealing);
            if (lockedVisual != null) lockedVisual.SetActive(isLocked);
        }
    }
}
