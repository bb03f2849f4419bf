// Stand-in for Unity's Post Processing package (not its code): a volume's profile and its settings,
// kept as values; nothing is rendered.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering.PostProcessing
{
    public class ParameterOverride<T>
    {
        public T value;
        public ParameterOverride(T value) { this.value = value; }
    }
    public class BoolParameter : ParameterOverride<bool> { public BoolParameter(bool v) : base(v) { } }
    public class FloatParameter : ParameterOverride<float> { public FloatParameter(float v) : base(v) { } }

    public class PostProcessEffectSettings : Object
    {
        public BoolParameter enabled = new BoolParameter(true);
        public virtual string Describe() => GetType().Name + (enabled.value ? " on" : " off");
    }
    public class DepthOfField : PostProcessEffectSettings { }
    public class ChromaticAberration : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter(0f);
        public override string Describe() => base.Describe() + $" intensity={intensity.value:0.###}";
    }
    public class Vignette : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter(0f);
        public override string Describe() => base.Describe() + $" intensity={intensity.value:0.###}";
    }
    public class Bloom : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter(0f);
        public FloatParameter threshold = new FloatParameter(1f);
        public override string Describe() => base.Describe() + $" intensity={intensity.value:0.###} threshold={threshold.value:0.###}";
    }

    public class PostProcessProfile : Object
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();
        /// <summary>
        /// Adds a second instance of a type the profile already holds, so TryGetSettings finds only
        /// the first; Post Processing's AddSettings throws when that type is already in the
        /// profile.
        /// </summary>
        public T AddSettings<T>() where T : PostProcessEffectSettings, new()
        {
            var s = new T();
            settings.Add(s);
            return s;
        }
        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            outSetting = settings.OfType<T>().FirstOrDefault();
            return outSetting != null;
        }
    }

    public class PostProcessVolume : Behaviour
    {
        public PostProcessProfile profile = new PostProcessProfile();
        public override string Describe() => string.Join("; ", profile.settings.Select(s => s.Describe()));
    }
}
