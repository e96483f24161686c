/*
 * Manages the life icons of one heart, at most two. Active slots are the lives the heart holds,
 * and each is full or empty. Damage empties the last full active slot, and restoring fills the
 * first empty active slot, so slots empty from the back and refill from the front.
 */
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class Heart : MonoBehaviour
    {
        private const int MaxLivesInHeart = 2;

        [SerializeField] private Life[] lives = new Life[MaxLivesInHeart];

        public void SetLivesActive(int count)
        {
            // Counts above two are clamped; zero or a negative count activates nothing, and no
            // slot is ever turned off here.
            if (count > MaxLivesInHeart)
            {
               count = MaxLivesInHeart;
            }

            for (int i = 0; i < count; i++)
            {
                lives[i].gameObject.SetActive(true);
            }
        }

        public void RestoreLife()
        {
            int length = lives.Length;

            for (int i = 0; i < length; i++)
            {
                // Stops at the first inactive slot, since SetLivesActive turns on slots from index
                // 0 upward.
                if (!lives[i].gameObject.activeSelf)
                {
                    return;
                }

                if (!lives[i].IsEmpty)
                {
                    continue;
                }

                lives[i].SetFull();
                return;
            }
        }

        public void TakeDamage()
        {
           // Goes from the back so the last full active slot is emptied first.
           for (int i = lives.Length - 1; i >= 0; i--)
           {
                if (!lives[i].gameObject.activeSelf)
                {
                    continue;
                }

                if (lives[i].IsEmpty)
                {
                    continue;
                }

                lives[i].SetEmpty();
                return;
            }
        }

        public bool HasLife()
        {
            for (int i = 0; i < lives.Length; i++)
            {
                if (lives[i].gameObject.activeSelf &&!lives[i].IsEmpty)
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsFull()
        {
            // Unlike the other checks, this looks at every slot whether active or not.
            for (int i = 0; i < lives.Length; i++)
            {
                if (lives[i].IsEmpty)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
