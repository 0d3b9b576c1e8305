/*
 * Runs one unit's turn in battle, and also opens and clears the menu panels and computes
 * experience thresholds. A turn starts in PreAction, where dizzy or confuse buffs can take it
 * over; otherwise enemies go to EnemyAction, and players act through PlayerAction, the skill and
 * item menus and ShowTargets/Targets, which lead to BattleActionNow, NormalAttack or
 * BattleItemConfim. Most actions end by starting WaitEnd, which clears unitnow, waits half a
 * second and calls FinishAction to tick buffs and reset the turn bar. Shared fields carry state
 * between steps: unitnow is the actor, target holds chosen unit indices, and actionnow and
 * skilllevel hold the pending skill.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Decides whether unit a acts normally this turn. For a unit that is not an enemy, nothing
    /// further happens here when no buff fires, so the turn waits for PlayerAction.
    /// </summary>
    void PreAction(int a)
    {//战前判断
        bool pretrue = true;
        // Only buffs with a positive Layer count. Once one of them cancels the turn, pretrue stays
        // false and the rest of the list is not rolled.
        for (int i = 0; i < m_units[a].m_buff.Count; i++)
        {
            if (m_units[a].m_buff[i].Layer > 0)
            {
                if (pretrue)
                {
                    if (m_units[a].m_buff[i].Name == "dizzy")
                    {
                        // The trigger chance is Layer percent: a dizzy Layer of 30 fires when the
                        // roll is below 0.3.
                        if (Random.Range(0f, 1f) < m_units[a].m_buff[i].Layer / 100f)
                        {
                            pretrue = false;
                            UpdateMessage(ColorUnitName(a) + "触发了晕眩状态！");
                        }
                    }
                    if (m_units[a].m_buff[i].Name == "confuse")
                    {
                        if (Random.Range(0f, 1f) < m_units[a].m_buff[i].Layer / 100f)
                        {
                            pretrue = false;
                            UpdateMessage(ColorUnitName(a) + "触发了迷惑状态！");
                            // The forced target is any index in m_units, so the confused unit may
                            // hit itself or an ally.
                            target = new int[] { Random.Range(0, m_units.Count) };
                            // NormalAttack already starts WaitEnd, which ends this turn, so
                            // return rather than start a second WaitEnd below.
                            NormalAttack(a);
                            return;
                        }
                    }
                }
            }
        }

        // A cancelled turn still goes through WaitEnd, which acts on unitnow and not on a.
        if (pretrue)
        {
            if (m_units[a].m_kind == "enemy")
            {
                EnemyAction(a);
            }
        }
        else
        {
            StartCoroutine(WaitEnd());
        }
    }
    private void NormalAttack(int who)
    {//普攻
        // Deals one hit from the attacker's rolled attack to every index in target, so target must
        // already be set by ShowTargets, EnemyAction or PreAction.
        CalculateDemage(who, BNAttack(who), 1);
        UpdateMessage(ColorUnitName(who) + "进行了<color=white>普通攻击</color>。");
        UpdateAction(whatunit[who], "<color=white>普通攻击</color>");
        StartCoroutine(WaitEnd());
    }

    IEnumerator WaitEnd()
    {
        // unitnow is saved first because it is cleared before the delay and FinishAction needs the
        // unit that acted.
        int tempwho = unitnow;
        // Each finished action restores 5% of maximum MP, so m_mp 1000 gives +50.
        m_units[unitnow].Mp += m_units[unitnow].m_mp * 0.05f;
        InfoShow(ColorUnitName(unitnow) + "结束行动");
        // Clearing unitnow right away makes PlayerAction reject input during the half-second
        // pause.
        unitnow = -1;
        yield return new WaitForSeconds(0.5f);
        FinishAction(tempwho);
    }
    /// <summary>
    /// Applies per-turn buff effects to unit a, then frees the battle to advance.
    /// </summary>
    private void FinishAction(int a)
    {//战后判断
        for (int i = 0; i < m_units[a].m_buff.Count; i++)
        {
            // Each effect is Layer percent of the matching maximum per turn: bleed with Layer 5 on
            // m_hp 2000 removes 100 HP.
            if (m_units[a].m_buff[i].Layer > 0)
            {
                if (m_units[a].m_buff[i].Name == "bleed")
                {
                    m_units[a].Hp -= m_units[a].m_hp * 0.01f * m_units[a].m_buff[i].Layer;
                }
                else if (m_units[a].m_buff[i].Name == "poison")
                {
                    m_units[a].Mp -= m_units[a].m_mp * 0.01f * m_units[a].m_buff[i].Layer;
                }
                else if (m_units[a].m_buff[i].Name == "cure")
                {
                    m_units[a].Hp += m_units[a].m_hp * 0.01f * m_units[a].m_buff[i].Layer;
                }
                else if (m_units[a].m_buff[i].Name == "work")
                {
                    m_units[a].Mp += m_units[a].m_mp * 0.01f * m_units[a].m_buff[i].Layer;
                }
                else if (m_units[a].m_buff[i].Name == "slow")
                {
                    // slow and speedy change speed by a share of the base m_speed every turn they
                    // last, so the change builds up over the buff's life.
                    m_units[a].speed -= m_units[a].m_speed * 0.01f * m_units[a].m_buff[i].Layer;
                }
                else if (m_units[a].m_buff[i].Name == "speedy")
                {
                    m_units[a].speed += m_units[a].m_speed * 0.01f * m_units[a].m_buff[i].Layer;
                }
                // Every active buff loses one layer per turn whatever its name, so a buff applied
                // with Layer 3 lasts three of this unit's turns.
                m_units[a].m_buff[i].Layer -= 1;
            }
        }//以下行动条归位
        // Puts this unit's marker back at the start of its action bar; isPause false lets the bar
        // run again.
        turnx[a] = 460;
        unitnow = -1;
        isPause = false;
    }

    /// <summary>
    /// Chooses an action for enemy unit a. unitnow is set first because BattleSkillMp, the cost
    /// deduction and BattleSkillConfim all read it.
    /// </summary>
    private void EnemyAction(int a)
    {//AI调用
        unitnow = a;
        // The medicine arrays hpmed, spmed and mpmed are indexed a - 1, so the unit at index 1
        // uses slot 0. Healing needs HP under 35% of maximum, a potion left and a 10% roll.
        if (m_units[a].Hp < m_units[a].m_hp * 0.35f && hpmed[a - 1].Num > 0 && Random.Range(0f, 1f) < 0.1f)
        {//服用补血药
            BattleItemConfim(a, hpmed[a - 1].Name);
            hpmed[a - 1].Num -= 1;
        }
        else
        {//随机普通攻击或攻击技能
            List<int> useable = new List<int>();
            // kind is set for each skill: one marked 嗜血 is checked against HP, any other
            // against MP.
            int kind = 0;
            // A skill is usable when the unit holds enough MP, or enough HP for a 嗜血 skill, to pay
            // its cost at its current level.
            for (int i = 0; i < m_units[a].m_skill.Count; i++)
            {
                kind = 0;
                for (int j = 0; j < gameData.Skill[WhatSkill(m_units[a].m_skill[i].Name)].Special.Length; j++)
                {//判断是否消耗生命的技能
                    if (gameData.Skill[WhatSkill(m_units[a].m_skill[i].Name)].Special[j] == "嗜血")
                    {
                        kind = 1;
                    }
                }
                if (BattleSkillMp(m_units[a].m_skill[i].Name, m_units[a].m_skill[i].Level, kind))
                {
                    useable.Add(i);
                }
            }
            if (useable.Count != 0)
            {
                // Even with a usable skill, 10% of turns are a plain attack.
                if (Random.Range(0f, 1f) < 0.1f)
                {
                    // A new int[1] holds 0, so the enemy's attack or single-target skill lands on
                    // unit index 0.
                    target = new int[1];
                    NormalAttack(a);
                }
                else
                {
                    target = new int[1];
                    int b = useable[Random.Range(0, useable.Count)];
                    // The chosen skill is paid from HP only if it is itself marked 嗜血.
                    if (System.Array.IndexOf(gameData.Skill[WhatSkill(m_units[a].m_skill[b].Name)].Special, "嗜血") < 0)
                    {
                        // Cost is taken from the Mp table of the skill's level, the same table
                        // BattleSkillMp checked.
                        m_units[unitnow].Mp -= gameData.Skill[WhatSkill(m_units[a].m_skill[b].Name)].Mp[m_units[a].m_skill[b].Level];
                    }
                    else
                    {
                        m_units[unitnow].Hp -= gameData.Skill[WhatSkill(m_units[a].m_skill[b].Name)].Mp[m_units[a].m_skill[b].Level];
                    }
                    BattleSkillConfim(a, m_units[a].m_skill[b].Name);
                }
            }
            else if (spmed[a - 1].Num > 0 && m_units[a].m_buff[8].Layer >= 15)
            {
                BattleItemConfim(a, spmed[a - 1].Name);
                spmed[a - 1].Num -= 1;
            }
            else if (m_units[a].m_skill.Count != 0 && mpmed[a - 1].Num > 0 && Random.Range(0f, 1f) < 0.6f)
            {
                BattleItemConfim(a, mpmed[a - 1].Name);
                mpmed[a - 1].Num -= 1;
            }
            else
            {
                target = new int[1];
                NormalAttack(a);
            }
        }
    }
    /// <summary>
    /// Chooses which battle menu ShowUI builds: 0 gives the skill list and any other value gives
    /// the item list.
    /// </summary>
    private void Battleuis(int kind)
    {
        if (kind == 0)
        {
            interectname = "battleskill";
        }
        else
        {
            interectname = "battleitem";
        }
        ShowUI();
    }
    /// <summary>
    /// Handles a click on a skill button whose GameObject name is the index into saveData.Skill.
    /// </summary>
    private void BattleUseSkill(GameObject obj)
    {
        Box.SetActive(false);
        PanelBuis.SetActive(false);
        int temp = int.Parse(obj.name);
        int kind = 0;
        for (int i = 0; i < gameData.Skill[WhatSkill(saveData.Skill[temp].Name)].Special.Length; i++)
        {//判断是否消耗生命的技能
            if (gameData.Skill[WhatSkill(saveData.Skill[temp].Name)].Special[i] == "嗜血")
            {
                kind = 1;
            }
        }
        // The cost is paid before the target is chosen; BattleSkillConfim then opens the target
        // list and the skill only fires once Targets has filled target.
        if (BattleSkillMp(saveData.Skill[temp].Name, saveData.Skill[temp].Level, kind))
        {
            if (kind == 0)
            {
                m_units[unitnow].Mp -= saveData.Skill[temp].Mp[saveData.Skill[temp].Level];
            }
            else
            {
                m_units[unitnow].Hp -= saveData.Skill[temp].Mp[saveData.Skill[temp].Level];
            }
            BattleSkillConfim(unitnow, saveData.Skill[temp].Name);
        }
        else
        {
            // When the cost cannot be paid, only a notice is shown and the turn stays with the
            // player.
            if (kind == 0)
            {
                InfoShow("内力不足，无法施放！");
            }
            else
            {
                InfoShow("生命不足，无法施放！");
            }
        }
    }
    /// <summary>
    /// Checks against the acting unit unitnow: kind 0 compares MP, any other kind compares HP, with
    /// the skill's Mp table as the cost for both. Equal values pass, so 30 MP pays a cost of 30.
    /// </summary>
    private bool BattleSkillMp(string a, int level, int kind)
    {//判断可否使用技能
        if (kind == 0)
        {
            if (m_units[unitnow].Mp >= gameData.Skill[WhatSkill(a)].Mp[level])
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            if (m_units[unitnow].Hp >= gameData.Skill[WhatSkill(a)].Mp[level])
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    private void BattleSkillConfim(int who, string a)
    {
        // The branch follows unitnow rather than who.
        if (m_units[unitnow].m_kind == "player")
        {
            for (int i = 0; i < saveData.Skill.Count; i++)
            {
                if (a == saveData.Skill[i].Name)
                {
                    if (gameData.Skill[WhatSkill(a)].Skillobject == "敌人")
                    {
                        // Enemy-targeting skills let the player pick as many enemies as the
                        // skill's Target entry at its current level; other skills pick one ally.
                        ShowTargets("enemy", gameData.Skill[WhatSkill(a)].Target[saveData.Skill[i].Level]);
                    }
                    else
                    {
                        ShowTargets("player", 1);
                    }
                    actionnow = a;
                }
            }
        }
        else
        {
            // Enemies pick no target here: skilllevel is taken from their own skill list and the
            // skill fires at once on the target that EnemyAction set.
            for (int i = 0; i < m_units[unitnow].m_skill.Count; i++)
            {
                if (m_units[unitnow].m_skill[i].Name == a)
                {
                    skilllevel = m_units[unitnow].m_skill[i].Level;
                }
            }
            BattleActionNow(a);
        }
    }

    /// <summary>
    /// One roll against rate decides whether layer is added to every buff of that name. A negative
    /// layer removes layers, and the result is not clamped, so it can drop below zero; buffs at
    /// zero or below are ignored elsewhere. A name missing from the list changes nothing.
    /// </summary>
    private void AddState(int who, string name, float rate, int layer)
    {
        if (Random.Range(0f, 1f) < rate)
        {
            for (int e = 0; e < m_units[who].m_buff.Count; e++)
            {
                if (m_units[who].m_buff[e].Name == name)
                {
                    m_units[who].m_buff[e].Layer += layer;
                }
            }
        }
    }

    /// <summary>
    /// Carries out a chosen action once target is set: "attack" becomes a normal attack, and any
    /// other value is looked up as a skill name.
    /// </summary>
    private void BattleActionNow(string a)
    {
        if (a == "attack")
        {
            NormalAttack(unitnow);
        }
        else
        {
            int id;
            // Only the player's skills gain use experience; for enemies the loop condition stops
            // at once and skilllevel keeps the value BattleSkillConfim gave it.
            for (id = 0; id < saveData.Skill.Count && m_units[unitnow].m_kind == "player"; id++)
            {//先加武功经验值
                if (saveData.Skill[id].Name == a)
                {//找到id后，判断can加经验，当加满后level up
                    // Levels stop at Needuse.Length. With Needuse {3, 5}, Level 0 and Use 2, this
                    // use makes Use 3, reaching 3, so Level becomes 1 and Use resets to 0.
                    if (saveData.Skill[id].Level < saveData.Skill[id].Needuse.Length)
                    {
                        saveData.Skill[id].Use += 1;
                        if (saveData.Skill[id].Use >= saveData.Skill[id].Needuse[saveData.Skill[id].Level])
                        {
                            saveData.Skill[id].Use = 0;
                            saveData.Skill[id].Level += 1;
                            InfoShow("武功等级提升！");
                        }
                    }
                    skilllevel = saveData.Skill[id].Level;
                }
            }
            int temp = WhatSkill(a);
            // The power multiplier is the skill's Multi at its level plus 0.005 per point of the
            // matching weapon skill: Multi 1.5 with m_daojian 100 on a 刀剑 skill gives 2.0. Other
            // kinds add nothing.
            float total = (float)gameData.Skill[temp].Multi[skilllevel];
            switch (gameData.Skill[temp].Kind)
            {//武器功夫影响技能威力
                case "拳掌":
                    total += m_units[unitnow].m_quanzhang * 0.005f;
                    break;
                case "刀剑":
                    total += m_units[unitnow].m_daojian * 0.005f;
                    break;
                case "棍棒":
                    total += m_units[unitnow].m_gunbang * 0.005f;
                    break;
                case "暗器":
                    total += m_units[unitnow].m_anqi * 0.005f;
                    break;
                case "内功":
                    total += m_units[unitnow].m_neigong * 0.005f;
                    break;
            }

            //以下是技能状态
            for (int i = 0; i < gameData.Skill[WhatSkill(a)].State.Count; i++)
            {
                // States aimed at 敌人 roll separately on each chosen target; all other states roll
                // on the caster.
                if (gameData.Skill[WhatSkill(a)].State[i].Target == "敌人")
                {//攻击性技能影响敌人
                    for (int j = 0; j < target.Length; j++)
                    {
                        AddState(target[j], gameData.Skill[WhatSkill(a)].State[i].Name,(float)gameData.Skill[WhatSkill(a)].State[i].Possibility,gameData.Skill[WhatSkill(a)].State[i].Layer);
                    }
                }
                else
                {
                    AddState(unitnow, gameData.Skill[WhatSkill(a)].State[i].Name,(float)gameData.Skill[WhatSkill(a)].State[i].Possibility, gameData.Skill[WhatSkill(a)].State[i].Layer);
                    
                }

            }
            //特殊技能
            if (gameData.Skill[WhatSkill(a)].Skillobject == "敌人")
            {//攻击性特殊技能
                //特殊
                if (gameData.Skill[WhatSkill(a)].Name == "北冥神功")
                {
                    // 北冥神功 moves total MP from the first target to the caster. The caster's gain
                    // stops at its maximum, but the target always loses the full total.
                    if (m_units[unitnow].Mp + total <= m_units[unitnow].m_mp)
                        m_units[unitnow].Mp += total;
                    else
                        m_units[unitnow].Mp = m_units[unitnow].m_mp;
                    m_units[target[0]].Mp -= total;
                }
                else
                    CalculateDemage(unitnow, BNAttack(unitnow) * total, gameData.Skill[temp].Times[skilllevel]);
            }
            else if (a == "吐纳术")
            {//非攻击性特殊技能
                // 吐纳术 heals by total itself, the multiplier computed above, not by a share of
                // maximum HP. Other non-enemy skills only apply their states.
                m_units[unitnow].Hp += total;
            }
            UpdateMessage(ColorUnitName(unitnow) + "施放了" + ColorSkillName(a));
            UpdateAction(whatunit[unitnow], ColorSkillName(a));
            StartCoroutine(WaitEnd());
        }
    }
    /// <summary>
    /// Applies item a to unit who. Fixed amounts are added without a cap at maximum HP or MP; the
    /// cleansing items lower poison or bleed layers through AddState with rate 1.
    /// </summary>
    private void BattleItemConfim(int who, string a)
    {
        switch (a)
        {
            case "小还丹":
                m_units[who].Hp += 200;
                break;
            case "承气饮":
                m_units[who].Mp += 200;
                break;
            case "黄连解毒丸":
                AddState(who, "poison", 1f, -5);
                break;
            case "金疮药":
                m_units[who].Hp += 750;
                AddState(who, "bleed", 1f, -5);
                break;
            case "玉真散":
                m_units[who].Mp += 750;
                break;
            case "三黄宝蜡丸":
                m_units[who].Hp += 2000;
                break;
            case "金牛运功散":
                m_units[who].Mp += 2000;
                break;
            case "牛黄解毒丸":
                AddState(who, "poison", 1f, -10);
                break;
            case "天香断续胶":
                m_units[who].Hp += 5000;
                AddState(who, "bleed", 1f, -10);
                break;
            case "白云熊胆丸":
                m_units[who].Mp += 5000;
                break;
            case "九转彤云丹":
                m_units[who].Hp += 10000;
                break;
            case "六阳正气丹":
                m_units[who].Mp += 10000;
                break;
            case "六味帝皇丸":
                m_units[who].Hp += 8000;
                m_units[who].Mp += 8000;
                break;
            case "九花玉露丸":
                m_units[who].Hp += 16000;
                AddState(who, "bleed", 1f, -40);
                break;
            case "镇心理气丸":
                m_units[who].Mp += 16000;
                break;
            case "十全大补丸":
                m_units[who].Hp += 12500;
                m_units[who].Mp += 12500;
                // Lowers by 5 the layers of every buff whose name is in badbuff.
                for (int i = 0; i < m_units[who].m_buff.Count; i++)
                {
                    for (int j = 0; j < badbuff.Length; j++)
                    {
                        if (m_units[who].m_buff[i].Name == badbuff[j])
                        {
                            m_units[who].m_buff[i].Layer -= 5;
                        }
                    }
                }
                break;
            case "通犀地龙丸":
                AddState(who, "poison", 1f, -40);
                break;
            case "黑玉断续膏":
                // These items restore a share of maximum: 黑玉断续膏 on m_hp 4000 adds 3000 HP.
                m_units[who].Hp += 0.75f * m_units[who].m_hp;
                break;
            case "冰心玉魄散":
                m_units[who].Mp += 0.75f * m_units[who].m_mp;
                break;
            case "生生造化丹":
                m_units[who].Hp += 0.8f * m_units[who].m_hp;
                m_units[who].Mp += 0.8f * m_units[who].m_mp;
                for (int i = 0; i < m_units[who].m_buff.Count; i++)
                {
                    for (int j = 0; j < badbuff.Length; j++)
                    {
                        if (m_units[who].m_buff[i].Name == badbuff[j])
                        {
                            m_units[who].m_buff[i].Layer -= 10;
                        }
                    }
                }
                break;
            case "天王保命丹":
                m_units[who].Hp += m_units[who].m_hp;
                m_units[who].Mp += m_units[who].m_mp;
                for (int i = 0; i < m_units[who].m_buff.Count; i++)
                {
                    for (int j = 0; j < badbuff.Length; j++)
                    {
                        if (m_units[who].m_buff[i].Name == badbuff[j])
                        {
                            m_units[who].m_buff[i].Layer -= 40;
                        }
                    }
                }
                break;
        }
        // The log names unitnow, which matches who for both callers. An unknown item name changes
        // nothing but is still logged and still ends the turn.
        UpdateMessage(ColorUnitName(unitnow) + "使用了" + ColorItemName(a));
        UpdateAction(whatunit[unitnow], "使用物品");
        StartCoroutine(WaitEnd());
    }
    private void BattleUseItem(GameObject obj)
    {
        Box.SetActive(false);
        PanelBuis.SetActive(false);
        // The button's name is the index into saveData.Item; the effect is applied before one copy
        // is removed.
        int id = int.Parse(obj.name);
        BattleItemConfim(unitnow, saveData.Item[id].Name);
        AddItem(saveData.Item[id].Name, -1);
    }

    public void PlayerAction(string a)
    {//玩家战斗
        // Input is accepted only while a unit's turn is open (unitnow not -1) and that unit is not
        // an enemy.
        if (unitnow != -1)
        {
            if (m_units[unitnow].m_kind != "enemy")
            {
                switch (a)
                {
                    case "attack":
                        actionnow = "attack";
                        ShowTargets("enemy", 1);
                        break;
                    case "skill":
                        InterectAction("battleskill");
                        break;
                    case "item":
                        InterectAction("battleitem");
                        break;
                    case "escape":
                        // isPlot other than -1 marks a story battle, which cannot be fled.
                        if (isPlot != -1)
                        {
                            UpdateMessage("剧情战斗，无法逃跑！");
                        }
                        else
                        {
                            int total = 0;
                            for (int i = 0; i < m_units.Count; i++)
                            {
                                if (m_units[i].m_kind != "player")
                                {
                                    total += m_units[i].m_level;
                                }
                            }
                            // The chance is 0.225 plus (player level + 5 − average non-player
                            // level) / 25, clamped to 0–0.775, and the average uses integer
                            // division. Player level 10 against levels 8 and 9 with three units:
                            // 17 / 2 = 8, (10 + 5 − 8) / 25 = 0.28, so 0.505.
                            if (Random.Range(0f, 1f) < 0.225f + Mathf.Clamp((m_units[0].m_level + 5.0f - total / (m_units.Count - 1)) / 25f, 0f, 0.775f))
                            {
                                UpdateMessage("逃跑成功！");
                                battlestate = BattleState.ESCAPE;
                                BattleResult();
                            }
                            else
                            {
                                UpdateMessage("逃跑失败！");
                                // A failed escape uses up the turn.
                                StartCoroutine(WaitEnd());
                            }
                        }
                        break;
                }
            }
        }
        else
        {
            UpdateMessage("行动条未走完。");
        }
    }
    private void ShowDemage(int who, float demage)
    {
        // Spawns the red damage text under the unit's seventh child; a dodged hit shows -0.00.
        GameObject obj = (GameObject)Resources.Load("Demage", typeof(GameObject));
        GameObject demageobj;
        demageobj = Instantiate(obj, whatunit[who].transform.GetChild(6));
        demageobj.GetComponent<Text>().text = "<color=red>-" + string.Format("{0:f2}", demage) + "</color>";
    }
    private float BNAttack(int who)
    {//计算攻击力
        // Rolls 90% to 100% of the unit's attack, so attack 200 gives 180 to 200.
        return (float)m_units[who].attack * Random.Range(0.9f, 1f);
    }
    /// <summary>
    /// Hits every index in target times times. The multipliers come only from the attacker's buffs,
    /// each active layer worth 1%: weak and store scale the attack, fragile and hard scale the
    /// target's defense, and accurate adds 0.5% crit chance per layer.
    /// </summary>
    private void CalculateDemage(int who, float total, int times)
    {//计算伤害
        float weakranged = 1;
        float weakrangef = 1;
        float accurate = 0;
        float invisible = 0;
        for (int i = 0; i < m_units[who].m_buff.Count; i++)
        {
            if (m_units[who].m_buff[i].Layer > 0)
            {
                if (m_units[who].m_buff[i].Name == "weak")
                {
                    weakranged -= 0.01f * m_units[who].m_buff[i].Layer;
                }
                if (m_units[who].m_buff[i].Name == "fragile")
                {
                    weakrangef -= 0.01f * m_units[who].m_buff[i].Layer;
                }
                if (m_units[who].m_buff[i].Name == "store")
                {
                    weakranged += 0.01f * m_units[who].m_buff[i].Layer;
                }
                if (m_units[who].m_buff[i].Name == "hard")
                {
                    weakrangef += 0.01f * m_units[who].m_buff[i].Layer;
                }
                if (m_units[who].m_buff[i].Name == "accurate")
                {
                    accurate += 0.005f * m_units[who].m_buff[i].Layer;
                }
            }
        }
        for (int i = 0; i < times; i++)
        {
            for (int j = 0; j < target.Length; j++)
            {
                float realdamage = 0;
                // On a crit, attack is multiplied by critdemage before defense is taken off.
                // Non-crit example: total 100, weak Layer 10, defense 40 gives 90 − (24 to 30), so
                // 60 to 66.
                if (Random.Range(0f, 1f) < m_units[who].crit + accurate)
                {
                    realdamage = (float)(total * weakranged * m_units[who].critdemage - m_units[target[j]].defense * weakrangef * 0.75f * Random.Range(0.8f, 1f));
                    whatunit[who].transform.GetChild(9).GetComponent<Text>().text = "<color=red>暴击</color>";
                    whatunit[who].transform.GetChild(9).gameObject.SetActive(true);
                }
                else
                {
                    realdamage = (float)(total * weakranged - m_units[target[j]].defense * weakrangef * 0.75f * Random.Range(0.8f, 1f));
                }

                // Any hit that lands deals at least 1.
                if (realdamage < 1)
                {
                    realdamage = 1;
                }
                // The dodge roll uses the target's dodge stat and its invisible buff.
                invisible = 0.005f * m_units[target[j]].m_buff.Find(b => b.Name == "invisible").Layer;
                if (Random.Range(0f, 1f) < m_units[target[j]].dodge + invisible)
                {
                    // A dodge is checked after the floor to 1, so a dodged hit deals 0.
                    realdamage = 0;
                    whatunit[target[j]].transform.GetChild(9).GetComponent<Text>().text = "<color=blue>闪避</color>";
                    whatunit[target[j]].transform.GetChild(9).gameObject.SetActive(true);
                }
                ShowDemage(target[j], realdamage);
                // HP is reduced here without clamping at zero.
                m_units[target[j]].Hp -= realdamage;
            }
        }
    }
    private void UpdateAction(GameObject obj, string a)
    {
        // Shows the action label in the unit card's sixth child and sets its text.
        obj.transform.GetChild(5).gameObject.SetActive(true);
        obj.transform.GetChild(5).GetChild(0).GetComponent<Text>().text = a;
    }

    private void UpdateMessage(string a)
    {
        // Keeps the line in battlemessage and appends it to the visible log text.
        battlemessage.Add(a + "\n");
        BattleMessage.transform.GetChild(0).GetChild(0).GetComponent<Text>().text += a + "\n";
    }

    //选择目标的列表
    private void ShowTargets(string kind, int num)
    {
        List<int> canchange = new List<int>();
        for (int i = 0; i < m_units.Count; i++)
        {
            if (m_units[i].Hp > 0)
            {
                if (kind == "enemy")
                {
                    if (m_units[i].m_kind == "enemy")
                    {
                        canchange.Add(i);
                    }
                }
                else
                {
                    if (m_units[i].m_kind != "enemy")
                    {
                        canchange.Add(i);
                    }
                }
            }
        }
        targetnum = 0;
        // The number of picks is the smaller of num and the living candidates, so a three-target
        // skill against two enemies needs two clicks.
        if (num <= canchange.Count)
        {
            target = new int[num];
        }
        else
        {
            target = new int[canchange.Count];
        }
        BattleTarget.SetActive(true);
        // Unity's Destroy takes effect at the end of the frame, so childCount stays steady while
        // the old buttons are cleared.
        for (int i = 0; i < BattleTarget.transform.GetChild(2).childCount; i++)
        {
            Destroy(BattleTarget.transform.GetChild(2).GetChild(i).gameObject);
        }
        for (int i = 0; i < canchange.Count; i++)
        {
            GameObject obj = (GameObject)Resources.Load("Turn", typeof(GameObject));
            GameObject tempobj;
            tempobj = Instantiate(obj, BattleTarget.transform.GetChild(2));
            // The button name carries the unit index that Targets parses back.
            tempobj.name = "" + canchange[i];
            if (m_units[canchange[i]].m_kind == "player")
            {
                tempobj.GetComponent<Image>().sprite = (Sprite)Resources.Load(saveData.Character.Profile, typeof(Sprite));
            }
            else
            {
                tempobj.GetComponent<Image>().sprite = (Sprite)Resources.Load("Npc" + m_units[canchange[i]].m_name, typeof(Sprite));
            }
            tempobj.GetComponent<Button>().onClick.AddListener(() => Targets(tempobj.gameObject));
        }
    }

    private void Targets(GameObject obj)
    {
        // Each click fills the next slot. When the last slot is filled, the picker closes and
        // actionnow is carried out.
        if (targetnum <= target.Length - 1)
        {
            target[targetnum] = int.Parse(obj.name);
            targetnum++;
        }
        if (targetnum > target.Length - 1)
        {
            BattleTarget.SetActive(false);
            BattleActionNow(actionnow);
        }
        // The clicked button is removed so the same unit cannot be picked twice.
        Destroy(obj);
    }


    //菜单栏CaiDanLan
    public void OpenPanel(string a)
    {
        // MapName tells DestroyAll which panel's lists to clear later.
        MapName = a;
        if (a == "character")
        {
            PanelCharacter.SetActive(true);
            for (int i = 0; i < Characters.Length; i++)
            {
                Characters[i].SetActive(false);
            }
            Characters[0].SetActive(true);
            CreateItem("详情");
        }
        else if (a == "item")
        {
            PanelItem.SetActive(true);
            for (int i = 0; i < Items.Length; i++)
            {
                Items[i].SetActive(false);
            }
            Items[0].SetActive(true);
            CreateItem("消耗品");
        }
        else if (a == "equip")
        {
            PanelEquip.SetActive(true);
            for (int i = 0; i < Equips.Length; i++)
            {
                Equips[i].SetActive(false);
            }
            Equips[0].SetActive(true);
            CreateItem("武器");
        }
        else if (a == "book")
        {
            PanelBook.SetActive(true);
            for (int i = 0; i < Books.Length; i++)
            {
                Books[i].SetActive(false);
            }
            Books[0].SetActive(true);
            CreateItem("秘籍");
        }
        else if (a == "skill")
        {
            PanelSkill.SetActive(true);
            for (int i = 0; i < Skills.Length; i++)
            {
                Skills[i].SetActive(false);
            }
            Skills[0].SetActive(true);
            CreateItem("拳掌");
        }
        else if (a == "mission")
        {
            PanelMission.SetActive(true);
            for (int i = 0; i < Missions.Length; i++)
            {
                Missions[i].SetActive(false);
            }
            Missions[0].SetActive(true);
            CreateItem("进行中");
        }
    }
    private void OpenMarket()
    {
        MapName = "market";
        PanelMarket.SetActive(true);
        // Both the goods and depot lists are built before MarketShow.
        CreateItem("商品");
        CreateItem("仓库");
        MarketShow();
    }
    private void DestroyAll()
    {
        // Clears the entries under the content object of every tab of the panel named by MapName;
        // for the market only the list chosen by presentpanel is cleared.
        if (MapName == "item")
        {
            for (int i = 0; i < Items.Length; i++)
            {
                for (int j = 0; j < Items[i].transform.GetChild(1).GetChild(0).childCount; j++)
                {
                    Destroy(Items[i].transform.GetChild(1).GetChild(0).GetChild(j).gameObject);
                }
            }
        }
        else if (MapName == "equip")
        {
            for (int i = 0; i < Equips.Length; i++)
            {
                for (int j = 0; j < Equips[i].transform.GetChild(1).GetChild(0).childCount; j++)
                {
                    Destroy(Equips[i].transform.GetChild(1).GetChild(0).GetChild(j).gameObject);
                }
            }
        }
        else if (MapName == "book")
        {
            for (int i = 0; i < Books.Length; i++)
            {
                for (int j = 0; j < Books[i].transform.GetChild(1).GetChild(0).childCount; j++)
                {
                    Destroy(Books[i].transform.GetChild(1).GetChild(0).GetChild(j).gameObject);
                }
            }
        }
        else if (MapName == "skill")
        {
            for (int i = 0; i < Skills.Length; i++)
            {
                for (int j = 0; j < Skills[i].transform.GetChild(1).GetChild(0).childCount; j++)
                {
                    Destroy(Skills[i].transform.GetChild(1).GetChild(0).GetChild(j).gameObject);
                }
            }
        }
        else if (MapName == "mission")
        {
            for (int i = 0; i < Missions.Length; i++)
            {
                for (int j = 0; j < Missions[i].transform.GetChild(1).GetChild(0).childCount; j++)
                {
                    Destroy(Missions[i].transform.GetChild(1).GetChild(0).GetChild(j).gameObject);
                }
            }
        }
        else if (MapName == "market")
        {
            if (presentpanel == "商品")
            {
                for (int i = 0; i < MarketGoods.transform.GetChild(0).GetChild(0).childCount; i++)
                {
                    Destroy(MarketGoods.transform.GetChild(0).GetChild(0).GetChild(i).gameObject);
                }
            }
            else
            {
                for (int i = 0; i < DepotGoods.transform.GetChild(0).GetChild(0).childCount; i++)
                {
                    Destroy(DepotGoods.transform.GetChild(0).GetChild(0).GetChild(i).gameObject);
                }
            }
        }
    }
    public int ExpNeed(int level)
    {
        // Experience needed at a level: 30 × (level+1)^0.9 × (level+2)(level+3) / (6 + (level+2)²
        // / 1500), plus 30 × (level+1), rounded, plus 500. Level 0 gives 29.99 + 30 → 60 + 500 =
        // 560; level 1 gives 111.86 + 60 → 172 + 500 = 672.
        return (int)(Mathf.Round(30 * Mathf.Pow(level + 1, 0.9f) * (level + 2) * (level + 3) / (6 + Mathf.Pow(level + 2, 2) / 50 / 30) + (level + 1) * 30) + 500);
    }
}
