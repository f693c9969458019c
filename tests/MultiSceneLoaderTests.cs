/*
 * Tests MultiSceneLoader_ctrl against scenes registered with EngineHost by build index. Each
 * scene's factory creates one named GameObject, so a load shows up in the hierarchy. One test
 * loads several indices and steps frames until the completion callback runs. The other test
 * preloads a scene and expects no second copy of it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class MultiSceneLoaderTests : EngineTest
    {
        MultiSceneLoader_ctrl NewLoader()
        {
            EngineHost.RegisterScene("Track_A", 3, () => new GameObject("Road A"));
            EngineHost.RegisterScene("Track_A_Props", 4, () => new GameObject("Props A"));
            return new GameObject("Loader").AddComponent<MultiSceneLoader_ctrl>();
        }

        [Fact]
        public void LoadsEachSceneAdditivelyInLaterFramesThenMakesTheFirstActive()
        {
            MultiSceneLoader_ctrl loader = NewLoader();
            bool loaded = false;
            List<float> progress = new List<float>();

            // The list repeats index 3. After five stepped frames the test expects the completion
            // callback to have run, the progress callback's last value to be 1, and scene 3 (the
            // first index) to be active.
            loader.LoadScenesAdditive(new[] { 3, 4, 3 }, () => loaded = true, p => progress.Add(p));

            Assert.True(loader.isLoadingScenes);
            Assert.False(loaded);
            EngineHost.Step(5);

            Assert.True(loaded);
            Assert.False(loader.isLoadingScenes);
            Assert.Equal("Track_A", SceneManager.GetActiveScene().name);
            Assert.True(SceneManager.GetSceneByBuildIndex(4).isLoaded);
            Assert.NotNull(GameObject.Find("Road A"));
            Assert.NotNull(GameObject.Find("Props A"));
            Assert.Equal(1.0f, progress[progress.Count - 1]);
            // The loader keeps itself across scene loads.
            Assert.Equal("DontDestroyOnLoad", loader.gameObject.scene.name);
        }

        [Fact]
        public void ScenesAlreadyLoadedAreNotLoadedAgain()
        {
            MultiSceneLoader_ctrl loader = NewLoader();
            SceneManager.LoadScene(3, LoadSceneMode.Additive);
            EngineHost.Step();
            bool loaded = false;

            // Scene 3 is already loaded, so the completion callback is expected to have run before
            // any further frame is stepped.
            loader.LoadScenesAdditive(new[] { 3 }, () => loaded = true);

            Assert.True(loaded);
            Assert.False(loader.isLoadingScenes);
            Assert.Single(GameObject.FindObjectsOfType<Transform>(), t => t.name == "Road A");
        }
    }
}
