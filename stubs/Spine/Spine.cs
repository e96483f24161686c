// Stand-in for the Spine runtime (Spine, Spine.Unity): skeleton assets, SkeletonAnimation and
// SkeletonGraphic with an AnimationState whose tracks play placeholder animations of one second each
// and fire Complete when an animation reaches its end.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine
{
    public sealed class TrackEntry
    {
        internal float trackTime;
        internal int loopsCompleted;

        public bool loop { get; set; }
    }

    public sealed class AnimationState
    {
        /// <summary>Every placeholder animation lasts this many seconds.</summary>
        internal const float AnimationDuration = 1f;

        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Complete;

        /// <summary>
        /// Only four tracks exist in this stub, so a higher index throws, while the Spine runtime
        /// grows its track list as needed.
        /// </summary>
        readonly TrackEntry[] tracks = new TrackEntry[4];

        /// <summary>
        /// The animation name is ignored here, while the Spine runtime looks it up in the skeleton
        /// data and throws if it is not found.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry { loop = loop };
            tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex) => tracks[trackIndex];

        internal void Update(float delta)
        {
            foreach (var entry in tracks)
            {
                if (entry == null) continue;
                entry.trackTime += delta;
                int loops = (int)(entry.trackTime / AnimationDuration);
                if (loops > entry.loopsCompleted && (entry.loop || entry.loopsCompleted == 0))
                {
                    entry.loopsCompleted = loops;
                    try { Complete?.Invoke(entry); }
                    catch (Exception e) { Engine.Print("exception: " + e.GetType().Name + ": " + e.Message + " (in a Spine event)"); }
                }
            }
        }
    }
}

namespace Spine.Unity
{
    public sealed class AtlasAsset : ScriptableObject
    {
        public Material[] materials;
    }

    public sealed class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAsset[] atlasAssets;
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public float timeScale = 1f;

        [NonSerialized] AnimationState state;

        public AnimationState AnimationState => state;

        private void Awake() => Initialize(false);

        /// <summary>Builds the animation state; with overwrite, a new one replaces the old.</summary>
        public void Initialize(bool overwrite)
        {
            if (state == null || overwrite) state = new AnimationState();
        }

        private void Update() => state?.Update(Time.deltaTime * timeScale);

        public static SkeletonAnimation NewSkeletonAnimationGameObject(SkeletonDataAsset skeletonDataAsset)
        {
            var go = new GameObject("New Spine GameObject");
            var animation = go.AddComponent<SkeletonAnimation>();
            animation.skeletonDataAsset = skeletonDataAsset;
            animation.Initialize(true);
            return animation;
        }
    }

    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        public float timeScale = 1f;

        [NonSerialized] AnimationState state;

        public AnimationState AnimationState => state;

        private void Awake() => Initialize(false);

        /// <summary>Builds the animation state; with overwrite, a new one replaces the old.</summary>
        public void Initialize(bool overwrite)
        {
            if (state == null || overwrite) state = new AnimationState();
        }

        private void Update() => state?.Update(Time.deltaTime * timeScale);

        public static SkeletonGraphic NewSkeletonGraphicGameObject(SkeletonDataAsset skeletonDataAsset, Transform parent)
        {
            var go = new GameObject("New Spine GameObject", typeof(RectTransform));
            go.transform.SetParent(parent, false);
            var graphic = go.AddComponent<SkeletonGraphic>();
            graphic.skeletonDataAsset = skeletonDataAsset;
            graphic.Initialize(true);
            return graphic;
        }
    }
}
