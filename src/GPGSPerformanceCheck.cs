/// <summary>
/// A static class with one public method that takes no arguments and does nothing.
/// </summary>
public static class GPGSPerformanceCheck
{
	public static void GPGSPerformanceClearCheck()
	{
	}
}
