// Stand-in for the iTween animation library: MoveTo and ShakePosition as a component of the
// tweened object, with Stop.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    Hashtable args;
    Vector3 from;
    bool shake;
    float elapsed;

    public static Hashtable Hash(params object[] pairs)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i < pairs.Length; i += 2) hash[pairs[i]] = pairs[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Add(target, args, false); }
    public static void ShakePosition(GameObject target, Hashtable args) { Add(target, args, true); }

    static void Add(GameObject target, Hashtable args, bool shake)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.args = args;
        tween.shake = shake;
        tween.from = target.transform.position;
    }

    // A shaken object is left where it was before the shake.
    public static void Stop(GameObject target)
    {
        for (iTween tween; (tween = target.GetComponent<iTween>()) != null;)
        {
            if (tween.shake) target.transform.position = tween.from;
            Destroy(tween);
        }
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float x = (float)args["x"], y = (float)args["y"];
        if (shake)
        {
            transform.position = from + new Vector3(x * Mathf.Sin(elapsed * 40f), y * Mathf.Cos(elapsed * 50f));
        }
        else
        {
            // looptype pingpong: there and back, over and over.
            float t = elapsed / (float)args["time"] % 2f;
            if (t > 1f) t = 2f - t;
            transform.position = from + new Vector3(x - from.x, y - from.y) * t;
        }
    }
}
