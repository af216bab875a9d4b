/*
 * After a 0.1 s delay, slides the level-complete panel and play button into place and dims the
 * sampleImage material through its shader properties.
 */
using UnityEngine;
using DG.Tweening;

public class NextScene : MonoBehaviour 
{
	GameObject sampleImage;
	public GameObject LevelCompletePannel,PlayButton;

	void Start () 
	{
		Invoke("ShowNextImage",0.1f);
		// Set in Start, before the delayed ShowNextImage runs.
		GameManager._obj.b_canMoveBack = true;
	}

	void ShowNextImage()
	{
		// Both panels are optional; an unassigned one is skipped.
		if(LevelCompletePannel)
			LevelCompletePannel.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-466,0),1).SetEase(Ease.InBack);

		if(PlayButton)
			PlayButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(127,0),1).SetEase(Ease.OutBack);

		// Looked up by name at run time, so the object must be called exactly sampleImage.
		sampleImage = GameObject.Find("sampleImage");
		if(sampleImage)
		{
			sampleImage.renderer.material.SetFloat("_LightUp",0.3f);
			sampleImage.renderer.material.SetFloat("_Color", 1f);
			sampleImage.renderer.material.SetFloat("_Transparency", 0.3f);
		}
	}
}
