/*
 * Gives the texture a new material built from the monotone shader with the effect switched on.
 * SetMonoTone then writes the tone amount, creating that material the first time it is needed.
 */
using UnityEngine;

// テクスチャをモノクロにするスクリプト
// 入力で0〜1の値を指定する
namespace Academy.UI {
public class TextureMonoTone : MonoBehaviour {
  [SerializeField]
  private UITexture texture_;     // テクスチャのコンポーネント
  private Material material_;    // 色を変えるために使用するマテリアル

  public void Initialize() {
    // シェーダー
    Shader shader = Shader.Find( "Academy/MonoTone" );
    // マテリアル
    material_ = new Material( shader );
    material_.SetFloat( "_MonoToneOn", 1f );
    // テクスチャにマテリアルを割り当てる
    texture_.material = material_;
  }
  
  // 0〜1の範囲で指定する
  public void SetMonoTone( float value ) {
    // Because of this lazy setup, callers need not call Initialize first. Calling Initialize again
    // replaces the material.
    if (material_ == null) {
      Initialize();
    }
    // 値を設定する
    material_.SetFloat( "_ToneVolume", value );
    // 強制でテクスチャを再描画する
    texture_.depth += 1;
    texture_.depth -= 1;
  }
}}
