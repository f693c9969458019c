using UnityEngine;

public class TestingStructureData : MonoBehaviour
{
    // INSPECTOR FIELDS
    public DValueStruct valueStruct;

    // UNITY EVENTS    
    void Start()
    {
        // Writes into the serialized struct field itself, so the new name shows in the inspector.
        valueStruct.nameA = "Hola";
    }

    // Update is called once per frame
    void Update()
    {

    }
}
