using System;
using System.IO;
using System.Linq;
using Example;
using MCM.Abstractions.Base.Global;
using MCM.UI;
using RebellionCreateKingdom.MCM;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.MountAndBlade;
using Xunit;

// The mod keeps static state and applies its Harmony patch once per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // The module is loaded once per run through the example, its settings kept in a folder of the run's own.
    internal static class TestGame
    {
        private static readonly Lazy<(Module Module, string Menu)> Loaded = new(() =>
        {
            FluentGlobalSettings.RootFolder = Path.Combine(Path.GetTempPath(), "rebellion-tests-" + Guid.NewGuid());
            var module = Program.LoadModule();
            return (module, Output(() => OptionsScreen.Show(Console.Out)));
        });

        public static Module Module => Loaded.Value.Module;

        // The options screen as it was on the first start.
        public static string MenuAtLoad => Loaded.Value.Menu;

        // A restart of the game: the mod's settings are built anew and read back from their file.
        public static RebellionSetting Restart()
        {
            typeof(RebellionSetting).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            RebellionSetting.Instance.Settings();
            return RebellionSetting.Instance;
        }

        // A new campaign on the example's world, with the mod's defaults, the rates on and all at 0, at most 15 rebellions.
        public static Campaign NewCampaign()
        {
            var campaign = Module.NewCampaign();
            var settings = RebellionSetting.Instance;
            settings.EnableRebellionRate = true;
            settings.PlayerFactionRebellionRate = settings.FriendlyFactionRebellionRate = settings.EnemyFactionRebellionRate = 0;
            settings.RebellionMaxCount = 15;
            settings.RebellionClanCount = 3;
            settings.RebellionHeroCount = 5;
            settings.RebellionClanLevel = 5;
            settings.RebellionHeroSkill = 150;
            settings.EnableCustomKingdomName = false;
            return campaign;
        }

        // Valmont rebels against Vlandia on the next day, as the only rebellion.
        public static Settlement RebelTown()
        {
            var settings = RebellionSetting.Instance;
            int max = settings.RebellionMaxCount;
            settings.EnemyFactionRebellionRate = 100;
            settings.RebellionMaxCount = 1;
            Output(Campaign.Current.PassDay);
            settings.EnemyFactionRebellionRate = 0;
            settings.RebellionMaxCount = max;
            return Town("valmont");
        }

        public static Settlement Town(string id) => Settlement.All.First(s => s.StringId == id);

        public static Kingdom Kingdom(string id) => TaleWorlds.CampaignSystem.Kingdom.All.First(k => k.StringId == id);

        public static string Output(Action action, TextReader input = null)
        {
            var (output, oldOut, oldIn) = (new StringWriter(), Console.Out, Console.In);
            Console.SetOut(output);
            Console.SetIn(input ?? new StringReader(""));
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetIn(oldIn);
            }
            return output.ToString();
        }
    }
}
