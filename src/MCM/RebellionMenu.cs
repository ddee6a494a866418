/*
 * Builds the mod's MCM settings page with the fluent builder API. CreateBaseSettingsBuilder makes
 * a builder saved as XML, and each Add method adds one group. Each group's entries are bound by
 * ProxyRef getter and setter pairs directly to properties of RebellionSetting.Instance, so this
 * class stores no setting values itself. Group order comes from the shared _groupIndex counter, so
 * groups appear in the order their Add methods are called, and the default group is pinned before
 * them at -1.
 */
using MCM.Abstractions.FluentBuilder;
using MCM.Abstractions.FluentBuilder.Models;
using MCM.Common;
using RebellionCreateKingdom.Texts;

namespace RebellionCreateKingdom.MCM
{
    public static class RebellionMenu
    {
        /// <summary>
        /// Static and never reset. Each group added by the rate or property method takes the
        /// current value and then increments it, so the first group gets 0 and the second gets 1.
        /// Calling the methods again in the same session would continue from 2.
        /// </summary>
        private static int _groupIndex;

        public static ISettingsBuilder CreateBaseSettingsBuilder(string id, string folderName)
        {
            // Returns null when BaseSettingsBuilder.Create does. The same folder name is used as
            // both the folder and the subfolder of the saved XML file.
            return BaseSettingsBuilder.Create(id, folderName)?.SetFormat("xml").SetFolderName(folderName).SetSubFolder(folderName);
        }

        public static void AddDefaultSetting(ISettingsBuilder builder)
        {
            // The checkbox is bound to FirstRunDone and requires a restart. Clearing it takes
            // effect only when RebellionSetting.Settings runs again, finds the flag false and
            // reapplies its defaults.
            builder.CreateGroup(RebellionText.DefaultSetting.ToString(), groupBuilder => groupBuilder.AddBool("firstRun", RebellionText.CheckDefaultSetting.ToString(),
                new ProxyRef<bool>(() => RebellionSetting.Instance.FirstRunDone, o => RebellionSetting.Instance.FirstRunDone = o), boolBuilder => boolBuilder.SetRequireRestart(true)).SetGroupOrder(-1));
        }

        public static void AddRebellionRateSetting(ISettingsBuilder builder, int orderIndex = 0)
        {
            // orderIndex is a by-value copy captured by every builder lambda below, and each
            // lambda increments it when it runs. With the default 0, the five entries get orders 0
            // through 4. The three rate sliders accept 0 to 100, and the final toggle is bound to
            // EnableRebellionRate.
            builder.CreateGroup(RebellionText.RebellionRate.ToString(), groupBuilder => groupBuilder.AddInteger("PlayerRebellionRate", RebellionText.PlayerRebellionRate.ToString(), 0, 100,
                new ProxyRef<int>(() => RebellionSetting.Instance.PlayerFactionRebellionRate, o => RebellionSetting.Instance.PlayerFactionRebellionRate = o), integerBuilder => integerBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                .AddInteger("FriendlyRebellionRate", RebellionText.FriendlyRebellionRate.ToString(), 0, 100,
                    new ProxyRef<int>(() => RebellionSetting.Instance.FriendlyFactionRebellionRate, o => RebellionSetting.Instance.FriendlyFactionRebellionRate = o), integerBuilder => integerBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                .AddInteger("EnemyRebellionRate", RebellionText.EnemyRebellionRate.ToString(), 0, 100,
                    new ProxyRef<int>(() => RebellionSetting.Instance.EnemyFactionRebellionRate, o => RebellionSetting.Instance.EnemyFactionRebellionRate = o), integerBuilder => integerBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                .AddBool("CustomerKingdomName", RebellionText.CustomerKingdomName.ToString(),
                    new ProxyRef<bool>(() => RebellionSetting.Instance.EnableCustomKingdomName, o => RebellionSetting.Instance.EnableCustomKingdomName = o), boolBuilder => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                .AddToggle("RebellionRateEnable", "RebellionRateEnable",
                    new ProxyRef<bool>(() => RebellionSetting.Instance.EnableRebellionRate, o => RebellionSetting.Instance.EnableRebellionRate = o), boolBuilder => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++)).SetGroupOrder(_groupIndex++));
        }

        public static void AddRebellionPropertySetting(ISettingsBuilder builder, int orderIndex = 0)
        {
            // Slider ranges here are max count 0–15, clan level 0–6, extra clans 0–5, heroes per
            // extra clan 0–8 and hero skill 100–500. None of them requires a restart, and order
            // numbers continue from orderIndex as in the rate group.
            builder.CreateGroup(RebellionText.RebellionProperty.ToString(), groupBuilder => groupBuilder.AddInteger("RebellionMaxCount", RebellionText.RebellionMaxCount.ToString(), 0, 15,
                        new ProxyRef<int>(() => RebellionSetting.Instance.RebellionMaxCount, o => RebellionSetting.Instance.RebellionMaxCount = o), integerBuilder => integerBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                    .AddInteger("RebellionClanLevel", RebellionText.RebellionClanLevel.ToString(), 0, 6,
                        new ProxyRef<int>(() => RebellionSetting.Instance.RebellionClanLevel, o => RebellionSetting.Instance.RebellionClanLevel = o), integerBuilder => integerBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                    .AddInteger("RebellionClanCount", RebellionText.RebellionKingdomClanCount.ToString(), 0, 5,
                        new ProxyRef<int>(() => RebellionSetting.Instance.RebellionClanCount, o => RebellionSetting.Instance.RebellionClanCount = o), integerBuilder => integerBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                    .AddInteger("RebellionHeroCount", RebellionText.RebellionKingdomHeroCount.ToString(), 0, 8,
                        new ProxyRef<int>(() => RebellionSetting.Instance.RebellionHeroCount, o => RebellionSetting.Instance.RebellionHeroCount = o), integerBuilder => integerBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                    .AddInteger("RebellionHeroSkill", RebellionText.RebellionKingdomHeroSkill.ToString(), 100, 500,
                        new ProxyRef<int>(() => RebellionSetting.Instance.RebellionHeroSkill, o => RebellionSetting.Instance.RebellionHeroSkill = o), integerBuilder => integerBuilder.SetRequireRestart(false).SetOrder(orderIndex++)).SetGroupOrder(_groupIndex++));
        }
    }
}
