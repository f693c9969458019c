namespace RSP
{
    /// <summary>
    /// A race track: its id, its name and the build indexes of the scenes loaded together for it.
    /// </summary>
    [System.Serializable]
    public class TrackScene_smodel
    {
        public int id;
        public string name;
        public int[] scenesBuildIndex = new int[0];
    }
}
