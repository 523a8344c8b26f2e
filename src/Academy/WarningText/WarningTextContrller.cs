/*
 * Drives a warning panel. StartWarningText sets the message, binds the OK button's callback and
 * plays the move animation to 1, calling in_move_end when it finishes. EndWarningText clears the
 * callback and plays the animation back to 0.
 */
using UnityEngine;
using Academy.Common;
using Academy.UI;
using System;

namespace Academy.WarningText
{
public class WarningTextContrller : MonoBehaviour
{
    [SerializeField]
    private UILabel warning_label_ = null;
    [SerializeField]
    private MoveCurveAnimation move_animation_ = null;
    [SerializeField]
    private DecisionButton ok_button_ = null;


    /* -------------------------------------------------
    * Property
    * ------------------------------------------------- */

    public string warning_text
    {
      set
      {
        // Null or empty text is rejected with an ArgumentException, and the label is left
        // unchanged.
        if( String.IsNullOrEmpty( value ) )
        {
          throw new System.ArgumentException( "警告文を空文字で設定することは出来ません！", "WarningText IsNullOrEmpty" );
        }
        else
        {
          warning_label_.text = value;
        }
      }
      get
      {
        return warning_label_.text;
      }
    }


    /* -------------------------------------------------
    * Public Step
    * ------------------------------------------------- */

    public void StartWarningText( string in_waring_text, ButtonTemplate.DelegateFlag in_ok_action, Action in_move_end )
    {
      // This writes the label directly, so the empty-text check in warning_text does not apply
      // here.
      warning_label_.text = in_waring_text;
      ok_button_.SetDelegate( in_ok_action );
      move_animation_.StartAnimation( 1, in_move_end );
    }

    public void EndWarningText( Action in_move_end )
    {
      ok_button_.SetDelegate( null );
      move_animation_.StartAnimation( 0, in_move_end );
    }

    public void ActiveOkButton()
    {
      ok_button_.ResetLayer();
    }
}
}
