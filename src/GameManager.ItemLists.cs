/*
 * Builds the contents of one in-game menu panel from the save data. The category string picks a
 * panel GameObject into the shared field Tmp and, for filtered lists, fills a list of Kind or
 * State strings to match. The current MapName then chooses which part of the save to render:
 * character details, items, equipment, books, skills, missions, or market and depot goods.
 * Character views write into fixed text children of the panel, while list views instantiate a
 * prefab per matching entry under a content child and wire its buttons to description, sell, use,
 * equip, unequip, upgrade or trade handlers. Each spawned button carries its source index, or a
 * goods name for the depot, in its GameObject name, and the handlers are passed that object.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public partial class GameManager : MonoBehaviour
{
    //生成背包某个类别的东西(图标由编号代表)
    public void CreateItem(string item)
    {
        // Stored before anything else so the market branch below can tell which category the panel
        // was built for. It is recorded even when item is null or matches no case.
        presentpanel = item;
        // Kinds to match against each entry's Kind, or a mission's State. It stays empty for the
        // character views, 秘籍, 商品 and 仓库, whose branches ignore it. If an empty list reached a
        // filtered branch, every nested kind loop would run zero times and no buttons would be
        // made.
        List<string> kind = new List<string>();
        if (item != null)
        {
            // Each case picks the panel into the shared field Tmp by fixed array position, e.g. 头
            // maps to Equips[1]. For single-kind categories the category string is itself the kind
            // to match. When item is null or no case matches, Tmp keeps the panel set by an
            // earlier call.
            switch (item)
            {
                case "详情":
                    Tmp = Characters[0];
                    break;
                case "状态":
                    Tmp = Characters[1];
                    break;
                // Consumables group three item kinds into one panel, so an item of any of these
                // kinds is listed here.
                case "消耗品":
                    kind.Add("食物");
                    kind.Add("丹药");
                    kind.Add("特殊");
                    Tmp = Items[0];
                    break;
                // The misc panel likewise lists four item kinds together.
                case "杂项":
                    kind.Add("书信");
                    kind.Add("事件");
                    kind.Add("材料");
                    kind.Add("礼物");
                    Tmp = Items[1];
                    break;
                case "武器":
                    kind.Add(item);
                    Tmp = Equips[0];
                    break;
                case "头":
                    kind.Add(item);
                    Tmp = Equips[1];
                    break;
                case "身":
                    kind.Add(item);
                    Tmp = Equips[2];
                    break;
                case "手":
                    kind.Add(item);
                    Tmp = Equips[3];
                    break;
                case "腿":
                    kind.Add(item);
                    Tmp = Equips[4];
                    break;
                case "脚":
                    kind.Add(item);
                    Tmp = Equips[5];
                    break;
                // No kind is added because the book branch lists every saved book without
                // filtering.
                case "秘籍":
                    Tmp = Books[0];
                    break;
                case "拳掌":
                    kind.Add(item);
                    Tmp = Skills[0];
                    break;
                case "刀剑":
                    kind.Add(item);
                    Tmp = Skills[1];
                    break;
                case "棍棒":
                    kind.Add(item);
                    Tmp = Skills[2];
                    break;
                case "暗器":
                    kind.Add(item);
                    Tmp = Skills[3];
                    break;
                case "内功":
                    kind.Add(item);
                    Tmp = Skills[4];
                    break;
                // For missions these strings are compared with each mission's State rather than
                // its Kind.
                case "进行中":
                    kind.Add(item);
                    Tmp = Missions[0];
                    break;
                case "已完成":
                    kind.Add(item);
                    Tmp = Missions[1];
                    break;
                // Market and depot add no kind. The market branch tells them apart by presentpanel
                // instead.
                case "商品":
                    Tmp = MarketGoods;
                    break;
                case "仓库":
                    Tmp = DepotGoods;
                    break;
                default:
                    break;
            }
        }
        // The chosen panel is shown, and DestroyAll is called before any new button of this call
        // is instantiated, so it runs ahead of the buttons created below.
        Tmp.SetActive(true);
        DestroyAll();
        // MapName, not item, selects the branch that renders. The case chosen above only sets Tmp
        // and kind, so the two must belong together for the right panel to be filled.
        if (MapName == "character") //人物类别
        {
            // Any category other than 详情 in the character map takes the else branch, which fills
            // the equipment slots and the state list.
            if (item == "详情") //详情,根据展示详情
            {
                // The portrait is loaded from Resources using the path stored in the save's
                // Profile field. Every stat line below writes into a fixed child index under
                // GetChild(1).GetChild(0), so the panel's child order must match these indices.
                Tmp.transform.GetChild(2).GetComponent<Image>().sprite = Resources.Load(saveData.Character.Profile, typeof(Sprite)) as Sprite;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Text>().text = "名字：" + saveData.Character.Name;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Text>().text = "等级：" + saveData.Character.Level;
                // Shows current experience over the value ExpNeed returns for the current level,
                // e.g. Exp 30 against a need of 100 reads 30/100.
                Tmp.transform.GetChild(1).GetChild(0).GetChild(2).GetComponent<Text>().text = "经验：" + saveData.Character.Exp + "/" + ExpNeed(saveData.Character.Level);
                // {0:f2} fixes two decimals, so an Hp of 57.5 with a limit of 100 displays as
                // 57.50/100.00.
                Tmp.transform.GetChild(1).GetChild(0).GetChild(3).GetComponent<Text>().text = "生命：" + string.Format("{0:f2}", saveData.Character.Hp) + "/" + string.Format("{0:f2}", saveData.Character.Hplimit);
                Tmp.transform.GetChild(1).GetChild(0).GetChild(4).GetComponent<Text>().text = "内力：" + string.Format("{0:f2}", saveData.Character.Mp) + "/" + string.Format("{0:f2}", saveData.Character.Mplimit);
                Tmp.transform.GetChild(1).GetChild(0).GetChild(5).GetComponent<Text>().text = "攻击：" + string.Format("{0:f2}", saveData.Character.Attack);
                Tmp.transform.GetChild(1).GetChild(0).GetChild(6).GetComponent<Text>().text = "防御：" + string.Format("{0:f2}", saveData.Character.Defend);
                Tmp.transform.GetChild(1).GetChild(0).GetChild(7).GetComponent<Text>().text = "速度：" + string.Format("{0:f2}", saveData.Character.Speed);
                Tmp.transform.GetChild(1).GetChild(0).GetChild(8).GetComponent<Text>().text = "拳掌：" + saveData.Character.Quan;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(9).GetComponent<Text>().text = "刀剑：" + saveData.Character.Dao;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(10).GetComponent<Text>().text = "棍棒：" + saveData.Character.Gun;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(11).GetComponent<Text>().text = "暗器：" + saveData.Character.Anqi;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(12).GetComponent<Text>().text = "内功：" + saveData.Character.Nei;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(13).GetComponent<Text>().text = "医术：" + saveData.Character.Yi;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(14).GetComponent<Text>().text = "毒术：" + saveData.Character.Du;
                // Crit, Critdemage and Dodge are multiplied by 100 for display with no format
                // string, so 0.25 shows as 25%.
                Tmp.transform.GetChild(1).GetChild(0).GetChild(15).GetComponent<Text>().text = "暴击：" + saveData.Character.Crit * 100 + "%";
                Tmp.transform.GetChild(1).GetChild(0).GetChild(16).GetComponent<Text>().text = "暴伤：" + saveData.Character.Critdemage * 100 + "%";
                Tmp.transform.GetChild(1).GetChild(0).GetChild(17).GetComponent<Text>().text = "闪避：" + saveData.Character.Dodge * 100 + "%";
                Tmp.transform.GetChild(1).GetChild(0).GetChild(18).GetComponent<Text>().text = "金钱：" + saveData.Character.Money;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(19).GetComponent<Text>().text = "声望：" + saveData.Character.Fame;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(20).GetComponent<Text>().text = "善恶：" + saveData.Character.Good;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(21).GetComponent<Text>().text = "悟性：" + saveData.Character.Smart;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(22).GetComponent<Text>().text = "技能点：" + saveData.Character.Point;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(23).GetComponent<Text>().text = "门派：" + saveData.Character.School;
            }
            else
            {
                // All six slots are first reset to a hidden image and the empty-slot text, so a
                // slot with nothing equipped keeps that state after the loop below.
                for (int i = 0; i < 6; i++)
                {
                    Tmp.transform.GetChild(1).GetChild(0).GetChild(i).GetComponent<Image>().enabled = false;
                    Tmp.transform.GetChild(1).GetChild(0).GetChild(i).GetChild(0).GetComponent<Text>().text = "当前栏位无装备";
                }
                // Character.Equip holds indexes into saveData.Equip. Each equipped entry is routed
                // to a slot by its Kind: 武器 0, 头 1, 身 2, 手 3, 腿 4, 脚 5. If two equipped entries
                // share a kind, the later one overwrites the earlier one in that slot. A kind
                // outside these six is not displayed.
                for (int i = 0; i < saveData.Character.Equip.Count; i++)
                {
                    if (saveData.Equip[saveData.Character.Equip[i]].Kind == "武器")
                    {
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Image>().enabled = true;
                        // The sprite path is "Equip" followed by the entry's Name, the same path
                        // the equipment list builds further down.
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Image>().sprite = Resources.Load("Equip" + saveData.Equip[saveData.Character.Equip[i]].Name, typeof(Sprite)) as Sprite;
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = "武器：" + ColorEquipName(saveData.Character.Equip[i]);
                    }
                    if (saveData.Equip[saveData.Character.Equip[i]].Kind == "头")
                    {
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Image>().enabled = true;
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Image>().sprite = Resources.Load("Equip" + saveData.Equip[saveData.Character.Equip[i]].Name, typeof(Sprite)) as Sprite;
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = "头：" + ColorEquipName(saveData.Character.Equip[i]);
                    }
                    if (saveData.Equip[saveData.Character.Equip[i]].Kind == "身")
                    {
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(2).GetComponent<Image>().enabled = true;
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(2).GetComponent<Image>().sprite = Resources.Load("Equip" + saveData.Equip[saveData.Character.Equip[i]].Name, typeof(Sprite)) as Sprite;
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(2).GetChild(0).GetComponent<Text>().text = "身：" + ColorEquipName(saveData.Character.Equip[i]);
                    }
                    if (saveData.Equip[saveData.Character.Equip[i]].Kind == "手")
                    {
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(3).GetComponent<Image>().enabled = true;
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(3).GetComponent<Image>().sprite = Resources.Load("Equip" + saveData.Equip[saveData.Character.Equip[i]].Name, typeof(Sprite)) as Sprite;
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = "手：" + ColorEquipName(saveData.Character.Equip[i]);
                    }
                    if (saveData.Equip[saveData.Character.Equip[i]].Kind == "腿")
                    {
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(4).GetComponent<Image>().enabled = true;
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(4).GetComponent<Image>().sprite = Resources.Load("Equip" + saveData.Equip[saveData.Character.Equip[i]].Name, typeof(Sprite)) as Sprite;
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(4).GetChild(0).GetComponent<Text>().text = "腿：" + ColorEquipName(saveData.Character.Equip[i]);
                    }
                    if (saveData.Equip[saveData.Character.Equip[i]].Kind == "脚")
                    {
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(5).GetComponent<Image>().enabled = true;
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(5).GetComponent<Image>().sprite = Resources.Load("Equip" + saveData.Equip[saveData.Character.Equip[i]].Name, typeof(Sprite)) as Sprite;
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(5).GetChild(0).GetComponent<Text>().text = "脚：" + ColorEquipName(saveData.Character.Equip[i]);
                    }
                }
                // State i goes to child 1 + i of GetChild(1), because child 0 holds the equipment
                // slots. Three states fill children 1, 2 and 3, so the panel needs at least Count
                // + 1 children. Text children beyond the current count are not cleared here.
                for (int i = 0; i < saveData.Character.State.Count; i++)
                {
                    Tmp.transform.GetChild(1).GetChild(1 + i).GetComponent<Text>().text = saveData.Character.State[i].Name + ":" + saveData.Character.State[i].Level + "层";
                }
            }

        }
        else if (MapName == "item")
        {
            // Every saved item is checked against every kind. The kinds of one category are
            // distinct, so an item matches at most once and gets at most one button.
            for (int i = 0; i < saveData.Item.Count; i++)
            {
                for (int j = 0; j < kind.Count; j++)
                {
                    // Items with Num 0 or below are skipped but stay in saveData.Item, so list
                    // positions and the indexes stored in button names do not shift.
                    if ((saveData.Item[i].Kind == kind[j]) && (saveData.Item[i].Num > 0))
                    {
                        GameObject popbutton = Resources.Load("Item", typeof(GameObject)) as GameObject;
                        // Buttons go under GetChild(1).GetChild(0) of the panel. Every list branch
                        // except market and depot uses this content parent.
                        GameObject button = Instantiate(popbutton, Tmp.transform.GetChild(1).GetChild(0));
                        // The name is the item's index in saveData.Item, e.g. "4". The
                        // description, sell and use handlers receive this object, so its name is
                        // the link back to the save entry.
                        button.name = string.Empty + i;
                        button.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load("Item" + saveData.Item[i].Name, typeof(Sprite)) as Sprite;
                        // The lambdas capture button, which is declared inside the loop body, so
                        // each listener refers to its own button rather than to the last one
                        // created.
                        button.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
                        {
                            this.ItemDescription(button.gameObject);
                        });
                        // Children of the Item prefab, in order: 0 icon and description button, 1
                        // colored name, 2 count, 3 sell button, 4 use button.
                        button.transform.GetChild(1).GetComponent<Text>().text = ColorItemName(saveData.Item[i].Name);
                        button.transform.GetChild(2).GetComponent<Text>().text = string.Empty + saveData.Item[i].Num;
                        button.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
                        {
                            this.ItemSell(button.gameObject);
                        });
                        button.transform.GetChild(4).GetComponent<Button>().onClick.AddListener(() =>
                        {
                            this.ItemUse(button.gameObject);
                        });
                    }
                }
            }
        }
        else if (MapName == "equip")
        {
            // Equipment is filtered by Kind like items but with no count check, so every owned
            // piece of the selected kind is listed.
            for (int i = 0; i < saveData.Equip.Count; i++)
            {
                for (int j = 0; j < kind.Count; j++)
                {
                    if (saveData.Equip[i].Kind == kind[j])
                    {
                        GameObject popbutton = Resources.Load("Equip", typeof(GameObject)) as GameObject;
                        GameObject button = Instantiate(popbutton, Tmp.transform.GetChild(1).GetChild(0));
                        button.name = string.Empty + i;
                        button.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load("Equip" + saveData.Equip[i].Name, typeof(Sprite)) as Sprite;
                        button.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
                        {
                            this.EquipDescription(button.gameObject);
                        });
                        // ColorEquipName takes the index i here, while the other Color helpers
                        // take a name.
                        button.transform.GetChild(1).GetComponent<Text>().text = ColorEquipName(i);
                        // Set when this equipment index is found in Character.Equip. It decides
                        // which of the two button setups below applies.
                        bool isequipped = false;
                        button.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
                        {
                            this.EquipSell(button.gameObject);
                        });
                        // An equipped piece gets the 卸下 label wired to EquipUnUse and its sell
                        // button hidden. The loop does not break on a match, so each matching
                        // entry in Character.Equip adds its own listener.
                        for (int k = 0; k < saveData.Character.Equip.Count; k++)
                        {
                            if (saveData.Character.Equip[k] == i)
                            {
                                button.transform.GetChild(3).GetChild(0).GetComponent<Text>().text = "卸下";
                                button.transform.GetChild(2).gameObject.SetActive(false);
                                button.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
                                {
                                    this.EquipUnUse(button.gameObject);
                                });
                                isequipped = true;
                            }
                        }
                        // Otherwise the label becomes 装备, the sell button is shown again, and the
                        // click goes to EquipUse. Setting both label and visibility in each case
                        // keeps the prefab's defaults from deciding the state.
                        if (!isequipped)
                        {
                            button.transform.GetChild(3).GetChild(0).GetComponent<Text>().text = "装备";
                            button.transform.GetChild(2).gameObject.SetActive(true);
                            button.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
                            {
                                this.EquipUse(button.gameObject);
                            });
                        }
                    }
                }
            }
        }
        else if (MapName == "book")
        {
            // Books are not filtered: each saved book gets one button, named by its index.
            for (int i=0;i<saveData.Book.Count;i++)
            {
                GameObject popbutton = Resources.Load("Book", typeof(GameObject)) as GameObject;
                GameObject button = Instantiate(popbutton, Tmp.transform.GetChild(1).GetChild(0));
                button.name = string.Empty + i;
                button.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load("Book" + saveData.Book[i].Name, typeof(Sprite)) as Sprite;
                button.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
                {
                    this.BookDescription(button.gameObject);
                });
                button.transform.GetChild(1).GetComponent<Text>().text = ColorBookName(saveData.Book[i].Name);
                // Use holds one cost per level, so its Length is the maximum level and Use[Level]
                // is the next upgrade's cost. With Level 2 and five costs the text reads 2/5 with
                // cost Use[2]. At Level 5 that index would be past the end, so the max-level text
                // is shown instead.
                if (saveData.Book[i].Level < saveData.Book[i].Use.Length)
                    button.transform.GetChild(2).GetComponent<Text>().text = "等级：" + saveData.Book[i].Level + "/"+saveData.Book[i].Use.Length + "\n花费：" + saveData.Book[i].Use[saveData.Book[i].Level];
                else
                    button.transform.GetChild(2).GetComponent<Text>().text = "等级：" + saveData.Book[i].Level + "/"+saveData.Book[i].Use.Length + "\n已满级";
                // The button is always labeled 升级 and wired to BookUse, including at max level.
                button.transform.GetChild(3).GetChild(0).GetComponent<Text>().text = "升级";
                button.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
                {
                    this.BookUse(button.gameObject);
                });
            }
        }
        else if (MapName == "skill")
        {
            // Skills follow the equipment pattern. They are filtered by Kind, and each is marked
            // by whether its index appears in Character.Skill.
            for (int i = 0; i < saveData.Skill.Count; i++)
            {
                for (int j = 0; j < kind.Count; j++)
                {
                    if (saveData.Skill[i].Kind == kind[j])
                    {
                        GameObject popbutton = Resources.Load("Skill", typeof(GameObject)) as GameObject;
                        GameObject button = Instantiate(popbutton, Tmp.transform.GetChild(1).GetChild(0));
                        button.name = string.Empty + i;
                        button.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load("Skill" + saveData.Skill[i].Name, typeof(Sprite)) as Sprite;
                        button.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
                        {
                            this.SkillDescription(button.gameObject);
                        });
                        button.transform.GetChild(1).GetComponent<Text>().text = ColorSkillName(saveData.Skill[i].Name);
                        // The level is shown over Needuse.Length, so that array's length serves as
                        // the level cap in this display, e.g. 3/10.
                        button.transform.GetChild(2).GetComponent<Text>().text = "等级：" + saveData.Skill[i].Level + "/"+saveData.Skill[i].Needuse.Length;
                        bool hasskill = false;
                        // Skills have no sell button, so only the label and listener of child 3
                        // change between the two cases.
                        for (int k = 0; k < saveData.Character.Skill.Count; k++)
                        {
                            if (saveData.Character.Skill[k] == i)
                            {
                                button.transform.GetChild(3).GetChild(0).GetComponent<Text>().text = "卸下";
                                button.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
                                {
                                    this.SkillUnUse(button.gameObject);
                                });
                                hasskill = true;
                            }
                        }
                        if (!hasskill)
                        {
                            button.transform.GetChild(3).GetChild(0).GetComponent<Text>().text = "装备";
                            button.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
                            {
                                this.SkillUse(button.gameObject);
                            });
                        }
                    }
                }
            }
        }
        else if (MapName == "mission")
        {
            // Missions are grouped by State matched against the kind strings, so 进行中 and 已完成 each
            // select only missions with that exact State.
            for (int i = 0; i < saveData.Mission.Count; i++)
            {
                for (int j = 0; j < kind.Count; j++)
                {
                    if (saveData.Mission[i].State == kind[j])
                    {
                        GameObject popbutton = Resources.Load("Mission", typeof(GameObject)) as GameObject;
                        GameObject button = Instantiate(popbutton, Tmp.transform.GetChild(1).GetChild(0));
                        button.name = string.Empty + i;
                        button.transform.GetChild(0).GetComponent<Text>().text = "任务：" + saveData.Mission[i].Name;
                        // The mission type gets a rich-text color tag: orange for 主线任务, green for
                        // 支线任务, blue for any other value.
                        string re = string.Empty;
                        if (saveData.Mission[i].Kind == "主线任务")
                            re = "orange";
                        else if (saveData.Mission[i].Kind == "支线任务")
                            re = "green";
                        else
                            re = "blue";
                        button.transform.GetChild(1).GetComponent<Text>().text = "<color=" + re + ">" + saveData.Mission[i].Kind + "</color>";
                        // Step indexes Target, so it must stay below Target.Length. Step 1 shows
                        // Target[1] as the current goal.
                        button.transform.GetChild(2).GetComponent<Text>().text = "当前目标：" + saveData.Mission[i].Target[saveData.Mission[i].Step];
                        // Rewards are concatenated into one string, each piece starting with a
                        // space.
                        string thing = string.Empty;
                        for (int k = 0; k < saveData.Mission[i].Reward.Count; k++)
                        {
                            // Price acts as the reward type code here, not as a price. 0 is an
                            // item, 1 a name colored by Rarity[Num] with a fixed count of 1, 2 a
                            // book, 3 to 5 and 7 numeric bonuses, and 6 NPC affection. Any other
                            // code adds nothing.
                            switch (saveData.Mission[i].Reward[k].Price)
                            {
                                case 0:
                                    // Items and books take their color from the rarity in
                                    // gameData, looked up by name through WhatItem or WhatBook.
                                    // NPC rewards read saveData.Npc through WhatNpc instead.
                                    thing += " <color=" + gameData.Item[WhatItem(saveData.Mission[i].Reward[k].Name)].Rarity + ">" + saveData.Mission[i].Reward[k].Name + "</color>*"+ saveData.Mission[i].Reward[k].Num;
                                    break;
                                case 1:
                                    // For type 1, Num is an index into the Rarity array, not a
                                    // count. Num 2 colors the name with Rarity[2], and the
                                    // quantity is always shown as 1.
                                    thing += " <color=" + Rarity[saveData.Mission[i].Reward[k].Num] + ">" + saveData.Mission[i].Reward[k].Name + "</color>*1";
                                    break;
                                case 2:
                                    thing += " 秘籍：" + "<color=" + gameData.Book[WhatBook(saveData.Mission[i].Reward[k].Name)].Rarity + ">" + saveData.Mission[i].Reward[k].Name + "</color>";
                                    break;
                                case 3:
                                    thing += " 金钱+" + saveData.Mission[i].Reward[k].Num;
                                    break;
                                case 4:
                                    thing += " 声望+" + saveData.Mission[i].Reward[k].Num;
                                    break;
                                case 5:
                                    // The sign is written out by hand. Num 3 gives +3, and Num -2
                                    // is negated before printing to give -2. A Num of 0 takes the
                                    // second branch and prints -0.
                                    if (saveData.Mission[i].Reward[k].Num > 0)
                                        thing += " 善恶"+"+" + saveData.Mission[i].Reward[k].Num;
                                    else
                                        thing += " 善恶"+"-" + (-saveData.Mission[i].Reward[k].Num);
                                    break;
                                case 6:
                                    thing += " <color="+saveData.Npc[WhatNpc(saveData.Mission[i].Reward[k].Name)].Rarity+ ">" + saveData.Mission[i].Reward[k].Name + "</color>好感*" + saveData.Mission[i].Reward[k].Num;
                                    break;
                                case 7:
                                    thing += " 经验+" + saveData.Mission[i].Reward[k].Num;
                                    break;
                                default:
                                    break;
                            }
                        }
                        button.transform.GetChild(3).GetComponent<Text>().text = "任务奖励：" + thing;
                    }
                }
            }
        }
        else if (MapName == "market")
        {
            // presentpanel was set from item at the top, so 商品 lists market goods and any other
            // value in the market map lists depot goods.
            if(presentpanel == "商品")
            { 
                for (int i = 0; i < saveData.MarketGoods.Count; i++)
                {
                    // Both goods lists use the DepotGoods prefab and parent under
                    // GetChild(0).GetChild(0), a different content path from the other branches.
                    GameObject popbutton = Resources.Load("DepotGoods", typeof(GameObject)) as GameObject;
                    GameObject button = Instantiate(popbutton, Tmp.transform.GetChild(0).GetChild(0));
                    // Market buttons are named Market plus their index, while depot buttons below
                    // use Depot plus the goods name. Code that reads these names has to handle
                    // both forms.
                    button.name = "Market" + i;
                    button.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load("Goods" + saveData.MarketGoods[i].Name, typeof(Sprite)) as Sprite;
                    button.transform.GetChild(1).GetComponent<Text>().text = "名字：" + saveData.MarketGoods[i].Name;
                    // For market goods, Num holds the current price.
                    button.transform.GetChild(2).GetComponent<Text>().text = "价格：" + saveData.MarketGoods[i].Num;
                    // The base price comes from the gameData.Goods entry with the same name. Saved
                    // 120 against base 100 gives (120-100)/100*100, shown as +20.00 in orange.
                    // Saved 80 gives -20.00 in red. If no name matches, child 3 keeps the prefab's
                    // text.
                    for (int j = 0; j < gameData.Goods.Count; j++)
                    {
                        if (saveData.MarketGoods[i].Name == gameData.Goods[j].Name)
                        {
                            if (saveData.MarketGoods[i].Num >= gameData.Goods[j].Num)
                                button.transform.GetChild(3).GetComponent<Text>().text = "+<color=orange>" + string.Format("{0:f2}", ((float)(saveData.MarketGoods[i].Num - gameData.Goods[j].Num) / (float)gameData.Goods[j].Num * 100)) + "</color>%";
                            else
                                button.transform.GetChild(3).GetComponent<Text>().text = "-<color=red>" + string.Format("{0:f2}", ((float)(gameData.Goods[j].Num - saveData.MarketGoods[i].Num) / (float)gameData.Goods[j].Num * 100)) + "</color>%";
                        }
                    }
                    // The whole goods entry is the click target, and UseAction receives the button
                    // object.
                    button.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        UseAction(button.gameObject);
                    });
                }
            }
            else
            {
                // Depot entries show Price and Num as separate fields, unlike market entries,
                // where Num is the price.
                for (int i = 0; i < saveData.DepotGoods.Count; i++)
                {
                    GameObject popbutton = Resources.Load("DepotGoods", typeof(GameObject)) as GameObject;
                    GameObject button = Instantiate(popbutton, Tmp.transform.GetChild(0).GetChild(0));
                    button.name = "Depot" + saveData.DepotGoods[i].Name;
                    button.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load("Goods" + saveData.DepotGoods[i].Name, typeof(Sprite)) as Sprite;
                    button.transform.GetChild(1).GetComponent<Text>().text = "名字：" + saveData.DepotGoods[i].Name;
                    button.transform.GetChild(2).GetComponent<Text>().text = "价格：" + saveData.DepotGoods[i].Price;
                    button.transform.GetChild(3).GetComponent<Text>().text = "数量：" + saveData.DepotGoods[i].Num;
                    button.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        UseAction(button.gameObject);
                    });
                }
            }
        }
    }
}
