using UnityEngine;
using System.IO;
using MemoryStream = System.IO.MemoryStream;
using Timer = System.Timers.Timer;
using ExecuteEvents = UnityEngine.EventSystems.ExecuteEvents;

using Academy;
using Academy.ArcanaBattle;
using Academy.GameData;

namespace Academy
{
    /// <summary>
    /// シーンコントローラ
    /// </summary>
    public class SandboxSceneController : MonoBehaviour
    {
    }
}
