/*
 * Holds a parameterless delegate type and an empty static method, Waiting, that matches it.
 */
using UnityEngine;

namespace Academy
{
	public class Delegates 
	{
		public delegate void DelegateMethod();
		
		public static void Waiting()
		{
			
		}

	}
}
