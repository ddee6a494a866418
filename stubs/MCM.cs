// Replacement for the options-menu library MCM (plain, not the library's code): its fluent settings builder, the
// global settings that load their stored values from an XML file when registered, and the options screen that
// lists the settings and saves a changed value.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MCM.Abstractions.Base.Global;
using MCM.Abstractions.FluentBuilder.Models;
using MCM.Common;

namespace MCM.Common
{
    public interface IRef
    {
        object Value { get; set; }
    }

    public class ProxyRef<T> : IRef
    {
        private readonly Func<T> _getter;
        private readonly Action<T> _setter;

        public ProxyRef(Func<T> getter, Action<T> setter)
        {
            _getter = getter;
            _setter = setter;
        }

        public T Value
        {
            get => _getter();
            set => _setter(value);
        }

        object IRef.Value
        {
            get => Value;
            set => Value = (T)value;
        }
    }
}

namespace MCM.Abstractions.FluentBuilder.Models
{
    // One setting: a bool, a group toggle, or an integer from MinValue to MaxValue.
    public class SettingsPropertyBuilder
    {
        public string Id { get; }
        public string Name { get; }
        public IRef Ref { get; }
        public int MinValue { get; }
        public int MaxValue { get; }
        public int Order { get; private set; }
        public bool RequireRestart { get; private set; }

        internal SettingsPropertyBuilder(string id, string name, IRef @ref, int minValue = 0, int maxValue = 0)
        {
            Id = id;
            Name = name;
            Ref = @ref;
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public SettingsPropertyBuilder SetOrder(int order)
        {
            Order = order;
            return this;
        }

        public SettingsPropertyBuilder SetRequireRestart(bool requireRestart)
        {
            RequireRestart = requireRestart;
            return this;
        }

        public string Range => Ref.Value is bool ? "" : $" ({MinValue}-{MaxValue})";

        // Sets the value from its text; false, with nothing changed, when it does not parse or is out of range.
        internal bool TrySet(string text)
        {
            if (Ref.Value is bool)
            {
                if (!bool.TryParse(text, out var b)) return false;
                Ref.Value = b;
                return true;
            }
            if (!int.TryParse(text, out var i) || i < MinValue || i > MaxValue) return false;
            Ref.Value = i;
            return true;
        }
    }

    public class SettingsPropertyGroupBuilder
    {
        public string Name { get; }
        public int GroupOrder { get; private set; }
        public List<SettingsPropertyBuilder> Properties { get; } = new();

        internal SettingsPropertyGroupBuilder(string name) => Name = name;

        private SettingsPropertyGroupBuilder Add(SettingsPropertyBuilder property, Action<SettingsPropertyBuilder> builder)
        {
            builder?.Invoke(property);
            Properties.Add(property);
            return this;
        }

        public SettingsPropertyGroupBuilder AddBool(string id, string name, IRef @ref, Action<SettingsPropertyBuilder> builder) => Add(new(id, name, @ref), builder);

        /// <summary>
        /// In this stub a toggle is just one more listed setting. In MCM it is the group's own
        /// on/off switch, shown in the group's header.
        /// </summary>
        public SettingsPropertyGroupBuilder AddToggle(string id, string name, IRef @ref, Action<SettingsPropertyBuilder> builder) => Add(new(id, name, @ref), builder);

        public SettingsPropertyGroupBuilder AddInteger(string id, string name, int minValue, int maxValue, IRef @ref, Action<SettingsPropertyBuilder> builder) =>
            Add(new(id, name, @ref, minValue, maxValue), builder);

        public SettingsPropertyGroupBuilder SetGroupOrder(int order)
        {
            GroupOrder = order;
            return this;
        }
    }
}

namespace MCM.Abstractions.FluentBuilder
{
    public interface ISettingsBuilder
    {
        ISettingsBuilder SetFormat(string format);
        ISettingsBuilder SetFolderName(string folderName);
        ISettingsBuilder SetSubFolder(string subFolder);
        ISettingsBuilder CreateGroup(string name, Action<SettingsPropertyGroupBuilder> builder);
        FluentGlobalSettings BuildAsGlobal();
    }

    public class BaseSettingsBuilder : ISettingsBuilder
    {
        private readonly string _id, _displayName;
        private string _format = "xml", _folderName = "", _subFolder = "";
        private readonly List<SettingsPropertyGroupBuilder> _groups = new();

        private BaseSettingsBuilder(string id, string displayName)
        {
            _id = id;
            _displayName = displayName;
        }

        public static ISettingsBuilder Create(string id, string displayName) => new BaseSettingsBuilder(id, displayName);

        /// <summary>
        /// Here the format only sets the file's extension, and values are always read and written
        /// as XML. MCM instead chooses its serializer, such as JSON, by the format.
        /// </summary>
        public ISettingsBuilder SetFormat(string format) => Set(() => _format = format);

        public ISettingsBuilder SetFolderName(string folderName) => Set(() => _folderName = folderName);

        public ISettingsBuilder SetSubFolder(string subFolder) => Set(() => _subFolder = subFolder);

        public ISettingsBuilder CreateGroup(string name, Action<SettingsPropertyGroupBuilder> builder)
        {
            var group = new SettingsPropertyGroupBuilder(name);
            builder(group);
            return Set(() => _groups.Add(group));
        }

        public FluentGlobalSettings BuildAsGlobal() => new(_id, _displayName, Path.Combine(_folderName, _subFolder, $"{_id}.{_format}"), _groups);

        private ISettingsBuilder Set(Action set)
        {
            set();
            return this;
        }
    }
}

namespace MCM.Abstractions.Base.Global
{
    public class FluentGlobalSettings
    {
        // Where the settings files are kept; the host may set it.
        public static string RootFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Configs", "ModSettings", "Global");
        public static List<FluentGlobalSettings> Registered { get; } = new();
        private readonly string _file;
        public string Id { get; }
        public string DisplayName { get; }
        public IReadOnlyList<SettingsPropertyGroupBuilder> Groups { get; }
        public IEnumerable<SettingsPropertyBuilder> Properties => Groups.SelectMany(g => g.Properties);
        private string FilePath => Path.Combine(RootFolder, _file);

        internal FluentGlobalSettings(string id, string displayName, string file, IEnumerable<SettingsPropertyGroupBuilder> groups)
        {
            Id = id;
            DisplayName = displayName;
            _file = file;
            Groups = groups.OrderBy(g => g.GroupOrder).ToList();
            foreach (var group in Groups) group.Properties.Sort((a, b) => a.Order.CompareTo(b.Order));
        }

        // Registers the settings and loads the stored values into them.
        public void Register()
        {
            Registered.RemoveAll(s => s.Id == Id);
            Registered.Add(this);
            if (!File.Exists(FilePath)) return;
            foreach (var setting in XDocument.Load(FilePath).Root.Elements("Setting"))
                Properties.FirstOrDefault(p => p.Id == (string)setting.Attribute("id"))?.TrySet((string)setting.Attribute("value"));
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            new XElement("Settings", Properties.Select(p => new XElement("Setting", new XAttribute("id", p.Id), new XAttribute("value", p.Ref.Value)))).Save(FilePath);
        }
    }
}

namespace MCM.UI
{
    // The options screen: the registered settings' groups in their order, and a changed value set and saved as Done does.
    public static class OptionsScreen
    {
        public static void Show(TextWriter output)
        {
            foreach (var settings in FluentGlobalSettings.Registered)
            {
                output.WriteLine(settings.DisplayName);
                foreach (var group in settings.Groups)
                {
                    output.WriteLine($"  {group.Name}");
                    foreach (var p in group.Properties)
                        output.WriteLine($"    {p.Id} = {p.Ref.Value}{p.Range}  {p.Name}{(p.RequireRestart ? " (restart required)" : "")}");
                }
            }
        }

        public static string Change(string id, string value)
        {
            foreach (var settings in FluentGlobalSettings.Registered)
            {
                var property = settings.Properties.FirstOrDefault(p => p.Id == id);
                if (property == null) continue;
                if (!property.TrySet(value)) return $"{id}: {value} is not a value for it{property.Range}; nothing changed.";
                settings.Save();
                return $"{id} = {property.Ref.Value}{(property.RequireRestart ? " (takes effect after a restart)" : "")}";
            }
            return $"No setting {id}.";
        }
    }
}
