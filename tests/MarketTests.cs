/*
 * Plays the market, bounties, news, rest and incense, checking both the returned screen text and
 * the save. NewDay prepares the trading tests: a seeded new game, one refresh so goods and
 * bounties exist, then a money balance set outright. Tests also write save fields directly to set
 * up edge cases, then reopen the market so its panels are rebuilt from them. Fight waits through
 * real battle frames and attacks on each player turn, and the bounty test repeats it until the
 * bounty's target count is reached.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using Xunit;

// The day's refresh, the market, bounties, news, rest and incense, played as a new user does.
public class MarketTests : PlayerTest
{
    SaveData Save => Game.saveData;

    /// <summary>
    /// The purchase slider's maximum is the most the player may choose to buy.
    /// </summary>
    float MaxToBuy => Player.Find("PanelMarket/9/1/0").GetComponent<Slider>().maxValue;

    /// <summary>A new game on its first refreshed day, with money to trade.</summary>
    void NewDay(int money, int seed = 1)
    {
        NewGame(seed: seed);
        Run("call NewDay");
        // Money is set last so the balance is exactly this value, whatever the new game and the
        // refresh leave behind.
        Save.Character.Money = money;
    }

    [Fact]
    public void NewDayRefreshesMarketBountiesAndNews()
    {
        NewGame();
        Assert.Empty(Save.MarketGoods);

        Assert.Contains("PanelEvery/0: <size=100>第1天</size>\n市场货物已更新", Run("call NewDay"));
        Assert.Equal(5, Save.MarketGoods.Count);
        // The number of bounties depends on the seeded rolls, so only its range is checked.
        Assert.InRange(Save.Xuanshang.Count, 2, 4);
        Assert.Equal(10, Save.Newsnum);

        // Each accepted bounty left unfinished costs 5 fame when the day is refreshed.
        Save.Xuanshang[0].State = "进行中";
        Run("call NewDay");
        // One bounty left in progress at refresh takes fame from 0 to -5.
        Assert.Equal(-5, Save.Character.Fame);
    }

    [Fact]
    public void MovingAddsAnHourAndTheDayRollsPast23()
    {
        NewGame();
        Run("call BackScene");
        Assert.Equal((1, 9), (Save.Day, Save.Time));

        Save.Time = 23;
        Run("click SceneContent/木屋/1/0");
        // A move made at hour 23 wraps to hour 0 of the next day.
        Assert.Equal((2, 0), (Save.Day, Save.Time));
    }

    [Fact]
    public void BuyingIntoTheDepotAndSellingAtTodaysPrice()
    {
        NewDay(20000);
        LimitNum good = Save.MarketGoods[0];
        string rows = Run("call OpenMarket");
        Assert.Contains("Market0/1: 名字：" + good.Name, rows);
        Assert.Contains("Market0/2: 价格：" + good.Num, rows);
        // The change column is a signed percentage with two decimals that depends on the seed, so
        // only its format is checked.
        Assert.Matches(@"Market0/3: [+-]<color=\w+>\d+\.\d\d</color>%", rows);

        Run("click MarketGoods/0/0/Market0");
        // The cap is the lesser of what the money buys, using integer division, and the depot's
        // free room of 150; for example, a price of 300 gives min(66, 150) = 66.
        Assert.Equal(System.Math.Min(20000 / good.Num, 150), MaxToBuy);
        Run("set PanelMarket/9/1/0 2");
        Assert.Contains("购买成功，花费" + 2 * good.Num + "金钱", Run("call MarketPurchase"));
        Assert.Equal(20000 - 2 * good.Num, Save.Character.Money);
        Assert.Contains("DepotGoods/0/0/Depot" + good.Name + "/3: 数量：2", Run("call OpenMarket"));

        // Raising today's price by 5 after buying makes each unit sold earn 5 over the depot
        // price.
        good.Num += 5;
        Run("call OpenMarket", "click DepotGoods/0/0/0", "set PanelMarket/10/1/0 1");
        Assert.Contains("盈利：5", Run("call MarketShow"));
        Run("call MarketSell");
        // With a buying price p the balance was 20000 - 2p, and selling one unit at p + 5 gives
        // 20000 - p + 5; in terms of the new price that is 20000 - (p + 5) + 10.
        Assert.Equal(20000 - good.Num + 10, Save.Character.Money);
        Assert.Equal(1, Save.DepotGoods[0].Num);
    }

    [Fact]
    public void DepotPriceIsAveragedAndKindsAndRoomAreLimited()
    {
        NewDay(10000000);
        Save.MarketGoods[0].Num = 80;
        // Seeds 10 units held at 50 under the first good's name, so the purchase merges into that
        // row.
        Save.DepotGoods.Add(new DepotGoods(Save.MarketGoods[0].Name, 50, 10));
        Run("call OpenMarket", "click MarketGoods/0/0/Market0", "set PanelMarket/9/1/0 5", "call MarketPurchase");
        // The depot price is the weighted mean: (10 × 50 + 5 × 80) / 15 = 60 over 15 units.
        Assert.Equal((60, 15), (Save.DepotGoods[0].Price, Save.DepotGoods[0].Num));

        Run("click MarketGoods/0/0/Market1");
        // Room is 150 minus the 15 held, so another good can buy at most 135.
        Assert.Equal(150 - 15, MaxToBuy);
        Assert.Contains("请选择购买数量！", Run("call MarketPurchase"));

        for (int i = 0; i < 4; i++)
        {
            Save.DepotGoods.Add(new DepotGoods("货" + i, 1, 1));
        }
        // Four more kinds make five, and a sixth kind is refused even though room is left.
        Assert.Contains("仓库只能同时存储最多五种商品！", Run("set PanelMarket/9/1/0 1", "call MarketPurchase"));
        Assert.Equal(5, Save.DepotGoods.Count);

        // Held units total 15 + 4 × 1 = 19, so a capacity of 19 leaves no room and the slider's
        // maximum drops to 0.
        Save.Depotnum = 19;
        Run("click MarketGoods/0/0/Market1");
        Assert.Equal(0, MaxToBuy);
        Assert.Contains("无法购买！", Run("call MarketPurchase"));
    }

    [Fact]
    public void SellingNeedsDemandAndExpandingCostsTenThousandAUnit()
    {
        NewDay(15000);
        // Picks a catalogue good that is not on today's market, so it has no buyers.
        string unwanted = Game.gameData.Goods.Find(g => !Save.MarketGoods.Exists(m => m.Name == g.Name)).Name;
        Save.DepotGoods.Add(new DepotGoods(unwanted, 1, 1));
        Run("call OpenMarket");
        Assert.Contains("没有此商品的需求！", Run("click DepotGoods/0/0/0"));
        Assert.False(Player.Find("PanelMarket/10").activeSelf);
        Assert.Contains("请选择出售数量！", Run("call MarketSell"));

        Assert.Contains("请选择扩容数量！", Run("call MarketAdd"));
        // Each unit of room costs 10000: 2 units need 20000 against 15000 and are refused, and 1
        // unit leaves 5000 and raises the capacity from 150 to 151.
        Assert.Contains("这位少侠，你的金钱不足！", Run("set PanelMarket/8/1/0 2", "call MarketAdd"));
        Assert.Contains("扩容成功，仓库容量+1", Run("set PanelMarket/8/1/0 1", "call MarketAdd"));
        Assert.Equal((151, 5000), (Save.Depotnum, Save.Character.Money));
        Save.Depotnum = 9999;
        Assert.Contains("仓库已达最大容量，无法扩容！", Run("call MarketAdd"));
    }

    [Fact]
    public void MarketNewsTellsOfSpikesAndSlumps()
    {
        NewGame();
        Assert.Contains("今天市场平稳。", Run("call OpenMarket", "call MarketDetail"));

        // Replacing the goods makes MarketDetail judge these prices: 米 at 40 gets a rising line,
        // 纸张 at 24 a glut line, and 茶叶 at 79 none.
        Save.MarketGoods = new List<LimitNum> { new LimitNum("米", 40), new LimitNum("纸张", 24), new LimitNum("茶叶", 79) };
        string news = Run("call MarketDetail");
        Assert.Contains("<color=orange>米</color>价水涨船高", news);
        Assert.Contains("大量<color=red>纸张</color>涌入市场", news);
        Assert.DoesNotContain("茶叶", news);
    }

    /// <summary>Fights the NPC chosen with 互动 until the battle ends, attacking on each of the player's turns.</summary>
    void Fight()
    {
        Run("call BattleAction");
        // At most 600 waits of 0.1 s, about 60 s, so a stuck battle ends the loop instead of
        // hanging.
        for (int frame = 0; frame < 600 && !Player.Find("BattleEnd").activeSelf; frame++)
        {
            if (Run("wait 0.1").Contains("甲</color>开始行动"))
            {
                // On the turn marker the test waits 0.6 s, then attacks the first listed target.
                Run("wait 0.6", "call PlayerAction attack", "click BattleTarget/2/0");
            }
        }
        Assert.Contains("胜利", Run("call BattleQuit", "show BattleEnd"));
    }

    [Fact]
    public void BountyIsPaidOnceItsEnemyIsBeatenOften()
    {
        NewDay(0);
        int row = Save.Xuanshang.FindIndex(m => m.Name == "木头人");
        Mission bounty = Save.Xuanshang[row];
        // The row index comes from the board's order, so it also builds the panel path.
        string path = "PanelXuanShang/2/0/0/" + row;
        Assert.Contains(path + "/1: 目标数：0/" + bounty.Kind, Run("call XuanShangShow"));
        Run("click " + path + "/3");
        // Accepting with button 3 and turning in at once with button 4 fails, since no target has
        // been beaten yet.
        Assert.Contains("未达到目标！", Run("click " + path + "/4"));

        Save.Character.Attack += 300;
        Run("call BackScene", "click SceneContent/木头人/1/1");
        // Kind holds the target count as text, and each won fight advances Step, with ten fights
        // as the limit before the assertion fails.
        for (int fights = 0; bounty.Step < int.Parse(bounty.Kind); fights++)
        {
            Assert.True(fights < 10, "each win over 木头人 counts toward the bounty");
            Fight();
        }
        int money = Save.Character.Money, fame = Save.Character.Fame, exp = Save.Character.Exp;
        Assert.Contains(path + "/1: 目标数：已完成悬赏", Run("click " + path + "/4"));
        // Reward entries 0, 1 and 2 are paid as money, fame and experience.
        Assert.Equal(money + bounty.Reward[0].Num, Save.Character.Money);
        Assert.Equal(fame + bounty.Reward[1].Num, Save.Character.Fame);
        Assert.Equal(exp + bounty.Reward[2].Num, Save.Character.Exp);
        Assert.Equal("已完成", bounty.State);
    }

    [Fact]
    public void NewsGivesAnNpcAnItemToRob()
    {
        NewGame();
        Assert.Contains("现在没有什么传闻……", Run("call NewsNew"));

        Run("call NewDay");
        string said = Run("call NewsNew");
        Npc npc = Save.Npc.Find(n => said.Contains("听说" + n.Name + "获得了"));
        // The rumour names the NPC's last item and its count.
        BattleItem item = npc.Item[npc.Item.Count - 1];
        Assert.Contains("获得了" + item.Num + "个<color=", said);
        Assert.Contains(">" + item.Name + "</color>", said);
        // A refresh sets ten news items, and reading one leaves nine.
        Assert.Equal(9, Save.Newsnum);
    }

    [Fact]
    public void RestTakesAThousandRestoresAndPassesTwelveHours()
    {
        NewGame();
        Save.Character.Hp = 10;
        Save.Character.Mp = 20;
        Run("call RestCheck");
        // Resting takes the whole starting 1000 and restores 30% of each limit on top of the
        // current value.
        Assert.Equal(0, Save.Character.Money);
        Assert.Equal(10 + Save.Character.Hplimit * 0.3f, Save.Character.Hp, 3);
        Assert.Equal(20 + Save.Character.Mplimit * 0.3f, Save.Character.Mp, 3);
        // Twelve hours pass, from 8 to 20 on day 1.
        Assert.Equal((1, 20), (Save.Day, Save.Time));

        Assert.Contains("金钱不足，无法休息！", Run("call RestCheck"));
        // With no money left the rest is refused and no time passes.
        Assert.Equal((1, 20), (Save.Day, Save.Time));
    }

    [Fact]
    public void IncenseTakesFiveThousandAndWashesAwayOneEvil()
    {
        NewGame();
        Save.Character.Money = 4999;
        // 4999 is one short of the 5000 fee, and nothing is taken.
        Assert.Contains("金钱不足，无法洗去你的罪孽呢~", Run("call ShaoXiangCheck"));
        Assert.Equal(4999, Save.Character.Money);

        Save.Character.Money = 10000;
        Assert.Contains("但钱还是要招收的", Run("call ShaoXiangCheck"));
        // At good 0 the fee is still taken and good stays 0.
        Assert.Equal((5000, 0), (Save.Character.Money, Save.Character.Good));

        Save.Character.Good = -3;
        Run("call ShaoXiangCheck");
        // At -3 one payment raises good by one, to -2.
        Assert.Equal((0, -2), (Save.Character.Money, Save.Character.Good));
    }
}
