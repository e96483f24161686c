// Stand-in for the store's in-app purchase button (the no-ads purchase). The store here always answers
// unpaid; only a test may set StoreAnswersPaid.
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Purchasing
{
    public class IAPButton : MonoBehaviour
    {
        /// <summary>What the store answers. False here: nothing is ever bought outside a test.</summary>
        public static bool StoreAnswersPaid { get; set; }

        public string productId = "";
        public UnityEvent onPurchaseComplete = new UnityEvent();
        public UnityEvent onPurchaseFailed = new UnityEvent();

        /// <summary>Asks the store for the product, as a click on the button does.</summary>
        public void Purchase()
        {
            bool paid = StoreAnswersPaid;
            Engine.Print("store: purchase of " + productId + (paid ? " completed" : " failed (unpaid)"));
            (paid ? onPurchaseComplete : onPurchaseFailed).Invoke();
        }
    }
}
