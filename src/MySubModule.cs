/*
 * Hooks the mod into the game's load sequence. Harmony patches are applied on module load, the
 * settings page is built before the main menu appears, and the campaign behavior is added at game
 * start.
 */
using HarmonyLib;
using RebellionCreateKingdom.Behaviors;
using RebellionCreateKingdom.MCM;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace RebellionCreateKingdom
{
    public class MySubModule : MBSubModuleBase
    {
        protected override void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
            base.OnGameStart(game, gameStarterObject);
            // Other game types get no behavior. The as-cast together with the null check in
            // AddBehaviors covers a starter that is not a CampaignGameStarter.
            if (game.GameType is not Campaign) return;
            AddBehaviors(gameStarterObject as CampaignGameStarter);
        }

        protected override void OnSubModuleLoad()
        {
            base.OnSubModuleLoad();
            new Harmony("lanvoNia.RebellionCreateKingdom").PatchAll();
        }

        protected override void OnBeforeInitialModuleScreenSetAsRoot()
        {
            RebellionSetting.Instance.Settings();
        }

        private void AddBehaviors(CampaignGameStarter gameStarterObject)
        {
            gameStarterObject?.AddBehavior(new RebellionCreateKingdomBehaviors());
        }
    }
}
