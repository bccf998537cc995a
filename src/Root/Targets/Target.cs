/*
 * Serializable reference to a Unity object that forwards Activate and Deactivate through ITarget,
 * or calls a public parameterless method by name through reflection. Method lookups are cached per
 * (type, name) in a static dictionary shared by every Target. A static constructor fills the list
 * of allowed target types, and the name list is built from it on first read.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using System;

[Serializable]
public struct Target
{
    public UnityEngine.Object obj;
    public Type type;

    static Dictionary<Tuple<Type, string>, System.Reflection.MethodInfo> methodDict = new Dictionary<Tuple<Type, string>, System.Reflection.MethodInfo>();

    public static List<Type> TargetTypeList;
    static List<string> _targetTypeNameList;

    public void Activate()
    {
        // A non-null obj must implement ITarget, because the as-cast below gives null otherwise
        // and the call throws.
        if (obj == null) { return; }
        (obj as ITarget).Activate();
    }

    public void Deactivate()
    {
        if (obj == null) { return; }
        (obj as ITarget).Deactivate();
    }


    public void CallMethod(string func)
    {
        if (obj == null) { return; }
        if(type == null)
        {
            // The runtime type is resolved once and stored in this field.
            type = obj.GetType();
        }
        System.Reflection.MethodInfo method;
        var mapper = new Tuple<Type, string>(type, func);
        if(!methodDict.TryGetValue(mapper, out method))
        {
            // A null result is cached too, so a name with no public method is looked up only once
            // and then skipped silently.
            methodDict[mapper] = method = type.GetMethod(func);
        }
        if(method != null)
        {
            // Passes no arguments, so the target method must take none.
            method.Invoke(obj, null);
        }
    }

    static Target()
    {
        var targetTypeList = new List<Type>();
        targetTypeList.Add(typeof(Appear));
        targetTypeList.Add(typeof(Mover));
        targetTypeList.Add(typeof(Rotator));
        targetTypeList.Add(typeof(Crumble));
        targetTypeList.Add(typeof(Magnet));

        TargetTypeList = targetTypeList;
    }

    public static List<string> TargetTypeNameList
    {
        get
        {
            // Built once on first access, so later changes to TargetTypeList do not show up here.
            if(_targetTypeNameList == null)
            {
                
                int count = TargetTypeList.Count;
                _targetTypeNameList = new List<string>();
                for(int i = 0; i < count; ++i)
                {
                    // Type.ToString gives the full type name, including any namespace.
                    _targetTypeNameList.Add(TargetTypeList[i].ToString());
                }
            }
            return _targetTypeNameList;
        }
    }
}
