/// <summary>
/// Base API response.
/// </summary>
public class BaseAPIResponse
{
	public object response;

	public ErrorData error;

	/// <summary>
	/// ErrorCheck compares this with SUCCESS; RequestToPost sets -1 locally on failure.
	/// </summary>
	public int code;

	public string[] messages;

	/// <summary>
	/// Any value but MAINTENANCE_FLAG.OFF sets the app-wide maintenance flag.
	/// </summary>
	public int maintenance;

	public string maintenanceMsg;

	public string androidAppVer;

	public int androidAppVerCnt;

	public   long androidResVer;

	public BaseAPIResponse()
	{
	}


}
