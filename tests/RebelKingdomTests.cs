/*
 * Drives the founding of a rebel kingdom from start to finish. Disbanding a rebel clan at a
 * settlement fires CampaignEvents.RebelliousClanDisbandedAtSettlement. The handler takes an unused
 * kingdom entry from the module's XML data, moves the clan into a new kingdom at war with the
 * town's former kingdom, and adds new clans with heroes under a banner icon chosen by usage count.
 * Other tests cover the daily removal of landless kingdoms, the rebel clan count in
 * RebellionsManager, save and load of that state, and the defaults and error reports of XmlHelper.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using RebellionCreateKingdom;
using RebellionCreateKingdom.Helpers;
using RebellionCreateKingdom.MCM;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.ModuleManager;
using TaleWorlds.SaveSystem;
using Xunit;

namespace Tests
{
    public class RebelKingdomTests
    {
        /// <summary>
        /// Returns whatever is written while the event runs. When input is given, it supplies the
        /// lines read during the event, such as the answer to the name prompt.
        /// </summary>
        private static string Disband(Settlement town, Clan clan, TextReader input = null) =>
            TestGame.Output(() => CampaignEvents.RebelliousClanDisbandedAtSettlement.Invoke(town, clan), input);

        // Answers the name inquiry only after the kingdom it asks for is destroyed.
        private class DestroyingAnswer : TextReader
        {
            public override string ReadLine()
            {
                // Removes the last kingdom in Kingdom.All before returning the answer, so the
                // prompt returns after its kingdom is gone.
                DestroyKingdomAction.Apply(Kingdom.All.Last());
                return "迟到的名字";
            }
        }

        /// <summary>
        /// The data holds three clans, so a count of 2 adds two of them and a count of 5 adds only
        /// the three that exist.
        /// </summary>
        [Theory]
        [InlineData(2, 2)]
        [InlineData(5, 3)]
        public void ADisbandedRebelClanFoundsAKingdomFromTheData(int clanCount, int newClans)
        {
            TestGame.NewCampaign();
            RebellionSetting.Instance.RebellionClanCount = clanCount;
            var town = TestGame.RebelTown();
            var rebels = town.OwnerClan;
            Disband(town, rebels);

            // The disbanded clan now belongs to the new kingdom. That kingdom holds only the town
            // and is at war with vlandia; the rebel counter falls back to 0 and the name is
            // recorded as used.
            var kingdom = rebels.Kingdom;
            Assert.Equal("自由瓦兰迪亚", kingdom.Name.ToString());
            Assert.True(kingdom.IsAtWarWith(TestGame.Kingdom("vlandia")));
            Assert.Same(town, Assert.Single(kingdom.Settlements));
            Assert.Equal(0, RebellionsManager.RebellionClanNumber);
            Assert.Contains("自由瓦兰迪亚", RebellionsManager.KingdomNames);
            // Skip(1) drops the founding rebel clan. The rest are the data's clans in file order,
            // and the first of them rules.
            var clans = kingdom.Clans.Skip(1).ToList();
            Assert.Equal(new[] { "狮心家族", "银枪家族", "红鹰家族" }.Take(newClans), clans.Select(c => c.Name.ToString()));
            Assert.Same(clans[0], kingdom.RulingClan);
            Assert.Equal("戈德弗里", clans[0].Leader.Name.ToString());
            Assert.Equal("自由瓦兰迪亚的开国领袖。", clans[0].Leader.EncyclopediaText.ToString());
            Assert.Equal("骑士出身的瓦兰迪亚家族。", clans[0].EncyclopediaText.ToString());
            Assert.True(clans[1].Leader.IsFemale);
            // Every added clan gets six heroes, the same renown, a leader holding 50000 gold whose
            // party waits at the town, and every hero skill between 100 and 199.
            Assert.All(clans, c =>
            {
                Assert.Equal(6, c.Heroes.Count);
                Assert.Equal(2350, c.Renown);
                Assert.Equal(50000, c.Leader.Gold);
                Assert.Same(town, c.Leader.PartyBelongedTo.CurrentSettlement);
                Assert.All(c.Heroes.SelectMany(h => h.HeroDeveloper.Skills.Values), s => Assert.InRange(s, 100, 199));
            });
            // Checks that founding the kingdom leaves no mobile party without a leader hero.
            Assert.All(Campaign.Current.MobileParties, p => Assert.NotNull(p.LeaderHero));
        }

        [Fact]
        public void NoKingdomIsFoundedWithoutAnUnusedEntryOrByAClanInAKingdomOrAMercenaryClan()
        {
            TestGame.NewCampaign();
            var town = TestGame.RebelTown();
            int kingdoms = Kingdom.All.Count;
            // Neither a mercenary clan nor a clan already in a kingdom may found one, so the
            // kingdom count stays the same.
            Disband(town, Clan.All.First(c => c.IsClanTypeMercenary));
            Disband(town, TestGame.Kingdom("aserai").RulingClan);
            Assert.Equal(kingdoms, Kingdom.All.Count);

            // Once the only data entry's name is used, the disband only reports an empty entry. No
            // kingdom is made and the rebel clan stays outside any kingdom.
            RebellionsManager.KingdomNames.Add("自由瓦兰迪亚");
            Assert.Contains("[1,0,0] 王国信息为空！叛军无法创建王国！", Disband(town, town.OwnerClan));
            Assert.Equal(kingdoms, Kingdom.All.Count);
            Assert.Null(town.OwnerClan.Kingdom);
        }

        [Fact]
        public void TheLeastUsedBannerIconIsTaken()
        {
            TestGame.NewCampaign();
            RebellionSetting.Instance.RebellionClanCount = 1;
            var town = TestGame.RebelTown();
            // Icons 201 and 203 have been used twice and 202 once, so 202 is the least used. It is
            // taken and its count goes from 1 to 2.
            RebellionsManager.CustomerCultureIconIdAndFrequencies[World.Vlandia] = new() { [201] = 2, [202] = 1, [203] = 2 };
            Disband(town, town.OwnerClan);
            Assert.Equal(202, town.OwnerClan.Kingdom.RulingClan.Banner.IconMeshId);
            Assert.Equal(2, RebellionsManager.CustomerCultureIconIdAndFrequencies[World.Vlandia][202]);
        }

        [Fact]
        public void ACustomNameIsAskedForAndOnlyThenDoTheClansJoin()
        {
            var campaign = TestGame.NewCampaign();
            RebellionSetting.Instance.EnableCustomKingdomName = true;
            var town = TestGame.RebelTown();
            // With custom names on, the prompt shows the data's name as the default and time is
            // stopped while it waits. The answer replaces the name, and four clans result: the
            // rebel clan plus the three from the data.
            Assert.Contains("输入王国名称: 自由瓦兰迪亚", Disband(town, town.OwnerClan, new StringReader("我的王国\n")));
            Assert.Equal(CampaignTimeControlMode.Stop, campaign.TimeControlMode);
            Assert.Equal("我的王国", town.OwnerClan.Kingdom.Name.ToString());
            Assert.Equal(4, town.OwnerClan.Kingdom.Clans.Count);

            // A second rebellion at rovaine. Its reader destroys the waiting kingdom before
            // answering, so the new clans never join and only the founding clan remains.
            TestGame.RebelTown();
            var rovaine = TestGame.Town("rovaine");
            Disband(rovaine, rovaine.OwnerClan, new DestroyingAnswer());
            Assert.Single(rovaine.OwnerClan.Kingdom.Clans);
        }

        [Fact]
        public void LandlessKingdomsButThePlayersAreDestroyedDaily()
        {
            var campaign = TestGame.NewCampaign();
            var empire = TestGame.Kingdom("empire");
            // Empire is stripped of every settlement yet survives the day, while sturgia and its
            // only clan are eliminated; aserai, which still holds land, stays.
            foreach (var settlement in empire.Settlements.ToList()) settlement.Owner = TestGame.Kingdom("vlandia").RulingClan.Leader;
            TestGame.Output(campaign.PassDay);
            Assert.True(TestGame.Kingdom("sturgia").IsEliminated);
            Assert.True(TestGame.Kingdom("sturgia").Clans.Single().IsEliminated);
            Assert.False(empire.IsEliminated);
            Assert.False(TestGame.Kingdom("aserai").IsEliminated);
        }

        [Fact]
        public void ADestroyedRebelClanFreesItsCountButNeverBelowZero()
        {
            var campaign = TestGame.NewCampaign();
            var settings = RebellionSetting.Instance;
            var town = TestGame.RebelTown();
            var rebels = town.OwnerClan;
            // Destroying the rebel clan after a failed rebellion takes the counter from 1 back to
            // 0.
            TestGame.Output(() => DestroyClanAction.ApplyByFailedRebellion(rebels));
            Assert.Equal(0, RebellionsManager.RebellionClanNumber);

            // With the enemy rate at 100 and a cap of 1, one day makes rovaine rebel. Founding its
            // kingdom already brings the counter to 0, so the destruction that follows must not
            // push it below 0.
            settings.EnemyFactionRebellionRate = 100;
            settings.RebellionMaxCount = 1;
            TestGame.Output(campaign.PassDay);
            var rovaine = TestGame.Town("rovaine");
            Assert.True(rovaine.Owner.IsRebel);
            Disband(rovaine, rovaine.OwnerClan);
            TestGame.Output(() => DestroyClanAction.ApplyByFailedRebellion(rovaine.OwnerClan));
            Assert.Equal(0, RebellionsManager.RebellionClanNumber);
        }

        [Fact]
        public void SaveAndLoadBringBackTheCountTheNamesAndTheIconCounts()
        {
            TestGame.NewCampaign();
            var town = TestGame.RebelTown();
            Disband(town, town.OwnerClan);
            // The second rebel town leaves the counter at 1 when the module state is saved, and
            // the name and icon counts come from the first founding.
            TestGame.RebelTown();
            var icons = RebellionsManager.CustomerCultureIconIdAndFrequencies[World.Vlandia].ToArray();
            var save = TestGame.Module.Save();
            TestGame.NewCampaign();
            // Loading the save into a fresh campaign must restore the counter, the used names and
            // the icon counts exactly, in the same order.
            TestGame.Module.NewCampaign(save);
            Assert.Equal(1, RebellionsManager.RebellionClanNumber);
            Assert.Equal(new[] { "自由瓦兰迪亚" }, RebellionsManager.KingdomNames);
            Assert.Equal(icons, RebellionsManager.CustomerCultureIconIdAndFrequencies[World.Vlandia].ToArray());

            // The save system must register KingdomMessage under its base id plus 3 and register
            // List<ClanMessage> as a container type.
            Assert.Equal(1734949042 + 3, SaveableTypeDefiner.ClassDefinitions[typeof(KingdomMessage)]);
            Assert.Contains(typeof(System.Collections.Generic.List<ClanMessage>), SaveableTypeDefiner.ContainerDefinitions);
        }

        [Fact]
        public void XmlHelperFillsMissingAttributesAndReportsAFileItCannotRead()
        {
            string modules = ModuleHelper.ModulesPath;
            // Points ModulesPath at a fresh temporary folder so the test's own XML files are read;
            // the finally block puts the real path back for the other tests.
            ModuleHelper.ModulesPath = Path.Combine(Path.GetTempPath(), "rebellion-modules-" + Guid.NewGuid());
            try
            {
                var data = Directory.CreateDirectory(Path.Combine(ModuleHelper.ModulesPath, "Test", "ModuleData")).FullName;
                // plain.xml leaves out every attribute except isFemale, which holds "yes";
                // broken.xml is cut off partway through a tag.
                File.WriteAllText(Path.Combine(data, "plain.xml"), "<Kingdoms><Kingdom><ClanMessage><Hero isFemale=\"yes\"/></ClanMessage></Kingdom></Kingdoms>");
                File.WriteAllText(Path.Combine(data, "broken.xml"), "<Kingdoms><Kingdom");
                TestGame.NewCampaign();

                var kingdom = XmlHelper.GetRandomKingdomMessage("Test", "plain", "Unknown");
                var hero = kingdom.ClanMessages.Single().Heroes.Single();
                // Missing attributes take the default texts, and an isFemale value of "yes" reads
                // as false.
                Assert.Equal(("未知王国", "无描述信息", "未知家族", "未知人物", false), (kingdom.Name, kingdom.Info, kingdom.ClanMessages[0].Name, hero.Name, hero.IsFemale));
                KingdomMessage broken = null;
                // A file that cannot be parsed is reported in the output and gives null rather
                // than throwing; an unknown module is reported as a missing path.
                Assert.StartsWith("读取王国 XML 文件出错", TestGame.Output(() => broken = XmlHelper.GetRandomKingdomMessage("Test", "broken", "Unknown")));
                Assert.Null(broken);
                Assert.StartsWith("未能找到 XML 文件路径", TestGame.Output(() => XmlHelper.GetRandomKingdomMessage("Missing", "plain", "Unknown")));
            }
            finally
            {
                ModuleHelper.ModulesPath = modules;
            }
        }
    }
}
