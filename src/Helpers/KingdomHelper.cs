/*
 * Builds and registers a new kingdom around a founding clan. CreateKingdom creates the kingdom
 * object and fills in any missing encyclopedia title, text and ruler title. It then initializes
 * the kingdom with the clan's banner, colors and home settlement, moves the clan into it, carries
 * the clan's wars over and adds the given policies. The kingdom-created campaign event is raised
 * last, so listeners see a kingdom that already has its ruler clan, wars and policies.
 */
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Localization;
using TaleWorlds.Library;
using RebellionCreateKingdom.MCM;
using TaleWorlds.CampaignSystem.GameComponents;
using Helpers;
using TaleWorlds.CampaignSystem.Actions;

namespace RebellionCreateKingdom.Helpers
{
    public static class KingdomHelper
    {
        /// <summary>
        /// 新しい王国を作成する
        /// </summary>
        /// <param name="kingdomId"></param>
        /// <param name="kingdomName"></param>
        /// <param name="informalName"></param>
        /// <param name="culture"></param>
        /// <param name="founderClan"></param>
        /// <param name="initialPolicies"></param>
        /// <param name="encyclopediaText"></param>
        /// <param name="encyclopediaTitle"></param>
        /// <param name="encyclopediaRulerTitle"></param>
        /// <returns></returns>
        public static Kingdom CreateKingdom(string kingdomId, TextObject kingdomName, TextObject informalName, CultureObject culture, Clan founderClan,
            MBReadOnlyList<PolicyObject> initialPolicies = null, TextObject encyclopediaText = null, TextObject encyclopediaTitle = null, TextObject encyclopediaRulerTitle = null)
        {
            var kingdom = Kingdom.CreateKingdom(kingdomId);

            // 百科事典情報がnullの場合のデフォルト用意
            if (encyclopediaTitle == null)
            {
                encyclopediaTitle = new TextObject("{=ZOEamqUd}Kingdom of {NAME}");
                encyclopediaTitle.SetTextVariable("NAME", founderClan.Name);
            }
            if (encyclopediaText == null)
            {
                // The wording depends on whether the founder clan is flagged as a rebel clan; both
                // variants take the same four variables set below.
                encyclopediaText = founderClan.IsRebelClan
                    ?  new TextObject("{=drZC1Frp}The {KINGDOM_NAME} was created in {CREATION_YEAR} by {RULER.NAME}, leader of a group of {CULTURE_ADJECTIVE} rebels.")
                    : new TextObject("{=21yUheIy}The {KINGDOM_NAME} was created in {CREATION_YEAR} by {RULER.NAME}, a rising {CULTURE_ADJECTIVE} warlord.");
                      

                // The kingdom name in the description is the encyclopedia title, whether it was
                // passed in or built above from the founder clan's name.
                encyclopediaText.SetTextVariable("KINGDOM_NAME", encyclopediaTitle);
                encyclopediaText.SetTextVariable("CREATION_YEAR", CampaignTime.Now.GetYear);
                encyclopediaText.SetTextVariable("CULTURE_ADJECTIVE", FactionHelper.GetAdjectiveForFactionCulture(culture));
                StringHelpers.SetCharacterProperties("RULER", founderClan.Leader.CharacterObject, encyclopediaText, false);
            }
            if (encyclopediaRulerTitle == null)
            {
                // Borrows the ruler title of the first existing kingdom with the same culture;
                // when there is none, a TextObject with no text is used.
                var k = Kingdom.All.FirstOrDefault(x => x.Culture == culture);
                encyclopediaRulerTitle = (k != null) ? k.EncyclopediaRulerTitle : new TextObject("");
            }

            kingdom.InitializeKingdom(kingdomName, informalName, culture, founderClan.Banner, founderClan.Color, founderClan.Color2, founderClan.HomeSettlement, encyclopediaText, encyclopediaTitle, encyclopediaRulerTitle);

            // Copied into a new list before the clan changes kingdom, so the wars declared below
            // are the ones the clan had up to that moment.
            var enemyFactions = new List<IFaction>(FactionManager.GetEnemyFactions(founderClan));

            // ChangeKingdomActionを使ってkingdom作成
            ChangeKingdomAction.ApplyByCreateKingdom(founderClan, kingdom, false);

            foreach (var item in enemyFactions)
            {
                DeclareWarAction.ApplyByKingdomCreation(kingdom, item);
            }

            // 初期法則の設定
            if (initialPolicies != null)
            {
                // A null policy list skips this step, and no policies are added here.
                foreach (var policy in initialPolicies)
                {
                    kingdom.AddPolicy(policy);
                }
            }

            // KingdomCreatedイベントの呼び出し（各Mod独自の初期化処理）
            CampaignEventDispatcher.Instance.OnKingdomCreated(kingdom);

            return kingdom;
        }
    }
}
