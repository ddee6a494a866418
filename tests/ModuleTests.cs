/*
 * Checks how the module hooks into the game through TestGame. It verifies that exactly one
 * submodule loads and that a Harmony postfix is attached to the game's private rebellion check. It
 * then checks that the options menu shows the defaults and keeps saved values across restarts,
 * unless the first-run box is cleared. Finally, a game start adds the behaviour only for campaigns
 * and empties RebellionsManager's static state. RebellionSetting.Instance and RebellionsManager
 * are static and shared between tests, so each test starts from a restart or a new campaign.
 */
using System.Linq;
using System.Reflection;
using HarmonyLib;
using MCM.UI;
using RebellionCreateKingdom;
using RebellionCreateKingdom.Behaviors;
using RebellionCreateKingdom.Helpers;
using RebellionCreateKingdom.MCM;
using RebellionCreateKingdom.Patches;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.Core;
using Xunit;

namespace Tests
{
    public class ModuleTests
    {
        private class CustomBattle : GameType { }

        [Fact]
        public void TheModuleLoadsFromSubModuleXmlAndPatchesTheRebellionCheck()
        {
            Assert.IsType<MySubModule>(Assert.Single(TestGame.Module.SubModules));
            // CheckRebellionEvent is a private instance method, so both binding flags are needed
            // to find it.
            var check = typeof(RebellionsCampaignBehavior).GetMethod("CheckRebellionEvent", BindingFlags.NonPublic | BindingFlags.Instance);
            // The assertion passes if any postfix on the method is declared in the nested
            // RebellionChancePercentage type; other patches may be present too.
            Assert.Contains(Harmony.GetPatchInfo(check).Postfixes, p => p.PatchMethod.DeclaringType == typeof(RebellionPatch.RebellionChancePercentage));
        }

        [Fact]
        public void OptionsMenuStartsWithTheDefaultsKeepsSavedValuesAndResetsOnARestartWhenFirstRunIsUnchecked()
        {
            var menu = TestGame.MenuAtLoad;
            Assert.StartsWith("叛军建国 1.0.4", menu);
            // Checks only that the three group headings appear in this order, not where they
            // appear.
            Assert.True(menu.IndexOf("默认设置") < menu.IndexOf("叛军概率") && menu.IndexOf("叛军概率") < menu.IndexOf("叛军属性"));
            foreach (var line in new[] { "firstRun = True", "PlayerRebellionRate = 1 (0-100)", "EnemyRebellionRate = 1 (0-100)", "RebellionRateEnable = False",
                         "RebellionMaxCount = 5 (0-15)", "RebellionClanLevel = 5 (0-6)", "RebellionClanCount = 3 (0-5)", "RebellionHeroCount = 5 (0-8)", "RebellionHeroSkill = 150 (100-500)" })
                Assert.Contains(line, menu);

            // A change made through the options screen is saved. The direct write of 0 on the next
            // line is not saved, so the restart brings back the saved 30.
            OptionsScreen.Change("PlayerRebellionRate", "30");
            RebellionSetting.Instance.PlayerFactionRebellionRate = 0;
            var settings = TestGame.Restart();
            Assert.Equal(30, settings.PlayerFactionRebellionRate);

            // The new campaign leaves the live rate at 30. With firstRun cleared, the next restart
            // puts the rate back to its default of 1, records FirstRunDone, and keeps the toggle
            // that was set just before.
            OptionsScreen.Change("RebellionRateEnable", "true");
            OptionsScreen.Change("firstRun", "false");
            TestGame.Module.NewCampaign();
            Assert.Equal(30, settings.PlayerFactionRebellionRate);
            settings = TestGame.Restart();
            Assert.Equal(1, settings.PlayerFactionRebellionRate);
            Assert.True(settings.FirstRunDone);
            Assert.True(settings.EnableRebellionRate);
        }

        [Fact]
        public void OnlyCampaignsGetTheBehaviourAndANewCampaignResetsTheState()
        {
            var starter = new CampaignGameStarter();
            // OnGameStart is non-public, so it is invoked by reflection with a game of a
            // non-campaign type; the starter must come back with no behaviours.
            typeof(MySubModule).GetMethod("OnGameStart", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(TestGame.Module.SubModules[0], new object[] { new Game(new CustomBattle()), starter });
            Assert.Empty(starter.CampaignBehaviors);

            // Fills the static counter, the name list and the icon table so that the reset done by
            // a new campaign can be seen in the three assertions below.
            RebellionsManager.RebellionClanNumber = 3;
            RebellionsManager.KingdomNames.Add("自由瓦兰迪亚");
            RebellionsManager.CustomerCultureIconIdAndFrequencies[Example.World.Vlandia] = new() { [201] = 1 };
            var campaign = TestGame.NewCampaign();
            Assert.Single(campaign.Behaviors.OfType<RebellionCreateKingdomBehaviors>());
            Assert.Equal(0, RebellionsManager.RebellionClanNumber);
            Assert.Empty(RebellionsManager.KingdomNames);
            Assert.Empty(RebellionsManager.CustomerCultureIconIdAndFrequencies);
        }
    }
}
