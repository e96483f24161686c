/*
 * Polls input each frame: Escape goes to the UI, and a new first touch links platforms while the
 * game is starting or playing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Managers
{
    public class InputManager : MonoBehaviour
    {
        [SerializeField]
        private PlatformManager platformManager;

        [SerializeField]
        private UIManager uiManager;

        private void Update()
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                uiManager.EscapeButtonPressed();
                // Returning here means a touch that begins in the same frame is ignored.
                return;
            }

            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // This only plays the click sound; the touch still reaches the switch below, so a
                // UI tap during play also calls Link.
                if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId) && EventSystem.current.currentSelectedGameObject != null)
                {
                    SfxManager.instance.PlaySingle("UIButtonClick");
                }
                switch (GameState.Mode)
                {
                    case GameState.GameMode.Playing:
                    case GameState.GameMode.Start:
                        platformManager.Link();
                        break;
                    case GameState.GameMode.Menu:
                        break;
                    case GameState.GameMode.End:
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
