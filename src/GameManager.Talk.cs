/*
 * Handles what the player can do with the currently selected NPC, saveData.Npc[npcindex]: give or
 * steal an item, start a fight, and pick from a dialogue menu. TalkAction clears the dialogue
 * panel and refills it with buttons through CreateDialog, using TalkDetail, MissionDetail and the
 * mission-step checks to decide which buttons appear. Each button's name and its second child's
 * name encode the Fungus message that WhatDialog broadcasts when it is clicked. When a flowchart
 * block finishes, FlowEnd reads the second variable of MainFlowChart and sends back a success or
 * failure message, often using up items. The methods share npcindex, saveData, enemys, candie,
 * isPlot and battlestate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Fungus;

public partial class GameManager : MonoBehaviour
{
    //赠送
    void GiftAction(GameObject a)
    {
        // The item index comes from the clicked button's GameObject name, which is parsed as an
        // int into gameData.Item, so a name that is not a number makes int.Parse throw.
        Box.SetActive(false);
        string name = gameData.Item[int.Parse(a.name)].Name;
        switch (name)
        {
            case "菊花":
                if (saveData.Npc[npcindex].Name == "兰花") { AddFeeling(saveData.Npc[npcindex].Name, -10); }
                else { AddFeeling(saveData.Npc[npcindex].Name, 3); }
                break;
            case "香囊":
                // The message fires only when the NPC is "兰花" and "我真的很喜欢你……" is in progress at
                // exactly step 1; the +5 feeling below applies in every case.
                if (saveData.Npc[npcindex].Name == "兰花" && IsMissStepOnly("我真的很喜欢你……", 1)) { MainFlowChart.SendFungusMessage("61香囊集齐"); }
                AddFeeling(saveData.Npc[npcindex].Name, 5);
                break;
            case "黄书":
                if (saveData.Npc[npcindex].Name == "李游乐") { AddFeeling(saveData.Npc[npcindex].Name, 10); }
                else { AddFeeling(saveData.Npc[npcindex].Name, 3); }
                break;
            case "古董":
                AddFeeling(saveData.Npc[npcindex].Name, 10);
                break;
            default:
                break;
        }
        // One of the given item is removed for every name, including the default case, which
        // changes no feeling.
        AddItem(gameData.Item[int.Parse(a.name)].Name, -1);
        ShowUI();
    }

    //偷窃
    void StealAction(GameObject a)
    {
        Box.SetActive(false);
        // Good drops by one before the roll, so a failed attempt costs it too.
        AddGood(-1);
        float f = 0;
        // Success chance f: holding "作弊神器" gives 1, "寻宝券" gives 0.005, any "挂机卡" gives 0.01, and
        // anything else falls with Buyprice. At Buyprice 5000 the raw value is 0.8 - 0.335 =
        // 0.465, minus noise in [-0.03, 0.09], so 0.375 to 0.495. At Buyprice 15000 it goes below
        // zero and is clamped to 0.01.
        if (ItemCheck("作弊神器", 1)) { f = 1; }
        else if(gameData.Item[int.Parse(a.name)].Name == "寻宝券") { f = 0.005f; }
        else if (gameData.Item[int.Parse(a.name)].Name.Contains("挂机卡")) { f = 0.01f; }
        else { f = Mathf.Clamp(0.8f - gameData.Item[int.Parse(a.name)].Buyprice / 5000f * 0.335f - UnityEngine.Random.Range(-0.03f, 0.09f), 0.01f, 0.8f); }
        if (UnityEngine.Random.Range(0f, 1f) < f)
        {
            AddItem(gameData.Item[int.Parse(a.name)].Name, 1);
            // Each NPC inventory entry with the stolen item's name loses one, and an entry that
            // reaches zero is removed from the NPC's list.
            for (int i = 0; i < saveData.Npc[npcindex].Item.Count; i++)
            {
                if (saveData.Npc[npcindex].Item[i].Name == gameData.Item[int.Parse(a.name)].Name)
                {
                    saveData.Npc[npcindex].Item[i].Num -= 1;
                    if (saveData.Npc[npcindex].Item[i].Num == 0)
                    { saveData.Npc[npcindex].Item.RemoveAt(i); }
                }
            }
            InfoShow("暗取成功！");
            ShowUI();
        }
        else
        {
            InfoShow("暗取失败！好感度-5");
            // On failure Feeling is changed directly on the NPC record rather than through
            // AddFeeling, and no item moves.
            saveData.Npc[npcindex].Feeling -= 5;
        }
    }

    //强制战斗
    void CaveBattle()
    {
        // The cave fight is scripted fight 10.
        BattlePlot(10);
    }
    /// <summary>
    /// Builds a fixed enemy list for scripted fight a, sets candie, then enters PREPARE and opens
    /// the battle panel. isPlot keeps a so later battle code can tell which scripted fight this
    /// was. Only case 0 sets candie to true. Cases 2 and 3 build the same list. An a outside 0–10
    /// leaves enemys empty but still opens the panel.
    /// </summary>
    void BattlePlot(int a)
    {
        enemys = new List<string>();
        switch (a)
        {
            case 0:
                enemys.Add("幼年野猪");
                candie = true;
                break;
            case 1:
                enemys.Add("赤脚医生");
                candie = false;
                break;
            case 2:
                enemys.Add("张冲");
                candie = false;
                break;
            case 3:
                enemys.Add("张冲");
                candie = false;
                break;
            case 4:
                enemys.Add("赌场老板");
                enemys.Add("赌徒");
                candie = false;
                break;
            case 5:
                enemys.Add("赌场老板");
                candie = false;
                break;
            case 6:
                enemys.Add("青城弟子");
                enemys.Add("青城弟子");
                enemys.Add("青城弟子");
                candie = false;
                break;
            case 7:
                enemys.Add("余沧海");
                enemys.Add("青城弟子");
                enemys.Add("青城弟子");
                enemys.Add("青城弟子");
                candie = false;
                break;
            case 8:
                enemys.Add("少林弟子");
                candie = false;
                break;
            case 9:
                enemys.Add("扫地僧");
                candie = false;
                break;
            case 10:
                enemys.Add("莽牯朱蛤");
                candie = false;
                break;
        }
        battlestate = BattleState.PREPARE;
        PanelBattle.SetActive(true);
        isPlot = a;
    }

    public void BattleAction()//战斗
    {
        // NPCs of Kind "物体" cannot be fought; nothing else changes in that case.
        if (saveData.Npc[npcindex].Kind == "物体")
        {
            InfoShow("不能与物体战斗！");
        }
        else
        {
            enemys = new List<string>();
            if (saveData.Npc[npcindex].Kind == "敌人")
            {
                // These four names fight in smaller packs than other "敌人" NPCs.
                if (saveData.Npc[npcindex].Name == "野猪王" || saveData.Npc[npcindex].Name == "黑虎王" || saveData.Npc[npcindex].Name == "强盗王" || saveData.Npc[npcindex].Name == "飞龙寨主")
                {
                    // The bound is drawn again at every loop test. The inner int Range(1,4) gives
                    // 1–3. The outer Range(1, inner) gives 1 when inner is 1 (Unity returns min
                    // when min equals max) or 2, and 1 or 2 when inner is 3. So there is always at
                    // least one enemy, a second one appears with chance 1/6, and there are never
                    // more than two.
                    for (int i = 0; i < UnityEngine.Random.Range(1, UnityEngine.Random.Range(1, 4)); i++)
                    {
                        enemys.Add(saveData.Npc[npcindex].Name);
                    }
                }
                else if (saveData.Npc[npcindex].Name == "幼年野猪" || saveData.Npc[npcindex].Name == "木头人")
                {
                    // The same redrawn-bound pattern: inner is 4–5, so each test's bound is at
                    // most 4, and the pack has one to four enemies.
                    for (int i = 0; i < UnityEngine.Random.Range(1, UnityEngine.Random.Range(4, 6)); i++)
                    {
                        enemys.Add(saveData.Npc[npcindex].Name);
                    }
                }
                else
                {
                    // Inner is 3–5, so the bound at each test is 1–4, giving one to four enemies.
                    for (int i = 0; i < UnityEngine.Random.Range(1, UnityEngine.Random.Range(3, 6)); i++)
                    {
                        enemys.Add(saveData.Npc[npcindex].Name);
                    }
                }

                candie = true;
            }
            else
            {
                // Attacking an NPC that is not an "敌人" costs 5 feeling and starts a one-on-one
                // fight.
                AddFeeling(saveData.Npc[npcindex].Name, -5);
                enemys.Add(saveData.Npc[npcindex].Name);
                candie = true;
            }
            // -1 marks a free fight, as opposed to the index that BattlePlot stores.
            isPlot = -1;
            battlestate = BattleState.PREPARE;
            PanelBattle.SetActive(true);
        }
    }

    //对话
    void GiveMission(string npcname, int mission, int step, string dialog)
    {
        // The check against the current NPC is repeated inside CreateDialog, so this guard only
        // skips the call.
        if (saveData.Npc[npcindex].Name == npcname)
        {
            CreateDialog(mission, step, npcname, dialog);
        }
    }
    void GiveTalk(string name, string dialog)
    {
        if (saveData.Npc[npcindex].Name == name)
        {
            CreateDialog(dialog);
        }
    }
    /// <summary>
    /// Offers a mission that is not yet accepted. The mission's position in saveData.Mission
    /// becomes the button name and step -9 becomes its step child, so WhatDialog's last branch
    /// broadcasts, for example, "3" + "-9" + the NPC name.
    /// </summary>
    void GiveMission(string misname, string npcname, string dialog)
    {
        for (int i = 0; i < saveData.Mission.Count; i++)
        {
            if (saveData.Mission[i].State == "未接受" && saveData.Mission[i].Name == misname)
            {
                GiveMission(npcname, i, -9, dialog);
            }
        }
    }

    /// <summary>
    /// Looks up the NPC by name through WhatNpc and passes when Feeling is at least a, so Feeling
    /// 30 passes a threshold of 30.
    /// </summary>
    bool FeelingCheck(string name, int a)
    {
        if (saveData.Npc[WhatNpc(name)].Feeling >= a)
        { return true; }
        else { return false; }
    }
    /// <summary>
    /// Gives the two books. Having "凌波微步心法" also hides the statue option in TalkDetail.
    /// </summary>
    void CaveGive()
    {
        AddBook("凌波微步心法");
        AddBook("北冥神功心法");
    }
    /// <summary>
    /// Adds the non-mission buttons. Each GiveTalk adds one only if its name matches the current
    /// NPC, so most calls add nothing. Each new button becomes the last child of the list
    /// container, so the call order here sets the order within each NPC's menu.
    /// </summary>
    void TalkDetail()
    {
        // IsMissStep tests Step >= 1, so these options stay available at every later step of the
        // mission.
        if (IsMissStep("初来乍到", 1))
        {
            GiveTalk("李小渔", "额外0");
            GiveTalk("李小渔", "钓鱼");
        }
        if (IsMissStep("找医生看病真是件难事", 1))
        {
            GiveTalk("赤脚医生", "额外0");
        }
        if (FeelingCheck("李小渔", 30))
        {
            GiveTalk("李小渔", "额外1");
        }

        GiveTalk("老村长", "额外0");

        GiveTalk("市场管理员", "额外0");
        GiveTalk("市场管理员", "开启市场");

        GiveTalk("店小二", "休息");

        GiveTalk("老鸨", "额外0");
        GiveTalk("老鸨", "挂机");

        GiveTalk("公告栏", "查看悬赏");

        GiveTalk("捕快", "额外0");

        GiveTalk("赌场老板", "额外0");
        GiveTalk("赌场老板", "开启赌场");
        GiveTalk("赌场老板", "兑换筹码");

        GiveTalk("草丛", "采药");

        GiveTalk("铁匠铺老板", "打造");

        GiveTalk("回春堂老板", "炼药");

        GiveTalk("武馆馆长", "学武功");

        GiveTalk("同福客栈掌柜", "烹饪");

        GiveTalk("桥下秋风在", "领取礼包");

        GiveTalk("守门僧人", "烧香拜佛");

        GiveTalk("韦郎君", "兑换武功秘籍");
        GiveTalk("韦郎君", "额外0");

        GiveTalk("书架", "偷书");

        GiveTalk("江湖中人", "最近江湖上有什么传闻吗");

        // The statue option is offered only while the player does not own the "凌波微步心法" book.
        bool a = false;
        for (int i = 0; i < saveData.Book.Count; i++)
        {
            if(saveData.Book[i].Name == "凌波微步心法"){a = true;}
        }
        if (!a)
        {
            GiveTalk("雕像", "额外0");
        }

        GiveTalk("擂台报名人", "无尽擂台");
        GiveTalk("擂台报名人", "额外0");
    }

    void MissionDetail()
    {
        // Each mission offer only appears while that mission's state is "未接受", because the inner
        // GiveMission checks it.
        if (IsMissStep("找医生看病真是件难事", 2))
        {
            GiveMission("王猎户的请求", "王猎户", "<color=blue>王大哥，听说你们很缺野猪牙？</color>");
        }

        if (IsMissComplete("初来乍到"))
        {
            GiveMission("小青风年", "老村长", "<color=green>村长，你手里那是什么啊？</color>");
            GiveMission("我真的很喜欢你……", "兰花", "<color=green>（哎，李游乐怎么拿着一捧菊花和这位姑娘说话？）</color>");
        }

        if (IsMissComplete("我想成为大侠"))
        {
            GiveMission("仪琳有求", "仪琳", "<color=green>（仪琳叫住了你）这位少侠，仪琳有一事相求</color>");
        }
        if (IsMissStep("武当之路", 5))
        {
            GiveMission("惩恶扬善：一", "宋师叔", "<color=blue>师叔，有什么我能帮忙的吗？</color>");
        }

        // These offers have no gate beyond the "未接受" state and the NPC name.
        GiveMission("我就是管不住嘴", "刘大妈", "<color=green>大妈，听说你做的肉包子很好吃，来一屉尝尝鲜。</color>");
        GiveMission("健忘症的猎人：一", "粗心的猎人", "<color=blue>这位老哥，你在找什么啊？</color>");
        GiveMission("复仇的烈焰", "林平之", "<color=green>这偌大的镖局，怎么只剩下你一个人啊？</color>");
        GiveMission("人老心不老", "老顽童", "<color=green>（老顽童直勾勾地盯着你看）额，前辈有什么事吗？</color>");
    }
    public void TalkAction()//交流
    {
        // Feeling of exactly -20 still allows talking; -21 and below do not.
        if (saveData.Npc[npcindex].Feeling < -20) { InfoShow("好感度过低，不能对话！"); return; }
        PanelDialogue.SetActive(true);
        // Destroy takes effect at the end of the frame, so the old buttons are still counted while
        // this loop walks them by index. The new buttons are added after the loop has finished.
        for (int a = 0; a < PanelDialogue.transform.GetChild(1).GetChild(0).childCount; a++)
        {
            Destroy(PanelDialogue.transform.GetChild(1).GetChild(0).GetChild(a).gameObject);
        }
        if (saveData.Npc[npcindex].Kind != "物体")
        {
            // The chat button gets step child "-1", so a click broadcasts "闲聊" plus the NPC name.
            CreateDialog("闲聊");
        }

        TalkDetail();
        MissionDetail();

        // IsMissStepOnly needs the mission to be in progress at an exact step, so at most one
        // branch of each chain matches. The button then appears only for the named NPC. Clicking
        // it broadcasts mission + step + NPC, for example "0" + "1" + "李小渔" = "01李小渔", the same
        // prefix as FlowEnd's "01李小渔集齐" reply.
        if (IsMissStepOnly("初来乍到", 0))
        {
            CreateDialog(0, 0, "李游乐", "<color=orange>这位小哥，请问这里是哪啊？</color>");
        }
        else if (IsMissStepOnly("初来乍到", 1))
        {
            CreateDialog(0, 1, "李小渔", "<color=orange>小鱼，那3条鲅鱼……</color>");
        }
        else if (IsMissStepOnly("初来乍到", 2))
        {
            CreateDialog(0, 2, "老村长", "<color=orange>你就是村长吧，我想问你点事情……</color>");
        }

        if (IsMissStepOnly("找医生看病真是件难事", 0))
        {
            CreateDialog(1, 0, "赤脚医生", "<color=orange>这位光着脚的大哥，你就是那位神医吧。</color>");
        }
        else if (IsMissStepOnly("找医生看病真是件难事", 1))
        {
            CreateDialog(1, 1, "赤脚医生", "<color=orange>关于当归……</color>");
        }
        else if (IsMissStepOnly("找医生看病真是件难事", 2))
        {
            CreateDialog(1, 2, "迎福客栈掌柜", "<color=orange>掌柜的，来几盘小菜和便饭……</color>");
        }

        if (IsMissStepOnly("我想成为大侠", 0))
        {
            CreateDialog(8, 0, "同福客栈掌柜", "<color=orange>掌柜的，城里最近有什么新鲜事吗……</color>");
        }

        if (IsMissStepOnly("武当之路", 0))
        {
            CreateDialog(12, 0, "武当弟子", "<color=orange>你好，我想入武当为徒。</color>");
        }
        else if (IsMissStepOnly("武当之路", 1))
        {
            CreateDialog(12, 1, "俞岱岩", "<color=orange>师父好，我来向您请教武功了。</color>");
        }
        else if (IsMissStepOnly("武当之路", 2))
        {
            CreateDialog(12, 2, "俞岱岩", "<color=orange>师父，关于武当心法……</color>");
        }
        else if (IsMissStepOnly("武当之路", 3))
        {
            CreateDialog(12, 3, "俞岱岩", "<color=orange>师父，关于绵掌……</color>");
        }
        else if (IsMissStepOnly("武当之路", 4))
        {
            CreateDialog(12, 4, "俞岱岩", "<color=orange>师父，关于梯云纵……</color>");
        }
        else if (IsMissStepOnly("武当之路", 5))
        {
            CreateDialog(12, 5, "宋师叔", "<color=orange>师叔，我在江湖闯荡许久，您看……</color>");
        }

        if (IsMissStepOnly("少林之路", 0))
        {
            CreateDialog(13, 0, "少林弟子", "<color=orange>你好，我想入少林为徒。</color>");
        }

        if (IsMissStepOnly("华山之路", 0))
        {
            CreateDialog(14, 0, "华山弟子", "<color=orange>你好，我想入华山为徒。</color>");
        }

        if (IsMissStepOnly("小青风年", 0))//支线：小青风年
        {
            CreateDialog(2, 0, "李母", "<color=green>阿姨，有人托我给你一封信。</color>");
        }
        else if (IsMissStepOnly("小青风年", 1))
        {
            CreateDialog(2, 1, "老村长", "<color=green>村长，我回来了。</color>");
        }
        else if (IsMissStepOnly("小青风年", 2))
        {
            CreateDialog(2, 2, "小兵乙", "<color=green>听说你小时候喜欢偷拿别人东西？</color>");
        }
        else if (IsMissStepOnly("小青风年", 3))
        {
            CreateDialog(2, 3, "赌徒", "<color=green>（你来到赌场，发现赌徒和赌场老板起了争执。）</color>");
        }
        else if (IsMissStepOnly("小青风年", 4))
        {
            CreateDialog(2, 4, "李母", "<color=green>阿姨，玉簪我拿回来了。</color>");
        }
        else if (IsMissStepOnly("小青风年", 5))
        {
            CreateDialog(2, 5, "老村长", "<color=green>村长，我回来了……</color>");
        }

        if (IsMissStepOnly("我就是管不住嘴", 0))//支线：我就是管不住嘴
        {
            CreateDialog(5, 0, "小轻儿", "<color=green>（这个小孩，看起来很调皮的样子……）</color>");
        }
        else if (IsMissStepOnly("我就是管不住嘴", 1))
        {
            CreateDialog(5, 1, "兰花", "<color=green>（你路过这里，发现兰花正在自言自语……）</color>");
        }
        else if (IsMissStepOnly("我就是管不住嘴", 2))
        {
            CreateDialog(5, 2, "刘大妈", "<color=green>大妈，我找到小偷了。</color>");
        }
        else if (IsMissStepOnly("我就是管不住嘴", 3))
        {
            CreateDialog(5, 3, "小轻儿", "<color=green>小轻儿，我有话要和你说。</color>");
        }

        if (IsMissStepOnly("我真的很喜欢你……", 0))//支线：菊花
        {
            CreateDialog(6, 0, "兰花", "<color=green>兰花姐，你别生气了。</color>");
        }

        if (IsMissStepOnly("教训张冲", 0))//支线：教训张冲
        {
            CreateDialog(4, 0, "张冲", "<color=green>张冲，今天我来替天行道，替乡亲们教训下你这个为非作歹的恶霸！</color>");
        }

        if (IsMissStepOnly("仪琳有求", 0))
        {
            CreateDialog(9, 0, "仪琳", "<color=green>关于诗经……</color>");
        }
        else if (IsMissStepOnly("仪琳有求", 1))
        {
            CreateDialog(9, 1, "仪琳", "<color=green>关于洛神赋……</color>");
        }

        if (IsMissStepOnly("复仇的烈焰", 0))//福威镖局支线
        {
            CreateDialog(10, 0, "余沧海", "<color=green>老贼，今天就要让你偿还你对林家犯下的罪孽！</color>");
        }
        if (IsMissStepOnly("复仇的烈焰", 1))
        {
            CreateDialog(10, 1, "林平之", "<color=green>林兄弟，你的仇我已经帮你报了！</color>");
        }

        if (IsMissStepOnly("人老心不老", 0))
        {
            CreateDialog(11, 0, "书架", "<color=green>那老头说让我偷书，应该就是这了吧……</color>");
        }
        else if (IsMissStepOnly("人老心不老", 1))
        {
            CreateDialog(11, 1, "老顽童", "<color=green>你这老头，在这过得挺舒坦，却害我被白白揍了一顿！</color>");
        }

        if (IsMissStepOnly("王猎户的请求", 0))
        {
            CreateDialog(3, 0, "王猎户", "<color=blue>关于野猪牙……</color>");
        }

        if (IsMissStepOnly("健忘症的猎人：一", 0))
        {
            CreateDialog(7, 0, "粗心的猎人", "<color=blue>关于货物……</color>");
        }

        if (IsMissStepOnly("惩恶扬善：一", 0))
        {
            CreateDialog(16, 0, "宋师叔", "<color=blue>关于强盗令牌……</color>");
        }
    }
    /// <summary>
    /// Looks up the mission by name through WhatMission and checks for the "已完成" state.
    /// </summary>
    bool IsMissComplete(string a)
    {
        if (saveData.Mission[WhatMission(a)].State == "已完成")
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Compares only Step, ignoring State, so a finished mission whose Step is at least the given
    /// value still passes.
    /// </summary>
    bool IsMissStep(string name, int step)
    {
        if (saveData.Mission[WhatMission(name)].Step >= step)
            return true;
        return false;
    }
    /// <summary>
    /// Passes only when the mission is "进行中" and its Step equals step exactly, so step 2 does not
    /// pass a check for step 1.
    /// </summary>
    bool IsMissStepOnly(string name, int step)
    {
        if (saveData.Mission[WhatMission(name)].State == "进行中")
        { 
            if(saveData.Mission[WhatMission(name)].Step == step)
            return true;
        return false;
        }
        return false;
    }
    void CreateDialog(string a)
    {
        // The "Dialogue" prefab is loaded from Resources on every call and added under the
        // dialogue list container.
        GameObject b = Instantiate((GameObject)Resources.Load("Dialogue", typeof(GameObject)), PanelDialogue.transform.GetChild(1).GetChild(0));
        b.name = a;
        // The second child's name tags how WhatDialog routes the click: "-1" adds the NPC name to
        // the message, and "-2" sends the button name alone.
        if (a == "闲聊" || a.Contains("额外"))
        {
            b.transform.GetChild(1).gameObject.name = "-1";
        }
        else
        {
            b.transform.GetChild(1).gameObject.name = "-2";
        }
        if (a.Contains("额外"))
        {
            // "额外0" becomes 0 once "额外" is removed. Text that is not a number after "额外" would
            // make int.Parse throw.
            int n = int.Parse(a.Replace("额外", string.Empty));
            // Only the label text is replaced; b.name keeps the raw "额外N", so a click still
            // broadcasts "额外0" plus the NPC name. A pair of NPC and number not listed here keeps
            // the raw "额外N" as its label.
            switch (saveData.Npc[npcindex].Name)
            {
                case "李游乐":
                    if (n == 0)
                    { a = string.Empty; }
                    break;
                case "李小渔":
                    if (n == 0)
                    { a = "小渔，你知道钓鱼有什么技巧吗？"; }
                    else if (n == 1)
                    { a = "小渔，你在想什么呢？"; }
                    break;
                case "老村长":
                    if (n == 0)
                    { a = "你能和我说下这个世界的情况吗？"; }
                    break;
                case "赤脚医生":
                    if (n == 0)
                    { a = "医生，我要上哪去采药呢？"; }
                    break;
                case "市场管理员":
                    if (n == 0)
                    { a = "你能和我讲讲市场的情况吗？"; }
                    break;
                case "赌场老板":
                    if (n == 0)
                    { a = "老板，我刚来此地，还不太熟悉规则，你能讲讲嘛？"; }
                    break;
                case "老鸨":
                    if (n == 0)
                    { a = "你们这不是烟花之地吗？怎么还能让人挂起机来了。"; }
                    break;
                case "捕快":
                    if (n == 0)
                    { a = "这公告栏主要有何用呢？"; }
                    break;
                case "雕像":
                    if (n == 0)
                    { a = "一个蒲团放在雕像前（os：不是吧，又是这老套路……）"; }
                    break;
                case "韦郎君":
                    if (n == 0)
                    { a = "听说你有很多秘籍？"; }
                    break;
                case "擂台报名人":
                    if (n == 0)
                    { a = "你能和我讲讲擂台的规则吗？"; }
                    break;

            }
        }
        // Feature commands match exactly and are shown in red; only the label is colored, since
        // b.name was set earlier.
        string[] s = { "无尽擂台", "最近江湖上有什么传闻吗", "偷书", "钓鱼", "开启市场", "开启赌场", "兑换筹码", "采药", "学武功", "挂机", "查看悬赏", "打造", "炼药", "烹饪", "领取礼包", "休息", "烧香拜佛" , "兑换武功秘籍"};
        for (int i = 0; i < s.Length; i++)
        {
            if (a == s[i])
            {
                a = "<color=red>" + a + "</color>";
            }
        }
        b.transform.GetChild(0).GetComponent<Text>().text = a;
        // The lambda captures b, so each button reports its own GameObject.
        b.GetComponent<Button>().onClick.AddListener(() => { WhatDialog(b.gameObject); });
    }
    /// <summary>
    /// Mission button: the mission index becomes the GameObject name and the step becomes the
    /// second child's name, which is what WhatDialog's last branch reads. Nothing is created when
    /// the current NPC is not npcname.
    /// </summary>
    void CreateDialog(int mission, int step, string npcname, string dialog)
    {
        if (saveData.Npc[npcindex].Name == npcname)
        {
            GameObject d = Instantiate((GameObject)Resources.Load("Dialogue", typeof(GameObject)), PanelDialogue.transform.GetChild(1).GetChild(0));
            d.name = string.Empty + mission;
            d.transform.GetChild(1).gameObject.name = string.Empty + step;
            // "帮忙", "干活" and "人手" are shorthand for the stock blue lines; any other dialog text is
            // shown as it is.
            switch (dialog)
            {
                case "帮忙":
                    dialog = "<color=blue>有什么需要帮忙的吗？</color>";
                    break;
                case "干活":
                    dialog = "<color=blue>最近有什么活吗？</color>";
                    break;
                case "人手":
                    dialog = "<color=blue>你们这缺不缺人手啊？</color>";
                    break;
            }
            d.transform.GetChild(0).GetComponent<Text>().text = dialog;
            d.GetComponent<Button>().onClick.AddListener(() => { WhatDialog(d.gameObject); });
        }
    }
    void WhatDialog(GameObject a)
    {
        // The panel closes before the broadcast, whichever branch runs.
        PanelDialogue.SetActive(false);
        if (a.transform.GetChild(1).gameObject.name == "-1")
        {
            // Examples: "闲聊" on 李小渔 sends "闲聊李小渔", a "-2" button named "钓鱼" sends "钓鱼", and
            // mission 2 at step 0 on 李母 sends "20李母".
            Flowchart.BroadcastFungusMessage(a.name + saveData.Npc[npcindex].Name);
        }
        else if (a.transform.GetChild(1).gameObject.name == "-2")
        {
            Flowchart.BroadcastFungusMessage(a.name);
        }
        else
        {
            Flowchart.BroadcastFungusMessage(a.name + a.transform.GetChild(1).gameObject.name + saveData.Npc[npcindex].Name);
        }
    }
    /// <summary>
    /// Each inventory entry is tested on its own, so the counts of two entries with the same name
    /// are not added together.
    /// </summary>
    bool ItemCheck(string name, int num)//物品是否足够
    {
        bool isok = false;
        for (int i = 0; i < saveData.Item.Count; i++)
        {
            if (saveData.Item[i].Name == name && saveData.Item[i].Num >= num)
            {
                isok = true;
            }
        }
        return isok;
    }
    /// <summary>
    /// Returns the Num of the last entry with a matching name, or 0 when none matches.
    /// </summary>
    int ItemNum(string a)
    {
        int result = 0;
        for (int i = 0; i < saveData.Item.Count; i++)
        {
            if (saveData.Item[i].Name == a)
            {
                result = saveData.Item[i].Num;
            }
        }
        return result;
    }
    void RestCheck()
    {
        // Resting costs 1000 and adds 30% of each limit to the current value, so Hplimit 200 adds
        // 60 Hp. It then advances time by 12 through AddTime.
        if (saveData.Character.Money >= 1000)
        {
            AddMoney(-1000);
            saveData.Character.Hp += saveData.Character.Hplimit * 0.3f;
            saveData.Character.Mp += saveData.Character.Mplimit * 0.3f;
            AddTime(12);
        }
        else
        {
            InfoShow("金钱不足，无法休息！");
        }
    }
    void ShaoXiangCheck()
    {
        // Whether Good is positive or negative, the 5000 money is taken.
        if (saveData.Character.Money >= 5000)
        {
            AddMoney(-5000);
            if (saveData.Character.Good >= 0)
            {
                InfoShow("你的善恶是正值，不用洗去罪孽，但钱还是要招收的，阿弥陀佛~");
            }
            else
            {
                // Each 5000 spent raises Good by only one point.
                AddGood(1);
            }
        }
        else
        {
            InfoShow("金钱不足，无法洗去你的罪孽呢~");
        }
    }
    public void FungusMessage(string a)
    {
        // Sends the message to every flowchart, not only MainFlowChart.
        Flowchart.BroadcastFungusMessage(a);
    }
    void FlowEnd()
    {
        // Variables[1] of MainFlowChart names the check that the block just ended wants done. Each
        // reply goes to MainFlowChart only, and a value not listed here sends nothing.
        switch (MainFlowChart.Variables[1].ToString())
        {
            case "游戏开始结束":
                // The new game starts on day 1 at time 8, in the "木屋" map, and then starts the
                // "新手教程" block.
                saveData.Day = 1;
                saveData.Time = 8;
                MapConfim("木屋");
                Flowchart.BroadcastFungusMessage("新手教程");
                break;
            case "鲅鱼":
                // The fish and the "吃剩下的包子" checks only test the items; unlike the other item
                // checks, they do not remove anything.
                if (ItemCheck("鲅鱼", 3))
                { MainFlowChart.SendFungusMessage("01李小渔集齐"); }
                else
                { MainFlowChart.SendFungusMessage("01李小渔不齐"); }
                break;
            case "赤脚医生交钱":
                if (saveData.Character.Money >= 1000)
                {
                    // Money is taken directly here, not through AddMoney as RestCheck does.
                    saveData.Character.Money -= 1000;
                    MainFlowChart.SendFungusMessage("10交钱集齐");
                }
                else
                {
                    MainFlowChart.SendFungusMessage("10交钱不齐");
                }
                break;
            case "当归":
                if (ItemCheck("当归", 5))
                {
                    MainFlowChart.SendFungusMessage("11当归集齐");
                    // Items are removed only on success, after the reply has been sent.
                    AddItem("当归", -5);
                }
                else
                {
                    MainFlowChart.SendFungusMessage("11当归不齐");
                }
                break;
            case "野猪牙":
                if (ItemCheck("野猪牙", 10))
                {
                    MainFlowChart.SendFungusMessage("30野猪牙集齐");
                    AddItem("野猪牙", -10);
                }
                else
                {
                    MainFlowChart.SendFungusMessage("30野猪牙不齐");
                }
                break;
            case "货物":
                if (ItemCheck("货物", 6))
                {
                    MainFlowChart.SendFungusMessage("70货物集齐");
                    AddItem("货物", -6);
                }
                else
                {
                    MainFlowChart.SendFungusMessage("70货物不齐");
                }
                break;
            case "吃剩下的包子":
                if (ItemCheck("吃剩下的包子", 1))
                {
                    MainFlowChart.SendFungusMessage("50包子集齐");
                }
                else
                {
                    MainFlowChart.SendFungusMessage("50包子不齐");
                }
                break;
            case "诗经":
                if (ItemCheck("诗经", 3))
                {
                    MainFlowChart.SendFungusMessage("90诗经集齐");
                    AddItem("诗经", -3);
                }
                else
                {
                    MainFlowChart.SendFungusMessage("90诗经不齐");
                }
                break;
            case "洛神赋":
                if (ItemCheck("洛神赋", 1))
                {
                    MainFlowChart.SendFungusMessage("91洛神赋集齐");
                    AddItem("洛神赋", -1);
                }
                else
                {
                    MainFlowChart.SendFungusMessage("91洛神赋不齐");
                }
                break;
            case "老顽童":
                if (saveData.Character.Smart >= 50)
                {
                    MainFlowChart.SendFungusMessage("111空明拳");
                }
                else
                {
                    MainFlowChart.SendFungusMessage("111双手互搏");
                }
                break;
            case "林平之":
                // Every entry named "葵花宝典" is removed, and each one triggers its own message.
                // Without the book, no reply is sent.
                for (int i = 0; i < saveData.Book.Count; i++)
                {
                    if (saveData.Book[i].Name == "葵花宝典")
                    {
                        saveData.Book.RemoveAt(i);
                        InfoShow("失去葵花宝典");
                        MainFlowChart.SendFungusMessage("101辟邪剑谱");
                    }
                }
                break;
            case "田剥光揍":
                // Hp is set to 1, not reduced, whatever it was before.
                saveData.Character.Hp = 1;
                InfoShow("你被揍得很惨，生命变成1……");
                MainFlowChart.SendFungusMessage("80揍");
                break;
            case "武当拜师":
                // Good of exactly 0 is accepted. Success also sets School to "武当".
                if (saveData.Character.Good < 0)
                {
                    MainFlowChart.SendFungusMessage("120拜师不行");
                }
                else
                {
                    MainFlowChart.SendFungusMessage("120拜师行");
                    saveData.Character.School = "武当";
                }
                break;
            case "武当心法":
                if (BookLevel("武当心法"))
                {
                    MainFlowChart.SendFungusMessage("122练好");
                }
                else
                {
                    MainFlowChart.SendFungusMessage("122没练好");
                }
                break;
            case "绵掌":
                if (SkillLevel("绵掌"))
                {
                    MainFlowChart.SendFungusMessage("123练好");
                }
                else { MainFlowChart.SendFungusMessage("123没练好"); }
                break;
            case "梯云纵":
                if (BookLevel("梯云纵"))
                {
                    MainFlowChart.SendFungusMessage("124练好");
                }
                else { MainFlowChart.SendFungusMessage("124没练好"); }
                break;
            case "强盗令牌":
                if (ItemCheck("强盗令牌", 6))
                {
                    MainFlowChart.SendFungusMessage("160集齐");
                    AddItem("强盗令牌", -6);
                }
                else { MainFlowChart.SendFungusMessage("160不齐"); }
                break;
            case "宋师叔":
                // Fame of exactly 500 passes.
                if (saveData.Character.Fame >= 500)
                {
                    MainFlowChart.SendFungusMessage("125集齐");
                }
                else
                {
                    MainFlowChart.SendFungusMessage("125不齐");
                }
                break;
        }
    }
    /// <summary>
    /// A skill counts as fully trained when its Level equals the length of its Needuse array; a
    /// Level of 3 with four entries fails.
    /// </summary>
    bool SkillLevel(string a)
    {
        for (int i = 0; i < saveData.Skill.Count; i++)
        {
            if (saveData.Skill[i].Name == a && saveData.Skill[i].Level == saveData.Skill[i].Needuse.Length)
            { return true; }
        }
        return false;
    }
    /// <summary>
    /// Books are checked the same way, with Level compared to the length of Use.
    /// </summary>
    bool BookLevel(string a)
    {
        for (int i = 0; i < saveData.Book.Count; i++)
        {
            if (saveData.Book[i].Name == a && saveData.Book[i].Level == saveData.Book[i].Use.Length)
            { return true; }
        }
        return false;
    }
}
