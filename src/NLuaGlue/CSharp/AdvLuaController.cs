/*
 * Exposes the methods of the helper-side AdvLuaController to Lua scripts as a loadable library.
 * LoadTo registers OpenLib as the loader for the library name and then records that name with the
 * helper utility. OpenLib builds a table of wrapper functions, gives it the shared default
 * metatable, makes it its own __index and registers it as the bind table for the helper class.
 * Each wrapper defined here follows one order: GetSelf pulls the C# object out of the table in
 * argument slot 1, and a Lua error is raised if there is none. The wrapper then copies arguments
 * from slots 2 onward into locals, clears the stack, calls the C# method and pushes zero or one
 * result.
 */
using System;
using NLua;
using NLuaBinder;
using NLuaHelper;
using UnityEngine;
using Convert = NLuaHelper.UnityClasses.Convert;

namespace NLuaGlue.CSharp
{
  using Utility = NLuaHelper.Utility;

  /// <summary>
  /// Holds no state of its own; the bound C# object is looked up on every call from the _this field
  /// of the table passed as the first argument.
  /// </summary>
  public class AdvLuaController : BindInterface
  {
    /// <summary>
    /// Shared by both calls in LoadTo, so the loader registration and the utility registration
    /// refer to the same library name.
    /// </summary>
    private const string kLibName = "CSharp.AdvLuaController";

    public void LoadTo(ILuaState lua)
    {
      // OpenLib runs as the loader for kLibName, and its single return value becomes the loaded
      // module; the false argument keeps the module out of the global namespace.
      lua.L_RequireF(kLibName, OpenLib, false);
      Utility.RegisterLib(lua, kLibName);
    }

    /// <summary>
    /// Builds the library table and returns it as one result; the stack steps below depend on one
    /// another, since each negative index assumes the exact pushes and pops before it.
    /// </summary>
    public static int OpenLib(ILuaState lua)
    {
      // Discards whatever the loader was called with, such as the module name, so the new library
      // table lands at a known position and the relative indices below address it predictably.
      lua.SetTop(0);
      // Each name/function pair becomes a field of the library table. GetController is the one
      // entry whose body is taken from the helper class instead of a wrapper in this class.
      var lib = new[]
      {
        new NameFuncPair("GetController", NLuaHelper.CSharp.AdvLuaController.GetController),
        new NameFuncPair("SetupEncounter", SetupEncounter),
        new NameFuncPair("GetEncounterStatus", GetEncounterStatus),
        new NameFuncPair("StartSelectCharacter", StartSelectCharacter),
        new NameFuncPair("GetSelectCharacterId", GetSelectCharacterId),
        new NameFuncPair("CreateCharaMakeSystem", CreateCharaMakeSystem),
        new NameFuncPair("DeleteCharaMakeSystem", DeleteCharaMakeSystem),
        new NameFuncPair("IsBusyCharaMakeSystem", IsBusyCharaMakeSystem),
        new NameFuncPair("OpenTodayPrint", OpenTodayPrint),
        new NameFuncPair("IsBusyTodayPrint", IsBusyTodayPrint),
        new NameFuncPair("ActiveTextInputSystem", ActiveTextInputSystem),
        new NameFuncPair("GetInputText", GetInputText),
        new NameFuncPair("IsBusyTextInputSystem", IsBusyTextInputSystem),
        new NameFuncPair("IsTextInputSuccess", IsTextInputSuccess),
        new NameFuncPair("SetVisibleLookAroundButton", SetVisibleLookAroundButton),
        new NameFuncPair("CreateCharacter", CreateCharacter),
        new NameFuncPair("FadeIn", FadeIn),
        new NameFuncPair("FadeOut", FadeOut),
        new NameFuncPair("IsFade", IsFade),
        new NameFuncPair("AddChoiceItem", AddChoiceItem),
        new NameFuncPair("SetupChoice", SetupChoice),
        new NameFuncPair("GetChoiceResult", GetChoiceResult),
        new NameFuncPair("IsBusyChoice", IsBusyChoice),
        new NameFuncPair("ShakeAll", ShakeAll),
        new NameFuncPair("EnableMonoTone", EnableMonoTone),
        new NameFuncPair("EnableSepiaTone", EnableSepiaTone),
        new NameFuncPair("PlayBGM", PlayBGM),
        new NameFuncPair("PlayME", PlayME),
        new NameFuncPair("PlaySE", PlaySE),
        new NameFuncPair("StopBGM", StopBGM),
        new NameFuncPair("StopME", StopME),
        new NameFuncPair("PauseBGM", PauseBGM),
        new NameFuncPair("SetSoundVolume", SetSoundVolume),
        new NameFuncPair("CreateEffect", CreateEffect),
        new NameFuncPair("CreatePicture", CreatePicture),
        new NameFuncPair("ScrollToCharacter", ScrollToCharacter),
        new NameFuncPair("ScrollToPositionX", ScrollToPositionX),
        new NameFuncPair("SetAutoLoopScroll", SetAutoLoopScroll),
        new NameFuncPair("SetAutoScroll", SetAutoScroll),
        new NameFuncPair("GetTextWindow", GetTextWindow),
        new NameFuncPair("GetBackground", GetBackground),
        new NameFuncPair("IsNotUser", IsNotUser),
        new NameFuncPair("IsPlayerMale", IsPlayerMale),
        new NameFuncPair("IsTutorialMode", IsTutorialMode),
        new NameFuncPair("IsCompletedReading", IsCompletedReading),
        new NameFuncPair("IsContinueSkipping", IsContinueSkipping),
        new NameFuncPair("IsScrolling", IsScrolling),
        new NameFuncPair("IsShaking", IsShaking),
      };
      // Pushes the new library table, which sits at -1 from here on.
      lua.L_NewLib(lib);
      // Pushes the shared default metatable, read from the BindClassDefaultMetaTable field of the
      // table at the fixed index, which moves the library down to -2.
      lua.GetField(-1001000, "BindClassDefaultMetaTable");
      // Pops the metatable and attaches it to the library, leaving only the library on the stack.
      lua.SetMetaTable(-2);
      // Duplicates the library because SetField pops the value it stores; without the copy the
      // library itself would be consumed and there would be nothing left to return.
      lua.PushValue(-1);
      // Sets lib.__index = lib, so any table whose metatable is the library finds these functions
      // through ordinary field lookup.
      lua.SetField(-2, "__index");
      // Registers the finished library as the bind table under the helper class name.
      Utility.SetBindTable(lua, "NLuaHelper.CSharp.AdvLuaController");
      // The one result is the library table still on top of the stack.
      return 1;
    }

    /// <summary>
    /// Recovers the C# controller from a method-style call, where slot 1 is the instance table.
    /// Returns null when slot 1 is not a table, or when its _this field is missing or holds another
    /// type, because the as cast then yields null. Callers turn that null into the "not static"
    /// error, which is what a dot-style call without the instance produces.
    /// </summary>
    private static NLuaHelper.CSharp.AdvLuaController GetSelf(ILuaState lua)
    {
      if (!lua.IsTable(1)) return null;
      lua.GetField(1, "_this");
      var self = lua.ToObject(-1) as NLuaHelper.CSharp.AdvLuaController;
      // Pops the _this value so the stack is left as the caller passed it and argument slots 2
      // onward keep their indices.
      lua.Pop(1);
      return self;
    }

    private static int SetupEncounter(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("SetupEncounter() is not static.");
      // Clearing the stack drops the instance table and any extra arguments; with no result,
      // returning 0 tells Lua nothing was pushed.
      lua.SetTop(0);
      self.SetupEncounter();
      return 0;
    }

    private static int GetEncounterStatus(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("GetEncounterStatus() is not static.");
      lua.SetTop(0);
      // The status is pushed onto the just-emptied stack, so it is the only value the returned
      // count of 1 refers to.
      lua.PushInteger(self.GetEncounterStatus());
      return 1;
    }

    private static int StartSelectCharacter(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("StartSelectCharacter() is not static.");
      lua.SetTop(0);
      self.StartSelectCharacter();
      return 0;
    }

    private static int GetSelectCharacterId(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("GetSelectCharacterId() is not static.");
      lua.SetTop(0);
      // Same pattern as GetEncounterStatus: one integer pushed onto an empty stack and a count of
      // 1.
      lua.PushInteger(self.GetSelectCharacterId());
      return 1;
    }

    private static int CreateCharaMakeSystem(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("CreateCharaMakeSystem() is not static.");
      lua.SetTop(0);
      self.CreateCharaMakeSystem();
      return 0;
    }

    private static int DeleteCharaMakeSystem(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("DeleteCharaMakeSystem() is not static.");
      lua.SetTop(0);
      self.DeleteCharaMakeSystem();
      return 0;
    }

    private static int IsBusyCharaMakeSystem(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("IsBusyCharaMakeSystem() is not static.");
      lua.SetTop(0);
      // Pushes the controller's busy flag as a Lua boolean.
      lua.PushBoolean(self.IsBusyCharaMakeSystem());
      return 1;
    }

    private static int OpenTodayPrint(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("OpenTodayPrint() is not static.");
      lua.SetTop(0);
      self.OpenTodayPrint();
      return 0;
    }

    private static int IsBusyTodayPrint(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("IsBusyTodayPrint() is not static.");
      lua.SetTop(0);
      lua.PushBoolean(self.IsBusyTodayPrint());
      return 1;
    }

    private static int ActiveTextInputSystem(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("ActiveTextInputSystem() is not static.");
      // Arguments must be copied out before the SetTop(0) below, which removes slots 2 and 3 from
      // the stack. The id comes first and the text second here.
      int _id = lua.ToInteger(2);
      string _prefixText = lua.ToString(3);
      lua.SetTop(0);
      self.ActiveTextInputSystem(_id, _prefixText);
      return 0;
    }

    private static int GetInputText(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("GetInputText() is not static.");
      lua.SetTop(0);
      // Pushes the string the controller returns as the single result.
      lua.PushString(self.GetInputText());
      return 1;
    }

    private static int IsBusyTextInputSystem(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("IsBusyTextInputSystem() is not static.");
      lua.SetTop(0);
      lua.PushBoolean(self.IsBusyTextInputSystem());
      return 1;
    }

    private static int IsTextInputSuccess(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("IsTextInputSuccess() is not static.");
      lua.SetTop(0);
      lua.PushBoolean(self.IsTextInputSuccess());
      return 1;
    }

    private static int SetVisibleLookAroundButton(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("SetVisibleLookAroundButton() is not static.");
      // Lua truthiness applies: nil or a missing argument gives false, and any other value except
      // false gives true.
      bool _visible = lua.ToBoolean(2);
      lua.SetTop(0);
      self.SetVisibleLookAroundButton(_visible);
      return 0;
    }

    private static int CreateCharacter(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("CreateCharacter() is not static.");
      string _name = lua.ToString(2);
      int _defaultTachieState = lua.ToInteger(3);
      bool _useHLight = lua.ToBoolean(4);
      lua.SetTop(0);
      // Wraps the returned C# object as an instance of the bind class registered under
      // AdvCharacter, instead of pushing it as a plain object.
      Utility.PushInstance(lua, "NLuaHelper.CSharp.AdvCharacter", self.CreateCharacter(_name, _defaultTachieState, _useHLight));
      return 1;
    }

    private static int FadeIn(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("FadeIn() is not static.");
      // The color is decoded from slot 2 by the helper converter. The time is narrowed from the
      // double that ToNumber returns to float, so 0.25 stays 0.25.
      Color _color = Convert.Color.Get(lua, 2);
      float _time = (float) lua.ToNumber(3);
      lua.SetTop(0);
      self.FadeIn(_color, _time);
      return 0;
    }

    private static int FadeOut(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("FadeOut() is not static.");
      // Same layout as FadeIn: color in slot 2, duration in slot 3.
      Color _color = Convert.Color.Get(lua, 2);
      float _time = (float) lua.ToNumber(3);
      lua.SetTop(0);
      self.FadeOut(_color, _time);
      return 0;
    }

    private static int IsFade(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("IsFade() is not static.");
      lua.SetTop(0);
      // Pushes the controller's fade flag as a Lua boolean.
      lua.PushBoolean(self.IsFade());
      return 1;
    }

    private static int AddChoiceItem(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("AddChoiceItem() is not static.");
      // Text comes before id here, the reverse of the order ActiveTextInputSystem reads.
      string _text = lua.ToString(2);
      int _id = lua.ToInteger(3);
      lua.SetTop(0);
      self.AddChoiceItem(_text, _id);
      return 0;
    }

    private static int SetupChoice(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("SetupChoice() is not static.");
      lua.SetTop(0);
      self.SetupChoice();
      return 0;
    }

    private static int GetChoiceResult(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("GetChoiceResult() is not static.");
      lua.SetTop(0);
      // Pushes the choice result as an integer, the one value on the cleared stack.
      lua.PushInteger(self.GetChoiceResult());
      return 1;
    }

    private static int IsBusyChoice(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("IsBusyChoice() is not static.");
      lua.SetTop(0);
      lua.PushBoolean(self.IsBusyChoice());
      return 1;
    }

    private static int ShakeAll(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("ShakeAll() is not static.");
      // Speed is truncated to an integer while the ranges stay fractional. For example, 2.7 for
      // speed becomes 2.
      int _speed = lua.ToInteger(2);
      // The ranges are only narrowed to float, so a value such as 0.5 keeps its fraction.
      float _rangeX = (float) lua.ToNumber(3);
      float _rangeY = (float) lua.ToNumber(4);
      lua.SetTop(0);
      self.ShakeAll(_speed, _rangeX, _rangeY);
      return 0;
    }

    private static int EnableMonoTone(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("EnableMonoTone() is not static.");
      // Both tone wrappers read a single truthiness flag from slot 2.
      bool _enable = lua.ToBoolean(2);
      lua.SetTop(0);
      self.EnableMonoTone(_enable);
      return 0;
    }

    private static int EnableSepiaTone(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("EnableSepiaTone() is not static.");
      bool _enable = lua.ToBoolean(2);
      lua.SetTop(0);
      self.EnableSepiaTone(_enable);
      return 0;
    }

    private static int PlayBGM(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("PlayBGM() is not static.");
      string _soundId = lua.ToString(2);
      // The slot order is id, type, channel, volume; PlayME uses the same layout, while PlaySE has
      // no channel.
      int _soundType = lua.ToInteger(3);
      int _channel = lua.ToInteger(4);
      float _volume = (float) lua.ToNumber(5);
      lua.SetTop(0);
      self.PlayBGM(_soundId, _soundType, _channel, _volume);
      return 0;
    }

    private static int PlayME(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("PlayME() is not static.");
      string _soundId = lua.ToString(2);
      int _soundType = lua.ToInteger(3);
      int _channel = lua.ToInteger(4);
      float _volume = (float) lua.ToNumber(5);
      lua.SetTop(0);
      self.PlayME(_soundId, _soundType, _channel, _volume);
      return 0;
    }

    private static int PlaySE(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("PlaySE() is not static.");
      string _sesName = lua.ToString(2);
      int _soundType = lua.ToInteger(3);
      // With no channel argument, the volume sits in slot 4 here instead of slot 5 as in PlayBGM
      // and PlayME.
      float _volume = (float) lua.ToNumber(4);
      lua.SetTop(0);
      self.PlaySE(_sesName, _soundType, _volume);
      return 0;
    }

    private static int StopBGM(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("StopBGM() is not static.");
      // StopBGM and StopME both take the channel from slot 2.
      int _channel = lua.ToInteger(2);
      lua.SetTop(0);
      self.StopBGM(_channel);
      return 0;
    }

    private static int StopME(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("StopME() is not static.");
      int _channel = lua.ToInteger(2);
      lua.SetTop(0);
      self.StopME(_channel);
      return 0;
    }

    private static int PauseBGM(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("PauseBGM() is not static.");
      bool _pause = lua.ToBoolean(2);
      // The pause flag is in slot 2, so the channel moves to slot 3, unlike StopBGM where it is in
      // slot 2.
      int _channel = lua.ToInteger(3);
      lua.SetTop(0);
      self.PauseBGM(_pause, _channel);
      return 0;
    }

    private static int SetSoundVolume(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("SetSoundVolume() is not static.");
      // Takes one fractional volume from slot 2 with no channel or sound type.
      float _volume = (float) lua.ToNumber(2);
      lua.SetTop(0);
      self.SetSoundVolume(_volume);
      return 0;
    }

    private static int CreateEffect(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("CreateEffect() is not static.");
      // The wrapper passes the blend type string through unchanged; any checking of its value is
      // up to the controller.
      string _blendType = lua.ToString(2);
      lua.SetTop(0);
      Utility.PushInstance(lua, "NLuaHelper.CSharp.StoryEffectObject", self.CreateEffect(_blendType));
      return 1;
    }

    private static int CreatePicture(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("CreatePicture() is not static.");
      string _name = lua.ToString(2);
      lua.SetTop(0);
      // Wraps the created picture as an instance of the bind class registered under
      // AdvPictureObject.
      Utility.PushInstance(lua, "NLuaHelper.CSharp.AdvPictureObject", self.CreatePicture(_name));
      return 1;
    }

    private static int ScrollToCharacter(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("ScrollToCharacter() is not static.");
      // The index is an integer, the time is fractional, and the flag follows Lua truthiness.
      int _index = lua.ToInteger(2);
      float _time = (float) lua.ToNumber(3);
      bool _immediately = lua.ToBoolean(4);
      lua.SetTop(0);
      self.ScrollToCharacter(_index, _time, _immediately);
      return 0;
    }

    private static int ScrollToPositionX(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("ScrollToPositionX() is not static.");
      // The target position is read with ToInteger and widened to float, so a fractional position
      // such as 12.5 arrives as 12. Any fractional offset has to go through relativePosition
      // instead.
      float _index = lua.ToInteger(2);
      float _time = (float) lua.ToNumber(3);
      bool _immediately = lua.ToBoolean(4);
      // Slot 5 is the only part of the target that keeps a fraction, since slot 2 is truncated
      // above.
      var relativePosition = (float) lua.ToNumber(5);
      lua.SetTop(0);
      self.ScrollToPositionX(_index, _time, _immediately, relativePosition);
      return 0;
    }

    private static int SetAutoLoopScroll(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("SetAutoLoopScroll() is not static.");
      // All three values stay fractional, unlike the truncated target position in
      // ScrollToPositionX.
      float _speed = (float) lua.ToNumber(2);
      float _maxPosition = (float) lua.ToNumber(3);
      float _acceleration = (float) lua.ToNumber(4);
      lua.SetTop(0);
      self.SetAutoLoopScroll(_speed, _maxPosition, _acceleration);
      return 0;
    }

    private static int SetAutoScroll(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("SetAutoScroll() is not static.");
      // Wait is in slot 2 and speed in slot 3, whereas SetAutoLoopScroll takes speed first.
      float _wait = (float) lua.ToNumber(2);
      float _speed = (float) lua.ToNumber(3);
      lua.SetTop(0);
      self.SetAutoScroll(_wait, _speed);
      return 0;
    }

    private static int GetTextWindow(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("GetTextWindow() is not static.");
      lua.SetTop(0);
      // Each call wraps whatever object the controller returns at that moment as a TextWindow bind
      // instance.
      Utility.PushInstance(lua, "NLuaHelper.CSharp.TextWindow", self.GetTextWindow());
      return 1;
    }

    private static int GetBackground(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("GetBackground() is not static.");
      lua.SetTop(0);
      // Wraps the background the same way, under the AdvBackground bind class name.
      Utility.PushInstance(lua, "NLuaHelper.CSharp.AdvBackground", self.GetBackground());
      return 1;
    }

    /// <summary>
    /// This and the wrappers below are queries without parameters: each one clears the stack and
    /// pushes one Lua boolean taken from the controller.
    /// </summary>
    private static int IsNotUser(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("IsNotUser() is not static.");
      lua.SetTop(0);
      lua.PushBoolean(self.IsNotUser());
      return 1;
    }

    private static int IsPlayerMale(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("IsPlayerMale() is not static.");
      lua.SetTop(0);
      lua.PushBoolean(self.IsPlayerMale());
      return 1;
    }

    private static int IsTutorialMode(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("IsTutorialMode() is not static.");
      lua.SetTop(0);
      // Only the instance in slot 1 is read, and it is checked for a usable _this before anything
      // else.
      lua.PushBoolean(self.IsTutorialMode());
      return 1;
    }

    private static int IsCompletedReading(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("IsCompletedReading() is not static.");
      lua.SetTop(0);
      lua.PushBoolean(self.IsCompletedReading());
      return 1;
    }

    private static int IsContinueSkipping(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("IsContinueSkipping() is not static.");
      lua.SetTop(0);
      // The pushed boolean is the only value left on the stack, matching the returned count of 1.
      lua.PushBoolean(self.IsContinueSkipping());
      return 1;
    }

    private static int IsScrolling(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("IsScrolling() is not static.");
      lua.SetTop(0);
      // Reports the controller's scrolling flag, with no arguments read beyond the instance.
      lua.PushBoolean(self.IsScrolling());
      return 1;
    }

    private static int IsShaking(ILuaState lua)
    {
      var self = GetSelf(lua);
      if (self == null) return lua.L_Error("IsShaking() is not static.");
      lua.SetTop(0);
      // Reports the controller's shaking flag in the same way, as the single boolean result.
      lua.PushBoolean(self.IsShaking());
      return 1;
    }
  }
}
