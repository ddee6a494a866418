/*
 * Creates rebel clans for a settlement, with their heroes, parties, banner icon and starting
 * renown. CreateRebelPartyAndClan drives the work: it draws hero templates from the settlement
 * culture and builds each hero through CreateRebelHero, with skills from GetRebellionSkills. It
 * then makes the clan and spawns one lord party per hero. Names, descriptions and genders come
 * from a ClanMessage, and descriptions are written through reflection. The icon-frequency table is
 * static and public, so its counts carry from one call to the next.
 */
using RebellionCreateKingdom.MCM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;
using Color = TaleWorlds.Library.Color;

namespace RebellionCreateKingdom.Helpers
{
    public static class RebellionsManager
    {
        public static int RebellionClanNumber = 0;

        /// <summary>
        /// 反乱勢力のスキルを動的に設定する
        /// 設定で定めるMCMでの指定値にさらに乱数を追加
        /// </summary>
        private static Dictionary<SkillObject, int> GetRebellionSkills()
        {
            // Each of the fourteen skills gets its own draw around the configured base; for
            // example, a base of 100 gives values from about 50 to 150.
            int baseSkillLevel = MCM.RebellionSetting.Instance.RebellionHeroSkill;

            return new Dictionary<SkillObject, int>
            {
                { DefaultSkills.Steward, MBRandom.RandomInt(baseSkillLevel - 50, baseSkillLevel + 50) },
                { DefaultSkills.Riding, MBRandom.RandomInt(baseSkillLevel - 50, baseSkillLevel + 50) },
                { DefaultSkills.Polearm, MBRandom.RandomInt(baseSkillLevel - 50, baseSkillLevel + 50) },
                { DefaultSkills.Throwing, MBRandom.RandomInt(baseSkillLevel - 50, baseSkillLevel + 50) },
                { DefaultSkills.Bow, MBRandom.RandomInt(baseSkillLevel - 50, baseSkillLevel + 50) },
                { DefaultSkills.Crossbow, MBRandom.RandomInt(baseSkillLevel - 50, baseSkillLevel + 50) },
                { DefaultSkills.Athletics, MBRandom.RandomInt(baseSkillLevel - 50, baseSkillLevel + 50) },
                { DefaultSkills.TwoHanded, MBRandom.RandomInt(baseSkillLevel - 50, baseSkillLevel + 50) },
                { DefaultSkills.Leadership, MBRandom.RandomInt(baseSkillLevel - 50, baseSkillLevel + 50) },
                { DefaultSkills.Engineering, MBRandom.RandomInt(baseSkillLevel - 50, baseSkillLevel + 50) },
                { DefaultSkills.Medicine, MBRandom.RandomInt(baseSkillLevel - 50, baseSkillLevel + 50) },
                { DefaultSkills.Scouting, MBRandom.RandomInt(baseSkillLevel - 50, baseSkillLevel + 50) },
                { DefaultSkills.Tactics, MBRandom.RandomInt(baseSkillLevel - 50, baseSkillLevel + 50) },
                { DefaultSkills.OneHanded, MBRandom.RandomInt(baseSkillLevel - 50, baseSkillLevel + 50) }
            };
        }

        public static Clan CreateRebelPartyAndClan(Settlement settlement, ClanMessage clanMessage)
        {
            var clanHeroTemplates = settlement.Culture.RebelliousHeroTemplates;
            // The leader is always element 0; later steps rely on that index for the clan owner,
            // the party placed in the settlement and the gold.
            var rebelHeroes = new List<Hero>() { CreateRebelLeader(clanHeroTemplates.GetRandomElement(), settlement) };

            //RebellionHeroCount(MCM)パーティのHeroSupporterを生成
            for (int i = 0; i < MCM.RebellionSetting.Instance.RebellionHeroCount; i++)
            {
                // Supporters follow the leader, so a setting of 2 yields three heroes in all, each
                // from a randomly chosen rebellious template of the settlement culture.
                rebelHeroes.Add(CreateRebelSupporterHero(clanHeroTemplates.GetRandomElement(), settlement));
            }

            //新しいクランのアイコンは頻度が低いものに一定確率でランダム変更
            var iconId = GetIconIdForNewRebelClan(settlement.Culture);
            // The leader becomes the clan owner; the clan takes the settlement's current map
            // faction and culture.
            var clan = CreateSettlementRebelClan(clanMessage.Name, clanMessage.Info, settlement, rebelHeroes[0], iconId);
            clan.IsNoble = true;

            //RebellionClanLevel(MCM)を元にクランの指名度を加算する
            clan.AddRenown(TierLowerRenownLimits[MCM.RebellionSetting.Instance.RebellionClanLevel]);

            //パーティのメンバ初期化
            for (int i = 0; i < rebelHeroes.Count; i++)
            {
                // The clan is assigned before the party spawns, so each lord party is created for
                // a hero already in the new clan.
                rebelHeroes[i].Clan = clan;
                MobilePartyHelper.SpawnLordParty(rebelHeroes[i], settlement);
                rebelHeroes[i].ChangeState(Hero.CharacterStates.Active);
                // Overrides apply by index and only to as many heroes as the message lists: with
                // three heroes and two entries, the last supporter keeps its generated name,
                // description and gender.
                if (i < clanMessage.Heroes.Count)
                {
                    //初期設定を上書き（名前、百科事典説明文、性別の順）
                    TextObject t = new TextObject(clanMessage.Heroes[i].Name);
                    rebelHeroes[i].SetName(t, t);
                    SetEncyclopediaText(rebelHeroes[i], new TextObject(clanMessage.Heroes[i].Info));
                    if (clanMessage.Heroes[i].IsFemale)
                        rebelHeroes[i].UpdatePlayerGender(true);
                    else
                        rebelHeroes[i].UpdatePlayerGender(false);
                }
            }

            // The leader's party is placed in the settlement. Its AI is paused for 5 hours, so it
            // does not leave at once.
            MobileParty mobileParty = rebelHeroes[0].PartyBelongedTo;
            EnterSettlementAction.ApplyForParty(mobileParty, settlement);
            mobileParty.Ai.DisableForHours(5);

            rebelHeroes[0].ChangeHeroGold(50000);

            return clan;
        }

        /// <summary>
        /// 拠点の反乱クランを作成する
        /// </summary>
        private static Clan CreateSettlementRebelClan(string clanName, string info, Settlement settlement, Hero owner, int iconMeshId = -1)
        {
            // The clan id joins the settlement id and the leader's name, so a settlement id town_a
            // and a leader named X give town_a_rebel_clan_X; the starting tier comes from the
            // game's clan tier model.
            Clan clan = Clan.CreateClan($"{settlement.StringId}_rebel_clan_{owner.Name}", settlement, owner, settlement.MapFaction, settlement.Culture, new TextObject(clanName), Campaign.Current.Models.ClanTierModel.RebelClanStartingTier, iconMeshId);
            // With this flag false, a kingdom later founded by this clan through
            // KingdomHelper.CreateKingdom gets the non-rebel encyclopedia wording.
            clan.IsRebelClan = false;
            SetEncyclopediaText(clan, new TextObject(info));
            return clan;
        }

        /// <summary>
        /// リフレクション使ってEncyclopediaText書き換え
        /// </summary>
        private static void SetEncyclopediaText(Clan clan, TextObject newEncyclopediaText)
        {
            var clanType = typeof(Clan);

            // The property is looked up by name among public and non-public instance members; if
            // none is found, the text is left unchanged without an error.
            PropertyInfo property = clanType.GetProperty("EncyclopediaText", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

            if (property != null)
            {
                property.SetValue(clan, newEncyclopediaText);
            }
        }
        /// <summary>
        /// リフレクション使ってEncyclopediaText書き換え
        /// </summary>
        private static void SetEncyclopediaText(Hero hero, TextObject newEncyclopediaText)
        {
            var heroType = typeof(Hero);

            PropertyInfo property = heroType.GetProperty("EncyclopediaText", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

            if (property != null)
            {
                property.SetValue(hero, newEncyclopediaText);
            }
        }

        private static Hero CreateRebelLeader(CharacterObject templateCharacter, Settlement settlement)
        {
            return CreateRebelHero(templateCharacter, settlement);
        }

        private static Hero CreateRebelSupporterHero(CharacterObject templateCharacter, Settlement settlement)
        {
            //特に差異なし

            return CreateRebelHero(templateCharacter, settlement);
        }

        private static Hero CreateRebelHero(CharacterObject templateCharacter, Settlement settlement)
        {
            //生成
            var hero = HeroCreator.CreateSpecialHero(templateCharacter, settlement, null, null, MBRandom.RandomInt(25, 40));

            //能力強化
            foreach (var skill in GetRebellionSkills())
            {
                // Every hero gets a fresh dictionary, so the leader and the supporters draw their
                // skills independently.
                hero.HeroDeveloper.SetInitialSkillLevel(skill.Key, skill.Value);
            }

            return hero;
        }

        /// <summary>
        /// Maps each culture to a count of how often each banner icon id has been handed out;
        /// GetIconIdForNewRebelClan fills it lazily.
        /// </summary>
        public static Dictionary<CultureObject, Dictionary<int, int>> CustomerCultureIconIdAndFrequencies = new Dictionary<CultureObject, Dictionary<int, int>>();

        /// <summary>
        /// 新しいクランのアイコンは頻度が低いものに一定確率でランダム変更
        /// </summary>
        private static int GetIconIdForNewRebelClan(CultureObject culture)
        {
            // int.MaxValue marks that no icon has been chosen yet.
            int iconId = int.MaxValue, minIconIdFrequency = int.MaxValue;

            if (!CustomerCultureIconIdAndFrequencies.TryGetValue(culture, out Dictionary<int, int> bannerIconIdAndFrequencies))
            {
                bannerIconIdAndFrequencies = new Dictionary<int, int>();
                CustomerCultureIconIdAndFrequencies.Add(culture, bannerIconIdAndFrequencies);
            }

            //ソートするとパターン出やすくなってしまう為ランダムに
            var clanBanners = culture.PossibleClanBannerIconsIDs.ToMBList();
            // Shuffling makes ties at the lowest count resolve at random, because only a strictly
            // lower count replaces the current pick; with counts 0, 1, 0, whichever zero-count id
            // comes first after the shuffle wins.
            clanBanners.Shuffle();

            //アイコンリストから頻度が低いものを選択
            foreach (var id in clanBanners)
            {
                if (!bannerIconIdAndFrequencies.TryGetValue(id, out int frequency))
                {
                    frequency = 0;
                    // Unseen ids are recorded with zero, so they win over any icon already used.
                    bannerIconIdAndFrequencies.Add(id, frequency);
                }

                if (frequency < minIconIdFrequency)
                {
                    iconId = id;
                    minIconIdFrequency = frequency;
                }
            }

            //全部使ってた場合は勢力分けて頻度低いものを探す
            if (iconId == int.MaxValue)
            {
                // Reached only when the culture lists no banner icons, because any listed id has a
                // count below int.MaxValue and would have been picked above; the least-used id
                // recorded for any culture is taken instead.
                foreach (var cultureIconIdAndFrequencies in CustomerCultureIconIdAndFrequencies)
                {
                    foreach (var iconIdAndFrequency in cultureIconIdAndFrequencies.Value)
                    {
                        if (iconIdAndFrequency.Value < minIconIdFrequency)
                        {
                            iconId = iconIdAndFrequency.Key;
                            minIconIdFrequency = iconIdAndFrequency.Value;
                        }
                    }
                }
            }

            // The chosen id is counted under the requesting culture, even when it came from
            // another culture's table.
            if (CustomerCultureIconIdAndFrequencies[culture].TryGetValue(iconId, out int f))
                CustomerCultureIconIdAndFrequencies[culture][iconId] = f + 1;
            else
                CustomerCultureIconIdAndFrequencies[culture].Add(iconId, 1);

            return iconId;
        }

        /// <summary>
        /// Renown thresholds per clan tier, indexed by the RebellionClanLevel setting: level 3 adds
        /// 350 renown. The setting must lie from 0 to 6, or the lookup throws.
        /// </summary>
        private static readonly int[] TierLowerRenownLimits = new int[] { 0, 50, 150, 350, 900, 2350, 6150 };

        public static List<string> KingdomNames = new List<string>();
    }
}
