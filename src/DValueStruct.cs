/// <summary>
/// A small serializable value with a name, for the inspector.
/// </summary>
[System.Serializable]
public struct DValueStruct
{
    public string nameA;
}
