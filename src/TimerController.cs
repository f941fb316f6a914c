/*
 * Shows a countdown on the attached Text, refreshing twice a second, and invokes a callback once
 * the finish time is reached.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TimerController : MonoBehaviour
{
	private float _finishTime;
	private Action _onComplete;

	private Text _text;

	public void StartTimer(int seconds, Action onComplete)
	{
		_text = GetComponent<Text>();
		_finishTime = Time.time + seconds;
		_onComplete = onComplete;
		// Clears any earlier repeat so restarting the timer does not stack ticks.
		CancelInvoke();
		InvokeRepeating("Tick", 0f, 0.5f);
	}

	private void Tick()
	{
		if (Time.time >= _finishTime)
		{
			// Stops the tick before the callback, which may start the timer again.
			CancelInvoke();
			if (_onComplete != null)
				_onComplete();
		}

		int time = Mathf.RoundToInt(_finishTime - Time.time);
		// For example, 3725 seconds shows "1:02:05", while exactly 3600 shows "60:00".
		if (time > 3600)
		{
			_text.text = String.Format("{0}:{1:00}:{2:00}", time / 3600, time % 3600 / 60, time % 3600 % 60);
		}
		else
		{
			_text.text = String.Format("{0}:{1:00}", time / 60, time % 60);
		}
	}

	public void Cancel()
	{
		CancelInvoke();
	}
}
