/// <summary>
/// Login answers of the server written into the game (plain JSON in the shape of
/// Api4.APIModelUserData_Res), so a scene can run without signing in: jsonLogin holds the user's
/// power-ups, one of each (the first four equipped); jsonLogin2 a whole login: game data (power-ups,
/// rarities, characters, categories, envelopes) and a user with coins, cars, power-ups and envelopes.
/// </summary>
public static class HE_BurnedDataBaseJson
{
    /// <summary>
    /// A verbatim string, so each doubled quote is a single quote in the JSON text. It holds only
    /// userPowerUps, serverCurrentTime and ApiRespond; there is no user, statistics or
    /// generalParameters section. It lists nineteen power-ups, codes 1 to 19, each at levelId 1
    /// with 100 availableUses and zero xp and historicalUses. Only codes 1 to 4 have isActive true.
    /// Any edit must keep the text valid JSON. Because this is a const, other assemblies that read
    /// it embed the value and need rebuilding after a change.
    /// </summary>
    public const string jsonLogin = @"{
  ""userData"": {
    ""userPowerUps"": [
      { ""code"": 1, ""levelId"": 1, ""isActive"": true, ""availableUses"": 100, ""xp"": 0, ""historicalUses"": 0 },
      { ""code"": 2, ""levelId"": 1, ""isActive"": true, ""availableUses"": 100, ""xp"": 0, ""historicalUses"": 0 },
      { ""code"": 3, ""levelId"": 1, ""isActive"": true, ""availableUses"": 100, ""xp"": 0, ""historicalUses"": 0 },
      { ""code"": 4, ""levelId"": 1, ""isActive"": true, ""availableUses"": 100, ""xp"": 0, ""historicalUses"": 0 },
      { ""code"": 5, ""levelId"": 1, ""isActive"": false, ""availableUses"": 100, ""xp"": 0, ""historicalUses"": 0 },
      { ""code"": 6, ""levelId"": 1, ""isActive"": false, ""availableUses"": 100, ""xp"": 0, ""historicalUses"": 0 },
      { ""code"": 7, ""levelId"": 1, ""isActive"": false, ""availableUses"": 100, ""xp"": 0, ""historicalUses"": 0 },
      { ""code"": 8, ""levelId"": 1, ""isActive"": false, ""availableUses"": 100, ""xp"": 0, ""historicalUses"": 0 },
      { ""code"": 9, ""levelId"": 1, ""isActive"": false, ""availableUses"": 100, ""xp"": 0, ""historicalUses"": 0 },
      { ""code"": 10, ""levelId"": 1, ""isActive"": false, ""availableUses"": 100, ""xp"": 0, ""historicalUses"": 0 },
      { ""code"": 11, ""levelId"": 1, ""isActive"": false, ""availableUses"": 100, ""xp"": 0, ""historicalUses"": 0 },
      { ""code"": 12, ""levelId"": 1, ""isActive"": false, ""availableUses"": 100, ""xp"": 0, ""historicalUses"": 0 },
      { ""code"": 13, ""levelId"": 1, ""isActive"": false, ""availableUses"": 100, ""xp"": 0, ""historicalUses"": 0 },
      { ""code"": 14, ""levelId"": 1, ""isActive"": false, ""availableUses"": 100, ""xp"": 0, ""historicalUses"": 0 },
      { ""code"": 15, ""levelId"": 1, ""isActive"": false, ""availableUses"": 100, ""xp"": 0, ""historicalUses"": 0 },
      { ""code"": 16, ""levelId"": 1, ""isActive"": false, ""availableUses"": 100, ""xp"": 0, ""historicalUses"": 0 },
      { ""code"": 17, ""levelId"": 1, ""isActive"": false, ""availableUses"": 100, ""xp"": 0, ""historicalUses"": 0 },
      { ""code"": 18, ""levelId"": 1, ""isActive"": false, ""availableUses"": 100, ""xp"": 0, ""historicalUses"": 0 },
      { ""code"": 19, ""levelId"": 1, ""isActive"": false, ""availableUses"": 100, ""xp"": 0, ""historicalUses"": 0 }
    ]
  },
  ""serverCurrentTime"": 1700000000,
  ""ApiRespond"": true
}";

    /// <summary>
    /// The user's lists match the statistics counts: five power-ups and two characters. Power-ups 1
    /// to 4 are active with 10 uses each, and power-up 5 is inactive with 5 uses. Envelope code 0
    /// matches none of the six gameEnvelopes entries and appears on empty-looking slots. All
    /// nineteen gamePowerUps share one level table: costInRays falls by 0.25 per level, from 3.0 to
    /// 2.0. Rare, Epic and Legendary rarity needs are 2, 3 and 4 times the Common values. For
    /// example, level 3 costs 150, 300, 450 and 600 coins. The five categories differ only in code
    /// and name.
    /// </summary>
    public const string jsonLogin2 = @"{
  ""userData"": {
    ""deviceId"": ""HE_EDITOR_DEVICE"",
    ""accesToken"": """",
    ""pushNotification"": { ""deviceToken"": """", ""deviceType"": ""ANDROID"" },
    ""user"": { ""playerId"": 1 },
    ""statistics"": {
      ""arrives"": { ""pos1"": 0, ""pos2"": 0, ""pos3"": 0, ""pos4"": 0, ""pos5"": 0, ""pos6"": 0 },
      ""lastRace"": """",
      ""winStreak"": 0,
      ""loseStreak"": 0,
      ""characters"": 2,
      ""powerUps"": 5,
      ""tutorialRealized"": true,
      ""tutorialEnvelopeOpened"": true
    },
    ""profile"": { ""userName"": ""Player"", ""image"": """" },
    ""status"": { ""totalCoins"": 500, ""categoryScore"": 0, ""categoryName"": ""Bronze"", ""categoryCode"": 1, ""categoryRaces"": 0, ""totalPowerUpSlots"": 4, ""totalCharacterSlots"": 3 },
    ""drivePerformance"": { ""driving"": 50, ""efficiency"": 50, ""reaction"": 50, ""aggressiveness"": 50 },
    ""userPowerUps"": [
      { ""code"": 1, ""levelId"": 1, ""isActive"": true, ""availableUses"": 10, ""xp"": 0, ""historicalUses"": 0 },
      { ""code"": 2, ""levelId"": 1, ""isActive"": true, ""availableUses"": 10, ""xp"": 0, ""historicalUses"": 0 },
      { ""code"": 3, ""levelId"": 1, ""isActive"": true, ""availableUses"": 10, ""xp"": 0, ""historicalUses"": 0 },
      { ""code"": 4, ""levelId"": 1, ""isActive"": true, ""availableUses"": 10, ""xp"": 0, ""historicalUses"": 0 },
      { ""code"": 5, ""levelId"": 1, ""isActive"": false, ""availableUses"": 5, ""xp"": 0, ""historicalUses"": 0 }
    ],
    ""userCharacters"": [
      { ""code"": 1, ""isActive"": true, ""levelId"": 1 },
      { ""code"": 2, ""isActive"": false, ""levelId"": 1 }
    ],
    ""userEnvelopes"": {
      ""freeEnvelope"": { ""code"": 5, ""openId"": 100, ""startTime"": 1700000000 },
      ""tutorialEnvelope"": { ""code"": 6, ""openId"": 101, ""startTime"": 0 },
      ""auxRaceEnvelope"": { ""code"": 0, ""openId"": 0, ""startTime"": 0 },
      ""raceEnvelopes"": [
        {
          ""slot"": 1,
          ""envelope"": { ""code"": 1, ""openId"": 102, ""startTime"": 0 }
        },
        {
          ""slot"": 2,
          ""envelope"": { ""code"": 2, ""openId"": 103, ""startTime"": 1699999400 }
        },
        {
          ""slot"": 3,
          ""envelope"": { ""code"": 0, ""openId"": 0, ""startTime"": 0 }
        },
        {
          ""slot"": 4,
          ""envelope"": { ""code"": 0, ""openId"": 0, ""startTime"": 0 }
        }
      ]
    },
    ""userStore"": {
      ""promotionEnvelopes"": [
        {
          ""slot"": 1,
          ""envelope"": { ""code"": 3, ""openId"": 104, ""startTime"": 0 }
        },
        {
          ""slot"": 2,
          ""envelope"": { ""code"": 0, ""openId"": 0, ""startTime"": 0 }
        }
      ]
    }
  },
  ""generalParameters"": {
    ""gamePowerUps"": [
      {
        ""code"": 1,
        ""tagName"": ""Turbo"",
        ""displayName"": ""Turbo"",
        ""description"": """",
        ""rarityCode"": 1,
        ""type"": ""Speedy"",
        ""levels"": [
          { ""code"": 1, ""costInRays"": 3.0, ""cooldown"": 4.0, ""effectDuration"": 2.0, ""damageOnSpeed"": 0.5, ""moveSpeedKmh"": 120.0 },
          { ""code"": 2, ""costInRays"": 2.75, ""cooldown"": 3.75, ""effectDuration"": 2.25, ""damageOnSpeed"": 0.55, ""moveSpeedKmh"": 120.0 },
          { ""code"": 3, ""costInRays"": 2.5, ""cooldown"": 3.5, ""effectDuration"": 2.5, ""damageOnSpeed"": 0.6, ""moveSpeedKmh"": 120.0 },
          { ""code"": 4, ""costInRays"": 2.25, ""cooldown"": 3.25, ""effectDuration"": 2.75, ""damageOnSpeed"": 0.65, ""moveSpeedKmh"": 120.0 },
          { ""code"": 5, ""costInRays"": 2.0, ""cooldown"": 3.0, ""effectDuration"": 3.0, ""damageOnSpeed"": 0.7, ""moveSpeedKmh"": 120.0 }
        ]
      },
      {
        ""code"": 2,
        ""tagName"": ""Shield"",
        ""displayName"": ""Shield"",
        ""description"": """",
        ""rarityCode"": 1,
        ""type"": ""Defensive"",
        ""levels"": [
          { ""code"": 1, ""costInRays"": 3.0, ""cooldown"": 4.0, ""effectDuration"": 2.0, ""damageOnSpeed"": 0.5, ""moveSpeedKmh"": 120.0 },
          { ""code"": 2, ""costInRays"": 2.75, ""cooldown"": 3.75, ""effectDuration"": 2.25, ""damageOnSpeed"": 0.55, ""moveSpeedKmh"": 120.0 },
          { ""code"": 3, ""costInRays"": 2.5, ""cooldown"": 3.5, ""effectDuration"": 2.5, ""damageOnSpeed"": 0.6, ""moveSpeedKmh"": 120.0 },
          { ""code"": 4, ""costInRays"": 2.25, ""cooldown"": 3.25, ""effectDuration"": 2.75, ""damageOnSpeed"": 0.65, ""moveSpeedKmh"": 120.0 },
          { ""code"": 5, ""costInRays"": 2.0, ""cooldown"": 3.0, ""effectDuration"": 3.0, ""damageOnSpeed"": 0.7, ""moveSpeedKmh"": 120.0 }
        ]
      },
      {
        ""code"": 3,
        ""tagName"": ""ExplosiveEggs"",
        ""displayName"": ""Explosive Eggs"",
        ""description"": """",
        ""rarityCode"": 1,
        ""type"": ""Fixed"",
        ""levels"": [
          { ""code"": 1, ""costInRays"": 3.0, ""cooldown"": 4.0, ""effectDuration"": 2.0, ""damageOnSpeed"": 0.5, ""moveSpeedKmh"": 120.0 },
          { ""code"": 2, ""costInRays"": 2.75, ""cooldown"": 3.75, ""effectDuration"": 2.25, ""damageOnSpeed"": 0.55, ""moveSpeedKmh"": 120.0 },
          { ""code"": 3, ""costInRays"": 2.5, ""cooldown"": 3.5, ""effectDuration"": 2.5, ""damageOnSpeed"": 0.6, ""moveSpeedKmh"": 120.0 },
          { ""code"": 4, ""costInRays"": 2.25, ""cooldown"": 3.25, ""effectDuration"": 2.75, ""damageOnSpeed"": 0.65, ""moveSpeedKmh"": 120.0 },
          { ""code"": 5, ""costInRays"": 2.0, ""cooldown"": 3.0, ""effectDuration"": 3.0, ""damageOnSpeed"": 0.7, ""moveSpeedKmh"": 120.0 }
        ]
      },
      {
        ""code"": 4,
        ""tagName"": ""OilSplash"",
        ""displayName"": ""Oil Splash"",
        ""description"": """",
        ""rarityCode"": 1,
        ""type"": ""Fixed"",
        ""levels"": [
          { ""code"": 1, ""costInRays"": 3.0, ""cooldown"": 4.0, ""effectDuration"": 2.0, ""damageOnSpeed"": 0.5, ""moveSpeedKmh"": 120.0 },
          { ""code"": 2, ""costInRays"": 2.75, ""cooldown"": 3.75, ""effectDuration"": 2.25, ""damageOnSpeed"": 0.55, ""moveSpeedKmh"": 120.0 },
          { ""code"": 3, ""costInRays"": 2.5, ""cooldown"": 3.5, ""effectDuration"": 2.5, ""damageOnSpeed"": 0.6, ""moveSpeedKmh"": 120.0 },
          { ""code"": 4, ""costInRays"": 2.25, ""cooldown"": 3.25, ""effectDuration"": 2.75, ""damageOnSpeed"": 0.65, ""moveSpeedKmh"": 120.0 },
          { ""code"": 5, ""costInRays"": 2.0, ""cooldown"": 3.0, ""effectDuration"": 3.0, ""damageOnSpeed"": 0.7, ""moveSpeedKmh"": 120.0 }
        ]
      },
      {
        ""code"": 5,
        ""tagName"": ""Bubble"",
        ""displayName"": ""Bubble"",
        ""description"": """",
        ""rarityCode"": 2,
        ""type"": ""Ahead"",
        ""levels"": [
          { ""code"": 1, ""costInRays"": 3.0, ""cooldown"": 4.0, ""effectDuration"": 2.0, ""damageOnSpeed"": 0.5, ""moveSpeedKmh"": 120.0 },
          { ""code"": 2, ""costInRays"": 2.75, ""cooldown"": 3.75, ""effectDuration"": 2.25, ""damageOnSpeed"": 0.55, ""moveSpeedKmh"": 120.0 },
          { ""code"": 3, ""costInRays"": 2.5, ""cooldown"": 3.5, ""effectDuration"": 2.5, ""damageOnSpeed"": 0.6, ""moveSpeedKmh"": 120.0 },
          { ""code"": 4, ""costInRays"": 2.25, ""cooldown"": 3.25, ""effectDuration"": 2.75, ""damageOnSpeed"": 0.65, ""moveSpeedKmh"": 120.0 },
          { ""code"": 5, ""costInRays"": 2.0, ""cooldown"": 3.0, ""effectDuration"": 3.0, ""damageOnSpeed"": 0.7, ""moveSpeedKmh"": 120.0 }
        ]
      },
      {
        ""code"": 6,
        ""tagName"": ""Gum"",
        ""displayName"": ""Gum"",
        ""description"": """",
        ""rarityCode"": 2,
        ""type"": ""Fixed"",
        ""levels"": [
          { ""code"": 1, ""costInRays"": 3.0, ""cooldown"": 4.0, ""effectDuration"": 2.0, ""damageOnSpeed"": 0.5, ""moveSpeedKmh"": 120.0 },
          { ""code"": 2, ""costInRays"": 2.75, ""cooldown"": 3.75, ""effectDuration"": 2.25, ""damageOnSpeed"": 0.55, ""moveSpeedKmh"": 120.0 },
          { ""code"": 3, ""costInRays"": 2.5, ""cooldown"": 3.5, ""effectDuration"": 2.5, ""damageOnSpeed"": 0.6, ""moveSpeedKmh"": 120.0 },
          { ""code"": 4, ""costInRays"": 2.25, ""cooldown"": 3.25, ""effectDuration"": 2.75, ""damageOnSpeed"": 0.65, ""moveSpeedKmh"": 120.0 },
          { ""code"": 5, ""costInRays"": 2.0, ""cooldown"": 3.0, ""effectDuration"": 3.0, ""damageOnSpeed"": 0.7, ""moveSpeedKmh"": 120.0 }
        ]
      },
      {
        ""code"": 7,
        ""tagName"": ""Coconuts"",
        ""displayName"": ""Coconuts"",
        ""description"": """",
        ""rarityCode"": 2,
        ""type"": ""Ahead"",
        ""levels"": [
          { ""code"": 1, ""costInRays"": 3.0, ""cooldown"": 4.0, ""effectDuration"": 2.0, ""damageOnSpeed"": 0.5, ""moveSpeedKmh"": 120.0 },
          { ""code"": 2, ""costInRays"": 2.75, ""cooldown"": 3.75, ""effectDuration"": 2.25, ""damageOnSpeed"": 0.55, ""moveSpeedKmh"": 120.0 },
          { ""code"": 3, ""costInRays"": 2.5, ""cooldown"": 3.5, ""effectDuration"": 2.5, ""damageOnSpeed"": 0.6, ""moveSpeedKmh"": 120.0 },
          { ""code"": 4, ""costInRays"": 2.25, ""cooldown"": 3.25, ""effectDuration"": 2.75, ""damageOnSpeed"": 0.65, ""moveSpeedKmh"": 120.0 },
          { ""code"": 5, ""costInRays"": 2.0, ""cooldown"": 3.0, ""effectDuration"": 3.0, ""damageOnSpeed"": 0.7, ""moveSpeedKmh"": 120.0 }
        ]
      },
      {
        ""code"": 8,
        ""tagName"": ""Freeze"",
        ""displayName"": ""Freeze"",
        ""description"": """",
        ""rarityCode"": 2,
        ""type"": ""Ahead"",
        ""levels"": [
          { ""code"": 1, ""costInRays"": 3.0, ""cooldown"": 4.0, ""effectDuration"": 2.0, ""damageOnSpeed"": 0.5, ""moveSpeedKmh"": 120.0 },
          { ""code"": 2, ""costInRays"": 2.75, ""cooldown"": 3.75, ""effectDuration"": 2.25, ""damageOnSpeed"": 0.55, ""moveSpeedKmh"": 120.0 },
          { ""code"": 3, ""costInRays"": 2.5, ""cooldown"": 3.5, ""effectDuration"": 2.5, ""damageOnSpeed"": 0.6, ""moveSpeedKmh"": 120.0 },
          { ""code"": 4, ""costInRays"": 2.25, ""cooldown"": 3.25, ""effectDuration"": 2.75, ""damageOnSpeed"": 0.65, ""moveSpeedKmh"": 120.0 },
          { ""code"": 5, ""costInRays"": 2.0, ""cooldown"": 3.0, ""effectDuration"": 3.0, ""damageOnSpeed"": 0.7, ""moveSpeedKmh"": 120.0 }
        ]
      },
      {
        ""code"": 9,
        ""tagName"": ""MegaRocket"",
        ""displayName"": ""Mega Rocket"",
        ""description"": """",
        ""rarityCode"": 3,
        ""type"": ""Ahead"",
        ""levels"": [
          { ""code"": 1, ""costInRays"": 3.0, ""cooldown"": 4.0, ""effectDuration"": 2.0, ""damageOnSpeed"": 0.5, ""moveSpeedKmh"": 120.0 },
          { ""code"": 2, ""costInRays"": 2.75, ""cooldown"": 3.75, ""effectDuration"": 2.25, ""damageOnSpeed"": 0.55, ""moveSpeedKmh"": 120.0 },
          { ""code"": 3, ""costInRays"": 2.5, ""cooldown"": 3.5, ""effectDuration"": 2.5, ""damageOnSpeed"": 0.6, ""moveSpeedKmh"": 120.0 },
          { ""code"": 4, ""costInRays"": 2.25, ""cooldown"": 3.25, ""effectDuration"": 2.75, ""damageOnSpeed"": 0.65, ""moveSpeedKmh"": 120.0 },
          { ""code"": 5, ""costInRays"": 2.0, ""cooldown"": 3.0, ""effectDuration"": 3.0, ""damageOnSpeed"": 0.7, ""moveSpeedKmh"": 120.0 }
        ]
      },
      {
        ""code"": 10,
        ""tagName"": ""Wave"",
        ""displayName"": ""Wave"",
        ""description"": """",
        ""rarityCode"": 3,
        ""type"": ""Area"",
        ""levels"": [
          { ""code"": 1, ""costInRays"": 3.0, ""cooldown"": 4.0, ""effectDuration"": 2.0, ""damageOnSpeed"": 0.5, ""moveSpeedKmh"": 120.0 },
          { ""code"": 2, ""costInRays"": 2.75, ""cooldown"": 3.75, ""effectDuration"": 2.25, ""damageOnSpeed"": 0.55, ""moveSpeedKmh"": 120.0 },
          { ""code"": 3, ""costInRays"": 2.5, ""cooldown"": 3.5, ""effectDuration"": 2.5, ""damageOnSpeed"": 0.6, ""moveSpeedKmh"": 120.0 },
          { ""code"": 4, ""costInRays"": 2.25, ""cooldown"": 3.25, ""effectDuration"": 2.75, ""damageOnSpeed"": 0.65, ""moveSpeedKmh"": 120.0 },
          { ""code"": 5, ""costInRays"": 2.0, ""cooldown"": 3.0, ""effectDuration"": 3.0, ""damageOnSpeed"": 0.7, ""moveSpeedKmh"": 120.0 }
        ]
      },
      {
        ""code"": 11,
        ""tagName"": ""Fireball"",
        ""displayName"": ""Fireball"",
        ""description"": """",
        ""rarityCode"": 3,
        ""type"": ""Ahead"",
        ""levels"": [
          { ""code"": 1, ""costInRays"": 3.0, ""cooldown"": 4.0, ""effectDuration"": 2.0, ""damageOnSpeed"": 0.5, ""moveSpeedKmh"": 120.0 },
          { ""code"": 2, ""costInRays"": 2.75, ""cooldown"": 3.75, ""effectDuration"": 2.25, ""damageOnSpeed"": 0.55, ""moveSpeedKmh"": 120.0 },
          { ""code"": 3, ""costInRays"": 2.5, ""cooldown"": 3.5, ""effectDuration"": 2.5, ""damageOnSpeed"": 0.6, ""moveSpeedKmh"": 120.0 },
          { ""code"": 4, ""costInRays"": 2.25, ""cooldown"": 3.25, ""effectDuration"": 2.75, ""damageOnSpeed"": 0.65, ""moveSpeedKmh"": 120.0 },
          { ""code"": 5, ""costInRays"": 2.0, ""cooldown"": 3.0, ""effectDuration"": 3.0, ""damageOnSpeed"": 0.7, ""moveSpeedKmh"": 120.0 }
        ]
      },
      {
        ""code"": 12,
        ""tagName"": ""Spikes"",
        ""displayName"": ""Spikes"",
        ""description"": """",
        ""rarityCode"": 3,
        ""type"": ""Fixed"",
        ""levels"": [
          { ""code"": 1, ""costInRays"": 3.0, ""cooldown"": 4.0, ""effectDuration"": 2.0, ""damageOnSpeed"": 0.5, ""moveSpeedKmh"": 120.0 },
          { ""code"": 2, ""costInRays"": 2.75, ""cooldown"": 3.75, ""effectDuration"": 2.25, ""damageOnSpeed"": 0.55, ""moveSpeedKmh"": 120.0 },
          { ""code"": 3, ""costInRays"": 2.5, ""cooldown"": 3.5, ""effectDuration"": 2.5, ""damageOnSpeed"": 0.6, ""moveSpeedKmh"": 120.0 },
          { ""code"": 4, ""costInRays"": 2.25, ""cooldown"": 3.25, ""effectDuration"": 2.75, ""damageOnSpeed"": 0.65, ""moveSpeedKmh"": 120.0 },
          { ""code"": 5, ""costInRays"": 2.0, ""cooldown"": 3.0, ""effectDuration"": 3.0, ""damageOnSpeed"": 0.7, ""moveSpeedKmh"": 120.0 }
        ]
      },
      {
        ""code"": 13,
        ""tagName"": ""GoldenFly"",
        ""displayName"": ""Golden Fly"",
        ""description"": """",
        ""rarityCode"": 3,
        ""type"": ""Ahead"",
        ""levels"": [
          { ""code"": 1, ""costInRays"": 3.0, ""cooldown"": 4.0, ""effectDuration"": 2.0, ""damageOnSpeed"": 0.5, ""moveSpeedKmh"": 120.0 },
          { ""code"": 2, ""costInRays"": 2.75, ""cooldown"": 3.75, ""effectDuration"": 2.25, ""damageOnSpeed"": 0.55, ""moveSpeedKmh"": 120.0 },
          { ""code"": 3, ""costInRays"": 2.5, ""cooldown"": 3.5, ""effectDuration"": 2.5, ""damageOnSpeed"": 0.6, ""moveSpeedKmh"": 120.0 },
          { ""code"": 4, ""costInRays"": 2.25, ""cooldown"": 3.25, ""effectDuration"": 2.75, ""damageOnSpeed"": 0.65, ""moveSpeedKmh"": 120.0 },
          { ""code"": 5, ""costInRays"": 2.0, ""cooldown"": 3.0, ""effectDuration"": 3.0, ""damageOnSpeed"": 0.7, ""moveSpeedKmh"": 120.0 }
        ]
      },
      {
        ""code"": 14,
        ""tagName"": ""Twister"",
        ""displayName"": ""Twister"",
        ""description"": """",
        ""rarityCode"": 4,
        ""type"": ""Area"",
        ""levels"": [
          { ""code"": 1, ""costInRays"": 3.0, ""cooldown"": 4.0, ""effectDuration"": 2.0, ""damageOnSpeed"": 0.5, ""moveSpeedKmh"": 120.0 },
          { ""code"": 2, ""costInRays"": 2.75, ""cooldown"": 3.75, ""effectDuration"": 2.25, ""damageOnSpeed"": 0.55, ""moveSpeedKmh"": 120.0 },
          { ""code"": 3, ""costInRays"": 2.5, ""cooldown"": 3.5, ""effectDuration"": 2.5, ""damageOnSpeed"": 0.6, ""moveSpeedKmh"": 120.0 },
          { ""code"": 4, ""costInRays"": 2.25, ""cooldown"": 3.25, ""effectDuration"": 2.75, ""damageOnSpeed"": 0.65, ""moveSpeedKmh"": 120.0 },
          { ""code"": 5, ""costInRays"": 2.0, ""cooldown"": 3.0, ""effectDuration"": 3.0, ""damageOnSpeed"": 0.7, ""moveSpeedKmh"": 120.0 }
        ]
      },
      {
        ""code"": 15,
        ""tagName"": ""Flash"",
        ""displayName"": ""Flash"",
        ""description"": """",
        ""rarityCode"": 4,
        ""type"": ""Area"",
        ""levels"": [
          { ""code"": 1, ""costInRays"": 3.0, ""cooldown"": 4.0, ""effectDuration"": 2.0, ""damageOnSpeed"": 0.5, ""moveSpeedKmh"": 120.0 },
          { ""code"": 2, ""costInRays"": 2.75, ""cooldown"": 3.75, ""effectDuration"": 2.25, ""damageOnSpeed"": 0.55, ""moveSpeedKmh"": 120.0 },
          { ""code"": 3, ""costInRays"": 2.5, ""cooldown"": 3.5, ""effectDuration"": 2.5, ""damageOnSpeed"": 0.6, ""moveSpeedKmh"": 120.0 },
          { ""code"": 4, ""costInRays"": 2.25, ""cooldown"": 3.25, ""effectDuration"": 2.75, ""damageOnSpeed"": 0.65, ""moveSpeedKmh"": 120.0 },
          { ""code"": 5, ""costInRays"": 2.0, ""cooldown"": 3.0, ""effectDuration"": 3.0, ""damageOnSpeed"": 0.7, ""moveSpeedKmh"": 120.0 }
        ]
      },
      {
        ""code"": 16,
        ""tagName"": ""ThunderStorm"",
        ""displayName"": ""Thunder Storm"",
        ""description"": """",
        ""rarityCode"": 4,
        ""type"": ""Area"",
        ""levels"": [
          { ""code"": 1, ""costInRays"": 3.0, ""cooldown"": 4.0, ""effectDuration"": 2.0, ""damageOnSpeed"": 0.5, ""moveSpeedKmh"": 120.0 },
          { ""code"": 2, ""costInRays"": 2.75, ""cooldown"": 3.75, ""effectDuration"": 2.25, ""damageOnSpeed"": 0.55, ""moveSpeedKmh"": 120.0 },
          { ""code"": 3, ""costInRays"": 2.5, ""cooldown"": 3.5, ""effectDuration"": 2.5, ""damageOnSpeed"": 0.6, ""moveSpeedKmh"": 120.0 },
          { ""code"": 4, ""costInRays"": 2.25, ""cooldown"": 3.25, ""effectDuration"": 2.75, ""damageOnSpeed"": 0.65, ""moveSpeedKmh"": 120.0 },
          { ""code"": 5, ""costInRays"": 2.0, ""cooldown"": 3.0, ""effectDuration"": 3.0, ""damageOnSpeed"": 0.7, ""moveSpeedKmh"": 120.0 }
        ]
      },
      {
        ""code"": 17,
        ""tagName"": ""Grenada"",
        ""displayName"": ""Grenada"",
        ""description"": """",
        ""rarityCode"": 4,
        ""type"": ""Area"",
        ""levels"": [
          { ""code"": 1, ""costInRays"": 3.0, ""cooldown"": 4.0, ""effectDuration"": 2.0, ""damageOnSpeed"": 0.5, ""moveSpeedKmh"": 120.0 },
          { ""code"": 2, ""costInRays"": 2.75, ""cooldown"": 3.75, ""effectDuration"": 2.25, ""damageOnSpeed"": 0.55, ""moveSpeedKmh"": 120.0 },
          { ""code"": 3, ""costInRays"": 2.5, ""cooldown"": 3.5, ""effectDuration"": 2.5, ""damageOnSpeed"": 0.6, ""moveSpeedKmh"": 120.0 },
          { ""code"": 4, ""costInRays"": 2.25, ""cooldown"": 3.25, ""effectDuration"": 2.75, ""damageOnSpeed"": 0.65, ""moveSpeedKmh"": 120.0 },
          { ""code"": 5, ""costInRays"": 2.0, ""cooldown"": 3.0, ""effectDuration"": 3.0, ""damageOnSpeed"": 0.7, ""moveSpeedKmh"": 120.0 }
        ]
      },
      {
        ""code"": 18,
        ""tagName"": ""PixelWave"",
        ""displayName"": ""Pixel Wave"",
        ""description"": """",
        ""rarityCode"": 4,
        ""type"": ""Area"",
        ""levels"": [
          { ""code"": 1, ""costInRays"": 3.0, ""cooldown"": 4.0, ""effectDuration"": 2.0, ""damageOnSpeed"": 0.5, ""moveSpeedKmh"": 120.0 },
          { ""code"": 2, ""costInRays"": 2.75, ""cooldown"": 3.75, ""effectDuration"": 2.25, ""damageOnSpeed"": 0.55, ""moveSpeedKmh"": 120.0 },
          { ""code"": 3, ""costInRays"": 2.5, ""cooldown"": 3.5, ""effectDuration"": 2.5, ""damageOnSpeed"": 0.6, ""moveSpeedKmh"": 120.0 },
          { ""code"": 4, ""costInRays"": 2.25, ""cooldown"": 3.25, ""effectDuration"": 2.75, ""damageOnSpeed"": 0.65, ""moveSpeedKmh"": 120.0 },
          { ""code"": 5, ""costInRays"": 2.0, ""cooldown"": 3.0, ""effectDuration"": 3.0, ""damageOnSpeed"": 0.7, ""moveSpeedKmh"": 120.0 }
        ]
      },
      {
        ""code"": 19,
        ""tagName"": ""Totem"",
        ""displayName"": ""Totem"",
        ""description"": """",
        ""rarityCode"": 4,
        ""type"": ""Area"",
        ""levels"": [
          { ""code"": 1, ""costInRays"": 3.0, ""cooldown"": 4.0, ""effectDuration"": 2.0, ""damageOnSpeed"": 0.5, ""moveSpeedKmh"": 120.0 },
          { ""code"": 2, ""costInRays"": 2.75, ""cooldown"": 3.75, ""effectDuration"": 2.25, ""damageOnSpeed"": 0.55, ""moveSpeedKmh"": 120.0 },
          { ""code"": 3, ""costInRays"": 2.5, ""cooldown"": 3.5, ""effectDuration"": 2.5, ""damageOnSpeed"": 0.6, ""moveSpeedKmh"": 120.0 },
          { ""code"": 4, ""costInRays"": 2.25, ""cooldown"": 3.25, ""effectDuration"": 2.75, ""damageOnSpeed"": 0.65, ""moveSpeedKmh"": 120.0 },
          { ""code"": 5, ""costInRays"": 2.0, ""cooldown"": 3.0, ""effectDuration"": 3.0, ""damageOnSpeed"": 0.7, ""moveSpeedKmh"": 120.0 }
        ]
      }
    ],
    ""gamePowerUpRarities"": [
      {
        ""code"": 1,
        ""name"": ""Common"",
        ""levels"": [
          { ""code"": 1, ""xpNeeded"": 0, ""coinsNeeded"": 0 },
          { ""code"": 2, ""xpNeeded"": 10, ""coinsNeeded"": 50 },
          { ""code"": 3, ""xpNeeded"": 30, ""coinsNeeded"": 150 },
          { ""code"": 4, ""xpNeeded"": 60, ""coinsNeeded"": 400 },
          { ""code"": 5, ""xpNeeded"": 100, ""coinsNeeded"": 1000 }
        ]
      },
      {
        ""code"": 2,
        ""name"": ""Rare"",
        ""levels"": [
          { ""code"": 1, ""xpNeeded"": 0, ""coinsNeeded"": 0 },
          { ""code"": 2, ""xpNeeded"": 20, ""coinsNeeded"": 100 },
          { ""code"": 3, ""xpNeeded"": 60, ""coinsNeeded"": 300 },
          { ""code"": 4, ""xpNeeded"": 120, ""coinsNeeded"": 800 },
          { ""code"": 5, ""xpNeeded"": 200, ""coinsNeeded"": 2000 }
        ]
      },
      {
        ""code"": 3,
        ""name"": ""Epic"",
        ""levels"": [
          { ""code"": 1, ""xpNeeded"": 0, ""coinsNeeded"": 0 },
          { ""code"": 2, ""xpNeeded"": 30, ""coinsNeeded"": 150 },
          { ""code"": 3, ""xpNeeded"": 90, ""coinsNeeded"": 450 },
          { ""code"": 4, ""xpNeeded"": 180, ""coinsNeeded"": 1200 },
          { ""code"": 5, ""xpNeeded"": 300, ""coinsNeeded"": 3000 }
        ]
      },
      {
        ""code"": 4,
        ""name"": ""Legendary"",
        ""levels"": [
          { ""code"": 1, ""xpNeeded"": 0, ""coinsNeeded"": 0 },
          { ""code"": 2, ""xpNeeded"": 40, ""coinsNeeded"": 200 },
          { ""code"": 3, ""xpNeeded"": 120, ""coinsNeeded"": 600 },
          { ""code"": 4, ""xpNeeded"": 240, ""coinsNeeded"": 1600 },
          { ""code"": 5, ""xpNeeded"": 400, ""coinsNeeded"": 4000 }
        ]
      }
    ],
    ""gameCharacters"": [
      { ""code"": 1, ""tagName"": ""Punk"", ""displayName"": ""Punk"", ""characterCategory"": ""1"", ""specialPowerUpCode"": """" },
      { ""code"": 2, ""tagName"": ""Partyman"", ""displayName"": ""Partyman"", ""characterCategory"": ""1"", ""specialPowerUpCode"": """" },
      { ""code"": 3, ""tagName"": ""Clay"", ""displayName"": ""Clay"", ""characterCategory"": ""1"", ""specialPowerUpCode"": """" },
      { ""code"": 4, ""tagName"": ""Turista"", ""displayName"": ""Turista"", ""characterCategory"": ""1"", ""specialPowerUpCode"": """" },
      { ""code"": 5, ""tagName"": ""Niche"", ""displayName"": ""Niche"", ""characterCategory"": ""1"", ""specialPowerUpCode"": """" },
      { ""code"": 6, ""tagName"": ""Tito"", ""displayName"": ""Tito"", ""characterCategory"": ""2"", ""specialPowerUpCode"": """" },
      { ""code"": 7, ""tagName"": ""Pro"", ""displayName"": ""Pro"", ""characterCategory"": ""2"", ""specialPowerUpCode"": """" },
      { ""code"": 8, ""tagName"": ""Luchador"", ""displayName"": ""Luchador"", ""characterCategory"": ""2"", ""specialPowerUpCode"": """" },
      { ""code"": 9, ""tagName"": ""Conejo"", ""displayName"": ""Conejo"", ""characterCategory"": ""2"", ""specialPowerUpCode"": """" },
      { ""code"": 10, ""tagName"": ""Mexicano"", ""displayName"": ""Mexicano"", ""characterCategory"": ""2"", ""specialPowerUpCode"": """" },
      { ""code"": 11, ""tagName"": ""Momia"", ""displayName"": ""Momia"", ""characterCategory"": ""3"", ""specialPowerUpCode"": """" },
      { ""code"": 12, ""tagName"": ""Gamer"", ""displayName"": ""Gamer"", ""characterCategory"": ""3"", ""specialPowerUpCode"": """" },
      { ""code"": 13, ""tagName"": ""Loco"", ""displayName"": ""Loco"", ""characterCategory"": ""3"", ""specialPowerUpCode"": """" },
      { ""code"": 14, ""tagName"": ""Malito"", ""displayName"": ""Malito"", ""characterCategory"": ""3"", ""specialPowerUpCode"": """" }
    ],
    ""gameCategories"": [
      {
        ""code"": 1,
        ""name"": ""Bronze"",
        ""points"": { ""pos1"": 10, ""pos2"": 8, ""pos3"": 6, ""pos4"": 4, ""pos5"": 2, ""pos6"": 1 },
        ""powerUpSlots"": 4,
        ""characterSlots"": 3,
        ""pointsCategoryWon"": 50,
        ""pointsCategoryMaintain"": 20,
        ""races"": 10
      },
      {
        ""code"": 2,
        ""name"": ""Silver"",
        ""points"": { ""pos1"": 10, ""pos2"": 8, ""pos3"": 6, ""pos4"": 4, ""pos5"": 2, ""pos6"": 1 },
        ""powerUpSlots"": 4,
        ""characterSlots"": 3,
        ""pointsCategoryWon"": 50,
        ""pointsCategoryMaintain"": 20,
        ""races"": 10
      },
      {
        ""code"": 3,
        ""name"": ""Gold"",
        ""points"": { ""pos1"": 10, ""pos2"": 8, ""pos3"": 6, ""pos4"": 4, ""pos5"": 2, ""pos6"": 1 },
        ""powerUpSlots"": 4,
        ""characterSlots"": 3,
        ""pointsCategoryWon"": 50,
        ""pointsCategoryMaintain"": 20,
        ""races"": 10
      },
      {
        ""code"": 4,
        ""name"": ""Platinum"",
        ""points"": { ""pos1"": 10, ""pos2"": 8, ""pos3"": 6, ""pos4"": 4, ""pos5"": 2, ""pos6"": 1 },
        ""powerUpSlots"": 4,
        ""characterSlots"": 3,
        ""pointsCategoryWon"": 50,
        ""pointsCategoryMaintain"": 20,
        ""races"": 10
      },
      {
        ""code"": 5,
        ""name"": ""Diamond"",
        ""points"": { ""pos1"": 10, ""pos2"": 8, ""pos3"": 6, ""pos4"": 4, ""pos5"": 2, ""pos6"": 1 },
        ""powerUpSlots"": 4,
        ""characterSlots"": 3,
        ""pointsCategoryWon"": 50,
        ""pointsCategoryMaintain"": 20,
        ""races"": 10
      }
    ],
    ""gameEnvelopes"": [
      { ""code"": 1, ""name"": ""Common"", ""timeUnlock"": 900, ""timeUnlockFree"": 0, ""costUnlock"": 30, ""purchaseCost"": 60, ""canPurchaseWithVideoGameplay"": true, ""purchaseCostGameplay"": 40, ""costPerUnitTime"": 120 },
      { ""code"": 2, ""name"": ""Rare"", ""timeUnlock"": 3600, ""timeUnlockFree"": 0, ""costUnlock"": 60, ""purchaseCost"": 120, ""canPurchaseWithVideoGameplay"": true, ""purchaseCostGameplay"": 80, ""costPerUnitTime"": 60 },
      { ""code"": 3, ""name"": ""Epic"", ""timeUnlock"": 10800, ""timeUnlockFree"": 0, ""costUnlock"": 120, ""purchaseCost"": 240, ""canPurchaseWithVideoGameplay"": true, ""purchaseCostGameplay"": 160, ""costPerUnitTime"": 40 },
      { ""code"": 4, ""name"": ""Legendary"", ""timeUnlock"": 28800, ""timeUnlockFree"": 0, ""costUnlock"": 240, ""purchaseCost"": 480, ""canPurchaseWithVideoGameplay"": true, ""purchaseCostGameplay"": 320, ""costPerUnitTime"": 30 },
      { ""code"": 5, ""name"": ""Free"", ""timeUnlock"": 0, ""timeUnlockFree"": 14400, ""costUnlock"": 0, ""purchaseCost"": 0, ""canPurchaseWithVideoGameplay"": true, ""purchaseCostGameplay"": 0, ""costPerUnitTime"": 0 },
      { ""code"": 6, ""name"": ""Tutorial"", ""timeUnlock"": 0, ""timeUnlockFree"": 0, ""costUnlock"": 0, ""purchaseCost"": 0, ""canPurchaseWithVideoGameplay"": false, ""purchaseCostGameplay"": 0, ""costPerUnitTime"": 0 }
    ]
  },
  ""serverCurrentTime"": 1700000000,
  ""ApiRespond"": true
}";
}
