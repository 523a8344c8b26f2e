/*
 * Exposes an Academy.Story.AdvPictureObject to Lua as CSharp.AdvPictureObject, forwarding
 * visibility, color, alpha, fades and clipping, and reading or writing its local position as a 2D
 * value.
 */
using UnityEngine;

namespace NLuaHelper.CSharp
{
    using Academy.Story; //find class scope

    [NLuaBinder.Class("CSharp.AdvPictureObject")]
    public class AdvPictureObject
    {
        private Academy.Story.AdvPictureObject instance_;

        public AdvPictureObject(Academy.Story.AdvPictureObject instance)
        {
            instance_ = instance;
        }

        public bool IsLoading()
        {
            return instance_.is_loading;
        }

        public bool IsFading()
        {
            return instance_.is_fading;
        }

        public void SetPosition(Vector2 position)
        {
            // The Vector2 converts with z = 0, replacing any depth.
            instance_.transform.localPosition = position;
        }

        public Vector2 GetPosition()
        {
            // z is dropped here, so passing the result back to SetPosition resets depth to 0.
            Vector3 position = instance_.transform.localPosition;

            return new Vector2(position.x, position.y);
        }

        public void SetVisible(bool visible)
        {
            instance_.SetVisible(visible);
        }

        public void SetColor(Color color)
        {
            instance_.SetColor(color);
        }

        public void SetAlpha(float alpha)
        {
            instance_.SetAlpha(alpha);
        }

        public void SetClipRect(float x, float y, float width, float height)
        {
            // Arguments map to Rect in x, y, width, height order; for example (0, 0, 100, 50) is a
            // 100 by 50 area at the origin.
            instance_.SetClipRect(new Rect(x, y, width, height));
        }

        public void ResetClipRect()
        {
            instance_.ResetClipRect();
        }

        public void Fade(float from_alpha, float to_alpha, float fade_time)
        {
            instance_.Fade(from_alpha, to_alpha, fade_time);
        }
    }
}
