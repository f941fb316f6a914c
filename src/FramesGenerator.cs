using UnityEngine;
using Zenject;

/// <summary>
/// Gives a free credit ("Frames") every SecondsPerFrame on TimeSync's clock, up to MaxFrames, the
/// time spent closed included. A new player starts full.
/// </summary>
public class FramesGenerator : MonoBehaviour
{
    public int MaxFrames = 3;
    public int SecondsPerFrame = 600;

    [Inject]
    private IDataManager _playerData;

    private void Update()
    {
        if (!TimeSync.Instance.IsTimeSynced)
        {
            return;
        }

        int now = TimeSync.Instance.Time;
        if (!_playerData.HasKey(Data.Params.Frames))
        {
            _playerData.SetInt(Data.Params.Frames, MaxFrames);
        }

        int frames = _playerData.GetInt(Data.Params.Frames);
        int last = _playerData.GetInt(Data.Params.FramesTime);
        if (frames >= MaxFrames)
        {
            // While full the clock waits, so the next credit comes a whole period after one is spent.
            if (last != now)
            {
                _playerData.SetInt(Data.Params.FramesTime, now);
            }
            return;
        }

        int earned = (now - last) / SecondsPerFrame;
        if (earned > 0)
        {
            frames = Mathf.Min(MaxFrames, frames + earned);
            _playerData.SetInt(Data.Params.Frames, frames);
            _playerData.SetInt(Data.Params.FramesTime, frames >= MaxFrames ? now : last + earned * SecondsPerFrame);
        }
    }

    /// <summary>
    /// Seconds until the next free credit.
    /// </summary>
    public int GetTimerValue()
    {
        if (!TimeSync.Instance.IsTimeSynced)
        {
            return SecondsPerFrame;
        }
        return Mathf.Max(0, _playerData.GetInt(Data.Params.FramesTime) + SecondsPerFrame - TimeSync.Instance.Time);
    }
}
