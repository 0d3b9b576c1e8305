/*
 * Handles the player's progression and daily economy: buying book levels with points, choosing
 * which skills fight, rolling the clock into new days, and running bounties, rumours and the goods
 * market. All of it reads and writes the shared saveData, with gameData holding the static
 * templates it copies from. Click handlers identify their target by parsing the clicked
 * GameObject's name as an index or id, then redraw through CreateItem(presentpanel) or the
 * matching panel. NewDay replaces the bounties and market prices and refills the rumour count that
 * NewsNew spends. UseAction sizes the buy and sell sliders from the market and depot state that
 * MarketNew and MarketNum supply.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using UnityEngine.EventSystems;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Buys the next level of the book whose index is the clicked object's name. Use[Level] is the
    /// point cost of the next level, so Use.Length is the number of levels. Each Add entry's Num is
    /// indexed by the same Level to give that level's bonus.
    /// </summary>
    void BookUse(GameObject g)
    {
        int num = int.Parse(g.name);
        // Level runs from 0 up to Use.Length; once it equals Use.Length no cost entry is left and
        // the book is maxed.
        if (saveData.Book[num].Level < saveData.Book[num].Use.Length)
        {
            // failreason: 0 = may learn, 1 = not enough points, 2 = a Limit requirement failed.
            // Points are checked first, so a player short on both sees only the points message.
            int failreason = 0;
            if (saveData.Book[num].Use[saveData.Book[num].Level] > saveData.Character.Point)
            {
                failreason = 1;
            }
            else
            {
                // Only Limit entries named "善恶" are checked, against Character.Good; other names
                // are ignored. Every entry is checked, so any one failing blocks learning.
                for (int a = 0; a < saveData.Book[num].Limit.Count; a++)
                {
                    switch (saveData.Book[num].Limit[a].Name)
                    {
                        case "善恶":
                            if (saveData.Character.Good < saveData.Book[num].Limit[a].Num)
                            {
                                failreason = 2;
                            }
                            break;
                    }
                }
            }
            if (failreason == 0)
            {
                saveData.Character.Point -= saveData.Book[num].Use[saveData.Book[num].Level];
                // The bonus is read at the current Level before the increment below, so level 0's
                // purchase applies Num[0]. Skill-type stats are ints and take a truncated cast;
                // the others add the value as is. Names with no case add nothing.
                for (int a = 0; a < saveData.Book[num].Add.Count; a++)
                {
                    switch (saveData.Book[num].Add[a].Name)
                    {
                        case "生命":
                            saveData.Character.Hplimit += saveData.Book[num].Add[a].Num[saveData.Book[num].Level];
                            break;
                        case "内力":
                            saveData.Character.Mplimit += saveData.Book[num].Add[a].Num[saveData.Book[num].Level];
                            break;
                        case "攻击":
                            saveData.Character.Attack += saveData.Book[num].Add[a].Num[saveData.Book[num].Level];
                            break;
                        case "防御":
                            saveData.Character.Defend += saveData.Book[num].Add[a].Num[saveData.Book[num].Level];
                            break;
                        case "速度":
                            saveData.Character.Speed += saveData.Book[num].Add[a].Num[saveData.Book[num].Level];
                            break;
                        case "拳掌":
                            saveData.Character.Quan += (int)saveData.Book[num].Add[a].Num[saveData.Book[num].Level];
                            break;
                        case "刀剑":
                            saveData.Character.Dao += (int)saveData.Book[num].Add[a].Num[saveData.Book[num].Level];
                            break;
                        case "棍棒":
                            saveData.Character.Gun += (int)saveData.Book[num].Add[a].Num[saveData.Book[num].Level];
                            break;
                        case "暗器":
                            saveData.Character.Anqi += (int)saveData.Book[num].Add[a].Num[saveData.Book[num].Level];
                            break;
                        case "内功":
                            saveData.Character.Nei += (int)saveData.Book[num].Add[a].Num[saveData.Book[num].Level];
                            break;
                        case "医术":
                            saveData.Character.Yi += (int)saveData.Book[num].Add[a].Num[saveData.Book[num].Level];
                            break;
                        case "毒术":
                            saveData.Character.Du += (int)saveData.Book[num].Add[a].Num[saveData.Book[num].Level];
                            break;
                        case "善恶":
                            saveData.Character.Good += (int)saveData.Book[num].Add[a].Num[saveData.Book[num].Level];
                            break;
                        case "暴击":
                            saveData.Character.Crit += saveData.Book[num].Add[a].Num[saveData.Book[num].Level];
                            break;
                        case "暴伤":
                            saveData.Character.Critdemage += saveData.Book[num].Add[a].Num[saveData.Book[num].Level];
                            break;
                        case "闪避":
                            saveData.Character.Dodge += saveData.Book[num].Add[a].Num[saveData.Book[num].Level];
                            break;
                    }
                }
                // Level is still the pre-increment value here, so this fires on the purchase that
                // fills the last level. For example, with Use.Length 3 it fires when buying at
                // Level 2. It grants Learn only if a skill of that name exists in gameData.Skill.
                if (saveData.Book[num].Level == saveData.Book[num].Use.Length - 1 && saveData.Book[num].Learn != string.Empty)
                {
                    bool f = false;
                    for (int a = 0; a < gameData.Skill.Count; a++)
                    {
                        if (gameData.Skill[a].Name == saveData.Book[num].Learn)
                        {
                            f = true;
                        }
                    }
                    if (f)
                    {
                        AddSkill(saveData.Book[num].Learn);
                    }
                }
                // Incrementing after the bonuses and skill check keeps all three reading the same
                // level, then the panel is redrawn to show it.
                saveData.Book[num].Level++;
                CreateItem(presentpanel);
            }
            else if (failreason == 1)
            {
                InfoShow("技能点不足！");
            }
            else if (failreason == 2)
            {
                InfoShow("不满足学习条件！");
            }
        }
        else
        {
            InfoShow("秘籍已达到最高等级！");
        }

    }

    /// <summary>
    /// Adds the skill id parsed from the object name to the fighting list, capped at 20 entries.
    /// </summary>
    void SkillUse(GameObject g)
    {
        if (saveData.Character.Skill.Count < 20)
        {
            saveData.Character.Skill.Add(int.Parse(g.name));
            CreateItem(presentpanel);
        }
        else
        {
            InfoShow("最多只能同时出战20个武功！");
        }
    }

    void SkillUnUse(GameObject g)
    {
        // List.Remove drops only the first matching id and does nothing if the id is absent.
        saveData.Character.Skill.Remove(int.Parse(g.name));
        CreateItem(presentpanel);
    }



    /// <summary>
    /// Opens either the buy dialog (names containing "Market") or the sell dialog (names with
    /// "Depot" stripped to a goods name). gongjuren holds the selected index for whichever slider
    /// handler follows.
    /// </summary>
    void UseAction(GameObject a)
    {
        if (a.name.Contains("Market"))
        {
            string name = a.name;
            // For the buy branch, gongjuren is an index into MarketGoods, parsed from the digits
            // after "Market".
            gongjuren = int.Parse(name.Replace("Market", string.Empty));

            PanelMarket.transform.GetChild(9).gameObject.SetActive(true);

            PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value = 0;

            int num = 0;
            // The slider maximum is whichever is smaller: what the money can pay for, or the free
            // depot space. For example, Money 100 at price 30 affords 3 (integer division). With 8
            // of 10 depot slots used, 3 + 8 = 11 > 10, so the maximum becomes 10 − 8 = 2.
            if (saveData.Character.Money / saveData.MarketGoods[gongjuren].Num + MarketNum() > saveData.Depotnum)
            {
                num = saveData.Depotnum - MarketNum();
            }
            else
            {
                num = saveData.Character.Money / saveData.MarketGoods[gongjuren].Num;
            }
            PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().maxValue = num;
            PanelMarket.transform.GetChild(9).GetChild(0).GetComponent<Text>().text = "购买：0\n花费：0";
        }
        else
        {
            Tmp = a.gameObject;
            bool flag = false;
            string name = a.name;
            // For the sell branch, gongjuren becomes a DepotGoods index. If names repeat, the last
            // match wins.
            for (int a1 = 0; a1 < saveData.DepotGoods.Count; a1++)
            {
                if (saveData.DepotGoods[a1].Name == name.Replace("Depot", string.Empty))
                {
                    gongjuren = a1;
                }
            }
            // Goods can only be sold if today's market lists the same name. The slider then caps
            // at the quantity held.
            for (int b = 0; b < saveData.MarketGoods.Count; b++)
            {
                if (saveData.DepotGoods[gongjuren].Name == saveData.MarketGoods[b].Name)
                {
                    flag = true;
                    PanelMarket.transform.GetChild(10).gameObject.SetActive(true);
                    PanelMarket.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<Slider>().value = 0;
                    PanelMarket.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<Slider>().maxValue = saveData.DepotGoods[gongjuren].Num;
                    PanelMarket.transform.GetChild(10).GetChild(0).GetComponent<Text>().text = "出售：0\n获得：0";
                }
            }

            if (!flag)
            {
                InfoShow("没有此商品的需求！");
            }
        }
    }

    /// <summary>
    /// Advances the hour on a 0–23 clock. Overflow rolls to the next day and keeps the remainder:
    /// with Time 20 and num 6, 26 &gt; 23, so Day goes up by one and Time becomes 6 − (24 − 20) =
    /// 2.
    /// </summary>
    public void AddTime(int num)
    {
        if (num + saveData.Time <= 23)
        {
            saveData.Time += num;
        }
        else
        {
            saveData.Day++;
            saveData.Time = num - (24 - saveData.Time);
        }
    }

    /// <summary>
    /// Starts a day: shows the day banner and records the day in Saveday. It resets the rumour
    /// allowance to 10 for NewsNew to count down, then regenerates bounties and market prices.
    /// </summary>
    public void NewDay()
    {
        PanelEvery.SetActive(true);
        PanelEvery.transform.GetChild(0).GetComponent<Text>().text = "<size=100>第" + saveData.Day + "天</size>" + "\n市场货物已更新\n公告栏悬赏已更新\n传闻数量已刷新";
        saveData.Saveday = saveData.Day;
        saveData.Newsnum = 10;
        XuanShangNew();
        MarketNew();
    }

    void XuanShangShow()
    {
        PanelXuanShang.SetActive(true);
        // Clears the old entries before rebuilding. Each new entry's name is its index in
        // saveData.Xuanshang, which XuanShangReceive and XuanShangComplete parse back.
        for (int a = 0; a < PanelXuanShang.transform.GetChild(2).GetChild(0).GetChild(0).childCount; a++)
        {
            Destroy(PanelXuanShang.transform.GetChild(2).GetChild(0).GetChild(0).GetChild(a).gameObject);
        }
        for (int a = 0; a < saveData.Xuanshang.Count; a++)
        {
            GameObject tmp = (GameObject)Resources.Load("XuanShang", typeof(GameObject));
            GameObject g = Instantiate(tmp, PanelXuanShang.transform.GetChild(2).GetChild(0).GetChild(0));
            g.name = string.Empty + a;
            string reward = string.Empty;
            for (int b = 0; b < saveData.Xuanshang[a].Reward.Count; b++)
            {
                // Price is used as a reward type code here: 3, 4 and 7 are the same codes
                // XuanShangComplete pays out as money, fame and experience. Other codes are not
                // shown.
                switch (saveData.Xuanshang[a].Reward[b].Price)
                {
                    case 3:
                        reward += " 金钱+" + saveData.Xuanshang[a].Reward[b].Num;
                        break;
                    case 4:
                        reward += " 声望+" + saveData.Xuanshang[a].Reward[b].Num;
                        break;
                    case 7:
                        reward += " 经验+" + saveData.Xuanshang[a].Reward[b].Num;
                        break;
                }
            }

            g.transform.GetChild(0).GetComponent<Text>().text = "悬赏：" + saveData.Xuanshang[a].Name;
            // Step is the progress count. Kind holds the target count as a string, which
            // XuanShangComplete parses.
            g.transform.GetChild(1).GetComponent<Text>().text = "目标数：" + saveData.Xuanshang[a].Step + "/" + saveData.Xuanshang[a].Kind;
            g.transform.GetChild(2).GetComponent<Text>().text = "奖励：" + reward;
            // "进行中" is the state set on accepting, and gets only the complete button (child 4).
            // "未接受" is the state new bounties start in, and gets only the accept button (child 3).
            // Any other state, such as "已完成" after completion, shows neither button.
            if (saveData.Xuanshang[a].State == "进行中")
            {
                // The lambda captures g, so each button acts on its own entry even though the loop
                // variable changes.
                g.transform.GetChild(4).GetComponent<Button>().onClick.AddListener(() => XuanShangComplete(g.gameObject));
                g.transform.GetChild(3).gameObject.SetActive(false);
            }
            else if (saveData.Xuanshang[a].State == "未接受")
            {
                g.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() => XuanShangReceive(g.gameObject));
                g.transform.GetChild(4).gameObject.SetActive(false);
            }
            else
            {
                g.transform.GetChild(1).GetComponent<Text>().text = "目标数：已完成悬赏";
                g.transform.GetChild(3).gameObject.SetActive(false);
                g.transform.GetChild(4).gameObject.SetActive(false);
            }
        }
    }

    void XuanShangReceive(GameObject g)
    {
        // Marks the bounty accepted and rebuilds the panel so its buttons swap.
        saveData.Xuanshang[int.Parse(g.name)].State = "进行中";
        XuanShangShow();
    }

    void XuanShangComplete(GameObject g)
    {
        // Pays out only once progress reaches the parsed target. It then marks the bounty "已完成" so
        // the rebuilt entry loses its buttons.
        if (saveData.Xuanshang[int.Parse(g.name)].Step >= int.Parse(saveData.Xuanshang[int.Parse(g.name)].Kind))
        {
            for (int a = 0; a < saveData.Xuanshang[int.Parse(g.name)].Reward.Count; a++)
            {
                switch (saveData.Xuanshang[int.Parse(g.name)].Reward[a].Price)
                {
                    case 3:
                        AddMoney(saveData.Xuanshang[int.Parse(g.name)].Reward[a].Num);
                        break;
                    case 4:
                        AddFame(saveData.Xuanshang[int.Parse(g.name)].Reward[a].Num);
                        break;
                    case 7:
                        AddExp(saveData.Xuanshang[int.Parse(g.name)].Reward[a].Num);
                        break;
                }
            }
            saveData.Xuanshang[int.Parse(g.name)].State = "已完成";
            XuanShangShow();
        }
        else
        {
            InfoShow("未达到目标！");
        }
    }

    /// <summary>
    /// Replaces the day's bounties. Each bounty still "进行中" when the list is discarded costs 5
    /// fame.
    /// </summary>
    void XuanShangNew()
    {
        for (int a = 0; a < saveData.Xuanshang.Count; a++)
        {
            if (saveData.Xuanshang[a].State == "进行中")
            {
                AddFame(-5);
            }
        }
        saveData.Xuanshang = new List<Mission>();

        string[] npc = new string[] { "木头人", "蜘蛛", "黑虎", "黑虎王", "强盗", "强盗王", "飞龙寨帮众", "飞龙寨主", "幼年野猪", "成年野猪", "野猪王", "田剥光" };
        List<int> n = new List<int>();
        for (int a = 0; a < npc.Length; a++)
        {
            // A target qualifies when its level is within 10 of the player's, inclusive. For
            // example, a level-20 player gets NPCs of level 10 through 30.
            if (gameData.Npc[WhatNpc(npc[a])].Level - 10 <= saveData.Character.Level && saveData.Character.Level <= gameData.Npc[WhatNpc(npc[a])].Level + 10)
            {
                n.Add(WhatNpc(npc[a]));
            }
        }

        string[] nu = new string[] { };
        // Random.Range with ints excludes the maximum, so this makes 2 to 4 bounties, each needing
        // 5 to 10 kills.
        int r = Random.Range(2, 5);
        for (int a = 0; a < r; a++)
        {
            int x = Random.Range(0, n.Count);
            int y = n[x];
            int num = Random.Range(5, 11);
            List<DepotGoods> re = new List<DepotGoods>();
            // Rewards scale with target level L and count num. For example, L = 9 and num = 6 give
            // money 10 × 15 × 6 = 900 plus 0–4, fame (int)(1.4 × 3 + 1 or 2) = 5 or 6, and
            // experience 10 × 35 × 6 = 2100.
            re.Add(new DepotGoods(string.Empty, 3, (gameData.Npc[y].Level + 1) * 15 * num + Random.Range(0, 5)));
            re.Add(new DepotGoods(string.Empty, 4, (int)((gameData.Npc[y].Level + 5) / 10f * (num / 2f) + Random.Range(1, 3))));
            re.Add(new DepotGoods(string.Empty, 7, (gameData.Npc[y].Level + 1) * 35 * num));
            saveData.Xuanshang.Add(new Mission(gameData.Npc[y].Name, string.Empty + num, "未接受", 0, nu, re));
            // Picked targets are removed so bounties differ, but the last candidate is kept. With
            // one candidate left, later bounties can repeat it.
            if (n.Count > 1)
            {
                n.RemoveAt(x);
            }
        }
    }

    /// <summary>
    /// Returns the index of the last saveData.Npc whose name matches, or -1 when none does.
    /// </summary>
    int HasNpc(string a)
    {
        int result = -1;
        for (int b = 0; b < saveData.Npc.Count; b++)
        {
            if (saveData.Npc[b].Name == a)
            {
                result = b;
            }
        }
        return result;
    }

    /// <summary>
    /// Spends one rumour: an NPC reachable from the maps listed in Map[0] gains a random item, and
    /// the player is told. When Newsnum has reached 0, only a message is shown.
    /// </summary>
    void NewsNew()
    {
        if (saveData.Newsnum <= 0)
        {
            InfoShow("现在没有什么传闻……");
        }
        else
        {
            List<int> n = new List<int>();
            // Map[0].Content is read as a list of map names. Each listed map's Content entries
            // that name a saved NPC are collected. An NPC found in several maps is added once per
            // map, which raises its chance of being picked.
            for (int a = 0; a < gameData.Map[0].Content.Count; a++)
            {
                for (int b = 0; b < gameData.Map.Count; b++)
                {
                    if (gameData.Map[0].Content[a] == gameData.Map[b].Name)
                    {
                        for (int c = 0; c < gameData.Map[b].Content.Count; c++)
                        {
                            if (HasNpc(gameData.Map[b].Content[c]) != -1)
                            {
                                n.Add(HasNpc(gameData.Map[b].Content[c]));
                            }
                        }
                    }
                }
            }

            List<int> whiteitems = new List<int>();
            List<int> limeitems = new List<int>();
            List<int> cyanitems = new List<int>();
            List<int> purpleitems = new List<int>();
            List<int> reditems = new List<int>();
            List<int> orangeitems = new List<int>();
            // Items are bucketed by Rarity string; rarities outside these six never appear in
            // rumours.
            for (int a = 0; a < gameData.Item.Count; a++)
            {
                if (gameData.Item[a].Rarity == "white")
                {
                    whiteitems.Add(a);
                }
                else if (gameData.Item[a].Rarity == "lime")
                {
                    limeitems.Add(a);
                }
                else if (gameData.Item[a].Rarity == "cyan")
                {
                    cyanitems.Add(a);
                }
                else if (gameData.Item[a].Rarity == "purple")
                {
                    purpleitems.Add(a);
                }
                else if (gameData.Item[a].Rarity == "red")
                {
                    reditems.Add(a);
                }
                else if (gameData.Item[a].Rarity == "orange")
                {
                    orangeitems.Add(a);
                }
            }

            // One roll picks the rarity: orange below 0.04 (4%), red 0.04–0.1 (6%), purple
            // 0.1–0.18 (8%), cyan 0.18–0.28 (10%), lime 0.28–0.55 (27%), and white for the
            // remaining 45%.
            float i = Random.Range(0f, 1f);
            int q = 0;
            int n1 = 0;
            if (i < 0.04f)
            {
                q = orangeitems[Random.Range(0, orangeitems.Count)];
                // An orange item comes as a pair only 2% of the time, otherwise singly. For red
                // the pair chance is 5%.
                if (Random.Range(0f, 1f) < 0.02f)
                {
                    n1 = 2;
                }
                else
                {
                    n1 = 1;
                }
            }
            else if (i < 0.1f)
            {
                q = reditems[Random.Range(0, reditems.Count)];
                if (Random.Range(0f, 1f) < 0.05f)
                {
                    n1 = 2;
                }
                else
                {
                    n1 = 1;
                }
            }
            else if (i < 0.18f)
            {
                q = purpleitems[Random.Range(0, purpleitems.Count)];
                // Nested Range calls skew counts toward 1. For example, this gives 1 or 2,
                // mostly 1, because the exclusive upper bound is itself random.
                n1 = Random.Range(1, Random.Range(1, Random.Range(1, 5)));
            }
            else if (i < 0.28f)
            {
                q = cyanitems[Random.Range(0, cyanitems.Count)];
                // Inner Range(1,4) gives 1–3. Unity's int Range returns the minimum when both
                // bounds are equal, so the outer call gives 1 or 2.
                n1 = Random.Range(1, Random.Range(1, 4));
            }
            else if (i < 0.55f)
            {
                q = limeitems[Random.Range(0, limeitems.Count)];
                // Range(2,6) gives 2–5, Range(2, that) gives 2–4, and Range(1, that) gives a count
                // of 1–3.
                n1 = Random.Range(1, Random.Range(2, Random.Range(2, 6)));
            }
            else
            {
                q = whiteitems[Random.Range(0, whiteitems.Count)];
                // Bounds shrink step by step: 4–7, then 3–6, then 2–5, giving a final count of 1–4
                // weighted toward the low end.
                n1 = Random.Range(1, Random.Range(2, Random.Range(3, Random.Range(4, 8))));
            }
            int num = n[Random.Range(0, n.Count)];
            // The item goes into that NPC's saved inventory, so the rumour is true in play.
            saveData.Npc[num].Item.Add(new BattleItem(gameData.Item[q].Name, n1));
            InfoShow("听说" + saveData.Npc[num].Name + "获得了" + n1 + "个" + ColorItemName(gameData.Item[q].Name));
            saveData.Newsnum--;
        }
    }

    /// <summary>
    /// Rebuilds today's market from five distinct goods drawn from the first eight gameData.Goods
    /// entries. Removing each chosen index from t1 prevents repeats.
    /// </summary>
    void MarketNew()
    {
        List<int> t1 = new List<int>();
        // flag caps how many goods can get an unusual price at 4 per day. Once it runs out, the
        // remaining goods all get a normal price.
        int flag = 4;
        for (int a = 0; a < 8; a++)
        {
            t1.Add(a);
        }
        saveData.MarketGoods = new List<LimitNum>();
        for (int a = 0; a < 5; a++)
        {
            int x = t1[Random.Range(0, t1.Count)];
            float b = Random.Range(0f, 1f);
            int c = 0;
            float d = 0f;
            float e = 0f;
            // d is the chance of a price spike and e − d the chance of a slump. For example, 米 has
            // d = 0.3 and e = 0.6, giving 30% spike, 30% slump and 40% near base. A name with no
            // case keeps d = e = 0 and always prices near base.
            switch (gameData.Goods[x].Name)
            {
                case "米":
                    d = 0.3f;
                    e = 0.6f;
                    break;
                case "纸张":
                    d = 0.15f;
                    e = 0.45f;
                    break;
                case "茶叶":
                    d = 0.25f;
                    e = 0.5f;
                    break;
                case "胭脂":
                    d = 0.3f;
                    e = 0.45f;
                    break;
                case "丝绸":
                    d = 0.15f;
                    e = 0.4f;
                    break;
                case "名酒":
                    d = 0.3f;
                    e = 0.6f;
                    break;
                case "首饰":
                    d = 0.15f;
                    e = 0.4f;
                    break;
                case "古玩":
                    d = 0.03f;
                    e = 0.5f;
                    break;
            }
            if (flag > 0 && b < d)
            {
                switch (gameData.Goods[x].Name)
                {
                    case "米":
                        // A spike multiplies the base price by a per-good range. For example, 米 at
                        // base 100 lands between 150 and 200 after truncation.
                        c = (int)(gameData.Goods[x].Num * Random.Range(1.5f, 2f));
                        break;
                    case "纸张":
                        c = (int)(gameData.Goods[x].Num * Random.Range(1.8f, 2.4f));
                        break;
                    case "茶叶":
                        c = (int)(gameData.Goods[x].Num * Random.Range(1.3f, 1.6f));
                        break;
                    case "胭脂":
                        c = (int)(gameData.Goods[x].Num * Random.Range(1.2f, 1.5f));
                        break;
                    case "丝绸":
                        c = (int)(gameData.Goods[x].Num * Random.Range(1.45f, 1.9f));
                        break;
                    case "名酒":
                        c = (int)(gameData.Goods[x].Num * Random.Range(1.35f, 1.65f));
                        break;
                    case "首饰":
                        c = (int)(gameData.Goods[x].Num * Random.Range(1.3f, 2f));
                        break;
                    case "古玩":
                        c = (int)(gameData.Goods[x].Num * Random.Range(1.5f, 2.6f));
                        break;
                }
                flag--;
            }
            else if (flag > 0 && b < e)
            {
                // A slump gives 40–80% of base, and a normal day 95–105%, for every good alike.
                c = (int)(gameData.Goods[x].Num * Random.Range(0.4f, 0.8f));
                flag--;
            }
            else
            {
                c = (int)(gameData.Goods[x].Num * Random.Range(0.95f, 1.05f));
            }
            saveData.MarketGoods.Add(new LimitNum(gameData.Goods[x].Name, c));
            t1.Remove(x);
        }
    }

    /// <summary>
    /// Sums units held across all depot goods; UseAction compares this against Depotnum as space
    /// already used.
    /// </summary>
    int MarketNum()
    {
        int result = 0;
        for (int a = 0; a < saveData.DepotGoods.Count; a++)
        {
            result += saveData.DepotGoods[a].Num;
        }
        return result;
    }

    /// <summary>
    /// Builds a news text from today's prices against each good's base price. A price at least 2×
    /// base adds that good's rise line, and one at or below (int)(0.6 × base) adds its fall line.
    /// For example, base 100 reports rises from 200 and falls at 60 or below. Spikes for 茶叶, 胭脂 and
    /// 名酒 top out below 2× in MarketNew, so those goods can only produce fall lines.
    /// </summary>
    public void MarketDetail()
    {
        string s = string.Empty;
        for (int a = 0; a < saveData.MarketGoods.Count; a++)
        {
            for (int b = 0; b < gameData.Goods.Count; b++)
            {
                if (saveData.MarketGoods[a].Name == gameData.Goods[b].Name)
                {
                    if (saveData.MarketGoods[a].Num >= gameData.Goods[b].Num * 2)
                    {
                        switch (saveData.MarketGoods[a].Name)
                        {
                            case "米":
                                s += "\n江南地区水灾严重，粮食严重减产，<color=orange>米</color>价水涨船高。\n";
                                break;
                            case "纸张":
                                s += "\n当朝文学大家的作品甫一问世，豪贵之家竞相传写，一时间<color=orange>纸张</color>供不应求，洛阳纸贵。\n";
                                break;
                            case "茶叶":
                                s += "\n阴雨连绵耽误茶农采茶，<color=orange>茶叶</color>产量不足，价格上涨。\n";
                                break;
                            case "胭脂":
                                s += "\n西湖举办洛神大会，吸引无数女子参加，<color=orange>胭脂</color>商人趁机提价。\n";
                                break;
                            case "丝绸":
                                s += "\n能人刺绣，技艺精湛，产品出口名扬海外，<color=orange>丝绸</color>产业蓬勃发展。\n";
                                break;
                            case "名酒":
                                s += "\n借问酒家何处有，牧童遥指杏花村。酒文化深入人心，一壶<color=orange>名酒</color>就能卖出好价。\n";
                                break;
                            case "首饰":
                                s += "\n奢侈之风盛行，女子以披金戴银为美，<color=orange>首饰</color>价格大涨。\n";
                                break;
                            case "古玩":
                                s += "\n当今圣上爱好古董，号令天下收集进贡，大量古董被征收入宫，<color=orange>古玩</color>市价大涨。\n";
                                break;
                        }
                    }
                    else if (saveData.MarketGoods[a].Num <= (int)(gameData.Goods[b].Num * 0.6f))
                    {
                        switch (saveData.MarketGoods[a].Name)
                        {
                            case "米":
                                s += "\n新任巡察使上任之初，体恤民情，开闸放粮，<color=red>米</color>价大跌。\n";
                                break;
                            case "纸张":
                                s += "\n黄土高原的树林遭到大肆开发，大量<color=red>纸张</color>涌入市场，供大于求，纸价下跌。\n";
                                break;
                            case "茶叶":
                                s += "\n西方洋人在坊市大量收茶，引得世人投资茶市场，但洋人采购有限，造成<color=red>茶叶</color>大量堆积，价格下跌。\n";
                                break;
                            case "胭脂":
                                s += "\n东施效颦引得众人反感，<color=red>胭脂</color>等化妆品亦被嫌弃，商人纷纷降价处理。\n";
                                break;
                            case "丝绸":
                                s += "\n朴素之风在豪贵之家兴起，大户多穿粗布短褐，<color=red>丝绸</color>需求急剧下降，商人无奈降价。\n";
                                break;
                            case "名酒":
                                s += "\n各地名酒商家竞争激烈，不择手段者往酒里大幅掺水，买家品之如同白水，纷纷改从家庭作坊购买米酒，<color=red>名酒</color>一时无人问津。\n";
                                break;
                            case "首饰":
                                s += "\n南洋运来大量珍珠宝石，寻常金银<color=red>首饰</color>与之相比黯然失色，无力与之竞争，只能降价。\n";
                                break;
                            case "古玩":
                                s += "\n前朝大墓被无意发掘，无数古董流传出来，<color=red>古玩</color>市场受到冲击。\n";
                                break;
                        }
                    }
                }
            }
        }
        // An empty result means no good crossed either threshold, so a calm-market line is shown
        // instead.
        if (s == string.Empty)
        {
            s = "\n今天市场平稳。";
        }

        PanelMarket.transform.GetChild(7).gameObject.SetActive(true);
        PanelMarket.transform.GetChild(7).GetChild(2).GetComponent<Text>().text = s;
    }
}
