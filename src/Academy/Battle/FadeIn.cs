/*
 * Starts a 0.3-second fade-in on scene start, then disables itself.
 */
using UnityEngine;
namespace Academy.Battle
{
    public class FadeIn : MonoBehaviour
    {

        void Start()
        {
            GameSystem.fade_controller.FadeIn( 0, 0, 0.3f );
            this.enabled = false;
        }
    }
}
