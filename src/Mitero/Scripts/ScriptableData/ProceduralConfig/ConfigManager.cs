/*
 * Static registry of ConfigData objects keyed by name. The first access to ConfigDataDict loads
 * the three known configs from disk. GetConfigData then returns a cached entry, or creates, saves
 * and registers an empty one. The three typed properties cache their entry after the first lookup.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public static class ConfigManager
{
    static List<string> configNames = new List<string>{"AudioConfig", "Dialogue", "UserSaveFile"};
    static Dictionary<string, ConfigData> _configDataDict = null;
    public static Dictionary<string, ConfigData> ConfigDataDict { 
        get {
            if(_configDataDict == null) {
                // The dictionary is assigned before loading because LoadAllLocalJSON reads
                // ConfigDataDict, which would otherwise start this same load again.
                _configDataDict = new Dictionary<string, ConfigData>();
                LoadAllLocalJSON();
            }
            return _configDataDict;
        }
    }

    static ConfigData _audioConfig = null;
    public static ConfigData AudioConfig {
        get {
            if(_audioConfig == null) {
                _audioConfig = GetConfigData("AudioConfig");
            }
            return _audioConfig;
        }
    }

    static ConfigData _dialogueConfig = null;
    public static ConfigData DialogueConfig {
        get {
            if(_dialogueConfig == null) {
                _dialogueConfig = GetConfigData("Dialogue");
            }
            return _dialogueConfig;
        }
    }

    static ConfigData _levelConfig = null;
    public static ConfigData LevelConfig {
        get {
            if(_levelConfig == null) {
                _levelConfig = GetConfigData("UserSaveFile");
            }
            return _levelConfig;
        }
    }

    public static void AddConfigData(string configName)
    {
        GetConfigData(configName);
    }

    public static ConfigData GetConfigData(string configName)
    {
        if (!ConfigDataDict.ContainsKey(configName))
        {
            ConfigData newData = new ConfigData(configName);
            // Writes an empty JSON object file right away, so the name exists on disk for later
            // loads.
            newData.SaveConfig();
            ConfigDataDict.Add(configName, newData);
        }
        return ConfigDataDict[configName];
    }

    private static ConfigData LoadConfigDataFromJSON(string configName)
    {
        ConfigData newConfigData = new ConfigData(configName);
        if (newConfigData.LoadConfig())
        {
            return newConfigData;
        }
        return null;
    }

    public static void LoadAllLocalJSON()
    {
        foreach (string configName in configNames)
        {
            var data = LoadConfigDataFromJSON(configName);
            // Configs that fail to load are skipped; a later GetConfigData for that name then
            // saves an empty config over the file. Dictionary.Add throws if a name is already
            // present.
            if(data != null)
                ConfigDataDict.Add(data.configName, data);
        }
    }
}
