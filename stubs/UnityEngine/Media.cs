// Stand-in for the Unity engine: the animator remembers its state and parameters (clips and their
// events are the host's); sound, particles and sprites are blank placeholders. PlayerPrefs keep
// the saves in one plain file beside the build output, read when first used and written by Save().
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        string state = "";
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>
        /// The new state shows in GetCurrentAnimatorStateInfo at once, and IsName matches only the
        /// exact string given to Play, unlike Unity, where the change shows after the animator's
        /// next update and IsName also accepts the layer-qualified name.
        /// </summary>
        public void Play(string stateName) => state = stateName;
        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var value) ? value : 0;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        internal AnimatorStateInfo(string state) { this.state = state; }
        public bool IsName(string name) => state == name;
    }

    public class AudioClip : Object { }

    public class Sprite : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip lastPlayed { get; private set; }

        public void PlayOneShot(AudioClip clip) => lastPlayed = clip;
    }

    public class ParticleSystem : Component
    {
        public MainModule main = new MainModule();

        [Serializable]
        public class MainModule
        {
            public float duration = 1;
        }
    }

    public static class PlayerPrefs
    {
        static readonly string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static readonly Dictionary<string, int> ints = Load();

        public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out var value) ? value : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
        public static void DeleteAll() => ints.Clear();
        public static void Save() => File.WriteAllLines(path, ints.Select(e => e.Key + "=" + e.Value));

        static Dictionary<string, int> Load()
        {
            var saved = new Dictionary<string, int>();
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int split = line.LastIndexOf('=');
                    saved[line.Substring(0, split)] = int.Parse(line.Substring(split + 1));
                }
            }
            return saved;
        }

        /// <summary>
        /// For the host: the saved values.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, int>> Entries => ints;
    }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>
        /// An axis never set reads 0, unlike Unity, which throws for an axis not defined in the
        /// input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0;

        /// <summary>
        /// For the host: the joystick.
        /// </summary>
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
    }

    public class Button : Selectable { }

    public class Slider : Selectable
    {
        public float value;
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color disabledColor;

        public static ColorBlock defaultColorBlock => new ColorBlock { disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) };
    }
}
