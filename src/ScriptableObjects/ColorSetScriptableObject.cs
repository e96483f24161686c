/*
 * Holds one palette, with a color for each themed element of the scene, as an asset edited in the
 * Unity editor; the attribute adds a "Color Set" entry to the asset creation menu and names new
 * files NewColorSet.
 */
using Assets.Scripts.Managers;

using UnityEngine;

namespace Assets.Scripts.ScriptableObjects
{
    [CreateAssetMenu(fileName = "NewColorSet", menuName ="Color Set")]
    public class ColorSetScriptableObject : ScriptableObject {
        public Color playerColor;
        public Color dangerousColor;
        public Color backgroundColor;
        public Color ringColor;
        public Color shadowColor;
        public Color lowerBlurColor;
        public Color upperBlurColor;
        public Color dangerousLowerBlurColor;
        public Color dangerousUpperBlurColor;
        public Color grassColor;
        public Color scoreShadowColor;
        public Color diagonalOverlayColor;
        public Color levelTextColor;
    }
}
