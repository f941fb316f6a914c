using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoaderIcon : MonoBehaviour {

    public Image[] Images;
    public Color CLEAR_COLOR = new Color(0f, 0f, 0f, 0f);
    public Color WHITE_COLOR = new Color(0f, 0f, 0f, 1f);
    /// <summary>
    /// Divides every duration, so it must be positive. At 1.5, each loop lasts 0.33s delay + 0.33s
    /// fade in + 0.67s fade out = 1.33s.
    /// </summary>
    public float Speed = 1.5f;

    IEnumerator Start()
    {
        //Start by setting all the images to clear
        for (int i = 0; i < Images.Length; i++)
        {
            // Hides every image before any sequence starts, so none shows before its turn.
            Images[i].color = CLEAR_COLOR;
        }

        //Run through every image, starting with the first one
        for (int i = 0; i < Images.Length; i++)
        {
            //Create a sequence for this image
            Sequence imageSeq = DOTween.Sequence();

            //Delay, then go to white
            imageSeq.Append(Images[i].DOColor(WHITE_COLOR, 0.5f / Speed).SetDelay(0.5f / Speed));
            
            //Go from white to clear
            imageSeq.Append(Images[i].DOColor(CLEAR_COLOR, 1f / Speed));

            //Repeat this sequence until we stop it.
            imageSeq.SetLoops(-1);

            //Start the sequence
            imageSeq.Play();

            // Staggers each sequence start by 0.5/Speed, about 0.33s at Speed 1.5, which makes the
            // wave run along the row.
            yield return  new WaitForSeconds(0.5f / Speed);

        }
    }

    

}
