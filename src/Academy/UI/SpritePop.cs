/*
 * Plays a one-second pop effect as soon as the object starts. The first entry's Animation plays a
 * legacy curve that drives critical_value_. Each frame, Update uses that value as the first
 * sprite's scale and sets every entry's alpha to 2 minus it. After one second, End stops tweens
 * and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Academy;

// ポップアップのインスペクター
namespace Academy.UI {
public class SpritePop : MonoBehaviour {
  private const int max_value_ = 2;
  /// <summary>
  /// The curve binds to this field by the string name "critical_value_", so the field must stay
  /// public and keep that name.
  /// </summary>
  public float critical_value_ = 0;     // カーブを参照するアニメーション用の値
  public float back_value_ = 0;           // カーブを参照するアニメーション用の値
 
  // スプライトやアニメーションの情報を格納するクラス
  [System.Serializable]
  private class AnimationObject {
    public UISprite sprite                    ;   // スプライト
    public AnimatedAlpha anima_alpha          ;   // アニメーションアルファ
    public AnimationCurve anima_curve         ;   // 再生するアニメーションカーブ
    public Animation animation = new Animation();  // アニメーションクリップ
    public AnimationClip anima_clip;          // アニメーション
  };
  [SerializeField]
  private List<AnimationObject> anima_objs_  = new List<AnimationObject>();

  private float scale_motion_time_;

  // 使用する深度の設定
  public void SetDepth(int depth) {
    for (int i = 0; i < anima_objs_.Count; ++i) {
      anima_objs_[i].sprite.depth = depth;
    }
  }

  // ポップを再生する
  public void PlayPop() {
    gameObject.SetActive(true);
    ScaleStart();
    // End runs one second later, found by name, whatever the length of the curve.
    Invoke( "End", 1 );
  }

  void ScaleStart() {
    // Needs at least one entry in anima_objs_, because both this method and Update index element
    // 0.
    if (anima_objs_[0].anima_curve != null) {
      if (anima_objs_[0].animation == false) {
        // アニメーションがなかったらアニメーションコンポーネントを追加する
        anima_objs_[0].animation = gameObject.AddComponent<Animation>();
      }
      critical_value_ = 0;

      // アニメーションクリップを作成、アニメーションコンポーネントに追加
      anima_objs_[0].anima_clip = new AnimationClip();
      anima_objs_[0].anima_clip.legacy = true;
      anima_objs_[0].anima_clip.SetCurve("", typeof(SpritePop), "critical_value_", anima_objs_[0].anima_curve);
      anima_objs_[0].animation.AddClip( anima_objs_[0].anima_clip, "Move");

      // アニメーション再生
      anima_objs_[0].animation.Play("Move");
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

  // ポップの終了時
  void End() {
    iTween.Stop( gameObject );
    Destroy( gameObject );
  }

  // 毎フレーム
  void Update () {
    Vector3 scale = Vector3.one * critical_value_;
    anima_objs_[0].sprite.transform.localScale = scale;
    for (int i = 0; i < anima_objs_.Count; ++i) {
      // Example: a curve value of 1.2 gives alpha 0.8, and a value of 0 gives alpha 2.
      anima_objs_[i].anima_alpha.alpha = max_value_ - critical_value_;
    }
  }

  // 初期化時
  void Start() {
    PlayPop();
  }
}}
