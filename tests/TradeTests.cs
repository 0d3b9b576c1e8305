/*
 * Each test plays a new game to the village, opens an NPC's action through Interact, then checks
 * the results in the save data or in the flowchart's messages. Seed and Steal replay
 * UnityEngine.Random to find a seed whose next rolls fall where a test needs them, then reset to
 * that seed so the game draws the same values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

// Trading, gifts, stealing, book stealing, learning for money and fame exchange, each started as
// a new user does: the NPC chosen with its 互动 button, the story's part played with var and call.
public class TradeTests : PlayerTest
{
    /// <summary>
    /// The item grid of the shared trade, gift and steal panel. A cell index, then a child index,
    /// is added to this path.
    /// </summary>
    const string Grid = "PanelUis/3/1/0/";

    /// <summary>From 木屋 up to 新手村, where the shops and most people are.</summary>
    string Village()
    {
        NewGame();
        return Run("call BackScene");
    }

    /// <summary>
    /// Clicks the NPC's interact button in the scene, then sends the chosen action.
    /// </summary>
    string Interact(string npc, string action) => Run("click SceneContent/" + npc + "/1/1", "call InterectAction " + action);

    Npc Person(string name) => Game.saveData.Npc.Single(n => n.Name == name);

    /// <summary>The messages sent to the story's flowchart.</summary>
    List<string> Told => Game.MainFlowChart.Messages;

    /// <summary>The steal's rolls: the price formula's jitter, then the roll against the chance.</summary>
    static bool Steal(Func<float, float, float> d, Func<float, bool> ok)
    {
        // This draw is thrown away to match the jitter the game draws first. Without it, ok would
        // test the jitter and not the roll against the chance.
        d(-0.03f, 0.09f);
        return ok(d(0f, 1f));
    }

    /// <summary>Fixes Random at the first seed whose rolls satisfy ok, so the next rolls are those.</summary>
    static void Seed(Func<Func<float, float, float>, bool> ok)
    {
        // The loop has no upper bound, so a predicate no seed can satisfy makes the test hang.
        for (int s = 0; ; s++)
        {
            UnityEngine.Random.InitState(s);
            if (ok(UnityEngine.Random.Range))
            {
                // Checking the seed used up its rolls. Setting the same seed again brings them
                // back for the game.
                UnityEngine.Random.InitState(s);
                return;
            }
        }
    }

    [Fact]
    public void BuyingAtAMerchant()
    {
        Village();
        string shop = Interact("赤脚医生", "trade");
        Assert.Contains("PanelUis/1: 交易栏", shop);
        Assert.Contains(Grid + "4/1: <color=white>山药</color>", shop);

        // Box/1/0 shows the unit price of the chosen cell, and Box/1/1 opens the quantity slider
        // at 0. At 50 each, 3 cost 150, so 1000 becomes 850.
        Assert.Contains("购买价格：50", Run("click " + Grid + "0", "click Box/1/0"));
        Assert.Contains("tradenum: 数量：0", Run("click " + Grid + "0", "click Box/1/1"));
        string change = Run("set tradeslider 3", "call TradeChange");
        Assert.Contains("tradenum: 数量：3", change);
        Assert.Contains("tradeprice: 总价：150", change);

        string bought = Run("call TradeConfim");
        Assert.Contains("金钱-150", bought);
        Assert.Contains("获得<color=white>小还丹</color>*3", bought);
        Assert.Equal(850, Game.saveData.Character.Money);
        Assert.Equal(3, Held("小还丹"));
    }

    [Fact]
    public void TradeNeedsAMerchantFeelingAboveMinus40AQuantityAndTheMoney()
    {
        Village();
        Assert.Contains("不是商人，无法交易！", Interact("李小渔", "trade"));
        Assert.False(Player.Find("PanelUis").activeSelf);

        // var 1 names the NPC, var 0 gives the amount, and FlowFeeling applies it. A change of -41
        // refuses trade, and +1 back reopens it.
        Run("var 1 赤脚医生", "var 0 -41", "call FlowFeeling");
        Assert.Contains("好感度过低，不能交易！", Interact("赤脚医生", "trade"));
        Assert.False(Player.Find("PanelUis").activeSelf);
        Run("var 0 1", "call FlowFeeling");
        Assert.Contains("交易栏", Interact("赤脚医生", "trade"));

        Run("click " + Grid + "0", "click Box/1/1");
        Assert.Contains("请选择数量！", Run("call TradeConfim"));
        // At 50 each, 21 cost 1050, which is more than the 1000 held, so nothing changes. 20 cost
        // exactly 1000 and leave 0.
        Assert.Contains("少侠，你的金钱不足哦", Run("set tradeslider 21", "call TradeConfim"));
        Assert.Equal(1000, Game.saveData.Character.Money);
        Run("set tradeslider 20", "call TradeConfim");
        Assert.Equal(0, Game.saveData.Character.Money);
        Assert.Equal(20, Held("小还丹"));
    }

    [Fact]
    public void GivingAGift()
    {
        Village();
        Run("var 1 古董", "var 0 2", "call FlowItem");
        string list = Interact("兰花", "gift");
        Assert.Contains("PanelUis/1: 送礼栏", list);
        // The cell's child 2 shows the count, here the 2 just added.
        Assert.Contains(Grid + "0/2: 2", list);

        string given = Run("click " + Grid + "0", "click Box/1/1");
        Assert.Contains("<color=white>兰花</color>好感度+10", given);
        Assert.Contains("减少<color=purple>古董</color>*1", given);
        Assert.Equal(10, Person("兰花").Feeling);
        Assert.Equal(1, Held("古董"));
    }

    /// <summary>
    /// Adds one of the gift, gives it from grid cell 0 and checks the feeling moved by the expected
    /// amount and the gift is used up.
    /// </summary>
    void Give(string npc, string gift, int feeling)
    {
        int before = Person(npc).Feeling;
        Run("var 1 " + gift, "var 0 1", "call FlowItem");
        Interact(npc, "gift");
        Run("click " + Grid + "0", "click Box/1/1");
        Assert.Equal(before + feeling, Person(npc).Feeling);
        Assert.Equal(0, Held(gift));
    }

    [Fact]
    public void GiftFeelingTable()
    {
        NewGame();
        // This gift is given in 木屋 before the move to the village, where the rest are given.
        Give("李游乐", "黄书", 10);
        Run("call BackScene");
        Give("李母", "黄书", 3);
        Give("兰花", "菊花", -10);
        Give("李母", "菊花", 3);
        Give("刘大妈", "香囊", 5);

        // 香囊 to 兰花 at step 1 of her quest also tells the story the sachet is delivered.
        Run("var 1 我真的很喜欢你……", "call FlowAccept", "var 0 1", "call FlowUpdate", "var 1 香囊", "call FlowItem");
        Interact("兰花", "gift");
        Run("click " + Grid + "0", "click Box/1/1");
        Assert.Equal("61香囊集齐", Told.Last());
    }

    [Fact]
    public void StealingFromAnNpc()
    {
        Village();
        Assert.Contains(Grid + "0/1: <color=white>鲅鱼</color>", Interact("李小渔", "steal"));

        // A roll under 0.5 succeeds at any chance the formula gives here. It takes one of the
        // NPC's two items.
        Seed(d => Steal(d, r => r < 0.5f));
        string got = Run("click " + Grid + "0", "click Box/1/1");
        Assert.Contains("你变得更邪气逼人了……", got);
        Assert.Contains("暗取成功！", got);
        Assert.Equal(1, Held("鲅鱼"));
        Assert.Equal(1, Person("李小渔").Item.Single().Num);

        int feeling = Person("李小渔").Feeling;
        // A roll above 0.9 is above the 0.8 cap, so the steal fails and the feeling drops by 5.
        Seed(d => Steal(d, r => r > 0.9f));
        Assert.Contains("暗取失败！好感度-5", Run("click " + Grid + "0", "click Box/1/1"));
        Assert.Equal(feeling - 5, Person("李小渔").Feeling);
        Assert.Equal(1, Held("鲅鱼"));

        Seed(d => Steal(d, r => r < 0.5f));
        Run("click " + Grid + "0", "click Box/1/1");
        Assert.Empty(Person("李小渔").Item);
        Assert.Equal(2, Held("鲅鱼"));
        // After the two successful steals, Good stands at -3.
        Assert.Equal(-3, Game.saveData.Character.Good);
    }

    [Fact]
    public void StealChanceIsClampedBetweenOnePercentAndEightyPercent()
    {
        Village();
        // 鲅鱼 (30): a low jitter lifts the formula above 0.8, yet a roll of 0.8 or more still fails.
        Interact("李小渔", "steal");
        // For a price of 30, 30/5000*0.335 is about 0.002. A jitter near -0.03 puts the formula
        // near 0.828, so a roll between 0.8 and that value would succeed without the cap.
        Seed(d => { float u = 0.8f - 30 / 5000f * 0.335f - d(-0.03f, 0.09f); float r = d(0f, 1f); return r >= 0.8f && r < u; });
        Assert.Contains("暗取失败！", Run("click " + Grid + "0", "click Box/1/1"));

        // 作弊神器 (99999) from someone else: the formula goes far below 0, the chance stays 0.01.
        Person("老村长").Item.Add(new BattleItem("作弊神器", 1));
        Interact("老村长", "steal");
        Seed(d => Steal(d, r => r < 0.01f));
        Assert.Contains("暗取成功！", Run("click " + Grid + "1", "click Box/1/1"));
        Assert.Equal(1, Held("作弊神器"));
    }

    [Fact]
    public void StealingBooksFromTheShelf()
    {
        NewGame();
        // The rolls cover three bands: under 0.2 the player is caught, between 0.2 and 0.75 is an
        // ordinary theft, and from 0.85 to 0.92 gives this book.
        Seed(d => d(0f, 1f) < 0.2f);
        Run("call FlowSteal");
        Assert.Equal("顺书被抓", Told.Last());
        Seed(d => d(0f, 1f) is > 0.2f and < 0.75f);
        Run("call FlowSteal");
        Assert.Equal("顺书日常", Told.Last());
        Seed(d => d(0f, 1f) is > 0.85f and <= 0.92f);
        Run("call FlowSteal");
        Assert.Equal("顺书金瓶梅", Told.Last());
        Assert.Equal(new[] { "金瓶梅" }, Game.saveData.StealBooks);
        Assert.Equal(-3, Game.saveData.Character.Good);

        // A book already taken rolls again, at the cost of another point of good.
        Seed(d => d(0f, 1f) is > 0.85f and <= 0.92f && d(0f, 1f) < 0.2f);
        int told = Told.Count;
        Run("call FlowSteal");
        // Only this call's messages are compared, which shows the repeated book sends nothing of
        // its own.
        Assert.Equal(new[] { "顺书被抓" }, Told.Skip(told));
        Assert.Equal(-5, Game.saveData.Character.Good);

        // With these three marked as taken, a roll above 0.75 leads to the hidden outcome.
        Game.saveData.StealBooks.AddRange(new[] { "易筋经", "拈花指", "西厢记" });
        Seed(d => d(0f, 1f) > 0.75f);
        Run("call FlowSteal");
        Assert.Equal("顺书隐藏", Told.Last());
    }

    [Fact]
    public void LearningMartialArtsForMoney()
    {
        NewGame();
        // This costs 500, so 1000 becomes 500. The next skill is refused at 500, and the money
        // stays as it was.
        string learnt = Run("var 1 花拳绣腿", "call FlowLearn");
        Assert.Contains("金钱-500", learnt);
        Assert.Contains("学会武功：", learnt);
        Assert.Contains(Game.saveData.Skill, s => s.Name == "花拳绣腿");

        Assert.Contains("金钱不足，无法学习！", Run("var 1 铁砂掌", "call FlowLearn"));
        Assert.DoesNotContain(Game.saveData.Skill, s => s.Name == "铁砂掌");
        Assert.Equal(500, Game.saveData.Character.Money);
    }

    [Fact]
    public void ExchangingFameForBooksAndSkills()
    {
        NewGame();
        Assert.Contains("声望不足！", Run("call DuiHuanBook 强身健体术"));
        // The 50 fame added pays for exactly one book and one skill, since fame ends at 0 and the
        // third exchange is refused.
        Run("var 0 50", "call FlowFame");

        Assert.Contains("获得秘籍：", Run("call DuiHuanBook 强身健体术"));
        Assert.Contains("学会武功：", Run("call DuiHuanSkill 夏侯箭术"));
        Assert.Equal(0, Game.saveData.Character.Fame);
        Assert.Contains("声望不足！", Run("call DuiHuanSkill 摩诃指"));
        Assert.Contains(Game.saveData.Book, b => b.Name == "强身健体术");
        Assert.Contains(Game.saveData.Skill, s => s.Name == "夏侯箭术");
        Assert.DoesNotContain(Game.saveData.Skill, s => s.Name == "摩诃指");
    }
}
