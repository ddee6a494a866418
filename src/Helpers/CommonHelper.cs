using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace RebellionCreateKingdom.Helpers
{
    public static class CommonHelper
    {
        /// <summary>
        /// Decides whether a settlement revolts now. The rate is chosen by the settlement's
        /// relation to the player's faction: own faction, at war, or anything else. Settlements
        /// already owned by a rebel never revolt again.
        /// </summary>
        public static bool WillRebellion(Settlement settlement)
        {
            //反乱判定

            if (settlement.Owner.IsRebel) return false; // 既に反乱勢力の領地

            if (settlement.MapFaction == Hero.MainHero.MapFaction)
                return IsRandom(MCM.RebellionSetting.Instance.PlayerFactionRebellionRate); // プレイヤー陣営の場合

            if (settlement.MapFaction.IsAtWarWith(Hero.MainHero.MapFaction))
                return IsRandom(MCM.RebellionSetting.Instance.EnemyFactionRebellionRate); // 敵対関係にある場合

            return IsRandom(MCM.RebellionSetting.Instance.FriendlyFactionRebellionRate); // プレイヤーと親しい勢力の場合
        }

        private static readonly Random Random = new Random();

        /// <summary>
        /// Returns true when a draw from 0 to 99 is below rate, so a rate of N succeeds N times in
        /// 100: 0 never, 100 always.
        /// </summary>
        static bool IsRandom(int rate)
        {
            var r = Random.Next(0, 100);
            return rate > r;
        }
    }
}
