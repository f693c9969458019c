using UnityEngine;

namespace RSP
{
    /// <summary>
    /// The art of one category, set in the categories data asset (category code N is entry N-1).
    /// </summary>
    [System.Serializable]
    public class Category_smodel
    {
        public Sprite categorySprites;
        public Sprite categorySpritesWhite;
        public Sprite categoryBorderSmall;
    }
}
