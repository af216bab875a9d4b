/*
 * Splash scene that turns on Android immersive mode, waits 3 seconds and then loads MenuScene.
 */
using UnityEngine;

public class Loading : MonoBehaviour 
{
	public GameObject bg;

	void Awake()
	{
		EtceteraAndroid.enableImmersiveMode (true);
	}

	void Start () 
	{
		// Invoke finds the method by name, so renaming LoadMainMenu breaks this call.
		Invoke("LoadMainMenu",3.0f);
	}
	
	void LoadMainMenu()
	{
		Application.LoadLevel("MenuScene");
	}
}
