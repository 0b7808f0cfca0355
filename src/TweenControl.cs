/*
 * Disables a button, then after 0.8 seconds hides the given object and re-enables the button,
 * using a coroutine.
 */
using UnityEngine;
using System.Collections;

public class TweenControl : MonoBehaviour
{

    void Start()
    {
    
    }

    public void Control(GameObject gObj, UIButton btn)
    {
        // Stays disabled until Delay re-enables it.
        btn.isEnabled = false;
        StartCoroutine(Delay(gObj, btn));

    }

    IEnumerator Delay(GameObject disable, UIButton btn)
    {
        yield return new WaitForSeconds(0.8f);
        disable.SetActive(false);
        btn.isEnabled = true;

    }
}
