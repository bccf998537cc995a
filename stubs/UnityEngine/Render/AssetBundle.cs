// Stand-in for UnityEngine.AssetBundle and TextAsset (Unity engine, not available here): a bundle is a folder of files named after their assets.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public byte[] bytes => (byte[])m_Bytes.Clone();

        public string text
        {
            get
            {
                using var reader = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true);
                return reader.ReadToEnd();
            }
        }
    }

    public class AssetBundle : Object
    {
        string m_Folder;

        AssetBundle() { }

        // Unity returns null (with an error) when the bundle file is missing.
        public static AssetBundle LoadFromFile(string path)
        {
            if (!Directory.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return new AssetBundle { m_Folder = path, name = Path.GetFileName(path) };
        }

        // Assets are matched by file name, with or without extension, or by path inside the bundle, ignoring case.
        public T LoadAsset<T>(string name) where T : Object
        {
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                return null;
            }
            foreach (string file in Directory.EnumerateFiles(m_Folder, "*", SearchOption.AllDirectories))
            {
                string rel = Path.GetRelativePath(m_Folder, file).Replace('\\', '/');
                if (Same(rel, name) || Same(Path.GetFileName(file), name) || Same(Path.GetFileNameWithoutExtension(file), name))
                {
                    return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) } as T;
                }
            }
            return null;
        }

        static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }
}
