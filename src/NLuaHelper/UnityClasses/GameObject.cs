/*
 * Wraps a Unity GameObject and its Transform so Lua scripts can drive them. Properties and plain
 * methods forward straight to the held instance or its cached Transform. The static methods that
 * take an ILuaState and return an int are Lua-callable functions: each reads self from stack slot
 * 1, checks the remaining arguments by Lua type, clears the stack with SetTop(0), pushes any
 * result and returns how many results it pushed. GetComponent and AddComponent turn a bound Lua
 * table into a .NET type name through the BindTable map, and vector arguments and results pass
 * through the Convert.Vector3 helpers.
 */
using UnityEngine;
using NLua;

namespace NLuaHelper.UnityClasses {

[NLuaBinder.Class("UnityClasses.GameObject")]
public class GameObject {
/////////////////////////////////////////////////////////////
//  実体参照
/////////////////////////////////////////////////////////////
  private UnityEngine.GameObject instance_;
  /// <summary>
  /// Cached once in the constructor, so every transform call reuses this reference instead of
  /// reading instance_.transform again.
  /// </summary>
  private UnityEngine.Transform transform_;

  public GameObject(UnityEngine.GameObject instance) {
    this.instance_ = instance;
    // The instance is dereferenced here, so passing null throws at construction rather than on
    // first use.
    this.transform_ = this.instance_.transform;
  }

  /// <summary>
  /// ゲームオブジェクト名
  /// </summary>
  public string name {
    set { this.instance_.name = value; }
    get { return this.instance_.name; }
  }

/////////////////////////////////////////////////////////////
  /// <summary>
  /// ゲームオブジェクト有効化設定
  /// </summary>
  /// <param name="active">true:有効化 false無効化</param>
  public void SetActive(bool active) {
    this.instance_.SetActive(active);
  }

/////////////////////////////////////////////////////////////
  /// <summary>
  /// ゲームオブジェクト破棄
  /// </summary>
  public void Destroy() {
    // Unity defers Object.Destroy to the end of the current frame, and this wrapper keeps its
    // reference to the instance afterwards.
    UnityEngine.Object.Destroy(this.instance_);
  }

/////////////////////////////////////////////////////////////
  /// <summary>
  /// Componentを取得する
  /// </summary>
  /// <param name="component_type">引数で指定したオブジェクトはComponentの継承である必要がある。
  ///                              Unity.Bind("Class名", テーブル)でBindしたLuaTable型を指定する。</param>
  public static int GetComponent(NLua.ILuaState lua) {
    // Stack slot 1 must hold a GameObject wrapper; a null cast means the function was called
    // without an instance, for example with a dot instead of a colon in Lua.
    GameObject parent = Utility.GetInstance(lua, 1) as GameObject;
    if (parent == null) {
      return lua.L_Error("GetComponent() is not static.");
    }
    // The argument is captured before the stack is rearranged, because GetTypeNameFromBindTable
    // compares against this object, not a stack slot.
    object table = lua.ToObject(2);
    // Trims any extra arguments and then drops self, leaving the bound table alone at slot 1 for
    // the metatable step.
    lua.SetTop(2);
    lua.Remove(1);

    UnityEngine.Component component = null;
    string type_name = GetTypeNameFromBindTable(lua, table);
    if (type_name != null) {
      // An unresolvable name makes Type.GetType return null, which leaves component null and falls
      // through to returning nil.
      System.Type type = System.Type.GetType(type_name);
      if (type != null) {
        component = parent.instance_.GetComponent(type);
      }
    }

    if (component != null) {
      // Slot 1 is the bound table kept from the argument list; once the instance is pushed,
      // removing slot 1 leaves the new value as the only stack entry to return.
      Utility.PushInstanceMetaTableFromStack(lua, 1, component);
      lua.Remove(1);
    } else {

      // Everything is cleared before pushing nil, so the caller does not depend on what the
      // BindTable scan left on the stack.
      lua.SetTop(0);
      lua.PushNil();
    }

    return 1;
  }

/////////////////////////////////////////////////////////////
  /// <summary>
  /// Componentを設定する
  /// </summary>
  /// <param name="component_type">引数で指定したオブジェクトはComponentの継承である必要がある。
  ///                              Unity.Bind("Class名", テーブル)でBindしたLuaTable型を指定する。</param>
  /// <returns>Componentが付与できた場合、付与されたComponentが返ります。
  ///          失敗時はnilが返ります。</returns>
  public static int AddComponent(NLua.ILuaState lua) {
    GameObject parent = Utility.GetInstance(lua, 1) as GameObject;
    if (parent == null) {
      return lua.L_Error("AddComponent() is not static.");
    }
    // Same stack handling as GetComponent; only the Unity call differs, adding a new component
    // instead of finding an existing one.
    object table = lua.ToObject(2);
    lua.SetTop(2);
    lua.Remove(1);

    UnityEngine.Component component = null;
    string type_name = GetTypeNameFromBindTable(lua, table);
    if (type_name != null) {
      System.Type type = System.Type.GetType(type_name);
      if (type != null) {
        component = parent.instance_.AddComponent(type);
      }
    }

    if (component != null) {
      Utility.PushInstanceMetaTableFromStack(lua, 1, component);
      lua.Remove(1);
    } else {
      lua.SetTop(0);
      lua.PushNil();
    }

    return 1;
  }

/////////////////////////////////////////////////////////////
  /// <summary>
  /// マップに登録された型名を取り出す
  /// </summary>
  private static string GetTypeNameFromBindTable(NLua.ILuaState lua, object table) {
    string ret = null;
    if (table != null) {
      // BindTable holds a type name as each key and the bound Lua table as its value, so the scan
      // looks for the matching value and reads its key.
      lua.GetField(-1001000, "BindTable");
      // A nil key starts the Next traversal; each step pushes a key and a value above the table at
      // -2.
      lua.PushNil();
      while (lua.Next(-2)) {
        // Equality here is C# reference equality on the objects ToObject hands back, one per Lua
        // table.
        if (lua.ToObject(-1) == (object)table) {
          // Popping the value leaves the key on top, which is the type name when it is a string; a
          // non-string key leaves ret null.
          lua.Pop(1);
          if (lua.IsString(-1)) {
            ret = lua.ToString(-1);
          }
          break;
        }
        lua.Pop(1);
      }
      // In the matched case this removes the key and BindTable, leaving the caller's stack as it
      // was before the call.
      lua.Pop(2);
    }
    return ret;
  }
/////////////////////////////////////////////////////////////
  /// <summary>
  /// コンストラクタ。
  /// GameObject.New(名前);
  /// </summary>
  /// <param name="name">生成するゲームオブジェクトの名前</param>
  /// <returns>生成したインスタンス</returns>
  public static int New(NLua.ILuaState lua) {
    string name = null;
    // With no argument, or an argument that is neither a string nor a number, name stays null and
    // Unity's default name is used.
    if (lua.GetTop() > 0) { // 引数があるか？
      name = lua.ToString(1);
    }
    // Clears the arguments so the pushed instance is the single returned value.
    lua.SetTop(0);
    UnityEngine.GameObject instance = null;
    if (string.IsNullOrEmpty(name)) {
      instance = new UnityEngine.GameObject();
    } else {
      instance = new UnityEngine.GameObject(name);
    }

    Utility.PushInstance(lua, typeof(GameObject), new GameObject(instance));
    return 1;
  }

/////////////////////////////////////////////////////////////
  /// <summary>
  /// ゲームオブジェクトの検索
  /// </summary>
  /// <param name="node">GameObject型のインスタンスが指定された場合、
  ///                    その子ノードからnameを検索する</param>
  /// <param name="name">対象のゲームオブジェクト名。
  ///                    第一引数が文字列の時はシーン全体から探す。</param>
  /// <returns>探すことが出来たGameObject型のインスタンス。失敗時はnil。</returns>
  public static int Find(NLua.ILuaState lua) {
    UnityEngine.GameObject instance = null;
    // Two call forms: Find(node, name) searches below node through Transform.Find, while
    // Find(name) searches the whole scene with GameObject.Find.
    if (lua.IsTable(1)) {
      GameObject game_object = Utility.GetInstance(lua, 1) as GameObject;
      // A table that is not a GameObject wrapper, or a missing string name, leaves instance null
      // and the function returns nil.
      if (game_object != null && lua.IsString(2)) {
        string name = lua.ToString(2);
        UnityEngine.Transform find = game_object.transform_.Find(name);
        if (find != null) {
          instance = find.gameObject;
        }
      }
    } else if (lua.IsString(1)) {
      string name = lua.ToString(1);
      instance = UnityEngine.GameObject.Find(name);
    }
    lua.SetTop(0);
    if (instance != null) {
      // Each successful call builds a new wrapper, so two Find calls for the same object return
      // different Lua values.
      Utility.PushInstance(lua, typeof(GameObject), new GameObject(instance));
    } else {
      lua.PushNil();
    }
    return 1;
  }

    /// <summary>
    /// @brief 子要素の数を返す
    /// @return 可読出し
    /// </summary>
  public int childCount {
    get { return this.transform_.childCount; }
  }

  /// <summary>
  /// @brief Eulerを度数法で返す。
  /// </summary>
  public UnityEngine.Vector3 eulerAngles {
    set { transform_.eulerAngles = value; }
    get { return transform_.eulerAngles; }
  }

  /// <summary>
  /// @brief 親Transformの合成ローカルEulerを度数法で返す。
  /// </summary>
  public UnityEngine.Vector3 localEulerAngles {
    set { transform_.localEulerAngles = value; }
    get { return transform_.localEulerAngles; }
  }

  /// <summary>
  /// @brief 親Transformの合成座標を返す
  /// @note 返す座標は親の座標に対して相対
  ///       親が無ければ、ワールド座標
  /// </summary>
  /// @return 取得座標
  public UnityEngine.Vector3 localPosition {
    set { transform_.localPosition = value; }
    get { return  transform_.localPosition; }
  }

  /// <summary>
  /// @brief 親Transformの合成姿勢を返す
  /// </summary>
  /// @return 取得姿勢
  public UnityEngine.Quaternion localRotation {
    set { transform_.localRotation = value; }
    get { return  transform_.localRotation; }
  }

  /// <summary>
  /// @brief 親Transformの合成スケールを返す
  /// </summary>
  /// @return 取得スケール
  public UnityEngine.Vector3 localScale {
    set { transform_.localScale = value; }
    get { return transform_.localScale; }
  }

  /// <summary>
  /// @brief グローバルスケールを返す
  /// </summary>
  /// @return スケール
  public UnityEngine.Vector3 lossyScale {
    get { return transform_.lossyScale; }
  }

  /// <summary>
  /// @brief 親Transformを返す
  /// </summary>
  public GameObject parent {
    // Assigning nil detaches the object from its parent; any other value reparents it under that
    // wrapper's Transform.
    set { this.transform_.parent = ((null == value) ? null : value.transform_); }
    get {
      // The getter builds a fresh wrapper on every read, or returns null when the object has no
      // parent.
      return ((null != this.transform_.parent) ?
              new GameObject(this.transform_.parent.gameObject) : null);
    }
  }

  /////////////////////////////////////////////////////////////
  /// <summary>
  /// @brief ワールド座標に対しての座標
  /// </summary>
  /// @return 取得座標
  public UnityEngine.Vector3 position {
    set { transform_.position = value; }
    get { return  transform_.position; }
  }

  /////////////////////////////////////////////////////////////
  /// <summary>
  /// @brief ワールド座標に対しての回転
  /// </summary>
  /// @return Unityの姿勢の型のインスタンス
  public UnityEngine.Quaternion rotation {
    set { transform_.rotation = value; }
    get { return  transform_.rotation; }
  }

/////////////////////////////////////////////////////////////
  /// <summary>
  /// 子ノードを配列で取り出す
  /// </summary>
  public GameObject[] GetChildren() {
    System.Collections.Generic.List<GameObject> children = new System.Collections.Generic.List<GameObject>();
    // Enumerating a Transform yields only its direct children, in sibling order, so grandchildren
    // are not included.
    foreach (UnityEngine.Transform child in transform_) {
      children.Add(new GameObject(child.gameObject));
    }
    return children.ToArray();
  }

  /////////////////////////////////////////////////////////////
  /// <summary>
  /// @brief オブジェクトの方向を変える
  /// @param target 注視対象。GameObject型のインスタンス、もしくはVector3型のインスタンス。
  /// </summary>
  public static int LookAt(NLua.ILuaState lua) {
    GameObject self = Utility.GetInstance(lua, 1) as GameObject;
    if (self == null) {
      return lua.L_Error("LookAt() is not static.");
    }
    UnityEngine.Vector3 world_up = UnityEngine.Vector3.up;
    // The optional third argument overrides the up vector; without it Vector3.up is used.
    if (lua.IsTable(3)) {
      world_up = NLuaHelper.UnityClasses.Convert.Vector3.Get(lua, 3);
    }
    // A GameObject target makes the object face that object's Transform; otherwise slot 2 is read
    // as a Vector3 table giving a world point to face.
    GameObject inst = Utility.GetInstance(lua, 2) as GameObject;
    if (inst != null) {
      self.transform_.LookAt(inst.transform_, world_up);
    } else {
      UnityEngine.Vector3 direction = NLuaHelper.UnityClasses.Convert.Vector3.Get(lua, 2);
      self.transform_.LookAt(direction, world_up);
    }
    lua.SetTop(0);
    return 0;
  }

/////////////////////////////////////////////////////////////
  /// <summary>
  /// ゲームオブジェクトの移動
  /// </summary>
  public static int Translate(NLua.ILuaState lua) {
    GameObject self = Utility.GetInstance(lua, 1) as GameObject;
    if (self == null) {
      return lua.L_Error("Translate() is not static.");
    }

    // TranslateArgumentError()での報告用に引数のインデックス
    int argument_index = 2;

    // 移動ベクトルの変換
    UnityEngine.Vector3 translation;
    // The translation is either one Vector3 table at slot 2 or three numbers at slots 2 to 4;
    // argument_index then points at the optional mode argument, e.g. Translate(self, 1, 2, 3,
    // true) leaves it at 5.
    if (lua.IsTable(argument_index)) {
      translation = NLuaHelper.UnityClasses.Convert.Vector3.Get(lua, 2);
      ++argument_index;
    } else if (lua.Type(argument_index) == NLua.LuaType.LUA_TNUMBER &&
               lua.Type(argument_index + 1) == NLua.LuaType.LUA_TNUMBER &&
               lua.Type(argument_index + 2) == NLua.LuaType.LUA_TNUMBER) {
      translation = new UnityEngine.Vector3(
                      (float)lua.ToNumber(argument_index),
                      (float)lua.ToNumber(argument_index + 1),
                      (float)lua.ToNumber(argument_index + 2));
      argument_index += 3;
    } else {
      return TranslateArgumentError(lua); // 全てのオーバーロードに一致しないため
    }

    // 移動ベクトル基準検知用のboolean
    UnityEngine.Space is_world_coordinate = UnityEngine.Space.Self;

    // 移動ベクトルの基準設定
    GameObject gmboj = null;
    // A boolean picks World or Self space; a table must be a GameObject wrapper and gives a
    // relative Transform; a missing argument keeps Self.
    if (lua.Type(argument_index) == NLua.LuaType.LUA_TBOOLEAN) {
      is_world_coordinate =
        lua.ToBoolean(argument_index) ? UnityEngine.Space.World : UnityEngine.Space.Self;
    } else if (lua.Type(argument_index) == NLua.LuaType.LUA_TTABLE) {
      gmboj = Utility.GetInstance(lua, argument_index) as GameObject;
      if (gmboj == null) {
        return TranslateArgumentError(lua); // 全てのオーバーロードに一致しないため
      }
    }

    // クリア
    lua.SetTop(0);

    // 実行
    if (gmboj == null) {
      // With no relative object the Space overload is used; otherwise the translation is applied
      // along the other object's axes.
      self.transform_.Translate(translation, is_world_coordinate);
    } else {
      self.transform_.Translate(translation, gmboj.transform_);
    }
    return 0;
  }

  /// <summary>
  /// Translate()の引数の違反
  /// </summary>
  private static int TranslateArgumentError(NLua.ILuaState lua) {
    return lua.L_Error(""
      + "Translate() argument error.\n"
      + "Overloaded definitions\n"
      + "Translate(Vector3 translation)\n"
      + "Translate(number x, number y, number z)\n"
      + "Translate(Vector3 translation, boolean is_world)\n"
      + "Translate(number x, number y, number z, boolean is_world)\n"
      + "Translate(Vector3 translation, GameObject relative_to)\n"
      + "Translate(number x, number y, number z, GameObject relative_to)");
  }
/////////////////////////////////////////////////////////////
  /// <summary>
  /// ゲームオブジェクトの回転
  /// </summary>
  public static int Rotate(NLua.ILuaState lua) {
    GameObject self = Utility.GetInstance(lua, 1) as GameObject;
    if (self == null) {
      return lua.L_Error("Rotate() is not static.");
    }

    // RotateArgumentError()での報告用に引数のインデックス
    int argument_index = 2;

    // 回転軸ベクトルの変換
    UnityEngine.Vector3 euler_angles;
    // Parses the first vector the same way as Translate; in the axis-angle form this vector is the
    // axis rather than Euler angles.
    if (lua.IsTable(argument_index)) {
      euler_angles = NLuaHelper.UnityClasses.Convert.Vector3.Get(lua, 2);
      ++argument_index;
    } else if (lua.Type(argument_index) == NLua.LuaType.LUA_TNUMBER &&
               lua.Type(argument_index + 1) == NLua.LuaType.LUA_TNUMBER &&
               lua.Type(argument_index + 2) == NLua.LuaType.LUA_TNUMBER) {
      euler_angles = new UnityEngine.Vector3(
                      (float)lua.ToNumber(argument_index),
                      (float)lua.ToNumber(argument_index + 1),
                      (float)lua.ToNumber(argument_index + 2));
      argument_index += 3;
    } else {
      return RotateArgumentError(lua); // 全てのオーバーロードに一致しないため
    }
    // 回転角度の設定
    float angle = 0.0f;
    // A number after the vector switches to the axis-angle form, e.g. Rotate(self, axis, 90)
    // rotates 90 degrees about axis.
    bool set_axized_angle = (lua.Type(argument_index) == NLua.LuaType.LUA_TNUMBER);
    if (set_axized_angle) {
      angle = (float)lua.ToNumber(argument_index);
      ++argument_index;
    }

    // 回転軸ベクトル基準判定用のboolean
    UnityEngine.Space is_relative_world = UnityEngine.Space.Self;
    // The optional boolean follows the angle when one is given, otherwise it directly follows the
    // vector.
    if (lua.Type(argument_index) == NLua.LuaType.LUA_TBOOLEAN) {
      is_relative_world =
        lua.ToBoolean(argument_index) ? UnityEngine.Space.World : UnityEngine.Space.Self;
    }


    // クリア
    lua.SetTop(0);

    // 実行
    if (!set_axized_angle) {
      self.transform_.Rotate(euler_angles, is_relative_world);
    } else {
      self.transform_.Rotate(euler_angles, angle, is_relative_world);
    }
    return 0;
  }

  /// <summary>
  /// Rotate()の引数の違反
  /// </summary>
  private static int RotateArgumentError(NLua.ILuaState lua) {
    return lua.L_Error(""
      + "Rotate() argument error.\n"
      + "Overloaded definitions\n"
      + "Rotate(Vector3 euler_angles)\n"
      + "Rotate(number x, number y, number z)\n"
      + "Rotate(Vector3 euler_angles, boolean is_world)\n"
      + "Rotate(number x, number y, number z, boolean is_world)\n"
      + "Rotate(Vector3 axis, number angle)\n"
      + "Rotate(Vector3 axis, number angle, boolean is_world)");
  }

  /////////////////////////////////////////////////////////////
  /// <summary>
  /// ゲームオブジェクトを回転させる
  /// </summary>
  public static int RotateAround(NLua.ILuaState lua) {
    // Arguments are read by fixed position with no type checks; a non-table point or axis becomes
    // the zero vector through Convert.Vector3.Get, and a non-number angle becomes 0.
    GameObject self = Utility.GetInstance(lua, 1) as GameObject;
    if (self == null) {
      return lua.L_Error("RotateAround() is not static.");
    }

    // 位置ベクトルの変換
    UnityEngine.Vector3 point =
      NLuaHelper.UnityClasses.Convert.Vector3.Get(lua, 2);

    // 回転軸ベクトルの変換
    UnityEngine.Vector3 axis =
      NLuaHelper.UnityClasses.Convert.Vector3.Get(lua, 3);

    // 回転角度の設定
    float angle = (float)lua.ToNumber(4);

    // クリア
    lua.SetTop(0);

    // 実行
    self.transform_.RotateAround(point, axis, angle);
    return 0;
  }

/////////////////////////////////////////////////////////////
  /// <summary>
  /// ローカル空間の方向をワールド空間の方向に変換する
  /// </summary>
  public static int TransformDirection(NLua.ILuaState lua) {
    GameObject self = Utility.GetInstance(lua, 1) as GameObject;
    if (self == null) {
      return lua.L_Error("TransformDirection() is not static.");
    }
    UnityEngine.Vector3 direction;
    // Accepts either a Vector3 table or three numbers; a missing or non-number component reads as
    // 0.
    if (lua.IsTable(2)) {
      direction = NLuaHelper.UnityClasses.Convert.Vector3.Get(lua, 2);
    } else {
      direction = new UnityEngine.Vector3((float)lua.ToNumber(2),
                                          (float)lua.ToNumber(3),
                                          (float)lua.ToNumber(4));
    }
    // クリア
    lua.SetTop(0);

    // 実行
    NLuaHelper.UnityClasses.Convert.Vector3.Push(lua, self.transform_.TransformDirection(direction));
    return 1;
  }

/////////////////////////////////////////////////////////////
  /// <summary>
  /// ワールド空間の方向をGameObjectのローカル空間の方向に変換する
  /// </summary>
  public static int InverseTransformDirection(NLua.ILuaState lua) {
    GameObject self = Utility.GetInstance(lua, 1) as GameObject;
    if (self == null) {
      return lua.L_Error("InverseTransformDirection() is not static.");
    }
    UnityEngine.Vector3 direction;
    // Same argument forms as TransformDirection; only the direction of the conversion differs.
    if (lua.IsTable(2)) {
      direction = NLuaHelper.UnityClasses.Convert.Vector3.Get(lua, 2);
    } else {
      direction = new UnityEngine.Vector3((float)lua.ToNumber(2),
                                          (float)lua.ToNumber(3),
                                          (float)lua.ToNumber(4));
    }
    // クリア
    lua.SetTop(0);

    // 実行
    NLuaHelper.UnityClasses.Convert.Vector3.Push(lua, self.transform_.InverseTransformDirection(direction));
    return 1;
  }

/////////////////////////////////////////////////////////////
  /// <summary>
  /// ローカル空間のローカル座標を、ワールド空間の座標に移す
  /// </summary>
  public static int TransformPoint(NLua.ILuaState lua) {
    GameObject self = Utility.GetInstance(lua, 1) as GameObject;
    if (self == null) {
      return lua.L_Error("TransformPoint() is not static.");
    }
    UnityEngine.Vector3 position;
    // Unlike the direction functions, this one applies the object's position and scale as well as
    // its rotation.
    if (lua.IsTable(2)) {
      position = NLuaHelper.UnityClasses.Convert.Vector3.Get(lua, 2);
    } else {
      position = new UnityEngine.Vector3((float)lua.ToNumber(2),
                                         (float)lua.ToNumber(3),
                                         (float)lua.ToNumber(4));
    }
    // クリア
    lua.SetTop(0);

    // 実行
    NLuaHelper.UnityClasses.Convert.Vector3.Push(lua, self.transform_.TransformPoint(position));
    return 1;
  }

/////////////////////////////////////////////////////////////
  /// <summary>
  /// ワールド空間の座標を、ローカル空間の座標に移す
  /// </summary>
  public static int InverseTransformPoint(NLua.ILuaState lua) {
    GameObject self = Utility.GetInstance(lua, 1) as GameObject;
    if (self == null) {
      return lua.L_Error("InverseTransformPoint() is not static.");
    }
    UnityEngine.Vector3 position;
    // Same argument forms as TransformPoint; the conversion runs from world space into this
    // object's local space.
    if (lua.IsTable(2)) {
      position = NLuaHelper.UnityClasses.Convert.Vector3.Get(lua, 2);
    } else {
      position = new UnityEngine.Vector3((float)lua.ToNumber(2),
                                         (float)lua.ToNumber(3),
                                         (float)lua.ToNumber(4));
    }
    // クリア
    lua.SetTop(0);

    // 実行
    NLuaHelper.UnityClasses.Convert.Vector3.Push(lua, self.transform_.InverseTransformPoint(position));
    return 1;
  }

  /////////////////////////////////////////////////////////////
  /// <summary>
  /// 実体参照を取り出す
  /// </summary>
  /// <returns>UnityEngine.GameObjectの実体</returns>
  public UnityEngine.GameObject GetInstance() {
    // Returns the Unity object this wrapper has held since construction.
    return this.instance_;
  }
 } //  class GameObject

} //  namespace NLuaHelper.UnityClasses
