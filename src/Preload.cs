/*
 * Entry scene that immediately loads the Loading scene.
 */
using UnityEngine;

public class Preload : MonoBehaviour {

	void Awake()
	{
		Application.LoadLevel("Loading");
	}
}
