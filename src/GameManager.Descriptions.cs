/*
 * Fills the description, comparison and sell panels from the save data and provides the
 * name-to-index lookups and rarity colouring they rely on. Each description method parses the
 * clicked GameObject's name as an integer index into the matching saveData list (Item, Equip, Book
 * or Skill) and writes fixed child slots of its panel: sprites come from Resources by a prefix
 * plus the entry's Name, and names are wrapped in a colour tag taken from the entry's Rarity. The
 * sell flow is three calls in order: ItemSell stores the chosen index in sellindex and resets the
 * slider, ItemSellChange refreshes the quantity and total labels, and ItemSellConfim pays out,
 * removes the items and rebuilds the list. sellindex is the only state the three sell methods
 * share.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

/// <summary>
/// 游戏管理类
/// 对数据，背包，保存等进行实际操作
/// </summary>
public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Child slots 0 to 5 of PanelDescription are filled in order: sprite, coloured name, kind,
    /// effect, buy price and sell price. The name is re-parsed on each line, so a.name must be a
    /// valid index into saveData.Item or the first access throws.
    /// </summary>
    private void ItemDescription(GameObject a)
    {
        PanelDescription.SetActive(true);
        // Resources.Load gives null when no asset named "Item" plus the entry name exists, and the
        // as-cast then leaves the Image with a null sprite.
        PanelDescription.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load("Item" + saveData.Item[int.Parse(a.name)].Name, typeof(Sprite)) as Sprite;
        PanelDescription.transform.GetChild(1).GetComponent<Text>().text = "名字：" + ColorItemName(saveData.Item[int.Parse(a.name)].Name);
        PanelDescription.transform.GetChild(2).GetComponent<Text>().text = "种类：" + saveData.Item[int.Parse(a.name)].Kind;
        PanelDescription.transform.GetChild(3).GetComponent<Text>().text = "效果：" + saveData.Item[int.Parse(a.name)].Effect;
        PanelDescription.transform.GetChild(4).GetComponent<Text>().text = "购买价格：" + saveData.Item[int.Parse(a.name)].Buyprice;
        PanelDescription.transform.GetChild(5).GetComponent<Text>().text = "出售价格：" + saveData.Item[int.Parse(a.name)].Sellprice;
    }

    /// <summary>
    /// The left side of PanelCompare (children 1 and 2) shows the clicked equipment. The right side
    /// (children 3 and 4) shows the equipped piece of the same Kind, so the player can compare the
    /// two.
    /// </summary>
    public void EquipDescription(GameObject a)
    {
        PanelCompare.SetActive(true);
        PanelCompare.transform.GetChild(1).GetComponent<Image>().sprite = Resources.Load("Equip" + saveData.Equip[int.Parse(a.name)].Name, typeof(Sprite)) as Sprite;
        // The object's name indexes saveData.Equip, and ColorEquipName takes that same index, so the
        // rarity colour comes from the save entry rather than from gameData.
        PanelCompare.transform.GetChild(2).GetComponent<Text>().text = "" + ColorEquipName(int.Parse(a.name)) + "\n\n种类：" + saveData.Equip[int.Parse(a.name)].Kind + "\n\n效果：" + saveData.Equip[int.Parse(a.name)].Effect + "\n\n等级：" + saveData.Equip[int.Parse(a.name)].Level + "\n\n售卖价格：" + saveData.Equip[int.Parse(a.name)].Sellprice;
        // An empty Limit list prints "无"; a non-empty one prints the label and each limit as a
        // name and a number followed by a space, for example "限制：刀剑40 ".
        if (saveData.Equip[int.Parse(a.name)].Limit.Count == 0)
        { 
            PanelCompare.transform.GetChild(2).GetComponent<Text>().text += "\n\n限制：无";
        }
        else
        {
            PanelCompare.transform.GetChild(2).GetComponent<Text>().text += "\n\n限制：";
            for (int j = 0; j < saveData.Equip[int.Parse(a.name)].Limit.Count; j++)
            {
                PanelCompare.transform.GetChild(2).GetComponent<Text>().text += saveData.Equip[int.Parse(a.name)].Limit[j].Name + saveData.Equip[int.Parse(a.name)].Limit[j].Num + " ";
            }
        }
        PanelCompare.transform.GetChild(2).GetComponent<Text>().text += "\n\n评分：" + string.Format("{0:f2}", saveData.Equip[int.Parse(a.name)].Score);

        // Character.Equip holds indices into saveData.Equip. The scan has no break, so if two worn
        // pieces share the Kind, the later one in the list is compared. If the clicked piece is
        // itself worn, it is compared with itself.
        int id = -1;
        for (int i = 0; i < saveData.Character.Equip.Count; i++)
        {
            if (saveData.Equip[saveData.Character.Equip[i]].Kind == saveData.Equip[int.Parse(a.name)].Kind)
            {
                id = saveData.Character.Equip[i];
            }
        }
        // No worn piece of that Kind: the right image is hidden and the text is replaced by a
        // large "无" in a Unity rich-text size tag.
        if (id == -1)
        {
            PanelCompare.transform.GetChild(3).gameObject.SetActive(false);
            PanelCompare.transform.GetChild(4).GetComponent<Text>().text = "<size=80> 无</size>";
        }
        else
        {
            // The image is re-enabled here because an earlier call with no match may have hidden
            // it on this shared panel.
            PanelCompare.transform.GetChild(3).gameObject.SetActive(true);
            PanelCompare.transform.GetChild(3).GetComponent<Image>().sprite = Resources.Load("Equip" + saveData.Equip[id].Name, typeof(Sprite)) as Sprite;
            PanelCompare.transform.GetChild(4).GetComponent<Text>().text = "" + ColorEquipName(id) + "\n\n种类：" + saveData.Equip[id].Kind + "\n\n效果：" + saveData.Equip[id].Effect + "\n\n等级：" + saveData.Equip[id].Level + "\n\n售卖价格：" + saveData.Equip[id].Sellprice;
            if (saveData.Equip[id].Limit.Count == 0)
            {
                PanelCompare.transform.GetChild(4).GetComponent<Text>().text += "\n\n限制：无";
            }
            else
            {
                PanelCompare.transform.GetChild(4).GetComponent<Text>().text += "\n\n限制：";
                for (int j = 0; j < saveData.Equip[id].Limit.Count; j++)
                {
                    PanelCompare.transform.GetChild(4).GetComponent<Text>().text += saveData.Equip[id].Limit[j].Name + saveData.Equip[id].Limit[j].Num + " ";
                }
            }
            // The same two-decimal format as the left score: a Score of 12.3 prints "12.30".
            PanelCompare.transform.GetChild(4).GetComponent<Text>().text += "\n\n评分：" + string.Format("{0:f2}", saveData.Equip[id].Score);
        }
    }

    /// <summary>
    /// PanelBookDescription children 0 to 6 are sprite, coloured name, level, next-level effect,
    /// next-level cost, learning limits and the special line. The maximum level is the length of
    /// the Use array, which holds one skill-point cost per upgrade.
    /// </summary>
    private void BookDescription(GameObject a)
    {
        PanelBookDescription.SetActive(true);
        PanelBookDescription.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load("Book" + saveData.Book[int.Parse(a.name)].Name, typeof(Sprite)) as Sprite;
        PanelBookDescription.transform.GetChild(1).GetComponent<Text>().text = "名字：" + ColorBookName(saveData.Book[int.Parse(a.name)].Name);
        PanelBookDescription.transform.GetChild(2).GetComponent<Text>().text = "等级：" + saveData.Book[int.Parse(a.name)].Level + "/" + saveData.Book[int.Parse(a.name)].Use.Length;
        string str=string.Empty;
        // Each Add entry's Num array is read at the current Level, which gives the bonus of the
        // next level. Values from 0 up to below 1 print as a percentage: 0.05 gives "+5%" and 0
        // gives "+0%". Values of 1 or more print plainly: 20 gives "+20". Negative values get no
        // plus sign and carry their own minus: -3 gives "名-3".
        if (saveData.Book[int.Parse(a.name)].Level < saveData.Book[int.Parse(a.name)].Use.Length)
        {
            for (int i = 0; i < saveData.Book[int.Parse(a.name)].Add.Count; i++)
            {
                if (saveData.Book[int.Parse(a.name)].Add[i].Num[saveData.Book[int.Parse(a.name)].Level] >= 0)
                {
                    if (saveData.Book[int.Parse(a.name)].Add[i].Num[saveData.Book[int.Parse(a.name)].Level] < 1)
                    {
                        str += "\n" + saveData.Book[int.Parse(a.name)].Add[i].Name + "+" + saveData.Book[int.Parse(a.name)].Add[i].Num[saveData.Book[int.Parse(a.name)].Level] * 100 + "%";
                    }
                    else
                    {
                        str += "\n" + saveData.Book[int.Parse(a.name)].Add[i].Name + "+" + saveData.Book[int.Parse(a.name)].Add[i].Num[saveData.Book[int.Parse(a.name)].Level];
                    }
                }
                else
                {
                    str += "\n" + saveData.Book[int.Parse(a.name)].Add[i].Name + saveData.Book[int.Parse(a.name)].Add[i].Num[saveData.Book[int.Parse(a.name)].Level];
                }
            }
        }
        else
        {
            // At maximum level the loop is skipped, so no Num array is read past the level count.
            str = "已满级";
        }
        PanelBookDescription.transform.GetChild(3).GetComponent<Text>().text = "下一级效果：" + str;
        // Same bound as above: Use[Level] is the cost of going from Level to Level+1, for example
        // Use = {1,2,3} at Level 1 costs 2.
        if (saveData.Book[int.Parse(a.name)].Level < saveData.Book[int.Parse(a.name)].Use.Length)
        {
            PanelBookDescription.transform.GetChild(4).GetComponent<Text>().text = "下一级消耗技能点数：" + saveData.Book[int.Parse(a.name)].Use[saveData.Book[int.Parse(a.name)].Level];
        }
        else
        {
            PanelBookDescription.transform.GetChild(4).GetComponent<Text>().text = "已满级";
        }
        str= string.Empty;
        // Each limit prints as a name and a number followed by a space, for example "刀剑40 ". The
        // empty-string check below turns an empty Limit list into "无".
        for (int j = 0; j < saveData.Book[int.Parse(a.name)].Limit.Count; j++)
        {
            str += saveData.Book[int.Parse(a.name)].Limit[j].Name + saveData.Book[int.Parse(a.name)].Limit[j].Num + " ";
        }
        if(str==string.Empty)
        {
            str = "无";
        }
        PanelBookDescription.transform.GetChild(5).GetComponent<Text>().text = "学习条件：" + str;
        str = string.Empty;
        // Learn names what full mastery grants. If it matches any gameData.Skill name, the text
        // reads "满级后可学会" plus the skill; otherwise Learn is shown as free text after "满级后".
        if (saveData.Book[int.Parse(a.name)].Learn == string.Empty)
        {
            str = "无";
        }
        else
        {
            bool check = false;
            for (int k = 0; k < gameData.Skill.Count; k++)
            {
                if (gameData.Skill[k].Name == saveData.Book[int.Parse(a.name)].Learn)
                {
                    check = true;
                }
            }
            if (check)
            {
                str = "满级后可学会" + saveData.Book[int.Parse(a.name)].Learn;
            }
            else
            {
                str = "满级后" + saveData.Book[int.Parse(a.name)].Learn;
            }
        }
        PanelBookDescription.transform.GetChild(6).GetComponent<Text>().text = "特殊：" + str;
     }

    /// <summary>
    /// PanelSkillDescription children 0 to 6 are sprite, coloured name, kind, current-level effect,
    /// progress to the next level, special effects and the level counter. Mp, Multi, Target and
    /// Times are per-level arrays read at the current Level.
    /// </summary>
    private void SkillDescription(GameObject a)
    {
        PanelSkillDescription.SetActive(true);
        PanelSkillDescription.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load("Skill" + saveData.Skill[int.Parse(a.name)].Name, typeof(Sprite)) as Sprite;
        PanelSkillDescription.transform.GetChild(1).GetComponent<Text>().text = "名字：" + ColorSkillName(saveData.Skill[int.Parse(a.name)].Name);
        PanelSkillDescription.transform.GetChild(2).GetComponent<Text>().text = "种类：" + saveData.Skill[int.Parse(a.name)].Kind;
        string str= string.Empty;
        bool check = false;
        // A Special tag of "嗜血" only changes the cost label from 内力 to 生命. The number is still
        // Mp[Level].
        for (int i = 0; i < saveData.Skill[int.Parse(a.name)].Special.Length; i++)
        {
            if(saveData.Skill[int.Parse(a.name)].Special[i]== "嗜血")
            {
                check = true;
            }
        }
        if (check)
        {
            str += "\n消耗" + saveData.Skill[int.Parse(a.name)].Mp[saveData.Skill[int.Parse(a.name)].Level] + "生命";
        }
        else
        {
            str += "\n消耗" + saveData.Skill[int.Parse(a.name)].Mp[saveData.Skill[int.Parse(a.name)].Level] + "内力";
        }
        // For non-内功 skills, Multi is a multiplier of a normal attack: 1.5 prints "150%". For 内功
        // skills only three names add a line, and Multi is then printed as a flat amount. 凌波微步 and
        // any other 内功 name add nothing here.
        if (saveData.Skill[int.Parse(a.name)].Kind != "内功")
        {
            str += "\n造成" + saveData.Skill[int.Parse(a.name)].Multi[saveData.Skill[int.Parse(a.name)].Level] * 100 + "%普通攻击的伤害";
        }
        else
        {
            switch (saveData.Skill[int.Parse(a.name)].Name)
            {
                case "吐纳术":
                    str += "\n回复" + saveData.Skill[int.Parse(a.name)].Multi[saveData.Skill[int.Parse(a.name)].Level] + "生命";
                    break;
                case "凌波微步":
                    break;
                case "北冥神功":
                    str += "\n吸取" + saveData.Skill[int.Parse(a.name)].Multi[saveData.Skill[int.Parse(a.name)].Level] + "内力";
                    break;
            }
        }
        // Each State entry maps an internal id to its Chinese label. An id not listed leaves str2
        // empty, so that line ends at "层". Possibility is a fraction: 0.3 with Layer 2 reads
        // "有30%的几率…获得2层".
        for (int i = 0; i < saveData.Skill[int.Parse(a.name)].State.Count; i++)
        {
            string str2 = string.Empty;
            switch (saveData.Skill[int.Parse(a.name)].State[i].Name)
            {
                case "bleed":
                    str2 = "流血";
                    break;
                case "poison":
                    str2 = "中毒";
                    break;
                case "dizzy":
                    str2 = "晕眩";
                    break;
                case "weak":
                    str2 = "虚弱";
                    break;
                case "fragile":
                    str2 = "脆弱";
                    break;
                case "confuse":
                    str2 = "迷惑";
                    break;
                case "slow":
                    str2 = "减速";
                    break;
                case "cure":
                    str2 = "治愈";
                    break;
                case "work":
                    str2 = "运功";
                    break;
                case "store":
                    str2 = "蓄力";
                    break;
                case "hard":
                    str2 = "坚固";
                    break;
                case "accurate":
                    str2 = "精准";
                    break;
                case "invisible":
                    str2 = "隐身";
                    break;
                case "speedy":
                    str2 = "神行";
                    break;
            }
            str += "\n有" + saveData.Skill[int.Parse(a.name)].State[i].Possibility * 100 + "%的几率" + saveData.Skill[int.Parse(a.name)].State[i].Target + "获得" + saveData.Skill[int.Parse(a.name)].State[i].Layer + "层" + str2;
        }
        // Target and Times are also per-level. Skillobject is appended after the target count as
        // the kind of target.
        str += "\n目标人数：" + saveData.Skill[int.Parse(a.name)].Target[saveData.Skill[int.Parse(a.name)].Level] + "名" + saveData.Skill[int.Parse(a.name)].Skillobject;
        str += "\n攻击次数：" + saveData.Skill[int.Parse(a.name)].Times[saveData.Skill[int.Parse(a.name)].Level];
        PanelSkillDescription.transform.GetChild(3).GetComponent<Text>().text = "本级效果：" + str;
        // Needuse has one entry per upgrade, so its length is the maximum level. Use is the
        // current usage count shown against Needuse[Level], for example "5/20". At maximum level
        // the label becomes "已满级" instead, and Needuse is not indexed out of range.
        if (saveData.Skill[int.Parse(a.name)].Level <saveData.Skill[int.Parse(a.name)].Needuse.Length)
        {
            PanelSkillDescription.transform.GetChild(4).GetComponent<Text>().text = "到达下一级需要次数：" + saveData.Skill[int.Parse(a.name)].Use+"/"+ saveData.Skill[int.Parse(a.name)].Needuse[saveData.Skill[int.Parse(a.name)].Level];
        }
        else
        {
            PanelSkillDescription.transform.GetChild(4).GetComponent<Text>().text = "已满级";
        }
        str = string.Empty;
        // Each recognised Special tag appends a fixed explanation; tags not listed add nothing.
        // The empty-string case appends a bare "：" line.
        for (int i = 0; i < saveData.Skill[int.Parse(a.name)].Special.Length; i++)
        {
            switch (saveData.Skill[int.Parse(a.name)].Special[i])
            {
                case "青城剑术":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：装备青城剑时伤害+20%";
                    break;
                case "妙手神偷":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：每次使用有（妙手空空等级*5%）的几率偷到不大于敌人等级*10的金钱，速度越高，几率越高";
                    break;
                case "飞龙卷云":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：每次使用有（飞龙卷云手等级*5%）的几率偷到不大于敌人等级*20的金钱，速度越高，几率越高";
                    break;
                case "揽月摘星":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：每次使用有（徒手摘星等级*5%）的几率偷到不大于敌人等级*40的金钱，速度越高，几率越高";
                    break;
                case "绝世神偷":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：战斗外偷窃成功率+徒手摘星等级*5%";
                    break;
                case "侠之大者":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：人物声望越高，伤害越高";
                    break;
                case "邪门歪道":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：人物越邪恶，伤害越高";
                    break;
                case "邪恶克星":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：敌人越邪恶，伤害越高";
                    break;
                case "黯然销魂":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：造成伤害+角色等级*0.5%，对小龙女伤害为0";
                    break;
                case "蛛毒噬心":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：千蛛万毒手每升级一次生命上限-300";
                    break;
                case "外家功夫":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：造成伤害+强身健体术等级*2.5%";
                    break;
                case "天山神功":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：学会生死符后，使用天山折梅手或天山六阳掌有15%几率对敌人使用生死符";
                    break;
                case "寒冰暗劲":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：学会寒冰真气后，大嵩阳神掌额外附带3层敌人减速效果";
                    break;
                case "五毒毒雾":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：身上有五毒粉时，使用五毒掌会消耗一个五毒粉，五毒掌攻击目标+1，额外附带3层敌人中毒效果";
                    break;
                case "落英无双":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：装备落英神剑时伤害+25%";
                    break;
                case "落英缤纷":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：同时学会落英神剑掌和落英剑法后，两门武功的消耗内力-25%";
                    break;
                case "":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：";
                    break;
                case "混元内劲":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：造成伤害+混元功等级*5%";
                    break;
                case "借力打力":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：敌人攻击越高，造成伤害越高";
                    break;
                case "太极生两仪":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：装备太极剑时伤害+50%";
                    break;
                case "武当内力":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：造成伤害+武当心法等级*2.5%";
                    break;
                case "华山内力":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：造成伤害+华山心法等级*2.5%";
                    break;
                case "少林内力":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：造成伤害+少林心法等级*2.5%";
                    break;
                case "冲灵":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：装备冲灵剑时伤害+30%";
                    break;
                case "伪君子":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：装备君子剑时伤害+15%，人物声望越高，加成越高";
                    break;
                case "五岳和鸣":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：每获得一个剑派心得伤害+5%，集齐五岳剑派心得后伤害额外+25%";
                    break;
                case "无招胜有招":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：不装备武器时伤害+300%";
                    break;
                case "婵娟一剑":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：学会离合参商后，受到敌人攻击有（离合参商等级*10%）的几率对敌人使用等级0的独孤九剑";
                    break;
                case "太祖神力":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：装备太祖棒时伤害+15%";
                    break;
                case "嗜血":
                    str += "\n" + saveData.Skill[int.Parse(a.name)].Special[i] + "：不消耗内力改为消耗生命";
                    break;
            }
        }
        PanelSkillDescription.transform.GetChild(5).GetComponent<Text>().text = "特殊效果：" + str;

        // Shown as Level over the maximum level, for example "2/5".
        PanelSkillDescription.transform.GetChild(6).GetComponent<Text>().text = "当前等级：" + saveData.Skill[int.Parse(a.name)].Level + "/" + saveData.Skill[int.Parse(a.name)].Needuse.Length ;
    }

    /// <summary>
    /// Linear search of gameData.Item by exact name. There is no break, so the last matching index
    /// wins, and -1 is returned when nothing matches. The other What* methods below follow the same
    /// pattern: WhatNpc and WhatMission search saveData, and the rest search gameData.
    /// </summary>
    int WhatItem(string a)
    {
        int id = -1;
        for (int i = 0; i < gameData.Item.Count; i++)
        {
            if (a == gameData.Item[i].Name)
            {
                id = i;
            }
        }
        return id;
    }

    int WhatEquip(string a)
    {
        int id = -1;
        for (int i = 0; i < gameData.Equip.Count; i++)
        {
            if (a == gameData.Equip[i].Name)
            {
                id = i;
            }
        }
        return id;
    }

    int WhatBook(string a)
    {
        int id = -1;
        for (int i = 0; i < gameData.Book.Count; i++)
        {
            if (a == gameData.Book[i].Name)
            {
                id = i;
            }
        }
        return id;
    }

    int WhatSkill(string a)
    {
        int id = -1;
        for (int i = 0; i < gameData.Skill.Count; i++)
        {
            if (a == gameData.Skill[i].Name)
            {
                id = i;
            }
        }
        return id;
    }

    int WhatNpc(string a)
    {
        int id = -1;
        for (int i = 0; i < saveData.Npc.Count; i++)
        {
            if (a == saveData.Npc[i].Name)
            {
                id = i;
            }
        }
        return id;
    }

    int WhatMission(string a)
    {
        int id = -1;
        for (int i = 0; i < saveData.Mission.Count; i++)
        {
            if (a == saveData.Mission[i].Name)
            {
                id = i;
            }
        }
        return id;
    }

    int WhatMap(string a)
    {
        int id = -1;
        for (int i = 0; i < gameData.Map.Count; i++)
        {
            if (a == gameData.Map[i].Name)
            {
                id = i;
            }
        }
        return id;
    }

    /// <summary>
    /// Builds a Unity rich-text colour tag with the Rarity string from gameData: a Rarity of "red"
    /// gives "&lt;color=red&gt;name&lt;/color&gt;". A name missing from gameData.Item makes
    /// WhatItem return -1, and indexing with -1 is out of range.
    /// </summary>
    string ColorItemName(string a)
    {
        return "<color=" + gameData.Item[WhatItem(a)].Rarity + ">" + a + "</color>";
    }

    /// <summary>
    /// Unlike the other colour helpers, this one takes an index into saveData.Equip, so both the
    /// rarity and the displayed name come from the save entry.
    /// </summary>
    string ColorEquipName(int a)
    {
        return "<color=" + saveData.Equip[a].Rarity + ">" + saveData.Equip[a].Name + "</color>";
    }
    string ColorBookName(string a)
    {
        return "<color=" + gameData.Book[WhatBook(a)].Rarity + ">" + a + "</color>";
    }
    string ColorSkillName(string a)
    {
        return "<color=" + gameData.Skill[WhatSkill(a)].Rarity + ">" + a + "</color>";
    }

    /// <summary>
    /// Stores the chosen index in sellindex for ItemSellChange and ItemSellConfim. It shows child 1
    /// and hides child 2 of PanelSell, and resets both labels to 0. The slider's maximum is set to
    /// the held count Num, so at most the whole stack can be chosen.
    /// </summary>
    private void ItemSell(GameObject a)
    {
        sellindex = int.Parse(a.name);
        PanelSell.SetActive(true);
        PanelSell.transform.GetChild(1).gameObject.SetActive(true);
        PanelSell.transform.GetChild(2).gameObject.SetActive(false);
        PanelSell.transform.GetChild(1).GetChild(1).GetComponent<Text>().text = "数量：" + 0;
        PanelSell.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "总价：" + 0;
        PanelSell.transform.GetChild(1).GetChild(3).GetChild(0).GetComponent<Slider>().maxValue = saveData.Item[sellindex].Num;
        PanelSell.transform.GetChild(1).GetChild(3).GetChild(0).GetComponent<Slider>().value = 0;
    }

    /// <summary>
    /// Recomputes both labels from the current slider value: 3 selected at a Sellprice of 25 shows
    /// "数量：3" and "总价：75".
    /// </summary>
    public void ItemSellChange()
    {
        PanelSell.transform.GetChild(1).GetChild(1).GetComponent<Text>().text = "数量：" + PanelSell.transform.GetChild(1).GetChild(3).GetChild(0).GetComponent<Slider>().value;
        PanelSell.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "总价：" + (PanelSell.transform.GetChild(1).GetChild(3).GetChild(0).GetComponent<Slider>().value * saveData.Item[sellindex].Sellprice);
    }

    /// <summary>
    /// A value of zero only shows the "请选择数量！" prompt and leaves the panel open.
    /// </summary>
    public void ItemSellConfim()
    {
        if (PanelSell.transform.GetChild(1).GetChild(3).GetChild(0).GetComponent<Slider>().value != 0)
        {
            // Money is added first, using the same value times Sellprice product shown in the
            // total label, cast to int. AddItem is then called with the negated count to take the
            // sold items out of the bag by name.
            AddMoney((int)(PanelSell.transform.GetChild(1).GetChild(3).GetChild(0).GetComponent<Slider>().value * saveData.Item[sellindex].Sellprice));
            AddItem(saveData.Item[sellindex].Name, -(int)(PanelSell.transform.GetChild(1).GetChild(3).GetChild(0).GetComponent<Slider>().value));
            PanelSell.SetActive(false);
            // After the panel closes, CreateItem is called with presentpanel so the list is
            // rebuilt after the count has changed.
            CreateItem(presentpanel);
        }
        else
        {
            InfoShow("请选择数量！");
        }
    }
}
