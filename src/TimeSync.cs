/*
 * Keeps a Unix-seconds clock that advances with Unity's game time from one anchor. The anchor
 * comes either from the device's UTC clock or from an HTTP response. Awake picks the source from
 * AllowOfflineWork. Otherwise a coroutine polls the server every 3 seconds until it returns a
 * positive integer. Time is meaningful only once IsTimeSynced is true.
 */
using System.Collections;
using UnityEngine;

public class TimeSync : MonoBehaviour
{

	public bool AllowOfflineWork;
	public string ServerAddress = "http://api.timeserver.example/timestamp.php";

	private static TimeSync _instance;

	/// <summary>
	/// Reuses a component already in the scene, or else adds one to a new GameObject.
	/// </summary>
	public static TimeSync Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<TimeSync>();
			}

			if (_instance == null)
			{
				GameObject go = new GameObject();
				_instance = go.AddComponent<TimeSync>();
			}

			return _instance;
		}
	}

	private bool _isTimeSynced;
	public bool IsTimeSynced
	{
		get { return _isTimeSynced; }
	}

	private float _startInternalTime;
	private int _startExternalTime;
	public int Time
	{
		// With anchor 1000 taken at game time 5.0, a read at 12.7 returns (int)7.7 + 1000 = 1007.
		get { return (int)(UnityEngine.Time.time - _startInternalTime) + _startExternalTime; }
	}

	private void Awake()
	{
		if (AllowOfflineWork)
		{
			_isTimeSynced = true;

			_startInternalTime = UnityEngine.Time.time;
			_startExternalTime = (int)((System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds);
		}
		else
		{
			_isTimeSynced = false;
			StartCoroutine(TimeSyncer());
		}
	}

	private IEnumerator TimeSyncer()
	{
		while (!IsTimeSynced)
		{
			WWW request = new WWW(ServerAddress);
			yield return request;

			// Taken after the response arrives, so the anchor pairs with the moment the server
			// value is received.
			_startInternalTime = UnityEngine.Time.time;

			int serverTime = 0;
			// An empty or non-numeric body leaves 0, which counts as a failure and is retried.
			int.TryParse(request.text, out serverTime);
			if (serverTime > 0)
			{
				_startExternalTime = serverTime;
				_isTimeSynced = true;
				break;
			}

			yield return new WaitForSeconds(3f);
		}
	}
}
