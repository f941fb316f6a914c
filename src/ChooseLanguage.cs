/*
 * Activates only the Russian object when Localizator's language is Russian, otherwise only the
 * English one.
 */
using System;
using UnityEngine;
using Dordevel;

public class ChooseLanguage : MonoBehaviour
{
	public GameObject Eng, Rus;
	void Start()
	{
		var isRussian = Localizator.GetLanguage().Equals(SystemLanguage.Russian);
		Eng.SetActive(!isRussian);
		Rus.SetActive(isRussian);
	}
}
