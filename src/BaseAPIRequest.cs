/*
 * Empty base for request payloads; APIBase needs its parameterless constructor.
 */
using UnityEngine;

/// <summary>
/// base API request.
/// </summary>
public class BaseAPIRequest
{
	public BaseAPIRequest()
	{
	}

}
