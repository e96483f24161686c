/*
 * Slides a text mesh sideways for its particle system's duration, then fades the color to clear
 * over one second and destroys the object. SetupDirection picks the side: a positive sign moves
 * the text left by 3 units and a negative sign moves it right.
 */
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Miscellaneous
{
    public class TextMeshAnimator : MonoBehaviour
    {
        private float duration;
        private float direction;
        private TextMesh textMesh;
        private Vector3 cachedPosition;

        private void Awake()
        {
            duration = GetComponent<ParticleSystem>().main.duration;
            textMesh = GetComponent<TextMesh>();
        }

        public void SetupDirection(float sign)
        {
            direction = sign;
            transform.DOLocalMove(transform.position - Vector3.right * direction * 3f, duration).SetEase(Ease.OutQuad);
        }

        private void Update()
        {
            // Setting duration to 5 stops the fade from starting again on later frames while the
            // one-second fade runs.
            if (duration <= 0)
            {
                DOTween.To(() => textMesh.color, x => textMesh.color = x, Color.clear, 1f).OnComplete(() => Destroy(gameObject));
                duration = 5f;
            }
            else
            {
                duration -= Time.deltaTime;
            }
        }
    }
}
