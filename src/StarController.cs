/*
 * Fills earned star slots for each child entry from saved StarCount values, swapping in the star
 * sprite from Resources.
 */
using UnityEngine;

public class StarController : MonoBehaviour {
	public int LevelNumber;

	// Use this for initialization
	void Start () {
		int count = 0;
		Sprite sprite = (Sprite)Resources.Load("star",typeof(Sprite));
		for(int i = 0;i<transform.childCount;i++)
		{
			// Keys are zero-based by child index, e.g. StarCount_0 for the first child.
			count = PlayerPrefs.GetInt("StarCount_"+i);
			for(int j =0;j<3;j++)
			{
				UnityEngine.UI.Image[] img = transform.GetChild(i).GetChild(1).GetChild(j).GetComponentsInChildren<UnityEngine.UI.Image>();
				// A count of 2 fills slots 0 and 1; unfilled slots keep their existing sprite.
				if((j+1) <= count)
				{
					foreach (UnityEngine.UI.Image _img in img) 
					{
						_img.sprite = sprite;
					}
				}
			}
		}
	}
}
