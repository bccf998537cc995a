/*
 * One typed entry of a ConfigData: the type's full name and the value as text, converted back on
 * read with Convert.ChangeType.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using OrthoIso;

[JsonObject]
public class DataValue
{
    public string type;
    public string value;

    public DataValue()
    {
        type = typeof(string).ToString();
        value = "";
    }

    [JsonConstructor]
    public DataValue(string _type, string _value)
    {
        type = _type;
        value = _value;
    }

    public DataValue(string _type, object _value)
    {
        type = _type;
        value = _value.ToString();
    }

    public T GetVal<T>()
    {
        return (T)GetVal();
    }

    public object GetVal()
    {
        System.Type  valType = GetValType();
        try {
            return System.Convert.ChangeType(value, valType);
        }
        catch {
            // ChangeType cannot turn a string into a Vector3, so that type falls through to string
            // parsing. Any other failed conversion, including an unknown type name, yields null.
            if(valType == typeof(Vector3)) {
                return Utility.GetVec3ByString(value);
            }
            return null;
        }
    }

    public System.Type GetValType()
    {
        // Type.GetType needs the assembly name for Unity types; for example, UnityEngine.Vector3
        // becomes "UnityEngine.Vector3, UnityEngine".
        if (type.StartsWith("UnityEngine"))
        {
            return System.Type.GetType(type + ", UnityEngine");
        }
        return System.Type.GetType(type);
    }
}
