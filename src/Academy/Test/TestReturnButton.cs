/*
 * A button whose click handler and per-frame update both do nothing.
 */
using UnityEngine;
using Academy.UI;
using Academy;

namespace Academy.Test
{
public class TestReturnButton : ButtonTemplate
{
  public override void Click()
  {
    ;
  }
  void Update()
  {
    ;
  }
}
}
