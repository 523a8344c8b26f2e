using UnityEngine;

namespace Academy
{
public partial class CharacterCoordinator : MonoBehaviour
{
  /// <summary>
  /// 描き込みの層 (avatar_category_id as the coordinator names its layers).
  /// DefalutAvatar adds one part per layer, and SetAvatarData replaces a part at the list index equal
  /// to its category id, so the layers are numbered in the order DefalutAvatar adds them. This gives
  /// MASCOT_ASSIST 12 and MASCOT_ROBO 13, the two mascot ids of CharacterAvatar.AvatarCategory
  /// (CheckSameMascot pairs them through AvatarUtil.IsMascotCategory), and the same ids as
  /// CustomAvatar's slots 0-13.
  /// </summary>
  public enum AVATAR_CATEGORY
  {
    BASE,
    EYE,
    MOUTH,
    COSTUMEHOOD,
    COSTUME,
    ACCESSARY_HEAD,
    ACCESSARY_NECK,
    HEAD_FRONT,
    HEAD,
    HEAD_BACK,
    BROOCH,
    MANTLE,
    MASCOT_ASSIST,
    MASCOT_ROBO,
  }

  /// <summary>
  /// 部位テクスチャの(x, y)の色を取得する
  /// x, y are texture pixels (rows from the bottom) of a part laid out by cfg. type_color is white
  /// where the part has any opacity and clear where it has none; outside the picture both are clear.
  /// </summary>
  private static void Get( Color[] tex, Rect cfg, int x, int y, out Color type_color, out Color color )
  {
    int index = PixelIndex( tex, cfg, x, y );

    color = ( index < 0 ) ? Color.clear : tex[index];
    type_color = ( color.a > 0f ) ? Color.white : Color.clear;
  }

  /// <summary>
  /// 奥行きテクスチャで色に影をつける
  /// The depth picture's alpha at (x, y) darkens the colour by that amount; where the part has no
  /// depth picture of its size, the colour stays as it is.
  /// </summary>
  private static void GetDepthColor( Color[] depth, Rect cfg, int x, int y, ref Color color )
  {
    int index = PixelIndex( depth, cfg, x, y );
    if( index < 0 ) return;

    float shade = 1f - depth[index].a;
    color = new Color( color.r * shade, color.g * shade, color.b * shade, color.a );
  }

  private static int PixelIndex( Color[] pixels, Rect cfg, int x, int y )
  {
    int w = Mathf.FloorToInt( cfg.width );
    int h = Mathf.FloorToInt( cfg.height );
    int u = x - Mathf.FloorToInt( cfg.x );
    int v = y - Mathf.FloorToInt( cfg.y );

    if( pixels == null || u < 0 || v < 0 || u >= w || v >= h ) return -1;

    int index = u + v * w;
    return ( index < pixels.Length ) ? index : -1;
  }

  /// <summary>
  /// 部位を一枚の画像に重ねる
  /// t and d are the colours and types of one part's area, filled row by row from the bottom; the
  /// area of every part is the whole canvas (AvatarSetting), so they hold the canvas. Where d is
  /// set, t is laid over result_s and d marks result_d; rows are turned to count from the top, as
  /// MakeTex reads result back. The pack at index is then in use. The first part of a picture
  /// starts from a clear canvas. Called with result_s and result_d themselves, the picture is
  /// finished and every pack is free again for the next MakeTex.
  /// </summary>
  private void Add( int index, Color[] t, Color[] d )
  {
    if( t == result_s )
    {
      foreach( TexPack pack in tex_pack_list )
      {
        pack.Entry();
      }
      return;
    }

    if( !tex_pack_list.Exists( p => p.active ) )
    {
      System.Array.Clear( result_s, 0, result_s.Length );
      System.Array.Clear( result_d, 0, result_d.Length );
    }

    for( int i = 0; i < TexPixcelMax; ++i )
    {
      if( d[i].a < 0.5f ) continue;

      int x = i % TexSizeX;
      int y = i / TexSizeX;
      int r = ( TexSizeY - 1 - y ) * TexSizeX + x;

      Color src = t[i];
      Color dst = result_s[r];
      float a = src.a + dst.a * ( 1f - src.a );
      result_s[r] = ( a <= 0f ) ? Color.clear : new Color(
        ( src.r * src.a + dst.r * dst.a * ( 1f - src.a ) ) / a,
        ( src.g * src.a + dst.g * dst.a * ( 1f - src.a ) ) / a,
        ( src.b * src.a + dst.b * dst.a * ( 1f - src.a ) ) / a,
        a );
      result_d[r] = d[i];
    }

    tex_pack_list[index].active = true;
  }
}
}
