/*
 * Handles the inventory actions of the shared GameManager: selling equipment singly or in bulk,
 * using items, reading letters, and putting equipment on or taking it off. Every action reads and
 * writes saveData. saveData.Character.Equip holds indices into saveData.Equip, so each removal
 * from saveData.Equip also shifts those indices down to keep them pointing at the same items.
 * Button handlers receive the pressed GameObject and parse its name as the list index. Delayed
 * rewards run as coroutines that wait one second before calling AddMoney or AddItem, and several
 * actions end with CreateItem(presentpanel) to rebuild the shown list from the changed data.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public partial class GameManager : MonoBehaviour
{
    //装备出售
    public void EquipSellAll()
    {
        // Sells every unworn item in saveData.Equip whose Rarity equals the picked rarity and
        // whose Level is at most the picked cap. It sums their Sellprice into price, pays the
        // total once through AddMoney, then rebuilds the list.
        int level = 0;
        string rarity=string.Empty;
        int price=0;
        //稀有度
        switch (equipsellrarity.value)
        {
            case 0: rarity = "white"; break;
            case 1: rarity = "lime"; break;
            case 2: rarity = "cyan"; break;
            case 3: rarity = "purple"; break;
            case 4: rarity = "red"; break;
            case 5: rarity = "orange"; break;
        }
        //等级
        switch (equipselllevel.value)
        {
            // Selected index 0 maps to a cap of 100, so it takes the most items, and indexes 1 to
            // 5 map to caps 10 to 50. For example, level index 2 with rarity index 1 sells lime
            // items of level 20 or lower.
            case 0: level = 100; break;
            case 1: level = 10; break;
            case 2: level = 20; break;
            case 3: level = 30; break;
            case 4: level = 40; break;
            case 5: level = 50; break;
        }
        //逐一开始出售
        for(int p=0;p<saveData.Equip.Count;p++)
        {
            // An item whose index appears in saveData.Character.Equip is being worn, so it is
            // never sold here, whatever its rarity or level.
            bool can=true;
            for (int t = 0; t < saveData.Character.Equip.Count; t++)
            {
                if (saveData.Character.Equip[t] == p)
                    can = false;
            }
            if(can&&saveData.Equip[p].Rarity==rarity&&saveData.Equip[p].Level<=level)
            {
                price = price + saveData.Equip[p].Sellprice;
                // Removing index p shifts every later item down by one, so worn indices above p
                // are decremented to keep naming the same item. Example: with worn list [2],
                // selling index 0 turns it into [1], which is where that item sits after RemoveAt.
                for(int q=0;q<saveData.Character.Equip.Count;q++)
                {
                    if(saveData.Character.Equip[q]>p)
                    {
                        saveData.Character.Equip[q]--;
                    }
                }
                saveData.Equip.RemoveAt(p);
                // Stepping p back re-checks the slot that now holds the next item. Without it, the
                // item that slid into index p would be skipped.
                p--;
            }
        }
        // Paid once, after the loop, as a single sum. When nothing matched, price stays 0.
        AddMoney(price);
        CreateItem(presentpanel);
    }

    //物品出售按下物品按钮
    void EquipSell(GameObject a)
    {
        // The button's name is its index in saveData.Equip. sellindex keeps that index for
        // EquipSellConfim, so the confirm step relies on the list not changing between the two
        // calls.
        sellindex = int.Parse(a.name);
        PanelSell.SetActive(true);
        // Child 1 of the sell panel is hidden and child 2 is shown. The price line under child 2
        // is then filled from the chosen item's Sellprice.
        PanelSell.transform.GetChild(1).gameObject.SetActive(false);
        PanelSell.transform.GetChild(2).gameObject.SetActive(true);
        PanelSell.transform.GetChild(2).GetChild(1).GetComponent<Text>().text = "价格：" + saveData.Equip[sellindex].Sellprice;
    }

    //物品出售面板按下确认按钮
    public void EquipSellConfim()
    {
        // The price is read and paid before RemoveAt, while sellindex still points at the chosen
        // item.
        AddMoney(saveData.Equip[sellindex].Sellprice);
        // Same index shift as in EquipSellAll: worn indices above sellindex move down by one so
        // they still name the same items once the entry is removed.
        for (int i = 0; i < saveData.Character.Equip.Count; i++)
        {
            if (saveData.Character.Equip[i] > sellindex)
                saveData.Character.Equip[i]--;
        }
        saveData.Equip.RemoveAt(sellindex);
        PanelSell.SetActive(false);
        CreateItem(presentpanel);
    }

    //按物品按钮
    void ItemUse(GameObject a)
    {
        //书信
        if (saveData.Item[int.Parse(a.name)].Kind == "书信")
        {
            // A letter opens the letter panel and shows a loading text at once. WatchBook later
            // replaces that text with the file named after the item, and the letter is not
            // consumed.
            PanelLetter.SetActive(true);
            PanelLetter.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text = "<size=70>Loading……\n加载中……</size>";
            StartCoroutine(WatchBook(saveData.Item[int.Parse(a.name)].Name));
        }//丹药
        else if (saveData.Item[int.Parse(a.name)].Kind == "丹药")
        {
            // Pills, gifts, materials and event items only show a message and stay in the
            // inventory. A material whose Effect names none of the three crafting kinds shows
            // nothing at all.
            InfoShow("只能在战斗中使用！");
        }//礼物
        else if (saveData.Item[int.Parse(a.name)].Kind == "礼物")
        {
            InfoShow("只能在送礼中使用！");
        }//材料
        else if (saveData.Item[int.Parse(a.name)].Kind == "材料")
        {
            if(saveData.Item[int.Parse(a.name)].Effect.Contains("打造"))
            {
                InfoShow("打造材料，不可使用！");
            }
            else if (saveData.Item[int.Parse(a.name)].Effect.Contains("炼药"))
            {
                InfoShow("炼药材料，不可使用！");
            }
            else if (saveData.Item[int.Parse(a.name)].Effect.Contains("烹饪"))
            {
                InfoShow("烹饪材料，不可使用！");
            }
        }//事件
        else if (saveData.Item[int.Parse(a.name)].Kind == "事件")
        {
            InfoShow("不可使用！");
        }//可使用物品
        else
        {
            // Any other kind is consumed. The switch applies the effect for the item's Name, and
            // an unmatched name applies nothing but still reaches the removal below. Int
            // Random.Range excludes its upper bound, so Random.Range(1, 4) gives 1 to 3 layers.
            switch(saveData.Item[int.Parse(a.name)].Name)
            {
                case "吃剩下的包子":
                    saveData.Character.Hp += 500;
                    AddBuff("伤食",1f,5);
                    break;
                case "咸鱼干":
                    // Percent items scale with the current limits. With Hplimit 2000, this item
                    // restores 100 Hp.
                    saveData.Character.Hp += saveData.Character.Hplimit * 0.05f;
                    saveData.Character.Mp += saveData.Character.Mplimit * 0.05f;
                    AddBuff("异味", 1f, Random.Range(1, 4));
                    break;
                case "锅巴":
                    saveData.Character.Hp += 100;
                    AddBuff("饱腹",0.25f);
                    AddBuff("伤食",0.25f);
                    break;
                case "点心":
                    saveData.Character.Mp += 100;
                    AddBuff("暖胃",0.25f);
                    AddBuff("伤食",0.25f);
                    break;
                case "火腿":
                    saveData.Character.Hp += 500;
                    AddBuff("饱腹", 0.5f,Random.Range(1,3));
                    AddBuff("伤食", 0.5f, Random.Range(1, 3));
                    break;
                case "米粥":
                    saveData.Character.Mp += 500;
                    AddBuff("暖胃", 0.5f, Random.Range(1, 3));
                    AddBuff("伤食", 0.5f, Random.Range(1, 3));
                    break;
                case "酱肉包子":
                    saveData.Character.Hp += 1500;
                    // Nested ranges skew toward fewer layers: the inner call gives 2 or 3, so the
                    // outer gives 1, or 1 to 2. A single layer comes up about three times in four,
                    // and each AddBuff call rolls separately.
                    AddBuff("饱腹", 1f, Random.Range(1, Random.Range(2, 4)));
                    AddBuff("伤食", 1f, Random.Range(1, Random.Range(2, 4)));
                    break;
                case "蛋炒饭":
                    saveData.Character.Mp += 1500;
                    AddBuff("暖胃", 1f, Random.Range(1, Random.Range(2, 4)));
                    AddBuff("伤食", 1f, Random.Range(1, Random.Range(2, 4)));
                    break;
                case "海鲜大杂烩":
                    AddBuff("饱腹", 1f, Random.Range(1, 3));
                    AddBuff("暖胃", 1f, Random.Range(1, 3));
                    AddBuff("焕发", 1f, Random.Range(1, 3));
                    break;
                case "臭豆腐":
                    saveData.Character.Hp += saveData.Character.Hplimit * 0.1f;
                    saveData.Character.Mp += saveData.Character.Mplimit * 0.1f;
                    AddBuff("异味", 1f, Random.Range(2, 6));
                    break;
                case "炒面":
                    saveData.Character.Hp += 5000;
                    AddBuff("饱腹", 1f, Random.Range(2, 4));
                    break;
                case "珍珠翡翠白玉汤":
                    saveData.Character.Mp += 5000;
                    AddBuff("暖胃", 1f, Random.Range(2, 4));
                    break;
                case "狗不理包子":
                    saveData.Character.Hp += 10000;
                    AddBuff("饱腹", 1f, Random.Range(2, 4));
                    AddBuff("焕发", 1f, Random.Range(2, 4));
                    break;
                case "地三鲜":
                    saveData.Character.Mp += 10000;
                    AddBuff("暖胃", 1f, Random.Range(2, 4));
                    AddBuff("焕发", 1f, Random.Range(2, 4));
                    break;
                case "红烧肉":
                    saveData.Character.Hp += 10000;
                    saveData.Character.Mp += 10000;
                    break;
                case "烤腰子":
                    AddBuff("足劲", 1f, Random.Range(3, 6));
                    break;
                case "叫花鸡":
                    AddBuff("饱腹", 1f, 5);
                    AddBuff("暖胃", 1f, 5);
                    break;
                case "麻婆豆腐":
                    AddBuff("焕发", 1f, Random.Range(3, 6));
                    break;
                case "鱼汤":
                    saveData.Character.Hp += saveData.Character.Hplimit * 0.15f;
                    saveData.Character.Mp += saveData.Character.Mplimit * 0.15f;
                    AddBuff("异味",1f);
                    break;
                case "四喜丸子":
                    saveData.Character.Hp += 20000;
                    AddBuff("饱腹", 1f, 3);
                    break;
                case "烤鸭":
                    saveData.Character.Mp += 20000;
                    AddBuff("暖胃", 1f, 3);
                    break;
                case "年年有余":
                    saveData.Character.Hp += saveData.Character.Hplimit * 0.25f;
                    saveData.Character.Mp += saveData.Character.Mplimit * 0.25f;
                    AddBuff("饱腹", 1f, 2);
                    AddBuff("暖胃", 1f, 2);
                    AddBuff("足劲", 1f, 2);
                    AddBuff("焕发", 1f, 2);
                    break;
                case "佛跳墙":
                    saveData.Character.Hp += saveData.Character.Hplimit * 0.5f;
                    AddBuff("饱腹", 1f, 3);
                    AddBuff("暖胃", 1f, 3);
                    AddBuff("足劲", 1f, 3);
                    AddBuff("焕发", 1f, 3);
                    break;
                case "玉笛谁家听落梅":
                    saveData.Character.Mp += saveData.Character.Mplimit * 0.5f;
                    AddBuff("饱腹", 1f, 3);
                    AddBuff("暖胃", 1f, 3);
                    AddBuff("足劲", 1f, 3);
                    AddBuff("焕发", 1f, 3);
                    break;
                case "妈妈做的菜":
                    AddBuff("饱腹", 1f, 5);
                    AddBuff("暖胃", 1f, 5);
                    AddBuff("足劲", 1f, 5);
                    AddBuff("焕发", 1f, 5);
                    AddBuff("醒神", 1f, 5);
                    break;
                case "大麦茶":
                    // Tea items change Hplimit and Mplimit directly rather than current Hp or Mp.
                    saveData.Character.Hplimit += 1;
                    saveData.Character.Mplimit += 1;
                    AddBuff("醒神", 0.1f, 1);
                    break;
                case "花茶":
                    saveData.Character.Hplimit += 2;
                    AddBuff("醒神", 1f, 1);
                    break;
                case "铁观音":
                    saveData.Character.Mplimit += 2;
                    AddBuff("醒神", 1f, 1);
                    break;
                case "碧螺春":
                    saveData.Character.Hplimit += 3;
                    saveData.Character.Mplimit += 3;
                    AddBuff("醒神", 1f, 2);
                    break;
                case "龙井茶":
                    saveData.Character.Hplimit += 4;
                    saveData.Character.Mplimit += 4;
                    AddBuff("醒神", 1f, 3);
                    break;
                case "毛尖茶":
                    saveData.Character.Hplimit += 5;
                    saveData.Character.Mplimit += 5;
                    AddBuff("醒神", 1f, 4);
                    break;
                case "大红袍":
                    saveData.Character.Hplimit += 10;
                    saveData.Character.Mplimit += 10;
                    AddBuff("醒神", 1f, 5);
                    break;
                case "米酒":
                    AddBuff("醉酒",1f,Random.Range(1,3));
                    AddBuff("焕发",0.25f);
                    break;
                case "汾酒":
                    AddBuff("醉酒", 1f, Random.Range(1, 3));
                    AddBuff("足劲", 0.25f);
                    break;
                case "杜康酒":
                    AddBuff("醉酒", 1f, Random.Range(1, 4));
                    AddBuff("焕发", 0.75f);
                    break;
                case "老白干":
                    AddBuff("醉酒", 1f, Random.Range(3, 5));
                    break;
                case "桃花酿":
                    AddBuff("醉酒", 1f, Random.Range(3, 6));
                    AddBuff("足劲", 1f);
                    AddBuff("焕发", 1f);
                    break;
                case "竹叶青":
                    AddBuff("醉酒", 1f, 4);
                    AddBuff("足劲", 1f, 2);
                    AddBuff("焕发", 1f, 2);
                    break;
                case "茅台酒":
                    AddBuff("醉酒", 1f, 5);
                    AddBuff("足劲", 1f, 3);
                    AddBuff("焕发", 1f, 3);
                    break;
                case "猴儿酒":
                    saveData.Character.Attack += 250;
                    AddBuff("醉酒", 1f, 10);
                    AddBuff("足劲", 1f, 10);
                    break;
                case "地瓜干":
                    saveData.Character.Hplimit += 25;
                    saveData.Character.Mplimit += 25;
                    break;
                case "海参":
                    saveData.Character.Hplimit += 25;
                    break;
                case "鲍鱼":
                    saveData.Character.Mplimit += 25;
                    break;
                case "大蟠桃":
                    saveData.Character.Hplimit += 100;
                    break;
                case "千年人参":
                    saveData.Character.Hplimit += 200;
                    break;
                case "莽牯朱蛤":
                    saveData.Character.Du += 150;
                    break;
                case "千年灵芝":
                    saveData.Character.Hplimit += 500;
                    break;
                case "天山雪莲":
                    saveData.Character.Mplimit += 500;
                    break;
                case "瘪瘪的钱包":
                    // Wallets, bags and tickets show a one second process message and start a
                    // coroutine that pays out after its own one second wait. The item itself is
                    // removed right away below.
                    OnProcess("翻钱中，勿扰",1f);
                    StartCoroutine(RandomMoney(0));
                    break;
                case "鼓鼓的钱包":
                    OnProcess("翻钱中，勿扰", 1f);
                    StartCoroutine(RandomMoney(1));
                    break;
                case "瘪瘪的包裹":
                    Instance.OnProcess("翻东西中", 1f);
                    StartCoroutine(RandomItem(0));
                    break;
                case "鼓鼓的包裹":
                    Instance.OnProcess("翻东西中", 1f);
                    StartCoroutine(RandomItem(1));
                    break;
                case "彩票":
                    OnProcess("开奖中，勿扰", 1f);
                    StartCoroutine(RandomMoney(2));
                    break;
                case "刮刮乐":
                    OnProcess("刮奖中，勿扰", 1f);
                    StartCoroutine(RandomMoney(3));
                    break;
            }
            // Removes one unit by name through AddItem with a negative count, then rebuilds the
            // list. Coroutines started above run only after this removal.
            AddItem(saveData.Item[int.Parse(a.name)].Name, -1);
            CreateItem(presentpanel);
        }
    }

    //开启随机金钱

    //kind 0瘪瘪的钱包 1鼓鼓的钱包 2彩票 3刮刮乐
    IEnumerator RandomMoney(int kind)
    {
        // The wait matches the 1f passed to OnProcess in ItemUse.
        yield return new WaitForSeconds(1f);

        int money = 0;

        switch(kind)
        {
            // Three nested draws with exclusive upper bounds: the innermost gives 500 to 752, the
            // middle 250 to at most 751, and the outer 20 to at most 750. Small sums are therefore
            // far more likely than the maximum.
            case 0:money = Random.Range(20, Random.Range(250, Random.Range(500, 753))); break;
            // Same nesting for the full wallet: 1000 to 2502, then 500 to at most 2501, then 100
            // to at most 2500.
            case 1:money = Random.Range(100, Random.Range(500, Random.Range(1000, 2503))); break;
            case 2:
                // One float roll is tested against rising thresholds, so each prize band is the
                // gap between two of them. The bands are 5000000 for under 0.005 percent, 500000
                // for the next 0.045 percent, 50000 for 0.05 percent, 5000 for 4.9 percent, 100
                // for 30 percent, and nothing for the remaining 65 percent.
                float num1 = Random.Range(0f, 1f);
                if (num1< 0.00005f)
                    money = 5000000;
                else if (num1 < 0.0005f)
                    money = 500000;
                else if (num1 < 0.001f)
                    money = 50000;
                else if (num1 < 0.05f)
                    money = 5000;
                else if (num1 < 0.35f)
                    money = 100;
                break;
            case 3:
                float num2 = Random.Range(0f, 1f);
                // Bands work the same way: 50000 at 0.1 percent, 10000 at 0.9, 5000 at 4, 1000 at
                // 5, 500 at 10, 100 at 40, and 0 for the last 40 percent.
                if (num2 < 0.001f)
                    money = 50000;
                else if (num2 < 0.01f)
                    money = 10000;
                else if (num2 < 0.05f)
                    money = 5000;
                else if (num2 < 0.1f)
                    money = 1000;
                else if (num2 < 0.2f)
                    money = 500;
                else if (num2 < 0.6f)
                    money = 100;
                break;
        }

        // AddMoney is called even when the draw gave 0.
        AddMoney(money);
    }

    //开启随机物品

    //kind 0 瘪瘪的包裹 1 鼓鼓的包裹
    IEnumerator RandomItem(int kind)
    {
        // Waits one second, like the money rewards, before any item is added.
        yield return new WaitForSeconds(1f);

        int tmp = 0;
        List<int> tmplist = new List<int>();
        // Candidates come from the full catalog in gameData, not from the player's inventory.
        // Every entry qualifies except the 事件 and 书信 kinds, as long as its Buyprice is 3000 or
        // less, and each is stored as a catalog index.
        for(int i=0;i<gameData.Item.Count;i++)
        {
            //非事件
            //非书信
            //价格不高于3000
            if (gameData.Item[i].Kind != "事件"&& gameData.Item[i].Kind != "书信"&&( gameData.Item[i].Buyprice )<= 3000)
                tmplist.Add(i);//添加到可用物品列表
        }

        int num = 0;
        switch(kind)
        {
            case 0:
                // The thin bag gives 0 to 2 items and can come up empty. The full bag gives 1 to 3
                // and never does.
                num = Random.Range(0, 3);
                break;
            case 1:
                num = Random.Range(1, 4);
                break;
        }
        if (num == 0)
            InfoShow("包裹里空空如也……");
        else
        {
            for (int i = 0; i < num; i++)
            {
                // Each pick is independent, so the same catalog entry can be added more than once.
                tmp = tmplist[Random.Range(0, tmplist.Count)];
                AddItem(gameData.Item[tmp].Name, 1);
            }
        }
    }

    //按概率增加状态层数
    void AddBuff(string a,float rate,int layer=1)
    {
        // One roll decides the whole call, so with rate 0.25 the layers are added about one time
        // in four. Only existing State entries with the matching name gain layer, and if the
        // character has no such entry, nothing changes.
        if (Random.Range(0f, 1f) < rate)
        {
            for (int i = 0; i < saveData.Character.State.Count; i++)
            {
                if (saveData.Character.State[i].Name == a)
                {
                    saveData.Character.State[i].Level += layer;
                }
            }
        }
    }

    //加载书信内容
    private IEnumerator WatchBook(string a)
    {
        // The letter is a text file named after the item, under path. The loading text stays until
        // the request finishes. The request is disposed when the coroutine ends.
        using WWW www = new WWW(path + "/" + a + ".txt");
        // Polls once per frame until the download is done, so waiting never stalls the game loop.
        while (!www.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        // Overwrites the loading text that ItemUse placed in the same Text component.
        PanelLetter.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text = www.text;
    }

    //装备装上
    void EquipUse(GameObject a)
    {
        // Only one worn item per kind is allowed. The chosen item is refused when any worn item's
        // Kind equals presentpanel.
        bool canequip = true;

        for(int i=0;i<saveData.Character.Equip.Count;i++)
        {
            if (saveData.Equip[saveData.Character.Equip[i]].Kind == presentpanel)
                canequip = false;
        }
        if (canequip)
        {
            // 0 means all checks passed, 1 means the level is too low, and 2 means some skill
            // limit is unmet.
            int failreason = 0;
            // Level is checked first. Skill limits are checked only when the level passes, and any
            // one failing limit gives failreason 2. Limit names not listed below are ignored.
            if (saveData.Equip[int.Parse(a.name)].Level > saveData.Character.Level)
                failreason = 1;
            else
            {
                for (int i = 0; i < saveData.Equip[int.Parse(a.name)].Limit.Count; i++)
                {
                    switch (saveData.Equip[int.Parse(a.name)].Limit[i].Name)
                    {
                        case "拳掌":
                            if (saveData.Character.Quan < saveData.Equip[int.Parse(a.name)].Limit[i].Num)
                                failreason = 2;
                            break;
                        case "刀剑":
                            if (saveData.Character.Dao < saveData.Equip[int.Parse(a.name)].Limit[i].Num)
                                failreason = 2;
                            break;
                        case "棍棒":
                            if (saveData.Character.Gun < saveData.Equip[int.Parse(a.name)].Limit[i].Num)
                                failreason = 2;
                            break;
                        case "暗器":
                            if (saveData.Character.Anqi < saveData.Equip[int.Parse(a.name)].Limit[i].Num)
                                failreason = 2;
                            break;
                        case "内功":
                            if (saveData.Character.Nei < saveData.Equip[int.Parse(a.name)].Limit[i].Num)
                                failreason = 2;
                            break;
                        case "医术":
                            if (saveData.Character.Yi < saveData.Equip[int.Parse(a.name)].Limit[i].Num)
                                failreason = 2;
                            break;
                        case "毒术":
                            if (saveData.Character.Du < saveData.Equip[int.Parse(a.name)].Limit[i].Num)
                                failreason = 2;
                            break;
                    }
                }
            }
            if (failreason == 1)
                InfoShow("等级不足，无法装备！");
            else if (failreason == 2)
                InfoShow("不满足装备要求！");
            else
            {
                // The item's index is stored in the worn list, which is why the selling code
                // shifts these indices after each removal from saveData.Equip.
                saveData.Character.Equip.Add(int.Parse(a.name));//加入装备列表
                // Inherent and Innum are parallel lists: code 0 adds to Hplimit, 1 to Mplimit, 2
                // to Attack, 3 to Defend and 4 to Speed, and any other code is skipped. Example:
                // Inherent [0, 2] with Innum [50, 10] gives Hplimit +50 and Attack +10.
                for (int i = 0; i < saveData.Equip[int.Parse(a.name)].Inherent.Count; i++)
                {
                    switch (saveData.Equip[int.Parse(a.name)].Inherent[i])
                    {
                        case 0:
                            saveData.Character.Hplimit += saveData.Equip[int.Parse(a.name)].Innum[i];
                            break;
                        case 1:
                            saveData.Character.Mplimit += saveData.Equip[int.Parse(a.name)].Innum[i];
                            break;
                        case 2:
                            saveData.Character.Attack += saveData.Equip[int.Parse(a.name)].Innum[i];
                            break;
                        case 3:
                            saveData.Character.Defend += saveData.Equip[int.Parse(a.name)].Innum[i];
                            break;
                        case 4:
                            saveData.Character.Speed += saveData.Equip[int.Parse(a.name)].Innum[i];
                            break;
                    }
                }
                // Addition and Addnum follow the same code table, so an item's fixed and extra
                // bonuses stack on the same stats.
                for (int i = 0; i < saveData.Equip[int.Parse(a.name)].Addition.Count; i++)
                {
                    switch (saveData.Equip[int.Parse(a.name)].Addition[i])
                    {
                        case 0:
                            saveData.Character.Hplimit += saveData.Equip[int.Parse(a.name)].Addnum[i];
                            break;
                        case 1:
                            saveData.Character.Mplimit += saveData.Equip[int.Parse(a.name)].Addnum[i];
                            break;
                        case 2:
                            saveData.Character.Attack += saveData.Equip[int.Parse(a.name)].Addnum[i];
                            break;
                        case 3:
                            saveData.Character.Defend += saveData.Equip[int.Parse(a.name)].Addnum[i];
                            break;
                        case 4:
                            saveData.Character.Speed += saveData.Equip[int.Parse(a.name)].Addnum[i];
                            break;
                    }
                }
                // The list is rebuilt only on success; the failure messages leave the view as it
                // was.
                CreateItem(presentpanel);
            }
        }
        else
            InfoShow("该栏位已有装备！");
    }

    //装备脱下
    void EquipUnUse(GameObject a)
    {
        // Remove deletes the first entry equal to this index from the worn list.
        saveData.Character.Equip.Remove(int.Parse(a.name));//移除装备列表
        // Subtracts each bonus with the same code table EquipUse used to add it. Stats return to
        // their pre-wear values as long as the item's bonus lists have not changed since it was
        // put on.
        for (int i = 0; i < saveData.Equip[int.Parse(a.name)].Inherent.Count; i++)
        {
            switch (saveData.Equip[int.Parse(a.name)].Inherent[i])
            {
                case 0:
                    saveData.Character.Hplimit -= saveData.Equip[int.Parse(a.name)].Innum[i];
                    break;
                case 1:
                    saveData.Character.Mplimit -= saveData.Equip[int.Parse(a.name)].Innum[i];
                    break;
                case 2:
                    saveData.Character.Attack -= saveData.Equip[int.Parse(a.name)].Innum[i];
                    break;
                case 3:
                    saveData.Character.Defend -= saveData.Equip[int.Parse(a.name)].Innum[i];
                    break;
                case 4:
                    saveData.Character.Speed -= saveData.Equip[int.Parse(a.name)].Innum[i];
                    break;
            }
        }
        for (int i = 0; i < saveData.Equip[int.Parse(a.name)].Addition.Count; i++)
        {
            switch (saveData.Equip[int.Parse(a.name)].Addition[i])
            {
                case 0:
                    saveData.Character.Hplimit -= saveData.Equip[int.Parse(a.name)].Addnum[i];
                    break;
                case 1:
                    saveData.Character.Mplimit -= saveData.Equip[int.Parse(a.name)].Addnum[i];
                    break;
                case 2:
                    saveData.Character.Attack -= saveData.Equip[int.Parse(a.name)].Addnum[i];
                    break;
                case 3:
                    saveData.Character.Defend -= saveData.Equip[int.Parse(a.name)].Addnum[i];
                    break;
                case 4:
                    saveData.Character.Speed -= saveData.Equip[int.Parse(a.name)].Addnum[i];
                    break;
            }
        }
        CreateItem(presentpanel);
    }
}
