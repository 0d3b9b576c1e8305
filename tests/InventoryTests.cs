using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Items, selling, equipment and its generation, books, skills, the character sheet and level-up.
public class InventoryTests : PlayerTest
{
    /// <summary>Grants through the debug panel: KIND is item, book or skill.</summary>
    string Give(string kind, params string[] names)
    {
        Run("call Test item"); // the panel's input field exists once the script has asked for it
        return string.Concat(names.Select(name => Run("type PanelTest/2 " + name, "call Test " + kind)));
    }

    /// <summary>The path of the button in a list panel (Items0, Equips1, …) whose name shows NAME.</summary>
    string Slot(string list, string name)
    {
        Transform content = Player.Find(list + "/1/0").transform;
        for (int i = 0; i < content.childCount; i++)
        {
            if (content.GetChild(i).GetChild(1).GetComponent<Text>().text.Contains(">" + name + "<"))
            {
                return list + "/1/0/" + i;
            }
        }
        return null;
    }

    /// <summary>Equipment as a reward gives it: generated after the progress bar.</summary>
    void Reward(string name, string rarity)
    {
        Game.AddEquip(name, rarity);
        Run("wait 0.7");
    }

    CharacterData Me => Game.saveData.Character;

    [Fact]
    public void ItemsAreListedDescribedAndUsedByKind()
    {
        NewGame(seed: 3);
        Give("item", "米粥", "瘪瘪的钱包", "小还丹", "西游记", "三七", "菊花", "野猪牙");
        string listed = Run("call OpenPanel item");
        Assert.Contains("米粥", listed);
        Assert.DoesNotContain("西游记", listed);

        Assert.Contains("PanelDescription/3: 效果：恢复500内力", Run("click " + Slot("Items0", "米粥") + "/0"));
        double mp = Me.Mp;
        Assert.Contains("减少<color=white>米粥</color>*1", Run("click " + Slot("Items0", "米粥") + "/4"));
        Assert.Equal(mp + 500, Me.Mp);
        Assert.Null(Slot("Items0", "米粥"));

        int money = Me.Money;
        Assert.Contains("ProgressBar/1: 翻钱中，勿扰", Run("click " + Slot("Items0", "瘪瘪的钱包") + "/4"));
        Assert.Equal(money, Me.Money);
        Assert.Contains("金钱+", Run("wait 1.1"));
        Assert.True(Me.Money >= money + 20);

        Assert.Contains("只能在战斗中使用！", Run("click " + Slot("Items0", "小还丹") + "/4"));
        Run("call CreateItem 杂项");
        Assert.Contains("PanelLetter/1/1/0: 《西游记》", Run("click " + Slot("Items1", "西游记") + "/4"));
        Assert.Contains("炼药材料，不可使用！", Run("click " + Slot("Items1", "三七") + "/4"));
        Assert.Contains("只能在送礼中使用！", Run("click " + Slot("Items1", "菊花") + "/4"));
        Assert.Contains("不可使用！", Run("click " + Slot("Items1", "野猪牙") + "/4"));
        Assert.All(new[] { "小还丹", "三七", "菊花", "野猪牙" }, name => Assert.Equal(1, Game.saveData.Item.Single(i => i.Name == name).Num));
    }

    [Fact]
    public void FoodAddsStateLayersAndParcelsPayOutItems()
    {
        NewGame(seed: 3);
        Give("item", "吃剩下的包子", "鼓鼓的包裹");
        Run("call OpenPanel item");
        Run("click " + Slot("Items0", "吃剩下的包子") + "/4");
        Assert.Equal(5, Me.State.Single(s => s.Name == "伤食").Level);

        Assert.Contains("ProgressBar/1: 翻东西中", Run("click " + Slot("Items0", "鼓鼓的包裹") + "/4"));
        Assert.Contains("获得", Run("wait 1.1"));
        Assert.Contains(Game.saveData.Item, i => i.Num > 0);
        Assert.Contains("伤食:5层", Run("call OpenPanel character", "call CreateItem 状态"));
    }

    [Fact]
    public void SellingItemsPaysCountTimesPrice()
    {
        NewGame();
        Give("item", "米粥", "米粥", "米粥");
        Run("call OpenPanel item");
        Assert.Contains("PanelSell/1/1: 数量：0", Run("click " + Slot("Items0", "米粥") + "/3"));
        Assert.Contains("请选择数量！", Run("call ItemSellConfim"));

        int money = Me.Money;
        Assert.Contains("PanelSell/1/2: 总价：80", Run("set PanelSell/1/3/0 2", "call ItemSellChange"));
        Assert.Contains("金钱+80", Run("call ItemSellConfim"));
        Assert.Equal(money + 80, Me.Money);
        Assert.Equal(1, Game.saveData.Item.Single().Num);
        Assert.False(Player.Find("PanelSell").activeSelf);
    }

    [Fact]
    public void RewardEquipmentIsGeneratedWornComparedAndSold()
    {
        NewGame();
        Run("call LiBaoOpen", "type Libaoinput xinshou4096", "call LiBaoConfim");
        Assert.Contains("ProgressBar/1: 装备生成中", Run("click PanelReward/1/2/0"));
        string card = Run("wait 0.7");
        Assert.Contains("麻布头巾", card);
        Assert.Contains("史诗", card);
        Assert.True(Player.Find("ShowCard").activeSelf);

        Run("call OpenPanel equip");
        Assert.Null(Slot("Equips0", "麻布头巾"));
        Run("call CreateItem 头");
        string head = Slot("Equips1", "麻布头巾");
        Assert.Contains("PanelCompare/4: <size=80> 无</size>", Run("click " + head + "/0"));

        double hp = Me.Hplimit, defend = Me.Defend;
        Assert.Contains("卸下", Run("click " + head + "/3"));
        Assert.True(Me.Hplimit > hp && Me.Defend > defend);
        Assert.Contains("PanelCompare/4: <color=red>麻布头巾</color>", Run("click " + head + "/0"));
        Assert.Contains("头：<color=red>麻布头巾</color>", Run("call OpenPanel character", "call CreateItem 状态"));

        Run("call OpenPanel equip", "call CreateItem 头", "click " + head + "/3");
        Assert.Equal(hp, Me.Hplimit, 9);
        Assert.Equal(defend, Me.Defend, 9);

        int price = Game.saveData.Equip[0].Sellprice, money = Me.Money;
        Assert.Contains("PanelSell/2/1: 价格：" + price, Run("click " + head + "/2"));
        Run("call EquipSellConfim");
        Assert.Equal(money + price, Me.Money);
        Assert.Empty(Game.saveData.Equip);
    }

    [Fact]
    public void EquippingChecksSlotLevelAndLimits()
    {
        NewGame();
        Reward("麻布头巾", "white");
        Reward("皮帽", "white");
        Reward("玄铁剑", "white");
        Run("call OpenPanel equip", "call CreateItem 头");
        Run("click " + Slot("Equips1", "麻布头巾") + "/3");
        Assert.Contains("该栏位已有装备！", Run("click " + Slot("Equips1", "皮帽") + "/3"));
        Run("click " + Slot("Equips1", "麻布头巾") + "/3");
        Assert.Contains("等级不足，无法装备！", Run("click " + Slot("Equips1", "皮帽") + "/3"));

        Me.Level = 45; // 玄铁剑 asks for 刀剑 40; a new character rolls 10 to 30
        Run("call CreateItem 武器");
        Assert.Contains("不满足装备要求！", Run("click " + Slot("Equips0", "玄铁剑") + "/3"));
        Me.Dao = 40;
        Run("click " + Slot("Equips0", "玄铁剑") + "/3");
        Assert.Equal(new List<int> { 2 }, Me.Equip);
    }

    [Fact]
    public void SellAllSellsUnwornPiecesOfTheRarityUpToTheLevel()
    {
        NewGame();
        Reward("麻布鞋", "white");
        Reward("麻布头巾", "white");
        Reward("麻布衣", "red");
        Reward("皮帽", "white");
        Reward("钢刀", "white");
        Run("call OpenPanel equip", "call CreateItem 脚");
        Run("click " + Slot("Equips5", "麻布鞋") + "/3", "call CreateItem 身");
        Run("click " + Slot("Equips2", "麻布衣") + "/3");
        int price = Game.saveData.Equip[1].Sellprice + Game.saveData.Equip[3].Sellprice, money = Me.Money;

        Run("set equipsellrarity 0 white", "set equipselllevel 1 10", "call EquipSellAll");

        Assert.Equal(money + price, Me.Money);
        Assert.Equal(new[] { "麻布鞋", "麻布衣", "钢刀" }, Game.saveData.Equip.Select(e => e.Name));
        Assert.Equal(new List<int> { 0, 1 }, Me.Equip);
    }

    [Fact]
    public void GeneratedStatsFollowSlotAndRarity()
    {
        NewGame(seed: 5);
        var slots = new (string name, int[] inherent, int[] pool)[]
        {
            ("麻布头巾", new[] { 0, 3 }, new[] { 0, 3 }), ("麻布衣", new[] { 0, 1, 3 }, new[] { 0, 1, 3 }),
            ("麻布手套", new[] { 2, 3 }, new[] { 2, 3 }), ("麻布裤子", new[] { 1, 3 }, new[] { 1, 3 }),
            ("麻布鞋", new[] { 3, 4 }, new[] { 3, 4 }), ("铁剑", new[] { 2 }, new[] { 0, 1, 2, 3, 4 }),
        };
        var extras = new (string rarity, int min, int max, double multi)[]
        {
            ("white", 0, 0, 1.6), ("lime", 0, 1, 2), ("cyan", 0, 2, 2.5), ("purple", 1, 2, 3.1), ("red", 1, 3, 3.7), ("orange", 2, 3, 4.5),
        };
        foreach (var slot in slots)
        {
            foreach (var extra in extras)
            {
                Reward(slot.name, extra.rarity);
                Equip piece = Game.saveData.Equip.Last();
                Assert.Equal((slot.name, extra.rarity), (piece.Name, piece.Rarity));
                Assert.Equal(slot.inherent, piece.Inherent);
                Assert.InRange(piece.Addition.Count, extra.min, extra.max);
                Assert.Subset(new HashSet<int>(slot.pool), new HashSet<int>(piece.Addition));
                Assert.Equal((int)(piece.Score * 1.5 * ((float)extra.multi - 1f)), piece.Sellprice);
            }
        }
    }

    [Fact]
    public void BooksSpendPointsUpToTheTopLevelAndTeachTheirSkill()
    {
        NewGame();
        Give("book", "强身健体术");
        Assert.Contains("已拥有此秘籍！", Give("book", "强身健体术"));
        Run("call OpenPanel book");
        string book = Slot("Books0", "强身健体术");
        string shown = Run("click " + book + "/0");
        Assert.Contains("PanelBookDescription/3: 下一级效果：\n生命+20", shown);
        Assert.Contains("PanelBookDescription/4: 下一级消耗技能点数：1", shown);
        Assert.Contains("技能点不足！", Run("click " + book + "/3"));

        Me.Point = 5;
        double hp = Me.Hplimit;
        Assert.Contains("等级：3/3\n已满级", Run("click " + book + "/3", "click " + book + "/3", "click " + book + "/3"));
        Assert.Equal((1, hp + 100), (Me.Point, Me.Hplimit));
        Assert.Contains("秘籍已达到最高等级！", Run("click " + book + "/3"));

        Give("book", "凌波微步心法");
        Me.Point = 20;
        Run("call OpenPanel book");
        string learnt = Run(Enumerable.Repeat("click " + Slot("Books0", "凌波微步心法") + "/3", 5).ToArray());
        Assert.Contains("学会武功：<color=orange>凌波微步</color>", learnt);
        Assert.Equal(0, Me.Point);
    }

    [Fact]
    public void BooksEnforceTheirGoodLimit()
    {
        NewGame();
        Give("book", "易筋经");
        Me.Point = 3;
        Run("call OpenPanel book");
        Assert.Contains("PanelBookDescription/5: 学习条件：善恶20", Run("click Books0/1/0/0/0"));
        Assert.Contains("不满足学习条件！", Run("click Books0/1/0/0/3"));
        Me.Good = 20;
        Run("click Books0/1/0/0/3");
        Assert.Equal((1, 0), (Game.saveData.Book[0].Level, Me.Point));
    }

    [Fact]
    public void SkillsAreDescribedAndPutIntoBattleUseUpToTwenty()
    {
        NewGame();
        Give("skill", "九阴白骨爪", "吐纳术");
        Run("call OpenPanel skill");
        string skill = Slot("Skills0", "九阴白骨爪");
        Assert.Null(Slot("Skills0", "吐纳术"));
        string shown = Run("click " + skill + "/0");
        Assert.Contains("消耗80生命", shown);
        Assert.Contains("有30%的几率敌人获得2层中毒", shown);
        Assert.Contains("目标人数：1名敌人", shown);
        Assert.Contains("PanelSkillDescription/4: 到达下一级需要次数：0/", shown);

        Assert.Contains(skill + "/3/0: 卸下", Run("click " + skill + "/3"));
        Assert.Equal(new List<int> { 0 }, Me.Skill);
        Assert.Contains(skill + "/3/0: 装备", Run("click " + skill + "/3"));
        Assert.Empty(Me.Skill);

        Run("call CreateItem 内功");
        Assert.Contains("回复100生命", Run("click " + Slot("Skills4", "吐纳术") + "/0"));
        Me.Skill.AddRange(Enumerable.Repeat(0, 20));
        Assert.Contains("最多只能同时出战20个武功！", Run("click " + Slot("Skills4", "吐纳术") + "/3"));
        Assert.Equal(20, Me.Skill.Count);
    }

    [Fact]
    public void CharacterSheetShowsStatsAndLevelsUpWithExperience()
    {
        NewGame();
        string sheet = Run("call OpenPanel character");
        Assert.Contains("Characters0/1/0/0: 名字：甲", sheet);
        Assert.Contains("Characters0/1/0/2: 经验：0/560", sheet);
        Assert.Contains("经验不足！", Run("call CharacterUpgrade"));

        double hp = Me.Hplimit, attack = Me.Attack;
        string up = Run("call AddExp 600", "call CharacterUpgrade");
        Assert.Contains("等级提升，获得3个技能点，属性提升！", up);
        Assert.Contains("Characters0/1/0/1: 等级：1", up);
        Assert.Equal((1, 40, 3, hp + 50, attack + 5), (Me.Level, Me.Exp, Me.Point, Me.Hplimit, Me.Attack));
        Assert.Contains("当前栏位无装备", Run("call CreateItem 状态"));
    }

    [Fact]
    public void LevelUpCostFollowsExpNeedAndStopsAtSixty()
    {
        NewGame();
        Me.Level = 59;
        Me.Exp = Game.ExpNeed(59) + Game.ExpNeed(60);
        double speed = Me.Speed;
        Run("call OpenPanel character", "call CharacterUpgrade");
        Assert.Equal((60, Game.ExpNeed(60), speed + 1), (Me.Level, Me.Exp, Me.Speed));
        Assert.Contains("最高升到60级！", Run("call CharacterUpgrade"));
        Assert.Equal(60, Me.Level);
    }
}
