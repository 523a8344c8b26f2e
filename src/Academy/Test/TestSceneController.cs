/*
 * On start, creates a pool keyed by the current scene id and fades the screen in. Once the fade
 * has finished, Update shows one fixed popup and stops running.
 */
using UnityEngine;
using Academy;
using Academy.Common;

namespace Academy.Test
{
public class TestSceneController : SceneControllerBase
{
  void Start()
  {
    PoolCreate( "ProphecyManager" + GameSystem.scene_manager.current_scene_id, gameObject );

    // フェードイン
    GameSystem.fade_controller.FadeIn( 0, 0, 0.3F );
  }
  void Update()
  {
    if( GameSystem.fade_controller.IsFade() == false )
    {
      GameSystem.popup_manager.SetPopup( 0, new Vector2( 500.0f, 500.0f ), true, false, "この画面はプリプロ版では\n実装されていません。", null, null, null, false, 100, null, default( Color ), default( Vector3 ) );
      // Disabling stops Update, so the popup is requested only once.
      this.enabled = false;
    }
  }
}
}
