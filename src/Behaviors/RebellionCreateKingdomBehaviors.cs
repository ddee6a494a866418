/*
 * Turns rebel clans into new kingdoms, gives them follower clans, and each day removes kingdoms
 * that hold no settlements. Shared state lives in static RebellionsManager fields: a rebel-clan
 * counter, a list of used kingdom names, and culture icon data. InitGame resets these fields on a
 * new game, and SyncData saves and loads them. When a rebellious clan disbands at a settlement, a
 * random kingdom entry for its culture is read from XML and the kingdom is created. Follower clans
 * are then added right away, or only after the player confirms a name in a paused text prompt.
 */
using RebellionCreateKingdom.Helpers;
using RebellionCreateKingdom.MCM;
using RebellionCreateKingdom.Texts;
using System;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace RebellionCreateKingdom.Behaviors
{
    public class RebellionCreateKingdomBehaviors : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
            CampaignEvents.OnNewGameCreatedEvent.AddNonSerializedListener(this, InitGame);
            CampaignEvents.RebelliousClanDisbandedAtSettlement.AddNonSerializedListener(this, OnRebellionCreateKingdom);
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, OnDailyDestroyKingdoms);
            CampaignEvents.OnClanDestroyedEvent.AddNonSerializedListener(this, OnClanDestroyed);
        }
        private void InitGame(CampaignGameStarter campaignGameStarter)
        {
            // The fields are static, so they are cleared here; otherwise values from an earlier
            // campaign in the same session would carry over.
            RebellionsManager.RebellionClanNumber = 0;
            RebellionsManager.KingdomNames = new();
            RebellionsManager.CustomerCultureIconIdAndFrequencies = new();
        }
        private void OnClanDestroyed(Clan destroyedClan)
        {
            // A rebel clan in a kingdom was uncounted when it founded the kingdom.
            if (destroyedClan.IsRebelClan && destroyedClan.Kingdom == null && RebellionsManager.RebellionClanNumber > 0)
            {
                // The greater-than-zero check keeps the counter from going negative.
                RebellionsManager.RebellionClanNumber--;
            }
        }
        //每日销毁没有领土的小王国
        private void OnDailyDestroyKingdoms()
        {
            // A null settlement list counts as empty. ToList takes a copy, so destroying kingdoms
            // does not change the sequence being looped over.
            var kingdoms = Kingdom.All.Where(k => !k.IsEliminated && (k.Settlements is null || !k.Settlements.Any())).ToList();

            foreach (Kingdom kingdom in kingdoms)
            {
                //若非玩家王国才销毁
                if (Clan.PlayerClan.Kingdom != kingdom)
                {
                    // Every member clan is destroyed before the kingdom itself is removed.
                    foreach (var clan in kingdom.Clans)
                    {
                        DestroyClanAction.ApplyByFailedRebellion(clan);
                    }
                    DestroyKingdomAction.Apply(kingdom);
                }
            }
        }
        /// <summary>
        /// These keys must stay unchanged, or saves written earlier will not load these values.
        /// </summary>
        public override void SyncData(IDataStore dataStore)
        {
            dataStore.SyncData("CustomerCultureIconIdAndFrequencies", ref RebellionsManager.CustomerCultureIconIdAndFrequencies);
            dataStore.SyncData("RebellionClanNumber", ref RebellionsManager.RebellionClanNumber);
            dataStore.SyncData("RebellionKingdomNames", ref RebellionsManager.KingdomNames);
        }
        private void OnRebellionCreateKingdom(Settlement settlement, Clan rebelliousClan)
        {
            // Mercenary and bandit clans, and clans already in a kingdom, never found a new
            // kingdom.
            if(rebelliousClan.IsClanTypeMercenary || rebelliousClan.IsBanditFaction) return;
            if (rebelliousClan.Kingdom != null) return;
            string cultureId = rebelliousClan.Culture.StringId;
            var kingdomMessage = XmlHelper.GetRandomKingdomMessage("RebellionCreateKingdom", "RebellionInfo/kingdoms", cultureId);
            // A null result means no kingdom entry was found for this culture.
            if (kingdomMessage is null)
            {
                Log.ErrorMessage("王国信息为空！叛军无法创建王国！");
                return;
            }
            // Example id: a clan with id "clan_a" at settlement "town_b" gives "clan_a_town_b".
            // ChangeKingdomName later finds the kingdom by this id.
            KingdomData kingdomData = new()
            {
                KingdomId = rebelliousClan.StringId + "_" + settlement.StringId,
                KingdomName = new TextObject(kingdomMessage.Name),
                KingdomDetail = new TextObject(kingdomMessage.Info),
                Culture = rebelliousClan.Culture,
                FounderClan = rebelliousClan,
                Settlement = settlement,
                ClanNumber = RebellionSetting.Instance.RebellionClanCount
            };
            Kingdom kingdom = KingdomHelper.CreateKingdom(kingdomData.KingdomId, kingdomData.KingdomName, kingdomData.KingdomName, kingdomData.Culture, kingdomData.FounderClan, null, kingdomData.KingdomDetail, kingdomData.KingdomName);
            // Math.Max holds the counter at zero when this rebellion was never counted, for
            // example when the patch's rate setting is off.
            RebellionsManager.RebellionClanNumber = Math.Max(0, RebellionsManager.RebellionClanNumber - 1);
            // On the prompt path the name is not added to KingdomNames, and follower clans are
            // only added from the prompt callback.
            if (RebellionSetting.Instance.EnableCustomKingdomName) PromptForKingdomName(kingdomData, kingdomMessage);
            else
            {
                RebellionsManager.KingdomNames.Add(kingdomMessage.Name);
                AddFollowClans(kingdom, settlement, kingdomMessage, kingdomData.ClanNumber);
            }
        }

        private void PromptForKingdomName(KingdomData kingdomData, KingdomMessage kingdomMessage)
        {
            // Time is stopped so the campaign does not run on while the name dialog is open.
            Campaign.Current.TimeControlMode = CampaignTimeControlMode.Stop;
            // Only the confirm button is shown. The lambda captures kingdomData and kingdomMessage
            // so the callback can finish the setup.
            InformationManager.ShowTextInquiry(new TextInquiryData(RebellionText.InputKingdomName.ToString(), kingdomData.KingdomName.ToString(), true, false, GameTexts.FindText("str_done").ToString(), null, name => ChangeKingdomName(name, kingdomData, kingdomMessage), null), true, false);
        }

        private void ChangeKingdomName(string name, KingdomData kingdomData, KingdomMessage kingdomMessage)
        {
            // The kingdom is looked up again by id and eliminated ones are skipped, because the
            // daily cleanup may have removed it before the player answered.
            var kingdom = Kingdom.All.FirstOrDefault(k => k.StringId == kingdomData.KingdomId && !k.IsEliminated);
            if (kingdom != null)
            {
                kingdom.ChangeKingdomName(new TextObject(name), new TextObject(name));
                AddFollowClans(kingdom, kingdomData.Settlement, kingdomMessage, kingdomData.ClanNumber);
            }
        }

        private void AddFollowClans(Kingdom kingdom, Settlement settlement, KingdomMessage kingdomMessage, int clanNumber = 5)
        {
            // Example: 3 clan entries with clanNumber 5 gives count = min(3, 5) = 3 clans.
            int count = Math.Min(kingdomMessage.ClanMessages.Count, clanNumber);
            // 添加不超过 clanNumber 个家族
            for (int i = 0; i < count; i++)
            {
                var clan = RebellionsManager.CreateRebelPartyAndClan(settlement, kingdomMessage.ClanMessages[i]);
                ChangeKingdomAction.ApplyByJoinToKingdom(clan, kingdom, true);
                // The first follower clan created becomes the ruling clan once it has joined.
                if (i == 0) kingdom.RulingClan = clan;
            }
        }
        // 用于存储创建王国所需的数据
        private class KingdomData
        {
            public string KingdomId { get; set; }
            public TextObject KingdomName { get; set; }
            public TextObject KingdomDetail { get; set; }
            public CultureObject Culture { get; set; }
            public Clan FounderClan { get; set; }
            public Settlement Settlement { get; set; }
            public int ClanNumber { get; set; }
        }

    }
}
