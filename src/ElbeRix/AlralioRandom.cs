/*
 * Picks a uniformly random list element; an empty list makes the index throw.
 */
using System.Collections.Generic;
using UnityEngine;

public class AlralioRandom
{
    public static T OneInArray<T>(List<T> list)
    {
        return list[Random.Range(0, list.Count)];
    }
}
