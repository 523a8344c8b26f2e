/*
 * Builds an avatar picture by layering part textures, one per category, onto a 630×1024 canvas,
 * and keeps encrypted copies of finished pictures on disk. SetAvatarData keeps avatar_data_list
 * indexed by category id. MakeTex walks that list, decodes each part through BindModule into a
 * free TexPack, shades it with its depth picture and blends it through Add into the shared static
 * result buffers, then copies the result into tex, which the UITexture shows. SaveAvatar and
 * LoadTex store and fetch finished PNGs under GUID file names listed in AvatarCache, whose log is
 * read in Init and rewritten after each new save. Init must run first, since it creates the bind
 * module, buffers, packs and cache that the other methods use.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using CRI;
using Encryption;
using Academy.CharacterAvatar;

namespace Academy
{
public partial class CharacterCoordinator : MonoBehaviour
{
  /// <summary>
  /// File name under installTargetPath that DeleteAvatarTex removes.
  /// </summary>
  private const string SaveFileName = "avatar";

  public const int TexSizeX = 630;
  public const int TexSizeY = 1024;
  /// <summary>
  /// 630 × 1024 = 645,120: the length of every static buffer, and the number of entries Add reads
  /// from each part's arrays.
  /// </summary>
  public const int TexPixcelMax = TexSizeX * TexSizeY;

  /// <summary>
  /// Length of one part's code inside a resource code. A code of n parts is a two-digit count
  /// followed by n × 8 characters.
  /// </summary>
  public const int AvatarResourceSize = 8;
  public const string AvatarTexName = "avatar_{0:0}{1:00}{2:000}{3:00}{4}.png";
  public const string AvatarDepthName = "avatar_{0:0}{1:00}{2:000}{3:00}{4}_depth.png";

  private const string AvatarCacheLogFileName = "AvatarLog";
  /// <summary>
  /// Set by Init to installTargetPath plus "AvatarLog". The cache log is read from and written to
  /// this path.
  /// </summary>
  private string AvatarCacheLogFilePath;

  /// <summary>
  /// Work slots for the parts of one picture. Init creates 18, and a slot stays active from its
  /// first Add until MakeTex finishes the picture.
  /// </summary>
  private List<TexPack> tex_pack_list;

  /// <summary>
  /// Static, so all instances share them. temp_t and temp_d hold one part area's colours and
  /// coverage; result_s and result_d hold the composed canvas and its coverage mask.
  /// </summary>
  private static Color[] temp_t;
  private static Color[] temp_d;
  private static Color[] result_s;
  private static Color[] result_d;

  private BindModule bind;
  private UITexture uiTex;
  /// <summary>
  /// The composed 630×1024 ARGB32 picture. uiTex shows it and SaveAvatar encodes it.
  /// </summary>
  private Texture2D tex;
  private Texture2D tex_depth;
  /// <summary>
  /// Created by LoadAvatarCacheLogFile during Init. LoadTex and SaveTex dereference it, so they
  /// need Init to have run.
  /// </summary>
  private AvatarCache cache;

  [SerializeField]
  private MascotCoordinator mascot_coordinator_prefab_;
  /// <summary>
  /// Created by Init only when a prefab is assigned. While it is null, LoadTexMascot draws nothing
  /// for mascot parts.
  /// </summary>
  private MascotCoordinator mascot_coordinator;

  /// <summary>
  /// One entry per category. Once DefalutAvatar has filled it, an entry's position equals its
  /// category id.
  /// </summary>
  private List<AvatarData> avatar_data_list = new List<AvatarData>();

  //割り当てと描き込み
  public void SetAvatarData( AvatarData in_data )
  {
    // Stores in_data as the part for its category, either replacing the part held there or
    // appending it when none is held. Costume and costume-hood parts are forced to avatar_id -1,
    // so MakeTex skips them.
    if( in_data.avatar_category_id == (int)AVATAR_CATEGORY.COSTUME || 
        in_data.avatar_category_id == (int)AVATAR_CATEGORY.COSTUMEHOOD )
    {
      in_data.avatar_id = -1;
    }
    
    // A replacement is written at index avatar_category_id, not at the position where the match
    // was found. This depends on the list being ordered by category, which DefalutAvatar sets up
    // by adding the categories in enum order.
    AvatarData avatar_data = avatar_data_list.Where( p => p.avatar_category == in_data.avatar_category ).FirstOrDefault();
    if( avatar_data == null )
    {
      //同じデータがまだ登録されていない場合
      avatar_data_list.Add( in_data );
      // An appended entry lands at the end, so its index equals its category only when parts
      // arrive in category order.
      return;
    }

    //古いデータを削除する
    avatar_data = null;
    avatar_data_list[in_data.avatar_category_id] = in_data;

    //置き換わったのがマスコットの場合は、アシスタント/ロボットがそれぞれ同じだったらロボット側を外す
    CheckSameMascot( avatar_data_list [in_data.avatar_category_id].avatar_category_id );
  }

  /// <summary>
  /// Keeps the two mascot slots from showing the same look. For example, if MASCOT_ASSIST is set to
  /// id 5 while MASCOT_ROBO already holds 5, the robo slot becomes -1. Nothing happens if the
  /// changed slot is not a mascot, has id below 0, or its partner index is past the end of the
  /// list.
  /// </summary>
  private void CheckSameMascot( int category )
  {
    if( !AvatarUtil.IsMascotCategory( category ) ) return;

    //今回変更されたカテゴリーと対になるカテゴリを取得
    int target = ( category == (int)AVATAR_CATEGORY.MASCOT_ASSIST ) ? (int)AVATAR_CATEGORY.MASCOT_ROBO : (int)AVATAR_CATEGORY.MASCOT_ASSIST;

    //念の為にはみ出さないか確認
    if( avatar_data_list.Count <= target ) return;

    //0以上ならどちらも外見を持つ
    if( avatar_data_list [category].avatar_id < 0 ) return;
    //対になるカテゴリと同じ外見かどうか確認
    if( avatar_data_list [category].avatar_id != avatar_data_list [target].avatar_id ) return;

    //対象カテゴリの外見を無し状態にしておく
    avatar_data_list [target].avatar_id = -1;
    return;
  }

  /// <summary>
  /// Passes a mascot part to the mascot coordinator together with this object's BindModule, and
  /// waits for that coroutine to finish.
  /// </summary>
  private IEnumerator LoadTexMascot( AvatarData data )
  {
    if( mascot_coordinator == null )
    {
      yield break;
    }

    yield return StartCoroutine( mascot_coordinator.LoadTextureMascot( data, bind ) );
  }

  //通常のテクスチャを取得してブラシから作る画像を取得する
  public IEnumerator MakeTex(MakeFinish callback = null)
  {
    // Categories are drawn in list order, so later parts are laid over earlier ones.
    foreach( AvatarData data in avatar_data_list )
    {
      // -1 means the category has no part, so the part takes no pack and is not blended.
      if( data.avatar_id == -1 )
      {
        continue;
      }

      // Add marks the chosen pack active, so each drawn part takes a fresh pack. With 18 packs,
      // the loop stops at the 19th drawn part.
      TexPack pack = tex_pack_list.Where( p => p.active == false ).FirstOrDefault();
      if( pack == null )
      {
        break;
      }

      //マスコットだと別途処理
      if( AvatarUtil.IsMascotCategory( data.avatar_category_id ) == true )
      {
        yield return StartCoroutine( LoadTexMascot( data ) );
      }
      else
      {
        // Decodes the part's PNG from the bind module into pack.tex. LoadImage resizes the 1×1
        // placeholder to the picture's size.
        TxmData tex_data = bind.GetData( data.GetResourcePath() );

        if( tex_data == null )
        {
          // A missing resource ends the whole coroutine. tex is left as it was, the callback is
          // not called, and packs already used stay active.
          yield break;
        }

        using( SecureFile file = new SecureFile(tex_data.ReadByte()) )
        {
          pack.tex.LoadImage( file.GetByte() );
        }

        // The depth picture is optional. Without one, pack.depth keeps whatever it held before.
        tex_data = bind.GetData( data.GetResourceDepthPath() );
        if( tex_data != null )
        {
          using( SecureFile file = new SecureFile(tex_data.ReadByte()) )
          {
            pack.depth.LoadImage( file.GetByte() );
          }
        }
      }
      // Copies both pictures into arrays, so that Get and GetDepthColor read pixels without
      // touching the textures.
      pack.Load();

      foreach( Rect rect in data.GetSetting().GetAreaList() )
      {
        Rect tex_rect = rect;

        // For a rect (0, 0, 630, 1024): left = 630, top = 1024, right = 0, bottom = 0. The loops
        // then cover the whole canvas, 645,120 pixels.
        int left = Mathf.FloorToInt( tex_rect.width + tex_rect.x );
        int top = TexSizeY - Mathf.FloorToInt( tex_rect.y );

        int right = Mathf.FloorToInt( tex_rect.x );
        int bottom = TexSizeY - Mathf.FloorToInt( tex_rect.height + tex_rect.y );

        int w = Mathf.FloorToInt( tex_rect.width );
        int h = Mathf.FloorToInt( tex_rect.height );

        int cnt = 0;
        Color type_color;
        Color color;
        // Fills temp_t and temp_d row by row from bottom to top. cnt restarts for each rect, so a
        // rect must not exceed TexPixcelMax pixels.
        for( int y = bottom; y < top; ++y )
        {
          for( int x = right; x < left; ++x )
          {
            Get( pack.tex_color, pack.tex_config, x, y, out type_color, out color );
            GetDepthColor( pack.depth_color, pack.tex_config, x, y, ref color );

            temp_t[cnt] = color;
            temp_d[cnt] = type_color;

            ++cnt;
          }
          //for
        }
        //for
        Add( tex_pack_list.IndexOf( pack ), temp_t, temp_d );
      }
      //foreach
    }
    //foreach

    yield return 0;

    // An active pack means Add has blended at least one part into the result.
    TexPack tex_pack = tex_pack_list.Where( p => p.active == true ).FirstOrDefault();

    // Nothing was drawn, so the callback runs with tex untouched.
    if( tex_pack == null )
    {
      yield return 0;
      if( callback != null ) callback();
      yield break;
    }

    // Passing result_s itself blends nothing. Add only frees every pack for the next picture.
    Add( tex_pack_list.IndexOf( tex_pack ), result_s, result_d );

    for( int y = 0; y < TexSizeY; ++y )
    {
      for( int x = 0; x < TexSizeX; ++x )
      {
        // Add has already turned rows to count from the top, so index y here is row y from the
        // top.
        int index = ( x + y * TexSizeX );

        //描き込まれているか確認
        if( result_d[index].a < 0.5f )
        {
          continue;
        }

        // Turns rows back for the texture, e.g. result row 10 goes to texture row 1014. Pixels
        // whose result_d alpha is below 0.5 keep their previous colour in tex.
        tex.SetPixel( x, Mathf.Clamp( TexSizeY - y, 0, TexSizeY - 1 ), result_s[index] );
      }
    }

    // Uploads the SetPixel changes so uiTex shows them.
    tex.Apply();

    //読み込みが終わったらメモリを削除
    GC.Collect();
    // The collect before the unload and the one after release the decoded part pixels and any
    // assets that are no longer referenced.
    Resources.UnloadUnusedAssets();
    GC.Collect();

    // uiTex stays hidden from Init until the first finished picture is ready.
    uiTex.alpha = 1f;

    yield return 0;
    if( callback != null ) callback();
  }

  /// <summary>
  /// Callback that MakeTex runs once it is done, whether or not any part was drawn.
  /// </summary>
  public delegate void MakeFinish();

  //初期化
  public void Init( bool is_my_room = false)
  {
    // Prepares everything the other methods use, in this order: cache log path, bind module,
    // target texture, static buffers, UITexture, default parts, packs, cache, and mascot
    // coordinator.
    GC.Collect();

    AvatarCacheLogFilePath = Path.Combine( BindModule.installTargetPath, AvatarCacheLogFileName );

    bind = new BindModule();

    tex = new Texture2D( TexSizeX, TexSizeY, TextureFormat.ARGB32, false );
    tex.anisoLevel = 0;

    //画像を取得する為のバッファ
    CreateMemory();

    // A UITexture must exist among the children. It is hidden until MakeTex or LoadAvatarTex
    // reveals it.
    uiTex = gameObject.GetComponentInChildren<UITexture>();
    uiTex.alpha = 0f;
    uiTex.mainTexture = tex;
    uiTex.MakePixelPerfect();

    // Runs before any other SetAvatarData call, so the list is built in enum order and each index
    // equals its category id.
    DefalutAvatar();

    tex_pack_list = new List<TexPack>();
    for( int i = 0; i < 18; ++i )
    {
      tex_pack_list.Add( new TexPack() );
    }
    // Creates cache even when no log file exists. SaveAvatar and LoadTex rely on it.
    LoadAvatarCacheLogFile();

    if( mascot_coordinator_prefab_ != null )
    {
      // The clone is moved under this object's parent. Setting transform.parent keeps the world
      // position, so the saved local position and scale are written back afterwards.
      mascot_coordinator = Instantiate( mascot_coordinator_prefab_ );

      if( transform.parent != null )
      {
        var localPos = mascot_coordinator.transform.localPosition;
        // Outside my room, the mascot is moved 170 right and 15 down from the prefab's local
        // position.
        if ( is_my_room == false ) {
          localPos = new Vector3(localPos.x + 170.0f, localPos.y + -15.0f, localPos.z);
        }
        var localScale = mascot_coordinator.transform.localScale;
        mascot_coordinator.transform.parent = transform.parent;
        mascot_coordinator.transform.localPosition = localPos;
        mascot_coordinator.transform.localScale = localScale;
      }

      mascot_coordinator.Initialize();
    }
  }

  /// <summary>
  /// Shows the cached picture for the current parts, if one exists, and returns true. Returns false
  /// and leaves tex unchanged when there is no cache entry or the file cannot be read.
  /// </summary>
  private bool LoadAvatarTex()
  {
    bool is_finish = false;
    byte[] data = LoadTex( avatar_data_list );

    if( data != null )
    {
      tex.LoadImage( data );
      tex.Apply();
      uiTex.panel.Refresh();
      uiTex.alpha = 1f;
      is_finish = true;
    }

    data = null;

    return is_finish;
  }

  /// <summary>
  /// Static, so it works without an instance. It removes only the "avatar" file, not the GUID-named
  /// cache files.
  /// </summary>
  public static void DeleteAvatarTex()
  {
    string path = Path.Combine( BindModule.installTargetPath, SaveFileName );
    File.Delete( path );
  }

  /// <summary>
  /// Allocates only the buffers that are null. Because they are static, a second instance reuses
  /// the first one's arrays, each 645,120 colours long.
  /// </summary>
  private void CreateMemory()
  {
    if( temp_t == null ) temp_t = new Color[TexPixcelMax];
    if( temp_d == null ) temp_d = new Color[TexPixcelMax];
    if( result_s == null ) result_s = new Color[TexPixcelMax];
    if( result_d == null ) result_d = new Color[TexPixcelMax];
  }

  /// <summary>
  /// Drops the shared buffers for every instance. MakeTex then needs CreateMemory, which Init
  /// calls, before it can run again.
  /// </summary>
  private void DeleteMemory()
  {
    temp_t = null;
    temp_d = null;
    result_s = null;
    result_d = null;
  }

  //削除
  public void ClearTexture()
  {
    bind.RemoveFileAll();
  }

  public IEnumerator LoadBind()
  {
    // Yields nothing, so a caller's StartCoroutine completes at once.
    yield break;
  }

  public void DefalutAvatar()
  {
    // Adds one part per category in enum order, fourteen in all, using the user's sex. BASE, EYE,
    // MOUTH and HEAD get id 0, ACCESSARY_HEAD gets id 1, and the rest get -1, which MakeTex skips.
    AvatarData data;
    data = new AvatarData();
    data.avatar_sex = GameSystem.user.parameter.sex; 
    data.avatar_category_id = (int)AVATAR_CATEGORY.BASE;
    data.avatar_id = 0;
    data.avatar_color_id = 0;
    SetAvatarData( data );

    data = new AvatarData();
    data.avatar_sex = GameSystem.user.parameter.sex; 
    data.avatar_category_id = (int)AVATAR_CATEGORY.EYE;
    data.avatar_id = 0;
    data.avatar_color_id = 0;
    SetAvatarData( data );

    data = new AvatarData();
    data.avatar_sex = GameSystem.user.parameter.sex; 
    data.avatar_category_id = (int)AVATAR_CATEGORY.MOUTH;
    data.avatar_id = 0;
    data.avatar_color_id = 0;
    SetAvatarData( data );

    data = new AvatarData();
    data.avatar_sex = GameSystem.user.parameter.sex; 
    data.avatar_category_id = (int)AVATAR_CATEGORY.COSTUMEHOOD;
    data.avatar_id = -1;
    data.avatar_color_id = 0;
    SetAvatarData( data );

    data = new AvatarData();
    data.avatar_sex = GameSystem.user.parameter.sex; 
    data.avatar_category_id = (int)AVATAR_CATEGORY.COSTUME;
    data.avatar_id = -1;
    data.avatar_color_id = 0;
    SetAvatarData( data );

    data = new AvatarData();
    data.avatar_sex = GameSystem.user.parameter.sex; 
    data.avatar_category_id = (int)AVATAR_CATEGORY.ACCESSARY_HEAD;
    data.avatar_id = 1; 
    data.avatar_color_id = 0;
    SetAvatarData( data );
    
    data = new AvatarData();
    data.avatar_sex = GameSystem.user.parameter.sex; 
    data.avatar_category_id = (int)AVATAR_CATEGORY.ACCESSARY_NECK;
    data.avatar_id = -1; 
    data.avatar_color_id = 0;
    SetAvatarData( data );
    
    data = new AvatarData();
    data.avatar_sex = GameSystem.user.parameter.sex; 
    data.avatar_category_id = (int)AVATAR_CATEGORY.HEAD_FRONT;
    data.avatar_id = -1; 
    data.avatar_color_id = 0;
    SetAvatarData( data );

    data = new AvatarData();
    data.avatar_sex = GameSystem.user.parameter.sex; 
    data.avatar_category_id = (int)AVATAR_CATEGORY.HEAD;
    data.avatar_id = 0; 
    data.avatar_color_id = 0;
    SetAvatarData( data );

    data = new AvatarData();
    data.avatar_sex = GameSystem.user.parameter.sex;
    data.avatar_category_id = (int)AVATAR_CATEGORY.HEAD_BACK;
    data.avatar_id = -1;
    data.avatar_color_id = 0;
    SetAvatarData( data );

    data = new AvatarData();
    data.avatar_sex = GameSystem.user.parameter.sex;
    data.avatar_category_id = (int)AVATAR_CATEGORY.BROOCH;
    data.avatar_id = -1;
    data.avatar_color_id = 0;
    SetAvatarData( data );

    data = new AvatarData();
    data.avatar_sex = GameSystem.user.parameter.sex;
    data.avatar_category_id = (int)AVATAR_CATEGORY.MANTLE;
    data.avatar_id = -1;
    data.avatar_color_id = 0;
    SetAvatarData( data );

    data = new AvatarData();
    data.avatar_sex = GameSystem.user.parameter.sex;
    data.avatar_category_id = (int)AVATAR_CATEGORY.MASCOT_ASSIST;
    data.avatar_id = -1;
    data.avatar_color_id = 0;
    SetAvatarData( data );
    
    data = new AvatarData();
    data.avatar_sex = GameSystem.user.parameter.sex;
    data.avatar_category_id = (int)AVATAR_CATEGORY.MASCOT_ROBO;
    data.avatar_id = -1;
    data.avatar_color_id = 0;
    SetAvatarData( data );
  }

  public void CustomAvatar()
  {
    // Uses each position i of the user's saved list as the category id, so that list must be
    // ordered by category.
    for (int i = 0; i < GameSystem.user.avatar.avatars.Count; ++i)
    {
      AvatarData data;
      data = new AvatarData();
      data.avatar_sex = GameSystem.user.parameter.sex;
      data.avatar_category_id = i;
      data.avatar_id = GameSystem.user.avatar.avatars[i].avatar_id;
      data.avatar_color_id = GameSystem.user.avatar.avatars[i].avatar_color_id;
      SetAvatarData(data);
    }
  }

  //Localに保存する
  public void SaveAvatar()
  {
    // If the same set of parts is already cached, SaveTex only refreshes its entry. The log is
    // rewritten only when SaveTex reports success.
    if( SaveTex( tex.EncodeToPNG(), avatar_data_list ) )
    {
      SaveAvatarCacheLogFile();
    }
  }

  public void Dispose()
  {
    // Stops MakeTex and any mascot loading before their textures and packs are destroyed. The
    // static buffers are kept.
    StopAllCoroutines();

    foreach( TexPack pack in tex_pack_list )
    {
      pack.Dispose();
    }

		tex_pack_list.Clear();
		tex_pack_list = null;

    bind.Dispose();

    Destroy( tex );
    tex = null;
    cache = null;
    bind = null;
    uiTex = null;

    if (mascot_coordinator != null)
    {
      mascot_coordinator.Dispose();
      mascot_coordinator = null;
    }

    Resources.UnloadUnusedAssets();
    GC.Collect();  }

  private byte[] LoadTex( List<AvatarData> in_avatar_data_list )
  {
    // The cache entry is looked up by the resource code of the active part ids. Returns null when
    // there is no entry or when decryption gives no data.
    List<AvatarID> target = GetAvatarIDList( in_avatar_data_list );
    AvatarCacheLog cache_data = cache.GetAvatarCache( target );
    target.Clear();
    target = null;
    if( cache_data == null ) return null;
    var path = cache_data.GetPath();

    // Logs only the file name, the text after the last "/".
    Debug.Log( name + " LoadTex : " + path.Substring( path.LastIndexOf( "/" ) + 1 ) );

    using( SecureFile file = new SecureFile() )
    {
      // The hyphens are removed from the resource key, and its first and second 16 characters are
      // passed to SetAesKey in that order.
      string key = GameConfig.ResourceKey.Replace( "-", string.Empty );
      AES cipher = new AES();
      cipher.SetAesKey( key.Substring( 0, 16 ), key.Substring( 16, 16 ) );
      byte[] data;
      file.Load( path, cipher, out data );
      if( data == null ) return null;

      cipher = null;
      return data;
    }
  }

  /// <summary>
  /// Returns true without writing when the same parts are already cached, and only moves their
  /// entry to the newest place. Otherwise it adds an entry, which may evict the oldest, and writes
  /// the PNG under the new entry's GUID name.
  /// </summary>
  private bool SaveTex( byte[] in_write_data, List<AvatarData> in_avatar_data_list )
  {
    List<AvatarID> target = GetAvatarIDList( in_avatar_data_list );

    if( cache.GetAvatarCache( target ) != null )
    {
      cache.UpdateAvatarCacheLog( target );
      return true;
    }

    var cache_data = cache.AddAvatarCacheLog( target );
    var path = cache_data.GetPath();

    bool is_success = false;

    using( SecureFile file = new SecureFile() )
    {
      string key = GameConfig.ResourceKey.Replace( "-", string.Empty );
      AES cipher = new AES();
      cipher.SetAesKey( key.Substring( 0, 16 ), key.Substring( 16, 16 ) );
      file.SetByte( in_write_data );
      // The result is false if the write fails, but the new entry stays in cache.
      is_success = file.Save( path, cipher, false );
    }

    return is_success;
  }

  private bool IsAvatarCacheLogFile()
  {
    return File.Exists( AvatarCacheLogFilePath );
  }

  private void LoadAvatarCacheLogFile()
  {
    // Starts from an empty cache. A missing log, a failed decryption or a header that does not
    // match the key leaves it empty, and the log is not rewritten.
    cache = new AvatarCache();
    if( IsAvatarCacheLogFile() == false ) return;

    using( SecureFile file = new SecureFile() )
    {
      string key = GameConfig.ResourceKey;
      AES cipher = new AES();
      // The log uses the key unchanged, with its halves passed in the opposite order from the
      // picture files.
      cipher.SetAesKey( key.Substring( 16, 16 ), key.Substring( 0, 16 ) );
      byte[] data;
      file.Load( AvatarCacheLogFilePath, cipher, out data );
      cipher = null;

      // The first 32 characters of the text must equal the resource key. This rejects a log
      // written with a different key.
      if( data == null || ( file.GetText().Substring( 0, 32 ) != key ) )
      {
        return;
      }

      //32(Tex Check Key) + 4(Index) + 4(Num) +  リスト個数分
      StringBuilder builder = new StringBuilder();

      // Layout: 32 characters of key, a 4-digit index at 32, a 4-digit count at 36, then the
      // entries from character 40.
      string load_data = file.GetText().Substring( 40 );

      int index = int.Parse( file.GetText().Substring( 32, 4 ) );

      int count = int.Parse( file.GetText().Substring( 36, 4 ) );

      cache.index = index;

      int offset = 0;

      for( int i = 0; i < count; ++i )
      {
        string cache_file_name = load_data.Substring( offset, 32 );//Guid
        offset += 32;

        int avatar_num = int.Parse( load_data.Substring( offset, 2 ) );
        // The entry's code keeps its two-digit count. For example, "03" gives 2 + 3 × 8 = 26
        // characters.
        int resource_num = ( 2 + avatar_num * 8 );//Num + Avatar_Num * AvatarResource
        string resource_code = load_data.Substring( offset, resource_num );
        offset += resource_num;

        cache.cache_log_list.Add( new AvatarCacheLog( cache_file_name, resource_code ) );
      }

      builder = null;
    }

    // Drops entries whose picture file is gone, then writes the log back so it matches the disk.
    cache.Adjust();

    SaveAvatarCacheLogFile();
  }

  private void SaveAvatarCacheLogFile()
  {
    //保存
    StringBuilder builder = new StringBuilder();

    // Each entry is written as its file name followed by its code, the same order that
    // LoadAvatarCacheLogFile reads.
    for( int i = 0; i < cache.cache_log_list.Count; ++i )
    {
      builder.AppendFormat( "{0:D32}{1}", cache.cache_log_list[i].cache_file_name, cache.cache_log_list[i].resource_code );
    }

    using( SecureFile file = new SecureFile() )
    {
      string key = GameConfig.ResourceKey;
      AES cipher = new AES();
      cipher.SetAesKey( key.Substring( 16, 16 ), key.Substring( 0, 16 ) );
      // Writes the header the loader checks: the key, then index and count as four digits each, so
      // 2 becomes "0002".
      file.SetText( string.Format( "{0:D32}{1:D4}{2:D4}{3}", key, cache.index, cache.cache_log_list.Count, builder.ToString() ) );
      file.Save( AvatarCacheLogFilePath, cipher, false );
      cipher = null;
    }

    builder = null;
  }

  private List<AvatarID> GetAvatarIDList( List<AvatarData> in_avatar_data_list )
  {
    // Converts with as, so the list holds the same objects, and any element that is not an
    // AvatarID becomes null.
    return in_avatar_data_list.ConvertAll<AvatarID>( p => p as AvatarID );
  }

  public Texture2D GetTex()
  {
    return tex;
  }

  public Texture2D GetDepthTex()
  {
    return tex_depth;
  }

  /// <summary>
  /// Holds one part's picture and depth picture with their pixel arrays. active marks a pack
  /// already blended into the current picture.
  /// </summary>
  public class TexPack : IDisposable
  {
    public bool active;
    public string tex_name;
    public Texture2D tex;
    public Texture2D depth;
    public Color[] tex_color;
    public Color[] depth_color;
    /// <summary>
    /// Places every part at the canvas origin at full canvas size, so canvas (x, y) maps straight
    /// to part pixel (x, y).
    /// </summary>
    public Rect tex_config = new Rect( 0, 0, 630, 1024 );

    public TexPack()
    {
      // 1×1 placeholders, until LoadImage gives them real content.
      tex = new Texture2D( 1, 1, TextureFormat.RGBA4444, false );
      depth = new Texture2D( 1, 1, TextureFormat.Alpha8, false );
    }

    /// <summary>
    /// Frees the pack for the next picture. Add calls it when a picture is finished.
    /// </summary>
    public void Entry() { active = false; }

    public void Load()
    {
      tex_color = null;
      depth_color = null;
      tex_color = tex.GetPixels();
      depth_color = depth.GetPixels();
    }

    public void Dispose()
    {
      tex_color = null;
      depth_color = null;
      Destroy( tex );
      tex = null;
      Destroy( depth );
      depth = null;
    }
  }

  [Serializable]
  public class AvatarCache : AvatarCacheList
  {
    public AvatarCache()
    {
      cache_log_list = new List<AvatarCacheLog>();
    }

    /// <summary>
    /// Walks backwards so that removing an entry does not skip the one after it.
    /// </summary>
    public void Adjust()
    {
      if( cache_log_list.Count <= 0 ) return;

      for( int i = cache_log_list.Count - 1; i >= 0; --i )
      {
        if( File.Exists( cache_log_list[i].GetPath() ) == false )
        {
          cache_log_list.Remove( cache_log_list[i] );
        }
      }
    }

    /// <summary>
    /// Keeps at most two entries. With [A, B] already held, A's file is deleted, C is appended to
    /// give [B, C], and index becomes 1. Below two entries, the new entry is just appended and
    /// index is unchanged.
    /// </summary>
    public AvatarCacheLog AddAvatarCacheLog( List<AvatarID> in_avatar_id_list )
    {
      AvatarCacheLog cache;

      if( cache_log_list.Count < 2 )
      {
        cache = new AvatarCacheLog( in_avatar_id_list );
        cache_log_list.Add( cache );
      } else
      {
        cache = cache_log_list[0];

        //一番目を消す
        if( File.Exists( cache.GetPath() ) )
        {
          File.Delete( cache.GetPath() );
        }

        cache_log_list.RemoveAt( 0 );

        cache = new AvatarCacheLog( in_avatar_id_list );
        cache_log_list.Add( cache );

        index = cache_log_list.IndexOf( cache );
      }

      return cache;
    }

    /// <summary>
    /// Moves a matching entry to the end under its old file name, so the other entry is evicted
    /// first.
    /// </summary>
    public void UpdateAvatarCacheLog( List<AvatarID> in_avatar_id_list )
    {
      var cache = GetAvatarCache( in_avatar_id_list );
      if( cache != null )
      {
        string cache_file_name = cache.cache_file_name;
        cache_log_list.Remove( cache );
        cache_log_list.Add( new AvatarCacheLog( cache_file_name, in_avatar_id_list ) );
      } else
      {
        cache_log_list.Add( new AvatarCacheLog( in_avatar_id_list ) );
      }
    }

    /// <summary>
    /// The lookup key is a two-digit count of the active ids followed by their resource ids. For
    /// example, three active parts give "03" and three codes. SingleOrDefault throws if two entries
    /// share a code.
    /// </summary>
    public AvatarCacheLog GetAvatarCache( List<AvatarID> in_avatar_id_list )
    {
      List<AvatarID> avatar_id_list = in_avatar_id_list.Where( p => p.active == true ).ToList();

      StringBuilder builder = new StringBuilder();
      builder.AppendFormat( "{0:D2}", avatar_id_list.Count );

      foreach( AvatarID avatar_id in avatar_id_list )
      {
        builder.Append( avatar_id.GetResourceID() );
      }

      return cache_log_list.SingleOrDefault( p => p.resource_code == builder.ToString() );
    }

    public string GetAvatarCacheFileNama( List<AvatarID> in_avatar_id_list )
    {
      AvatarCacheLog cache = cache_log_list.SingleOrDefault( p => p.Equals( in_avatar_id_list ) == true );
      return cache != null ? cache.cache_file_name : null;
    }

    public AvatarCacheList Get()
    {
      return this;
    }

    ~AvatarCache() { }
  }

  public class AvatarCacheList
  {
    /// <summary>
    /// Position of the entry added by the latest eviction. It is kept in the log header.
    /// </summary>
    public int index;
    public List<AvatarCacheLog> cache_log_list;

    public AvatarCacheList() { }

    ~AvatarCacheList()
    {
      cache_log_list.Clear();
      cache_log_list = null;
    }
  }

  [Serializable]
  public class AvatarCacheLog
  {
    public string cache_file_name;
    public string resource_code;
    public List<AvatarID> avatar_id_list;

    /// <summary>
    /// Rebuilds an entry from the log. Fifteen placeholder ids are created, one per slot, and the
    /// parts decoded from the code are then written over them by category.
    /// </summary>
    public AvatarCacheLog( string in_cache_file_name, string in_resource_code )
    {
      avatar_id_list = new List<AvatarID>();

      for( int i = 0; i < 15; ++i )
      {
        AvatarID avatar_id = new AvatarID( 0, i );
        avatar_id_list.Add( avatar_id );
      }

      cache_file_name = in_cache_file_name;
      resource_code = in_resource_code;
      // A code of length 26 gives (26 - 2) / 8 = 3 parts, read at offsets 2, 10 and 18.
      Set( (resource_code.Length - 2) / AvatarResourceSize );
    }

    /// <summary>
    /// Shares the caller's list and builds the code from its active ids. The GUID with hyphens
    /// removed gives the 32-character file name that the log layout expects.
    /// </summary>
    public AvatarCacheLog( List<AvatarID> in_avatar_id_list )
    {
      avatar_id_list = in_avatar_id_list;

      List<AvatarID> avatar_id = avatar_id_list.Where( p => p.active == true ).ToList();

      resource_code = string.Format( "{0:D2}", avatar_id.Count );
      foreach( AvatarID id in avatar_id ) { resource_code += id.GetResourceID(); }

      cache_file_name = Guid.NewGuid().ToString().Replace( "-", string.Empty );
    }

    /// <summary>
    /// Same as above, but it keeps an existing file name, so the cached picture stays where it is.
    /// </summary>
    public AvatarCacheLog( string in_cache_file_name, List<AvatarID> in_avatar_id_list )
    {
      avatar_id_list = in_avatar_id_list;

      List<AvatarID> avatar_id = avatar_id_list.Where( p => p.active == true ).ToList();

      resource_code = string.Format( "{0:D2}", avatar_id.Count );
      foreach( AvatarID id in avatar_id ) { resource_code += id.GetResourceID(); }

      cache_file_name = in_cache_file_name;
    }

    public string GetPath()
    {
      return Path.Combine( BindModule.installTargetPath, cache_file_name );
    }

    /// <summary>
    /// A decoded part whose category is past the fifteen slots is logged and skipped.
    /// </summary>
    void Set( int range )
    {
      for( int i = 0; i < range; ++i )
      {
        AvatarData data = new AvatarData();
        data.SetResourceID( resource_code.Substring( 2 + i * AvatarResourceSize, AvatarResourceSize ) );

        if( avatar_id_list.Count <= data.avatar_category_id )
        {
          Debug.LogWarning( "Invalid argument." );
          continue;
        }

        avatar_id_list[data.avatar_category_id] = data as AvatarID;
      }
    }
  }
}
}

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

    // A depth alpha of 0.25 gives a shade of 0.75, so red 0.8 becomes 0.6. Alpha is unchanged.
    float shade = 1f - depth[index].a;
    color = new Color( color.r * shade, color.g * shade, color.b * shade, color.a );
  }

  /// <summary>
  /// Maps a canvas pixel to an index into a part's pixel array, offset by cfg and laid out in rows
  /// of cfg.width. For example, with cfg (0, 0, 630, 1024), (5, 2) gives 5 + 2 × 630 = 1265.
  /// Returns -1 outside cfg, for a null array, or past the array's end, so a 1×1 placeholder has
  /// only index 0.
  /// </summary>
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
      // No pack is active yet, so this is the first part of a picture and the canvas starts clear.
      // This check must come before the pack is marked active below.
      System.Array.Clear( result_s, 0, result_s.Length );
      System.Array.Clear( result_d, 0, result_d.Length );
    }

    for( int i = 0; i < TexPixcelMax; ++i )
    {
      if( d[i].a < 0.5f ) continue;

      int x = i % TexSizeX;
      int y = i / TexSizeX;
      // Turns rows to count from the top. For example, i = 630 is x 0, y 1, which goes to r = 1022
      // × 630.
      int r = ( TexSizeY - 1 - y ) * TexSizeX + x;

      Color src = t[i];
      Color dst = result_s[r];
      // Lays the part over the canvas. With a source of red 1 and alpha 0.5 over a blue canvas of
      // alpha 1: a = 1, r = 0.5, b = 0.5.
      float a = src.a + dst.a * ( 1f - src.a );
      result_s[r] = ( a <= 0f ) ? Color.clear : new Color(
        ( src.r * src.a + dst.r * dst.a * ( 1f - src.a ) ) / a,
        ( src.g * src.a + dst.g * dst.a * ( 1f - src.a ) ) / a,
        ( src.b * src.a + dst.b * dst.a * ( 1f - src.a ) ) / a,
        a );
      result_d[r] = d[i];
    }

    // Marks the pack as used, which moves MakeTex's search for a free pack on to the next one.
    tex_pack_list[index].active = true;
  }
}
}
