// Stand-in for NGUI's widgets: labels, sprites, sliders and the alpha tween. Nothing is drawn; the
// host shows their values as text.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = string.Empty;
}

public class UISprite : MonoBehaviour
{
    public string spriteName = string.Empty;
    public float fillAmount = 1.0f;
}

public class UISlider : MonoBehaviour
{
    public float value;
}

/// <summary>
/// Fades value from 'from' to 'to' over duration seconds once played, then sends
/// callWhenFinished to eventReceiver.
/// </summary>
public class TweenAlpha : MonoBehaviour
{
    public float from = 1.0f;
    public float to = 0.0f;
    public float duration = 1.0f;
    public float value = 1.0f;
    public GameObject eventReceiver;
    public string callWhenFinished;

    private float _factor;
    private bool _playing;

    public void ResetToBeginning()
    {
        _factor = 0;
        value = from;
    }

    public void PlayForward()
    {
        _playing = true;
    }

    void Update()
    {
        if (!_playing) return;
        _factor = Mathf.Clamp01(_factor + Time.deltaTime / duration);
        value = from + (to - from) * _factor;
        if (_factor < 1) return;
        _playing = false;
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished);
    }
}
