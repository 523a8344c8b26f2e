/// <summary>
/// error data.
/// </summary>
public class ErrorData
{
	/// <summary>
	/// RequestToPost sets this to -1 for offline, timeout and transport failures.
	/// </summary>
	public int code;

	public string[] messages;

	public ErrorData()
	{
	}
}
