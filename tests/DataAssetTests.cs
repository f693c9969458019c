/*
 * Tests the lookups of the game's data assets, each of which answers whether it found the entry
 * and hands it back through an out parameter, giving the asset's default entry (or null, for
 * rarities) on a miss. The assets are built in memory with ScriptableObject.CreateInstance and
 * filled field by field. The last fact loads a session and checks that a race power joins the
 * user's levelled stats with the asset's prefab.
 */
using System.Collections.Generic;
using RSP;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DataAssetTests : SessionTest
    {
        /// <summary>
        /// Every manager built here has the same two rarities, Common then Epic.
        /// </summary>
        static PowerupManager_scrObj MakePowerups(PowerUp_smodel defaultPowerUp, params PowerUp_smodel[] powerups)
        {
            PowerupManager_scrObj manager = ScriptableObject.CreateInstance<PowerupManager_scrObj>();
            manager.defaultPowerUp = defaultPowerUp;
            manager.powerups = new List<PowerUp_smodel>(powerups);
            manager.raritySetupPowerup = new List<PowerUpRarity_smodel>
            {
                new PowerUpRarity_smodel { powerupRarity = PowerUpRarity.Common },
                new PowerUpRarity_smodel { powerupRarity = PowerUpRarity.Epic },
            };
            return manager;
        }

        [Fact]
        public void PowerUpsAreFoundByCodeOrTagElseTheDefaultComesBack()
        {
            PowerUp_smodel fallback = new PowerUp_smodel { id = 0 };
            PowerUp_smodel turbo = new PowerUp_smodel { id = 1, powerUpTag = PowerUpTag.Turbo };
            PowerupManager_scrObj manager = MakePowerups(fallback, turbo);

            PowerUp_smodel found;
            Assert.True(manager.GetPowerUp(1, out found));
            Assert.Same(turbo, found);
            Assert.True(manager.GetPowerUp(PowerUpTag.Turbo, out found));
            Assert.Same(turbo, found);
            // Totem has no entry, so the lookup fails yet still hands back the default rather than
            // null.
            Assert.False(manager.GetPowerUp(PowerUpTag.Totem, out found));
            Assert.Same(fallback, found);
        }

        [Fact]
        public void ARarityIsFoundByTheServersRarityCode()
        {
            PowerupManager_scrObj manager = MakePowerups(null);

            PowerUpRarity_smodel rarity;
            // With only Common and Epic set up, code 3 finds the Epic entry and code 2 none;
            // unlike the other lookups a miss gives null.
            Assert.True(manager.GetRarityPowerUp(3, out rarity));
            Assert.Equal(PowerUpRarity.Epic, rarity.powerupRarity);
            Assert.False(manager.GetRarityPowerUp(2, out rarity));
            Assert.Null(rarity);
        }

        [Fact]
        public void CharactersAreFoundByTagElseTheDefaultComesBack()
        {
            CharacterManager_scrObj manager = ScriptableObject.CreateInstance<CharacterManager_scrObj>();
            Character_smodel fallback = new Character_smodel();
            Character_smodel clay = new Character_smodel { id = 3, characterTag = (CharacterTag)3 };
            manager.defaultCharacter = fallback;
            manager.characters = new List<Character_smodel> { clay };

            Character_smodel found;
            Assert.True(manager.GetCharacter((CharacterTag)3, out found));
            Assert.Same(clay, found);
            // The int overload misses too, giving the default character.
            Assert.False(manager.GetCharacter(4, out found));
            Assert.Same(fallback, found);
        }

        [Fact]
        public void EnvelopeKindsAreFoundByTheServersEnvelopeCode()
        {
            EnvelopesManager_scrObj manager = ScriptableObject.CreateInstance<EnvelopesManager_scrObj>();
            Envelope_smodel fallback = new Envelope_smodel();
            Envelope_smodel rare = new Envelope_smodel { envelopeTag = (EnvelopeTag)2 };
            manager.defaultEnvelope = fallback;
            manager.envelopes = new List<Envelope_smodel> { rare };

            Envelope_smodel found;
            // The int code matches the envelope tag of the same numeric value.
            Assert.True(manager.GetEnvelopeProperties(2, out found));
            Assert.Same(rare, found);
            Assert.False(manager.GetEnvelopeProperties((EnvelopeTag)5, out found));
            Assert.Same(fallback, found);
        }

        [Fact]
        public void ARacePowerTakesTheStatsOfTheUsersLevelAndTheAssetsPrefab()
        {
            LoginFromBurnedJson();
            // The level is changed in the session before its info is read, so the stats below are
            // those of level 3.
            CurrSession_persist.userData.userPowerUps[0].levelId = 3;
            GameObject prefab = new GameObject("TurboPower");
            // This asset entry has no tag: the Turbo tag checked below comes from the session's
            // info, and only the prefab from the asset.
            PowerupManager_scrObj manager = MakePowerups(null, new PowerUp_smodel { id = 1, gameplayPrefab = prefab });
            PowerUpInfo_smodel info;
            CurrSession_persist.GetPowerUpInfo(1, out info);

            // The constructor joins the session's info with the manager's entry of the same id.
            PowerUpInfoGameplay_smodel power = new PowerUpInfoGameplay_smodel(info, manager);

            Assert.Equal(PowerUpTag.Turbo, power.powerUpTag);
            Assert.Equal(10, power.availableUses);
            Assert.Equal(3.5f, power.powerStats.cooldown);
            Assert.Equal(2.5f, power.powerStats.effectInCarDuration);
            Assert.Equal(2.5f, power.powerStats.energyCost);
            Assert.Same(prefab, power.gameplayPrefab);
        }
    }
}
