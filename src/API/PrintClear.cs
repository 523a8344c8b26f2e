/*
 * Serializable response carrying one boolean printClear flag.
 */
using System;

namespace API
{
	[Serializable]
	public class PrintClear : BaseAPIResponse
	{
		public bool printClear;
	}
}
