/*
 * Checks the postfix on the game's rebellion check over simulated days. Each faction's percentage
 * decides whether its towns rebel, RebellionMaxCount caps the number of rebel clans, and with
 * EnableRebellionRate off the game's own outcome is kept. RebelTowns joins rebel-held settlement
 * ids in Settlement.All order, so each result compares as one string. Each test also checks
 * RebellionsManager.RebellionClanNumber against the number of rebel-held settlements.
 */
using System.Linq;
using RebellionCreateKingdom.Helpers;
using RebellionCreateKingdom.MCM;
using TaleWorlds.CampaignSystem.Settlements;
using Xunit;

namespace Tests
{
    public class RebellionChanceTests
    {
        /// <summary>
        /// The ids follow the order of Settlement.All, which the expected strings in the data rows
        /// rely on.
        /// </summary>
        private static string RebelTowns() => string.Join(",", Settlement.All.Where(s => s.Owner.IsRebel).Select(s => s.StringId));

        // Over many days each faction takes its own rate, 0 never and 100 always; castles and rebel-held towns never rebel.
        [Theory]
        [InlineData(100, 0, 0, "aurelia,castra")]
        [InlineData(0, 100, 0, "qasira,sarim")]
        [InlineData(0, 0, 100, "valmont,rovaine")]
        [InlineData(0, 0, 0, "")]
        public void EachFactionRebelsByItsOwnRate(int player, int friendly, int enemy, string rebelTowns)
        {
            var campaign = TestGame.NewCampaign();
            var settings = RebellionSetting.Instance;
            (settings.PlayerFactionRebellionRate, settings.FriendlyFactionRebellionRate, settings.EnemyFactionRebellionRate) = (player, friendly, enemy);
            TestGame.Output(() =>
            {
                // A hundred days give every eligible town many checks, so a 100 rate has to fire
                // for each of them.
                for (int day = 0; day < 100; day++) campaign.PassDay();
            });
            Assert.Equal(rebelTowns, RebelTowns());
            // The counter must match the number of rebel-held settlements, one rebel clan for
            // each.
            Assert.Equal(Settlement.All.Count(s => s.Owner.IsRebel), RebellionsManager.RebellionClanNumber);
        }

        [Fact]
        public void NoTownRebelsAtTheMaxCount()
        {
            var campaign = TestGame.NewCampaign();
            var settings = RebellionSetting.Instance;
            // With player and enemy both at 100 and a cap of 1, the first day makes only aurelia
            // rebel. The second day adds none because the cap has been reached.
            settings.PlayerFactionRebellionRate = settings.EnemyFactionRebellionRate = 100;
            settings.RebellionMaxCount = 1;
            TestGame.Output(campaign.PassDay);
            TestGame.Output(campaign.PassDay);
            Assert.Equal("aurelia", RebelTowns());
            Assert.Equal(1, RebellionsManager.RebellionClanNumber);
        }

        [Fact]
        public void WithTheToggleOffTheGamesOwnResultStays()
        {
            var campaign = TestGame.NewCampaign();
            var settings = RebellionSetting.Instance;
            settings.PlayerFactionRebellionRate = settings.FriendlyFactionRebellionRate = settings.EnemyFactionRebellionRate = 100;
            // Every rate is 100, but with the toggle off a day passes with no rebel town and the
            // counter stays at 0.
            settings.EnableRebellionRate = false;
            TestGame.Output(campaign.PassDay);
            Assert.Equal("", RebelTowns());
            Assert.Equal(0, RebellionsManager.RebellionClanNumber);
        }
    }
}
