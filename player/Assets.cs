/*
 * Builds the game's ScriptableObject assets on first request and keeps one instance per type in a
 * cache until Clear empties it. Get creates the instance, names it after its type, fills it
 * through Build and then caches it. Build picks a filler by the asset's concrete type. A filler
 * may call Get for another type, so that asset is built and cached first. Art is a blank Sprite,
 * and prefabs come from SceneFill, PowerPrefabs and the scene helpers below.
 */
using System;
using System.Collections.Generic;
using RSP;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The game's data assets as the project holds them: one instance per type, filled with the
    /// entries the game's codes name (power-ups, rarities, characters, categories, envelopes,
    /// tracks); art is a blank placeholder. Types without a builder here are empty assets.
    /// </summary>
    public static class Assets
    {
        /// <summary>
        /// Character ids run from 1 to this count, and each id indexes CharacterTags at id - 1, so
        /// the 16 tags cover ids 1..16.
        /// </summary>
        public const int CharacterCount = 16;
        /// <summary>
        /// The category list gets this many entries, but the difficulty list gets one more, because
        /// its loop includes this value.
        /// </summary>
        const int CategoryCount = 9;
        /// <summary>
        /// Envelope codes run from 1 to this count, cast straight to EnvelopeTag.
        /// </summary>
        const int EnvelopeCount = 6;

        /// <summary>
        /// The key is the requested type, so Get&lt;T&gt; and Get(typeof(T)) share one entry.
        /// </summary>
        static readonly Dictionary<Type, ScriptableObject> s_assets = new Dictionary<Type, ScriptableObject>();

        /// <summary>Made anew for each start of the game.</summary>
        public static void Clear() { s_assets.Clear(); }

        /// <summary>
        /// The cast holds because the cached asset was created from this same type.
        /// </summary>
        public static T Get<T>() where T : ScriptableObject { return (T)Get(typeof(T)); }

        public static ScriptableObject Get(Type type)
        {
            ScriptableObject asset;
            // Only a miss builds. After Clear, the next request builds a fresh asset.
            if (!s_assets.TryGetValue(type, out asset))
            {
                asset = ScriptableObject.CreateInstance(type);
                asset.name = type.Name;
                // Filling happens before caching. A filler that asks for another type, as the
                // difficulty filler does for the power-up AI, gets that asset built and stored
                // first.
                Build(asset);
                s_assets[type] = asset;
            }
            return asset;
        }

        /// <summary>Rivals that launch a power of each kind they carry as soon as its energy allows
        /// (the curves flat at the probability, full smartness), looking again every 3 to 6 s; at 0
        /// they never launch. A setup per rival of the largest grid (the tutorial's five).</summary>
        public static PowerUpsAI_scrObj RivalsAI(PowerUpsAI_scrObj powersAI, float probability)
        {
            // Five setups replace any earlier ones, one per rival.
            powersAI.rivalsPowerUpsSetup = new PowerUpsAI_scrObj.RivalSetup[5];
            // Each rival gets one entry per type in RaceScenes.AIPowerTypes, and the three curves
            // return the probability for every input; for example, with probability 1 a curve
            // gives 1 at both 0 and 1.
            for (int i = 0; i < powersAI.rivalsPowerUpsSetup.Length; i++)
                powersAI.rivalsPowerUpsSetup[i] = new PowerUpsAI_scrObj.RivalSetup
                {
                    rivalSetup = Array.ConvertAll(RaceScenes.AIPowerTypes, t => new PowerUpsAI_scrObj.RivalSetup.PowersSetup { powerUpType = t, minRevPeriod = 3f, maxRevPeriod = 6f, smartness = 1f }),
                    positionVsProbability = AnimationCurve.Linear(0f, probability, 1f, probability),
                    raceAmountVsProbability = AnimationCurve.Linear(0f, probability, 1f, probability),
                    contextVsProbability = AnimationCurve.Linear(0f, probability, 1f, probability),
                };
            // The asset passed in is changed in place and returned, so callers can chain the call.
            return powersAI;
        }

        /// <summary>
        /// The non-public parameterless constructor gives a Sprite with no texture behind it.
        /// </summary>
        static Sprite Art() { return (Sprite)Activator.CreateInstance(typeof(Sprite), true); }

        static GameObject ShowroomCar(int id)
        {
            // The showroom car carries an Animator and ShowroomCarAnimation, and nothing else.
            GameObject car = SceneFill.NewPrefab("Showroom car " + id);
            car.AddComponent<Animator>();
            car.AddComponent<ShowroomCarAnimation>();
            return car;
        }

        /// <summary>A racer's look in the race: a blank body and the driver, with one pose of each kind.</summary>
        static CarSkin_model GameplaySkin(int id)
        {
            GameObject skin = SceneFill.NewPrefab("Racer skin " + id);
            GameObject driver = new GameObject("Driver");
            driver.transform.SetParent(skin.transform, false);
            CharacterAnimation_ctrl poses = driver.AddComponent<CharacterAnimation_ctrl>();
            // The controller's animator and pose counts are private, so they are set by reflection
            // on the driver object.
            System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            // The Animator is added to the driver, the same object that holds the controller.
            typeof(CharacterAnimation_ctrl).GetField("m_animator", flags).SetValue(poses, driver.AddComponent<Animator>());
            // Each named private count field is set to 2.
            foreach (string count in new[] { "m_introAnims", "m_winAnims", "m_loseAnims", "m_jumpAnims", "m_stunAnims", "m_gladAnims", "m_letDownAnims" })
                typeof(CharacterAnimation_ctrl).GetField(count, flags).SetValue(poses, 2);
            return skin.AddComponent<CarSkin_model>();
        }

        /// <summary>Each power-up's rarity by tag, as the game's parameters give them.</summary>
        static readonly int[] PowerUpRarities = { 1, 1, 1, 1, 2, 2, 2, 2, 3, 2, 3, 2, 3, 3, 4, 4, 3, 4, 4 };

        /// <summary>Each character's tag by code, as the game's parameters name them.</summary>
        static readonly string[] CharacterTags = { "Punk", "Partyman", "Clay", "Turista", "Niche", "Tito", "Pro", "Luchador", "Conejo", "Mexicano", "Momia", "Gamer", "Loco", "Malito", "Rayo", "Nube" };

        static void Build(ScriptableObject asset)
        {
            // Types that match no branch stay as CreateInstance made them.
            if (asset is PowerupManager_scrObj powerups)
            {
                powerups.raritySetupPowerup = new List<PowerUpRarity_smodel>();
                // One rarity entry per PowerUpRarity value, each with a blank border.
                foreach (PowerUpRarity rarity in Enum.GetValues(typeof(PowerUpRarity)))
                    powerups.raritySetupPowerup.Add(new PowerUpRarity_smodel { powerupRarity = rarity, borderRarity = Art() });
                powerups.powerups = new List<PowerUp_smodel>();
                // One power-up per PowerUpTag value, with its id equal to the tag's integer value.
                foreach (PowerUpTag tag in Enum.GetValues(typeof(PowerUpTag)))
                    powerups.powerups.Add(new PowerUp_smodel
                    {
                        id = (int)tag, powerUpTag = tag, visibleName = tag.ToString(), powerupRarity = (PowerUpRarity)PowerUpRarities[(int)tag - 1],
                        iconMini = Art(), iconLarge = Art(), borderType = Art(), gameplayPrefab = PowerPrefabs.Build(tag),
                    });
                // The default is the first tag in enum order.
                powerups.defaultPowerUp = powerups.powerups[0];
            }
            else if (asset is CharacterManager_scrObj characters)
            {
                characters.characters = new List<Character_smodel>();
                // With id 3, the tag is (CharacterTag)3 and the name is CharacterTags[2], "Clay".
                for (int id = 1; id <= CharacterCount; id++)
                    characters.characters.Add(new Character_smodel
                    {
                        id = id, characterTag = (CharacterTag)id, visibleName = CharacterTags[id - 1],
                        face = Art(), iconMini = Art(), iconLarge = Art(), selectablePrefab = ShowroomCar(id), gameplaySkinPrefab = GameplaySkin(id),
                    });
                // The default character is id 1.
                characters.defaultCharacter = characters.characters[0];
            }
            else if (asset is CategoryManager_scrObj categories)
            {
                categories.categories = new List<Category_smodel>();
                // The categories carry only blank sprites and no ids, so their position in the
                // list is all that tells them apart.
                for (int i = 0; i < CategoryCount; i++)
                    categories.categories.Add(new Category_smodel { categorySprites = Art(), categorySpritesWhite = Art(), categoryBorderSmall = Art() });
            }
            else if (asset is EnvelopesManager_scrObj envelopes)
            {
                envelopes.envelopes = new List<Envelope_smodel>();
                // Codes 1..6 become envelope tags, and the default below is code 1.
                for (int code = 1; code <= EnvelopeCount; code++)
                    envelopes.envelopes.Add(new Envelope_smodel { envelopeTag = (EnvelopeTag)code, imgEnvelope = Art() });
                envelopes.defaultEnvelope = envelopes.envelopes[0];
            }
            else if (asset is GameplayCategoriesDifficulty_scrObj difficulty)
            {
                // One difficulty per category code (0..CategoryCount): every rival with the one behaviour.
                difficulty.opponentsRacerBehaviour = new List<RacerBehaviour_smodel> { new RacerBehaviour_smodel { powerIABehaviour = Get<PowerUpsAI_scrObj>() } };
                // The loop runs from 0 through CategoryCount, giving 10 entries.
                difficulty.categoriesDifficulties = new List<CategoryDifficulty_smodel>();
                for (int i = 0; i <= CategoryCount; i++)
                {
                    CategoryDifficulty_smodel category = new CategoryDifficulty_smodel();
                    // Each category fields three opponents that use behaviour index 0, the only
                    // entry in opponentsRacerBehaviour.
                    category.oppsBehavDistribution.Add(new DifficultyGroup_smodel { oppBehaviourIx = 0, oppCount = 3 });
                    difficulty.categoriesDifficulties.Add(category);
                }
            }
            else if (asset is PowerUpsAI_scrObj powersAI)
                RivalsAI(powersAI, 1f);
            else if (asset is TutorialStages_scrObj stages)
            {
                // Six stages, each with messages built from its name, for example "Coins: tap to
                // start" and "Coins: go on".
                string[] names = { "Burnout", "Coins", "Ahead hits", "Blocks", "Area hits", "Top 3" };
                stages.stageMessages = new List<TutorialStages_scrObj.SingleStage>();
                foreach (string stage in names)
                    stages.stageMessages.Add(new TutorialStages_scrObj.SingleStage
                    {
                        titleStartMessage = new[] { stage }, startMessage = new[] { stage + ": tap to start" },
                        middleMessage = new[] { stage + ": go on" }, iconChallenge = new[] { Art() },
                    });
                stages.titleCongratsMessage = "Well done!";
                stages.titleRetryMessage = "Try again";
                stages.titleFinalMessage = "Ready to race!";
                // The congratulation and final endings share one text.
                stages.endCongratsMessage = stages.endFinalMessage = "Tap to go on";
                stages.endRetryMessage = "Tap to retry";
                // One blank sprite serves all four character poses.
                stages.charIdle = stages.charChallenging = stages.charWinner = stages.charLoser = Art();
            }
            else if (asset is LevelManager_scrObj levels)
            {
                // Tracks 1..TrackCount are added to the asset's existing list, with names like
                // RSP_Track1 and build index 3 + id, so track 1 maps to build index 4.
                for (int id = 1; id <= GameScenes.TrackCount; id++)
                    levels.tracks.Add(new TrackScene_smodel { id = id, name = GameScenes.TrackName(id), scenesBuildIndex = new[] { GameScenes.TrackBuildIndex(id) } });
            }
        }
    }
}
