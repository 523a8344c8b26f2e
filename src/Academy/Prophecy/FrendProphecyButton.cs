/*
 * On press, this button sets return_flag to 0, fires its delegate, moves the button controller
 * forward one layer and resets the layer; on release it sets 1, fires the delegate and steps back
 * one layer.
 */
using UnityEngine;
using Academy.Common;

namespace Academy.Prophecy {
/// <summary>
/// 友達の予言を見るボタン
/// </summary>
public class FrendProphecyButton : Academy.UI.ButtonTemplate {

    public override void Press() {
        return_flag = 0;
        CallDelegate();
        GameSystem.button_controller.NextLayer();
        ResetLayer();
    }

    public override void Release() {
        return_flag = 1;
        CallDelegate();
        //		親にButtonFlagを設定
        GameSystem.button_controller.BackLayer();
    }
}
}
