/*
 * Shows a number made of sprites that pops in, rises and fades. PlayPop and PlayPopAction activate
 * the object and start a legacy curve animation that drives anim_tween_value_, and Update turns
 * that value into the uniform scale each frame. After 0.15 s, an iTween moves the object up by 100
 * × vector while LabelUpdate fades its alpha. On completion, End destroys the object, while
 * EndAction returns it to the scene pool. The Set methods forward to the wrapped SpriteNumber.
 */
using UnityEngine;
using System.Collections;
using Academy;

// ポップアップのインスペクター
namespace Academy.UI {
public class SpriteNumPop : MonoBehaviour {
  /// <summary>
  /// Must stay public and keep this exact name, because SetCurve binds the clip to it by the string
  /// "anim_tween_value_". It starts at 0, so the object has zero scale until the curve runs.
  /// </summary>
  public float anim_tween_value_ = 0;           // カーブを参照するアニメーション用の値
  [SerializeField]
  private Common.SpriteNumber sprite_num_ = null;
  [SerializeField]
  private AnimationCurve anima_curve_ = null;   // 再生するアニメーションカーブ

  [SerializeField]
    private float vector = 1.0f;
  [SerializeField]
    private float time_scale = 1.0f;
  [SerializeField]
  private float alpha_time_scale = 2.0f;  // アルファ値を変更し始める時間
  private float life_time_ = 1.0f; // スプライトの生存時間
  private float delay_ = 0;
  private float alpha_ = 1.0f;
  private float scale_motion_time_;

  /// <summary>
  /// A component built with new has no native object, so Unity's bool check treats it as missing.
  /// The first ScaleStart therefore adds a real Animation.
  /// </summary>
  private Animation animation_ = new Animation();  // アニメーションクリップ
  private AnimationClip anima_clip_;          // アニメーション

  private float life_time = 1.0f;
  private float delay_time = 0f;

  // 使用する深度の設定
  public void SetDepth(int depth) {
    sprite_num_.SetDepth(depth);
  }

  // スプライトの初期化
  public void SpriteInit( int digit ) {
      sprite_num_.Initialize( digit );
  }

  // スプライトを設定したい番号に変更
  public void SetNum( int num ) {
    sprite_num_.SetNum( num );
    alpha_ = 1.0f;
    sprite_num_.SetAlpha( alpha_ );
  }

  public void SetSpriteSize( int in_w, int in_h )
  {
    sprite_num_.SetSpriteSize( in_w, in_h );
  }
  
  public void AlignmentSprites()
  {
    sprite_num_.AlignmentSprites();
  }

  public void PlayPopAction()
  {
    gameObject.SetActive(true);

    ScaleStart();

    // The rise begins 0.15 s after the scale animation. Invoke finds MoveStartAction by name, so
    // renaming that method silently stops the move.
    Invoke("MoveStartAction", 0.15f);
  }

  // ポップを再生する
  public void PlayPop() {
    gameObject.SetActive(true);
    ScaleStart();

    Invoke("MoveStart", 0.15f);
  }

  public void SetColor( Color color )
  {
    sprite_num_.SetColor( color );
  }

  public void SetSpriteName( string sprite_name )
  {
    sprite_num_.SetSpriteName( sprite_name );
  }

  // ポップが出現して上へ行く処理
  void MoveStartAction() {
    life_time_ = life_time / time_scale;
    Vector3 position = transform.localPosition;

    Hashtable hash = new Hashtable();
    hash.Add("y", position.y + 100 * vector);
    hash.Add("alpha", 0);
    hash.Add("time", life_time);
    hash.Add("delay", delay_time);
    hash.Add("islocal", true);
    // iTween calls LabelUpdate by name on every tween frame, and calls EndAction on this object
    // when the move completes.
    hash.Add("onupdate", "LabelUpdate");
    hash.Add("oncomplete", "EndAction");
    hash.Add("oncompletetarget", gameObject);
    hash.Add("easetype", iTween.EaseType.easeOutCubic);

    iTween.MoveTo( gameObject, hash);
  }

  // ポップが出現して上へ行く処理
  void MoveStart() {
    life_time_ = life_time;
    Vector3 position = transform.localPosition;

    Hashtable hash = new Hashtable();
    hash.Add("y", position.y + 100 * vector);
    hash.Add("alpha", 0);
    hash.Add("time", life_time);
    hash.Add("delay", delay_time);
    hash.Add("islocal", true);
    hash.Add("onupdate", "LabelUpdate");
    hash.Add("oncomplete", "End");
    hash.Add("oncompletetarget", gameObject);
    hash.Add("easetype", iTween.EaseType.easeOutCubic);

    iTween.MoveTo( gameObject, hash);
  }

  void ScaleStart() {
    if (anima_curve_ != null) {
      if (animation_ == false) {
        // アニメーションがなかったらアニメーションコンポーネントを追加する
        animation_ = gameObject.AddComponent<Animation>();
      }
      anim_tween_value_ = 0;

      // アニメーションクリップを作成、アニメーションコンポーネントに追加
      anima_clip_ = new AnimationClip();
      anima_clip_.legacy = true;
      anima_clip_.SetCurve("", typeof(SpriteNumPop), "anim_tween_value_", anima_curve_);
      animation_.AddClip( anima_clip_, "Move");

      // アニメーション再生
      animation_.Play("Move");
    }
  }

  void ScaleRemotion( ) {
    Hashtable hash = new Hashtable();
    hash.Add("x", 1);
    hash.Add("y", 1);
    hash.Add("time", scale_motion_time_);
    hash.Add("islocal", true);
    iTween.ScaleTo( gameObject, hash );
  }

  // プール系のが使われたとき用
  void EndAction() {
    // Resetting the fade state lets a pooled instance start a fresh fade when it is reused.
    alpha_    = 1.0f;
    delay_    = 0.0f;
    iTween.Stop( gameObject );

    GameSystem.scene_controller.PoolDespown( transform );
  }

  // ポップの終了時
  void End() {
    alpha_    = 1.0f;
    delay_    = 0.0f;
    iTween.Stop( gameObject );
    Destroy( gameObject );
  }

  // アルファ値を変更し始める秒数を設定できる
  void LabelUpdate() {
    // Worked example with life_time_ 1 and scale 2: nothing happens for 0.5 s. Then, at alpha 1
    // with a 0.016 s frame, alpha drops by 0.016 × 2 / 1 × 2 = 0.064, so it falls fastest while
    // still opaque.
    delay_ += Time.deltaTime;
    if (delay_ < life_time_ / alpha_time_scale) {
      return;
    }

    alpha_ -= Time.deltaTime * alpha_time_scale / life_time_ * (alpha_ + 1);
    sprite_num_.SetAlpha(alpha_);
  }

  // 毎フレーム
  void Update () {
    // This overwrites localScale every frame, so any other scale change on this object is replaced
    // by the curve value.
    Vector3 scale = Vector3.one * anim_tween_value_;
    transform.localScale = scale;
  }

  ///<summary>
  //戦闘画面かどうか
  //</summary>
  public void SetBattleScene( bool _is_battle, bool _is_check )
  {
      if( sprite_num_ != null )
      {
          sprite_num_.is_battle = _is_battle;
          sprite_num_.is_check = _is_check;
      }
  }

  ///<summary>
  //スプライトができるかの確認
  //</summary>
  public bool GetSpriteCheck()
  {
    // Returns false when no SpriteNumber is assigned, without calling into it.
    return sprite_num_ != null && sprite_num_.CheckSpriteName();
  }
}}
