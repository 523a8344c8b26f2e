/*
 * On start, asks the sound manager to fade out over 0.5 seconds.
 */
using UnityEngine;

namespace Academy.Test
{
public class StopBgm : MonoBehaviour
{

  void Start()
  {
    GameSystem.sound_manager.FadeOut( 0.5f );
  }

}
}
