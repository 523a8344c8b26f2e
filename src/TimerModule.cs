/*
 * Coroutine that waits for a WWW request or a real-time deadline, whichever comes first, and
 * reports through the callback whether the deadline won.
 */
using System;
using System.Collections;

using UnityEngine;

public class TimerModule
{
	public TimerModule(){}
	public IEnumerator Timer( WWW www, float in_timelimit, Action<bool> callback )
	{
		Debug.Log( "Request Start" );
		// realtimeSinceStartup ignores Time.timeScale; a start at 10 s with limit 60 polls until
		// 70 s.
		float endTime = Time.realtimeSinceStartup + in_timelimit;

		while( !www.isDone && Time.realtimeSinceStartup < endTime )
		{
			yield return 0;
		}

		if( !www.isDone )
		{
			Debug.Log( "Request TimeOut" );
			callback( true );
		}
		else
		{
			Debug.Log( "Request isDone" );
			callback( false );
		}
	}
}
