/*
 * Drives the game through a scripted player to check map travel, NPC talk menus, quest flow, story
 * grants, gift codes and the debug panel against the save. Each test starts a new game and sends
 * command strings through Run, then searches the text it returns for labels and log lines. The
 * helpers wrap repeated sequences: Talk opens an NPC's menu, and Flow sets both flowchart
 * variables before calling a flow method. Sent reads the message the flowchart received last, so
 * each check of it must come right after the call that sends it.
 */
using UnityEngine.UI;
using Xunit;

public class MapTalkQuestTests : PlayerTest
{
    /// <summary>
    /// Looks the quest up by name in the save; Find yields the default value when no mission has
    /// that name.
    /// </summary>
    Mission Quest(string name) => Game.saveData.Mission.Find(m => m.Name == name);

    /// <summary>
    /// ^1 indexes from the end, so this is the most recent message.
    /// </summary>
    string Sent => Game.MainFlowChart.Messages[^1];

    /// <summary>
    /// Counts the children of the dialogue option list, one per offered choice.
    /// </summary>
    int Options => Player.Find("PanelDialogue/1/0").transform.childCount;

    /// <summary>
    /// The card's second button (1/1) opens the interaction panel, and TalkAction then builds the
    /// dialogue menu.
    /// </summary>
    string Talk(string card) => Run("click SceneContent/" + card + "/1/1", "call TalkAction");

    /// <summary>
    /// Variable 0 carries the number and variable 1 the name, both set before the call so the flow
    /// method reads this call's values and not ones left from an earlier call.
    /// </summary>
    string Flow(string method, string name, int number = 0) => Run("var 0 " + number, "var 1 " + name, "call " + method);

    [Fact]
    public void PlaceCardsTravelAndBackSceneClimbsToTheTop()
    {
        NewGame();
        // Appending the first entry and then removing index 0 moves it to the end, keeping every
        // map but changing their order.
        Game.gameData.Map.Add(Game.gameData.Map[0]); // 江湖 now comes after 新手村, which it lists
        Game.gameData.Map.RemoveAt(0);

        string village = Run("call BackScene");
        Assert.Contains("SceneContent/李小渔/1/0/0: 查看", village);
        Assert.Contains("你来到了新手村", village);
        Assert.Contains("你来到了木屋", Run("click SceneContent/木屋/1/0"));
        // Game time starts at 8 and each move adds one hour, so BackScene makes it 9 and entering
        // the cabin makes it 10.
        Assert.Equal(10, Game.saveData.Time);

        Run("call BackScene", "call BackScene");
        // Two more climbs reach the top map at hours 11 and 12, and the third is refused without
        // adding an hour, so time stays 12.
        Assert.Contains("已到达最顶层地图！", Run("call BackScene"));
        Assert.Equal("江湖", Player.Find("Canvas/HomeScreen/PanelBasic/MapName/Text").GetComponent<Text>().text);
        Assert.Equal(12, Game.saveData.Time);
    }

    [Fact]
    public void SchoolGateRefusesOutsidersAtNoCost()
    {
        NewGame();
        Run("call BackScene", "call BackScene", "click SceneContent/武当山/1/0");

        Assert.Contains("你还未加入此门派，不可进入！", Run("click SceneContent/武当内门/1/0"));
        // Two climbs and entering the mountain made it 11, and the refused entry leaves it there,
        // so a refusal costs no hour.
        Assert.Equal(11, Game.saveData.Time);

        // Ending the 武当拜师 flow is what lets the second entry succeed, and that entry adds its one
        // hour.
        Flow("FlowEnd", "武当拜师");
        Assert.Equal("120拜师行", Sent);
        Assert.Contains("你来到了武当内门", Run("click SceneContent/武当内门/1/0"));
        Assert.Equal(12, Game.saveData.Time);
    }

    [Fact]
    public void NpcCardShowsTheRecordAndChoosesWhomToTalkTo()
    {
        NewGame();

        string shown = Run("click SceneContent/李游乐/1/0");
        Assert.Contains("PanelNpcDescription/1: 名字：<color=white>李游乐</color>", shown);
        Assert.Contains("可偷窃物品：黄书*1", shown);

        Run("click SceneContent/李游乐/1/1");
        Assert.True(Player.Find("PanelInterect").activeSelf);
        // Option 0 is small talk, and its message joins 闲聊 to the NPC name.
        Run("call TalkAction", "click PanelDialogue/1/0/0");
        Assert.Equal("闲聊李游乐", Sent);
    }

    [Fact]
    public void TalkMenuSendsQuestAndServiceMessages()
    {
        NewGame();
        Talk("李游乐");
        Assert.Equal(1, Options);
        // Accepting 初来乍到 adds a quest line at option 1 after the single small-talk option.
        Flow("FlowAccept", "初来乍到");

        string menu = Talk("李游乐");
        Assert.Contains("PanelDialogue/1/0/闲聊/0: 闲聊", menu);
        Assert.Contains("这位小哥，请问这里是哪啊？", menu);
        Run("click PanelDialogue/1/0/1");
        Assert.Equal("00李游乐", Sent);
        // Choosing an option sends its message and closes the dialogue panel.
        Assert.False(Player.Find("PanelDialogue").activeSelf);

        Run("call BackScene");
        // A scene object's card offers no small talk, and its red 采药 service sends only the
        // service name.
        string grass = Talk("草丛");
        Assert.DoesNotContain("闲聊", grass);
        Assert.Contains("<color=red>采药</color>", grass);
        Run("click PanelDialogue/1/0/0");
        Assert.Equal("采药", Sent);
    }

    [Fact]
    public void FeelingBelowMinusTwentyBlocksTalk()
    {
        NewGame();
        Flow("FlowFeeling", "李游乐", -20);
        Assert.Contains("闲聊", Talk("李游乐"));

        // -20 still allows talk, and one more -1 reaches -21 and blocks it, so the cut-off is
        // strictly below -20.
        Flow("FlowFeeling", "李游乐", -1);
        Assert.Contains("好感度过低，不能对话！", Talk("李游乐"));
    }

    [Fact]
    public void QuestAcceptUpdateCompleteRewardAndLog()
    {
        NewGame();
        Assert.Contains("接受任务：初来乍到", Flow("FlowAccept", "初来乍到"));
        Assert.Contains("任务：初来乍到已更新", Flow("FlowUpdate", "初来乍到", 1));
        Assert.Equal(1, Quest("初来乍到").Step);
        Assert.Contains("当前目标：帮李小渔凑齐3条鲅鱼", Run("call OpenPanel mission"));

        // FlowEnd checks the bag for the three fish: with none it sends the 不齐 reply, and after
        // three are given it sends the 集齐 reply.
        Flow("FlowEnd", "鲅鱼");
        Assert.Equal("01李小渔不齐", Sent);
        Flow("FlowItem", "鲅鱼", 3);
        Flow("FlowEnd", "鲅鱼");
        Assert.Equal("01李小渔集齐", Sent);
        // The check does not take the fish, so the count stays 3.
        Assert.Equal(3, Game.saveData.Item.Find(i => i.Name == "鲅鱼").Num);

        string done = Flow("FlowComplete", "初来乍到");
        Assert.Contains("完成任务：初来乍到", done);
        // The reward panel lists 500 money, but nothing is paid until its row is clicked.
        Assert.Contains("PanelReward/1/2/金钱/0: 500", done);
        Assert.Equal("已完成", Quest("初来乍到").State);
        Assert.Contains("任务：初来乍到", Run("call CreateItem 已完成"));

        int money = Game.saveData.Character.Money;
        Assert.Contains("金钱+500", Run("click PanelReward/1/2/金钱"));
        // The second click finds no row at that path, so the balance rises by exactly 500.
        Assert.Contains("nothing at", Run("click PanelReward/1/2/金钱"));
        Assert.Equal(money + 500, Game.saveData.Character.Money);
    }

    [Fact]
    public void DailyQuestTurnInAtSongReturnsToNotAccepted()
    {
        NewGame();
        Flow("FlowAccept", "惩恶扬善：一");
        Run("call BackScene", "call BackScene", "click SceneContent/武当山/1/0");
        Talk("宋师叔");
        Run("click PanelDialogue/1/0/1");
        Assert.Equal("160宋师叔", Sent);

        Flow("FlowItem", "强盗令牌", 7);
        Flow("FlowEnd", "强盗令牌");
        Assert.Equal("160集齐", Sent);
        // Turning in with 7 tokens reports 集齐 and leaves 1, so six are taken, and a second check
        // with one token reports 不齐.
        Assert.Equal(1, Game.saveData.Item.Find(i => i.Name == "强盗令牌").Num);
        Flow("FlowEnd", "强盗令牌");
        Assert.Equal("160不齐", Sent);

        Flow("FlowComplete", "惩恶扬善：一");
        // Completing this daily quest returns it to 未接受 rather than 已完成, so 宋师叔 again offers only
        // one option.
        Assert.Equal("未接受", Quest("惩恶扬善：一").State);
        Talk("宋师叔");
        Assert.Equal(1, Options);
    }

    [Fact]
    public void StoryGrantsChangeTheSave()
    {
        NewGame();
        // The outputs are joined so one string can be searched for every grant message, and the
        // name is left empty where only the number is used.
        string shown = Flow("FlowItem", "鲅鱼", 2) + Flow("FlowBook", "武当心法") + Flow("FlowSkill", "铁砂掌")
            + Flow("FlowMoney", "", 250) + Flow("FlowFeeling", "李小渔", 5) + Flow("FlowGood", "", -3)
            + Flow("FlowFame", "", 7) + Run("call FlowMask", "call FungusMessage 山洞胜利");

        Assert.Contains("获得<color=white>鲅鱼</color>*2", shown);
        Assert.Contains("李小渔</color>好感度+5", shown);
        Assert.Contains("你变得更邪气逼人了……", shown);
        Assert.Contains("你的声望提高了……", shown);
        Assert.Equal("山洞胜利", Sent);
        Assert.Contains(Game.saveData.Book, b => b.Name == "武当心法");
        Assert.Contains(Game.saveData.Skill, s => s.Name == "铁砂掌");
        CharacterData c = Game.saveData.Character;
        // Money starts at 1000 and good and fame at 0, so the grants give 1250, -3 and 7.
        Assert.Equal((1250, -3, 7), (c.Money, c.Good, c.Fame));
        Assert.True(Player.Find("PanelMask").activeSelf);
    }

    [Fact]
    public void StatueCaveGivesBooksAndStartsPlotBattle()
    {
        NewGame();
        Run("call CaveGive");
        Assert.Contains(Game.saveData.Book, b => b.Name == "凌波微步心法");
        Assert.Contains(Game.saveData.Book, b => b.Name == "北冥神功心法");

        Assert.Contains("莽牯朱蛤", Run("call CaveBattle"));
        Assert.True(Player.Find("PanelBattle").activeSelf);
    }

    [Fact]
    public void GiftCodesWorkOncePerSave()
    {
        NewGame();
        Run("call LiBaoOpen");
        Assert.True(Player.Find("PanelLiBao").activeSelf);
        Assert.Contains("请输入礼包码！", Run("call LiBaoConfim"));
        Assert.Contains("无效的礼包码！", Run("type Libaoinput nothing", "call LiBaoConfim"));

        Assert.Contains("金钱+10000", Run("type Libaoinput fadacai998", "call LiBaoConfim"));
        // Re-entering a used code is refused, so the balance is the starting 1000 plus one payout
        // of 10000.
        Assert.Contains("礼包码已使用！", Run("call LiBaoConfim"));
        Assert.Equal(11000, Game.saveData.Character.Money);

        string gear = Run("type Libaoinput xinshou4096", "call LiBaoConfim");
        Assert.Contains("PanelReward/1/2/4/0: <color=red>麻布鞋</color>", gear);
        // Libaos keeps each redeemed code once, in the order redeemed.
        Assert.Equal(new[] { "fadacai998", "xinshou4096" }, Game.saveData.Libaos);
    }

    [Fact]
    public void DebugPanelGrantsAndSetsQuestSteps()
    {
        NewGame();
        Run("type PanelTest/2 鲅鱼", "call Test item", "call Test money");
        Assert.Contains(Game.saveData.Item, i => i.Name == "鲅鱼");
        // Test money adds 999999 to the starting 1000, giving 1000999.
        Assert.Equal(1000999, Game.saveData.Character.Money);

        // TestMission reads the step from the same panel field, so typing 3 sets 武当之路 to step 3.
        Run("type PanelTest/2 3", "call TestMission 武当之路");
        Assert.Equal(3, Quest("武当之路").Step);
    }
}
