namespace API
{
	/// <summary>
	/// Values the API layer sends and compares.
	/// </summary>
	public static class AcademyDefine
	{
		/// <summary>
		/// Response code (BaseAPIResponse.code).
		/// </summary>
		public enum ERROR_CODE
		{
			SUCCESS = ErrorCodeList.code0,
			IN_MAINTENANCE = ErrorCodeList.codeMaintenance,
		}

		/// <summary>
		/// BaseAPIResponse.maintenance: anything else than OFF means the server is in maintenance.
		/// </summary>
		public enum MAINTENANCE_FLAG
		{
			OFF = 0,
		}
	}
}
