/*
 * Recolours the game from a list of colour sets. Awake restores the saved set, writes its colours
 * into the shared materials and UI, and turns post-processing off after two seconds.
 * ChangeMaterial moves to the next set and first gives every material the new colour as
 * _ColorExpand while the global _StartTime counts up, and only later as _Color. GetNextMat hands
 * out material copies coloured by a second index that walks the sets on its own. _StartTime is set
 * to -1 when no transition is running.
 */
using Assets.Scripts.DoTweenAnimations;
using Assets.Scripts.ScriptableObjects;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

namespace Assets.Scripts.Managers
{
    public class MaterialManager : MonoBehaviour
    {
        private const string ColorSetIndexPlayerPrefsKey = "ColorSetIndex";
        public static Vector4 expandFromPos; // relative to screen in [-1;1] range, (0,0) = center, (-1,1) = upper left corner, (1,-1) = lower right corner

        public int ColorSetIndex { get; private set; }

        /// <summary>
        /// Starts one past the current set and advances only in GetNextMat, not on ChangeMaterial.
        /// </summary>
        private int nextLineIndex;

        [SerializeField]
        private List<ColorSetScriptableObject> colorSetScriptableObjects = new List<ColorSetScriptableObject>();

        [SerializeField]
        private Image background;

        public Material ringEmitterMat;
        public Material ringMat;
        public Material comboEmitterMat;
        public Material dropEmitterMat;
        public Material lineEmitterMat;
        public Material backgroundMat;

        public Material playerMat;
        public Material circleMat;
        public Material subCircleMat;
        public Material nextMat;
        public Material wireMat;
        public Material shadowMat;
        public Material lowerBlurMat;
        public Material upperBlurMat;
        public Material dangerousLowerBlurMat;
        public Material dangerousUpperBlurMat;
        public Material diagonalOverlayMat;

        [SerializeField]
        private Material[] grassMats;

        [SerializeField]
        private Text scoreShadowText;

        [SerializeField]
        private Image levelBarImage;

        [SerializeField]
        private Text currentLevelText;

        [SerializeField]
        private Text nextLevelText;

        [SerializeField]
        private Text endCurrentLevelText;

        [SerializeField]
        private Text endNextLevelText;

        [SerializeField]
        private Image endLevelBarImage;

        private PostProcessLayer postProcessLayer;

        /// <summary>
        /// Raised at the start of a change, before any colour has moved.
        /// </summary>
        public event Action OnMaterialChange;

        /// <summary>
        /// GetInt yields 0 when nothing was saved. The list must hold at least one set, since
        /// indices are taken modulo its count, and a saved index outside the list falls back to set
        /// 0.
        /// </summary>
        private void Awake()
        {
            ColorSetIndex = PlayerPrefs.GetInt(ColorSetIndexPlayerPrefsKey);
            nextLineIndex = (ColorSetIndex + 1) % colorSetScriptableObjects.Count;

            if (ColorSetIndex < 0 || ColorSetIndex >= colorSetScriptableObjects.Count)
            {
                ColorSetIndex = 0;
                nextLineIndex = 1;
            }

            UpdateMaterials();
            UpdateUIColors();

            postProcessLayer = FindObjectOfType<PostProcessLayer>();
            StartCoroutine(DisablePPLayer());
        }

        /// <summary>
        /// A ChangeMaterial call within these two seconds stops this coroutine through
        /// StopAllCoroutines, and the layer then stays enabled.
        /// </summary>
        private IEnumerator DisablePPLayer()
        {
            yield return new WaitForSeconds(2f);
            postProcessLayer.enabled = false;
        }

        /// <summary>
        /// Sets each material's main colour at once, with no transition. The line emitter and next
        /// materials take the following set's player colour; with four sets and index 3 that is set
        /// 0.
        /// </summary>
        private void UpdateMaterials()
        {
            ColorSetScriptableObject colorSet = colorSetScriptableObjects[ColorSetIndex];

            playerMat.color = colorSet.playerColor;
            lowerBlurMat.color = colorSet.lowerBlurColor;
            upperBlurMat.color = colorSet.upperBlurColor;
            circleMat.color = colorSet.dangerousColor;
            subCircleMat.color = colorSet.playerColor;
            dangerousLowerBlurMat.color = colorSet.dangerousLowerBlurColor;
            dangerousUpperBlurMat.color = colorSet.dangerousUpperBlurColor;
            shadowMat.color = colorSet.shadowColor;
            wireMat.color = colorSet.playerColor;
            ringEmitterMat.color = colorSet.ringColor;
            ringMat.color = colorSet.ringColor;
            comboEmitterMat.color = colorSet.playerColor;
            dropEmitterMat.color = colorSet.playerColor;
            lineEmitterMat.color = colorSetScriptableObjects[(ColorSetIndex + 1) % colorSetScriptableObjects.Count].playerColor;
            backgroundMat.color = colorSet.backgroundColor;
            nextMat.color = colorSetScriptableObjects[(ColorSetIndex + 1) % colorSetScriptableObjects.Count].playerColor;
            diagonalOverlayMat.color = colorSet.diagonalOverlayColor;
            foreach (Material mat in grassMats)
            {
                mat.color = colorSet.grassColor;
            }

            Shader.SetGlobalFloat("_StartTime", -1.0f);
        }

        /// <summary>
        /// The index always advances but is written to PlayerPrefs only when isFinish is true, so
        /// other changes last only until the next Awake.
        /// </summary>
        public void ChangeMaterial(bool isFinish)
        {
            ColorSetIndex = (ColorSetIndex + 1) % colorSetScriptableObjects.Count;
            if (isFinish)
            {
                PlayerPrefs.SetInt(ColorSetIndexPlayerPrefsKey, ColorSetIndex);
            }

            OnMaterialChange?.Invoke();

            // Cancels a transition still running so two never write the same materials; this also
            // stops every other coroutine on this component.
            StopAllCoroutines();
            StartCoroutine(SetExpandingColor());
        }

        /// <summary>
        /// The loop raises _StartTime from one frame's delta to at least 1, about 60 steps at 60
        /// fps. After one more second the new colours become _Color, the UI is recoloured and
        /// _StartTime goes back to -1. Until then _Color holds the previous set.
        /// </summary>
        private IEnumerator SetExpandingColor()
        {
            // The loop below replaces this with elapsed time before its first yield.
            Shader.SetGlobalFloat("_StartTime", Time.timeSinceLevelLoad);
            Shader.SetGlobalVector("_ExpandFromPos", expandFromPos);

            ColorSetScriptableObject nextColorSet = colorSetScriptableObjects[ColorSetIndex];

            lineEmitterMat.SetColor("_ColorExpand", nextColorSet.playerColor);
            // The line emitter gets the new _Color at once instead of at the end.
            lineEmitterMat.SetColor("_Color", nextColorSet.playerColor);
            playerMat.SetColor("_ColorExpand", nextColorSet.playerColor);
            lowerBlurMat.SetColor("_ColorExpand", nextColorSet.lowerBlurColor);
            upperBlurMat.SetColor("_ColorExpand", nextColorSet.upperBlurColor);
            circleMat.SetColor("_ColorExpand", nextColorSet.dangerousColor);
            subCircleMat.SetColor("_ColorExpand", nextColorSet.playerColor);
            dangerousLowerBlurMat.SetColor("_ColorExpand", nextColorSet.dangerousLowerBlurColor);
            dangerousUpperBlurMat.SetColor("_ColorExpand", nextColorSet.dangerousUpperBlurColor);
            shadowMat.SetColor("_ColorExpand", nextColorSet.shadowColor);
            wireMat.SetColor("_ColorExpand", nextColorSet.playerColor);
            ringEmitterMat.SetColor("_ColorExpand", nextColorSet.ringColor);
            ringMat.SetColor("_ColorExpand", nextColorSet.ringColor);
            comboEmitterMat.SetColor("_ColorExpand", nextColorSet.playerColor);
            dropEmitterMat.SetColor("_ColorExpand", nextColorSet.playerColor);
            backgroundMat.SetColor("_ColorExpand", nextColorSet.backgroundColor);
            diagonalOverlayMat.SetColor("_ColorExpand", nextColorSet.diagonalOverlayColor);
            foreach (Material mat in grassMats)
            {
                mat.SetColor("_ColorExpand", nextColorSet.grassColor);
            }

            for (float time = 0; time < 1;)
            {
                time += Time.deltaTime;
                Shader.SetGlobalFloat("_StartTime", time);
                yield return null;
            }

            yield return new WaitForSeconds(1.0f);

            playerMat.SetColor("_Color", nextColorSet.playerColor);
            lowerBlurMat.SetColor("_Color", nextColorSet.lowerBlurColor);
            upperBlurMat.SetColor("_Color", nextColorSet.upperBlurColor);
            circleMat.SetColor("_Color", nextColorSet.dangerousColor);
            subCircleMat.SetColor("_Color", nextColorSet.playerColor);
            dangerousLowerBlurMat.SetColor("_Color", nextColorSet.dangerousLowerBlurColor);
            dangerousUpperBlurMat.SetColor("_Color", nextColorSet.dangerousUpperBlurColor);
            shadowMat.SetColor("_Color", nextColorSet.shadowColor);
            wireMat.SetColor("_Color", nextColorSet.playerColor);
            ringEmitterMat.SetColor("_Color", nextColorSet.ringColor);
            ringMat.SetColor("_Color", nextColorSet.ringColor);
            comboEmitterMat.SetColor("_Color", nextColorSet.playerColor);
            dropEmitterMat.SetColor("_Color", nextColorSet.playerColor);
            backgroundMat.SetColor("_Color", nextColorSet.backgroundColor);
            diagonalOverlayMat.SetColor("_Color", nextColorSet.diagonalOverlayColor);
            foreach (Material mat in grassMats)
            {
                mat.SetColor("_Color", nextColorSet.grassColor);
            }

            UpdateUIColors();

            Shader.SetGlobalFloat("_StartTime", -1.0f);
        }

        /// <summary>
        /// Returns a copy so each caller keeps its colour while the shared material keeps changing.
        /// Example with three sets and saved index 0: calls give sets 1, 2, 0, 1.
        /// </summary>
        public Material GetNextMat()
        {
            nextMat.SetColor("_Color", colorSetScriptableObjects[nextLineIndex].playerColor);
            nextMat.SetColor("_ColorExpand", colorSetScriptableObjects[nextLineIndex].playerColor);
            nextLineIndex = (nextLineIndex + 1) % colorSetScriptableObjects.Count;
            return new Material(nextMat);
        }

        /// <summary>
        /// Each level bar and level text must carry its fade-in component, whose colour is set too
        /// so its animation uses the new set.
        /// </summary>
        private void UpdateUIColors()
        {
            scoreShadowText.color = colorSetScriptableObjects[ColorSetIndex].scoreShadowColor;
            levelBarImage.color = colorSetScriptableObjects[ColorSetIndex].playerColor;

            levelBarImage.GetComponent<FadeInImageAnimation>().SetColor(colorSetScriptableObjects[ColorSetIndex].playerColor);

            currentLevelText.color = colorSetScriptableObjects[ColorSetIndex].levelTextColor;
            currentLevelText.GetComponent<FadeInTextAnimation>().SetColor(colorSetScriptableObjects[ColorSetIndex].levelTextColor);

            nextLevelText.color = colorSetScriptableObjects[ColorSetIndex].levelTextColor;
            nextLevelText.GetComponent<FadeInTextAnimation>().SetColor(colorSetScriptableObjects[ColorSetIndex].levelTextColor);

            endCurrentLevelText.color = colorSetScriptableObjects[ColorSetIndex].levelTextColor;
            endNextLevelText.color = colorSetScriptableObjects[ColorSetIndex].levelTextColor;

            endLevelBarImage.color = colorSetScriptableObjects[ColorSetIndex].playerColor;
        }
    }
}
