// Stand-in for the game's module loading (TaleWorlds.MountAndBlade, TaleWorlds.ModuleManager) and save system
// (TaleWorlds.SaveSystem), plain, not the game's code: it reads a module's SubModule.xml, loads the DLL it names,
// creates each sub-module class and calls it as the game does, and starts, saves and loads campaigns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.Core;
using TaleWorlds.ModuleManager;
using TaleWorlds.SaveSystem;

namespace TaleWorlds.ModuleManager
{
    public static class ModuleHelper
    {
        public static string ModulesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Modules");

        // The module's ModuleData/<xmlName>.xml; null for a module that is not there.
        public static string GetXmlPath(string moduleId, string xmlName) => Directory.Exists(Path.Combine(ModulesPath, moduleId))
            ? Path.Combine(ModulesPath, moduleId, "ModuleData", xmlName + ".xml") : null;
    }
}

namespace TaleWorlds.SaveSystem
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class SaveableFieldAttribute : Attribute
    {
        public int LocalSaveId { get; }

        public SaveableFieldAttribute(int localSaveId) => LocalSaveId = localSaveId;
    }

    // Each definer of a loaded module names its saved classes and containers once, at load.
    public abstract class SaveableTypeDefiner
    {
        public static Dictionary<Type, int> ClassDefinitions { get; } = new();
        public static HashSet<Type> ContainerDefinitions { get; } = new();
        private readonly int _saveBaseId;

        protected SaveableTypeDefiner(int saveBaseId) => _saveBaseId = saveBaseId;

        protected virtual void DefineClassTypes() { }

        protected virtual void DefineContainerDefinitions() { }

        protected void AddClassDefinition(Type type, int saveId) => ClassDefinitions[type] = _saveBaseId + saveId;

        protected void ConstructContainerDefinition(Type type) => ContainerDefinitions.Add(type);

        internal void Define()
        {
            DefineClassTypes();
            DefineContainerDefinitions();
        }
    }
}

namespace TaleWorlds.MountAndBlade
{
    public abstract class MBSubModuleBase
    {
        protected internal virtual void OnSubModuleLoad() { }

        protected internal virtual void OnBeforeInitialModuleScreenSetAsRoot() { }

        protected internal virtual void OnGameStart(Game game, IGameStarter gameStarterObject) { }
    }

    public class Module
    {
        private readonly Action<Campaign> _createWorld;
        public List<MBSubModuleBase> SubModules { get; } = new();

        private Module(Action<Campaign> createWorld) => _createWorld = createWorld;

        // Loads the modules as the game does, up to the main menu; createWorld lays out each new campaign's world.
        public static Module Load(Action<Campaign> createWorld, params string[] moduleIds)
        {
            var module = new Module(createWorld);
            foreach (var id in moduleIds)
            {
                var moduleXml = XDocument.Load(Path.Combine(ModuleHelper.ModulesPath, id, "SubModule.xml"));
                foreach (var subModule in moduleXml.Descendants("SubModule"))
                {
                    string Value(string name) => subModule.Element(name)?.Attribute("value")?.Value;
                    var assembly = Assembly.Load(AssemblyName.GetAssemblyName(Path.Combine(AppContext.BaseDirectory, Value("DLLName"))));
                    foreach (var definer in assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(SaveableTypeDefiner))))
                        ((SaveableTypeDefiner)Activator.CreateInstance(definer)).Define();
                    module.SubModules.Add((MBSubModuleBase)Activator.CreateInstance(assembly.GetType(Value("SubModuleClassType"), true)));
                }
            }
            module.SubModules.ForEach(s => s.OnSubModuleLoad());
            module.SubModules.ForEach(s => s.OnBeforeInitialModuleScreenSetAsRoot());
            return module;
        }

        // Each sub-module's OnGameStart for a game of that type; a campaign's starter holds the game's own behaviour.
        public IGameStarter StartGame(GameType gameType)
        {
            IGameStarter starter = new BasicGameStarter();
            if (gameType is Campaign)
            {
                var campaignStarter = new CampaignGameStarter();
                campaignStarter.AddBehavior(new RebellionsCampaignBehavior());
                starter = campaignStarter;
            }
            var game = new Game(gameType);
            SubModules.ForEach(s => s.OnGameStart(game, starter));
            return starter;
        }

        // A new campaign on a new world; given a save, the behaviours read it back instead of starting a new game. From a
        // running campaign the player goes back to the main menu first.
        public Campaign NewCampaign(CampaignDataStore save = null)
        {
            if (Campaign.Current != null) SubModules.ForEach(s => s.OnBeforeInitialModuleScreenSetAsRoot());
            var campaign = new Campaign();
            var starter = (CampaignGameStarter)StartGame(campaign);
            campaign.Behaviors.AddRange(starter.CampaignBehaviors);
            campaign.Behaviors.ForEach(b => b.RegisterEvents());
            _createWorld(campaign);
            if (save == null) CampaignEvents.OnNewGameCreatedEvent.Invoke(starter);
            else campaign.Behaviors.ForEach(b => b.SyncData(save));
            return campaign;
        }

        public CampaignDataStore Save()
        {
            var save = new CampaignDataStore();
            Campaign.Current.Behaviors.ForEach(b => b.SyncData(save));
            save.IsSaving = false;
            return save;
        }
    }
}
