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
        public const int CharacterCount = 16;
        const int CategoryCount = 8;
        const int EnvelopeCount = 6;

        static readonly Dictionary<Type, ScriptableObject> s_assets = new Dictionary<Type, ScriptableObject>();

        /// <summary>Made anew for each start of the game.</summary>
        public static void Clear() { s_assets.Clear(); }

        public static T Get<T>() where T : ScriptableObject { return (T)Get(typeof(T)); }

        public static ScriptableObject Get(Type type)
        {
            ScriptableObject asset;
            if (!s_assets.TryGetValue(type, out asset))
            {
                asset = ScriptableObject.CreateInstance(type);
                asset.name = type.Name;
                Build(asset);
                s_assets[type] = asset;
            }
            return asset;
        }

        static Sprite Art() { return (Sprite)Activator.CreateInstance(typeof(Sprite), true); }

        static GameObject ShowroomCar(int id)
        {
            GameObject car = SceneFill.NewPrefab("Showroom car " + id);
            car.AddComponent<Animator>();
            car.AddComponent<ShowroomCarAnimation>();
            return car;
        }

        /// <summary>Each power-up's rarity by tag, as the game's parameters give them.</summary>
        static readonly int[] PowerUpRarities = { 1, 1, 1, 1, 2, 2, 2, 2, 3, 2, 3, 2, 3, 3, 4, 4, 3, 4, 4 };

        static void Build(ScriptableObject asset)
        {
            if (asset is PowerupManager_scrObj powerups)
            {
                powerups.raritySetupPowerup = new List<PowerUpRarity_smodel>();
                foreach (PowerUpRarity rarity in Enum.GetValues(typeof(PowerUpRarity)))
                    powerups.raritySetupPowerup.Add(new PowerUpRarity_smodel { powerupRarity = rarity, borderRarity = Art() });
                powerups.powerups = new List<PowerUp_smodel>();
                foreach (PowerUpTag tag in Enum.GetValues(typeof(PowerUpTag)))
                    powerups.powerups.Add(new PowerUp_smodel
                    {
                        id = (int)tag, powerUpTag = tag, visibleName = tag.ToString(), powerupRarity = (PowerUpRarity)PowerUpRarities[(int)tag - 1],
                        iconMini = Art(), iconLarge = Art(), borderType = Art(),
                    });
                powerups.defaultPowerUp = powerups.powerups[0];
            }
            else if (asset is CharacterManager_scrObj characters)
            {
                characters.characters = new List<Character_smodel>();
                for (int id = 1; id <= CharacterCount; id++)
                    characters.characters.Add(new Character_smodel
                    {
                        id = id, characterTag = (CharacterTag)id, visibleName = "Racer " + id,
                        face = Art(), iconMini = Art(), iconLarge = Art(), selectablePrefab = ShowroomCar(id),
                    });
                characters.defaultCharacter = characters.characters[0];
            }
            else if (asset is CategoryManager_scrObj categories)
            {
                categories.categories = new List<Category_smodel>();
                for (int i = 0; i < CategoryCount; i++)
                    categories.categories.Add(new Category_smodel { categorySprites = Art(), categorySpritesWhite = Art(), categoryBorderSmall = Art() });
            }
            else if (asset is EnvelopesManager_scrObj envelopes)
            {
                envelopes.envelopes = new List<Envelope_smodel>();
                for (int code = 1; code <= EnvelopeCount; code++)
                    envelopes.envelopes.Add(new Envelope_smodel { envelopeTag = (EnvelopeTag)code, imgEnvelope = Art() });
                envelopes.defaultEnvelope = envelopes.envelopes[0];
            }
            else if (asset is LevelManager_scrObj levels)
            {
                for (int id = 1; id <= GameScenes.TrackCount; id++)
                    levels.tracks.Add(new TrackScene_smodel { id = id, name = GameScenes.TrackName(id), scenesBuildIndex = new[] { GameScenes.TrackBuildIndex(id) } });
            }
        }
    }
}
