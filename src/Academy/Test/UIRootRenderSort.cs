/*
 * When enabled, sets the material render queue of every descendant renderer, then disables itself.
 * Each queue is 3000 plus depth_ plus the renderer's world z times the inverse of this object's z
 * scale.
 */
using UnityEngine;

namespace Academy.Test
{
  public class UIRootRenderSort : MonoBehaviour
  {
    [SerializeField]
    private int depth_ = 0;

    private int expansion_ = 0;
    private int queue_ = 3000;

    private void SetQueue( Transform parent )
    {
      for( int i = 0; i < parent.childCount; ++i )
      {
        GameObject child = parent.GetChild( i ).gameObject;
        SetQueue( child.transform );

        Renderer render = child.GetComponent< Renderer >();
        if( render != null )
        {
          int add_queue = queue_ + ( int )( render.transform.position.z * expansion_ ) + depth_;
          render.material.renderQueue = add_queue;
        }
      }
    }

    private void OnEnable()
    {
      if( expansion_ == 0 )
      {
        // Example: a lossy z scale of 0.01 gives expansion_ 100, so a renderer at z 0.5 gets queue
        // 3000 + 50 + depth_. A z scale above 1 truncates to 0, and it is recomputed on each
        // enable.
        expansion_ = ( int )( 1 / transform.lossyScale.z );
      }

      SetQueue( transform );

      enabled = false;
    }
  }
}
