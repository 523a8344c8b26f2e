/*
 * On start, clones the font prefab and keeps its UIFont. Each OnClick swaps that font with the
 * label's bitmap font, so the label toggles between the two.
 */
using UnityEngine;

namespace Test {
  public class TestChangeFont : MonoBehaviour {
  [SerializeField]
    private UILabel label_;
  [SerializeField]
    private GameObject fontPrefab;
    private UIFont font_;

    private void OnClick() {
      UIFont temp = font_;
      font_ = label_.bitmapFont;
      label_.bitmapFont = temp;
    }

    // Use this for initialization
    void Start() {
      var obj = Instantiate( fontPrefab ) as GameObject;
      font_ = obj.GetComponent<UIFont>();
    }
  }
}
