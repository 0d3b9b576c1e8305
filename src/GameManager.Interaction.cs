/*
 * Drives the NPC and inventory interaction UI of this GameManager part: it fills an NPC detail
 * panel, opens the interaction panel and records the targeted saveData.Npc entry, then builds
 * grids of cells for trade, gift, steal, battle skill and battle item modes. InterectAction stores
 * the mode in interectname, which ShowUI and ShowBox both read to choose the panel, the cell
 * contents and the button actions. Each cell's GameObject name carries an index that the
 * description and trade handlers later parse back with int.Parse. NpcInterect has to run before
 * trade or steal so that npcindex points at the right NPC. A purchase runs TradeAction, then
 * TradeChange as the slider moves, then TradeConfim.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class GameManager : MonoBehaviour
{
    /* 显示npc对话
     * 在panel中显示npc全部信息
     */
    private void NpcDescription(GameObject place)
    {
        //使显示
        this.PanelNpcDescription.SetActive(true);
        //查找对话npc下标
        int index = 0;
        // The clicked place's name goes through WhatMap to a Map entry, and that entry's Name is
        // matched against each NPC's Name. The loop does not stop at the first hit, so the last
        // matching NPC wins; if nothing matches, index stays 0 and the first NPC is shown.
        for (int i = 0; i < this.saveData.Npc.Count; i++)
        {
            if (this.saveData.Npc[i].Name == this.gameData.Map[WhatMap(place.name)].Name)
            {
                index = i;
            }
        }
        //图片
        this.PanelNpcDescription.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load("Npc" + this.saveData.Npc[index].Name, typeof(Sprite)) as Sprite;
        //名字
        this.PanelNpcDescription.transform.GetChild(1).GetComponent<Text>().text = "名字：" + "<color=" + this.saveData.Npc[index].Rarity + ">" + this.saveData.Npc[index].Name + "</color>";
        //种类和等级
        this.PanelNpcDescription.transform.GetChild(2).GetComponent<Text>().text = "种类：" + this.saveData.Npc[index].Kind + "\n" + "等级：" + this.saveData.Npc[index].Level;
        //状态
        this.PanelNpcDescription.transform.GetChild(3).GetChild(0).GetComponent<Text>().text = "生命：" + this.saveData.Npc[index].Hp;
        // Every stat line sits under child 3 of the panel in a fixed order (0 to 14), so the
        // prefab's child order must match these indices.
        this.PanelNpcDescription.transform.GetChild(3).GetChild(1).GetComponent<Text>().text = "内力：" + this.saveData.Npc[index].Mp;
        this.PanelNpcDescription.transform.GetChild(3).GetChild(2).GetComponent<Text>().text = "攻击：" + this.saveData.Npc[index].Attack;
        this.PanelNpcDescription.transform.GetChild(3).GetChild(3).GetComponent<Text>().text = "防御：" + this.saveData.Npc[index].Defend;
        this.PanelNpcDescription.transform.GetChild(3).GetChild(4).GetComponent<Text>().text = "速度：" + this.saveData.Npc[index].Speed;
        // Crit, Critdemage and Dodge are held as fractions and multiplied by 100 for display as a
        // percentage, so a stored value of 0.2 appears as 20%.
        this.PanelNpcDescription.transform.GetChild(3).GetChild(5).GetComponent<Text>().text = "暴击：" + this.saveData.Npc[index].Crit * 100 + "%";
        this.PanelNpcDescription.transform.GetChild(3).GetChild(6).GetComponent<Text>().text = "暴伤：" + this.saveData.Npc[index].Critdemage * 100 + "%";
        this.PanelNpcDescription.transform.GetChild(3).GetChild(7).GetComponent<Text>().text = "闪避：" + this.saveData.Npc[index].Dodge * 100 + "%";
        this.PanelNpcDescription.transform.GetChild(3).GetChild(8).GetComponent<Text>().text = "拳掌：" + this.saveData.Npc[index].Quan;
        this.PanelNpcDescription.transform.GetChild(3).GetChild(9).GetComponent<Text>().text = "刀剑：" + this.saveData.Npc[index].Dao;
        this.PanelNpcDescription.transform.GetChild(3).GetChild(10).GetComponent<Text>().text = "棍棒：" + this.saveData.Npc[index].Gun;
        this.PanelNpcDescription.transform.GetChild(3).GetChild(11).GetComponent<Text>().text = "暗器：" + this.saveData.Npc[index].An;
        this.PanelNpcDescription.transform.GetChild(3).GetChild(12).GetComponent<Text>().text = "内功：" + this.saveData.Npc[index].Nei;
        this.PanelNpcDescription.transform.GetChild(3).GetChild(13).GetComponent<Text>().text = "医术：" + this.saveData.Npc[index].Yi;
        this.PanelNpcDescription.transform.GetChild(3).GetChild(14).GetComponent<Text>().text = "毒术：" + this.saveData.Npc[index].Du;
        //善恶，声望和好感
        this.PanelNpcDescription.transform.GetChild(4).GetComponent<Text>().text = "善恶：" + this.saveData.Npc[index].Good + "\n" + "声望：" + this.saveData.Npc[index].Fame + "\n" + "好感：" + this.saveData.Npc[index].Feeling;
        //装备
        string str = string.Empty;
        // Each list below is joined into one space-separated string; an empty list leaves only the
        // label text.
        for (int i = 0; i < this.saveData.Npc[index].Equip.Count; i++)
        {
            str = str + this.saveData.Npc[index].Equip[i] + " ";
        }
        this.PanelNpcDescription.transform.GetChild(5).GetComponent<Text>().text = "装备：" + str;
        //秘籍
        str = string.Empty;
        for (int i = 0; i < this.saveData.Npc[index].Book.Count; i++)
        {
            // Name and level are joined with no separator, so a book called X at level 3 reads "X3
            // ".
            str = str + this.saveData.Npc[index].Book[i].Name + this.saveData.Npc[index].Book[i].Level + " ";
        }
        this.PanelNpcDescription.transform.GetChild(6).GetComponent<Text>().text = "秘籍：" + str;
        //技能
        str = string.Empty;
        for (int i = 0; i < this.saveData.Npc[index].Skill.Count; i++)
        {
            str = str + this.saveData.Npc[index].Skill[i].Name + this.saveData.Npc[index].Skill[i].Level + " ";
        }
        this.PanelNpcDescription.transform.GetChild(7).GetComponent<Text>().text = "技能：" + str;
        //道具
        str = string.Empty;
        for (int i = 0; i < this.saveData.Npc[index].Item.Count; i++)
        {
            // Items are shown as name*count, for example "三七*5 ".
            str = str + this.saveData.Npc[index].Item[i].Name + "*" + this.saveData.Npc[index].Item[i].Num + " ";
        }
        // The NPC's Item list is the same list that the steal grid in ShowUI lists.
        this.PanelNpcDescription.transform.GetChild(8).GetComponent<Text>().text = "可偷窃物品：" + str;
    }

    /* 显示npc交互
     * 打开交互面板并记录交互npc下标
     */
    private void NpcInterect(GameObject place)
    {
        //使显示
        this.PanelInterect.SetActive(true);
        //查找交互npc下标
        int index = 0;
        // Uses the same last-match lookup as NpcDescription, with index 0 as the fallback when no
        // name matches.
        for (int i = 0; i < this.saveData.Npc.Count; i++)
        {
            if (this.saveData.Npc[i].Name == this.gameData.Map[WhatMap(place.name)].Name)
            {
                index = i;
            }
        }
        // The trade checks and the steal panel index saveData.Npc with it.
        this.npcindex = index;
    }

    //展示消息
    private void MessageShow(string str)
    {
        // Each message is a new instance of the Message prefab loaded from Resources, parented
        // under the scroll content.
        GameObject message = Resources.Load("Message", typeof(GameObject)) as GameObject;
        GameObject messageinfo = Instantiate(message, GameObject.Find("Canvas/HomeScreen/PanelBasic/Message/Image/Content").transform);
        //消息内容编辑
        messageinfo.GetComponent<Text>().text = str;
        //限制消息显示数量
        if (GameObject.Find("Canvas/HomeScreen/PanelBasic/Message/Image/Content").transform.childCount > 20)
        {
            // The check runs after the new line is added, so a count of 21 removes the oldest
            // child at index 0 and the log stays at 20 lines.
            Destroy(GameObject.Find("Canvas/HomeScreen/PanelBasic/Message/Image/Content").transform.GetChild(0).gameObject);
        }
    }

    /*显示交互物品
     */
    public void InterectAction(string str)
    {
        // The mode is stored before any checks run, so a refused trade still leaves interectname
        // set to "trade".
        this.interectname = str;
        if (str == "trade")
        {
            //好感度不足
            if (this.saveData.Npc[this.npcindex].Feeling < -40)
            {
                // NPCs with feeling below -40 refuse to trade; -40 itself is still allowed.
                InfoShow("好感度过低，不能交易！");
            }
            //商人 kind
            else if (this.saveData.Npc[this.npcindex].Kind == "商人")
            {
                // The goods list is rebuilt on each trade request from the NPC's name; an NPC of
                // kind 商人 whose name has no case below gets an empty list and an empty trade grid.
                this.trades = new List<string>();
                //根据npc名字确定商品
                switch (this.saveData.Npc[this.npcindex].Name)
                {
                    case ("赤脚医生"):
                        this.trades.Add("小还丹");
                        this.trades.Add("承气饮");
                        this.trades.Add("黄连解毒丸");
                        this.trades.Add("三七");
                        this.trades.Add("山药");
                        break;
                    case ("迎福客栈掌柜"):
                        this.trades.Add("咸鱼干");
                        this.trades.Add("臭豆腐");
                        this.trades.Add("锅巴");
                        this.trades.Add("点心");
                        this.trades.Add("火腿");
                        this.trades.Add("米粥");
                        this.trades.Add("米酒");
                        break;
                    case ("铁匠铺老板"):
                        this.trades.Add("劣质的生铁");
                        this.trades.Add("普通的生铁");
                        this.trades.Add("较好的生铁");
                        break;
                    case ("药铺老板"):
                        this.trades.Add("小还丹");
                        this.trades.Add("承气饮");
                        this.trades.Add("黄连解毒丸");
                        this.trades.Add("金疮药");
                        this.trades.Add("玉真散");
                        this.trades.Add("三黄宝蜡丸");
                        this.trades.Add("金牛运功散");
                        this.trades.Add("牛黄解毒丸");
                        this.trades.Add("三七");
                        this.trades.Add("山药");
                        this.trades.Add("当归");
                        this.trades.Add("枸杞");
                        break;
                    case ("杂货铺老板"):
                        this.trades.Add("菊花");
                        this.trades.Add("香囊");
                        this.trades.Add("木头");
                        this.trades.Add("劣质的布料");
                        this.trades.Add("普通的布料");
                        this.trades.Add("较好的布料");
                        this.trades.Add("鲅鱼");
                        this.trades.Add("扇贝");
                        this.trades.Add("海胆");
                        break;
                    case ("同福客栈掌柜"):
                        this.trades.Add("火腿");
                        this.trades.Add("米粥");
                        this.trades.Add("酱肉包子");
                        this.trades.Add("蛋炒饭");
                        this.trades.Add("炒面");
                        this.trades.Add("珍珠翡翠白玉汤");
                        this.trades.Add("狗不理包子");
                        this.trades.Add("地三鲜");
                        this.trades.Add("红烧肉");
                        this.trades.Add("叫花鸡");
                        this.trades.Add("麻婆豆腐");
                        this.trades.Add("米酒");
                        this.trades.Add("汾酒");
                        this.trades.Add("杜康酒");
                        this.trades.Add("老白干");
                        break;
                    case ("韦郎君"):
                        this.trades.Add("木头人挂机卡");
                        this.trades.Add("李小渔挂机卡");
                        this.trades.Add("茯苓");
                        this.trades.Add("虎鞭");
                        this.trades.Add("彩票");
                        this.trades.Add("刮刮乐");
                        break;
                    case ("百晓生"):
                        this.trades.Add("西游记");
                        this.trades.Add("水浒传");
                        this.trades.Add("三国演义");
                        this.trades.Add("红楼梦");
                        this.trades.Add("网游天启纵横");
                        break;
                    case ("回春堂老板"):
                        this.trades.Add("小还丹");
                        this.trades.Add("承气饮");
                        this.trades.Add("黄连解毒丸");
                        this.trades.Add("金疮药");
                        this.trades.Add("玉真散");
                        this.trades.Add("三黄宝蜡丸");
                        this.trades.Add("金牛运功散");
                        this.trades.Add("牛黄解毒丸");
                        this.trades.Add("天香断续胶");
                        this.trades.Add("白云熊胆丸");
                        this.trades.Add("九转彤云丹");
                        this.trades.Add("六阳正气丹");
                        this.trades.Add("三七");
                        this.trades.Add("山药");
                        this.trades.Add("当归");
                        this.trades.Add("枸杞");
                        this.trades.Add("牛黄");
                        this.trades.Add("丹参");
                        break;
                    case ("赌场老板"):
                        this.trades.Add("筹码");
                        this.trades.Add("六味帝皇丸");
                        this.trades.Add("大麦茶");
                        this.trades.Add("花茶");
                        this.trades.Add("铁观音");
                        break;
                    case ("老管家"):
                        this.trades.Add("杜康酒");
                        this.trades.Add("老白干");
                        this.trades.Add("桃花酿");
                        this.trades.Add("竹叶青");
                        break;
                }
                // ShowUI reads this.trades, so the list must be filled before this call.
                ShowUI();
            }
            /* 提示非商人 */
            else
            {
                InfoShow("不是商人，无法交易！");
            }
        }
        else
        {
            // Every mode other than trade (gift, steal, battleskill, battleitem) skips the checks
            // and builds its grid directly.
            ShowUI();
        }
    }

    //显示交互面板
    private void ShowUI()
    {
        // Battle modes use PanelBuis and its content at child 3/0/0; the other modes use PanelUis
        // and its content at child 3/1/0.
        if (this.interectname == "battleskill" || this.interectname == "battleitem")
        {
            //初始化面板
            for (int i = 0; i < this.PanelBuis.transform.GetChild(3).GetChild(0).GetChild(0).childCount; i++)
            {
                // Unity's Destroy takes effect at the end of the frame, so childCount does not
                // shrink during this loop and every old cell is removed.
                Destroy(this.PanelBuis.transform.GetChild(3).GetChild(0).GetChild(0).GetChild(i).gameObject);
            }
            this.PanelBuis.SetActive(true);
            if (this.interectname == "battleskill")
            {
                this.PanelBuis.transform.GetChild(1).GetComponent<Text>().text = "技能";
                // Character.Skill holds indices into saveData.Skill.
                for (int i = 0; i < this.saveData.Character.Skill.Count; i++)
                {
                    GameObject itemgrid = Resources.Load("ItemGrid", typeof(GameObject)) as GameObject;
                    GameObject item = Instantiate(itemgrid, this.PanelBuis.transform.GetChild(3).GetChild(0).GetChild(0));
                    int index = 0;
                    // Looks up the index of the first skill with the same name, keeping the last
                    // match; the cell is named with that index, and SkillDescription and
                    // BattleUseSkill read it from grid.name.
                    for (int j = 0; j < this.saveData.Skill.Count; j++)
                    {
                        if (this.saveData.Skill[j].Name == this.saveData.Skill[this.saveData.Character.Skill[i]].Name)
                        {
                            index = j;
                        }
                    }
                    item.name = string.Empty + index;
                    item.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = Resources.Load("Skill" + this.saveData.Skill[this.saveData.Character.Skill[i]].Name, typeof(Sprite)) as Sprite;
                    item.transform.GetChild(1).GetComponent<Text>().text = ColorSkillName(this.saveData.Skill[this.saveData.Character.Skill[i]].Name);
                    // Skills have no count, so the count label is blanked.
                    item.transform.GetChild(2).GetComponent<Text>().text = string.Empty;
                    //添加弹出框
                    item.gameObject.GetComponent<Button>().onClick.AddListener(() => { ShowBox(item.gameObject); });
                }
            }
            else if (this.interectname == "battleitem")
            {
                this.PanelBuis.transform.GetChild(1).GetComponent<Text>().text = "物品";
                // Only 丹药 items with a positive count appear in battle, and each cell's name is
                // the saveData.Item index.
                for (int i = 0; i < this.saveData.Item.Count; i++)
                {
                    if (this.saveData.Item[i].Kind == "丹药" && this.saveData.Item[i].Num > 0)
                    {
                        GameObject itemgrid = Resources.Load("ItemGrid", typeof(GameObject)) as GameObject;
                        GameObject item = Instantiate(itemgrid, this.PanelBuis.transform.GetChild(3).GetChild(0).GetChild(0));
                        item.name = string.Empty + i;
                        item.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = Resources.Load("Item" + this.saveData.Item[i].Name, typeof(Sprite)) as Sprite;
                        item.transform.GetChild(1).GetComponent<Text>().text = ColorItemName(this.saveData.Item[i].Name);
                        item.transform.GetChild(2).GetComponent<Text>().text = string.Empty + this.saveData.Item[i].Num;
                        //添加弹出框
                        item.gameObject.GetComponent<Button>().onClick.AddListener(() => { ShowBox(item.gameObject); });
                    }
                }
            }
        }
        else
        {
            //初始化面板
            for (int i = 0; i < this.PanelUis.transform.GetChild(3).GetChild(1).GetChild(0).childCount; i++)
            {
                Destroy(this.PanelUis.transform.GetChild(3).GetChild(1).GetChild(0).GetChild(i).gameObject);
            }
            // The panel is activated after the old cells are queued for destruction and before the
            // new ones are built.
            this.PanelUis.SetActive(true);
            if (this.interectname == "trade")
            {
                //为交易面板赋值
                this.PanelUis.transform.GetChild(1).GetComponent<Text>().text = "交易栏";
                // Only the header label changes between trade, gift and steal; the content
                // container is shared.
                this.PanelUis.transform.GetChild(3).GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = "商品";
                for (int i = 0; i < this.trades.Count; i++)
                {
                    GameObject itemgrid = Resources.Load("ItemGrid", typeof(GameObject)) as GameObject;
                    GameObject item = Instantiate(itemgrid, this.PanelUis.transform.GetChild(3).GetChild(1).GetChild(0));
                    // Trade cells are named with the gameData.Item index from WhatItem, which
                    // InterectDescription and TradeAction read back to reach the catalogue entry.
                    item.name = string.Empty + WhatItem(this.trades[i]);
                    item.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = Resources.Load("Item" + this.trades[i], typeof(Sprite)) as Sprite;
                    // Rarity goes into a rich-text color tag, so it must be a colour name or hex
                    // value that the Text component understands.
                    item.transform.GetChild(1).GetComponent<Text>().text = "<color=" + this.gameData.Item[WhatItem(this.trades[i])].Rarity + ">" + this.gameData.Item[WhatItem(this.trades[i])].Name + "</color>";
                    item.transform.GetChild(2).GetComponent<Text>().text = string.Empty;
                    //添加弹出框
                    item.gameObject.GetComponent<Button>().onClick.AddListener(() => { ShowBox(item.gameObject); });
                }
            }
            else if (this.interectname == "gift")
            {
                //为礼物面板赋值
                this.PanelUis.transform.GetChild(1).GetComponent<Text>().text = "送礼栏";
                this.PanelUis.transform.GetChild(3).GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = "礼品";
                for (int i = 0; i < this.saveData.Item.Count; i++)
                {
                    // Only 礼物 items the player still holds (Num > 0) can be given.
                    if (this.saveData.Item[i].Kind == "礼物" && this.saveData.Item[i].Num > 0)
                    {
                        GameObject itemgrid = Resources.Load("ItemGrid", typeof(GameObject)) as GameObject;
                        GameObject item = Instantiate(itemgrid, this.PanelUis.transform.GetChild(3).GetChild(1).GetChild(0));
                        // Gift cells are also named with the gameData.Item index, not the
                        // saveData.Item position, so the description panel shows catalogue data.
                        item.name = string.Empty + WhatItem(this.saveData.Item[i].Name);
                        item.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = Resources.Load("Item" + this.saveData.Item[i].Name, typeof(Sprite)) as Sprite;
                        item.transform.GetChild(1).GetComponent<Text>().text = ColorItemName(this.saveData.Item[i].Name);
                        item.transform.GetChild(2).GetComponent<Text>().text = string.Empty + this.saveData.Item[i].Num;
                        //添加弹出框
                        item.gameObject.GetComponent<Button>().onClick.AddListener(() => { ShowBox(item.gameObject); });
                    }
                }
            }
            else if (this.interectname == "steal")
            {
                //为偷窃面板赋值
                this.PanelUis.transform.GetChild(1).GetComponent<Text>().text = "偷窃栏";
                this.PanelUis.transform.GetChild(3).GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = "物品";
                // Lists the items of the NPC chosen by NpcInterect, with the NPC's own counts.
                for (int i = 0; i < this.saveData.Npc[this.npcindex].Item.Count; i++)
                {
                    // Each cell's lambda captures its own loop-local item, so every button opens
                    // the box for its own cell.
                    GameObject itemgrid = Resources.Load("ItemGrid", typeof(GameObject)) as GameObject;
                    GameObject item = Instantiate(itemgrid, this.PanelUis.transform.GetChild(3).GetChild(1).GetChild(0));
                    item.name = string.Empty + WhatItem(this.saveData.Npc[this.npcindex].Item[i].Name);
                    item.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = Resources.Load("Item" + this.saveData.Npc[this.npcindex].Item[i].Name, typeof(Sprite)) as Sprite;
                    item.transform.GetChild(1).GetComponent<Text>().text = ColorItemName(this.saveData.Npc[this.npcindex].Item[i].Name);
                    item.transform.GetChild(2).GetComponent<Text>().text = string.Empty + this.saveData.Npc[this.npcindex].Item[i].Num;
                    //添加弹出框
                    item.gameObject.GetComponent<Button>().onClick.AddListener(() => { ShowBox(item.gameObject); });
                }
            }
        }
    }

    //显示弹出框
    //根据鼠标位置确定显示位置
    private void ShowBox(GameObject grid)
    {
        // The box is placed beside the cursor on the side away from the screen edge nearest the
        // clicked cell.
        Vector3 boxposition = new Vector3();
        //数据
        int a = 0;
        int b = 0;
        // Only widths of 1440 and 1080 get offsets; at any other width a and b stay 0 and the box
        // opens at the cursor.
        if (Screen.width == 1440)
        {
            a = 400;
            b = 260;
        }
        else if (Screen.width == 1080)
        {
            a = 300;
            b = 160;
        }
        //数据更改
        if (grid.transform.position.x <= Screen.width / 2)
        {
            // Example at width 1440: a cell at x = 300 is in the left half (300 <= 720), so a
            // click at (310, 500) puts the box at (710, 240).
            boxposition = new Vector3(Input.mousePosition.x + a, Input.mousePosition.y - b, Input.mousePosition.z);
        }
        else if (grid.transform.position.x > Screen.width / 2)
        {
            // Cells in the right half place the box to the left of the cursor by the same offsets.
            boxposition = new Vector3(Input.mousePosition.x - a, Input.mousePosition.y - b, Input.mousePosition.z);
        }
        this.Box.SetActive(true);
        //初始化面板
        for (int i = 0; i < this.Box.transform.GetChild(1).childCount; i++)
        {
            // Clears the buttons left from the last box before this cell's pair is added.
            Destroy(this.Box.transform.GetChild(1).GetChild(i).gameObject);
        }
        this.Box.transform.GetChild(1).position = boxposition;
        // Two buttons come from the BtnInterect prefab: the first views details, the second does
        // the mode's action.
        Button btninterect = Resources.Load("BtnInterect", typeof(Button)) as Button;
        Button btnchakan = Instantiate(btninterect, this.Box.transform.GetChild(1));
        btnchakan.transform.GetChild(0).GetComponent<Text>().text = "查看";
        // Battle skill and battle item cells hold saveData indices, so they use their own
        // description methods; trade, gift and steal cells hold gameData.Item indices and share
        // InterectDescription.
        if (this.interectname == "battleskill")
        {
            //添加监听
            btnchakan.gameObject.GetComponent<Button>().onClick.AddListener(() => { SkillDescription(grid); });
        }
        else if (this.interectname == "battleitem")
        {
            //添加监听
            btnchakan.gameObject.GetComponent<Button>().onClick.AddListener(() => { ItemDescription(grid); });
        }
        else
        {
            //添加监听
            btnchakan.gameObject.GetComponent<Button>().onClick.AddListener(() => { InterectDescription(grid); });
        }
        // If interectname matches none of the cases below, this second button keeps the prefab's
        // text and has no listener.
        Button BtnTrade = Instantiate(btninterect, this.Box.transform.GetChild(1));
        if (this.interectname == "battleskill")
        {
            BtnTrade.transform.GetChild(0).GetComponent<Text>().text = "施放";
            //添加监听
            BtnTrade.gameObject.GetComponent<Button>().onClick.AddListener(() => { BattleUseSkill(grid); });
        }
        else if (this.interectname == "battleitem")
        {
            BtnTrade.transform.GetChild(0).GetComponent<Text>().text = "使用";
            //添加监听
            BtnTrade.gameObject.GetComponent<Button>().onClick.AddListener(() => { BattleUseItem(grid); });
        }
        else if (this.interectname == "trade")
        {
            // Buying does not happen here; TradeAction opens the quantity slider for this cell.
            BtnTrade.transform.GetChild(0).GetComponent<Text>().text = "购买";
            //添加监听
            BtnTrade.gameObject.GetComponent<Button>().onClick.AddListener(() => { TradeAction(grid); });
        }
        else if (this.interectname == "gift")
        {
            BtnTrade.transform.GetChild(0).GetComponent<Text>().text = "赠送";
            BtnTrade.gameObject.GetComponent<Button>().onClick.AddListener(() => { GiftAction(grid); });
        }
        else if (this.interectname == "steal")
        {
            BtnTrade.transform.GetChild(0).GetComponent<Text>().text = "暗取";
            BtnTrade.gameObject.GetComponent<Button>().onClick.AddListener(() => { StealAction(grid); });
        }
    }
    /*显示交互物品的描述
    */
    private void InterectDescription(GameObject grid)
    {
        // Closes the box and reads the catalogue entry whose index is the cell's name, so it works
        // for trade, gift and steal cells alike.
        this.Box.SetActive(false);
        this.PanelDescription.SetActive(true);
        this.PanelDescription.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load("Item" + this.gameData.Item[int.Parse(grid.name)].Name, typeof(Sprite)) as Sprite;
        this.PanelDescription.transform.GetChild(1).GetComponent<Text>().text = "名字：" + ColorItemName(this.gameData.Item[int.Parse(grid.name)].Name);
        this.PanelDescription.transform.GetChild(2).GetComponent<Text>().text = "种类：" + this.gameData.Item[int.Parse(grid.name)].Kind;
        this.PanelDescription.transform.GetChild(3).GetComponent<Text>().text = "效果：" + this.gameData.Item[int.Parse(grid.name)].Effect;
        // Both prices come from the catalogue, not from what the NPC holds.
        this.PanelDescription.transform.GetChild(4).GetComponent<Text>().text = "购买价格：" + this.gameData.Item[int.Parse(grid.name)].Buyprice;
        this.PanelDescription.transform.GetChild(5).GetComponent<Text>().text = "出售价格：" + this.gameData.Item[int.Parse(grid.name)].Sellprice;
    }

    /*显示交易价格
     *可自定义购买数量
     *数量最大值限制50
     *根据自定义数量计算总价
     */
    private void TradeAction(GameObject grid)
    {
        // Child 4 of the interaction panel is the quantity sub-panel that TradeChange and
        // TradeConfim update.
        this.Box.SetActive(false);
        this.PanelInterect.transform.GetChild(4).gameObject.SetActive(true);
        //赋值当前交易商品
        this.tradeindex = int.Parse(grid.name);
        //数据初始化
        this.tradenum.text = "数量：0";
        // The slider starts at 0 so that TradeConfim refuses a purchase until the player picks a
        // quantity; the cap of 50 is the most that can be bought at once.
        this.tradeslider.value = 0;
        this.tradeslider.maxValue = 50;
        this.tradeprice.text = "总价：0";
    }
    //交易数据变化
    public void TradeChange()
    {
        // Both labels are recomputed from the slider on each change; for example, a Buyprice of 30
        // with the slider at 7 shows 数量：7 and 总价：210.
        this.tradenum.text = "数量：" + (int)this.tradeslider.value;
        // The product is cast to int, so any fractional part is cut off.
        this.tradeprice.text = "总价：" + (int)(this.gameData.Item[this.tradeindex].Buyprice * this.tradeslider.value);
    }
    //交易确认/传入数据
    public void TradeConfim()
    {
        // A zero quantity never reaches the money check.
        if (this.tradeslider.value != 0)
        {
            //可以交易
            if (this.gameData.Item[this.tradeindex].Buyprice * this.tradeslider.value <= this.saveData.Character.Money)
            {
                // Money is taken before the item is added, using the same cast total shown in the
                // label.
                AddMoney(-(int)(this.gameData.Item[this.tradeindex].Buyprice * this.tradeslider.value));
                AddItem(this.gameData.Item[this.tradeindex].Name, (int)this.tradeslider.value);
                // Rebuilds the trade grid; the slider and labels are not reset here.
                ShowUI();
            }
            else
            {
                InfoShow("少侠，你的金钱不足哦");
            }

        }
        else
        {
            // Reached when the slider is still at the 0 set by TradeAction.
            InfoShow("请选择数量！");
        }
    }
}
