// Stand-in for the Unity engine and its packages (SceneManagement, UI, Video, TextMeshPro,
// Cinemachine): components that hold the data the scripts set and read.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine
{
    // A box of the given size around the object's position, in world units.
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 size = Vector3.one;

        internal bool Overlaps(Collider other)
        {
            Vector3 d = transform.position - other.transform.position;
            Vector3 reach = (size + other.size) / 2;
            return Math.Abs(d.x) <= reach.x && Math.Abs(d.y) <= reach.y && Math.Abs(d.z) <= reach.z;
        }
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    // No gravity and no collision response: a body stays where the scripts put it.
    public class Rigidbody : Component
    {
        public RigidbodyConstraints constraints;
        public Vector3 velocity;
        public bool freezeRotation;
    }

    public enum LightType
    {
        Spot,
        Directional,
        Point
    }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
    }

    public class LineRenderer : Behaviour
    {
        Vector3[] positions = new Vector3[2];

        public float startWidth;
        public float endWidth;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Texture : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static string active;

        // The host's builders, one for each scene name.
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        public static Scene GetActiveScene() => new Scene { name = active };

        // The load happens at the end of the frame.
        public static void LoadScene(string name) => Engine.RequestLoad(name);

        internal static void Build(string name)
        {
            active = name;
            builders[name]();
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color;
    }

    public class RawImage : Behaviour
    {
        public Texture texture;
    }

    public class Button : Behaviour
    {
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
    }

    public class VideoPlayer : Behaviour
    {
        public VideoClip clip;
        public Texture texture = new Texture();
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }
}

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TMP_InputField : Behaviour
    {
        public string text = "";
    }
}

namespace Cinemachine
{
    // The live camera is the enabled one that was enabled last; the engine moves the main camera
    // there.
    public class CinemachineVirtualCamera : Behaviour
    {
    }
}

// Namespaces the scripts import without using anything from them.
namespace Unity.VisualScripting { internal class Imported { } }
namespace UnityEngine.UIElements { internal class Imported { } }
namespace Unity.Profiling.LowLevel.Unsafe { internal class Imported { } }
namespace UnityEngine.Events { internal class Imported { } }
namespace UnityEngine.Playables { internal class Imported { } }
namespace UnityEngine.Rendering { internal class Imported { } }
namespace UnityEngine.Serialization { internal class Imported { } }
