/*
 * Toggles its own GameObject on and off by chained Invoke calls: after initialDelay, updateOnOff
 * alternates between off for offDuration and on for onDuration. An optional indicator blinks just
 * before each switch-on and is hidden when the object turns on.
 */
using DG.Tweening;
using UnityEngine;

public class OnOffObject : MonoBehaviour
{
    public bool startAsOff;
    public float initialDelay;

    public float onDuration = 1f;
    public float offDuration = 1f;

    [HideInInspector]
    public float indicatorDuration = 2f;

    public GameObject indicator;

    Tweener indicatorTween;

    void Awake()
    {
        if (startAsOff)
        {
            gameObject.SetActive(false);

            if (indicator != null)
                Invoke("turnOnIndicator", initialDelay - indicatorDuration);
        }

        // If indicatorDuration is not below offDuration this logs and returns before scheduling
        // updateOnOff, so the cycle never starts.
        if (indicator != null && indicatorDuration >= offDuration)
        {
            Debug.LogError(name + ": Indicator should have greater duration than off time");
            return;
        }

        Invoke("updateOnOff", initialDelay);
    }

    void turnOnIndicator()
    {
        if (indicator == null)
            return;

        indicator.gameObject.SetActive(true);

        float blinkTime = 0.5f;
        float blinkStep = 0;
        //constantly blinking indicator
        indicatorTween = DOTween.To(() => blinkStep, x => blinkStep = x, 6, blinkTime).OnUpdate(() =>
        {
            float blinkCount = Mathf.Floor(blinkStep) % 2;

            if (indicator == null)
                return;

            if (blinkCount == 0)
            {
                indicator.gameObject.SetActive(true);
            }
            else
            {
                indicator.gameObject.SetActive(false);
            }
        }).SetDelay(indicatorDuration - blinkTime);
    }

    void turnOffIndicator()
    {
        if (indicator == null || indicatorTween == null)
            return;

        indicator.gameObject.SetActive(false);

        indicatorTween.Kill();
    }

    void updateOnOff()
    {
        if (gameObject.activeInHierarchy)
        {
            gameObject.SetActive(false);
            Invoke("updateOnOff", offDuration);

            // With offDuration 3 and indicatorDuration 2, the indicator appears at 1 s and blinks
            // from 2.5 s until the switch-on at 3 s.
            Invoke("turnOnIndicator", offDuration - indicatorDuration);
        }
        else
        {
            gameObject.SetActive(true);
            Invoke("updateOnOff", onDuration);
            turnOffIndicator();
        }

    }
}
