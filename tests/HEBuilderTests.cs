using System.Collections.Generic;
using RSP;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HEBuilderTests : SessionTest
    {
        static HEPersistBuilder MakeBuilder()
        {
            HEPersistBuilder builder = new GameObject("HEPersist").AddComponent<HEPersistBuilder>();
            SetField(builder, "m_writePersistBaseIn", HEPersistBuilder.ExecutionMode.EditorAndBuilds);
            SetField(builder, "m_writeOpponentsIn", HEPersistBuilder.ExecutionMode.Neither);
            HEPersistBuilder.PlayerSelection player = new HEPersistBuilder.PlayerSelection();
            player.carSelected = (CharacterTag)2;
            player.powerSelected = new[] { PowerUpTag.Turbo, PowerUpTag.Bubble, PowerUpTag.Shield, PowerUpTag.OilSplash };
            SetField(builder, "playerSelection", player);
            SetField(builder, "editorPlayersName", new List<string> { "Ana" });
            HEPersistBuilder.PlayerSelection rival = new HEPersistBuilder.PlayerSelection();
            rival.carSelected = (CharacterTag)3;
            rival.powerSelected = new[] { PowerUpTag.Freeze };
            // The same selection listed twice still gives two opponents.
            SetField(builder, "opponentsSelection", new List<HEPersistBuilder.PlayerSelection> { rival, rival });
            return builder;
        }

        [Fact]
        public void TheEditorBuilderFillsAnEmptySessionWithTheBuiltInLogin()
        {
            MakeBuilder().WritePersistence();

            Assert.Equal(14, CurrSession_persist.gameData.gameCharacters.Count);
            // The name comes from the built-in login; editorPlayersName does not rename the
            // player.
            Assert.Equal("Player", CurrSession_persist.userData.profile.userName);
            Assert.Equal(2, (int)CurrSession_persist.currentCharSelected);
            // The selected car and power-ups come from playerSelection in its order.
            Assert.Equal(new[] { PowerUpTag.Turbo, PowerUpTag.Bubble, PowerUpTag.Shield, PowerUpTag.OilSplash }, CurrSession_persist.currPowerupsSelected.ToArray());
            Assert.Equal(400, CurrSession_persist.userData.userPowerUps.Find(p => p.code == 36).availableUses);
        }

        [Fact]
        public void TheEditorOpponentsReplaceTheSessionsUntilRestored()
        {
            HEPersistBuilder builder = MakeBuilder();
            builder.WritePersistence();

            Assert.Equal(2, CurrSession_persist.opponents.Count);
            Assert.Equal(-10001, CurrSession_persist.opponents[1].user.playerId);
            // The name given in editorPlayersName reaches the rival lookup.
            Assert.Equal("Ana", CurrSession_persist.GPRivalGetUserInfo(1).userProfile.userName);
            Assert.Equal((int)PowerUpTag.Freeze, CurrSession_persist.GPRivalGetPowerUp(0, 0).userPowerUpInfo.code);

            builder.RestorePersistence();
            // Restoring returns opponents to the empty session's null.
            Assert.Null(CurrSession_persist.opponents);
        }

        [Fact]
        public void TheLoginBuilderGivesEveryWorkingPowerUpInDuelMode()
        {
            LoginFromBurnedJson();

            HELoginPersistBuilder.WritePersistence();

            // The login builder replaces the four power-ups from the burned-in login with 19.
            Assert.Equal(19, CurrSession_persist.userData.userPowerUps.Count);
            Assert.Equal(GameplayMode.MultiplayerDuel, CurrSession_persist.gameplayMode);
        }
    }
}
