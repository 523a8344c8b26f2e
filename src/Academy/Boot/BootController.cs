/*
 * Boot scene controller that only runs the base SceneControllerBase initialization.
 */
using UnityEngine;
using Academy.Common;

namespace Academy.Boot
{
  public class BootController : SceneControllerBase
  {
    public override void Initialize()
    {
      base.Initialize();

    }
  }
}
