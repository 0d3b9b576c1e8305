/*
 * Covers item use and selling, reward equipment with its comparison, wearing and selling, bulk
 * selling, generated stats, books, skills, the character sheet and level-up. Items, books and
 * skills are granted through the debug panel with Give, and equipment through Game.AddEquip with
 * Reward. Slot finds a list row by the name it shows, so tests do not depend on fixed positions.
 * Me is the saved character, which every test reads or sets directly.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Items, selling, equipment and its generation, books, skills, the character sheet and level-up.
public class InventoryTests : PlayerTest
{
    // Grants through the debug panel (KIND item, book or skill).
    string Give(string kind, params string[] names)
    {
        // Each name is typed and then granted by its own Test command. The outputs are joined so
        // that a refusal from any one grant can be searched for.
        return string.Concat(names.Select(name => Run("type PanelTest/2 " + name, "call Test " + kind)));
    }

    // The path of the button in a list (Items0, Equips1, …) that shows NAME.
    string Slot(string list, string name)
    {
        // Each row's second child holds the Text with the name inside its colour tags, so ">name<"
        // matches that name exactly, not a longer one containing it.
        Transform content = Player.Find(list + "/1/0").transform;
        for (int i = 0; i < content.childCount; i++)
        {
            if (content.GetChild(i).GetChild(1).GetComponent<Text>().text.Contains(">" + name + "<"))
            {
                return list + "/1/0/" + i;
            }
        }
        // Null when no row shows the name; the first matching row wins otherwise.
        return null;
    }

    // Equipment as a reward button gives it.
    void Reward(string rarity, params string[] names)
    {
        foreach (string name in names)
        {
            Game.AddEquip(name, rarity);
            // Generating a piece runs a progress bar, and 0.7 s covers it before the next piece.
            Run("wait 0.7");
        }
    }

    CharacterData Me => Game.saveData.Character;

    [Fact]
    public void ItemsAreListedDescribedAndUsedByKind()
    {
        // Seed 3 fixes what the wallet and parcel give out.
        NewGame(seed: 3);
        Give("item", "吃剩下的包子", "瘪瘪的钱包", "鼓鼓的包裹", "小还丹", "西游记", "三七", "菊花", "野猪牙");
        string listed = Run("call OpenPanel item");
        Assert.Contains("小还丹", listed);
        // Books are kept out of the item list.
        Assert.DoesNotContain("西游记", listed);

        string food = Slot("Items0", "吃剩下的包子");
        Assert.Contains("PanelDescription/3: 效果：恢复500生命", Run("click " + food + "/0"));
        double hp = Me.Hp;
        Assert.Contains("减少<color=white>吃剩下的包子</color>*1", Run("click " + food + "/4"));
        // Eating restores 500 Hp and sets state 5 to level 5.
        Assert.Equal((hp + 500, 5), (Me.Hp, Me.State[5].Level));

        int money = Me.Money;
        Assert.Contains("ProgressBar/1: 翻钱中，勿扰", Run("click " + Slot("Items0", "瘪瘪的钱包") + "/4"));
        // Opening the wallet runs a progress bar, and the money arrives once it ends.
        Assert.Contains("金钱+", Run("wait 1.1"));
        Assert.True(Me.Money >= money + 20);
        Assert.Contains("ProgressBar/1: 翻东西中", Run("click " + Slot("Items0", "鼓鼓的包裹") + "/4"));
        Assert.Contains("获得", Run("wait 1.1"));

        Assert.Contains("只能在战斗中使用！", Run("click " + Slot("Items0", "小还丹") + "/4"));
        // Switches to the second item category, Items1, where the book and the materials are
        // listed.
        Run("call CreateItem 杂项");
        Assert.Contains("PanelLetter/1/1/0: 《西游记》", Run("click " + Slot("Items1", "西游记") + "/4"));
        Assert.Contains("炼药材料，不可使用！", Run("click " + Slot("Items1", "三七") + "/4"));
        Assert.Contains("只能在送礼中使用！", Run("click " + Slot("Items1", "菊花") + "/4"));
        Assert.Contains("不可使用！", Run("click " + Slot("Items1", "野猪牙") + "/4"));
        // None of the refused items is used up.
        Assert.All(new[] { "小还丹", "三七", "菊花", "野猪牙" }, name => Assert.Equal(1, Game.saveData.Item.Single(i => i.Name == name).Num));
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
        // Two of the three at 40 each make a total of 80, leaving one bowl.
        Assert.Contains("PanelSell/1/2: 总价：80", Run("set PanelSell/1/3/0 2", "call ItemSellChange"));
        Assert.Contains("金钱+80", Run("call ItemSellConfim"));
        Assert.Equal(money + 80, Me.Money);
        Assert.Equal(1, Game.saveData.Item.Single().Num);
    }

    [Fact]
    public void RewardEquipmentIsGeneratedWornComparedAndSold()
    {
        NewGame();
        Run("call LiBaoOpen", "type Libaoinput xinshou4096", "call LiBaoConfim");
        // The reward button starts equipment generation, and the card appears after 0.7 s.
        Assert.Contains("ProgressBar/1: 装备生成中", Run("click PanelReward/1/2/0"));
        string card = Run("wait 0.7");
        Assert.Contains("麻布头巾", card);
        Assert.Contains("史诗", card);

        // The new piece is a head piece, so it only shows after the head category is filled.
        Assert.DoesNotContain("麻布头巾", Run("call OpenPanel equip"));
        Run("call CreateItem 头");
        string head = Slot("Equips1", "麻布头巾");
        Assert.Contains("PanelCompare/4: <size=80> 无</size>", Run("click " + head + "/0"));

        double hp = Me.Hplimit, defend = Me.Defend;
        Assert.Contains("卸下", Run("click " + head + "/3"));
        // Wearing the piece raises Hplimit and Defend, and taking it off restores both to within 9
        // decimals.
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
        // Reward indices follow the grant order: 0 麻布头巾, 1 皮帽, 2 玄铁剑.
        Reward("white", "麻布头巾", "皮帽", "玄铁剑");
        Run("call OpenPanel equip", "call CreateItem 头");
        Run("click " + Slot("Equips1", "麻布头巾") + "/3");
        Assert.Contains("该栏位已有装备！", Run("click " + Slot("Equips1", "皮帽") + "/3"));
        Run("click " + Slot("Equips1", "麻布头巾") + "/3");
        // Once the head slot is empty, 皮帽 is refused for its level.
        Assert.Contains("等级不足，无法装备！", Run("click " + Slot("Equips1", "皮帽") + "/3"));

        Me.Level = 45; // 玄铁剑 asks for 刀剑 40; a new character rolls 10 to 30
        Run("call CreateItem 武器");
        Assert.Contains("限制：刀剑40 \n", Run("click " + Slot("Equips0", "玄铁剑") + "/0"));
        Assert.Contains("不满足装备要求！", Run("click " + Slot("Equips0", "玄铁剑") + "/3"));
        Me.Dao = 40;
        Run("click " + Slot("Equips0", "玄铁剑") + "/3");
        // Me.Equip holds indices into the equipment list, so 2 is 玄铁剑.
        Assert.Equal(new List<int> { 2 }, Me.Equip);
    }

    [Fact]
    public void SellAllSellsUnwornPiecesOfTheRarityUpToTheLevel()
    {
        NewGame();
        Reward("white", "麻布鞋", "麻布头巾");
        Reward("red", "麻布衣");
        Reward("white", "皮帽", "钢刀");
        Run("call OpenPanel equip", "call CreateItem 脚");
        Run("click " + Slot("Equips5", "麻布鞋") + "/3", "call CreateItem 身");
        Run("click " + Slot("Equips2", "麻布衣") + "/3");
        // The list now reads 0 麻布鞋 (worn), 1 麻布头巾, 2 麻布衣 (red, worn), 3 皮帽, 4 钢刀, so the expected
        // payment is for pieces 1 and 3.
        int price = Game.saveData.Equip[1].Sellprice + Game.saveData.Equip[3].Sellprice, money = Me.Money;

        Run("set equipsellrarity 0 white", "set equipselllevel 1 10", "call EquipSellAll");

        Assert.Equal(money + price, Me.Money);
        // Worn pieces and the red piece stay, and so does 钢刀, which is white and unworn but
        // outside the level filter.
        Assert.Equal(new[] { "麻布鞋", "麻布衣", "钢刀" }, Game.saveData.Equip.Select(e => e.Name));
        // After the sale the two worn pieces sit at indices 0 and 1, and Me.Equip is renumbered to
        // match.
        Assert.Equal(new List<int> { 0, 1 }, Me.Equip);
    }

    [Fact]
    public void GeneratedStatsFollowSlotAndRarity()
    {
        NewGame(seed: 5);
        string[] rarities = { "white", "lime", "cyan", "purple", "red", "orange" };
        int[] fewest = { 0, 0, 0, 1, 1, 2 }, most = { 0, 1, 2, 2, 3, 3 };
        float[] multi = { 1.6f, 2f, 2.5f, 3.1f, 3.7f, 4.5f };
        // Each template is a name, its inherent stat codes, and the digits its added stats may
        // take.
        foreach (string[] slot in new[] { "麻布头巾 03 03", "麻布衣 013 013", "麻布手套 23 23", "麻布裤子 13 13", "麻布鞋 34 34", "铁剑 2 01234" }.Select(t => t.Split(' ')))
        {
            for (int r = 0; r < 6; r++)
            {
                Reward(rarities[r], slot[0]);
                Equip piece = Game.saveData.Equip.Last();
                Assert.Equal((slot[0], rarities[r], slot[1]), (piece.Name, piece.Rarity, string.Concat(piece.Inherent)));
                Assert.InRange(piece.Addition.Count, fewest[r], most[r]);
                Assert.All(piece.Addition, stat => Assert.Contains(stat.ToString(), slot[2]));
                // For example, a white piece with Score 100 sells for (int)(100 × 1.5 × 0.6) = 90.
                Assert.Equal((int)(piece.Score * 1.5 * (multi[r] - 1f)), piece.Sellprice);
            }
        }
    }

    [Fact]
    public void BooksAreUpgradedWithSkillPointsAndTeachTheirSkill()
    {
        NewGame();
        Give("book", "凌波微步心法");
        Run("call OpenPanel book");
        string shown = Run("click Books0/1/0/0/0");
        Assert.Contains("PanelBookDescription/3: 下一级效果：\n速度+1\n闪避+1%", shown);
        // Level 1 of the book costs 2 points; with none held, the upgrade is refused.
        Assert.Contains("PanelBookDescription/4: 下一级消耗技能点数：2", shown);
        Assert.Contains("PanelBookDescription/6: 特殊：满级后可学会凌波微步", shown);
        Assert.Contains("技能点不足！", Run("click Books0/1/0/0/3"));

        Me.Point = 20;
        double speed = Me.Speed;
        string learnt = Run(Enumerable.Repeat("click Books0/1/0/0/3", 5).ToArray());
        Assert.Contains("学会武功：<color=orange>凌波微步</color>", learnt);
        Assert.Contains("Books0/1/0/0/2: 等级：5/5\n已满级", learnt);
        // Five upgrades spend all 20 points and add 9 speed; the fifth teaches the skill.
        Assert.Equal((0, speed + 9), (Me.Point, Me.Speed));
    }

    [Fact]
    public void BookLevelsCostTheirPointsUpToTheTopAndTheGoodLimit()
    {
        NewGame();
        // Granting the same book twice is refused.
        Assert.Contains("已拥有此秘籍！", Give("book", "强身健体术", "易筋经", "强身健体术"));
        Me.Point = 7;
        Run("call OpenPanel book");
        Assert.Contains("PanelBookDescription/5: 学习条件：善恶20", Run("click Books0/1/0/1/0"));
        Assert.Contains("不满足学习条件！", Run("click Books0/1/0/1/3"));

        double hp = Me.Hplimit;
        Run("click Books0/1/0/0/3", "click Books0/1/0/0/3", "click Books0/1/0/0/3");
        // Three levels of the first book cost 4 of the 7 points and add 100 Hplimit; a fourth is
        // refused as the top level.
        Assert.Equal((3, hp + 100), (Me.Point, Me.Hplimit));
        Assert.Contains("秘籍已达到最高等级！", Run("click Books0/1/0/0/3"));
        Me.Good = 20;
        Run("click Books0/1/0/1/3");
        // Good 20 meets the second book's condition, and its first level costs the remaining 3
        // points.
        Assert.Equal((1, 0), (Game.saveData.Book[1].Level, Me.Point));
    }

    [Fact]
    public void SkillsAreDescribedAndPutIntoBattleUseUpToTwenty()
    {
        NewGame();
        // A copy of Needuse is taken before the grant, so the check below shows granting leaves
        // the game data's array unchanged.
        int[] needs = Game.gameData.Skill.Find(s => s.Name == "九阴白骨爪").Needuse.ToArray();
        Give("skill", "九阴白骨爪", "吐纳术");
        Assert.Equal(needs, Game.gameData.Skill.Find(s => s.Name == "九阴白骨爪").Needuse);
        Run("call OpenPanel skill");
        string skill = Slot("Skills0", "九阴白骨爪");
        // An internal skill is not listed under Skills0; it is found under Skills4.
        Assert.Null(Slot("Skills0", "吐纳术"));
        string shown = Run("click " + skill + "/0");
        Assert.Contains("消耗80生命", shown);
        Assert.Contains("有30%的几率敌人获得2层中毒", shown);
        Assert.Contains("目标人数：1名敌人", shown);
        Assert.Contains("PanelSkillDescription/4: 到达下一级需要次数：0/", shown);

        Assert.Contains(skill + "/3/0: 卸下", Run("click " + skill + "/3"));
        // Me.Skill holds skill indices, and clicking again takes the skill back out.
        Assert.Equal(new List<int> { 0 }, Me.Skill);
        Run("click " + skill + "/3");
        Assert.Empty(Me.Skill);

        Run("call CreateItem 内功");
        Assert.Contains("回复100生命", Run("click " + Slot("Skills4", "吐纳术") + "/0"));
        // Twenty filler entries fill the battle list, so the next skill is refused and the count
        // stays 20.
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
        // 600 − 560 = 40 experience remains after level 1; the level-up gives 3 points, 50 Hplimit
        // and 5 attack.
        Assert.Equal((1, 40, 3, hp + 50, attack + 5), (Me.Level, Me.Exp, Me.Point, Me.Hplimit, Me.Attack));
        Assert.Contains("当前栏位无装备", Run("call CreateItem 状态"));
    }

    [Fact]
    public void LevelUpCostFollowsExpNeedAndStopsAtSixty()
    {
        NewGame();
        Me.Level = 59;
        // Raising level L costs ExpNeed(L): from 59, ExpNeed(59) is spent and ExpNeed(60) remains,
        // and level 60 is the cap, so no further level is gained.
        Me.Exp = Game.ExpNeed(59) + Game.ExpNeed(60);
        double speed = Me.Speed;
        Run("call OpenPanel character", "call CharacterUpgrade");
        Assert.Equal((60, Game.ExpNeed(60), speed + 1), (Me.Level, Me.Exp, Me.Speed));
        Assert.Contains("最高升到60级！", Run("call CharacterUpgrade"));
        Assert.Equal(60, Me.Level);
    }
}
