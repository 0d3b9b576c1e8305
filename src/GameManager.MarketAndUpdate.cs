/*
 * Handles the market panel and the per-frame loop for GameManager. Buy, sell and expand each read
 * their quantity from a slider under PanelMarket children 9, 10 and 8 respectively. Each one
 * changes saveData (goods lists, money, Depotnum) and then refreshes the panel through MarketShow.
 * When buying, gongjuren is the selected index into MarketGoods; when selling, it indexes
 * DepotGoods. InfoShow spawns a fresh message object for each result. Update clamps battle stats,
 * runs the three-second fishing tick, counts down and rewards the herb card, and toggles the quit
 * panel on Escape.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// 市场确认购买
    /// </summary>
    public void MarketPurchase()
    {
        // A slider maximum of zero means no quantity can be chosen at all, and this is reported
        // before the check for an unchosen quantity of zero.
        if(PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().maxValue == 0)
        {
            InfoShow("无法购买！");
        }
        else if(PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value == 0)
        {
            InfoShow("请选择购买数量！");
        }
        else
        {
            bool condition = false;
            // Looks for the bought good among the depot goods by name; condition records a match,
            // so a new depot entry is created only when nothing matched.
            for (int i = 0; i < saveData.DepotGoods.Count; i++)
            {
                if (saveData.MarketGoods[gongjuren].Name == saveData.DepotGoods[i].Name)  //仓库是否已有该物品
                {
                    condition = true;
                    // Price becomes the quantity-weighted average of the old cost and the market
                    // unit cost, with MarketGoods.Num serving as the unit price and integer
                    // division truncating. For example, 10 held at 5 plus 10 bought at 7 gives (50
                    // + 70) / 20 = 6, while 3 held at 5 plus 2 bought at 4 gives 23 / 5 = 4.
                    saveData.DepotGoods[i].Price = (saveData.DepotGoods[i].Num * saveData.DepotGoods[i].Price + saveData.MarketGoods[gongjuren].Num *
                    (int)PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value) / (saveData.DepotGoods[i].Num + (int)PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value);
                    //修改购买后价格

                    saveData.DepotGoods[i].Num += (int)PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value;
                    // The charge is the market unit price times the quantity, the same figure
                    // shown in the success message.
                    saveData.Character.Money -= saveData.MarketGoods[gongjuren].Num * (int)PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value;

                    InfoShow("购买成功，花费" + saveData.MarketGoods[gongjuren].Num *
                        (int)PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value + "金钱");
                }
            }

            if (!condition)
            {
                // The depot holds at most five distinct goods; a new name beyond that is refused
                // and nothing is charged.
                if (saveData.DepotGoods.Count < 5)
                {
                    saveData.DepotGoods.Add(new DepotGoods(saveData.MarketGoods[gongjuren].Name, saveData.MarketGoods[gongjuren].Num, (int)PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value));
                    saveData.Character.Money -= saveData.MarketGoods[gongjuren].Num * (int)PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value;

                    InfoShow("购买成功，花费" + saveData.MarketGoods[gongjuren].Num *
                        (int)PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value + "金钱");
                }
                else
                {
                    InfoShow("仓库只能同时存储最多五种商品！");
                }
            }

            // The buy dialog is closed before OpenMarket and MarketShow run, so MarketShow finds
            // it inactive and skips the buy text.
            PanelMarket.transform.GetChild(9).gameObject.SetActive(false);
            OpenMarket();
            MarketShow();
        }
    }

    /// <summary>
    /// 出售确认
    /// </summary>
    public void MarketSell()
    {
        // Only a positive slider quantity sells; zero just shows a prompt and leaves the dialog
        // open.
        if (PanelMarket.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<Slider>().value > 0)
        {
            for (int i = 0; i < saveData.MarketGoods.Count; i++)
            {
                // The sale price comes from the market entry with the same name as the selected
                // depot good; if no name matches, nothing changes but the dialog still closes.
                if (saveData.DepotGoods[gongjuren].Name == saveData.MarketGoods[i].Name)
                {
                    saveData.DepotGoods[gongjuren].Num -= (int)PanelMarket.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<Slider>().value;

                    // An entry sold down to zero or below is removed from the depot, and the
                    // object held in Tmp is destroyed.
                    if (saveData.DepotGoods[gongjuren].Num <= 0)
                    {
                        saveData.DepotGoods.RemoveAt(gongjuren);
                        Destroy(Tmp);
                    }
                    // Money rises by the quantity times the current market unit price, whatever
                    // the stored average cost is.
                    saveData.Character.Money += (int)(PanelMarket.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<Slider>().value * saveData.MarketGoods[i].Num);
                    // Stopping at the first name match applies the sale only once.
                    break;
                }
            }
            PanelMarket.transform.GetChild(10).gameObject.SetActive(false);
            OpenMarket();
            MarketShow();
        }
        else
        {
            InfoShow("请选择出售数量！");
        }
    }

    /// <summary>
    /// 扩容
    /// </summary>
    public void MarketAdd()
    {
        // Expansion is refused once capacity reaches 9999, before the slider is read.
        if (saveData.Depotnum >= 9999)
        {
            InfoShow("仓库已达最大容量，无法扩容！");
            return;
        }

        if (PanelMarket.transform.GetChild(8).GetChild(1).GetChild(0).GetComponent<Slider>().value == 0)
        {
            InfoShow("请选择扩容数量！");
        }
        else if (saveData.Character.Money >= PanelMarket.transform.GetChild(8).GetChild(1).GetChild(0).GetComponent<Slider>().value * 10000)
        {
            int NUM = (int)PanelMarket.transform.GetChild(8).GetChild(1).GetChild(0).GetComponent<Slider>().value;
            saveData.Character.Money -= NUM * 10000;
            // Resetting the slider to zero means the next expansion must choose a quantity again.
            PanelMarket.transform.GetChild(8).GetChild(1).GetChild(0).GetComponent<Slider>().value = 0;
            saveData.Depotnum += NUM;
            InfoShow("扩容成功，仓库容量+" + NUM);
            MarketShow();
        }
        else
        {
            InfoShow("这位少侠，你的金钱不足！");
        }
    }

    /// <summary>
    /// 市场交易框显示
    /// </summary>
    public void MarketShow()
    {
        // MarketNum supplies the used part of the capacity line.
        PanelMarket.transform.GetChild(6).GetComponent<Text>().text = "仓库容量：" + MarketNum() + "/" + saveData.Depotnum;

        //扩容
        if (PanelMarket.transform.GetChild(8).gameObject.activeInHierarchy)
        {
            PanelMarket.transform.GetChild(8).GetChild(0).GetComponent<Text>().text = "扩容：" + PanelMarket.transform.GetChild(8).GetChild(1).GetChild(0).GetComponent<Slider>().value + "\n花费：" +
                        PanelMarket.transform.GetChild(8).GetChild(1).GetChild(0).GetComponent<Slider>().value * 10000;

            // Keeps any expansion within the 9999 cap and at most 100 per step. Depotnum 9950
            // allows 49, Depotnum 500 allows 100, and Depotnum 9999 allows 0.
            PanelMarket.transform.GetChild(8).GetChild(1).GetChild(0).GetComponent<Slider>().maxValue = Mathf.Clamp(9999 - saveData.Depotnum, 0, 100);
        }

        if (PanelMarket.transform.GetChild(9).gameObject.activeInHierarchy)
        {
            PanelMarket.transform.GetChild(9).GetChild(0).GetComponent<Text>().text = "购买：" + PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value + "\n花费：" +
                        PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value * saveData.MarketGoods[gongjuren].Num;
        }

        if (PanelMarket.transform.GetChild(10).gameObject.activeInHierarchy)
        {
            for (int i = 0; i < saveData.MarketGoods.Count; i++)
            {
                if (saveData.DepotGoods[gongjuren].Name == saveData.MarketGoods[i].Name)
                        {
                    // Compares the stored average cost with the current market unit price. With
                    // cost 6 against price 4, selling 5 shows a gain of 20 and a loss of (6 - 4) *
                    // 5 = 10. A cost below the price shows profit instead, and equal values fall
                    // into the loss branch with a loss of zero.
                    if (saveData.DepotGoods[gongjuren].Price >= saveData.MarketGoods[i].Num)
                    {
                        PanelMarket.transform.GetChild(10).GetChild(0).GetComponent<Text>().text = "出售：" + PanelMarket.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<Slider>().value +
                            "\n获得：" + PanelMarket.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<Slider>().value * saveData.MarketGoods[i].Num +
                            "\n亏损：" + (saveData.DepotGoods[gongjuren].Price - saveData.MarketGoods[i].Num) * PanelMarket.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<Slider>().value;
                    }
                    else
                    {
                        PanelMarket.transform.GetChild(10).GetChild(0).GetComponent<Text>().text = "出售：" + PanelMarket.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<Slider>().value +
                            "\n获得：" + PanelMarket.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<Slider>().value * saveData.MarketGoods[i].Num +
                            "\n盈利：" + (saveData.MarketGoods[i].Num - saveData.DepotGoods[gongjuren].Price) * PanelMarket.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<Slider>().value;
                    }
                }
            }
        }
    }

    public void InfoShow(string message)
    {
        // Each call loads the Info prefab from Resources, instantiates a new copy under
        // Canvas/HomeScreen/Info and writes the message into its first child's Text.
        GameObject Info = (GameObject)Resources.Load("Info", typeof(GameObject));
        GameObject Infos = Instantiate(Info, GameObject.Find("Canvas/HomeScreen/Info").transform);
        Infos.transform.GetChild(0).gameObject.GetComponent<Text>().text = message;
    }

    private enum BattleState
    {
        NULL,
        PREPARE,
        START,
        SUCCESS,
        FAIL,
        ESCAPE
    }

    private void Start()
    {

    }

    /// <summary>
    /// 退出游戏
    /// </summary>
    public void QuitGame()
    {
        Application.Quit();
    }
    public void BackStart()
    {
        SceneManager.LoadScene("StartGame");
    }

    private void Update()
    {
        // While the battle panel is open, BattleCommon runs every frame, and then each unit's Mp
        // and Hp are clamped down to m_mp and m_hp so no overflow from that frame carries into the
        // next.
        if (PanelBattle.activeInHierarchy)
        {
            BattleCommon();
            for (int i = 0; i < m_units.Count; i++)
            {
                if (m_units[i].Mp > m_units[i].m_mp)
                {
                    m_units[i].Mp = m_units[i].m_mp;
                }

                if (m_units[i].Hp > m_units[i].m_hp)
                {
                    m_units[i].Hp = m_units[i].m_hp;
                }
            }
        }

        if (PanelFishing.activeInHierarchy && isfishing)
        {
            // Fishing fires once the accumulated time passes three seconds. The timer is reset to
            // zero rather than reduced by three, so that frame's overshoot is dropped.
            fishtime += Time.deltaTime;
            if (fishtime > 3)
            {
                Fishing();
                fishtime = 0;
            }
        }

        //采药卡牌
        if (HerbCard.activeInHierarchy)
        {
            CardTime.text = "时间：" + cardtime + "s";

            if (cardtime > 0)
            {
                cardtime -= Time.deltaTime;
                // When time runs out, the failure is shown and the card is reset before the
                // success check below runs.
                if (cardtime <= 0)
                {
                    InfoShow("采药失败！");
                    HerbResetCard();
                }

                // A cardresult of 6 counts as success, and cardaward then picks the reward.
                if (cardresult == 6)
                {
                    // For any cardaward other than 0, 1 or 2, rd stays 0 and extraherb stays
                    // false, so the first herb is given.
                    int rd = 0;
                    bool extraherb = false;
                    switch (cardaward)
                    {
                        case 0:
                            // The integer form of Random.Range excludes its upper bound, so
                            // cardaward 0 yields one of the first three herbs.
                            rd = Random.Range(0, 3);
                            break;
                        case 1:
                            // cardaward 1 gives 货物 with a 5% chance; otherwise every herb has an
                            // equal chance.
                            if (Random.Range(0f, 1f) < 0.05f)
                            {
                                extraherb = true;
                            }
                            else
                            {
                                rd = Random.Range(0, herbs.Length);
                            }
                            break;
                        case 2:
                            if (Random.Range(0f, 1f) < 0.1f)
                            {
                                extraherb = true;
                            }
                            else
                            {
                                // The lower bound is itself random from 0 to 2, which weights
                                // picks toward later herbs. The last index is reachable under
                                // every bound, but the first only when the bound is 0.
                                rd = Random.Range(Random.Range(0, 3), herbs.Length);
                            }
                            break;
                    }

                    if (extraherb)
                    {
                        InfoShow("采药成功！获得" + ColorItemName("货物"));
                        AddItem("货物", 1);
                    }
                    else
                    {
                        InfoShow("采药成功！获得" + ColorItemName(herbs[rd]));
                        AddItem(herbs[rd], 1);
                    }

                    HerbResetCard();
                }
            }
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Each release of Escape flips PanelQuit between shown and hidden.
            PanelQuit.SetActive(!PanelQuit.activeInHierarchy);
        }

    }

}
