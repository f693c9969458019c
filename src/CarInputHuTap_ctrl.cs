using UnityEngine;

/// <summary>
/// Tap input for a lane-race car: a tap on the left half of the screen asks for the lane to the
/// left, on the right half for the lane to the right; the arrow keys do the same.
/// </summary>
public class CarInputHuTap_ctrl : CarInputHu_ctrl
{
    #region Unity API
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow))
            AskLaneChange(-1);
        else if (Input.GetKeyDown(KeyCode.RightArrow))
            AskLaneChange(1);

        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            if (touch.phase == TouchPhase.Began)
                AskLaneChange(touch.position.x < Screen.width * 0.5f ? -1 : 1);
        }
    }
    #endregion
}
