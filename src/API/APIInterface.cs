namespace API
{
	/// <summary>
	/// Common type of every API class (APIBase implements it); the constraint of StateMachine.APIStateMachine.
	/// </summary>
	public interface APIInterface
	{
	}
}
