using System;
using System.IO;
using Xunit;

// The engine stand-in keeps its state in statics and reads its settings from the environment:
// tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Academy.Tests {
	/// <summary>A fresh persistentDataPath for one test, set through the engine stand-in's setting; the other
	/// settings start unset (a test before may have set them).</summary>
	public sealed class PersistentFolder : IDisposable {
		public readonly string path = Path.Combine(Path.GetTempPath(), "academy-test-" + Guid.NewGuid().ToString("N"));

		public PersistentFolder() {
			Directory.CreateDirectory(path);
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", path);
			Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", null);
			Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", null);
		}

		/// <summary>Called after the test's Engine.Reset: what that teardown threw fails the test.</summary>
		public void Dispose() {
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
			Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", null);
			Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", null);
			try { Directory.Delete(path, true); } catch (IOException) { }
			if (UnityEngine.Engine.ExceptionCount != 0) throw new InvalidOperationException("thrown at teardown: " + string.Join("\n", UnityEngine.Engine.Log));
		}
	}
}
