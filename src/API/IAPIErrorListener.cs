namespace API
{
	/// <summary>
	/// Receives the response code of an API whose code is not success (APIBase.ErrorCheck).
	/// </summary>
	public interface IAPIErrorListener
	{
		void onErrorNitification(int code);
	}
}
