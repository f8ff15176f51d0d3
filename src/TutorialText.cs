using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One text line of a DialogTutor. Each time it is enabled it starts invisible and fades in, text
/// and background together, once fadeInDelay seconds have passed.
/// </summary>
public class TutorialText : MonoBehaviour
{
    public float fadeInDelay;
    public float fadeInTime = 0.5f;
    public Text labelText;
    public Image backgroundImage;

    float timeSinceEnable;

    void OnEnable()
    {
        timeSinceEnable = 0f;
        SetAlpha(0f);
    }

    void Update()
    {
        timeSinceEnable += Time.deltaTime;
        SetAlpha(Mathf.Clamp01((timeSinceEnable - fadeInDelay) / fadeInTime));
    }

    void SetAlpha(float alpha)
    {
        Color color = labelText.color;
        labelText.color = new Color(color.r, color.g, color.b, alpha);

        color = backgroundImage.color;
        backgroundImage.color = new Color(color.r, color.g, color.b, alpha);
    }
}
