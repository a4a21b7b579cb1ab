// Stand-in for Unity's rendering and sound components. Nothing is drawn or heard: a renderer's
// bounds are a box at its object's position, as big as its world scale (a text's grows with its
// longest line and its line count), and a sound plays for its clip's length.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object { }

    public class Texture2D : Texture
    {
        internal byte[] data;
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
        public void SetFloat(string propertyName, float value) => floats[propertyName] = value;
        public float GetFloat(string propertyName) => floats.TryGetValue(propertyName, out float v) ? v : 0;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material ownMaterial;

        public Material material => ownMaterial ?? (ownMaterial = new Material());

        public Bounds bounds
        {
            get
            {
                Vector3 size = transform.lossyScale;
                TextMesh text = GetComponent<TextMesh>();
                if (text)
                {
                    string[] lines = text.text.Split('\n');
                    size.x *= lines.Max(l => l.Length) * 0.5f;
                    size.y *= lines.Length;
                }
                return new Bounds(transform.position, size);
            }
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class AudioClip : Object
    {
        internal float length;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;
        float playedUntil = -1;

        public bool isPlaying => Time.time < playedUntil;
        public void Play() => playedUntil = clip ? Time.time + clip.length : -1;
        public void Stop() => playedUntil = -1;
    }
}
