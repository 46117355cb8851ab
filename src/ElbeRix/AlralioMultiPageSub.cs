/*
 * Switches pages by hiding this GameObject and showing the other one.
 */
using UnityEngine;

public class AlralioMultiPageSub : MonoBehaviour
{
    public void ChangeTo(AlralioMultiPageSub other)
    {
        gameObject.SetActive(false);
        other.gameObject.SetActive(true);
    }
}
