/*
 * Gives Lua one entry point, GetController, which wraps the current Academy.Story.AdvLuaController
 * instance and pushes the wrapper onto the stack. The same step builds wrappers for the instance's
 * text window and background. The wrapper forwards story operations: player flags, choices,
 * encounters, character making, text input, sound, effects, pictures, screen fades, tones and
 * scrolling. Creation methods return new wrapper objects. Choice handling is bypassed while
 * continue-skipping is on.
 */
using System;
using NLua;

namespace NLuaHelper.CSharp
{
    using Academy.Story; //find class scope

    [NLuaBinder.Class("CSharp.AdvLuaController")]
    public class AdvLuaController
    {
        private Academy.Story.AdvLuaController instance_;
        private TextWindow text_window_;
        private AdvBackground background_;

        /// <summary>
        /// Private, so GetController is the only shown creator; the text window and background
        /// wrappers are built once here, and GetTextWindow and GetBackground return those same
        /// objects every time.
        /// </summary>
        private AdvLuaController(Academy.Story.AdvLuaController instance)
        {
            instance_ = instance;
            text_window_ = new TextWindow(instance_.text_window);

            //background
            background_ = new AdvBackground(instance_.background);
        }

        public TextWindow GetTextWindow() { return text_window_; }

        public AdvBackground GetBackground() { return background_; }

        public bool IsNotUser() { return instance_.is_not_user; }
        public bool IsPlayerMale() { return instance_.is_player_male; }
        public bool IsTutorialMode() { return instance_.is_tutorial_mode; }

        public bool IsCompletedReading() { return instance_.is_completed_reading; }
        public bool IsContinueSkipping() { return instance_.is_continue_skipping; }

        public bool IsScrolling() { return instance_.scrolling; }
        public bool IsShaking() { return instance_.shaking; }

        public void SetupEncounter() { instance_.SetupEncounter(); }

        public int GetEncounterStatus() { return instance_.battle_status; }

        public void StartSelectCharacter() { instance_.StartSelectCharacter(); }

        public int GetSelectCharacterId() { return instance_.select_character_id; }

        public void CreateCharaMakeSystem() { instance_.CreateCharaMakeSystem(); }

        public void DeleteCharaMakeSystem() { instance_.DeleteCharaMakeSystem(); }

        public bool IsBusyCharaMakeSystem() { return instance_.IsBusyCharaMakeSystem(); }

        public void OpenTodayPrint() { instance_.OpenTodayPrint(); }

        public bool IsBusyTodayPrint() { return instance_.IsBusyTodayPrint(); }

        public void ActiveTextInputSystem(int question_id, string question) { instance_.ActiveTextInputSystem(question_id, question); }

        public string GetInputText() { return instance_.GetTextInputResult(); }

        public bool IsBusyTextInputSystem() { return instance_.IsBusyTextInputSystem(); }

        public bool IsTextInputSuccess() { return instance_.IsSuccessTextInputSystem(); }

        public void SetVisibleLookAroundButton(bool visible)
        {
            instance_.SetVisibleLookAroundButton(visible);
        }

        /// <summary>
        /// Each call creates a new character and a new wrapper, which caches that character's
        /// transform.
        /// </summary>
        public AdvCharacter CreateCharacter(string character_name, int id, bool init_visible)
        {
            return new AdvCharacter(instance_.CreateCharacter(character_name, id, init_visible));
        }

        public void AddChoiceItem(string item_text, int color)
        {
            // While continue-skipping, items are dropped, SetupChoice does nothing and
            // IsBusyChoice returns false, so a Lua wait loop ends at once; GetChoiceResult has no
            // such gate and always reads the instance.
            if (!instance_.is_continue_skipping)
            {
                instance_.choice_controller.AddItem(item_text, color);
            }
        }

        public void SetupChoice()
        {
            if (!instance_.is_continue_skipping)
            {
				instance_.choice_controller.SetupChoice();
            }
        }

        public int GetChoiceResult()
        {
            return instance_.GetChoiceResult();
        }

        public bool IsBusyChoice()
        {
            return (!instance_.is_continue_skipping) ? instance_.choice_controller.is_busy : false;
        }

        public void FadeIn(UnityEngine.Color color, float fade_time)
        {
            instance_.FadeIn(color, fade_time);
        }

        public void FadeOut(UnityEngine.Color color, float fade_time)
        {
            instance_.FadeOut(color, fade_time);
        }

        public bool IsFade() { return instance_.IsFade(); }

        public void ShakeAll(int shake_type, float shake_power, float shake_time)
        {
            instance_.ShakeAll(shake_type, shake_power, shake_time);
        }

        public void EnableMonoTone(bool enable)
        {
            instance_.EnableMonoTone(enable);
        }

        public void EnableSepiaTone(bool enable)
        {
            instance_.EnableSepiaTone(enable);
        }

        public void PlayBGM(string cue_name, int fadein_time, int fadeout_time, float volume)
        {
            // Sound calls go to the story variants of the sound manager, unlike
            // CSharp.CRISoundManager, which calls the plain ones.
            instance_.sound_manager.PlayStoryBGM(cue_name, fadein_time, fadeout_time, volume);
        }

        public void PlayME(string cue_name, int fadein_time, int fadeout_time, float volume)
        {
            instance_.sound_manager.PlayStoryME(cue_name, fadein_time, fadeout_time, volume);
        }

        public void PlaySE(string cue_name, int count, float volume)
        {
            instance_.sound_manager.PlayStorySE(cue_name, count, volume);
        }

        public void StopBGM(int fade_time)
        {
            instance_.sound_manager.StopStoryBGM(fade_time);
        }

        public void StopME(int fade_time)
        {
            instance_.sound_manager.StopStoryME(fade_time);
        }

        public void PauseBGM(bool pause, int fade_time)
        {
            instance_.sound_manager.PauseStoryBGM(pause, fade_time);
        }

        public void SetSoundVolume(float volume)
        {
            instance_.sound_manager.SetSoundVolume(volume);
        }

        public StoryEffectObject CreateEffect(string effect_name)
        {
            Academy.Story.StoryEffectObject effect = instance_.CreateEffect(effect_name);
            // A null result becomes a C# exception naming the effect, so Lua never gets a wrapper
            // around null; CreatePicture below works the same way.
            if (effect == null)
            {
                throw new Exception(string.Format("not found effect object [{0}]", effect_name));
            }

            return new StoryEffectObject(effect);
        }

        public AdvPictureObject CreatePicture(string picture_name)
        {
            Academy.Story.AdvPictureObject picture = instance_.CreatePicture(picture_name);
            if (picture == null)
            {
                throw new Exception(string.Format("not found picture object [{0}]", picture_name));
            }

            return new AdvPictureObject(picture);
        }

        public void ScrollToCharacter(int character_id, float time, bool center)
        {
            // Passes 0 as the final adjustment; ScrollToPositionX lets the script choose it.
            instance_.ScrollToCharacter(character_id, time, center, 0.0f);
        }

        public void ScrollToPositionX(float position_x, float time, bool center, float adjust_x)
        {
            instance_.ScrollToPositionX(position_x, time, center, adjust_x);
        }

        public void SetAutoLoopScroll(float from_x, float to_x, float interval_time)
        {
            instance_.SetAutoLoopScroll(from_x, to_x, interval_time);
        }

        public void SetAutoScroll(float amount_x, float interval_time)
        {
            // Forwards to the two-argument SetAutoLoopScroll overload, not the three-argument loop
            // call above.
            instance_.SetAutoLoopScroll(amount_x, interval_time);
        }

        /// <summary>
        /// Lua-callable function: SetTop(0) discards every argument, a fresh wrapper around the
        /// current instance is pushed under the name "NLuaHelper.CSharp.AdvLuaController", and
        /// returning 1 tells Lua there is one result. Every call builds new wrappers.
        /// </summary>
        public static int GetController(ILuaState lua)
        {
            AdvLuaController controller = new AdvLuaController(Academy.Story.AdvLuaController.GetInstance());
            lua.SetTop(0);

            Utility.PushInstance(lua, "NLuaHelper.CSharp.AdvLuaController", controller);

            return 1;
        }
    }
}
