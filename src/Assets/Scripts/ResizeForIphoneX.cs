/*
 * At Start, scales this object uniformly to 0.91 when Helper.IsNarrowDisplay() returns true.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class ResizeForIphoneX : MonoBehaviour
{
    void Start()
    {
        if (Helper.IsNarrowDisplay())
        {
            GetComponent<RectTransform>().transform.localScale = Vector3.one * 0.91f;
        }        
    }
}
