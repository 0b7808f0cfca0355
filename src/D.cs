/*
 * Logs a message built by string.Format from a format and arguments.
 */
using UnityEngine;

// Formatted logging.
public static class D
{
    public static void log(string format, params object[] args)
    {
        Debug.Log(string.Format(format, args));
    }
}
