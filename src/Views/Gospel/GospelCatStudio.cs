/*
 * Shows or hides the cat object along with the gospel view's visibility, and sets the animator's
 * Awake flag at startup and on every visibility change.
 */
using UnityEngine;

namespace Views.Gospel
{
    public class GospelCatStudio : MonoBehaviour
    {
        public GospelPModel gospelPModel;
        public Animator animator;

        private void Awake()
        {
            animator.SetBool("Awake", true);

            gospelPModel.visible.Bind(OnVisibleChanged);
        }

        void OnVisibleChanged(bool isVisisble)
        {
            gameObject.SetActive(isVisisble);
            animator.SetBool("Awake", true);
        }
    }
}
