/*
 * On Awake, each sprite in icons becomes a new child object named icon plus its index, carrying a
 * RectTransform and an Image that shows that sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconPreview : MonoBehaviour
{
    public Sprite[] icons;
    /// <summary>
    /// This field is reassigned on every loop pass, so after Awake it holds the last icon created,
    /// or stays null when icons is empty.
    /// </summary>
    GameObject icon;

    void Awake()
    {
        for (int i = 0; i < icons.Length; i++)
        {
            icon = new GameObject("icon" + i);
            icon.transform.SetParent(gameObject.transform);
            icon.AddComponent<RectTransform>();
            icon.AddComponent<Image>();
            icon.GetComponent<Image>().sprite = icons[i];
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
