/*
 * Exposes an Academy.Story.AdvCharacter to Lua as CSharp.AdvCharacter, forwarding properties,
 * poses, fades, moves and shakes to it while setting position and scale directly on the Transform
 * cached at construction.
 */
using UnityEngine;

namespace NLuaHelper.CSharp
{
    using Academy.Story; //find class scope

    [NLuaBinder.Class("CSharp.AdvCharacter")]
    public class AdvCharacter
    {
        //lua use is minimum, save lua stack

        private Academy.Story.AdvCharacter instance_;
        /// <summary>
        /// Cached once, so SetPosition and SetScale always write to the transform the character had
        /// when it was wrapped.
        /// </summary>
        private Transform transform_;

        public AdvCharacter(Academy.Story.AdvCharacter instance)
        {
            instance_ = instance;

            transform_ = instance.transform;
        }

        public string character_name { get { return instance_.character_name; } }

        public bool exist_sprite { get { return instance_.exist_sprite; } }

        public bool busy { get { return instance_.busy; } }

        public bool visible
        {
            get { return instance_.visible; }
            set { instance_.visible = value; }
        }

        public Color color
        {
            // Reads sprite_color but writes through SetColor; alpha pairs sprite_alpha with
            // SetAlpha the same way.
            get { return instance_.sprite_color; }
            set { instance_.SetColor(value); }
        }

        public float alpha
        {
            get { return instance_.sprite_alpha; }
            set { instance_.SetAlpha(value); }
        }

        public void SetPoseData(string pose_pattern) { instance_.SetPoseData(pose_pattern); }

        public void SetAutoPoseData(string from_pattern, string to_pattern, float time) { instance_.SetAutoPoseData(from_pattern, to_pattern, time); }

        public void SetPriority(int priority) { instance_.SetPriority(priority); }

        public int GetPriority() { return instance_.GetPriority();}

        public void Fade(float from_alpha, float to_alpha, float fade_time) { instance_.Fade(from_alpha, to_alpha, fade_time); }

        public void Move(Vector2 to_position, float move_time) { instance_.Move(to_position, move_time); }

        public void Shake(int shake_type, float shake_power, float shake_time) { instance_.Shake(shake_type, shake_power, shake_time); }

        /// <summary>
        /// The Vector2 converts to a Vector3 with z = 0, so any depth in the local position is
        /// reset.
        /// </summary>
        public void SetPosition(Vector2 to_position) { transform_.localPosition = to_position; }

        /// <summary>
        /// Uniform on x and y with z fixed at 1; for example 2 gives (2, 2, 1).
        /// </summary>
        public void SetScale(float to_scale) { transform_.localScale = new Vector3(to_scale, to_scale, 1.0f); }

        /// <summary>
        /// Destroys the wrapped character's whole game object, not just the component.
        /// </summary>
        public void Destroy() { UnityEngine.Object.Destroy(instance_.gameObject); }
    }
}
