/*
 * Runs several minigame and crafting screens of the game: learning books and skills, timed idle
 * sessions started with cards, forging weapons and gear, brewing medicine and cooking, a dice game
 * and a rock-paper-scissors game played for chips, and setting up a card-matching board. Each
 * screen has an Open method that shows its panel and refreshes it, dropdown or button handlers
 * that update shared fields (the make, recipe and casino fields), and Confirm handlers that read
 * those fields back. All results go into saveData, mostly through AddItem and AddExp, and InfoShow
 * reports them. Panels are found by fixed child indices, so each prefab's child order must match
 * the GetChild calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class GameManager : MonoBehaviour
{
    #region 江湖儿女
    /// <summary>
    /// Grants a book by name. Unknown names (WhatBook returns -1) are ignored without a message. A
    /// name already in saveData.Book only shows a notice, so the list never holds two books with
    /// the same name.
    /// </summary>
    private void AddBook(string a)//添加武学秘籍
    {
        if (WhatBook(a) == -1)
        {
            return;
        }
        bool isexist = false;
        // The loop scans the whole list even after a match; it only sets the flag.
        for (int j = 0; j < saveData.Book.Count; j++)
        {
            if (saveData.Book[j].Name == a)
            {
                isexist = true;
            }
        }
        if (!isexist)
        {
            saveData.Book.Add(gameData.Book[WhatBook(a)]);
            InfoShow("获得秘籍：<color=" + gameData.Book[WhatBook(a)].Rarity + ">" + a + "</color>");
        }
        else
        {
            InfoShow("已拥有此秘籍！");
        }
    }
    /// <summary>
    /// Grants a skill by name. Unknown names are ignored without a message, and duplicates only
    /// show a notice. A new skill gets its Needuse costs scaled by the character's Smart.
    /// </summary>
    private void AddSkill(string a)//添加武功
    {
        if (WhatSkill(a) == -1)
        {
            return;
        }
        bool isexist = false;
        for (int j = 0; j < saveData.Skill.Count; j++)
        {
            if (saveData.Skill[j].Name == a)
            {
                isexist = true;
            }
        }
        if (!isexist)
        {
            // A copy of the template is added, so the scaling below and later training leave
            // gameData unchanged.
            saveData.Skill.Add(LitJson.JsonMapper.ToObject<Skill>(LitJson.JsonMapper.ToJson(gameData.Skill[WhatSkill(a)])));
            // Each cost is multiplied by (149 - Smart) / 100 and truncated by the int cast. Smart
            // 49 keeps costs unchanged (factor 1.0). Smart 99 gives factor 0.5, so a cost of 200
            // becomes 100. Smart 100 gives 0.49, so 75 becomes 36.75 and then 36.
            for (int d = 0; d < saveData.Skill[saveData.Skill.Count - 1].Needuse.Length; d++)
            {
                saveData.Skill[saveData.Skill.Count - 1].Needuse[d] = (int)(saveData.Skill[saveData.Skill.Count - 1].Needuse[d] * ((149 - (saveData.Character.Smart)) / 100f));
            }
            InfoShow("学会武功：<color=" + gameData.Skill[WhatSkill(a)].Rarity + ">" + a + "</color>");
        }
        else
        {
            InfoShow("已学会此武功！");
        }
    }
    /// <summary>
    /// Rebuilds the idle-session list from saveData.Guajis each time it is called. Each row's
    /// GameObject name is its index in that list, and the button handlers parse that name back, so
    /// this must be rerun after any add or remove to keep the names matching the list.
    /// </summary>
    private void GuajiOpen()
    {
        PanelGuaji.SetActive(true);
        // Unity's Destroy takes effect at the end of the frame, so childCount stays the same while
        // this loop runs and every old row gets removed.
        for (int i = 0; i < PanelGuaji.transform.GetChild(1).GetChild(0).childCount; i++)//清空选项
        {
            Destroy(PanelGuaji.transform.GetChild(1).GetChild(0).GetChild(i).gameObject);
        }
        for (int j = 0; j < saveData.Guajis.Count; j++)//添加选项
        {
            // Children 0–3 of the row prefab are text fields. Buttons 4–7 are accelerate, complete
            // now, collect and cancel.
            GameObject g = Resources.Load("Guaji", typeof(GameObject)) as GameObject;
            GameObject gg = Instantiate(g, PanelGuaji.transform.GetChild(1).GetChild(0));
            gg.name = "" + j;
            gg.transform.GetChild(0).GetComponent<Text>().text = "挂机：" + saveData.Guajis[j].Name;
            gg.transform.GetChild(1).GetComponent<Text>().text = "可得经验：" + saveData.Guajis[j].Exp;
            gg.transform.GetChild(2).GetComponent<Text>().text = "开始时间：" + String.Format("{0:yyyy-MM-dd HH:mm:ss}", saveData.Guajis[j].Starttime);
            gg.transform.GetChild(3).GetComponent<Text>().text = "完成时间：" + String.Format("{0:yyyy-MM-dd HH:mm:ss}", saveData.Guajis[j].Endtime);
            gg.transform.GetChild(4).GetComponent<Button>().onClick.AddListener(() => { GuajiAccelerate(gg.gameObject); });
            gg.transform.GetChild(5).GetComponent<Button>().onClick.AddListener(() => { GuajiComplete(gg.gameObject); });
            gg.transform.GetChild(6).GetComponent<Button>().onClick.AddListener(() => { GuajiReward(gg.gameObject); });
            gg.transform.GetChild(7).GetComponent<Button>().onClick.AddListener(() => { GuajiCancel(gg.gameObject); });
        }
        // Adds one extra row that only shows child 8, the start button that opens the card picker.
        for (int i = 0; i < 1; i++)//添加新挂机
        {
            GameObject g = Resources.Load("Guaji", typeof(GameObject)) as GameObject;
            GameObject gg = Instantiate(g, PanelGuaji.transform.GetChild(1).GetChild(0));
            gg.name = "" + i;
            gg.transform.GetChild(8).gameObject.SetActive(true);
            gg.transform.GetChild(8).GetComponent<Button>().onClick.AddListener(() => { GuajiStart(); });
        }
    }
    /// <summary>
    /// Toggles the help box, which is child 6, and lists every item in gameData whose name contains
    /// "挂机卡".
    /// </summary>
    public void GuajiHelp()
    {
        PanelGuaji.transform.GetChild(6).gameObject.SetActive(!PanelGuaji.transform.GetChild(6).gameObject.activeInHierarchy);
        string a = string.Empty;
        for (int i = 0; i < gameData.Item.Count; i++)
        {
            if (gameData.Item[i].Name.Contains("挂机卡"))
            {
                a += " " + ColorItemName(gameData.Item[i].Name);
            }
        }
        PanelGuaji.transform.GetChild(6).GetChild(1).GetComponent<Text>().text = "可获得的挂机卡：" + a;
    }
    /// <summary>
    /// Pays out a session only once its end time has passed. The entry is then removed and the list
    /// rebuilt, which renumbers the rows after it.
    /// </summary>
    private void GuajiReward(GameObject a)
    {
        if (saveData.Guajis[int.Parse(a.name)].Endtime <= DateTime.Now)
        {
            AddExp(saveData.Guajis[int.Parse(a.name)].Exp);
            saveData.Guajis.RemoveAt(int.Parse(a.name));
            GuajiOpen();
        }
        else
        {
            InfoShow("挂机还未完成！");
        }
    }
    /// <summary>
    /// Stores the row index in guajiindex and shows the confirm box (child 4). GuajiCancelConfim
    /// later reads that stored index.
    /// </summary>
    private void GuajiCancel(GameObject a)
    {
        guajiindex = int.Parse(a.name);
        PanelGuaji.transform.GetChild(4).gameObject.SetActive(true);
    }
    /// <summary>
    /// Removes the session stored by GuajiCancel without granting any experience, then rebuilds the
    /// list so the row names match the shifted indices.
    /// </summary>
    public void GuajiCancelConfim()
    {
        saveData.Guajis.RemoveAt(guajiindex);
        PanelGuaji.transform.GetChild(4).gameObject.SetActive(false);
        GuajiOpen();
    }
    /// <summary>
    /// Each card moves the end time one hour earlier. A session ending at 18:00 would end at 17:00.
    /// Going below the current time makes it collectable at once.
    /// </summary>
    private void GuajiAccelerate(GameObject a)//挂机加速
    {
        if (ItemNum("挂机加速卡") > 0)
        {
            saveData.Guajis[int.Parse(a.name)].Endtime = saveData.Guajis[int.Parse(a.name)].Endtime.AddHours(-1);
            AddItem("挂机加速卡", -1);
            GuajiOpen();
        }
        else
        {
            InfoShow("你没有" + ColorItemName("挂机加速卡"));
        }
    }
    /// <summary>
    /// Sets the end time to now, so the next GuajiReward check (Endtime &lt;= Now) passes.
    /// </summary>
    private void GuajiComplete(GameObject a)//挂机立即完成
    {
        if (ItemNum("挂机完成卡") > 0)
        {
            saveData.Guajis[int.Parse(a.name)].Endtime = DateTime.Now;
            AddItem("挂机完成卡", -1);
            GuajiOpen();
        }
        else
        {
            InfoShow("你没有" + ColorItemName("挂机完成卡"));
        }
    }
    /// <summary>
    /// Opens the card picker (child 3) and lists the owned items whose name contains "挂机卡" and
    /// whose count is above zero. Each button is named after its item, and GuajiConfim reads that
    /// name.
    /// </summary>
    private void GuajiStart()
    {
        PanelGuaji.transform.GetChild(3).gameObject.SetActive(true);
        for (int i = 0; i < PanelGuaji.transform.GetChild(3).GetChild(1).GetChild(0).childCount; i++)//清空选项
        {
            Destroy(PanelGuaji.transform.GetChild(3).GetChild(1).GetChild(0).GetChild(i).gameObject);
        }
        for (int j = 0; j < saveData.Item.Count; j++)//添加选项
        {
            if (saveData.Item[j].Name.Contains("挂机卡") && saveData.Item[j].Num > 0)
            {
                GameObject g = Resources.Load("GuajiCard", typeof(GameObject)) as GameObject;
                GameObject gg = Instantiate(g, PanelGuaji.transform.GetChild(3).GetChild(1).GetChild(0));
                gg.name = saveData.Item[j].Name;
                gg.transform.GetChild(0).GetComponent<Text>().text = ColorItemName(saveData.Item[j].Name) + "：" + saveData.Item[j].Num;
                gg.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => { GuajiConfim(gg); });
            }
        }
    }
    /// <summary>
    /// Starts a session from the chosen card. At most 10 sessions can run at once.
    /// </summary>
    public void GuajiConfim(GameObject g)
    {
        if (saveData.Guajis.Count < 10)
        {
            string a = g.name;
            // The experience comes from the item's Effect text with the fixed sentence removed. An
            // effect ending in "500" yields 500. int.Parse throws if anything else remains.
            int e = int.Parse(gameData.Item[WhatItem(a)].Effect.Replace("可进行6小时的挂机，获得经验", string.Empty));
            if (ItemNum(a) > 0)
            {
                // Random.Range with ints excludes the upper bound, so each session lasts 6 hours
                // plus 1 to 9 seconds.
                saveData.Guajis.Add(new GuajiSlot(a, e, DateTime.Now, DateTime.Now.AddHours(6).AddSeconds(UnityEngine.Random.Range(1, 10))));
                AddItem(a, -1);
                PanelGuaji.transform.GetChild(3).gameObject.SetActive(false);
                GuajiOpen();
            }
        }
        else
        {
            InfoShow("最多同时放10张挂机卡！");
        }
    }
    #endregion
    #region 谋生手段
    /// <summary>
    /// Shows the weapon half (child 1) and refreshes the cost. That refresh matters because
    /// makelevel and makekind are shared with the equipment screen.
    /// </summary>
    private void MakeWeaponOpen()
    {
        PanelMake.SetActive(true);
        PanelMake.transform.GetChild(1).gameObject.SetActive(true);
        PanelMake.transform.GetChild(2).gameObject.SetActive(false);
        MakeWeaponChange();
    }
    /// <summary>
    /// Shows the equipment half (child 2) and recomputes the shared makelevel/makekind from the
    /// equipment dropdowns.
    /// </summary>
    private void MakeEquipOpen()
    {
        PanelMake.SetActive(true);
        PanelMake.transform.GetChild(1).gameObject.SetActive(false);
        PanelMake.transform.GetChild(2).gameObject.SetActive(true);
        MakeEquipChange();
    }
    /// <summary>
    /// Turns the equipment dropdowns into a cost. The level index gives 5 × (index + 1) pieces of
    /// cloth, so index 3 costs 20. The kind index picks the cloth grade. Both values are stored for
    /// MakeEquipConfim.
    /// </summary>
    public void MakeEquipChange()
    {
        string tmp = string.Empty;
        int num = 0;
        switch (MakeLevel1.value)
        {
            #region
            case 0:
                num = 5;
                break;
            case 1:
                num = 10;
                break;
            case 2:
                num = 15;
                break;
            case 3:
                num = 20;
                break;
            case 4:
                num = 25;
                break;
            case 5:
                num = 30;
                break;
            case 6:
                num = 35;
                break;
            case 7:
                num = 40;
                break;
            case 8:
                num = 45;
                break;
            case 9:
                num = 50;
                break;
            case 10:
                num = 55;
                break;
                #endregion
        }
        switch (MakeKind1.value)
        {
            #region
            case 0:
                tmp = "劣质的布料";
                break;
            case 1:
                tmp = "普通的布料";
                break;
            case 2:
                tmp = "较好的布料";
                break;
            case 3:
                tmp = "高级的布料";
                break;
            case 4:
                tmp = "优质的布料";
                break;
            case 5:
                tmp = "完美的布料";
                break;
                #endregion
        }
        // ColorItemName is applied only to the material name; the count is appended as plain text.
        MakeUse1.text = "消耗材料：" + ColorItemName(tmp) + "*" + num;
        makelevel = num;
        makekind = tmp;
    }
    /// <summary>
    /// Same as MakeEquipChange but for weapons. The cost is 10 × (index + 1) pig iron, so index 3
    /// costs 40, and the iron grade comes from MakeKind.
    /// </summary>
    public void MakeWeaponChange()
    {
        string tmp = string.Empty;
        int num = 0;
        switch (MakeLevel.value)
        {
            #region
            case 0:
                num = 10;
                break;
            case 1:
                num = 20;
                break;
            case 2:
                num = 30;
                break;
            case 3:
                num = 40;
                break;
            case 4:
                num = 50;
                break;
            case 5:
                num = 60;
                break;
            case 6:
                num = 70;
                break;
            case 7:
                num = 80;
                break;
            case 8:
                num = 90;
                break;
            case 9:
                num = 100;
                break;
            case 10:
                num = 110;
                break;
                #endregion
        }
        switch (MakeKind.value)
        {
            #region
            case 0:
                tmp = "劣质的生铁";
                break;
            case 1:
                tmp = "普通的生铁";
                break;
            case 2:
                tmp = "较好的生铁";
                break;
            case 3:
                tmp = "高级的生铁";
                break;
            case 4:
                tmp = "优质的生铁";
                break;
            case 5:
                tmp = "完美的生铁";
                break;
                #endregion
        }
        MakeUse.text = "消耗材料：" + ColorItemName(tmp) + "*" + num;
        makelevel = num;
        makekind = tmp;
    }
    /// <summary>
    /// Checks the stored material and count, takes them, then picks a random weapon from gameData.
    /// The result's rarity is the material's rarity, not the template's.
    /// </summary>
    public void MakeWeaponConfim()
    {
        if (ItemCheck(makekind, makelevel))
        {
            AddItem(makekind, -makelevel);
            OnProcess("打造武器中", 2f);
            List<int> a = new List<int>();
            for (int i = 0; i < gameData.Equip.Count; i++)
            {
                // The level window is inclusive at both ends: index 2 accepts levels 10 through
                // 15. A level exactly at a multiple of 5 therefore fits two adjacent dropdown
                // choices.
                if (gameData.Equip[i].Kind == "武器" && gameData.Equip[i].Level <= (MakeLevel.value + 1) * 5 && gameData.Equip[i].Level >= MakeLevel.value * 5)
                {
                    a.Add(i);
                }
            }
            // The 2-second delay passed to CreateEquipment matches the 2-second progress bar
            // started by OnProcess above.
            StartCoroutine(CreateEquipment(gameData.Equip[a[UnityEngine.Random.Range(0, a.Count)]].Name, gameData.Item[WhatItem(makekind)].Rarity, 2f));
        }
        else
        {
            InfoShow("材料不足！");
        }
    }
    /// <summary>
    /// Same flow as MakeWeaponConfim but draws from every equipment kind except weapons, using the
    /// equipment level dropdown.
    /// </summary>
    public void MakeEquipConfim()
    {
        if (ItemCheck(makekind, makelevel))
        {
            AddItem(makekind, -makelevel);
            OnProcess("打造装备中", 2f);
            List<int> a = new List<int>();
            for (int i = 0; i < gameData.Equip.Count; i++)
            {
                if (gameData.Equip[i].Kind != "武器" && gameData.Equip[i].Level <= (MakeLevel1.value + 1) * 5 && gameData.Equip[i].Level >= MakeLevel1.value * 5)
                {
                    a.Add(i);
                }
            }
            StartCoroutine(CreateEquipment(gameData.Equip[a[UnityEngine.Random.Range(0, a.Count)]].Name, gameData.Item[WhatItem(makekind)].Rarity, 2f));
        }
        else
        {
            InfoShow("材料不足！");
        }
    }
    #endregion
    #region 槽边野史
    /// <summary>
    /// Shows the medicine panel and loads the recipe for the current dropdown choice into
    /// menames/menums.
    /// </summary>
    private void MedicineOpen()
    {
        PanelMedicine.SetActive(true);
        MedicineChange();
    }
    private void CookOpen()
    {
        PanelCook.SetActive(true);
        CookChange();
    }
    /// <summary>
    /// Rebuilds the recipe for the chosen medicine as two parallel lists, a name at index i paired
    /// with a count at index i. MedicineConfim reads the same lists, so they must be rebuilt
    /// whenever the dropdown changes.
    /// </summary>
    public void MedicineChange()
    {
        menames = new List<string>();
        menums = new List<int>();
        switch (MedicineKind.value)
        {
            #region
            case 0:
                menames.Add("三七");
                menums.Add(5);
                break;
            case 1:
                menames.Add("山药");
                menums.Add(5);
                break;
            case 2:
                menames.Add("三七");
                menums.Add(1);
                menames.Add("山药");
                menums.Add(1);
                menames.Add("黄连");
                menums.Add(2);
                break;
            case 3:
                menames.Add("三七");
                menums.Add(3);
                menames.Add("当归");
                menums.Add(2);
                break;
            case 4:
                menames.Add("山药");
                menums.Add(3);
                menames.Add("枸杞");
                menums.Add(2);
                break;
            case 5:
                menames.Add("三七");
                menums.Add(10);
                menames.Add("当归");
                menums.Add(10);
                break;
            case 6:
                menames.Add("山药");
                menums.Add(10);
                menames.Add("枸杞");
                menums.Add(10);
                break;
            case 7:
                menames.Add("牛黄");
                menums.Add(4);
                break;
            case 8:
                menames.Add("三七");
                menums.Add(10);
                menames.Add("丹参");
                menums.Add(10);
                menames.Add("茯苓");
                menums.Add(3);
                break;
            case 9:
                menames.Add("山药");
                menums.Add(10);
                menames.Add("丹参");
                menums.Add(10);
                menames.Add("茯苓");
                menums.Add(3);
                break;
                #endregion
        }
        string tmp = string.Empty;
        for (int i = 0; i < menames.Count; i++)
        {
            tmp += " " + menames[i] + "*" + menums[i];
        }
        MedicineUse.text = "需要原料：" + tmp;
    }
    /// <summary>
    /// Checks every ingredient before taking any, so nothing is taken when one is short. Once all
    /// are present they are consumed whether brewing succeeds or fails.
    /// </summary>
    public void MedicineConfim()
    {
        bool isTrue = true;
        for (int i = 0; i < menames.Count; i++)
        {
            if (!ItemCheck(menames[i], menums[i]))//不足
            {
                isTrue = false;
            }
        }
        if (isTrue)
        {
            // Random.Range(0f, 1f) below 0.1 gives about a 10% failure chance.
            if (UnityEngine.Random.Range(0f, 1f) < 0.1f)//炼药失败
            {
                InfoShow("炼药失败！");
                for (int i = 0; i < menames.Count; i++)
                {
                    AddItem(menames[i], -menums[i]);
                }
            }
            else//炼药成功
            {
                InfoShow("炼药成功！");
                for (int i = 0; i < menames.Count; i++)
                {
                    AddItem(menames[i], -menums[i]);
                }
                // The product is the item whose name equals the dropdown's caption text, so the
                // dropdown option labels must match item names exactly.
                AddItem(MedicineKind.captionText.text, 1);
            }
        }
        else
        {
            InfoShow("材料不足，无法炼药！");
        }
    }
    /// <summary>
    /// Builds the cooking recipe in conames/conums the same way as MedicineChange. Options 4 to 10
    /// get a single entry with an empty name and count 0.
    /// </summary>
    public void CookChange()
    {
        conames = new List<string>();
        conums = new List<int>();
        switch (CookKind.value)
        {
            #region
            case 0:
                conames.Add("鲅鱼");
                conums.Add(1);
                conames.Add("黄花鱼");
                conums.Add(1);
                break;
            case 1:
                conames.Add("鲅鱼");
                conums.Add(2);
                conames.Add("黄花鱼");
                conums.Add(2);
                conames.Add("大马哈鱼");
                conums.Add(2);
                break;
            case 2:
                conames.Add("扇贝");
                conums.Add(4);
                conames.Add("海胆");
                conums.Add(4);
                conames.Add("章鱼哥");
                conums.Add(2);
                break;
            case 3:
                conames.Add("鲅鱼");
                conums.Add(2);
                conames.Add("黄花鱼");
                conums.Add(2);
                conames.Add("大马哈鱼");
                conums.Add(1);
                conames.Add("鲳鱼");
                conums.Add(1);
                conames.Add("金龙鱼");
                conums.Add(1);
                break;
            case 4:
                conames.Add(string.Empty);
                conums.Add(0);
                break;
            case 5:
                conames.Add(string.Empty);
                conums.Add(0);
                break;
            case 6:
                conames.Add(string.Empty);
                conums.Add(0);
                break;
            case 7:
                conames.Add(string.Empty);
                conums.Add(0);
                break;
            case 8:
                conames.Add(string.Empty);
                conums.Add(0);
                break;
            case 9:
                conames.Add(string.Empty);
                conums.Add(0);
                break;
            case 10:
                conames.Add(string.Empty);
                conums.Add(0);
                break;
                #endregion
        }
        string tmp = string.Empty;
        for (int i = 0; i < conames.Count; i++)
        {
            tmp += " " + conames[i] + "*" + conums[i];
        }
        CookUse.text = "需要原料：" + tmp;
    }
    /// <summary>
    /// Same check, 10% failure and consume-on-attempt flow as MedicineConfim. The dish added is
    /// named by CookKind's caption text.
    /// </summary>
    public void CookConfim()
    {
        bool isTrue = true;
        for (int i = 0; i < conames.Count; i++)
        {
            if (!ItemCheck(conames[i], conums[i]))//不足
            {
                isTrue = false;
            }
        }
        if (isTrue)
        {
            if (UnityEngine.Random.Range(0f, 1f) < 0.1f)//烹饪失败
            {
                InfoShow("烹饪失败！");
                for (int i = 0; i < conames.Count; i++)
                {
                    AddItem(conames[i], -conums[i]);
                }
            }
            else//烹饪成功
            {
                InfoShow("烹饪成功！");
                for (int i = 0; i < conames.Count; i++)
                {
                    AddItem(conames[i], -conums[i]);
                }
                AddItem(CookKind.captionText.text, 1);
            }
        }
        else
        {
            InfoShow("材料不足，无法烹饪！");
        }
    }
    #endregion
    #region 争斗分曹
    /// <summary>
    /// Hides both game boards (children 3 and 4) and clears the stake and round state.
    /// </summary>
    private void OpenCasino()
    {
        PanelCasino.SetActive(true);
        PanelCasino.transform.GetChild(1).GetChild(3).gameObject.SetActive(false);
        PanelCasino.transform.GetChild(1).GetChild(4).gameObject.SetActive(false);
        CasinoReset();
    }
    /// <summary>
    /// The casino panel stays open while iscasino is set, which covers a dice roll in progress or
    /// an unfinished set of rounds.
    /// </summary>
    public void CloseCasino()
    {
        if (!iscasino)
        {
            PanelCasino.SetActive(false);
        }
        else
        {
            InfoShow("存在进行中的赌局，无法退出赌场！");
        }
    }
    /// <summary>
    /// Selects the game; index 0 is dice, any other value is rock-paper-scissors. The choice is
    /// refused while a game is in progress. Switching resets the stake to 0.
    /// </summary>
    public void CasinoGame(int index)
    {
        if (!iscasino)
        {
            casinokind = index;
            if (index == 0)
            {
                PanelCasino.transform.GetChild(1).GetChild(3).gameObject.SetActive(true);
                PanelCasino.transform.GetChild(1).GetChild(4).gameObject.SetActive(false);
                PanelCasino.transform.GetChild(1).GetChild(3).GetChild(3).GetComponent<Text>().text = "欢迎来到猜大小游戏，祝你好运！";
                for (int i = 0; i < 3; i++)
                {
                    PanelCasino.transform.GetChild(1).GetChild(3).GetChild(i).GetChild(0).GetComponent<Text>().text = "6";
                }
                casinoturn = 0;
            }
            else
            {
                PanelCasino.transform.GetChild(1).GetChild(3).gameObject.SetActive(false);
                PanelCasino.transform.GetChild(1).GetChild(4).gameObject.SetActive(true);
                PanelCasino.transform.GetChild(1).GetChild(4).GetChild(3).GetComponent<Text>().text = "欢迎来到猜拳游戏，祝你好运！";
                for (int i = 0; i < 3; i++)
                {
                    PanelCasino.transform.GetChild(1).GetChild(4).GetChild(i).gameObject.SetActive(false);
                }
            }
            CasinoReset();
        }
        else
        {
            InfoShow("请完成当前赌局！");
        }
    }
    /// <summary>
    /// Requires a non-zero stake, then runs the dice roll as a coroutine.
    /// </summary>
    public void CasinoDaXiao(string hint)
    {
        if (casinopoint != 0)
        {
            StartCoroutine(daxiao(hint));
        }
        else
        {
            InfoShow("你还没有下注！");
        }
    }
    /// <summary>
    /// Animates three dice one after another, with 12 random faces each at 0.05 s intervals (about
    /// 1.8 s). The last face shown on each die is its result, read back from the text.
    /// </summary>
    IEnumerator daxiao(string hint)
    {
        iscasino = true;
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 12; j++)
            {
                yield return new WaitForSeconds(0.05f);
                PanelCasino.transform.GetChild(1).GetChild(3).GetChild(i).GetChild(0).GetComponent<Text>().text = "" + UnityEngine.Random.Range(1, 7);
            }
        }
        List<int> a = new List<int>();
        for (int i = 0; i < 3; i++)
        {
            a.Add(int.Parse(PanelCasino.transform.GetChild(1).GetChild(3).GetChild(i).GetChild(0).GetComponent<Text>().text));
        }
        // A triple loses for the player regardless of the guess.
        if (a[0] == a[1] && a[1] == a[2] && a[0] == a[2])
        {
            PanelCasino.transform.GetChild(1).GetChild(3).GetChild(3).GetComponent<Text>().text = "三个点数相同，庄家赢了！";
            AddItem("筹码", -casinopoint);
        }
        else if (a[0] + a[1] + a[2] <= 10)
        {
            if (hint == "小")
            {
                PanelCasino.transform.GetChild(1).GetChild(3).GetChild(3).GetComponent<Text>().text = "点数为小，你赢了！";
                AddItem("筹码", casinopoint);
            }
            else
            {
                PanelCasino.transform.GetChild(1).GetChild(3).GetChild(3).GetComponent<Text>().text = "点数为小，庄家赢了！";
                AddItem("筹码", -casinopoint);
            }
        }
        else
        {
            if (hint == "小")
            {
                PanelCasino.transform.GetChild(1).GetChild(3).GetChild(3).GetComponent<Text>().text = "点数为大，庄家赢了！";
                AddItem("筹码", -casinopoint);
            }
            else
            {
                PanelCasino.transform.GetChild(1).GetChild(3).GetChild(3).GetComponent<Text>().text = "点数为大，你赢了！";
                AddItem("筹码", casinopoint);
            }
        }
        CasinoReset();
    }
    /// <summary>
    /// Clears the busy flag, stake, round count and win count, and redraws the stake label.
    /// </summary>
    private void CasinoReset()
    {
        iscasino = false;
        casinopoint = 0;
        casinoturn = 0;
        casinosuccess = 0;
        PanelCasino.transform.GetChild(1).GetChild(5).GetComponent<Text>().text = "下注：" + casinopoint;
    }
    /// <summary>
    /// Plays one round against a random hand shown by enabling child 0, 1 or 2. From the tie cases,
    /// child 0 is rock, 1 is scissors and 2 is paper. points is 1 for a player win, 0 for a tie and
    /// -1 for a loss. Wins are counted in casinosuccess.
    /// </summary>
    public void CasinoCaiQuan(string hint)
    {
        if (casinopoint != 0)
        {
            for (int i = 0; i < 3; i++)
            {
                PanelCasino.transform.GetChild(1).GetChild(4).GetChild(i).gameObject.SetActive(false);
            }
            int points = 0;
            PanelCasino.transform.GetChild(1).GetChild(4).GetChild(UnityEngine.Random.Range(0, 3)).gameObject.SetActive(true);
            if (hint == "石头")
            {
                if (PanelCasino.transform.GetChild(1).GetChild(4).GetChild(0).gameObject.activeInHierarchy)
                {
                    points = 0;
                }
                else if (PanelCasino.transform.GetChild(1).GetChild(4).GetChild(1).gameObject.activeInHierarchy)
                {
                    points = 1;
                    casinosuccess++;
                }
                else
                {
                    points = -1;
                }
            }
            else if (hint == "剪刀")
            {
                if (PanelCasino.transform.GetChild(1).GetChild(4).GetChild(0).gameObject.activeInHierarchy)
                {
                    points = -1;
                }
                else if (PanelCasino.transform.GetChild(1).GetChild(4).GetChild(1).gameObject.activeInHierarchy)
                {
                    points = 0;
                }
                else
                {
                    points = 1;
                    casinosuccess++;
                }
            }
            else if (hint == "布")
            {
                if (PanelCasino.transform.GetChild(1).GetChild(4).GetChild(0).gameObject.activeInHierarchy)
                {
                    points = 1;
                    casinosuccess++;
                }
                else if (PanelCasino.transform.GetChild(1).GetChild(4).GetChild(1).gameObject.activeInHierarchy)
                {
                    points = -1;
                }
                else
                {
                    points = 0;
                }
            }
            // The first round always counts and locks the game through iscasino. After that, a tie
            // does not advance casinoturn, so only decided rounds lead toward the end of the set.
            if (casinoturn == 0)
            {
                casinoturn++;
                iscasino = true;
            }
            else if (points != 0)
            {
                casinoturn++;
            }
            switch (points)
            {
                case -1:
                    PanelCasino.transform.GetChild(1).GetChild(4).GetChild(3).GetComponent<Text>().text = "庄家赢了！";
                    break;
                case 0:
                    PanelCasino.transform.GetChild(1).GetChild(4).GetChild(3).GetComponent<Text>().text = "平局！";
                    break;
                case 1:
                    PanelCasino.transform.GetChild(1).GetChild(4).GetChild(3).GetComponent<Text>().text = "你赢了！";
                    break;
            }
            // After three counted rounds the set is settled. Two or more wins pay 2 × stake,
            // otherwise 3 × stake is taken. With stake 4, a 2-win set gives +8 chips and a 1-win
            // set gives −12.
            if (casinoturn > 2)
            {
                PanelCasino.transform.GetChild(1).GetChild(4).GetChild(3).GetComponent<Text>().text += "\n3局结束，你赢了" + casinosuccess + "局";
                if (casinosuccess >= 2)
                {
                    PanelCasino.transform.GetChild(1).GetChild(4).GetChild(3).GetComponent<Text>().text += "\n你赢了！";
                    AddItem("筹码", casinopoint * 2);
                }
                else
                {
                    PanelCasino.transform.GetChild(1).GetChild(4).GetChild(3).GetComponent<Text>().text += "\n庄家赢了！";
                    AddItem("筹码", -casinopoint * 3);
                }
                CasinoReset();
            }
        }
        else
        {
            InfoShow("你还没有下注！");
        }
    }
    /// <summary>
    /// Raises the stake by one chip per click. For dice the stake may reach the chip count. For
    /// rock-paper-scissors (stake + 1) × 3 must fit, so the 3× loss is always covered. With 10
    /// chips the stake stops at 3.
    /// </summary>
    public void CasinoAdd()
    {
        // The stake is fixed while a roll or a set is unfinished.
        if (iscasino)
        {
            InfoShow("请完成当前赌局！");
        }
        else if (casinokind == 0)
        {
            if (casinopoint < ItemNum("筹码"))
            {
                casinopoint += 1;
            }
            else
            {
                InfoShow("筹码不足！");
            }
        }
        else if (casinokind == 1)
        {
            if ((casinopoint + 1) * 3 <= ItemNum("筹码"))
            {
                casinopoint += 1;
            }
            else
            {
                InfoShow("筹码不足！");
            }
        }
        PanelCasino.transform.GetChild(1).GetChild(5).GetComponent<Text>().text = "下注：" + casinopoint;
    }
    /// <summary>
    /// Converts every chip to money at 1000 each: 7 chips give 7000. The chips are then removed
    /// with a negative AddItem of the full count.
    /// </summary>
    private void CasinoExchange()
    {
        if (ItemNum("筹码") == 0)
        {
            InfoShow("你没有筹码可以兑换！");
        }
        else
        {
            saveData.Character.Money += ItemNum("筹码") * 1000;
            InfoShow("兑换了" + ItemNum("筹码") * 1000 + "金钱");
            AddItem("筹码", -ItemNum("筹码"));
        }
    }
    #endregion
    #region 瞎比记忆
    /// <summary>
    /// Shows the card board and clears the previous round.
    /// </summary>
    private void HerbOpenCard()
    {
        HerbCard.SetActive(true);
        HerbResetCard();
    }
    /// <summary>
    /// Zeroes cardresult and cardtime and destroys all card objects. The board stays empty until
    /// HerbPlayCard deals new cards.
    /// </summary>
    private void HerbResetCard()
    {
        cardresult = 0;
        cardtime = 0;
        for (int i = 0; i < HerbCard.transform.GetChild(1).childCount; i++)
        {
            Destroy(HerbCard.transform.GetChild(1).GetChild(i).gameObject);
        }
    }
    /// <summary>
    /// Sets cardtime and cardaward by difficulty: 0 gives 22 and 0, 1 gives 14 and 1, and any other
    /// value gives 11 and 2. It then deals a new board.
    /// </summary>
    public void HerbPlayCard(int s)
    {
        if (s == 0)//简单难度
        {
            cardtime = 22;
            cardaward = 0;
        }
        else if (s == 1)//普通难度
        {
            cardtime = 14;
            cardaward = 1;
        }
        else//困难难度
        {
            cardtime = 11;
            cardaward = 2;
        }
        for (int i = 0; i < HerbCard.transform.GetChild(1).childCount; i++)//清空卡牌
        {
            Destroy(HerbCard.transform.GetChild(1).GetChild(i).gameObject);
        }
        // Twelve cards form six pairs with ids 0 to 5. After shuffling, each card's name holds its
        // pair id, which is what the board uses to compare two cards.
        int[] index = new int[12] { 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5 };
        index = ShuffleArray(index);
        for (int i = 0; i < index.Length; i++)
        {
            GameObject g = HerbCardBack;
            GameObject gg = Instantiate(g, HerbCard.transform.GetChild(1));//创建卡牌
            gg.name = "" + index[i];
            // The face sprite is looked up by pair id, so cardsimage needs at least six entries.
            // The face starts hidden and HerbShowCard handles the click.
            gg.transform.GetChild(0).GetComponent<Image>().sprite = cardsimage[int.Parse(gg.name)];
            gg.transform.GetChild(0).gameObject.SetActive(false);
            gg.gameObject.GetComponent<Button>().onClick.AddListener(() => { HerbShowCard(gg.gameObject); });
        }
    }
    #endregion
}
