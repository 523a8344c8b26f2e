// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects: Blur, Vortex,
// MotionBlur), written from the callers in src/ (src/Academy/ArcanaBattleController.cs,
// src/Academy/ArcanaBattle/ProductionObject.cs). Plain: camera components that hold their settings.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Blur : MonoBehaviour
	{
		public int iterations = 3;
	}

	public class Vortex : MonoBehaviour
	{
		public float angle = 50;
	}

	public class MotionBlur : MonoBehaviour
	{
	}
}
