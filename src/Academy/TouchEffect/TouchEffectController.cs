/*
 * Shows a touch effect that follows the primary mouse button or touch. Pressing moves it to the
 * pointer and plays its loop, dragging keeps it under the pointer, and releasing triggers out.
 */
using UnityEngine;

namespace Academy.TouchEffect {
    public class TouchEffectController : MonoBehaviour {
        [SerializeField]
        Transform _touch_eff_prefab;
        private Transform _child;
        private Camera _camera;
        private Animator _animator;

        /// <summary>
        /// Static, so SceneManager.ActiveLoadingIcon can turn the effect off for every instance;
        /// while it is off, out is triggered every frame.
        /// </summary>
        private static bool _isActive;

        public static void SetActive(bool active) {
            _isActive       = active;
        }

        private void Awake() {
            _camera         = this.GetComponent<Camera>();
            _child          = Transform.Instantiate(_touch_eff_prefab) as Transform;
            _child.parent   = this.transform;
            _animator       = _child.GetComponentInChildren<Animator>();
            // Waking turns the effect back on, whatever SetActive set before.
            _isActive       = true;
        }

        private void Update() {
            if (!_isActive) {
                _animator.SetTrigger("out");
                return;
            }
            if (Input.GetMouseButtonUp(0)) {
                _animator.SetTrigger("out");
            } else if (Input.GetMouseButtonDown(0)) {
                SetPosition();
                IsTouch();
            } else if (Input.GetMouseButton(0)) {
                SetPosition();
            }
        }

        private void SetPosition() {
            _child.localPosition = _camera.ScreenToWorldPoint(Input.mousePosition);
        }

        private void IsTouch() {
            _animator.Play("loop");
        }
    }
}
