using UnityEngine;
using DG.Tweening;
public class AnimatingLoaders : MonoBehaviour
{
	Sequence seq;
	public RectTransform Sunglasses, Crown, RainbowEyes, Month;
	void OnEnable()
	{
		seq = DOTween.Sequence();
		// Targets are offsets from each part's pose when enabled, so parts swing between placed
		// pose and offset.
		seq.Append(Sunglasses.DOAnchorPos(Sunglasses.anchoredPosition + new Vector2(0f, 20f), 0.5f).SetLoops(-1, LoopType.Yoyo));
        seq.Join(Crown.DOAnchorPos(Crown.anchoredPosition + new Vector2(5f, -5f), 0.5f).SetLoops(-1, LoopType.Yoyo));
		seq.Join(Crown.DORotate(Crown.eulerAngles + new Vector3(0f, 0f, 15f), 0.5f).SetLoops(-1, LoopType.Yoyo));
		seq.Join(Month.DORotate(Month.eulerAngles + new Vector3(0f, 0f, -10f), 0.5f).SetLoops(-1, LoopType.Yoyo));
		seq.SetLoops(-1, LoopType.Yoyo).Play();
	}
	void OnDisable()
	{
        if (seq != null)
        {
            // Puts the parts back in their placed pose and kills the endless loops when disabled;
            // OnEnable builds them again.
            seq.Rewind();
            seq.Kill();
			seq = null;
		}
	}
}
