/*
 * Breaks a line into three sprite pieces at this object's position, each shrinking to nothing over
 * two seconds while it spins, then removing itself; SpawnParts builds the pieces and destroys this
 * holder object.
 */
using Assets.Scripts.Miscellaneous;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Objects
{
    public class LineBreak : MonoBehaviour
    {
        [SerializeField]
        private Sprite linePartSprite;

        public void SpawnParts(Material material)
        {
            for (int i = 0; i < 3; i++)
            {
                SpawnPart(i, material);
            }

            Destroy(gameObject);
        }

        private void SpawnPart(int index, Material material)
        {
            bool odd = index % 2 == 1;

            GameObject newLinePart = new GameObject("Line Part");
            var sprite = newLinePart.AddComponent<SpriteRenderer>();
            sprite.material = material;
            sprite.sprite = linePartSprite;
            sprite.drawMode = SpriteDrawMode.Sliced;

            DOTween.To(() => newLinePart.transform.localScale, x => newLinePart.transform.localScale = x,
                    Vector3.zero, 2f).
                OnComplete(() =>
            {
                Destroy(newLinePart);
            });
            
            float xPos = -sprite.bounds.size.x / 2;
            // xPos is minus half the sprite width, so xPos - index * xPos gives xPos, 0 and -xPos:
            // a width of 2 puts the pieces at -1, 0 and +1. The piece has no parent, so this local
            // position is its world position.
            Vector3 linePartLocalPosition = new Vector3(xPos - index * xPos, 0f, 0f);
            newLinePart.transform.localPosition =
                transform.position + linePartLocalPosition;
            newLinePart.transform.localScale = new Vector3(odd ? 0.5f : 1f, 1f, 1f);
            
            var rotator = newLinePart.AddComponent<ObjectRotationOverTime>();
            // Angles fall in 30–60, 0–30 and -30–0 degrees by index; the middle piece spins at 3–5
            // and the outer ones at 5–7, with the speed taking the angle's sign.
            float angle = Random.Range(60f - index * 30f, 30f - index * 30f);
            float rotationSpeed = Random.Range((odd ? 0f : 2f) + 3f, (odd ? 0f : 2f) + 5f);
            rotationSpeed *= Mathf.Sign(angle);
            rotator.StartRotating(rotationSpeed, Quaternion.Euler(0f, 0f, angle) * Vector3.up);
            
            Destroy(gameObject,2f);
        }
    }
}
