// Stand-in for FantomLib's YesNoDialogController: the native yes/no dialog. Show prints it; the
// example's `dialog yes|no` answers the open one, which runs the events wired to the answer.
using UnityEngine;
using UnityEngine.Events;

namespace FantomLib
{
    public class YesNoDialogController : MonoBehaviour
    {
        /// <summary>The dialog that is showing, if any.</summary>
        public static YesNoDialogController Open { get; internal set; }

        public string title = "";
        public string message = "";
        public UnityEvent OnYes = new UnityEvent();
        public UnityEvent OnNo = new UnityEvent();

        public void Show()
        {
            Open = this;
            Engine.Print("dialog: " + title + ": " + message + " [yes/no]");
        }

        /// <summary>Answers the dialog and closes it.</summary>
        public void Answer(bool yes)
        {
            Open = null;
            (yes ? OnYes : OnNo).Invoke();
        }
    }
}
