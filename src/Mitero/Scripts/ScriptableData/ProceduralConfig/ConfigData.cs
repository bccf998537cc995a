/*
 * Named key-value store persisted as indented JSON in the persistent data folder; each entry is a
 * DataValue holding a type name and a string value. LoadConfig reads the persistent file when it
 * exists. Otherwise it reads the bundled copy from an asset bundle in streaming assets and writes
 * it out locally, so later loads use the local file. During play, writes save at once; outside
 * play they only set dirty for TrySaveConfig.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public class ConfigData
{
    public string configName = "TempConfig";
    public Dictionary<string, DataValue> configDict = new Dictionary<string, DataValue>();
    public static readonly List<System.Type> ConfigTypes = new List<System.Type> { typeof(string), typeof(int), typeof(float), typeof(Vector3),  };
    static string[] _configTypeNames = null;
    /// <summary>
    /// Built once on first use from ConfigTypes. It gives full type names such as System.Int32 and
    /// UnityEngine.Vector3, which match the type strings that Write stores.
    /// </summary>
    public static string[] ConfigTypeNames {
        get {
            if(_configTypeNames == null) {
                int n = ConfigTypes.Count;
                _configTypeNames = new string[n];
                for(int i = 0; i < n; i++) {
                    _configTypeNames[i] = ConfigTypes[i].ToString();
                }
            }
            return _configTypeNames;
        }
    }
    public bool dirty = true;

    public ConfigData() {}

    public ConfigData(string name)
    {
        configName = name;
    }

    public static readonly string StreamFolder = Application.streamingAssetsPath;
    public static readonly string PersistFolder = Application.persistentDataPath;
    /// <summary>
    /// For configName Dialogue, this is Dialogue.json inside the streaming assets folder.
    /// </summary>
    public string StreamPath {
        get {
            string filename = configName + ".json";
            return Path.Combine(StreamFolder, filename);
        }
    }
    public string PersistPath {
        get {
            string filename = configName + ".json";
            return Path.Combine(PersistFolder, filename);
        }
    }

    public void Write<T>(string key, T value) {
        Write(key, value, typeof(T));
    }
    public void Write(string key, object val, System.Type type)
    {
        // The value is stored as its ToString text, so GetVal must be able to parse it back; a
        // null val throws here.
        configDict[key] = new DataValue(type.ToString(), val.ToString());
        dirty = true;
        if(Application.isPlaying) {
            SaveConfig();
        }
    }

    public object Read(string key)
    {
        configDict.TryGetValue(key, out var val);
        if (val != null)
        {
            return val.GetVal();
        }
        return null;
    }

    public DataValue ReadDataValue(string key) {
        // Unlike Read, this throws KeyNotFoundException when the key is missing.
        return configDict[key];
    }

    public T Read<T>(string key)
    {

        DataValue val;
        if(configDict.TryGetValue(key, out val) && val != null)
        {
            return val.GetVal<T>();
        }
        return default;
    }

    public void Remove(string key)
    {
        if (configDict.ContainsKey(key))
        {
            configDict.Remove(key);
        }
        // Marks the config dirty even when the key was absent.
        dirty = true;
    }

    public bool LoadConfig()
    {
        string str = string.Empty;
        bool fromStreamingAssets = false;

        if (!File.Exists(PersistPath))
        {
            // The bundle is loaded once and cached in the static ab, which every ConfigData
            // shares.
            if(ab == null) {
                string abPath = Path.Combine(StreamFolder, "configassetbundle");
                ab = AssetBundle.LoadFromFile(abPath);
            }
            // load from the streaming assets bundle
            str = ab?.LoadAsset<TextAsset>(configName + ".json")?.text;
            fromStreamingAssets = true;
        }
        else
        {
            // deal with local config file
            str = System.IO.File.ReadAllText(PersistPath);
        }

        try
        {
            configDict = JsonConvert.DeserializeObject<Dictionary<string, DataValue>>(str);
            if(fromStreamingAssets) {
                // Copies the bundled config to the persistent path, so the next LoadConfig takes
                // the local-file branch.
                SaveConfig();
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex);
            return false;
        }
        dirty = true;
        return true;
    }

    static AssetBundle ab;
    public void SaveConfig()
    {
        Debug.Log("saving to " + PersistPath);
        System.IO.File.WriteAllText(PersistPath, JsonConvert.SerializeObject(configDict, Formatting.Indented));
        dirty = false;
    }
    public void TrySaveConfig() {
        if(dirty) {
            SaveConfig();
        }
    }
}
