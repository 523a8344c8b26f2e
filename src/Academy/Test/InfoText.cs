/*
 * A component whose Start method is empty and does no work.
 */
using UnityEngine;

namespace Academy.Test
{
public class InfoText : MonoBehaviour
{

  void Start()
  {
  }

}
}
