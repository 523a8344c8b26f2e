/*
 * Runs a ticker that shows the strings in text_data_ one at a time on pooled labels. Update keeps
 * a head label and a next label. The head is spawned at x 320, eased to stop_pos_ − 2 over 1.2 s,
 * and held there for default_stop_time_ seconds. It then scrolls left until it is its own width
 * past stop_pos_, and one second later it is despawned. The next label then becomes the head.
 * PutOnInfomation and PutBackInfomation push and pop whole text lists on a stack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Academy.UI {
  public class TimeLineScroll : MonoBehaviour {
    [SerializeField]
    private float scroll_speed_= 1;
    [SerializeField]
    private bool system_time_line_ = false;
    [SerializeField]
    private float default_stop_time_ = 3;
    [SerializeField]
    private float stop_pos_ = 5;
    [SerializeField]
    private List<string> text_data_ = new List<string>();
    [SerializeField]
    private GameObject text_obj_;
    [SerializeField]
    private Transform text_parent_;
    // 始まりの色
    string collar_ = "[ffffff]";
    string collar_end_ = "[-]";

    // textリスト
    private float stop_time_ = 0;
    List<UILabel> text_list_ = new List<UILabel>();

    // スクロール待ち
    float remove_time_ = 0;

    // tween再生中?
    bool tween_active_ = false;
    private UILabel.Overflow overflow_;

    // textの番号
    private int text_index_ = 0;
    // 上書きされて保存されたリスト
    List<List<string>> resave_texts_ = new List<List<string>>();

    /// <summary>
    /// Sets the colour tag that SpawnTextList places before each string; collar_end_ closes it.
    /// </summary>
    public void SetCollar( string str )
    {
      collar_ = str;
    }

    // テキストのリスト
    public void SetTextList( List<string> text_data ) {
      text_index_ = 0;
      text_data_ = text_data;
    }

    // オーバーフローの変更
    public void SetOverflow( UILabel.Overflow in_over_flow ) {
      overflow_ = in_over_flow;
    }

    // 文を上書きする処理
    public void PutOnInfomation( List<string> text_data ) {
      // The current list is saved on resave_texts_ so that PutBackInfomation can restore it.
      text_index_ = 0;
      resave_texts_.Add( text_data_ );
      text_data_ = text_data;
      ChangeText();
    }

    // 上書きしていた情報を戻す処理
    public void PutBackInfomation() {
      text_index_ = 0;
      // Needs at least one earlier PutOnInfomation; with an empty stack the index is −1 and this
      // throws.
      text_data_ = resave_texts_[resave_texts_.Count - 1];
      resave_texts_.Remove( text_data_ );
      ChangeText();
    }

    // 情報のリセット
    public void ResetAll() {
      // With the list empty, Update returns at once. The labels are parked left of the removal
      // line until new text arrives, and are then despawned after one second.
      text_data_ = new List<string>();
      remove_time_ = 0;
      text_index_ = 0;
      stop_time_ = default_stop_time_;
      foreach( UILabel l in text_list_ ) {
        Vector3 pos = Vector3.zero;
        pos.x = -l.width * 2 - 100;
        l.transform.localPosition = pos;
      }
    }

    // 文の変更
    void ChangeText() {
      // The head label at index 0 keeps its text; the labels after it take the first string,
      // without colour tags. Throws if text_data_ is empty.
      for( int i = 1; i < text_list_.Count; ++i ) {
        text_list_[ i ].text = text_data_[ 0 ];
      }
    }

    // テキストの生成
    void SpawnTextList() {
      // Strings are used in order and wrap around, so a list of 3 gives indices 0, 1, 2, 0 and so
      // on.
      SpawnText( collar_ + text_data_[ text_index_ ] + collar_end_  );
      ++text_index_;
      if( text_index_ >= text_data_.Count ) {
        text_index_ = 0;
      }
    }
    
    // テキストの生成
    void SpawnText( string text ) {
      
      Transform obj = null;
      if( system_time_line_ )
      {
        GameObject temp_obj = text_obj_.transform.gameObject;
        // The pool chosen here must match the one in Despawn, so system_time_line_ should not
        // change while labels exist.
        obj = GameSystem.system_pool_manager.PoolObjectCreate( temp_obj.transform );
      }
      else
      {
        GameObject temp_obj = text_obj_.transform.gameObject;
        obj = GameSystem.scene_controller.PoolObjectCreate( temp_obj.transform );
      }

      obj.parent = text_parent_;

      obj.localScale = Vector3.one;
      obj.localPosition = Vector3.zero;

      UILabel label       = obj.GetComponent< UILabel >();
      label.text          = text;
      // The width counts the colour tags too. Example: "Hello" becomes 16 characters, and at font
      // size 24 the width is 16 × 13 = 208.
      label.width         = ( text.Length * ( label.fontSize - 11 ) );
      label.overflowMethod = overflow_;

      text_list_.Add( label );
      Vector3 pos = Vector3.zero;
      pos.x += 320;
      obj.localPosition = pos;
    }

    // データの削除
    void Despawn( Transform obj ) {
      if( system_time_line_ )
      {
        GameSystem.system_pool_manager.PoolDespown( obj );
      }
      else
      {
        GameSystem.scene_controller.PoolDespown( obj );
      }
    }

    // 毎フレーム
    void Update() {
      // 何も文字列がはいってない
      if( text_data_.Count == 0 ) {
        return;
      }
      // 最初の生成を行う
      if( text_list_.Count == 0 ) {
        // On the first frame this spawns the head, and the Count <= 1 check below spawns a second
        // label right away, which waits at x 320.
        SpawnTextList();
      }
      // 最初のが破棄されていたら終了
      if( text_list_[ 0 ] == null ) {
        return;
      }

      // 文字列が左端まで行ったら削除する
      Vector3 pos = text_list_[ 0 ].transform.localPosition;
      // Example: with width 208 and stop_pos_ 5, the head counts as gone once x ≤ −213.
      if( pos.x <= -text_list_[ 0 ].width + stop_pos_ - 10 ) {
        remove_time_ += Time.deltaTime;
        if( remove_time_ < 1 ) {
          return;
        }
        remove_time_ = 0;

        // スクロールのフラグを解除し、停止時間を初期化する
        tween_active_ = false;
        stop_time_     = default_stop_time_;

        // listの更新に伴い、順番を交代し生成する
        Despawn( text_list_[ 0 ].transform );
        text_list_.Remove( text_list_[ 0 ] );
      }
      // 文が一つならもう一つ生成する
      if( text_list_.Count <= 1 ) {
        // ここで停止しておく
        stop_time_ = default_stop_time_;
        SpawnTextList();
      }

      // 最初の文が止まる場所になっていたら
      pos = text_list_[ 0 ].transform.localPosition;
      // The tween target lies 2 below stop_pos_, so the head pauses here as it arrives, until
      // stop_time_ runs out.
      if( pos.x < stop_pos_ && stop_time_ > 0 ) {
        stop_time_ -= Time.deltaTime;
        return;
      }
      
      // 指定箇所まで移動する
      if( text_list_[ 0 ].transform.localPosition.x <= stop_pos_ ) {
        pos = text_list_[ 0 ].transform.localPosition;
        pos.x -= scroll_speed_ * Time.deltaTime;
        text_list_[ 0 ].transform.localPosition = pos;
      } else {
        // tween_active_ stops a new MoveTo from starting on each frame while the head is still to
        // the right of stop_pos_.
        if( !tween_active_ ) {
          Hashtable hash = new Hashtable();
          hash.Add( "x", stop_pos_ - 2 );
          hash.Add( "time", 1.2f );
          hash.Add( "islocal", true );
          hash.Add( "easetype", iTween.EaseType.easeOutCubic );
          iTween.MoveTo( text_list_[ 0 ].gameObject, hash );

          tween_active_ = true;
        }
      }
    }
    
    // 初期化時
    void Start() {
      stop_time_ = default_stop_time_;
    }
  }

}
