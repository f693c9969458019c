/*
 * Spins the object around its local Y axis each frame by a curve value, with the curve input
 * cycling from 0 to 1.
 */
using UnityEngine;

public class Test_movement : MonoBehaviour
{
    public float        value;
    public float        value2;
    public float        speed;

    public AnimationCurve animRotate;

	void Start () 
    {
        value = 0;	
	}
	
	void Update () 
    {
        // The step uses the fixed timestep, so it is equal every frame: with fixedDeltaTime 0.02
        // it adds 0.0014, wrapping after about 715 frames.
        value = value + Time.fixedDeltaTime * 0.07f;
        if(value > 1)
        {
            value = 0;
        }

        value2 = animRotate.Evaluate(value);

        transform.Rotate(Vector3.up, value2);
	}
}
