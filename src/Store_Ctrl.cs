using UnityEngine;

public class Store_Ctrl : MonoBehaviour {

    private Animator animatorStore;

    // Use this for initialization
    void Start () {
        animatorStore = this.gameObject.GetComponent<Animator>();
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// these are to close bool in the animator to stop the script flipping back to the other anim
    /// </summary>
    public void AnimEvent_Store_In_Finish()
    {
       animatorStore.SetBool("boolToStoreIn",false);
    }

    public void AnimEvent_Store_Out_Finish()
    {
        animatorStore.SetBool("boolToStoreOut", false);
    }


}
