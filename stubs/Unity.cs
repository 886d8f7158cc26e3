// Stand-in for the Unity engine: a plain object model with no rendering, just enough for the
// plug-in's code to run. Engine.Step is the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => o is object && !o.destroyed;

        /// <summary>
        /// The object is released at once, so it tests false straight away; Unity instead waits
        /// until the end of the current frame before it destroys the object.
        /// </summary>
        public static void Destroy(Object o) {
            if (o) o.Release();
        }

        internal virtual void Release() => destroyed = true;

        /// <summary>
        /// Cloned components get no Awake message here, unlike Unity, where instantiating an active
        /// object calls Awake on its behaviours; MemberwiseCopy also shares reference fields
        /// between original and copy.
        /// </summary>
        public static GameObject Instantiate(GameObject original) => original.Clone(original.name + "(Clone)", true);

        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.scene.SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public sealed class GameObject : Object {
        // Objects made with new or Instantiate live in the scene; prefabs and loaded assets don't.
        internal static readonly List<GameObject> scene = new();
        internal readonly List<Component> components = new();
        public Transform transform { get; }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene) {
            this.name = name;
            transform = AddComponent<Transform>();
            if (inScene) scene.Add(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type) {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            Engine.Send(component, "Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => components.OfType<T>().Concat(
            transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).Where(c => c != null)).FirstOrDefault();

        internal GameObject Clone(string name, bool inScene) {
            var copy = new GameObject(name, inScene);
            copy.transform.localScale = transform.localScale;
            foreach (var component in components.Where(c => c != transform)) {
                var clone = (Component)component.MemberwiseCopy();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (var child in transform.children) child.gameObject.Clone(child.name, inScene).transform.SetParent(copy.transform);
            return copy;
        }

        internal override void Release() {
            base.Release();
            scene.Remove(this);
            foreach (var component in components.ToList()) component.Release();
            foreach (var child in transform.children) child.gameObject.Release();
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal object MemberwiseCopy() => MemberwiseClone();

        internal override void Release() {
            base.Release();
            gameObject.components.Remove(this);
        }
    }

    public class MonoBehaviour : Component {
        internal bool started;
    }

    /// <summary>Enumerating a Transform gives its direct children, as in Unity.</summary>
    public class Transform : Component, IEnumerable {
        internal readonly List<Transform> children = new();
        public Vector3 localScale = Vector3.one;
        public Vector3 position;

        /// <summary>
        /// The transform is added to the new parent's children but stays in any old parent's list,
        /// unlike Unity, which moves it. The parent argument is not checked for null.
        /// </summary>
        public void SetParent(Transform parent) => parent.children.Add(this);

        public Transform Find(string path) =>
            path.Split('/').Aggregate(this, (t, name) => t?.children.FirstOrDefault(c => c.name == name));

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public static class Time {
        public static float fixedDeltaTime = 0.02f;
    }

    /// <summary>The player loop: each fixed step starts new behaviours, then runs FixedUpdate and LateUpdate.</summary>
    public static class Engine {
        public static void Step(float seconds) {
            for (int step = 0; step < Math.Max(1, (int)Math.Round(seconds / Time.fixedDeltaTime)); step++) {
                var behaviours = GameObject.scene.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
                foreach (var b in behaviours.Where(b => !b.started)) {
                    b.started = true;
                    Send(b, "Start");
                }
                foreach (var message in new[] { "FixedUpdate", "LateUpdate" })
                    foreach (var b in behaviours.Where(b => b)) Send(b, message);
            }
        }

        internal static void Send(Component component, string message) =>
            component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(component, null);
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new(1, 1, 1);
        public static Vector3 operator *(Vector3 v, float f) => new(v.x * f, v.y * f, v.z * f);
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Color {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new(1, 1, 1);
    }

    public class Material : Object {
        readonly Dictionary<string, object> properties;
        public Material() => properties = new();
        public Material(Material source) => properties = new(source.properties);
        public void SetFloat(string name, float value) => properties[name] = value;
        public void SetColor(string name, Color value) => properties[name] = value;
        public void SetTexture(string name, Texture value) => properties[name] = value;
    }

    public class Texture : Object { }
    public class Sprite : Object { }

    public class Light : Component {
        public Color color;
    }

    public class ParticleSystem : Component {
        bool looping = true;
        public MainModule main => new(this);

        public struct MainModule {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) => this.system = system;
            public bool loop { get => system.looping; set => system.looping = value; }
        }
    }

    public class ParticleSystemRenderer : Component {
        public Material sharedMaterial;
    }

    /// <summary>
    /// The stand-in's bundle format is text: one asset name a line. Each asset loads as a blank
    /// placeholder of the type asked for, the same object every time.
    /// </summary>
    public class AssetBundle : Object {
        readonly Dictionary<string, Object> assets = new();

        public static AssetBundle LoadFromStream(Stream stream) {
            var bundle = new AssetBundle();
            using var reader = new StreamReader(stream);
            for (string line; (line = reader.ReadLine()) != null;)
                if (line.Trim().Length > 0) bundle.assets[line.Trim()] = null;
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object, new() {
            if (!assets.TryGetValue(name, out var asset)) return null;
            return (T)(assets[name] = asset ?? new T { name = name });
        }
    }
}

namespace UnityEngine.AddressableAssets {
    public static class Addressables {
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object => new(RoR2.GameAssets.Load<T>((string)key));
    }

    public readonly struct AsyncOperationHandle<T> {
        readonly T result;
        internal AsyncOperationHandle(T result) => this.result = result;
        public T WaitForCompletion() => result;
    }
}

namespace UnityEngine.Networking {
    public struct NetworkInstanceId {
        public uint Value;
        public NetworkInstanceId(uint value) => Value = value;
    }

    public class NetworkIdentity : MonoBehaviour {
        static uint lastId;
        /// <summary>
        /// Every identity gets a nonzero id as soon as it is created, unlike UNet, where netId
        /// stays zero until the object is spawned on the network.
        /// </summary>
        public NetworkInstanceId netId { get; } = new(++lastId);
    }

    public class NetworkBehaviour : MonoBehaviour {
        public NetworkInstanceId netId => GetComponent<NetworkIdentity>().netId;
    }

    public class NetworkWriter {
        readonly MemoryStream stream = new();
        readonly BinaryWriter writer;
        public NetworkWriter() => writer = new BinaryWriter(stream);
        public void Write(NetworkInstanceId value) => writer.Write(value.Value);
        public void Write(bool value) => writer.Write(value);
        public byte[] ToArray() => stream.ToArray();
    }

    public class NetworkReader {
        readonly BinaryReader reader;
        public NetworkReader(byte[] buffer) => reader = new BinaryReader(new MemoryStream(buffer));
        public NetworkInstanceId ReadNetworkId() => new(reader.ReadUInt32());
        public bool ReadBoolean() => reader.ReadBoolean();
    }
}
