/*
 * Each test puts an Animator and the component under test on a bare GameObject, calls the
 * component's public methods and then reads the Animator's parameters back, so the Animator is the
 * only place results are checked. The driver's m_animator and m_winAnims are set by reflection
 * instead of being found by the component. A pose reaches the Animator only after InitCharAnim, as
 * the second test shows.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs that drive an Animator: the driver's poses and the store's animation events.
    /// </summary>
    public class AnimationTests : EngineTest
    {
        /// <summary>
        /// A m_winAnims of 2 is what limits the Win_num checked below to the range 1 to 2.
        /// </summary>
        static CharacterAnimation_ctrl Driver(out Animator animator)
        {
            GameObject go = new GameObject("Driver");
            animator = go.AddComponent<Animator>();
            CharacterAnimation_ctrl driver = go.AddComponent<CharacterAnimation_ctrl>();
            SetField(driver, "m_animator", animator);
            SetField(driver, "m_winAnims", 2);
            return driver;
        }

        [Fact]
        public void DriverPosesSetTheAnimatorOnceInitialised()
        {
            CharacterAnimation_ctrl driver = Driver(out Animator animator);

            driver.InitCharAnim(1.5f);
            // 2 is over the limit and reads back as 1, while -0.5 is inside it and reads back
            // unchanged.
            driver.IdlePose(2f, -0.5f);
            driver.EndPose(true);

            Assert.Equal(1.5f, animator.GetFloat("IdleMultiplier"));
            // The blend inputs are clamped to -1..1.
            Assert.Equal(1f, animator.GetFloat("IdleX_blend"));
            Assert.Equal(-0.5f, animator.GetFloat("IdleZ_blend"));
            Assert.True(animator.GetBool("Win_state"));
            Assert.InRange(animator.GetInteger("Win_num"), 1, 2);
            Assert.False(animator.GetBool("Lose_state"));
        }

        [Fact]
        public void DriverIgnoresPosesBeforeItIsInitialised()
        {
            CharacterAnimation_ctrl driver = Driver(out Animator animator);
            EngineHost.Step();

            driver.IdlePose(0.5f, 0.5f);
            driver.JumpPose();

            Assert.False(driver.isInitialized);
            // A value of 0 here means the 0.5 passed to IdlePose never reached the Animator.
            Assert.Equal(0f, animator.GetFloat("IdleX_blend"));
            Assert.False(animator.GetBool("Jump_state"));
        }

        [Fact]
        public void StoreAnimationEventsClearTheirFlags()
        {
            GameObject go = new GameObject("Store");
            Animator animator = go.AddComponent<Animator>();
            Store_Ctrl store = go.AddComponent<Store_Ctrl>();
            // Both flags start true, so the test can show that the event clears only its own flag.
            animator.SetBool("boolToStoreIn", true);
            animator.SetBool("boolToStoreOut", true);
            EngineHost.Step();

            store.AnimEvent_Store_In_Finish();

            Assert.False(animator.GetBool("boolToStoreIn"));
            Assert.True(animator.GetBool("boolToStoreOut"));
        }
    }
}
