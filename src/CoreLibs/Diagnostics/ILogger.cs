using System.Collections;
using UnityEngine;

namespace CoreLibs.Diagnostics
{
	/// <summary>
	/// The logger that Globals finds on its own GameObject and sends Log, LogWarning and LogError
	/// to; the game provides the implementation.
	/// </summary>
	public abstract class ILogger : MonoBehaviour
	{
		public abstract void Init();
		public abstract void Log(string strMessage);
		public abstract void LogWarning(string strMessage);
		public abstract void LogError(string strMessage);
		public abstract IEnumerator CoLogError(string strMessage);
	}
}
