// Stand-in for the NGUI interface kit and its HUDText add-on: labels, buttons, click listeners
// and the few tweens the scripts start.
using System;
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = "";
}

public class UIButton : MonoBehaviour
{
    public bool isEnabled = true;
}

public class UIEventListener : MonoBehaviour
{
    public Action<GameObject> onClick;

    public static UIEventListener Get(GameObject go)
    {
        return go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();
    }

    void OnClick()
    {
        onClick?.Invoke(gameObject);
    }
}

// Runs for duration seconds of game time, then calls onFinished.
public class TweenColor : MonoBehaviour
{
    public float duration = 1f;
    public Action onFinished;
    float elapsed;
    bool playing;

    public void ResetToBeginning() { elapsed = 0f; }
    public void PlayForward() { playing = true; }

    void Update()
    {
        if (!playing) return;
        elapsed += Time.deltaTime;
        if (elapsed >= duration)
        {
            playing = false;
            onFinished?.Invoke();
        }
    }
}

public class UIPlayTween : MonoBehaviour
{
    public GameObject tweenTarget;
    public void Play(bool forward) { tweenTarget.GetComponent<TweenColor>().PlayForward(); }
}

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
}

public class HUDText : MonoBehaviour
{
    public void Add(object obj, Color c, float stayDuration) { Console.WriteLine("hud " + obj); }
}
