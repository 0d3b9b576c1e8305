/*
 * Plays the herb card game, fishing, daily sign-in, treasure hunts and card packs through the
 * scripted player. Begin reseeds Unity's random generator after the new game, so the results
 * depend only on each test's own calls. Timed steps are moved forward with wait commands, and
 * outcomes are read from panel text, child counts, Held item counts and the save. ClickAllPairs
 * depends on each card being named after its pair number, and Give repeats the debug item grant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MiniGameTests : PlayerTest
{
    /// <summary>A new game with the rolls fixed again afterwards, so only the job's own rolls count.</summary>
    void Begin()
    {
        NewGame();
        // The new game uses rolls of its own, so reseeding after it fixes the sequence the
        // mini-game sees.
        UnityEngine.Random.InitState(1);
    }

    /// <summary>Gives items one at a time through the test panel.</summary>
    void Give(string item, int count)
    {
        // The test panel's field appears once the script first reads it.
        Run("type PanelTest/2", "call Test item", "type PanelTest/2 " + item);
        // Each call adds one item, so count calls give count items.
        for (int i = 0; i < count; i++)
        {
            Run("call Test item");
        }
    }


    GameObject Child(string path, int index) => Player.Find(path).transform.GetChild(index).gameObject;

    // Clicks every card of each pair in turn; returns what the player printed.
    string ClickAllPairs()
    {
        Transform board = Player.Find("HerbCard/1").transform;
        // Names are read first; they are the pair numbers "0" to "5" spread over the twelve cards.
        List<string> names = Enumerable.Range(0, board.childCount).Select(i => board.GetChild(i).gameObject.name).ToList();
        string printed = string.Empty;
        // Both cards of pair 0 are clicked, then both of pair 1 and so on, so every second click
        // completes a match.
        for (int pair = 0; pair < 6; pair++)
        {
            for (int i = 0; i < names.Count; i++)
            {
                if (names[i] == pair.ToString())
                {
                    printed += Run("click HerbCard/1/" + i);
                }
            }
        }
        return printed;
    }

    [Fact]
    public void HerbCardsAllPairsInTimeGiveAHerb()
    {
        Begin();
        Run("call HerbOpenCard");
        // Difficulty 0 gives 22 s, and its 12 cards form six pairs.
        Assert.Contains("CardTime: 时间：22s", Run("call HerbPlayCard 0"));
        Assert.Equal(12, Player.Find("HerbCard/1").transform.childCount);

        string won = ClickAllPairs();

        Assert.Contains("采药成功！获得", won);
        // A won round gives exactly one of the three herbs and empties the board.
        Assert.Equal(1, new[] { "三七", "山药", "黄连" }.Sum(Held));
        Assert.Equal(0, Player.Find("HerbCard/1").transform.childCount);
    }

    [Fact]
    public void HerbTimerAndPairCheck()
    {
        Begin();
        Run("call HerbOpenCard");
        // Difficulty 2 gives 11 s, and difficulty 1, tried after the failure below, gives 14 s.
        Assert.Contains("时间：11s", Run("call HerbPlayCard 2"));
        Transform board = Player.Find("HerbCard/1").transform;
        int first = 0;
        // Both searches cover cards 1 to 11: other is the first card unlike card 0, and twin is
        // the first card like it.
        int other = Enumerable.Range(1, 11).First(i => board.GetChild(i).name != board.GetChild(0).name);
        int twin = Enumerable.Range(1, 11).First(i => board.GetChild(i).name == board.GetChild(0).name);
        // A card's first child is its face, which is active while the card is turned up.
        GameObject Face(int i) => board.GetChild(i).GetChild(0).gameObject;

        // A second card of another pair is turned back after 0.2 s; the first stays up.
        Run("click HerbCard/1/" + first, "click HerbCard/1/" + other);
        Assert.True(Face(other).activeSelf);
        Run("wait 0.25");
        Assert.False(Face(other).activeSelf);
        Assert.True(Face(first).activeSelf);

        // Its twin keeps the pair up.
        Run("click HerbCard/1/" + twin, "wait 0.25");
        Assert.True(Face(first).activeSelf && Face(twin).activeSelf);

        // Out of time: the round fails and the board is cleared.
        Assert.Contains("采药失败！", Run("wait 11"));
        Assert.Equal(0, board.childCount);
        Assert.DoesNotContain(Game.saveData.Item, i => i.Name == "三七" || i.Name == "货物");
        Assert.Contains("时间：14s", Run("call HerbPlayCard 1"));
    }

    [Fact]
    public void FishingCastWaitAndReelIn()
    {
        Begin();
        Run("call OpenFish");
        Assert.Contains("ProgressBar/1: 下杆中", Run("call StartFish"));
        Assert.Contains("水面", Run("wait 4.5"));

        Assert.Contains("ProgressBar/1: 收杆中", Run("call FinishFish"));
        Run("wait 1.1");

        // The catch is reported on the log's last line, and exactly one bag entry with a count of
        // 1 matches it.
        string caught = Log().Split('\n').Last();
        Assert.StartsWith("你钓到了", caught);
        Assert.Single(Game.saveData.Item, i => caught.Contains(i.Name) && i.Num == 1);
    }

    [Fact]
    public void FishingLogChecks()
    {
        Begin();
        Run("call OpenFish", "call FinishFish");
        // Reeling in before any cast adds a red notice at the end of the log.
        Assert.EndsWith("你还没下杆！</color>", Log());
        Run("call StartFish", "wait 1.1", "call StartFish");
        // Casting again 1.1 s after the first cast is refused.
        Assert.EndsWith("你已经下了杆！</color>", Log());
        Run("call FinishFish");
        // Reeling in at 1.1 s is too early and the cast is left in place.
        Assert.Contains("刚下杆就想收杆？", Log().Split('\n').Last());
        Run("wait 3.5", "call FinishFish");
        // At 4.6 s in total the reel-in starts normally.
        Assert.EndsWith("开始收杆……", Log());
        Run("call StartFish");
        // Casting while reeling in is refused.
        Assert.EndsWith("正在收杆！</color>", Log());
    }

    string Log() => Player.Find("PanelFishing/1/1/0").GetComponent<UnityEngine.UI.Text>().text;

    [Fact]
    public void SignInPaysTheFirstDay()
    {
        Begin();
        Run("call QianDaoOpen");
        Assert.Equal(7, Player.Find("PanelQianDao").transform.childCount);

        string claimed = Run("click PanelQianDao/0");

        Assert.Contains("PanelQianDao/0/0: 已领取", claimed);
        // Day 0 pays 1000 on top of the starting 1000, plus one ticket and two of the idle cards.
        Assert.Equal(2000, Game.saveData.Character.Money);
        Assert.Equal(1, Held("寻宝券"));
        Assert.Equal(2, Held("木头人挂机卡"));
        Assert.Equal(1, Game.saveData.Qiandaotimes);
    }

    [Fact]
    public void SignInOnceADayAndInOrder()
    {
        Begin();
        Run("call QianDaoOpen");
        // Slots must be claimed in order and once per real day: a later slot is refused before day
        // 0, and a second claim on the same day is refused.
        Assert.Contains("未到签到日期！", Run("click PanelQianDao/1"));
        Run("click PanelQianDao/0");
        Assert.Contains("今日已签到！", Run("click PanelQianDao/1"));
        Assert.Equal(1, Game.saveData.Qiandaotimes);

        // Moving the last claim to yesterday makes day 1 claimable, while day 2 is still refused.
        Game.saveData.Qiandao = DateTime.Now.AddDays(-1);
        Assert.Contains("未到签到日期！", Run("click PanelQianDao/2"));
        for (int day = 1; day < 7; day++)
        {
            Game.saveData.Qiandao = DateTime.Now.AddDays(-1);
            Run("click PanelQianDao/" + day);
        }

        Assert.Equal(7, Game.saveData.Qiandaotimes);
        // The seven claims pay 34000 above the starting 1000, along with 15 tickets and 6 of the
        // other card.
        Assert.Equal(1000 + 34000, Game.saveData.Character.Money);
        Assert.Equal(15, Held("寻宝券"));
        Assert.Equal(6, Held("飞龙寨主挂机卡"));
        Assert.All(Enumerable.Range(0, 7), i => Assert.Equal("已领取", Child("PanelQianDao/" + i, 0).GetComponent<UnityEngine.UI.Text>().text));
    }

    [Fact]
    public void TreasureMapOpensAShiningPanelOfRewards()
    {
        Begin();
        Give("寻宝券", 1);
        CanvasGroup shine = Player.Find("PanelTreasure/3").GetComponent<CanvasGroup>();
        Run("wait 0.5");
        // Half a second after the ticket is given, the shine is at full alpha.
        Assert.Equal(1f, shine.alpha);

        Assert.Contains("ProgressBar/1: 初级寻宝中", Run("call BuyTreasure 0"));
        // Grade 0 takes the one ticket, and the reward panel opens after 2.1 s.
        Assert.Equal(0, Held("寻宝券"));
        Run("wait 2.1");
        Assert.True(Player.Find("PanelTreasure").activeSelf);
        Assert.True(Child("PanelTreasure", 3).activeSelf);

        List<float> alphas = new List<float>();
        // Forty samples 0.1 s apart cover 4 s of the pulse, whose alpha must dip to about 0.25 and
        // return near 1.
        for (int i = 0; i < 40; i++)
        {
            Run("wait 0.1");
            alphas.Add(shine.alpha);
        }
        Assert.InRange(alphas.Min(), 0.2f, 0.3f);
        Assert.InRange(alphas.Max(), 0.95f, 1.05f);

        Run("click PanelTreasure/2");
        Transform rewards = Player.Find("PanelTreasure/1/2/0").transform;
        Assert.InRange(rewards.childCount, 1 + 1 + 3, 1 + 2 + 5);
        // The first reward row's second child is named after the money amount, which is 500 to
        // 1999 for grade 0.
        int money = int.Parse(rewards.GetChild(0).GetChild(1).name);
        Assert.InRange(money, 500, 1999);
        Run("click PanelTreasure/1/2/0/0", "click PanelTreasure/1/2/0/0", "wait 0.7");
        // Two clicks on the money row pay it once, so money ends at 1000 plus the amount.
        Assert.Equal(1000 + money, Game.saveData.Character.Money);
        // Exactly one equipment piece within ten levels of the character is awarded.
        Assert.Single(Game.saveData.Equip, e => Math.Abs(e.Level - Game.saveData.Character.Level) <= 10);
    }

    [Fact]
    public void TreasureTicketCostPerGrade()
    {
        Begin();
        Assert.Contains("寻宝券不足！", Run("call BuyTreasure 0"));
        Give("寻宝券", 12);
        Assert.Contains("中级寻宝中", Run("call BuyTreasure 1"));
        // Grade 1 costs 3 tickets, taking 12 to 9; grade 2 is refused at 9 and, after one more
        // ticket, takes all 10.
        Assert.Equal(9, Held("寻宝券"));
        Run("wait 3");
        Assert.Contains("寻宝券不足！", Run("call BuyTreasure 2"));
        Give("寻宝券", 1);
        Assert.Contains("高级寻宝中", Run("call BuyTreasure 2"));
        Assert.Equal(0, Held("寻宝券"));
        Run("wait 4", "click PanelTreasure/2");
        // A grade 2 money row is between 10000 and 29999.
        Assert.InRange(int.Parse(Child("PanelTreasure/1/2/0", 0).transform.GetChild(1).name), 10000, 29999);
    }

    [Fact]
    public void CardPackDrawsFiveCards()
    {
        Begin();
        Assert.Contains("金钱不足！", Run("call BuyCards 0"));
        Run("call Test money");
        Assert.Contains("购买成功！", Run("call BuyCards 0"));
        // Pack 0 costs 5000: the starting 1000 is too little, but it succeeds after Test money
        // adds 999999.
        Assert.Equal(1000 + 999999 - 5000, Game.saveData.Character.Money);

        for (int card = 0; card < 5; card++)
        {
            Assert.True(Player.Find("Total").activeSelf && Player.Find("RandomCardBack").activeSelf);
            string drawn = Run("call RandomCards");
            Equip piece = Game.saveData.Equip.Last();
            // Each draw adds one piece, shows its name in its rarity colour and sets the sprite
            // named after it.
            Assert.Contains("cardname: <size=65><color=" + piece.Rarity + ">" + piece.Name, drawn);
            Assert.Equal("Equip" + piece.Name, Game.cardimage.sprite.name);
            Assert.True(Player.Find("RandomCard").activeSelf);
            Run("call NextCards");
        }

        Assert.Equal(5, Game.saveData.Equip.Count);
        Assert.DoesNotContain(Game.saveData.Equip, e => e.Kind == "武器");
        // After five draws and NextCards calls the total view is closed, and pack 0 has given no
        // weapons.
        Assert.False(Player.Find("Total").activeSelf);
    }

    [Fact]
    public void PackRarityTables()
    {
        Begin();
        Run("call Test money", "call BuyCards 0");
        for (int i = 0; i < 80; i++)
        {
            // Draws 0 to 39 come from pack 0; at i == 40 pack 5 is bought instead of drawing, so
            // the later draws come from it.
            Run(i == 40 ? "call BuyCards 5" : "call RandomCards");
        }

        List<Equip> armour = Game.saveData.Equip.Take(40).ToList();
        List<Equip> weapons = Game.saveData.Equip.Skip(40).ToList();
        // The distinct rarities, sorted by name, must be exactly these three, so each one appears
        // and no other does.
        Assert.Equal(new[] { "cyan", "lime", "white" }, armour.Select(e => e.Rarity).Distinct().OrderBy(r => r));
        Assert.Equal(new[] { "orange", "purple", "red" }, weapons.Select(e => e.Rarity).Distinct().OrderBy(r => r));
        Assert.DoesNotContain(armour, e => e.Kind == "武器");
        Assert.All(weapons, e => Assert.Equal("武器", e.Kind));
    }
}
