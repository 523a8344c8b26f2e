using UnityEngine;

namespace Academy.Friend {

public class FriendTabButton : Academy.UI.ButtonTemplate
{
	[System.Serializable]
	public enum TabType{
		kList,
		kWait,
		kApplying,
		kSearch
	}

	public delegate void PushTab(TabType in_tab_type);

	//ANCHOR: Serialize field
	[SerializeField]private TabType tab_type_;

	//ANCHOR: Property
	public TabType tab_type{ get{ return tab_type_; }}


    //ANCHOR: private field
    private PushTab push_tab_;


	//ANCHOR: override
	public override void Click ()
	{
        // Throws NullReferenceException if clicked before SetTabDelegate assigns a handler.
        push_tab_(tab_type_);
    }

	//ANCHOR: public method
    public void SetTabDelegate(PushTab in_delegate)
    {
        // Replaces any earlier handler; only one listener is kept.
        push_tab_ = in_delegate;
    }

}

} // namespace Academy.Friend
