/*
 * Shows a loading indicator while active. The text of child 1 gets trailing dots that grow by one
 * every speed seconds, and the slider at child 2 fills by elapsed seconds. When the slider is
 * full, the object hides itself and resets, so the next activation starts over.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextAnim : MonoBehaviour
{
    public float speed;//点出现的速度
    float dotTimer;//判断速度的参数
    int dotCount;
    string baseText = string.Empty;
    string dots = "·";

    private void Update()
    {
        if (gameObject.activeInHierarchy)
        {
            if (baseText == string.Empty)
            {
                // The label is captured once, on the first active frame, so dots are appended to
                // the original text rather than to text that already has dots.
                baseText = transform.GetChild(1).GetComponent<Text>().text;
            }
            transform.GetChild(1).GetComponent<Text>().text = baseText + dots;
            dotTimer += Time.deltaTime;
            if (dotTimer > speed)
            {
                // Once dotCount reaches 5, the trail restarts at a single dot.
                if (dotCount >= 5)
                {
                    dots = string.Empty;
                    dotCount = 0;
                }
                dots += "·";
                dotCount += 1;
                dotTimer = 0;
            }

            //进度条
            if (transform.GetChild(2).GetComponent<Slider>().value < transform.GetChild(2).GetComponent<Slider>().maxValue)
            {
                // Adding deltaTime means maxValue is measured in seconds; a maxValue of 3 hides
                // the object after about three seconds.
                transform.GetChild(2).GetComponent<Slider>().value += Time.deltaTime;
            }
            if (transform.GetChild(2).GetComponent<Slider>().value >= transform.GetChild(2).GetComponent<Slider>().maxValue)
            {
                gameObject.SetActive(false);
                dotTimer = 0;
                dotCount = 0;
                // Clearing baseText makes the next activation recapture the label.
                baseText = string.Empty;
                dots = "·";
            }
        }

    }

}
