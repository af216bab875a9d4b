// Stand-in for the Android plug-in: no Android device here, so immersive mode is only logged.
public static class EtceteraAndroid
{
	public static void enableImmersiveMode(bool shouldEnable)
	{
		UnityEngine.Debug.Log("Immersive mode: system bars " + (shouldEnable ? "hidden" : "shown"));
	}
}
