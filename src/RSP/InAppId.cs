namespace RSP
{
    /// <summary>
    /// A store pack; its value is the product number sent to the server (1 to 4).
    /// </summary>
    public enum InAppId
    {
        Default = -1,
        inAppNull = 0,
        inAppOne = 1,
        inAppTwo = 2,
        inAppThree = 3,
        inAppFour = 4
    }
}
