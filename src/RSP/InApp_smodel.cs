namespace RSP
{
    /// <summary>
    /// A store in-app product as the analytics setup lists it.
    /// </summary>
    [System.Serializable]
    public class InApp_smodel
    {
    }
}
