/*
 * Runs a real-time turn-bar battle for the player against the NPCs listed in enemys, then pays out
 * rewards and returns control to a Fungus flowchart. BattleCommon advances by Time.deltaTime on
 * each call. While battlestate is PREPARE it builds m_units, with the player at index 0 and the
 * enemies after it in enemys order, plus one turn marker and one unit panel per unit, each named
 * by its unit index. It then moves to START, where living units' markers slide from 460 to -460;
 * the first to pass sets isPause and starts WaitTitle, which calls PreAction for that unit. When
 * the player or every enemy is down, BattleResult grants rewards through BattleReward, writes
 * Hp/Mp back to saveData and shows BattleEnd. BattleQuit then tears the UI down, lowers the state
 * levels and sends a Fungus message chosen by isPlot.
 */
using Fungus;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// 计算角色增益的函数
    /// </summary>
    /// <param name="kind"></param>
    /// <param name="num"></param>
    /// <returns></returns>
    double AddScore(int kind, double num)
    {
        // Returns the gain for attribute kind 0 to 4; kind 4 is ten times num, and any other kind
        // returns 0. For example, kind 2 with num 10 gives 7.5.
        double x = 0;
        // The factors are float literals widened to double, so 0.20f is not exactly 0.2 and the
        // results carry tiny binary differences, for example 0.2000000029802322 for num 1.
        switch (kind)
        {
            case 0: { x = num * 0.20f; break; }
            case 1: { x = num * 0.20f; break; }
            case 2: { x = num * 0.75f; break; }
            case 3: { x = num * 0.52f; break; }
            case 4: { x = num * 10f; break; }
        }
        return x;
    }
    /// <summary>
    /// 装置属性加成：
    /// </summary>
    /// <param name="kind"></param>
    /// <param name="num"></param>
    /// <returns></returns>
    string Line(int kind, double num)
    {
        // Any kind outside 0 to 4 leaves the name empty, so the label then starts with "+".
        string n = string.Empty;
        switch (kind)
        {
            case 0: { n = "生命"; break; }
            case 1: { n = "内力"; break; }
            case 2: { n = "攻击"; break; }
            case 3: { n = "防御"; break; }
            case 4: { n = "速度"; break; }
        }

        // Rounds to two decimals using the current culture's separator; kind 4 with num 3.456
        // gives the speed label followed by "+3.46".
        return n + "+" + string.Format("{0:f2}", num);
    }
    /// <summary>
    /// 带稀有度颜色的角色名
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    string ColorUnitName(int a)
    {
        // Uses m_rarity as a Unity rich-text colour: the player gets "white", and enemies get
        // their Npc Rarity, which BattleResult compares against colour names such as "lime" or
        // "cyan". The index a must be valid in m_units.
        return "<color=" + m_units[a].m_rarity + ">" + m_units[a].m_name + "</color>";
    }
    /// <summary>
    /// A state machine driven by battlestate: PREPARE does setup once, and START moves the turn
    /// bars, detects the end of the battle and refreshes the bars and texts. Any other state leaves
    /// the method with no effect, so the method goes quiet once BattleResult or BattleQuit changes
    /// the state.
    /// </summary>
    void BattleCommon()
    {
        //回合第一次进入的时候
        if (battlestate == BattleState.PREPARE)
        {
            // -1 means no unit is acting; it is set to a unit index only when that unit's marker
            // passes the end of the bar.
            unitnow = -1;
            battlemessage = new List<string>();
            whatunit = new List<GameObject>();
            issuccess = 0;
            isfail = 0;
            // Clears the target selection so a new battle does not inherit targets from the
            // previous one.
            target = new int[] { };
            targetnum = 0;
            // Empties the battle log text left over from an earlier battle.
            BattleMessage.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = string.Empty;
            // The bars only move while isPause is false, so it must start false or no unit would
            // ever get a turn.
            isPause = false;
            // Rebuilt every battle. Index 0 is always the player, which is why BattleReward and
            // BattleResult loop from 1 and BattleResult reads m_units[0] for the player.
            m_units = new List<BattleUnit>();
            //行动条长度表
            turnx = new List<float>();

            //初始化战斗中角色的技能书
            List<string> equiplist = new List<string>();
            // The player's skill and item lists stay empty here; only books, equipment names and
            // buffs are filled in.
            List<BattleSkill> booklist = new List<BattleSkill>();
            List<BattleSkill> skilllist = new List<BattleSkill>();
            List<BattleItem> itemlist = new List<BattleItem>();
            List<BattleBuff> bufflist = new List<BattleBuff>();//角色身上的buff
            /// <summary>
            /// 初始化属性加成
            /// </summary>
            for (int i = 0; i < goodbuff.Length; i++)
            {
                // Every good and bad buff starts with layer 0; ShowStates only draws buffs whose
                // layer is above 0. This one list is then passed to the player and to every enemy
                // constructor below.
                bufflist.Add(new BattleBuff(goodbuff[i], 0));
            }
            for (int i = 0; i < badbuff.Length; i++)
            {
                bufflist.Add(new BattleBuff(badbuff[i], 0));
            }
            for (int i = 0; i < saveData.Character.Equip.Count; i++)
            {
                // Character.Equip holds indices into saveData.Equip, so each index is turned into
                // its equipment name.
                equiplist.Add(saveData.Equip[saveData.Character.Equip[i]].Name);
            }
            for (int i = 0; i < saveData.Book.Count; i++)
            {
                // Each saved book is turned into a battle skill that keeps its level.
                booklist.Add(new BattleSkill(saveData.Book[i].Name, saveData.Book[i].Level));
            }
            /// <summary>
            /// 初始化角色：name, attribute, equip, book,skill,item,state
            /// </summary>
            m_units.Add(new BattleUnit(saveData.Character.Name, "player", "white",
               saveData.Character.Level, saveData.Character.Hplimit * (1 + saveData.Character.State[0].Level / 100f - 0.75f * saveData.Character.State[5].Level / 100f),
               saveData.Character.Hp * (1 + saveData.Character.State[0].Level / 100f - 0.75f * saveData.Character.State[5].Level / 100f), saveData.Character.Mplimit * (1 + saveData.Character.State[1].Level / 100f - 0.75f * saveData.Character.State[5].Level / 100f),
              saveData.Character.Mp * (1 + saveData.Character.State[1].Level / 100f - 0.75f * saveData.Character.State[5].Level / 100f), saveData.Character.Attack * (1 + saveData.Character.State[2].Level / 100f + 0.75f * saveData.Character.State[6].Level / 100f - saveData.Character.State[7].Level / 100f),
              saveData.Character.Attack * (1 + saveData.Character.State[2].Level / 100f + 0.75f * saveData.Character.State[6].Level / 100f - saveData.Character.State[7].Level / 100f), saveData.Character.Defend * (1 + saveData.Character.State[3].Level / 100f - saveData.Character.State[7].Level / 100f),
            saveData.Character.Defend * (1 + saveData.Character.State[3].Level / 100f - saveData.Character.State[7].Level / 100f), saveData.Character.Speed * (1 + saveData.Character.State[4].Level / 100f - 0.75f * saveData.Character.State[6].Level / 100f),
            saveData.Character.Speed * (1 + saveData.Character.State[4].Level / 100f - 0.75f * saveData.Character.State[6].Level / 100f), saveData.Character.Crit, saveData.Character.Crit, saveData.Character.Critdemage, saveData.Character.Critdemage, saveData.Character.Dodge, saveData.Character.Dodge, saveData.Character.Yi,
            saveData.Character.Du, saveData.Character.Quan, saveData.Character.Dao, saveData.Character.Gun,
            saveData.Character.Anqi, saveData.Character.Nei, equiplist, booklist, skilllist, itemlist, bufflist));
            // The player unit added above scales its base stats by state levels: Hp and Mp by 1 +
            // State[0 or 1]/100 - 0.75*State[5]/100, Attack by 1 + State[2]/100 +
            // 0.75*State[6]/100 - State[7]/100, Defend by 1 + State[3]/100 - State[7]/100, and
            // Speed by 1 + State[4]/100 - 0.75*State[6]/100. With State[0]=10 and State[5]=4 the
            // factor is 1.07, so Hplimit 200 becomes 214. The medicine arrays hold one slot per
            // enemy, so slot i belongs to m_units[i + 1].
            hpmed = new BattleItem[enemys.Count];
            mpmed = new BattleItem[enemys.Count];
            spmed = new BattleItem[enemys.Count];
            for (int i = 0; i < enemys.Count; i++)
            {
                // Enemy stats are copied unscaled from the saveData.Npc entry at the index WhatNpc
                // gives for enemys[i]. As with the player, each stat is passed twice.
                m_units.Add(new BattleUnit(saveData.Npc[WhatNpc(enemys[i])].Name, "enemy", saveData.Npc[WhatNpc(enemys[i])].Rarity,
                    saveData.Npc[WhatNpc(enemys[i])].Level, saveData.Npc[WhatNpc(enemys[i])].Hp, saveData.Npc[WhatNpc(enemys[i])].Hp
                    , saveData.Npc[WhatNpc(enemys[i])].Mp, saveData.Npc[WhatNpc(enemys[i])].Mp, saveData.Npc[WhatNpc(enemys[i])].Attack
                    , saveData.Npc[WhatNpc(enemys[i])].Attack, saveData.Npc[WhatNpc(enemys[i])].Defend, saveData.Npc[WhatNpc(enemys[i])].Defend
                    , saveData.Npc[WhatNpc(enemys[i])].Speed, saveData.Npc[WhatNpc(enemys[i])].Speed, saveData.Npc[WhatNpc(enemys[i])].Crit
                    , saveData.Npc[WhatNpc(enemys[i])].Crit, saveData.Npc[WhatNpc(enemys[i])].Critdemage, saveData.Npc[WhatNpc(enemys[i])].Critdemage, saveData.Npc[WhatNpc(enemys[i])].Dodge, saveData.Npc[WhatNpc(enemys[i])].Dodge, saveData.Npc[WhatNpc(enemys[i])].Yi, saveData.Npc[WhatNpc(enemys[i])].Du
                    , saveData.Npc[WhatNpc(enemys[i])].Quan, saveData.Npc[WhatNpc(enemys[i])].Dao, saveData.Npc[WhatNpc(enemys[i])].Gun, saveData.Npc[WhatNpc(enemys[i])].An
                    , saveData.Npc[WhatNpc(enemys[i])].Nei, saveData.Npc[WhatNpc(enemys[i])].Equip, saveData.Npc[WhatNpc(enemys[i])].Book, saveData.Npc[WhatNpc(enemys[i])].Skill
                    , saveData.Npc[WhatNpc(enemys[i])].Item, bufflist));
                // Every slot starts as an empty item with count 0, and that default stays wherever
                // no level band below applies, for example at level 50 and above.
                hpmed[i] = new BattleItem(string.Empty, 0);
                mpmed[i] = new BattleItem(string.Empty, 0);
                spmed[i] = new BattleItem(string.Empty, 0);
                if (saveData.Npc[WhatNpc(enemys[i])].Level < 5)
                {
                    // Below level 5 the count is Level - 2 clamped to 0..5, so levels 0 to 2 get
                    // no medicine and level 4 gets 2.
                    hpmed[i] = new BattleItem("小还丹", Mathf.Clamp(saveData.Npc[WhatNpc(enemys[i])].Level - 2, 0, 5));
                    mpmed[i] = new BattleItem("承气饮", Mathf.Clamp(saveData.Npc[WhatNpc(enemys[i])].Level - 2, 0, 5));
                }
                else if (saveData.Npc[WhatNpc(enemys[i])].Level < 10)
                {
                    // The int overload of Random.Range excludes its upper bound, so this gives 1
                    // to 5 HP medicines and 0 to 4 MP medicines.
                    hpmed[i] = new BattleItem("小还丹", UnityEngine.Random.Range(1, 6));
                    mpmed[i] = new BattleItem("承气饮", UnityEngine.Random.Range(0, 5));
                }
                else if (saveData.Npc[WhatNpc(enemys[i])].Level < 15)
                {
                    // Levels 10 to 19 use the same items and the same 0 to 3 range in both of
                    // these bands.
                    hpmed[i] = new BattleItem("金疮药", UnityEngine.Random.Range(0, 4));
                    mpmed[i] = new BattleItem("玉真散", UnityEngine.Random.Range(0, 4));
                }
                else if (saveData.Npc[WhatNpc(enemys[i])].Level < 20)
                {
                    hpmed[i] = new BattleItem("金疮药", UnityEngine.Random.Range(0, 4));
                    mpmed[i] = new BattleItem("玉真散", UnityEngine.Random.Range(0, 4));
                }
                else if (saveData.Npc[WhatNpc(enemys[i])].Level < 25)
                {
                    // Gives 0 to 2 HP medicines and 0 to 3 MP medicines.
                    hpmed[i] = new BattleItem("天香断续胶", UnityEngine.Random.Range(0, 3));
                    mpmed[i] = new BattleItem("白云熊胆丸", UnityEngine.Random.Range(0, 4));
                }
                else if (saveData.Npc[WhatNpc(enemys[i])].Level < 30)
                {
                    hpmed[i] = new BattleItem("天香断续胶", UnityEngine.Random.Range(0, 4));
                    mpmed[i] = new BattleItem("白云熊胆丸", UnityEngine.Random.Range(0, 4));
                }
                else if (saveData.Npc[WhatNpc(enemys[i])].Level < 35)
                {
                    // Levels 30 to 39 draw 0 to 3 of each item.
                    hpmed[i] = new BattleItem("九转彤云丹", UnityEngine.Random.Range(0, 4));
                    mpmed[i] = new BattleItem("六阳正气丹", UnityEngine.Random.Range(0, 4));
                }
                else if (saveData.Npc[WhatNpc(enemys[i])].Level < 40)
                {
                    hpmed[i] = new BattleItem("九转彤云丹", UnityEngine.Random.Range(0, 4));
                    mpmed[i] = new BattleItem("六阳正气丹", UnityEngine.Random.Range(0, 4));
                }
                else if (saveData.Npc[WhatNpc(enemys[i])].Level < 45)
                {
                    // From level 40 to 49 only an HP medicine is set; the MP and SP slots keep
                    // their empty defaults.
                    hpmed[i] = new BattleItem("六味帝皇丸", UnityEngine.Random.Range(0, 4));
                }
                else if (saveData.Npc[WhatNpc(enemys[i])].Level < 50)
                {
                    hpmed[i] = new BattleItem("六味帝皇丸", UnityEngine.Random.Range(0, 4));
                }
            }
            /// <summary>
            /// 初始化角色行动条
            /// </summary>
            for (int i = 0; i < m_units.Count; i++)
            {
                // The turn-marker prefab is loaded from Resources on each pass and instantiated
                // under BattleTurn. Created in unit order, marker i sits at child index i, which
                // is how START finds it with GetChild(i).
                GameObject targetturn = (GameObject)Resources.Load("Turn", typeof(GameObject));
                GameObject turnimage = UnityEngine.Object.Instantiate(targetturn, BattleTurn.transform);
                turnimage.name = "" + i;
                // Every bar starts at x = 460, and a unit acts once its value drops below -460, so
                // the whole bar is 920 units long.
                turnx.Add(460f);
                GameObject targetunit = (GameObject)Resources.Load("Unit", typeof(GameObject));
                string tmp;
                // The player is drawn in BattlePlayer with the Profile sprite; every enemy is
                // drawn in BattleEnemy with a sprite named "Npc" plus its name.
                if (m_units[i].m_kind == "player")
                {
                    BattleTmp = BattlePlayer;
                    tmp = saveData.Character.Profile;
                }
                else
                {
                    BattleTmp = BattleEnemy;
                    tmp = "Npc" + m_units[i].m_name;
                }
                turnimage.GetComponent<Image>().sprite = (Sprite)Resources.Load(tmp, typeof(Sprite));
                GameObject unitimage = UnityEngine.Object.Instantiate(targetunit, BattleTmp.transform);
                // The panel's name is the unit index; START and ShowStates call int.Parse on it to
                // find the matching m_units entry.
                unitimage.name = "" + i;
                unitimage.transform.GetChild(0).GetComponent<Image>().sprite = (Sprite)Resources.Load(tmp, typeof(Sprite));
                unitimage.transform.GetChild(1).GetComponent<Text>().text = ColorUnitName(i);
                unitimage.transform.GetChild(2).GetComponent<Text>().text = m_units[i].m_level + "级";
                // Slider maxima come from m_hp and m_mp, while START sets the slider values from
                // Hp and Mp.
                unitimage.transform.GetChild(3).GetComponent<Slider>().maxValue = (float)(m_units[i].m_hp);
                unitimage.transform.GetChild(4).GetComponent<Slider>().maxValue = (float)(m_units[i].m_mp);
                // Child 7 toggles the buff panel. unitimage is declared inside the loop body, so
                // each listener captures its own panel.
                unitimage.transform.GetChild(7).GetComponent<Button>().onClick
                    .AddListener(delegate () { ShowStates(unitimage.gameObject); });
                whatunit.Add(unitimage.gameObject);
            }
            // The next block is a separate if and not an else, so the same call goes straight on
            // into the first START step after setup.
            battlestate = BattleState.START;

        }
        /// <summary>
        /// 进行中的战斗
        /// </summary>
        if (battlestate == BattleState.START)
        {
            // Both counters are rebuilt from scratch on every call, so they always reflect current
            // Hp.
            isfail = 0;
            issuccess = 0;
            for (int i = 0; i < m_units.Count; i++)
            {
                if (m_units[i].m_kind == "player")
                {
                    // Any player unit at Hp 0 or below marks the battle as lost.
                    if (m_units[i].Hp <= 0)
                        isfail = 1;
                }
                else if (m_units[i].m_kind == "enemy")
                {
                    if (m_units[i].Hp <= 0)
                    {
                        // Counts dead enemies; a win needs this to reach the number of enemies.
                        issuccess++;
                    }
                }
            }
            for (int i = 0; i < m_units.Count; i++)
            {
                // Checked inside the loop, so once one unit pauses the bars, units later in the
                // same pass do not move that call.
                if (!isPause)
                {
                    if (m_units[i].Hp > 0)
                    {
                        BattleTurn.transform.GetChild(i).localPosition = new Vector3(turnx[i], 0, 0);
                        // The per-second speed is 920 times clamp(speed*0.005 + 0.2, 0.2, 2).
                        // Speed 100 gives 0.7, so 644 units per second and about 1.43 s per turn;
                        // speed 360 or more reaches the cap of 2, about 0.5 s per turn; speed 0 or
                        // less gives the floor of 0.2, about 5 s. The position is set before the
                        // decrement, so the drawn marker is one step behind turnx.
                        turnx[i] -= Time.deltaTime * 920 * Mathf.Clamp((float)m_units[i].speed * 0.005f + 0.2f, 0.2f, 2f);
                        // turnx[i] is not reset here.
                        if (turnx[i] < -460)
                        {
                            //暂停所有的行动条
                            isPause = true;
                            unitnow = i;

                            // WaitTitle posts the acting message, waits 0.5 s and then hands
                            // unitnow to PreAction.
                            StartCoroutine(WaitTitle());
                        }
                    }
                    else
                    {
                        // A dead unit's marker is hidden and its bar no longer advances.
                        BattleTurn.transform.GetChild(i).gameObject.SetActive(false);
                    }
                }
            }
            // Defeat is checked first, so if the player and the last enemy die in the same call
            // the result is FAIL.
            if (isfail == 1)
            {
                battlestate = BattleState.FAIL;
                BattleResult();
            }
            else if (issuccess >= m_units.Count - 1)
            {
                // With one player entry, Count - 1 is the number of enemies, so this needs all of
                // them dead; with no enemies at all it succeeds at once. Either way battlestate
                // leaves START, so later calls do nothing.
                battlestate = BattleState.SUCCESS;
                BattleResult();
            }
            // Refreshes each player panel from the unit its name points to; current values show
            // two decimals and maxima show the default float text, for example "187.50/214".
            for (int i = 0; i < BattlePlayer.transform.childCount; i++)
            {
                BattlePlayer.transform.GetChild(i).GetChild(3).GetComponent<Slider>().value
                    = (float)m_units[int.Parse(BattlePlayer.transform.GetChild(i).gameObject.name)].Hp;
                BattlePlayer.transform.GetChild(i).GetChild(4).GetComponent<Slider>().value
                    = (float)m_units[int.Parse(BattlePlayer.transform.GetChild(i).gameObject.name)].Mp;
                BattlePlayer.transform.GetChild(i).GetChild(3).GetChild(2).GetComponent<Text>().text
                    = string.Format("{0:f2}",(float)m_units[int.Parse(BattlePlayer.transform.GetChild(i).gameObject.name)].Hp) + "/" +
                     (float)m_units[int.Parse(BattlePlayer.transform.GetChild(i).gameObject.name)].m_hp;
                BattlePlayer.transform.GetChild(i).GetChild(4).GetChild(2).GetComponent<Text>().text
                            = string.Format("{0:f2}",(float)m_units[int.Parse(BattlePlayer.transform.GetChild(i).gameObject.name)].Mp) + "/" 
                    + (float)m_units[int.Parse(BattlePlayer.transform.GetChild(i).gameObject.name)].m_mp;
            }
            // Same refresh for the enemy panels.
            for (int i = 0; i < BattleEnemy.transform.childCount; i++)
            {
                BattleEnemy.transform.GetChild(i).GetChild(3).GetComponent<Slider>().value
                   = (float)m_units[int.Parse(BattleEnemy.transform.GetChild(i).gameObject.name)].Hp;
                BattleEnemy.transform.GetChild(i).GetChild(4).GetComponent<Slider>().value
                    = (float)m_units[int.Parse(BattleEnemy.transform.GetChild(i).gameObject.name)].Mp;
                BattleEnemy.transform.GetChild(i).GetChild(3).GetChild(2).GetComponent<Text>().text
                   = string.Format("{0:f2}",(float)m_units[int.Parse(BattleEnemy.transform.GetChild(i).gameObject.name)].Hp) + "/" +
                    (float)m_units[int.Parse(BattleEnemy.transform.GetChild(i).gameObject.name)].m_hp;
                BattleEnemy.transform.GetChild(i).GetChild(4).GetChild(2).GetComponent<Text>().text
                           = string.Format("{0:f2}",(float)m_units[int.Parse(BattleEnemy.transform.GetChild(i).gameObject.name)].Mp) + "/" 
                    + (float)m_units[int.Parse(BattleEnemy.transform.GetChild(i).gameObject.name)].m_mp;
            }
        }
    }
    //bool精通确认
    bool SkillCheck(string a)
    {
        // Scans every saved skill without stopping early and returns true if any name matches
        // exactly; an empty list returns false.
        bool x = false;
        for (int i = 0; i < saveData.Skill.Count; i++)
        {
            if (saveData.Skill[i].Name == a)
            {
                x = true;
            }
        }
        return x;
    }
    /// <summary>
    /// 战斗掉落设定
    /// </summary>
    /// <returns></returns>
    List<string> BattleReward()
    {
        // Builds the drop list for a won battle. For each enemy (from index 1) it advances
        // matching bounties, rolls the level-based material table, then the name-based drops, then
        // the idle-card drops. Drops from all enemies go into one list, and a name can appear more
        // than once.
        List<string> BattleMaterial = new List<string>();
        for (int i = 1; i < m_units.Count; i++)
        {
            for (int l = 0; l < saveData.Xuanshang.Count; l++)
            {
                // Each in-progress Xuanshang entry named after this enemy gains one Step per
                // defeated enemy, so two same-named enemies give +2.
                if (saveData.Xuanshang[l].State == "进行中" && m_units[i].m_name == saveData.Xuanshang[l].Name)
                {
                    saveData.Xuanshang[l].Step += 1;
                }
            }
            // One roll a in [0,1] is checked against increasing cut-offs, so each band is the gap
            // between two cut-offs. At level 5, a = 0.32 fails 0.15 and 0.3 and lands in the 0.35
            // band. The total drop chances are 40% for levels 0-10, 56% for 11-20, 80% for 21-30,
            // 75% for 31-40 and 89% above 40.
            float a = UnityEngine.Random.Range(0.0f, 1.0f);
            // Only NPCs whose Kind is "敌人" use this table, and a negative level matches no band.
            if (saveData.Npc[WhatNpc(m_units[i].m_name)].Kind == "敌人")
            {
                if (m_units[i].m_level >= 0 && m_units[i].m_level <= 10)
                {
                    if (a < 0.15f)
                    {
                        BattleMaterial.Add("劣质的布料");
                    }
                    else if (a < 0.3f)
                    {
                        BattleMaterial.Add("劣质的生铁");
                    }
                    else if (a < 0.35f)
                    {
                        BattleMaterial.Add("普通的布料");
                    }
                    else if (a < 0.4f)
                    {
                        BattleMaterial.Add("普通的生铁");
                    }
                }
                else if (m_units[i].m_level > 10 && m_units[i].m_level <= 20)
                {
                    if (a < 0.2f)
                    {
                        BattleMaterial.Add("劣质的布料");
                    }
                    else if (a < 0.4f)
                    {
                        BattleMaterial.Add("劣质的生铁");
                    }
                    else if (a < 0.48f)
                    {
                        BattleMaterial.Add("普通的布料");
                    }
                    else if (a < 0.56f)
                    {
                        BattleMaterial.Add("普通的生铁");
                    }
                }
                else if (m_units[i].m_level > 20 && m_units[i].m_level <= 30)
                {
                    if (a < 0.12f)
                    {
                        BattleMaterial.Add("普通的布料");
                    }
                    else if (a < 0.24f)
                    {
                        BattleMaterial.Add("普通的生铁");
                    }
                    else if (a < 0.3f)
                    {
                        BattleMaterial.Add("较好的布料");
                    }
                    else if (a < 0.36f)
                    {
                        BattleMaterial.Add("较好的生铁");
                    }
                    else if (a < 0.53f)
                    {
                        BattleMaterial.Add("劣质的布料");
                    }
                    else if (a < 0.8f)
                    {
                        BattleMaterial.Add("劣质的生铁");
                    }

                }
                else if (m_units[i].m_level > 30 && m_units[i].m_level <= 40)
                {
                    if (a < 0.2f)
                    {
                        BattleMaterial.Add("普通的布料");
                    }
                    else if (a < 0.4f)
                    {
                        BattleMaterial.Add("普通的生铁");
                    }
                    else if (a < 0.5f)
                    {
                        BattleMaterial.Add("较好的布料");
                    }
                    else if (a < 0.6f)
                    {
                        BattleMaterial.Add("较好的生铁");
                    }
                    else if (a < 0.65f)
                    {
                        BattleMaterial.Add("高级的布料");
                    }
                    else if (a < 0.7f)
                    {
                        BattleMaterial.Add("高级的生铁");
                    }
                    else if (a < 0.715f)
                    {
                        BattleMaterial.Add("优质的布料");
                    }
                    else if (a < 0.73f)
                    {
                        BattleMaterial.Add("优质的生铁");
                    }
                    else if (a < 0.74f)
                    {
                        BattleMaterial.Add("完美的布料");
                    }
                    else if (a < 0.75f)
                    {
                        BattleMaterial.Add("完美的生铁");
                    }
                }
                else if (m_units[i].m_level > 40)
                {
                    if (a < 0.1f)
                    {
                        BattleMaterial.Add("普通的布料");
                    }
                    else if (a < 0.2f)
                    {
                        BattleMaterial.Add("普通的生铁");
                    }
                    else if (a < 0.35f)
                    {
                        BattleMaterial.Add("较好的布料");
                    }
                    else if (a < 0.5f)
                    {
                        BattleMaterial.Add("较好的生铁");
                    }
                    else if (a < 0.58f)
                    {
                        BattleMaterial.Add("高级的布料");
                    }
                    else if (a < 0.76f)
                    {
                        BattleMaterial.Add("高级的生铁");
                    }
                    else if (a < 0.8f)
                    {
                        BattleMaterial.Add("优质的布料");
                    }
                    else if (a < 0.84f)
                    {
                        BattleMaterial.Add("优质的生铁");
                    }
                    else if (a < 0.865f)
                    {
                        BattleMaterial.Add("完美的布料");
                    }
                    else if (a < 0.89f)
                    {
                        BattleMaterial.Add("完美的生铁");
                    }
                }
            }
            // A second, independent roll b drives the name-specific drops, so one enemy can yield
            // both a material and a named item.
            float b = UnityEngine.Random.Range(0.0f, 1.0f);
            switch (m_units[i].m_name)
            {
                case "幼年野猪":
                    {
                        if (b < 0.5f)
                        {
                            BattleMaterial.Add("野猪牙");
                        }
                        else if (b < 0.51f)
                        {
                            BattleMaterial.Add("货物");
                        }
                        break;
                    }
                case "成年野猪":
                    {
                        if (b < 0.8f)
                        {
                            BattleMaterial.Add("野猪牙");
                        }
                        else if (b < 0.85f)
                        {
                            BattleMaterial.Add("货物");
                        }
                        break;
                    }
                case "野猪王":
                    {
                        // This enemy always drops its item, and b below 0.25 adds a second one.
                        BattleMaterial.Add("野猪牙");
                        if (b < 0.25f)
                        {
                            BattleMaterial.Add("货物");
                        }
                        break;

                    }
                case "黑虎":
                    {
                        if (b < 0.15f)
                        {
                            BattleMaterial.Add("黑虎皮");
                        }
                        else if (b < 0.2f)
                        {
                            BattleMaterial.Add("货物");
                        }
                        break;
                    }
                case "黑虎王":
                    {
                        // Always one hide, plus a second item when b is below 0.3.
                        BattleMaterial.Add("黑虎皮");
                        if (b < 0.3f)
                        {
                            BattleMaterial.Add("货物");
                        }
                        break;
                    }
                case "强盗":
                    {
                        if (b < 0.05f)
                        {
                            BattleMaterial.Add("强盗令牌");
                        }
                        else if (b < 0.15f)
                        {
                            BattleMaterial.Add("货物");
                        }
                        break;
                    }
                case "强盗王":
                    {
                        // Always one token, plus a second item when b is below 0.35.
                        BattleMaterial.Add("强盗令牌");
                        if (b < 0.35f)
                        {
                            BattleMaterial.Add("货物");
                        }
                        break;
                    }
                case "飞龙寨主":
                    {
                        if (b < 0.4f)
                        {
                            BattleMaterial.Add("货物");
                        }
                        break;
                    }
                case "仇语":
                    {
                        // The first win grants the skill; a later win, once SkillCheck finds it,
                        // sets the character's Attack to 0 in saveData.
                        if (!SkillCheck("独孤九剑"))
                        {
                            InfoShow("不是吧，这么厉害？那送你本武功吧！"); AddSkill("独孤九剑");
                        }
                        else
                        {
                            InfoShow("送你这么厉害的武功还还打我？你这臭小子给我等着！");
                            InfoShow("你的攻击已归零，记得下次别再随便打人了啊。");
                            saveData.Character.Attack = 0;
                        }
                        break;
                    }
                case "澜霞":
                    {
                        // The first win grants the skill; a later win sets the character's Money
                        // to 0.
                        if (!SkillCheck("降龙十八掌"))
                        {
                            InfoShow("我擦你作弊了吧！行行行，这武功给你给你，下次别作弊了啊！"); AddSkill("降龙十八掌");
                        }
                        else
                        {
                            InfoShow("说了别作弊了还作弊！必须给你点教训了！");
                            InfoShow("你的金钱已归零，记得下次别作弊了啊。");
                            saveData.Character.Money = 0;
                        }
                        break;
                    }
            }
            //挂机卡掉落
            for (int k = 0; k < gameData.Item.Count; k++)
            {
                // Matches items whose name, with "挂机卡" removed, equals the enemy's name. Each
                // match gets its own 5% roll.
                if (gameData.Item[k].Name.Contains("挂机卡") && gameData.Item[k].Name.Replace("挂机卡", string.Empty) == m_units[i].m_name)
                {
                    if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.05f)
                        BattleMaterial.Add(gameData.Item[k].Name);
                }
            }
        }
        return BattleMaterial;
    }
    /// <summary>
    /// 战斗结果
    /// </summary>
    void BattleResult()
    {
        // Only a success pays out. FAIL and ESCAPE just set their texts, and every outcome then
        // writes Hp and Mp back and shows BattleEnd.
        if (battlestate == BattleState.SUCCESS)
        {
            BattleEnd.transform.GetChild(0).GetComponent<Text>().text = "<color=yellow>胜利</color>";
            List<string> getbattle = BattleReward();
            int getExp = 0;
            int getMoney = 0;
            float luck = 0.0f;
            int luckin = 0;
            string getbattlestr = string.Empty;
            // luck and luckin are declared outside the loop, so an enemy whose rarity matches no
            // case reuses the previous enemy's values, or 0 and 0 if it is the first enemy.
            for (int i = 1; i < m_units.Count; i++)
            {
                switch (m_units[i].m_rarity)
                {
                    case "white":
                        {
                            luckin = 0;
                            luck = 1.6f;
                            break;
                        }
                    case "lime":
                        {
                            luckin = 0;
                            luck = 2.8f;
                            break;
                        }
                    case "cyan":
                        {
                            luckin = 1;
                            luck = 5.5f;
                            break;
                        }
                    case "purple":
                        {
                            luckin = 2;
                            luck = 7.5f;
                            break;
                        }
                    case "red":
                        {
                            luckin = 4;
                            luck = 10f;
                            break;
                        }
                    case "orange":
                        {
                            luckin = 7;
                            luck = 15f;
                            break;
                        }
                }
                // The money range excludes its upper bound, so level 4 gives 5 to 14.
                getMoney += UnityEngine.Random.Range(m_units[i].m_level + 1, (m_units[i].m_level + 1) * 3);
                // Exp is 5*(L+1) + Range(luckin, (int)(luck*L)) + Range(0,5). A cyan level-10
                // enemy gives 55 + 1..54 + 0..4, which is 56 to 113.
                getExp += (m_units[i].m_level + 1) * 5 + UnityEngine.Random.Range(luckin, (int)(luck * m_units[i].m_level)) + UnityEngine.Random.Range(0, 5);
            }
            for (int i = 0; i < getbattle.Count; i++)
            {
                // Each drop is shown as "*1" and added one at a time, so a duplicate name is
                // listed and added twice.
                getbattlestr += (" " + ColorItemName(getbattle[i]) + "*1");
                AddItem(getbattle[i], 1);
            }
            BattleEnd.transform.GetChild(1).GetComponent<Text>().text = "获得" + getExp + "经验 " + getMoney + "金钱" + getbattlestr;
            AddExp(getExp);
            AddMoney(getMoney);
        }
        else if (battlestate == BattleState.FAIL)
        {

            // When candie is false, PanelEnd is shown and BattleEnd's texts are left as they were;
            // battlecheck later reads that title text.
            if (!candie)
            {
                PanelEnd.SetActive(true);
            }
            else
            {
                BattleEnd.transform.GetChild(0).GetComponent<Text>().text = "<color=red>失败</color>";
                BattleEnd.transform.GetChild(1).GetComponent<Text>().text = "大侠需要提高实力哦";
            }
        }
        else if (battlestate == BattleState.ESCAPE)
        {
            BattleEnd.transform.GetChild(0).GetComponent<Text>().text = "<color=cyan>逃跑</color>";
            BattleEnd.transform.GetChild(1).GetComponent<Text>().text = "保存实力也不失为一种对策";
        }
        // Hp and Mp carry back into the save whatever the outcome, including defeat and escape,
        // with the state bonus that BattleCommon applied taken off again.
        saveData.Character.Hp = m_units[0].Hp / (1 + saveData.Character.State[0].Level / 100f - 0.75f * saveData.Character.State[5].Level / 100f);
        // With State[1]=10 and State[5]=4 the factor is 1.07, so a battle Mp of 107 is saved as
        // 100, undoing the scaling applied in PREPARE.
        saveData.Character.Mp = m_units[0].Mp / (1 + saveData.Character.State[1].Level / 100f - 0.75f * saveData.Character.State[5].Level / 100f);
        BattleEnd.SetActive(true);
    }
    /// <summary>
    /// Decides the outcome from the shown title: only the exact red defeat text returns false, and
    /// victory, escape or any other text returns true.
    /// </summary>
    bool battlecheck()
    {
        if (BattleEnd.transform.GetChild(0).GetComponent<Text>().text == "<color=red>失败</color>")
        {
            return false;
        }
        else
        {
            return true;
        }
    }
    /// <summary>
    /// 退出战斗并保存数据
    /// </summary>
    public void BattleQuit()
    {
        // Every quit lowers State 0 to 4 by 2 and State 5 to 7 by 1, whatever the outcome, with no
        // lower bound here.
        for (int i = 0; i < 5; i++)
        {
            saveData.Character.State[i].Level -= 2;
        }
        for (int i = 5; i < 8; i++)
        {
            saveData.Character.State[i].Level -= 1;
        }
        // NULL makes BattleCommon stop acting until the state is set to PREPARE again.
        battlestate = BattleState.NULL;
        BattleEnd.SetActive(false);
        PanelBattle.SetActive(false);
        // Destroys the markers and panels made in PREPARE so the next battle starts with empty
        // containers.
        for (int i = 0; i < BattleTurn.transform.childCount; i++)
        {
            Destroy(BattleTurn.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < BattlePlayer.transform.childCount; i++)
        {
            Destroy(BattlePlayer.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < BattleEnemy.transform.childCount; i++)
        {
            Destroy(BattleEnemy.transform.GetChild(i).gameObject);
        }
        // Only isPlot 0 branches on the outcome; values 1 to 10 always send their victory message,
        // and any other value, such as the reset value -1, sends nothing.
        switch (isPlot)
        {
            case 0:
                {
                    if (battlecheck())
                    {
                        MainFlowChart.SendFungusMessage("00战斗胜利");
                    }
                    else
                    {
                        MainFlowChart.SendFungusMessage("00战斗失败");
                    }
                    break;
                }
            case 1:
                {
                    MainFlowChart.SendFungusMessage("10战斗胜利");
                    break;
                }
            case 2:
                {
                    MainFlowChart.SendFungusMessage("12战斗胜利");
                    break;
                }
            case 3:
                {
                    MainFlowChart.SendFungusMessage("40战斗胜利");
                    break;
                }
            case 4:
                {
                    MainFlowChart.SendFungusMessage("23抢胜利");
                    break;
                }
            case 5:
                {
                    MainFlowChart.SendFungusMessage("23付钱胜利");
                    break;
                }
            case 6:
                {
                    MainFlowChart.SendFungusMessage("100战斗胜利1");
                    break;
                }
            case 7:
                {
                    MainFlowChart.SendFungusMessage("100战斗胜利2");
                    break;
                }
            case 8:
                {
                    MainFlowChart.SendFungusMessage("110战斗胜利");
                    break;
                }
            case 9:
                {
                    MainFlowChart.SendFungusMessage("偷书胜利");
                    break;
                }
            case 10:
                {
                    MainFlowChart.SendFungusMessage("山洞胜利");
                    break;
                }
        }
        // Resets the plot selector and candie so the next battle does not inherit them.
        isPlot = -1;
        candie = false;
    }
    /// <summary>
    /// 显示状态
    /// </summary>
    /// <param name="a"></param>
    void ShowStates(GameObject a)
    {
        // Toggles the panel, then clears and rebuilds its icons even when hiding it. Unity's
        // Destroy takes effect at the end of the frame, so the old icons still exist while the new
        // ones are added.
        a.transform.GetChild(8).gameObject.SetActive(!a.transform.GetChild(8).gameObject.activeInHierarchy);
        for (int i = 0; i < a.transform.GetChild(8).childCount; i++)
        {
            Destroy(a.transform.GetChild(8).GetChild(i).gameObject);
        }
        // The panel's name holds the unit index, so it is parsed back to find that unit's buff
        // list.
        for (int i = 0; i < m_units[int.Parse(a.name)].m_buff.Count; i++)
        {
            if (m_units[int.Parse(a.name)].m_buff[i].Layer > 0)
            {
                GameObject newobject = (GameObject)Resources.Load("State", typeof(GameObject));
                GameObject newimage = GameObject.Instantiate(newobject, a.transform.GetChild(8));
                // Each active buff shows a sprite named "Buff" plus the buff's name, with its
                // layer count as text.
                newimage.GetComponent<Image>().sprite = (Sprite)Resources.Load("Buff" + m_units[int.Parse(a.name)].m_buff[i].Name, typeof(Sprite));
                newimage.transform.GetChild(0).GetComponent<Text>().text = "" + m_units[int.Parse(a.name)].m_buff[i].Layer;
            }
        }
    }
    /// <summary>
    /// 战斗信息剧情展现
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitTitle()
    {
        // unitnow is read when the message is posted and read again after the 0.5 s wait when
        // PreAction is called.
        InfoShow(ColorUnitName(unitnow) + "开始行动");
        yield return new WaitForSeconds(0.5f);
        PreAction(unitnow);
    }

}
