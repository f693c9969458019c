namespace RSP
{
    /// <summary>
    /// A character, by the server's character code (the game names no character in code: values are cast from and to the codes).
    /// </summary>
    public enum CharacterTag
    {
    }
}
