/*
 * Controls a popup that shows a character, a book, a text label and a speech balloon. Callers show
 * or hide the character and the book, set the text and the panel depth, and run LoadTexture as a
 * coroutine on a host MonoBehaviour to fill in the character's texture. The balloon opens by
 * tweening its scale up from zero and closes by tweening it down to zero. When closing finishes,
 * iTween calls CloseBalloonComplete, which runs the callback that was stored when the close
 * started.
 */
using UnityEngine;
using System.Collections;
using Academy;
using System.Collections.Generic;
using Academy.Prophecy;
using Academy.Common;

namespace Academy.Prophecy {

/// <summary>
/// 
/// ジャンR表示用
/// 
/// </summary>
public class AnswerPopupJyan : MonoBehaviour {

    //! テキスト
    [SerializeField]
    private UILabel	jyan_text_;
    //! バインダーテキストジャン
    [SerializeField]
    private SetBinderTexture	jean_binder_;
    //! 吹き出し部分
    [SerializeField]
    private GameObject jyan_balloon_object_;
    //! 本
    [SerializeField]
    private GameObject book_object_;
    //! ジャン
    [SerializeField]
    private GameObject jyan_base_object_;

    /// <summary>
    /// 
    /// テクスチャ読み込み
    /// 
    /// Coroutineで処理したかったのでメソッド化
    /// 
    /// </summary>
    /// <param name="in_mono">in_mono.</param>
    public IEnumerator LoadTexture( MonoBehaviour in_mono ){
		// The host passed in runs the binder's load coroutine, and this method waits for it to
		// finish; the callback calls Apply on the loaded result before control returns.
		yield return in_mono.StartCoroutine(jean_binder_.LoadTexture( TextureList.GetFileName("TEACHER_JEAN"), ( p )=>{p.Apply();}, in_mono ));
	}
	//	ジャンの表示、非表示
    public void JyanBaseActive( bool active ){
        jyan_base_object_.SetActive( active );
    }
    //	本の表示、非表示
    public void BookBaseActive( bool active ){
        book_object_.SetActive( active );
    }
    //	テキスト制御
    public void SetJyanText( string text ){
        jyan_text_.text = text;
    }
    //! ジャン移動アニメーション
    [SerializeField]
    private MoveCurveAnimation jyan_move_;
    //! ジャン移動アニメーションプロパティ
    public MoveCurveAnimation jyan_move{
        get{ return jyan_move_; }
    }

    /// <summary>
    /// 
    /// 吹き出しのバランス調整用Panel
    /// 
    /// </summary>
    [SerializeField]
    private UIPanel jyan_base_panel_;

    /// <summary>
    /// 
    /// パネルデプス設定 
    /// 
    /// </summary>
    /// <param name="in_depth">In depth.</param>
    public void SetBasePanelDepth( int in_depth ){
        jyan_base_panel_.depth = in_depth;
    }

    /// <summary>
    /// 
    /// 吹き出しを出現させるアニメーション
    /// 
    /// </summary>
    public void BalloonPopAnima(){
        // The scale is reset to one first because ScaleFrom tweens from the given scale to the
        // current scale. If a previous close left the balloon at zero, skipping this would tween
        // from zero to zero and the balloon would stay invisible.
        jyan_balloon_object_.transform.localScale = Vector3.one; 
        jyan_balloon_object_.SetActive( true );
        Hashtable param = new Hashtable();
        param.Clear();
        param.Add("islocal",true);
        param.Add("scale", Vector3.zero );
        param.Add("time", 0.5f);
        param.Add("easetype", iTween.EaseType.easeOutQuint);
        iTween.ScaleFrom( jyan_balloon_object_ , param );
    }

    /// <summary>
    /// 
    /// 吹き出しを閉じるアニメーション
    /// 
    /// </summary>
    /// <param name="in_end">In end.</param>
     private System.Action balloon_close_end_;
    /// <summary>
    /// Only one pending callback is kept, so a second close started before the first finishes
    /// replaces the earlier callback.
    /// </summary>
    public void CloseBalloonPopAnima( System.Action in_end ){
        balloon_close_end_ = in_end;
        // Setting the current scale to zero makes zero the tween's target, so ScaleFrom with a
        // scale of one shrinks the balloon from full size to nothing over 0.2 seconds.
        jyan_balloon_object_.transform.localScale = Vector3.zero;
        Hashtable param = new Hashtable();
        param.Clear();
        param.Add("islocal",true);
        param.Add("scale", Vector3.one );
        param.Add("time", 0.2f);
        param.Add("easetype", iTween.EaseType.easeOutQuint);
        // iTween finds the completion method by this string and calls it on oncompletetarget, so
        // renaming CloseBalloonComplete would quietly stop the callback from running.
        param.Add("oncomplete", "CloseBalloonComplete");
        param.Add("oncompletetarget", this.gameObject );

        iTween.ScaleFrom( jyan_balloon_object_ , param );
    }

    /// <summary>
    /// Called by iTween by name when the close tween ends; a null callback is skipped.
    /// </summary>
    void CloseBalloonComplete() {
        if( balloon_close_end_ != null) {
            balloon_close_end_();
        }
    }
}
}
