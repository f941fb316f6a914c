using System;
using UnityEngine;
using Dordevel;

public class ChooseLanguage : MonoBehaviour
{
	public GameObject Eng, Rus;
	void Start()
	{
		// Any language other than Russian shows the English object.
		var r = Localizator.GetLanguage().Equals(SystemLanguage.Russian);
		Eng.SetActive(!r);
		Rus.SetActive(r);
	}
}
