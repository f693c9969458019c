using UnityEngine.SceneManagement;

namespace LorbeNix
{
    /// <summary>
    /// Scene look-ups over the scenes loaded now.
    /// </summary>
    public static class DSceneManager
    {
        /// <summary>
        /// Finds the loaded scene with that build index; false when none is loaded.
        /// </summary>
        public static bool DFindLoadedScene(int buildIndex, out Scene scene)
        {
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                scene = SceneManager.GetSceneAt(i);
                if (scene.buildIndex == buildIndex && scene.isLoaded)
                {
                    return true;
                }
            }
            scene = new Scene();
            return false;
        }
    }
}
