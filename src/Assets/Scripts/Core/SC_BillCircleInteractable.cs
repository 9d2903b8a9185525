/*
 * An interactable whose press asks the game manager to try to finish the game. Its hover and
 * release callbacks are empty.
 */
namespace Assets.Scripts.Core
{
    public class SC_BillCircleInteractable : SC_Interactable
    {
        public override void OnHoverEnter()
        {
        }

        public override void OnHoverExit()
        {
        }

        public override void OnInteractPressed()
        {
            SC_GameManager.Get().TryFinishGame();
        }

        public override void OnInteractReleased()
        {
        }
    }
}
