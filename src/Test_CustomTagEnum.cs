/*
 * Holds a reference to a CustomTags_scrObj asset; Start and Update are empty.
 */
using LorbeNix;

using UnityEngine;

public class Test_CustomTagEnum : MonoBehaviour {

    public CustomTags_scrObj tagSet;

    private void Start() {

    }

    private void Update() {

    }
}
