/*
 * Sizes and places the meter, reset and timer UI rectangles once at Start as fractions of the
 * screen's pixel size, so the layout is fixed for the resolution seen at startup. Each meter bar
 * sits inside its container and is 2% of width narrower and 2% of height shorter.
 */
using UnityEngine;

public class UIScaler : MonoBehaviour
{

    //add this file to the Resizing object, fill in all this stuff!
    [Header("MoveMeter")]
    public RectTransform m_container;
    public RectTransform m_bar;
    [Header("ThrustMeter")]
    public RectTransform t_container;
    public RectTransform t_bar;
    [Header("ShootMeter")]
    public RectTransform s_container;
    public RectTransform s_bar;
    [Header("Buttons")]
    public RectTransform reset;
    [Header("Timer")]
    public RectTransform timer;
    // Use this for initialization
    void Start()
    {
        float height = Screen.height;
        float width = Screen.width;
        // Reset and timer use negative x offsets and the meters use positive ones, placing them on
        // opposite sides relative to their anchors.
        reset.sizeDelta = new Vector2(width * 0.15f, height * 0.06f);
        reset.anchoredPosition = new Vector2(-width * 0.02f, -height * 0.02f);

        m_container.sizeDelta = new Vector2(width * 0.15f, height * 0.06f);
        m_container.anchoredPosition = new Vector2(width * 0.02f, -height * 0.02f);
        m_bar.sizeDelta = new Vector2(width * 0.13f, height * 0.04f);
        // Offsets the bar by 1% of width from its anchor, half of the 2% width difference, which
        // is 19.2 pixels at 1920 wide.
        m_bar.anchoredPosition = new Vector2(width * 0.01f, 0);

        t_container.sizeDelta = new Vector2(width * 0.15f, height * 0.06f);
        // Meter containers step down by 8% of height, 6% for the container plus a 2% gap. At 1080
        // pixels tall their y offsets are -21.6, -108 and -194.4.
        t_container.anchoredPosition = new Vector2(width * 0.02f, -height * 0.1f);
        t_bar.sizeDelta = new Vector2(width * 0.13f, height * 0.04f);
        t_bar.anchoredPosition = new Vector2(width * 0.01f, 0);

        s_container.sizeDelta = new Vector2(width * 0.15f, height * 0.06f);
        s_container.anchoredPosition = new Vector2(width * 0.02f, -height * 0.18f);
        s_bar.sizeDelta = new Vector2(width * 0.13f, height * 0.04f);
        s_bar.anchoredPosition = new Vector2(width * 0.01f, 0);

        timer.sizeDelta = new Vector2(width * 0.15f, height * 0.06f);
        timer.anchoredPosition = new Vector2(-width * 0.02f, -height * 0.1f);
    }
}
