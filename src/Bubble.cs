/*
 * Holds a bubble's colour: None plus eight colours. A level character '1' to '8' maps to that
 * colour and anything else to None. A random pick draws evenly from a given list.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bubble : MonoBehaviour
{
    public enum Type { None, Color1, Color2, Color3, Color4, Color5, Color6, Color7, Color8 }

    public Type type;

    public static Type CharToType(char c)
    {
        return c >= '1' && c <= '8' ? (Type)(c - '0') : Type.None;
    }

    public static Type GetRandomColorFromList(List<Type> list)
    {
        return list[Random.Range(0, list.Count)];
    }
}
