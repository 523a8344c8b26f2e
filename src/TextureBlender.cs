/*
 * Composites per-pixel Color arrays of an upper layer (src) and a lower layer (dst), either as a
 * plain stack or with depth arrays, so that a nearer lower pixel covers the upper one. Both
 * BlendTex overloads write into their input arrays and cover only the shorter length. AlphaBlend
 * implements the over operator with its second argument in front.
 */
using UnityEngine;

public static class TextureBlender {

    // 上下に重ねたテクスチャの下のほうを真っ黒にしたのを別のレイヤーに反映させる。
    // なんかインパクトあるなと思ったので。
    /// <param name="src">上レイヤーのテクスチャ配列</param>
    /// <param name="dst">下レイヤーのテクスチャ配列</param>
    /// <param name="src_d">上レイヤーの深度配列</param>
    /// <param name="dst_d">下レイヤーの深度配列</param>
    /// <param name="src_result">戻り値レイヤーのテクスチャ配列(汚染されるので注意)</param>
    /// <param name="depth_result">戻り値レイヤーの深度配列(汚染されるので注意)</param>
    /// <param name="temp">どんな状態かは不明</param>
    /// <param name="alpha_black">下レイヤーの黒を3Dモードでは居なかったものにしたいので真っ黒を透明にする。</param>
    public static void BlendTex(Color[] src, Color[] dst, Color[] src_d, Color[] dst_d, ref Color[] src_result, ref Color[] depth_result, ref Color[] temp, bool alpha_black)
    {
        // src_result is src and depth_result is src_d, so both input arrays are overwritten in
        // place. With alpha_black set, dst_d is changed too.
        src_result = src;
        depth_result = src_d;
        for (int i = 0; i < Mathf.Min(src.Length, dst.Length); ++i)
        {
            // 黒が上に来るとみんな黒になってしまうので0以外にする
            if (alpha_black)
            {
                if (dst_d[i].a == 0)
                    dst_d[i] = Color.black;
                else
                {
                    var col = dst_d[i];
                    col.a = 1;
                    dst_d[i] = col;
                }
            }

            // A transparent lower pixel keeps the upper one and skips AlphaBlend, which would
            // divide by zero when both alphas are 0.
            if (dst[i].a == 0)
            {
                src_result[i] = src[i];
            }
            else if (dst_d[i].grayscale >= src_d[i].grayscale)
            {
                // A lower depth at least as bright as the upper one wins: dst goes over src, its
                // opaque depth becomes the result, and dst is kept in temp for later calls at this
                // index.
                src_result[i] = AlphaBlend(src[i], dst[i]);
                var col = dst_d[i];
                col.a = 1;
                depth_result[i] = col;
                temp[i] = dst[i];
            }
            else if (src[i].a == 1)
            {
                // temp[i] is written only in the depth-winning branch, so here it holds whatever
                // an earlier call or the caller left there.
                if (temp[i].a == 1)
                {
                    src_result[i] = src[i];
                }
                else
                {
                    // Rebuilds alpha as temp over dst and tints dst by temp's colour laid over
                    // white. If the result is still translucent, the upper pixel shows beneath it.
                    src_result[i].a = 1 * temp[i].a + dst[i].a * (1 - temp[i].a);
                    src_result[i].r = (temp[i].r * temp[i].a + (1 - temp[i].a)) * dst[i].a * dst[i].r / src_result[i].a;
                    src_result[i].g = (temp[i].g * temp[i].a + (1 - temp[i].a)) * dst[i].a * dst[i].g / src_result[i].a;
                    src_result[i].b = (temp[i].b * temp[i].a + (1 - temp[i].a)) * dst[i].a * dst[i].b / src_result[i].a;
                    if (src_result[i].a < 1)
                        src_result[i] = AlphaBlend(src[i], src_result[i]);
                }
            }
            else
            {
                src_result[i] = AlphaBlend(src[i], dst[i]);
            }
        }
    }

    // 単純に上下にレイヤーを重ねるのを再現する
    public static void BlendTex(Color[] src, Color[] dst, ref Color[] src_result)
    {
        src_result = src;
        for (int i = 0; i < Mathf.Min(src.Length, dst.Length); ++i)
        {
            if (dst[i].a == 0)
            {
                src_result[i] = src[i];
            }
            else
            {
                src_result[i] = AlphaBlend(src[i], dst[i]);
            }
        }
    }

    /// <param name="src">Color1(裏)</param>
    /// <param name="dst">Color2(表)</param>
    public static Color AlphaBlend(Color src, Color dst)
    {
        // Example: opaque red src (1,0,0,1) under dst (0,0,1,0.5) gives A_out 1, r 0.5 and b 0.5,
        // so the result is (0.5,0,0.5,1).
        var result = new Color(0, 0, 0, 0);
        result.a = 1 * dst.a + src.a * (1 - dst.a);
        result.r = _AlphaBlend(src.r, src.a, dst.r, dst.a, result.a);
        result.g = _AlphaBlend(src.g, src.a, dst.g, dst.a, result.a);
        result.b = _AlphaBlend(src.b, src.a, dst.b, dst.a, result.a);
        return result;
    }

    // RGB配列のアルファ合成を表す
    //   A_out   = A_dst * 1               + A_src * (1 - A_dst)
    //   C_out   = (C_dst * A_dst          + (1 - A_dst) * A_src * C_src) / A_out
    private static float _AlphaBlend(float C_src, float A_src, float C_dst, float A_dst, float A_out)
    {
        return (C_dst * A_dst + (1 - A_dst) * A_src * C_src) / A_out;
    }
}
