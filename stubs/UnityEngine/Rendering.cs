// Stand-in for the Unity engine (UnityEngine): rendering, light and audio pieces that only keep their
// values (Material, Renderer, MeshRenderer, LineRenderer, TextMesh, Light, AudioClip, AudioSource,
// Sprite) and ScreenCapture, which writes a blank placeholder PNG.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public class Renderer : Component
    {
        private Material _material;
        private bool _ownsMaterial;

        /// <summary>This renderer's own copy, made from the shared material the first time it is read.</summary>
        public Material material
        {
            get
            {
                if (!_ownsMaterial)
                {
                    _material = _material != null ? new Material(_material) : new Material();
                    _ownsMaterial = true;
                }
                return _material;
            }
            set
            {
                _material = value != null ? new Material(value) : null;
                _ownsMaterial = value != null;
            }
        }

        public Material sharedMaterial
        {
            get { return _material; }
            set
            {
                _material = value;
                _ownsMaterial = false;
            }
        }

        internal override void OnCloned(Component source, Dictionary<Object, Object> map)
        {
            if (_ownsMaterial && _material != null)
            {
                _material = new Material(_material);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = { Vector3.zero, Vector3.forward };

        public void SetPosition(int index, Vector3 position)
        {
            _positions[index] = position;
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public enum LightShadows
    {
        None,
        Hard,
        Soft
    }

    public class Light : Behaviour
    {
        public LightShadows shadows;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        /// <summary>Plays nothing.</summary>
        public void Play()
        {
        }
    }

    /// <summary>A blank placeholder.</summary>
    public class Sprite : Object
    {
    }

    public static class ScreenCapture
    {
        // A 1x1 transparent PNG.
        private static readonly byte[] BlankPng =
        {
            0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
            0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x06, 0x00, 0x00, 0x00, 0x1F, 0x15, 0xC4,
            0x89, 0x00, 0x00, 0x00, 0x0B, 0x49, 0x44, 0x41, 0x54, 0x78, 0x9C, 0x63, 0x60, 0x00, 0x02, 0x00,
            0x00, 0x05, 0x00, 0x01, 0x7A, 0x5E, 0xAB, 0x3F, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E, 0x44,
            0xAE, 0x42, 0x60, 0x82
        };

        /// <summary>Writes a blank image; a relative path goes under Application.persistentDataPath.</summary>
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
            // The fixed image is written at once, unlike Unity, which captures the rendered screen
            // at the end of the frame.
            File.WriteAllBytes(path, BlankPng);
            Console.WriteLine("Screenshot: " + path);
        }
    }
}
