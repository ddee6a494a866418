using TaleWorlds.Localization;

namespace RebellionCreateKingdom.Texts;

/// <summary>
/// Plain text objects without localisation ids, so the Chinese text is shown as is in every
/// language.
/// </summary>
public static class RebellionText
{
	/// <summary>
	/// 模组ID
	/// </summary>
	public static readonly string ModId = "RebellionCreateKingdom";

	/// <summary>
	/// 模组名称
	/// </summary>
	public static readonly TextObject ModName = new("叛军建国 1.0.4");

	/// <summary>
	/// 叛军名称
	/// </summary>
	public static readonly TextObject ClanName = new("{SETTLEMENT}的叛军-{owner}");

	#region 设置相关文本

	/// <summary>
	/// 默认设置
	/// </summary>
	public static readonly TextObject DefaultSetting = new("默认设置");

	/// <summary>
	/// 检查设置相关文本
	/// </summary>
	public static readonly TextObject CheckDefaultSetting = new("取消勾选后恢复到默认设置");

	/// <summary>
	/// 叛军概率
	/// </summary>
	public static readonly TextObject RebellionRate = new("叛军概率");

	/// <summary>
	/// 玩家阵营出现叛军概率
	/// </summary>    
	public static readonly TextObject PlayerRebellionRate = new("玩家阵营出现叛军概率（%）");

	/// <summary>
	/// 友方阵营出现叛军概率
	/// </summary>    
	public static readonly TextObject FriendlyRebellionRate = new("友方阵营出现叛军概率（%）");

	/// <summary>
	/// 敌方阵营出现叛军概率
	/// </summary>    
	public static readonly TextObject EnemyRebellionRate = new("敌方阵营出现叛军概率（%）");

	/// <summary>
	/// 王国
	/// </summary>    
	public static readonly TextObject KingdomName = new("王国");

	/// <summary>
	/// 叛军属性
	/// </summary>    
	public static readonly TextObject RebellionProperty = new("叛军属性");

	/// <summary>
	/// 叛军家等
	/// </summary>    
	public static readonly TextObject RebellionClanLevel = new("叛军家族等级");

	/// <summary>
	/// 叛军最大数量
	/// </summary>
	public static readonly TextObject RebellionMaxCount = new TextObject("叛军最大数量");

	/// <summary>
	/// 叛军王国成立时额外家族数量
	/// </summary>
	public static readonly TextObject RebellionKingdomClanCount = new TextObject("叛军建国后生成的额外家族数量");

	/// <summary>
	/// 叛军王国成立时额外家族人数
	/// </summary>
	public static readonly TextObject RebellionKingdomHeroCount = new TextObject("叛军建国后每个额外家族的英雄数量");

	/// <summary>
	/// 叛军王国成立时额外英雄技能
	/// </summary>
	public static readonly TextObject RebellionKingdomHeroSkill = new TextObject("叛军建国后每个额外英雄的技能");

	/// <summary>
	/// 输入王国名称
	/// </summary>
	public static readonly TextObject InputKingdomName = new TextObject("输入王国名称");

	/// <summary>
	/// 自定义王国名称
	/// </summary>
	public static readonly TextObject CustomerKingdomName = new TextObject("自定义王国名称");

	#endregion
}
