/*
 * Reads kingdom definitions from an XML file into nested KingdomMessage, ClanMessage and
 * HeroMessage objects and returns one kingdom for a given culture. GetRandomKingdomMessage
 * resolves the file path and calls ExtractKingdomData to parse every Kingdom element. It then
 * picks at random among the kingdoms whose culture matches and whose name is not in
 * RebellionsManager.KingdomNames. The message classes carry SaveableField ids so a chosen kingdom
 * can be kept in campaign saves.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RebellionCreateKingdom.Helpers;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.ModuleManager;
using TaleWorlds.SaveSystem;

/// <summary>
/// 用于处理王国数据的 XML 操作类
/// </summary>
public static class XmlHelper
{
    /// <summary>
    /// 从 XML 文件中读取王国、族群、角色数据并返回一个随机化的王国消息
    /// </summary>
    public static KingdomMessage GetRandomKingdomMessage(string moduleName, string relativePath, string culture)
    {
        // 获取 XML 文件的完整路径
        string xmlPath = ModuleHelper.GetXmlPath(moduleName, relativePath);

        // A missing path is reported on screen and yields null without any attempt to load the
        // file.
        if (string.IsNullOrEmpty(xmlPath))
        {
            InformationManager.DisplayMessage(new InformationMessage($"未能找到 XML 文件路径: 模块={moduleName}, 路径={relativePath}"));
            return null;
        }

        // 读取 XML 文件中的所有王国信息
        var kingdoms = ExtractKingdomData(xmlPath);

        // An empty list, whether from an empty file or from a parse error, also yields null.
        if (kingdoms.Count > 0)
        {
            // 返回一个符合文化要求的随机王国信息
            KingdomMessage selectedKingdom = kingdoms.FindAll(k => k.Culture == culture && !RebellionsManager.KingdomNames.Contains(k.Name)).GetRandomElement();
            return selectedKingdom; // 返回选中的 KingdomMessage
        }
        return null;
    }

    /// <summary>
    /// 从指定的 XML 文件中读取王国数据
    /// </summary>
    private static List<KingdomMessage> ExtractKingdomData(string filePath)
    {
        var kingdoms = new List<KingdomMessage>();

        // Any failure while loading or walking the XML is shown as a message, and the kingdoms
        // parsed before the failure are still returned.
        try
        {
            var doc = new XmlDocument();
            doc.Load(filePath);

            // 获取根节点下的所有 Kingdom 节点
            XmlNodeList kingdomNodes = doc.DocumentElement.SelectNodes("//Kingdom");

            foreach (XmlNode kingdomNode in kingdomNodes)
            {
                // Missing attributes fall back to fixed placeholder texts instead of null, so
                // every message object gets non-null strings.
                string kingdomName = kingdomNode.Attributes["name"]?.Value ?? "未知王国";
                string kingdomInfo = kingdomNode.Attributes["info"]?.Value ?? "无描述信息";
                string kingdomCulture = kingdomNode.Attributes["culture"]?.Value ?? "Unknown";

                var clanMessages = new List<ClanMessage>();

                // 获取所有 ClanMessage 节点
                XmlNodeList clanNodes = kingdomNode.SelectNodes(".//ClanMessage");
                foreach (XmlNode clanNode in clanNodes)
                {
                    string clanName = clanNode.Attributes["name"]?.Value ?? "未知家族";
                    string clanInfo = clanNode.Attributes["info"]?.Value ?? "无描述信息";

                    var heroMessages = new List<HeroMessage>();

                    // 获取所有 Hero 节点
                    XmlNodeList heroNodes = clanNode.SelectNodes(".//Hero");
                    foreach (XmlNode heroNode in heroNodes)
                    {
                        string heroName = heroNode.Attributes["name"]?.Value ?? "未知人物";
                        string heroInfo = heroNode.Attributes["info"]?.Value ?? "无描述信息";
                        // A missing or unparseable value gives false. bool.TryParse ignores case,
                        // so "True" and "true" both mark a female hero, while "1" or "yes" do not.
                        bool isFemale = bool.TryParse(heroNode.Attributes["isFemale"]?.Value, out var female) && female;

                        heroMessages.Add(new HeroMessage(heroName, heroInfo, isFemale));
                    }

                    clanMessages.Add(new ClanMessage(clanName, clanInfo, heroMessages));
                }

                kingdoms.Add(new KingdomMessage(kingdomName, kingdomInfo, kingdomCulture, clanMessages));
            }
        }
        catch (Exception ex)
        {
            InformationManager.DisplayMessage(new InformationMessage($"读取王国 XML 文件出错: {ex.Message}"));
        }
        return kingdoms;
    }
}

/// <summary>
/// 王国信息类
/// </summary>
public class KingdomMessage
{
    /// <summary>
    /// These field ids, like those in ClanMessage and HeroMessage, must stay fixed for existing
    /// saves to load their values.
    /// </summary>
    [SaveableField(1)] public string Name;
    [SaveableField(2)] public string Info;
    [SaveableField(3)] public string Culture;
    [SaveableField(4)] public List<ClanMessage> ClanMessages;
    public KingdomMessage(string name, string info, string culture, List<ClanMessage> clanMessages)
    {
        Name = name;
        Info = info;
        Culture = culture;
        ClanMessages = clanMessages;
    }
}

/// <summary>
/// 族群信息类
/// </summary>
public class ClanMessage
{
    [SaveableField(1)] public string Name;
    [SaveableField(2)] public string Info;
    [SaveableField(3)] public List<HeroMessage> Heroes;
    public ClanMessage(string name, string info, List<HeroMessage> heroes)
    {
        Name = name;
        Info = info;
        Heroes = heroes;
    }
}

/// <summary>
/// 角色信息类
/// </summary>
public class HeroMessage
{
    [SaveableField(1)] public string Name;
    [SaveableField(2)] public string Info;
    [SaveableField(3)] public bool IsFemale;
    public HeroMessage(string name, string info, bool isFemale)
    {
        Name = name;
        Info = info;
        IsFemale = isFemale;
    }
}
