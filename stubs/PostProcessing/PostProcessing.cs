// Stand-in for the post-processing stack (UnityEngine.Rendering.PostProcessing): layer, volume and a
// profile of effect settings with their intensities. Nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// Has no members here, while the real layer renders the volume's effects on the camera.
    /// </summary>
    public sealed class PostProcessLayer : MonoBehaviour { }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile;
    }

    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            foreach (var s in settings)
            {
                if (s is T t)
                {
                    outSetting = t;
                    return true;
                }
            }
            outSetting = null;
            return false;
        }
    }

    public class PostProcessEffectSettings : ScriptableObject { }

    public class ParameterOverride<T>
    {
        public T value;
    }

    public sealed class FloatParameter : ParameterOverride<float> { }

    public sealed class Bloom : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter();
    }

    public sealed class ChromaticAberration : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter();
    }
}
