/*
 * Exposes a .NET object or type to Lua through reflection. Bind wraps an object, or a type found
 * by name, in a Reflection instance and pushes it. Get and Set are Lua callbacks that read that
 * wrapper from the "_this" field of the table passed as argument 1. Get pushes a field value
 * directly, but returns methods and properties as closures that carry the MemberInfo and the
 * target object as upvalues. InvokeMethod and InvokePropertyMethod convert stack arguments to
 * parameter types through Utility, invoke the member and push any result.
 */
using UnityEngine;
using NLua;
using NLuaBinder;
using System;
using System.Reflection;

namespace NLuaHelper.CSharp {
[Class("CSharp.Reflection")]
public class Reflection {

/// <summary>
/// Null when the wrapper was built from a Type; reflection calls then receive a null target, as
/// used for static members.
/// </summary>
private object object_;
private Type type_;

public Reflection(object obj) {
  object_ = obj;
  // The runtime type is used, so members of the actual derived type are found, not only those of a
  // declared base type.
  type_ = object_.GetType();
}

public Reflection(Type type) {
  object_ = null;
  type_ = type;
}

public static int Get(ILuaState lua) {
  // A table at index 1 means the call came through the bound table, whose "_this" field holds the
  // Reflection wrapper.
  if (!lua.IsTable(1)) {
    return lua.L_Error("Get() is not static.");
  }
  lua.GetField(1, "_this");
  var this_ = lua.ToObject(-1) as Reflection;
  lua.Pop(1);
  var key = lua.ToString(2);
  // Clearing the stack before pushing leaves the single result at index 1, which the final return
  // of 1 hands back.
  lua.SetTop(0);
  // GetMember can return several entries, for example overloads of one method; only the first is
  // used.
  var members = this_.type_.GetMember(key);
  if (members.Length > 0) {
    var info = members[0];
    switch (info.MemberType) {
      case MemberTypes.Field:
        var field_info = info as FieldInfo;
        if (field_info != null) {
          Utility.PushObject(lua, field_info.GetValue(this_.object_),
              field_info.FieldType);
        } else {
          lua.PushNil();
        }
        break;
      case MemberTypes.Method:
        var method_info = info as MethodInfo;
        if (method_info != null) {
          // The MethodInfo and the target become upvalues 1 and 2 of the closure, and InvokeMethod
          // reads them back when Lua calls it.
          lua.PushLightUserData(method_info);
          lua.PushLightUserData(this_.object_);
          lua.PushCSharpClosure(InvokeMethod, 2);
        } else {
          lua.PushNil();
        }
        break;
      case MemberTypes.Property:
        var property_info = info as PropertyInfo;
        if (property_info != null) {
          lua.PushLightUserData(property_info);
          lua.PushLightUserData(this_.object_);
          // When a property has both accessors, the argument count the closure receives decides
          // whether it reads or writes (see InvokePropertyMethod).
          lua.PushCSharpClosure(InvokePropertyMethod, 2);
        } else {
          lua.PushNil();
        }
        break;
      default:
        lua.PushNil();
        break;
    }
  } else {
    lua.PushNil();
  }
  return 1;
}

public static int Set(ILuaState lua) {
  if (!lua.IsTable(1)) {
    return lua.L_Error("Set() is not static.");
  }
  lua.GetField(1, "_this");
  var this_ = lua.ToObject(-1) as Reflection;
  lua.Pop(1);
  var key = lua.ToString(2);
  // Only public fields can be set here; a key that names no field, such as a property, leaves
  // everything unchanged.
  var field_info = this_.type_.GetField(key);
  if (field_info != null) {
    // The value at index 3 is converted to the field's type before it is assigned.
    field_info.SetValue(this_.object_, Utility.ToParameter(lua, 3, field_info.FieldType));
  }
  lua.SetTop(0);
  return 0;
}

private static int InvokeMethod(ILuaState lua) {
  var method_info = lua.ToObject(lua.UpvalueIndex(1)) as
    MethodInfo;
  object instance = null;
  // Static methods ignore upvalue 2, so a wrapper built from a Type can still call them.
  if (!method_info.IsStatic) {
    instance = lua.ToObject(lua.UpvalueIndex(2));
  }
  var parameter_infos = method_info.GetParameters();
  var args = new object[parameter_infos.Length];
  for (var i = 0; i < parameter_infos.Length; ++i) {
    // Lua arguments map to parameters by position, and arguments beyond the parameter count are
    // never read.
    args[i] = Utility.ToParameter(lua, 1 + i, parameter_infos[i].ParameterType);
  }
  // The stack is emptied before Invoke, so the pushed return value is the only result.
  lua.SetTop(0);
  var result = method_info.Invoke(instance, args);
  var return_type = method_info.ReturnType;
  if (return_type != typeof(void)) {
    Utility.PushObject(lua, result, return_type);
    return 1;
  } else {
    return 0;
  }
}

private static int InvokePropertyMethod(ILuaState lua) {
  var property_info = lua.ToObject(lua.UpvalueIndex(1)) as
    PropertyInfo;
  var is_static = false;
  // Whether the property is static is taken from the getter if there is one, otherwise from the
  // setter.
  if (property_info.CanRead) {
    is_static = property_info.GetGetMethod().IsStatic;
  } else {
    is_static = property_info.GetSetMethod().IsStatic;
  }
  var return_count = 0;
  if (property_info.CanRead && property_info.CanWrite) {
    // Example: an instance property with both accessors called with one argument (1 < 2) is read;
    // called with two arguments, argument 2 is written.
    if (lua.GetTop() < (is_static ? 1 : 2)) {
      return_count = InvokeGetMethod(lua, property_info);
    } else {
      return_count = InvokeSetMethod(lua, property_info);
    }
  } else if (property_info.CanRead) {
    return_count = InvokeGetMethod(lua, property_info);
  } else {
    return_count = InvokeSetMethod(lua, property_info);
  }
  return return_count;
}

private static int InvokeGetMethod(ILuaState lua, PropertyInfo property) {
  var method_info = property.GetGetMethod();
  object instance = null;
  if (!method_info.IsStatic) {
    instance = lua.ToObject(lua.UpvalueIndex(2));
  }
  lua.SetTop(0);
  var result = method_info.Invoke(instance, new object[] {});
  Utility.PushObject(lua, result, method_info.ReturnType);
  return 1;
}

private static int InvokeSetMethod(ILuaState lua, PropertyInfo property) {
  var method_info = property.GetSetMethod();
  object instance = null;
  if (!method_info.IsStatic) {
    instance = lua.ToObject(lua.UpvalueIndex(2));
  }
  var arg1 = Utility.ToParameter(lua, method_info.IsStatic ? 1 : 2,
      method_info.GetParameters()[0].ParameterType);
  method_info.Invoke(instance, new object[] { arg1 });
  // After a non-static set, SetTop(1) keeps argument 1 as the single return value; a static set
  // returns nothing.
  var return_count = method_info.IsStatic ? 0 : 1;
  lua.SetTop(return_count);
  return return_count;
}

public static int Bind(ILuaState lua) {
  Reflection reflection = null;
  // With no argument or nil, a null reference is passed to PushInstance.
  if (!lua.IsNoneOrNil(1)) {
    if (lua.IsString(1)) {
      // A string is resolved with Type.GetType; if no type is found, reflection stays null.
      var type = Type.GetType(lua.ToString(1));
      if (type != null) {
        reflection = new Reflection(type);
      }
    } else {
      reflection = new Reflection(lua.ToObject(1));
    }
  }
  lua.SetTop(0);
  Utility.PushInstance(lua, typeof(Reflection), reflection);
  return 1;
}

public static Reflection BindComponent(NLuaHelper.UnityClasses.GameObject obj,
    string name) {
  var type = Type.GetType(name);
  // GetComponent returns null when the game object has no component of that type, and this method
  // then returns null.
  var component = obj.GetInstance().GetComponent(type);
  if (component != null) {
    return new Reflection(component);
  } else {
    return null;
  }
}

}

}
