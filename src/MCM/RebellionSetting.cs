/*
 * Holds the mod's settings as plain properties on one lazily created instance, which the MCM menu
 * reads and writes through its ProxyRef bindings. Settings builds and registers the global
 * settings page and then, if FirstRunDone is still false, fills in default values.
 */
using MCM.Abstractions.Base.Global;
using RebellionCreateKingdom.Texts;

namespace RebellionCreateKingdom.MCM
{
    public class RebellionSetting
    {
        private static RebellionSetting _instance;
        private FluentGlobalSettings _globalSettings;
        public bool FirstRunDone { get; set; }

        public static RebellionSetting Instance
        {
            get => _instance ??= new RebellionSetting();
        }

        public int PlayerFactionRebellionRate { get; set; }

        public int FriendlyFactionRebellionRate { get; set; }

        public int EnemyFactionRebellionRate { get; set; }
        
        public int RebellionClanLevel { get; set; }

        public int RebellionClanCount { get; set; }

        public int RebellionMaxCount { get; set; }

        public int RebellionHeroCount { get; set; }

        public int RebellionHeroSkill { get; set; }

        public bool EnableCustomKingdomName { get; set; }

        public bool EnableRebellionRate { get; set; }

        public void Settings()
        {
            // Built once per session; returning to the main menu runs the hook again.
            if (_globalSettings != null) return;
            var builder = RebellionMenu.CreateBaseSettingsBuilder(RebellionText.ModId, RebellionText.ModName.ToString());
            RebellionMenu.AddDefaultSetting(builder);
            RebellionMenu.AddRebellionRateSetting(builder);
            RebellionMenu.AddRebellionPropertySetting(builder);
            _globalSettings = builder?.BuildAsGlobal();
            _globalSettings?.Register();
            // This check comes after Register, so it sees whatever value FirstRunDone holds once
            // registration has run, not just its initial false.
            if (FirstRunDone) return;
            FirstSetUp();
        }

        /// <summary>
        /// Every default lies inside the menu's slider range; for example, hero skill is set to 150
        /// within its 100–500 range. FirstRunDone is set last to mark the defaults as applied.
        /// </summary>
        private void FirstSetUp()
        {
            PlayerFactionRebellionRate = 1;
            FriendlyFactionRebellionRate = 1;
            EnemyFactionRebellionRate = 1;
            RebellionClanLevel = 5;
            RebellionClanCount = 3;
            RebellionHeroCount = 5;
            RebellionHeroSkill = 150;
            RebellionMaxCount = 5;
            EnableCustomKingdomName = false;
            FirstRunDone = true;
        }
    }
}
