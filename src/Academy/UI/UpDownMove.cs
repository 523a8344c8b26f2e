/*
 * Makes the object bob by tweening its local y up by move_ over time_ with the chosen loop type.
 * When is_default_pos_ or debug_ is set, the rest position is recorded in default_pos_ and
 * restored before moving. OnEnable can reset the motion in debug mode and start it when start_ is
 * set.
 */
using UnityEngine;
using System.Collections;

// ゆらゆら揺れる処理
namespace Academy.UI {
public class UpDownMove : MonoBehaviour {
  [SerializeField]
  private float time_ = 1;
  [SerializeField]
  private float delay_ = 0;
  [SerializeField]
  private float move_ = 20;
  [SerializeField]
  private LoopType loop_type_ = LoopType.PingPong;
  [SerializeField]
  private bool start_ = false;
  [SerializeField]
  private bool debug_ = false;
  [SerializeField]
  private bool is_default_pos_ = false;

  /// <summary>
  /// Guards MoveStart so repeated calls do not stack extra tweens.
  /// </summary>
  private bool is_play_ = false;
  private Vector3 default_pos_;

  // ループの種類
  [System.Serializable]
  private enum LoopType {
    None     = 0,
    Loop     = 1,
    PingPong = 2,
  }

  // 動かしはじめ
  public void MoveStart() {

    if( is_play_ ) {
      return;
    }

    if( is_default_pos_ ) {
      // A y of exactly 0 counts as not yet recorded, so a rest position at y 0 is recorded again
      // each time instead of being restored.
      if( default_pos_.y != 0 ) {
        transform.localPosition = default_pos_;
      } else {
        default_pos_ = transform.localPosition;
      }
    }

    Hashtable hash = new Hashtable();
    // Without is_default_pos_ or debug_, default_pos_ is never set, so the target is move_ above
    // the current y.
    float vec_y = ( is_default_pos_ || debug_ ? default_pos_.y : transform.localPosition.y ) + move_;
    hash.Add( "y", vec_y );
    hash.Add( "time", time_ );
    hash.Add( "delay", delay_ );
    hash.Add( "islocal", true );
    // LoopType.None adds no looptype, so the tween plays once.
    switch( loop_type_ ) {
    case LoopType.Loop:
      hash.Add( "looptype", iTween.LoopType.loop );
      break;
    case LoopType.PingPong:
      hash.Add( "looptype", iTween.LoopType.pingPong );
      break;
    }
    hash.Add( "easetype", iTween.EaseType.easeInOutQuad );
    iTween.MoveTo( gameObject, hash );

    is_play_ = true;
    // is_play_ is set before enabled, so if enabling triggers OnEnable, its MoveStart call returns
    // early.
    enabled  = true;

  }

  // 動きを止める
  public void MoveStop() {
    iTween.Stop( gameObject );
    is_play_ = false;
  }

  /// <summary>
  /// Pause and Resume act on every iTween on this object and leave is_play_ as it is.
  /// </summary>
  public void Pause() {
    iTween.Pause( gameObject );
  }

  public void Resume() {
    iTween.Resume( gameObject );
  }

  public void Restart() {
    // Without a recorded default_pos_, this moves the object to the local origin before
    // restarting.
    transform.localPosition = default_pos_;
    is_play_ = false;
    MoveStop();
    MoveStart();
  }

  // 有効化されたとき
  void OnEnable() {
    // デバッグ時
    if( debug_ ) {
      // ポジションの記録
      if( default_pos_.y != 0 ) {
        transform.localPosition = default_pos_;
      } else {
        default_pos_ = transform.localPosition;
      }
      MoveStop();
      is_play_ = false;
    }
    // 始まりの動き
    if( start_ ) {
      MoveStart();
    }
  }
}}
