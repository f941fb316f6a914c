/*
 * Fades the attached Image in to 80%-opaque black over one second.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
[RequireComponent(typeof(Image))]
public class Fader : MonoBehaviour
{
	void OnEnable()
	{
		var lImg = GetComponent<Image>();
		// Resetting to clear makes every enable replay the fade from transparent.
		lImg.color = Color.clear;
		lImg.DOColor(new Color(0f, 0f, 0f, 0.8f), 1f).Play();
	}

}
