/*
 * Runs as a Harmony postfix on the game's rebellion check. When the rate setting is enabled, it
 * replaces the game's result with its own decision. A rebellion is reported only for a town, only
 * while the rebel-clan counter is below the configured maximum, and only when
 * CommonHelper.WillRebellion agrees. Each rebellion it allows raises the counter that the
 * kingdom-creation behavior lowers.
 */
using HarmonyLib;
using JetBrains.Annotations;
using RebellionCreateKingdom.Helpers;
using RebellionCreateKingdom.MCM;
using System;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.Settlements;

namespace RebellionCreateKingdom.Patches
{
    public static class RebellionPatch
    {
        [HarmonyPatch(typeof(RebellionsCampaignBehavior), "CheckRebellionEvent")]
        public static class RebellionChancePercentage
        {
            [UsedImplicitly]
            [HarmonyPostfix]
            public static void CheckRebellionEvent(ref Settlement settlement, ref bool __result)
            {
                try
                {
                    // 如果设置中禁用了反抗率功能，则保持原有结果
                    if (!RebellionSetting.Instance.EnableRebellionRate)
                        return;
                    // 检查当前叛乱数量是否未达到最大限制，并确认结算点不为空且是一个城镇
                    if (RebellionSetting.Instance.RebellionMaxCount > RebellionsManager.RebellionClanNumber
                        && settlement != null && settlement.IsTown && CommonHelper.WillRebellion(settlement))
                    {
                        // The counter goes down again when the rebels found a kingdom or a
                        // kingdomless rebel clan is destroyed.
                        __result = true;
                        RebellionsManager.RebellionClanNumber++;
                    }
                    else __result = false;
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
