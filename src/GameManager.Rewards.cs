/*
 * Turns story-flow requests, exchange purchases, mission state changes and reward claims into
 * changes to saveData, showing feedback through InfoShow and the reward, progress and card panels.
 * The Flow methods take their arguments from MainFlowChart.Variables, with slot 0 parsed as an
 * integer and slot 1 used as a name. Finishing a mission fills a reward panel with buttons whose
 * GameObject names carry the reward kind, name and amount; GiveReward reads those names back,
 * applies the reward and destroys the button. Equipment rewards go through AddEquip, which shows a
 * progress bar and then runs the CreateEquipment coroutine to roll random stats and add the piece
 * to saveData.Equip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fungus;
using UnityEngine.UI;
public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Each attempt costs one point of Good and rolls r in [0,1]. Above 0.75 a book is chosen, 0.2
    /// up to 0.75 is the ordinary outcome, and below 0.2 is the caught outcome.
    /// </summary>
    private void FlowSteal()
    {
        AddGood(-1);
        float r= Random.Range(0f, 1f);
        string _name = string.Empty;
        bool _isnew = true;
        // The book bands split the top quarter as 2.5%, 7.5%, 7% and 8%. For example, r = 0.8
        // falls in (0.775, 0.85] and picks the second title.
        if (r > 0.75f)
        {
            if (r>0.75&&r<=0.775f)
            {
                _name = "易筋经";
            }
            else if(r > 0.775 && r <= 0.85f)
            {
                _name = "拈花指";
            }
            else if (r > 0.85 && r <= 0.92f)
            {
                _name = "金瓶梅";
            }
            else
            {
                _name = "西厢记";
            }
            // Scans the whole list without breaking, so one earlier match is enough to mark the
            // book as already owned.
            for(int i = 0; i < saveData.StealBooks.Count; i++)
            {
                if(saveData.StealBooks[i]== _name)
                {
                    _isnew = false;
                }
            }
            if (_isnew)
            {
                Flowchart.BroadcastFungusMessage("顺书" + _name);
                saveData.StealBooks.Add(_name);
            }
            else if(saveData.StealBooks.Count >= 4)
            {
                Flowchart.BroadcastFungusMessage("顺书隐藏");
            }
            else
            {
                FlowSteal();
            }
        }
        else if (r < 0.2f)
        {
            Flowchart.BroadcastFungusMessage("顺书被抓");
        }
        else
        {
            Flowchart.BroadcastFungusMessage("顺书日常");
        }
    }

    /// <summary>
    /// Looks up the price of the skill named in Variables[1] and charges it only if Money covers
    /// it. A name missing from the table keeps the price at 0, so the check passes and AddMoney(-0)
    /// reports a gain of 0.
    /// </summary>
    private void FlowLearn()
    {
        int _money=0;
        switch (MainFlowChart.Variables[1].ToString())
        {
            case "花拳绣腿":
                _money = 500;
                break;
            case "铁砂掌":
                _money = 2000;
                break;
            case "劈空掌":
                _money = 5000;
                break;
            case "太祖长拳":
                _money = 50000;
                break;
            case "松风剑法":
                _money = 1200;
                break;
            case "八仙剑法":
                _money = 10000;
                break;
            case "江湖棒法":
                _money = 1000;
                break;
            case "中平枪法":
                _money = 6500;
                break;
        }
        // The skill is added only after the money is taken, so a failed check leaves both money
        // and skills untouched.
        if(saveData.Character.Money>= _money)
        {
            AddMoney(-_money);
            AddSkill(MainFlowChart.Variables[1].ToString());
        }
        else
        {
            InfoShow("金钱不足，无法学习！");
        }
    }
    /// <summary>
    /// Exchanges fame for a book. Fame is taken directly from the character instead of through
    /// AddFame, so no fame message appears, only AddBook's own effects. A title missing from the
    /// table costs 0.
    /// </summary>
    public void DuiHuanBook(string book)
    {
        int _fame=0;
        switch (book)
        {
            case "强身健体术":
                _fame = 30;
                break;
            case "饮血魔功":
                _fame = 150;
                break;
            case "离合参商":
                _fame = 200;
                break;
        }
        // Equal fame is enough. With Fame 30, the 30-point book leaves Fame at 0.
        if (saveData.Character.Fame >= _fame)
        {
            saveData.Character.Fame -= _fame;
            AddBook(book);
        }
        else
        {
            InfoShow("声望不足！");
        }
    }
    /// <summary>
    /// Works like DuiHuanBook but grants a skill, with its own table of costs. Unlisted names cost
    /// 0 fame.
    /// </summary>
    public void DuiHuanSkill(string skill)
    {
        int _fame = 0;
        switch (skill)
        {
            case "五罗轻烟掌":
                _fame = 60;
                break;
            case "八卦游龙掌":
                _fame = 70;
                break;
            case "白虹掌力":
                _fame = 80;
                break;
            case "大慈大悲千叶手":
                _fame = 150;
                break;
            case "玄冥神掌":
                _fame = 200;
                break;
            case "逍遥游掌法":
                _fame = 200;
                break;
            case "黯然销魂掌":
                _fame = 500;
                break;
            case "金蛇剑法":
                _fame = 50;
                break;
            case "摩诃指":
                _fame = 40;
                break;
            case "多罗叶指":
                _fame = 250;
                break;
            case "夏侯箭术":
                _fame = 20;
                break;
        }
        if (saveData.Character.Fame >= _fame)
        {
            saveData.Character.Fame -= _fame;
            AddSkill(skill);
        }
        else
        {
            InfoShow("声望不足！");
        }
    }

    private void FlowBattle()
    {
        // int.Parse throws a FormatException if Variables[0] does not hold an integer string, and
        // the same holds for every Flow method below that parses slot 0.
        BattlePlot(int.Parse(MainFlowChart.Variables[0].ToString()));
    }
    private void FlowItem()
    {
        AddItem(MainFlowChart.Variables[1].ToString(), int.Parse(MainFlowChart.Variables[0].ToString()));
    }
    private void FlowBook()
    {
        AddBook(MainFlowChart.Variables[1].ToString());
    }
    private void FlowSkill()
    {
        AddSkill(MainFlowChart.Variables[1].ToString());
    }
    private void FlowMask()
    {
        // activeInHierarchy is also false when a parent is inactive, so in that case the toggle
        // calls SetActive(true) even if the mask itself is already active.
        PanelMask.SetActive(!PanelMask.activeInHierarchy);
    }
    private void FlowAccept()
    {
        MissionAccept(MainFlowChart.Variables[1].ToString());
    }
    private void FlowComplete()
    {
        MissionComplete(MainFlowChart.Variables[1].ToString());
    }
    private void FlowUpdate()
    {
        MissionUpdate(MainFlowChart.Variables[1].ToString(), int.Parse(MainFlowChart.Variables[0].ToString()));
    }
    private void FlowMoney()
    {
        AddMoney(int.Parse(MainFlowChart.Variables[0].ToString()));
    }
    private void FlowFeeling()
    {
        AddFeeling(MainFlowChart.Variables[1].ToString(), int.Parse(MainFlowChart.Variables[0].ToString()));
    }
    private void FlowGood()
    {
        // Unlike AddGood, a value of 0 here shows the negative message, because the test is > 0
        // rather than >= 0.
        saveData.Character.Good += int.Parse(MainFlowChart.Variables[0].ToString());
        if (int.Parse(MainFlowChart.Variables[0].ToString()) > 0)
        {
            InfoShow("你变得更正气凌然了……");
        }
        else
        {
            InfoShow("你变得更邪气逼人了……");
        }
    }
    private void FlowFame()
    {
        // As in FlowGood, the amount is parsed twice and 0 counts as a drop.
        saveData.Character.Fame += int.Parse(MainFlowChart.Variables[0].ToString());
        if (int.Parse(MainFlowChart.Variables[0].ToString()) > 0)
        {
            InfoShow("你的声望提高了……");
        }
        else
        {
            InfoShow("你的声望降低了……");
        }
    }

    /// <summary>
    /// WhatMission turns the mission name into an index into saveData.Mission. Every mission method
    /// below calls it again for each access.
    /// </summary>
    public void MissionAccept(string name)
    {
        InfoShow("接受任务：" + saveData.Mission[WhatMission(name)].Name);
        saveData.Mission[WhatMission(name)].State = "进行中";
    }
    public void MissionUpdate(string name,int step)
    {
        InfoShow("任务：" + saveData.Mission[WhatMission(name)].Name+"已更新");
        saveData.Mission[WhatMission(name)].Step = step;
    }
    public void MissionComplete(string name)
    {
        InfoShow("完成任务：" + saveData.Mission[WhatMission(name)].Name);
        // Daily missions go back to the not-accepted state so they can be accepted again, while
        // other kinds are marked completed for good.
        if (saveData.Mission[WhatMission(name)].Kind == "日常任务")
        {
            saveData.Mission[WhatMission(name)].State = "未接受";
        }
        else
        {
            saveData.Mission[WhatMission(name)].State = "已完成";
        }
        // Rewards are built after the state change, so the panel opens with the mission already
        // counted as done.
        MissionReward(WhatMission(name));

    }
    /// <summary>
    /// Fills the reward panel with one button for each reward entry of the mission. The entry's
    /// Price field selects the kind, from 0 to 7, and any other value is skipped. Num is a
    /// quantity, except for equipment, where it indexes the Rarity array to choose the rarity name.
    /// </summary>
    private void MissionReward(int mission)
    {
        // Tmp is the shared container that CreateReward also writes into, so it has to be set
        // before any button is created.
        Tmp= PanelReward.transform.GetChild(1).GetChild(2).gameObject;
        PanelReward.SetActive(true);
        // Unity's Destroy only takes effect at the end of the frame, so childCount and GetChild(i)
        // stay stable while the old buttons are cleared.
        for (int i = 0; i < Tmp.transform.childCount; i++)
        {
            Destroy(Tmp.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < saveData.Mission[mission].Reward.Count; i++)
        {
            switch (saveData.Mission[mission].Reward[i].Price)
            {
                case 0:
                    CreateReward("物品", saveData.Mission[mission].Reward[i].Name, string.Empty, saveData.Mission[mission].Reward[i].Num);
                    break;
                case 1:
                    CreateReward("装备", saveData.Mission[mission].Reward[i].Name, Rarity[saveData.Mission[mission].Reward[i].Num], 0);
                    break;
                case 2:
                    CreateReward("秘籍", saveData.Mission[mission].Reward[i].Name, string.Empty, 0);
                    break;
                case 3:
                    CreateReward("金钱", string.Empty, string.Empty, saveData.Mission[mission].Reward[i].Num);
                    break;
                case 4:
                    CreateReward("声望", string.Empty, string.Empty, saveData.Mission[mission].Reward[i].Num);
                    break;
                case 5:
                    CreateReward("善恶", string.Empty, string.Empty, saveData.Mission[mission].Reward[i].Num);
                    break;
                case 6:
                    CreateReward("好感", saveData.Mission[mission].Reward[i].Name, string.Empty, saveData.Mission[mission].Reward[i].Num);
                    break;
                case 7:
                    CreateReward("经验", string.Empty, string.Empty, saveData.Mission[mission].Reward[i].Num);
                    break;
            }
        }
    }

    /// <summary>
    /// Builds one reward button under Tmp and stores its data in GameObject names: the button name
    /// is the kind, child 1 holds the name or amount, and child 2 holds the count or rarity.
    /// GiveReward parses these back, so both methods must keep the same layout for each kind.
    /// </summary>
    private void CreateReward(string kind,string name,string rarity,int num)
    {
        // b is a local of this call, so each listener's closure captures only the button made in
        // the same call.
        Button b;
        switch (kind)
        {
            case "物品":
                 b = Instantiate(RewardItem, Tmp.transform);
                b.name = kind;
                // The sprite path is the kind prefix joined to the item name, and the label colour
                // comes from the item's Rarity in gameData.
                b.GetComponent<Image>().sprite = (Sprite)Resources.Load("Item" + name, typeof(Sprite));
                b.transform.GetChild(1).gameObject.name = name;
                b.transform.GetChild(2).gameObject.name = string.Empty + num;
                b.transform.GetChild(0).GetComponent<Text>().text = "<color=" + gameData.Item[WhatItem(name)].Rarity + ">" + name + "</color>*" + num;
                b.onClick.AddListener(() => { GiveReward(b.gameObject); });
                break;
            case "装备":
                b = Instantiate(RewardItem, Tmp.transform);
                b.name = kind;
                b.GetComponent<Image>().sprite = (Sprite)Resources.Load("Equip" + name, typeof(Sprite));
                b.transform.GetChild(1).gameObject.name = name;
                b.transform.GetChild(2).gameObject.name = rarity;
                b.transform.GetChild(0).GetComponent<Text>().text = "<color=" + rarity + ">" + name + "</color>";
                b.onClick.AddListener(() => { GiveReward(b.gameObject); });
                break;
            case "秘籍":
                b = Instantiate(RewardItem, Tmp.transform);
                b.name = kind;
                b.GetComponent<Image>().sprite = (Sprite)Resources.Load("Book" + name, typeof(Sprite));
                b.transform.GetChild(1).gameObject.name = name;
                // The label colour uses the rarity argument, which MissionReward passes as an
                // empty string for books.
                b.transform.GetChild(0).GetComponent<Text>().text = "<color=" +rarity + ">" + name + "</color>";
                b.onClick.AddListener(() => { GiveReward(b.gameObject); });
                break;
            case "金钱":
                b = Instantiate(RewardMoney, Tmp.transform);
                b.name = kind;
                b.transform.GetChild(1).gameObject.name = string.Empty + num;
                b.transform.GetChild(0).GetComponent<Text>().text = string.Empty + num;
                b.onClick.AddListener(() => { GiveReward(b.gameObject); });
                break;
            case "声望":
                b = Instantiate(RewardFame, Tmp.transform);
                b.name = kind;
                b.transform.GetChild(1).gameObject.name = string.Empty + num;
                b.transform.GetChild(0).GetComponent<Text>().text = string.Empty + num;
                b.onClick.AddListener(() => { GiveReward(b.gameObject); });
                break;
            case "善恶":
                b = Instantiate(RewardGood, Tmp.transform);
                b.name = kind;
                b.transform.GetChild(1).gameObject.name = string.Empty + num;
                b.transform.GetChild(0).GetComponent<Text>().text = string.Empty + num;
                b.onClick.AddListener(() => { GiveReward(b.gameObject); });
                break;
            case "好感":
                b = Instantiate(RewardFeeling, Tmp.transform);
                b.name = kind;
                b.transform.GetChild(1).gameObject.name = name;
                b.transform.GetChild(2).gameObject.name = string.Empty + num;
                // The name is colour-tagged with the NPC's Rarity, looked up through WhatNpc.
                b.transform.GetChild(0).GetComponent<Text>().text = "<color="+ saveData.Npc[WhatNpc(name)].Rarity+">"+ name + "</color>*" + num;
                b.onClick.AddListener(() => { GiveReward(b.gameObject); });
                break;
            case "经验":
                b = Instantiate(RewardExp, Tmp.transform);
                b.name = kind;
                b.transform.GetChild(1).gameObject.name = string.Empty + num;
                b.transform.GetChild(0).GetComponent<Text>().text = string.Empty + num;
                b.onClick.AddListener(() => { GiveReward(b.gameObject); });
                break;
        }
    }

    /// <summary>
    /// A non-negative amount gets an explicit plus sign, and a negative one brings its own minus.
    /// For example, -500 shows as money "-500" and 500 as "+500".
    /// </summary>
    private void AddMoney(int amount)
    {
        saveData.Character.Money += amount;
        if (amount >= 0)
        {
            InfoShow("金钱+" + amount);
        }
        else
        {
            InfoShow("金钱" + amount);
        }
    }
    /// <summary>
    /// Zero counts as a rise here, which differs from FlowFame.
    /// </summary>
    private void AddFame(int amount)
    {
        saveData.Character.Fame += amount;
        if(amount >= 0)
        {
            InfoShow("你的声望提高了……");
        }
        else
        {
            InfoShow("你的声望降低了……");
        }

    }
    private void AddGood(int amount)
    {
        saveData.Character.Good += amount;
        if(amount >= 0)
        {
            InfoShow("你变得更正气凌然了……");
        }
        else
        {
            InfoShow("你变得更邪气逼人了……");
        }
    }
    private void AddExp(int amount)
    {
        saveData.Character.Exp += amount;
        if(amount >= 0)
        {
            InfoShow("经验+" + amount);
        }
        else
        {
            InfoShow("经验" + amount);
        }
    }
    /// <summary>
    /// WhatNpc is evaluated separately for the update and for the message colour, and all three
    /// calls use the same name.
    /// </summary>
    private void AddFeeling(string name, int amount)
    {
        saveData.Npc[WhatNpc(name)].Feeling += amount;
        if (amount >= 0)
        {
            InfoShow("<color="+ saveData.Npc[WhatNpc(name)].Rarity + ">"+ name + "</color>好感度+" + amount);
        }
        else
        {
            InfoShow("<color=" + saveData.Npc[WhatNpc(name)].Rarity + ">" + name + "</color>好感度" + amount);
        }
    }
    /// <summary>
    /// Dispatches on the button's name, which CreateReward set to the kind. int.Parse needs the
    /// numeric child names that CreateReward wrote. Destroying the button afterwards means each
    /// reward can be claimed only once.
    /// </summary>
    public void GiveReward(GameObject reward)
    {
        switch (reward.name)
        {
            case "物品":
                AddItem(reward.transform.GetChild(1).gameObject.name, int.Parse(reward.transform.GetChild(2).gameObject.name));
                break;
            case "装备":
                AddEquip(reward.transform.GetChild(1).gameObject.name, reward.transform.GetChild(2).gameObject.name);
                break;
            case "秘籍":
                AddBook(reward.transform.GetChild(1).gameObject.name);
                break;
            case "金钱":
                AddMoney(int.Parse(reward.transform.GetChild(1).gameObject.name));
                break;
            case "声望":
                AddFame(int.Parse(reward.transform.GetChild(1).gameObject.name));
                break;
            case "善恶":
                AddGood(int.Parse(reward.transform.GetChild(1).gameObject.name));
                break;
            case "好感":
                AddFeeling(reward.transform.GetChild(1).gameObject.name, int.Parse(reward.transform.GetChild(2).gameObject.name));
                break;
            case "经验":
                AddExp(int.Parse(reward.transform.GetChild(1).gameObject.name));
                break;
        }
        Destroy(reward.gameObject);
    }
    /// <summary>
    /// Sets the label and resets the slider to 0 with duration as its maximum, then shows the bar.
    /// Nothing shown here moves the slider forward.
    /// </summary>
    public void OnProcess(string text, float duration)
    {
        ProgressBar.transform.GetChild(1).GetComponent<Text>().text = text;
        ProgressBar.transform.GetChild(2).GetComponent<Slider>().maxValue = duration;
        ProgressBar.transform.GetChild(2).GetComponent<Slider>().value = 0;
        ProgressBar.SetActive(true);
    }
    /// <summary>
    /// The bar's duration and the coroutine's wait both use 0.6 seconds, so the card appears as the
    /// bar ends.
    /// </summary>
    public void AddEquip(string name, string rarity)
    {
        OnProcess("装备生成中", 0.6f);
        StartCoroutine(CreateEquipment(name, rarity, 0.6f));
    }
    /// <summary>
    /// After the delay, rolls a new piece from the gameData template. It uses the shared fields
    /// _inherent, seed, _addition, _addnum, _inherentnum, _addlength and _score, so those fields
    /// hold the latest roll afterwards.
    /// </summary>
    IEnumerator CreateEquipment(string name, string rarity, float time)
    {
        yield return new WaitForSeconds(time);
        // These fields keep values between rolls, so they are reset here. A rarity not listed
        // below leaves _addlength at 0.
        _addlength = 0;
        _score = 0;
        int eq = WhatEquip(name);
        int _level = gameData.Equip[eq].Level;
        // _inherent lists the stat codes every piece of this slot always has, and seed is the pool
        // the extra stats are drawn from. Weapons have one fixed stat but can draw any of the five
        // codes.
        switch (gameData.Equip[eq].Kind)
        {
            case "头":
                _inherent = new int[2] { 0, 3 };
                seed = new int[2] { 0, 3 };
                break;
            case "身":
                _inherent = new int[3] { 0, 1, 3 };
                seed = new int[3] { 0, 1, 3 };
                break;
            case "手":
                _inherent = new int[2] { 2, 3 };
                seed = new int[2] { 2, 3 };
                break;
            case "腿":
                _inherent = new int[2] { 1, 3 };
                seed = new int[2] { 1, 3 };
                break;
            case "脚":
                _inherent = new int[2] { 3, 4 };
                seed = new int[2] { 3, 4 };
                break;
            case "武器":
                _inherent = new int[1] { 2 };
                seed = new int[5] { 0, 1, 2, 3, 4 };
                break;
        }
        float multi=0;
        float min=0;
        float x =0;
        // Besides tinting the card, rarity sets the extra-stat count and three scale factors.
        // Integer Random.Range excludes its upper bound, so white gets 0 extras, lime 0 to 1, cyan
        // 0 to 2, purple 1 to 2, red 1 to 3 and orange 2 to 3.
        switch (rarity)
        {
            case "white":
                ShowCard.transform.GetChild(1).GetComponent<Image>().color=Color.white;
                x = 0f;
                min = 0.0f;
                multi = 1.6f;
                break;
            case "lime":
                ShowCard.transform.GetChild(1).GetComponent<Image>().color = Color.green;
                _addlength =Random.Range(0,2);
                 x = 0.5f;
                min = 0.25f;
                multi = 2f;
                break;
            case "cyan":
                ShowCard.transform.GetChild(1).GetComponent<Image>().color = Color.cyan;
                _addlength = Random.Range(0, Random.Range(2, 4));
                 x = 1.1f;
                min = 0.5f;
                multi = 2.5f;
                break;
            case "purple":
                ShowCard.transform.GetChild(1).GetComponent<Image>().color = Color.magenta;
                _addlength = Random.Range(1, Random.Range(2, 4));
                 x = 1.8f;
                min = 0.9f;
                multi = 3.1f;
                break;
            case "red":
                ShowCard.transform.GetChild(1).GetComponent<Image>().color = Color.red;
                _addlength = Random.Range(1, Random.Range(2, Random.Range(4, 6)));
                 x = 2.6f;
                min = 1.5f;
                multi = 3.7f;
                break;
            case "orange":
                ShowCard.transform.GetChild(1).GetComponent<Image>().color = Color.yellow;
                // When the inner call returns 2, Random.Range(2, 2) returns 2, since Unity gives
                // min when min equals max.
                _addlength = Random.Range(2, Random.Range(2, 5));
                 x = 3.5f;
                min = 2.2f;
                multi = 4.5f;
                break;

        }
        _addition = new int[_addlength];
        _addnum = new double[_addlength];
        _inherentnum = new double[_inherent.Length];
        // Innum is read by position i, so each template's Innum must have at least as many entries
        // as the slot's _inherent array.
        for (int i = 0; i < _inherent.Length; i++)
        {
            switch (_inherent[i])
            {
                case 0:
                case 1:
                case 2:
                case 3:
                     // Codes 0 to 3 scale the base. White clamps the first range to 0.8 to 1.2,
                     // while orange uses 2.5 to 3.5, and both are then multiplied by 0.8 to 1.2.
                     // With a base of 10, orange gives about 20 to 42.
                     _inherentnum[i] = (gameData.Equip[eq].Innum[i]*Random.Range(Mathf.Clamp(min+0.8f,0.8f,2.5f),Mathf.Clamp(multi-1f,1.2f,5f))*Random.Range(0.8f,1.2f));
                    break;
                case 4:
                    // Code 4 adds a random bonus to the base before the final spread instead of
                    // multiplying it. For lime, a base of 2 gives (2 + 1.05 to 2) times 0.8 to
                    // 1.2.
                    _inherentnum[i] = (gameData.Equip[eq].Innum[i] + Random.Range(min +0.8f, multi))*Random.Range(0.8f, 1.2f);
                    break;

            }
        }
        for (int i = 0; i < _addlength; i++)
        {
            // Extras are drawn with replacement, so the same code can appear more than once.
            _addition[i] = seed[Random.Range(0, seed.Length)];
            if (_addition[i] == 0 || _addition[i] == 1)
            {
                // For level 9 lime with code 0, the value is 10 × (5.5 to 7.5) × (1.05 to 2) ×
                // (0.8 to 1.2), about 46 to 180, clamped to at least 1.
                _addnum[i] = Mathf.Clamp(((_level + 1) * Random.Range(5f+x, 7f+x) * (Random.Range(0.8f +min, multi) * Random.Range(0.8f, 1.2f))),1,99999);
            }
            else if (_addition[i] == 2 || _addition[i] == 3)
            {
                // Codes 2 and 3 follow the same formula halved, and code 4 below divides by three
                // and caps at 3000.
                _addnum[i] = Mathf.Clamp(((_level + 1) * Random.Range(5f+x, 7f+x) * (Random.Range(0.8f +min, multi) * Random.Range(0.8f, 1.2f) / 2)),1,99999);
            }
            else if (_addition[i] == 4)
            {
                _addnum[i] = Mathf.Clamp(((_level + 1) * Random.Range(5f+x, 7f+x) * (Random.Range(0.8f +min, multi) * Random.Range(0.8f, 1.2f) / 3)),1,3000);
            }
        }
        // The description text lists the fixed stats first and then the extras. Each line comes
        // from Line, and AddScore adds to the running _score.
        string ss = "\n固有：";
        List<int> _in = new List<int>();
        List<double> _innum = new List<double>();
        List<int> _ad = new List<int>();
        List<double> _adnum = new List<double>();
        for (int i = 0; i < _inherent.Length; i++)
        {
            _in.Add(_inherent[i]);
            _innum.Add(_inherentnum[i]);
            ss = ss + "\n" + Line(_inherent[i], _inherentnum[i]);
            _score += AddScore(_inherent[i], _inherentnum[i]);
        }
        ss = ss + "\n附加：";
        for (int i = 0; i < _addition.Length; i++)
        {
            _ad.Add(_addition[i]);
            _adnum.Add(_addnum[i]);
            ss = ss + "\n" + Line(_addition[i], _addnum[i]);
            _score += AddScore(_addition[i], _addnum[i]);
        }
        // The stored integer is _score × 1.5 × (multi − 1). A score of 100 gives 315 at purple and
        // 90 at white.
        saveData.Equip.Add(new Equip(gameData.Equip[eq].Name, gameData.Equip[eq].Kind, rarity, ss, _level, (int)(_score * 1.5 * (multi - 1f)), _in, _innum, _ad, _adnum, gameData.Equip[eq].Limit,_score));
        // The score is shown with two decimals, and ChRarity supplies the rarity label text.
        ShowCard.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text = "<size=65><color=" + rarity + ">" + gameData.Equip[eq].Name + "</color></size>\n\n<size=60>" + ChRarity(rarity) + "</size>\n\n等级：" + _level + "级\n\n种类：" + gameData.Equip[eq].Kind + "\n\n评分：" + string.Format("{0:f2}", _score);
        ShowCard.transform.GetChild(1).GetChild(1).GetChild(1).GetComponent<Image>().sprite = (Sprite)Resources.Load("Equip" + gameData.Equip[eq].Name, typeof(Sprite));
        ShowCard.SetActive(true);
        CardColor(rarity);
    }

    /// <summary>
    /// Unknown names, those for which WhatItem returns -1, are dropped without any message.
    /// </summary>
    private void AddItem(string name,int num)
    {
        if(WhatItem(name)== -1)
        {
            return;
        }
        bool _bool = false;
        // The loop does not break, so every entry with the same name gets the amount added.
        for(int i = 0; i < saveData.Item.Count; i++)
        {
            if(saveData.Item[i].Name== name)
            {
                saveData.Item[i].Num += num;
                _bool = true;
            }
        }
        if (!_bool)
        {
            // A new stack copies the template's fields with the given count.
            saveData.Item.Add(new Item(gameData.Item[WhatItem(name)].Name, gameData.Item[WhatItem(name)].Kind, gameData.Item[WhatItem(name)].Rarity, gameData.Item[WhatItem(name)].Effect, gameData.Item[WhatItem(name)].Buyprice, gameData.Item[WhatItem(name)].Sellprice, num));
        }
        // A count of 0 takes the else branch and reports a reduction of 0. Negative counts are
        // shown as positive numbers after the reduction text.
        if (num > 0)
        {
            InfoShow("获得<color=" + gameData.Item[WhatItem(name)].Rarity + ">" + name + "</color>*" + num);
        }
        else
        {
            InfoShow("减少<color=" + gameData.Item[WhatItem(name)].Rarity + ">" + name + "</color>*" + (num*-1));
        }
    }
}
