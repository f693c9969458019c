/*
 * Copies the fill amount of the first Image found on this object or its children to every other
 * one, only when that value changed since the last copy.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISlideParent_ctrl : MonoBehaviour {

    float oldAmount = -1f;

    public Image[] childSlides;

    void Awake()
    {
        childSlides = GetComponentsInChildren<Image> ();
    }

    void Update () {
        if (childSlides[0].fillAmount != oldAmount) {
            for (int i = 1; i < childSlides.Length; i++) {
                childSlides[i].fillAmount = childSlides[0].fillAmount;
            }
            oldAmount = childSlides[0].fillAmount;
        }
    }
}
