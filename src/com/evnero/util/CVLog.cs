/*
 * Hands each text unchanged to Unity's Debug.Log as an ordinary message.
 */
namespace com.evnero.util
{
	using Debug = UnityEngine.Debug;

	public class CVLog
	{
		public static void log(string text)
		{
			Debug.Log(text);
		}
	}
}
