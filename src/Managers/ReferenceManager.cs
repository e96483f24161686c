/*
 * Exposes the scene's audio and vibration icons and the rate-us and exit dialogs through read-only
 * properties on a static instance, which SfxManager uses to swap icons.
 */
using FantomLib;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Managers
{
    public class ReferenceManager : MonoBehaviour
    {
        public static ReferenceManager instance;

        [SerializeField] private Image vibrationImage;
        [SerializeField] private Image audioImage;
        [SerializeField] private YesNoDialogController rateUsDialog;
        [SerializeField] private YesNoDialogController exitDialog;

        public Image VibrationImage => vibrationImage;
        public Image AudioImage => audioImage;
        public YesNoDialogController RateUsDialog => rateUsDialog;
        public YesNoDialogController ExitDialog => exitDialog;

        private void Awake()
        {
            // The last ReferenceManager to wake becomes instance; it stays null until then.
            instance = this;
        }
    }
}
