// Stand-in for UnityEngine.Material, MaterialPropertyBlock and Shader (Unity engine, not available here): shader property values kept by property id; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Materials, property blocks and shader globals each store their values in a PropertySheet,
    /// keyed by the ids from PropertyToID, whatever the shader. Reading a value as a different kind
    /// than it was stored as gives the getter's default, so a float read as a texture gives null.
    /// Colors and Vector4s can be read as each other. A Shader here carries only a name.
    /// </summary>
    internal sealed class PropertySheet
    {
        readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();

        public void Set(int id, object value) => m_Values[id] = value;
        public float Float(int id) => m_Values.TryGetValue(id, out object v) && v is float f ? f : 0f;
        public Texture Texture(int id) => m_Values.TryGetValue(id, out object v) ? v as Texture : null;
        public void Clear() => m_Values.Clear();

        public Vector4 Vector(int id, Vector4 fallback)
        {
            m_Values.TryGetValue(id, out object v);
            return v is Vector4 q ? q : v is Color c ? (Vector4)c : fallback;
        }

        public void CopyFrom(PropertySheet other)
        {
            foreach (KeyValuePair<int, object> kv in other.m_Values)
            {
                m_Values[kv.Key] = kv.Value;
            }
        }
    }

    public class Material : Object
    {
        internal readonly PropertySheet properties = new PropertySheet();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            enableInstancing = source.enableInstancing;
            properties.CopyFrom(source.properties);
        }

        protected override Object InstantiateCopy() => new Material(this);

        public Shader shader { get; set; }
        public bool enableInstancing { get; set; }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => properties.Set(nameID, value);
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => properties.Float(nameID);
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => properties.Set(nameID, value);
        // Colors a script never set read as white, the usual shader default.
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => properties.Vector(nameID, Color.white);
        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => properties.Set(nameID, value);
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => properties.Vector(nameID, Vector4.zero);
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => properties.Set(nameID, value);
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => properties.Texture(nameID);
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly PropertySheet properties = new PropertySheet();

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => properties.Set(nameID, value);
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => properties.Float(nameID);
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => properties.Set(nameID, value);
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => properties.Vector(nameID, Vector4.zero);
        public void Clear() => properties.Clear();
        internal void CopyFrom(MaterialPropertyBlock other) => properties.CopyFrom(other.properties);
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly PropertySheet s_Globals = new PropertySheet();

        Shader() { }

        /// <summary>
        /// Unity reports whether the shader can run on the current graphics device; here every
        /// shader claims support.
        /// </summary>
        public bool isSupported => true;

        // Every shader counts as included in the build, so Find never fails.
        public static Shader Find(string name)
        {
            if (!s_Shaders.TryGetValue(name, out Shader shader) || shader == null)
            {
                s_Shaders[name] = shader = new Shader { name = name };
            }
            return shader;
        }

        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name, out int id))
                {
                    s_Ids[name] = id = s_Ids.Count + 1;
                }
                return id;
            }
        }

        public static void SetGlobalFloat(string name, float value) => SetGlobalFloat(PropertyToID(name), value);
        public static void SetGlobalFloat(int nameID, float value) => s_Globals.Set(nameID, value);
        public static float GetGlobalFloat(string name) => GetGlobalFloat(PropertyToID(name));
        public static float GetGlobalFloat(int nameID) => s_Globals.Float(nameID);
        public static void SetGlobalVector(string name, Vector4 value) => SetGlobalVector(PropertyToID(name), value);
        public static void SetGlobalVector(int nameID, Vector4 value) => s_Globals.Set(nameID, value);
        public static Vector4 GetGlobalVector(string name) => GetGlobalVector(PropertyToID(name));
        public static Vector4 GetGlobalVector(int nameID) => s_Globals.Vector(nameID, Vector4.zero);
        public static void SetGlobalTexture(string name, Texture value) => SetGlobalTexture(PropertyToID(name), value);
        public static void SetGlobalTexture(int nameID, Texture value) => s_Globals.Set(nameID, value);
        public static Texture GetGlobalTexture(string name) => GetGlobalTexture(PropertyToID(name));
        public static Texture GetGlobalTexture(int nameID) => s_Globals.Texture(nameID);
    }
}
