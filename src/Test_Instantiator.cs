/*
 * Spawns instantiateCount copies of the prefab as children of this object, laid out in a square
 * grid with objectSpacing between neighbours on X and Z.
 */
using UnityEngine;

public class Test_Instantiator : MonoBehaviour {

    public GameObject prefab;
    public int instantiateCount;
    public float objectSpacing;

    private void Start() {
        // The side length is the rounded-up square root: 10 objects give 4 rows, filling a 4 by 4
        // grid column by column and stopping after the tenth.
        int rows = Mathf.CeilToInt(Mathf.Sqrt(instantiateCount));
        int count = 0;
        for(int x = 0; x < rows; x++) {
            for(int z = 0; z < rows; z++) {
                if(count >= instantiateCount) {
                    // Return leaves both loops once the requested count is reached.
                    return;
                }

                Vector3 positionOffset = new Vector3(x * objectSpacing, 0, z * objectSpacing);
                Instantiate(prefab, transform.position + positionOffset, Quaternion.identity, transform);
                count++;
            }
        }
    }

    private void Update() {

    }
}
