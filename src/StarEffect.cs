using UnityEngine;

public class StarEffect : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Removes itself after 5.4 s, so nothing else has to clean it up.
		Destroy(gameObject,5.4f);
	}
}
