/*
 * Class room SNS panel with a time line of tweets, an introduction button whose press and release
 * go to push_press and push_release, and three share buttons. Preparation sets the time line
 * colour and binds the introduction button; SetSnsText fills the share texts from the text tables
 * and SetTweetData replaces the time line lines. OnDestroy detaches the button delegates and drops
 * the owner's callbacks.
 */
namespace Academy.ClassRoom
{
  using System.Collections.Generic;
  using Academy;
  using API;
  using GameTextBank;
  using UI;
  using UnityEngine;

  public class ClassSNS : ClassRoomObjectBase
  {
    public PushDelegate push_press { get; set; }
    public PushDelegate push_release { get; set; }

    [SerializeField]
    private TimeLineScroll time_line_ = null;

    [SerializeField]
    private UIPanel main_panel_ = null;

    [SerializeField]
    private UIPanel time_line_panel_ = null;

    [SerializeField]
    private UIPanel button_panel_ = null;

    [SerializeField]
    private ButtonTemplate introduction_button_ = null;

    [SerializeField]
    private SNSButton twiter_button_ = null;

    [SerializeField]
    private SNSButton facebook_button_ = null;

    [SerializeField]
    private SNSButton line_button_ = null;

    public TimeLineScroll time_line { get { return time_line_; } }

    public override void Preparation(ClassRoomController in_controller)
    {
      base.Preparation(in_controller);
      // The time line starts with this colour string; SetTweetData switches it to another before
      // writing tweets.
      time_line_.SetCollar("[000000]");
      introduction_button_.SetPressDelegate(new ButtonTemplate.PushDelegate(PushButton));
      introduction_button_.SetReleaseDelegate(new ButtonTemplate.PushDelegate(PushRelease));
    }

    public void SetSnsText(int in_graduating, int in_class_id)
    {
      // Each table text gets the graduating number as argument 0 and the class id as argument 1,
      // so SetSnsText(5, 3) puts 5 at {0} and 3 at {1}.
      twiter_button_.SetText(string.Format(GameTextList.GetTable("Twitter", "TW_CLASS_ROOM").text, in_graduating, in_class_id));
      facebook_button_.SetText(string.Format(GameTextList.GetTable("Facebook", "FB_CLASS_ROOM").text, in_graduating, in_class_id));
      line_button_.SetText(string.Format(GameTextList.GetTable("LINE", "LINE_CLASS_ROOM").text, in_graduating, in_class_id));
    }
    /// <summary>
    /// ツイート情報のセットを行う
    /// </summary>
    public void SetTweetData(ClassTweetData in_tweet_data)
    {
      // Null data or a null tweet list leaves the time line as it was; an empty list still reaches
      // SetTextList.
      if (in_tweet_data == null || in_tweet_data.tweets == null) return;

      List<string> tweet_list = new List<string>();
      foreach (var tweets in in_tweet_data.tweets)
      {
        // Each line is name and text joined by a colon: name A and text hi give A:hi.
        tweet_list.Add(tweets.name + ":" + tweets.text);
      }

      // Colour and overflow are set before the text list so the new lines use them.
      this.time_line.SetCollar("[3d8cc8]");
      this.time_line.SetOverflow(UILabel.Overflow.ResizeFreely);
      time_line_.SetTextList(tweet_list);
    }
    /// <summary>
    /// 紹介者タップ
    /// </summary>
    void PushButton()
    {
      // Callbacks are optional; a press or release with none assigned does nothing.
      if (push_press != null)
      {
        push_press();
      }
    }

    void PushRelease()
    {
      if (push_release != null)
      {
        push_release();
      }
    }

    /// <summary>
    /// このobjectの破棄タイミングで使用するやつのみに制限されました。
    /// OnDestroy関数内に突っ込んでください
    /// </summary>
    void OnDestroy()
    {
      if (introduction_button_ != null)
      {
        // Each button's delegate is cleared before its reference is dropped, so the buttons keep
        // no link to this panel.
        introduction_button_.SetDelegate(null);
        introduction_button_ = null;
      }
      if (twiter_button_ != null)
      {
        twiter_button_.SetDelegate(null);
        twiter_button_ = null;
      }
      if (facebook_button_ != null)
      {
        facebook_button_.SetDelegate(null);
        facebook_button_ = null;
      }
      if (line_button_ != null)
      {
        line_button_.SetDelegate(null);
        line_button_ = null;
      }

      push_press = null;
      push_release = null;
    }
  }
}
