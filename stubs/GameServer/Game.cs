// Game server stand-in (not the real server): the game's rules. Players are kept in one JSON file;
// every answer is computed from the request, the player's record and the game parameters.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    /// <summary>A refusal by the game's rules: answered as {"message":"..."}.</summary>
    public class GameError : Exception
    {
        public GameError(string message) : base(message) { }
    }

    public class Game
    {
        /// <summary>Grace for the client's clock when it quotes the cost of a timed envelope.</summary>
        const int ClockGraceSeconds = 5;

        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString,
        };
        static readonly JsonSerializerOptions JsonFile = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        readonly GameParams m_params;
        readonly string m_dataPath;
        readonly PlayerStore m_store;

        public Game(GameParams gameParams, string dataPath)
        {
            m_params = gameParams;
            m_dataPath = dataPath;
            m_store = File.Exists(dataPath)
                ? JsonSerializer.Deserialize<PlayerStore>(File.ReadAllText(dataPath), JsonFile) ?? new PlayerStore()
                : new PlayerStore();
        }

        public int playerCount { get { return m_store.players.Count; } }

        public static int Now()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        void Save()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(m_dataPath));
            Directory.CreateDirectory(dir);
            string tmp = m_dataPath + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(m_store, JsonFile));
            File.Move(tmp, m_dataPath, true);
        }

        public UserData FindByToken(string token)
        {
            if (string.IsNullOrEmpty(token)) return null;
            return m_store.players.Find(p => p.accesToken == token);
        }

        #region user

        public UserDataRes Login(LoginReq req)
        {
            UserData player = m_store.players.Find(p => p.deviceId == (req.deviceId ?? ""));
            if (string.IsNullOrEmpty(req.deviceId) || player == null) throw new GameError("User not found");
            RefreshDerived(player);
            return new UserDataRes { userData = player, generalParameters = m_params.generalParameters, serverCurrentTime = Now() };
        }

        public UserDataRes Register(RegisterReq req)
        {
            if (string.IsNullOrWhiteSpace(req.deviceId)) throw new GameError("deviceId is required");
            if (m_store.players.Exists(p => p.deviceId == req.deviceId)) throw new GameError("User already exists");

            NewPlayerParams np = m_params.newPlayer;
            int now = Now();
            UserData player = new UserData();
            player.deviceId = req.deviceId;
            player.accesToken = Guid.NewGuid().ToString("N");
            player.user.playerId = m_store.nextPlayerId++;
            player.pushNotification.deviceToken = req.deviceToken ?? "";
            player.pushNotification.deviceType = req.deviceType ?? "";
            player.profile.userName = string.IsNullOrWhiteSpace(req.userName) ? "Player" + player.user.playerId : req.userName.Trim();
            player.status.totalCoins = np.coins;
            player.status.categoryCode = Category(np.categoryCode) != null ? np.categoryCode : m_params.generalParameters.gameCategories[0].code;
            player.drivePerformance = new DrivePerformance
            {
                driving = np.drivePerformance.driving,
                efficiency = np.drivePerformance.efficiency,
                reaction = np.drivePerformance.reaction,
                aggressiveness = np.drivePerformance.aggressiveness,
            };
            for (int i = 0; i < np.powerUps.Count; i++)
            {
                UserPowerUp pu = NewUserPowerUp(np.powerUps[i], np.powerUpUses);
                pu.isActive = true;
                player.userPowerUps.Add(pu);
            }
            for (int i = 0; i < np.characters.Count; i++)
            {
                player.userCharacters.Add(new UserCharacter { code = np.characters[i], isActive = (i == 0), levelId = 1 });
            }
            for (int i = 0; i < np.raceEnvelopeSlots; i++)
            {
                player.userEnvelopes.raceEnvelopes.Add(new UserEnvelopeSlot { slot = i + 1 });
            }
            player.userEnvelopes.freeEnvelope = NewEnvelope(np.freeEnvelopeCode, now);
            player.userEnvelopes.tutorialEnvelope = NewEnvelope(np.tutorialEnvelopeCode, 0);
            for (int i = 0; i < np.storeEnvelopes.Count; i++)
            {
                player.userStore.promotionEnvelopes.Add(new UserEnvelopeSlot { slot = i + 1, envelope = NewEnvelope(np.storeEnvelopes[i], 0) });
            }
            RefreshDerived(player);
            m_store.players.Add(player);
            Save();
            return new UserDataRes { userData = player, generalParameters = m_params.generalParameters, serverCurrentTime = now };
        }

        public UpdateUserRes UpdateProfile(UserData player, UpdateProfileReq req)
        {
            if (!string.IsNullOrWhiteSpace(req.userName)) player.profile.userName = req.userName.Trim();
            if (req.image != null) player.profile.image = req.image;
            Save();
            return new UpdateUserRes { userProfile = player.profile, serverCurrentTime = Now() };
        }

        #endregion

        #region store and coins

        /// <summary>A claimed pack (the client claims it once billing reports it paid; nothing is
        /// verified here) grants its coins; an unknown product number grants none.</summary>
        public StatusRes BuyInApp(UserData player, InAppReq req)
        {
            if (req.inAppAcquired >= 1 && req.inAppAcquired <= m_params.inAppCoins.Count)
            {
                player.status.totalCoins += m_params.inAppCoins[req.inAppAcquired - 1];
                Save();
            }
            return new StatusRes { userStatus = player.status };
        }

        public StatusRes CoinsByVideo(UserData player)
        {
            player.status.totalCoins += Math.Max(0, m_params.coinsPerVideo);
            Save();
            return new StatusRes { userStatus = player.status };
        }

        public StatusRes CoinsByAd(UserData player, CoinsByAdReq req)
        {
            player.status.totalCoins += Math.Clamp(req.coinsPerViewAds, 0, m_params.maxCoinsPerAd);
            Save();
            return new StatusRes { userStatus = player.status };
        }

        #endregion

        #region power-ups

        public UpgradeRes UpgradePowerUp(UserData player, UpgradeReq req)
        {
            UserPowerUp owned = player.userPowerUps.Find(p => p.code == req.code);
            if (owned == null) throw new GameError("Power-up not owned");
            GamePowerUp game = m_params.generalParameters.gamePowerUps.Find(p => p.code == req.code);
            if (game == null) throw new GameError("Power-up not found");
            GamePowerUpRarity rarity = m_params.generalParameters.gamePowerUpRarities.Find(r => r.code == game.rarityCode);
            PowerUpRarityLevel next = rarity == null ? null : rarity.levels.Find(l => l.code == owned.levelId + 1);
            if (next == null) throw new GameError("Power-up at max level");
            if (owned.xp < next.xpNeeded) throw new GameError("Not enough experience");
            if (player.status.totalCoins < next.coinsNeeded) throw new GameError("Not enough coins");

            owned.levelId = next.code;
            owned.xp -= next.xpNeeded;
            player.status.totalCoins -= next.coinsNeeded;
            Save();
            return new UpgradeRes { serverCurrentTime = Now(), status = player.status, userPowerUps = player.userPowerUps };
        }

        #endregion

        #region ranking

        public RankingRes Ranking(UserData player)
        {
            int now = Now();
            int period = Math.Max(1, m_params.rankingPeriod);
            const int firstMonday = 4 * 86400; // 1970-01-05 00:00 UTC
            RankingRes res = new RankingRes
            {
                serverCurrentTime = now,
                endTime = period,
                rankingGenerateDate = now - (int)(((long)now - firstMonday) % period + period) % period,
            };

            List<UserData> byWins = m_store.players
                .OrderByDescending(p => p.statistics.arrives.pos1)
                .ThenByDescending(p => p.status.categoryCode)
                .ThenByDescending(p => p.status.categoryScore)
                .ThenBy(p => p.user.playerId).ToList();
            List<UserData> byCoins = m_store.players
                .OrderByDescending(p => p.status.totalCoins)
                .ThenBy(p => p.user.playerId).ToList();

            for (int i = 0; i < byWins.Count && i < m_params.rankingListSize; i++)
            {
                res.rankingChallengesWon.Add(new RankingByChallenges
                {
                    position = i + 1,
                    userName = byWins[i].profile.userName,
                    image = byWins[i].profile.image,
                    challengeWin = byWins[i].statistics.arrives.pos1,
                });
            }
            for (int i = 0; i < byCoins.Count && i < m_params.rankingListSize; i++)
            {
                res.userWealthRanking.Add(new RankingByCoins
                {
                    position = i + 1,
                    userName = byCoins[i].profile.userName,
                    image = byCoins[i].profile.image,
                    coins = byCoins[i].status.totalCoins,
                });
            }
            res.userPositionChallenges = byWins.IndexOf(player) + 1;
            res.wealthPositionUser = byCoins.IndexOf(player) + 1;
            return res;
        }

        #endregion

        #region challenge

        public OpponentsRes Opponents(UserData player)
        {
            OpponentsRes res = new OpponentsRes { serverCurrentTime = Now() };
            int count = Math.Max(1, m_params.opponentsCount);

            IEnumerable<UserData> others = m_store.players
                .Where(p => p != player)
                .OrderBy(p => Math.Abs(p.status.categoryCode - player.status.categoryCode))
                .ThenBy(p => Math.Abs(p.status.categoryScore - player.status.categoryScore))
                .ThenBy(p => p.user.playerId)
                .Take(count);
            foreach (UserData other in others)
            {
                List<UserPowerUp> equipped = other.userPowerUps.Where(p => p.isActive).ToList();
                if (equipped.Count == 0) equipped = other.userPowerUps.Take(4).ToList();
                UserCharacter character = other.userCharacters.Find(c => c.isActive)
                    ?? other.userCharacters.FirstOrDefault() ?? new UserCharacter { code = 1, levelId = 1, isActive = true };
                res.opponentsArray.Add(new Opponent
                {
                    user = other.user,
                    status = other.status,
                    statistics = other.statistics,
                    profile = other.profile,
                    charUserSelected = character,
                    userPowerUps = equipped,
                    drivePerformance = other.drivePerformance,
                });
            }

            Random rng = new Random(player.user.playerId * 7919 + RacesPlayed(player));
            List<string> names = m_params.botNames.OrderBy(n => rng.Next()).ToList();
            for (int i = res.opponentsArray.Count; i < count; i++)
            {
                res.opponentsArray.Add(Bot(player, i, rng, names));
            }
            return res;
        }

        Opponent Bot(UserData player, int index, Random rng, List<string> names)
        {
            GeneralData gd = m_params.generalParameters;
            GameCategory cat = Category(player.status.categoryCode) ?? gd.gameCategories[0];
            string name = index < names.Count ? names[index] : "Rival " + (index + 1);
            int wins = rng.Next(0, 30);
            Opponent bot = new Opponent
            {
                user = new User { playerId = -(10000 + index) },
                status = new UserStatus
                {
                    totalCoins = rng.Next(100, 5000),
                    categoryScore = rng.Next(0, Math.Max(1, cat.pointsCategoryWon)),
                    categoryName = cat.name,
                    categoryCode = cat.code,
                    categoryRaces = rng.Next(0, Math.Max(1, cat.races)),
                    totalPowerUpSlots = cat.powerUpSlots,
                    totalCharacterSlots = cat.characterSlots,
                },
                statistics = new UserStatistics
                {
                    arrives = new UserArrives { pos1 = wins, pos2 = rng.Next(0, 30), pos3 = rng.Next(0, 30), pos4 = rng.Next(0, 30) },
                    winStreak = rng.Next(0, 5),
                    loseStreak = rng.Next(0, 5),
                    characters = 1,
                    powerUps = 4,
                    tutorialRealized = true,
                    tutorialEnvelopeOpened = true,
                },
                profile = new UserProfile { userName = name, image = "" },
                charUserSelected = new UserCharacter
                {
                    code = gd.gameCharacters.Count > 0 ? gd.gameCharacters[rng.Next(gd.gameCharacters.Count)].code : 1,
                    isActive = true,
                    levelId = 1,
                },
                drivePerformance = new DrivePerformance
                {
                    driving = rng.Next(30, 81),
                    efficiency = rng.Next(30, 81),
                    reaction = rng.Next(30, 81),
                    aggressiveness = rng.Next(30, 81),
                },
            };
            int level = player.userPowerUps.Count > 0 ? (int)Math.Round(player.userPowerUps.Average(p => p.levelId)) : 1;
            foreach (GamePowerUp gp in gd.gamePowerUps.OrderBy(p => rng.Next()).Take(Math.Max(1, Math.Min(4, cat.powerUpSlots))))
            {
                UserPowerUp pu = NewUserPowerUp(gp.code, 100);
                pu.isActive = true;
                pu.levelId = Math.Max(1, Math.Min(level, gp.levels.Count > 0 ? gp.levels.Max(l => l.code) : 1));
                bot.userPowerUps.Add(pu);
            }
            return bot;
        }

        public AfterRaceRes AfterRace(UserData player, AfterRaceReq req)
        {
            if (req.raceResult == null) throw new GameError("raceResult is required");
            int position = req.raceResult.position;
            if (position < 1 || position > 6) throw new GameError("Invalid race position");
            int now = Now();
            Random rng = new Random(player.user.playerId * 104729 + RacesPlayed(player));

            // coins collected
            player.status.totalCoins += Math.Clamp(req.raceResult.collectedCoins, 0, m_params.maxCoinsPerRace);

            // category points, promotion at pointsCategoryWon, and at the end of the category's
            // races a fall below pointsCategoryMaintain
            GameCategory cat = Category(player.status.categoryCode) ?? m_params.generalParameters.gameCategories[0];
            player.status.categoryCode = cat.code;
            player.status.categoryScore = Math.Max(0, player.status.categoryScore + cat.points.ForPosition(position));
            player.status.categoryRaces++;
            GameCategory higher = Category(cat.code + 1);
            GameCategory lower = Category(cat.code - 1);
            if (higher != null && player.status.categoryScore >= cat.pointsCategoryWon)
            {
                player.status.categoryCode = higher.code;
                player.status.categoryScore = 0;
                player.status.categoryRaces = 0;
            }
            else if (cat.races > 0 && player.status.categoryRaces >= cat.races)
            {
                if (lower != null && player.status.categoryScore < cat.pointsCategoryMaintain)
                {
                    player.status.categoryCode = lower.code;
                }
                player.status.categoryScore = 0;
                player.status.categoryRaces = 0;
            }

            // statistics
            UserArrives arrives = player.statistics.arrives;
            switch (position)
            {
                case 1: arrives.pos1++; break;
                case 2: arrives.pos2++; break;
                case 3: arrives.pos3++; break;
                case 4: arrives.pos4++; break;
                case 5: arrives.pos5++; break;
                default: arrives.pos6++; break;
            }
            if (position == 1)
            {
                player.statistics.winStreak++;
                player.statistics.loseStreak = 0;
            }
            else
            {
                player.statistics.loseStreak++;
                player.statistics.winStreak = 0;
            }
            player.statistics.lastRace = DateTimeOffset.FromUnixTimeSeconds(now).UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss");

            // the power-ups raced with: uses spent, and they are the equipped ones
            if (req.userPowerUps != null && req.userPowerUps.Count > 0)
            {
                foreach (UserPowerUp owned in player.userPowerUps)
                {
                    UserPowerUp sent = req.userPowerUps.Find(p => p != null && p.code == owned.code);
                    owned.isActive = sent != null;
                    if (sent == null) continue;
                    int used = Math.Clamp(owned.availableUses - sent.availableUses, 0, owned.availableUses);
                    owned.availableUses -= used;
                    owned.historicalUses += used;
                    if (owned.iaStatistics == null) owned.iaStatistics = new PowerUpIaStatistics();
                    owned.iaStatistics.lastRaceUses = used;
                }
            }
            // the character raced with is the selected one
            if (req.character != null && player.userCharacters.Exists(c => c.code == req.character.code))
            {
                foreach (UserCharacter c in player.userCharacters) c.isActive = (c.code == req.character.code);
            }

            // an envelope for a good position: into the first free slot, else the aux place
            UserEnvelopeSlot won = new UserEnvelopeSlot();
            int wonCode = position <= m_params.raceEnvelopeMaxPosition ? DrawRaceEnvelope(rng) : 0;
            if (wonCode != 0)
            {
                UserEnvelopeSlot free = player.userEnvelopes.raceEnvelopes.Find(s => s.envelope == null || s.envelope.code == 0);
                if (free != null)
                {
                    free.envelope = NewEnvelope(wonCode, 0);
                    won.slot = free.slot;
                    won.envelope = free.envelope;
                }
                else
                {
                    player.userEnvelopes.auxRaceEnvelope = NewEnvelope(wonCode, 0);
                    won.slot = 0;
                    won.envelope = player.userEnvelopes.auxRaceEnvelope;
                }
            }

            RefreshDerived(player);
            Save();
            return new AfterRaceRes
            {
                serverCurrentTime = now,
                userStatus = player.status,
                userStatistics = player.statistics,
                userPowerUps = player.userPowerUps,
                userCharacters = player.userCharacters,
                userEnvelopes = player.userEnvelopes,
                envelopeWon = won,
            };
        }

        public TutorialAfterRaceRes TutorialAfterRace(UserData player, TutorialAfterRaceReq req)
        {
            player.status.totalCoins += Math.Clamp(req.collectedCoins, 0, m_params.maxCoinsPerRace);
            player.statistics.tutorialRealized = true;
            Save();
            return new TutorialAfterRaceRes { serverCurrentTime = Now(), status = player.status, statistics = player.statistics };
        }

        int DrawRaceEnvelope(Random rng)
        {
            int total = m_params.raceEnvelopeDrops.Sum(d => Math.Max(0, d.weight));
            if (total <= 0) return 0;
            int pick = rng.Next(total);
            foreach (EnvelopeDrop d in m_params.raceEnvelopeDrops)
            {
                pick -= Math.Max(0, d.weight);
                if (pick < 0) return d.code;
            }
            return 0;
        }

        #endregion

        #region envelopes

        enum Place { RaceSlot, Free, Tutorial, Aux, Store }

        public EnvelopeContentRes OpenEnvelope(UserData player, OpenEnvelopeReq req)
        {
            if (req.userEnvelope == null) throw new GameError("userEnvelope is required");
            int openId = req.userEnvelope.openId;
            int now = Now();

            Place place;
            UserEnvelopeSlot slot = null;
            UserEnvelope env = null;
            UserEnvelopes ue = player.userEnvelopes;
            if (openId != 0)
            {
                slot = ue.raceEnvelopes.Find(s => s.envelope != null && s.envelope.code != 0 && s.envelope.openId == openId);
                if (slot != null) { place = Place.RaceSlot; env = slot.envelope; }
                else if (Is(ue.freeEnvelope, openId)) { place = Place.Free; env = ue.freeEnvelope; }
                else if (Is(ue.tutorialEnvelope, openId)) { place = Place.Tutorial; env = ue.tutorialEnvelope; }
                else if (Is(ue.auxRaceEnvelope, openId)) { place = Place.Aux; env = ue.auxRaceEnvelope; }
                else
                {
                    slot = player.userStore.promotionEnvelopes.Find(s => Is(s.envelope, openId));
                    place = Place.Store;
                    if (slot != null) env = slot.envelope;
                }
            }
            else place = Place.Store;
            if (env == null) throw new GameError("Envelope not found");
            GameEnvelope ge = m_params.generalParameters.gameEnvelopes.Find(e => e.code == env.code);
            if (ge == null) throw new GameError("Envelope not found");

            EnvelopeContentRes res = new EnvelopeContentRes { serverCurrentTime = now };

            if (!req.userEnvelope.isOpen)
            {
                // unlock: starts the timer of a race envelope; one timer at a time
                if (place != Place.RaceSlot) throw new GameError("Envelope cannot be unlocked");
                if (env.startTime != 0) throw new GameError("Envelope already unlocking");
                if (ue.raceEnvelopes.Exists(s => s != slot && s.envelope != null && s.envelope.code != 0 && IsUnlocking(s.envelope, now)))
                    throw new GameError("Another envelope is unlocking");
                env.startTime = now;
                Save();
                return Fill(res, player);
            }

            int cost;
            int quoted = req.userEnvelope.envelopeCost;
            switch (place)
            {
                case Place.RaceSlot:
                    // free when its timer is over; before that the rest of the time is paid (skip)
                    cost = RaceEnvelopeCost(env, ge, now);
                    if (quoted < RaceEnvelopeCost(env, ge, now + ClockGraceSeconds)) throw new GameError("Envelope not ready");
                    cost = Math.Min(cost, Math.Max(0, quoted));
                    break;
                case Place.Free:
                    if (now < env.startTime + ge.timeUnlockFree) throw new GameError("Envelope not ready");
                    cost = 0;
                    break;
                case Place.Tutorial:
                    cost = 0;
                    break;
                case Place.Aux:
                    // opened at once: for its gameplay price, or for a watched video (cost 0)
                    cost = (quoted == 0 && ge.canPurchaseWithVideoGameplay) ? 0 : ge.purchaseCostGameplay;
                    if (quoted < cost) throw new GameError("Envelope cost too low");
                    break;
                default:
                    if (ge.purchaseCost <= 0) throw new GameError("Envelope not for sale");
                    cost = ge.purchaseCost;
                    if (quoted < cost) throw new GameError("Envelope cost too low");
                    break;
            }
            if (player.status.totalCoins < cost) throw new GameError("Not enough coins");
            player.status.totalCoins -= cost;

            // the draw follows the player's coins too: a promo bought again keeps its openId
            GrantRewards(player, ge.code, new Random(unchecked(player.user.playerId * 15485863 + openId * 7919 + player.status.totalCoins)), res);

            switch (place)
            {
                case Place.RaceSlot: slot.envelope = new UserEnvelope(); break;
                case Place.Free: ue.freeEnvelope = NewEnvelope(ge.code, now); break;
                case Place.Tutorial:
                    ue.tutorialEnvelope = new UserEnvelope();
                    player.statistics.tutorialEnvelopeOpened = true;
                    break;
                case Place.Aux: ue.auxRaceEnvelope = new UserEnvelope(); break;
                // a promo is renewed under its openId: the client reads the store once, at its start
                default: slot.envelope = new UserEnvelope { code = ge.code, openId = openId }; break;
            }
            RefreshDerived(player);
            Save();
            return Fill(res, player);
        }

        EnvelopeContentRes Fill(EnvelopeContentRes res, UserData player)
        {
            res.userEnvelopes = player.userEnvelopes;
            res.status = player.status;
            res.statistics = player.statistics;
            res.userPowerUps = player.userPowerUps;
            res.userCharacters = player.userCharacters;
            return res;
        }

        static bool Is(UserEnvelope e, int openId)
        {
            return e != null && e.code != 0 && e.openId == openId;
        }

        bool IsUnlocking(UserEnvelope e, int now)
        {
            GameEnvelope ge = m_params.generalParameters.gameEnvelopes.Find(g => g.code == e.code);
            return e.startTime != 0 && ge != null && now < e.startTime + ge.timeUnlock;
        }

        /// <summary>Coins to open a race envelope at time t: its full cost before the timer is
        /// started, the part of costUnlock for the time left while it runs, 0 once it is over.</summary>
        static int RaceEnvelopeCost(UserEnvelope env, GameEnvelope ge, int t)
        {
            if (env.startTime == 0) return ge.costUnlock;
            int end = env.startTime + ge.timeUnlock;
            if (t >= end || ge.timeUnlock <= 0) return 0;
            return (int)Math.Ceiling((double)(end - t) * ge.costUnlock / ge.timeUnlock);
        }

        void GrantRewards(UserData player, int envelopeCode, Random rng, EnvelopeContentRes res)
        {
            EnvelopeReward r = m_params.envelopeRewards.Find(e => e.code == envelopeCode);
            if (r == null) return;
            GeneralData gd = m_params.generalParameters;

            player.status.totalCoins += Between(rng, r.coinsMin, r.coinsMax);

            for (int k = 0; k < r.powerUpCards && player.userPowerUps.Count > 0; k++)
            {
                UserPowerUp pu = player.userPowerUps[rng.Next(player.userPowerUps.Count)];
                if (k % 2 == 0)
                {
                    int uses = Between(rng, r.usesMin, r.usesMax);
                    pu.availableUses += uses;
                    StatsForPowerUp s = res.powerUps.Find(p => p.code == pu.code);
                    if (s == null) res.powerUps.Add(s = new StatsForPowerUp { code = pu.code });
                    s.powerUses += uses;
                }
                else
                {
                    int xp = Between(rng, r.xpMin, r.xpMax);
                    pu.xp += xp;
                    StatsForPowerUp s = res.powerUpsXp.Find(p => p.code == pu.code);
                    if (s == null) res.powerUpsXp.Add(s = new StatsForPowerUp { code = pu.code });
                    s.powerLevelPoints += xp;
                }
            }

            List<GamePowerUp> notOwned = gd.gamePowerUps.Where(g => !player.userPowerUps.Exists(p => p.code == g.code)).ToList();
            if (notOwned.Count > 0 && rng.NextDouble() < r.newPowerUpChance)
            {
                GamePowerUp g = notOwned[rng.Next(notOwned.Count)];
                int uses = Between(rng, r.usesMin, r.usesMax);
                player.userPowerUps.Add(NewUserPowerUp(g.code, uses));
                res.newPowerUps.Add(new StatsForPowerUp { code = g.code, powerUses = uses });
            }

            List<GameCharacter> charsNotOwned = gd.gameCharacters.Where(g => !player.userCharacters.Exists(c => c.code == g.code)).ToList();
            if (charsNotOwned.Count > 0 && rng.NextDouble() < r.newCharacterChance)
            {
                GameCharacter c = charsNotOwned[rng.Next(charsNotOwned.Count)];
                player.userCharacters.Add(new UserCharacter { code = c.code, isActive = false, levelId = 1 });
                res.newCharacters.Add(new StatsForCharacter { code = c.code });
            }
        }

        #endregion

        #region helpers

        GameCategory Category(int code)
        {
            return m_params.generalParameters.gameCategories.Find(c => c.code == code);
        }

        static int RacesPlayed(UserData p)
        {
            UserArrives a = p.statistics.arrives;
            return a.pos1 + a.pos2 + a.pos3 + a.pos4 + a.pos5 + a.pos6;
        }

        static int Between(Random rng, int min, int max)
        {
            return max <= min ? min : rng.Next(min, max + 1);
        }

        UserEnvelope NewEnvelope(int code, int startTime)
        {
            if (code == 0) return new UserEnvelope();
            return new UserEnvelope { code = code, openId = m_store.nextOpenId++, startTime = startTime };
        }

        UserPowerUp NewUserPowerUp(int code, int uses)
        {
            GamePowerUp g = m_params.generalParameters.gamePowerUps.Find(p => p.code == code);
            return new UserPowerUp
            {
                code = code,
                levelId = 1,
                availableUses = uses,
                iaStatistics = new PowerUpIaStatistics { powerTag = g != null ? g.tagName : "", powerType = g != null ? g.type : "" },
            };
        }

        /// <summary>The status and statistics fields that follow from the rest of the record.</summary>
        void RefreshDerived(UserData player)
        {
            GameCategory cat = Category(player.status.categoryCode);
            if (cat != null)
            {
                player.status.categoryName = cat.name;
                player.status.totalPowerUpSlots = cat.powerUpSlots;
                player.status.totalCharacterSlots = cat.characterSlots;
            }
            player.statistics.characters = player.userCharacters.Count;
            player.statistics.powerUps = player.userPowerUps.Count;
        }

        #endregion
    }
}
