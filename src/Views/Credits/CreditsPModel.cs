/*
 * Holds the credits screen's visibility flag and remembers whether credits were opened at the end
 * of the game, so closing them then asks the view controller to reset once.
 */
using MonsterLove.Data;
using UnityEngine;

namespace Views.Credits
{
    public class CreditsPModel : MonoBehaviour
    {
        public PropertyStore<bool> visible = new PropertyStore<bool>(false);
        public ViewController viewController;
        bool isEndGame;

        private void Start()
        {
            viewController = Main.GetView<ViewController>();
        }

        public void Open(bool isEndGame = false)
        {
            this.isEndGame = isEndGame;

            visible.Value = true;
        }

        public void Close()
        {
            visible.Value = false;

            if (isEndGame)
            {
                // Cleared before the reset call, so a second Close does not reset again.
                isEndGame = false;
                viewController.ResetAfterCredits();
            }
        }
    }
}
