/*
 * While GameManager.Instance.PanelTreasure is active, pulses this object's CanvasGroup alpha
 * between 0.25 and 1, with isOn choosing the direction. The CanvasGroup must sit on the same
 * object, because Start fetches it there.
 */
using UnityEngine;

public class Shinning : MonoBehaviour
{
    private CanvasGroup canvasGroup;
    public float flashSpeed = 0.5f;
    private bool isOn = true;//透明度加加逻辑
    private float maxAlpha = 1.0f;
    private float minAlpha = 0.25f;        // Use this for initialization
    void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }
    // Update is called once per frame
    void Update()
    {
        if (GameManager.Instance.PanelTreasure.activeInHierarchy)
        {
            // With flashSpeed 0.5, each leg between 0.25 and 1 takes about 1.5 seconds. The alpha
            // can pass a bound by up to one frame's step before it turns.
            if (canvasGroup.alpha < maxAlpha && isOn)
            {
                canvasGroup.alpha += flashSpeed * Time.deltaTime;
            }
            else
            {
                isOn = false;
                canvasGroup.alpha -= flashSpeed * Time.deltaTime;
                if (canvasGroup.alpha < minAlpha)
                {
                    isOn = true;
                }
            }
        }
    }
}
