/*
 * Runs several small activities inside the game manager's UI: a pair-matching card game, fishing,
 * a seven-step sign-in reward track, treasure hunts paid with vouchers, and equipment card packs
 * bought with money. Fishing works as a small state machine over isfishing, isfinishing and
 * fishrate: StartFish arms the line after a delay, Fishing rerolls the bite strength, and
 * FinishFish turns the last roll into a catch through FinishFishing before FishReset clears the
 * state. Sign-in buttons are rebuilt from saveData.Qiandaotimes and saveData.Qiandao on every open
 * and after every claim. Treasure hunts and card packs both draw equipment from gameData.Equip
 * within ten levels of the character, roll a rarity with tier-dependent odds, and pass results to
 * shared helpers such as AddItem, AddMoney and CreateReward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;
using System.Linq;
using UnityEngine.SceneManagement;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Turns a memory card face up. Once an even number of cards under HerbCard's second child are
    /// face up, it checks whether the clicked card completes a pair by name. An odd count means
    /// this was the first pick of a pair, so it returns and waits for the second. If two face-up
    /// cards share the clicked card's name, cardresult goes up by one; otherwise only the clicked
    /// card is turned back after a short delay.
    /// </summary>
    void HerbShowCard(GameObject card)
    {
        // Clicking a card that is already face up does nothing, so it cannot be counted twice.
        if (card.transform.GetChild(0).gameObject.activeInHierarchy)
        {
            return;
        }
        card.transform.GetChild(0).gameObject.SetActive(true);
        // Counts every face-up card, including pairs matched earlier; those always add an even
        // amount, so the parity depends only on the current picks.
        int num = 0;
        for (int i = 0; i < HerbCard.transform.GetChild(1).childCount; i++)
        {
            if (HerbCard.transform.GetChild(1).GetChild(i).GetChild(0).gameObject.activeInHierarchy)
            {
                num++;
            }
        }
        if (num % 2 != 0)
        {
            return;
        }
        // n counts face-up cards with the clicked card's name, and the pair is scored only when
        // the count reaches exactly two, so cardresult rises at most once per click.
        int n = 0; 
        bool result = false;
        for (int i = 0; i < HerbCard.transform.GetChild(1).childCount; i++)
        {
            if (HerbCard.transform.GetChild(1).GetChild(i).GetChild(0).gameObject.activeInHierarchy
                &&
                HerbCard.transform.GetChild(1).GetChild(i).gameObject.name == card.name)
            {
                n++;
                if (n == 2)
                {
                    cardresult++;
                    result = true;
                }
            }
        }
        if (!result)
        {
            // The 0.2-second wait in CloseCard keeps the mismatched card visible briefly before it
            // is hidden.
            StartCoroutine(CloseCard(card));
        }
    }

    /// <summary>
    /// Turns the given card face down after a 0.2-second wait.
    /// </summary>
    IEnumerator CloseCard(GameObject card)
    {
        yield return new WaitForSeconds(0.2f);
        card.transform.GetChild(0).gameObject.SetActive(false);
    }

    /// <summary>
    /// Performs a Fisher–Yates shuffle on a copy, so the caller's array keeps its order. The
    /// integer Random.Range excludes its upper bound, so r runs from i to Length - 1 and an element
    /// may swap with itself; for a four-element array, the first step picks r from 0 to 3.
    /// </summary>
    int[] ShuffleArray(int[] numbers)
    {
        int[] newArray = numbers.Clone() as int[];
        for (int i = 0; i < newArray.Length; i++)
        {
            int tmp = newArray[i];
            int r = UnityEngine.Random.Range(i, newArray.Length);
            newArray[i] = newArray[r];
            newArray[r] = tmp;
        }
        return newArray;
    }

    /// <summary>
    /// Returns fishing to its idle state. fishrate = 1 serves as the no-bite-rolled marker that
    /// FinishFish tests, and fishkind = -1 means nothing was caught.
    /// </summary>
    void FishReset()
    {
        isfishing = false;
        isfinishing = false;
        fishkind = -1;
        fishtime = 0;
        fishrate = 1;
    }

    /// <summary>
    /// Clears any earlier fishing state, then replaces the panel log with the opening line, so the
    /// log starts fresh on each open.
    /// </summary>
    void OpenFish()
    {
        FishReset();
        PanelFishing.SetActive(true);
        PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text = "你颤悠悠地把鱼饵挂在鱼钩上，开始了钓鱼。";
    }

    /// <summary>
    /// Arms the line unless a cast or a reel-in is already under way, appending each outcome to the
    /// panel log. The cast only takes effect after StartFishing's one-second wait; until then
    /// isfishing is still false.
    /// </summary>
    public void StartFish()
    {
        if (isfishing == true)
        {
            PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n<color=red>你已经下了杆！</color>";
        }
        else if (isfinishing == true)
        {
            PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n<color=red>正在收杆！</color>";
        }
        else
        {
            PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n开始下杆……";
            OnProcess("下杆中",1);
            StartCoroutine(StartFishing());
        }
    }

    /// <summary>
    /// fishtime is zeroed when the line is armed. fishrate keeps the 1 set by FishReset until
    /// Fishing first rolls, which is what blocks an immediate reel-in.
    /// </summary>
    IEnumerator StartFishing()
    {
        yield return new WaitForSeconds(1);
        fishtime = 0;
        isfishing = true;
    }

    /// <summary>
    /// Rerolls the bite strength from 0 to 1, replacing any earlier roll, and logs a hint; lower
    /// values mean stronger water movement. The bands are below 0.05, below 0.15, below 0.3, below
    /// 0.5 and the rest. FinishFishing uses the same thresholds, so only the most recent roll
    /// before reeling in counts.
    /// </summary>
    void Fishing()
    {
        fishrate = UnityEngine.Random.Range(0f, 1f);
        if (fishrate < 0.05f)
        {
            PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n水面有剧烈波动……";
        }
        else if (fishrate < 0.15f)
        {
            PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n水面有较大波动……";
        }
        else if (fishrate < 0.3f)
        {
            PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n水面有轻微波动……";
        }
        else if (fishrate < 0.5f)
        {
            PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n水面有一丝波动……";
        }
        else
        {
            PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n水面没有动静。";
        }
    }

    /// <summary>
    /// Allows a reel-in only while the line is armed, no reel-in is running, and Fishing has rolled
    /// at least once since the cast, which is detected by fishrate no longer holding FishReset's 1.
    /// </summary>
    public void FinishFish()
    {
        if (isfishing == false)
        {
            PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n<color=red>你还没下杆！</color>";
        }
        else if (isfinishing == true)
        {
            PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n<color=red>正在收杆！</color>";
        }
        else if (fishrate == 1)
        {
            PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n<color=blue>刚下杆就想收杆？小伙子你还是太年轻了！</color>";
        }
        else
        {
            PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n开始收杆……";
            OnProcess("收杆中",1);
            StartCoroutine(FinishFishing());
        }
    }

    /// <summary>
    /// Clears isfishing and sets isfinishing at once, so repeated clicks during the one-second wait
    /// get the already-reeling message. After the wait, a second roll tmp is read inside the band
    /// chosen by fishrate to pick a fish index; stronger bites open higher indexes, and weaker ones
    /// allow -1 for no fish.
    /// </summary>
    IEnumerator FinishFishing()
    {
        isfishing = false;
        isfinishing = true;
        yield return new WaitForSeconds(1);
        isfishing = false;
        float tmp = UnityEngine.Random.Range(0f, 1f);
        // In the strongest band, 5% give indexes 9–10, 15% give 7–8, 30% give 5–6, 35% give 3–4
        // and 15% give 0–2, so every result here is a fish.
        if (fishrate < 0.05f)
        {
            if (tmp < 0.05f)
            {
                // Integer Range excludes the maximum, so this gives 9 or 10; fishs must therefore
                // hold at least eleven names.
                fishkind = UnityEngine.Random.Range(9, 11);
            }
            else if (tmp < 0.2f)
            {
                // This is a nested roll: the inner Range gives 7, 8 or 9, and the outer picks from
                // 7 up to one below it, returning 7 when both bounds are equal. The result is 7 or
                // 8, with 7 more likely, and never 9.
                fishkind = UnityEngine.Random.Range(7, UnityEngine.Random.Range(7, 10));
            }
            else if (tmp < 0.5f)
            {
                fishkind = UnityEngine.Random.Range(5, 7);
            }
            else if (tmp < 0.85f)
            {
                fishkind = UnityEngine.Random.Range(3, 5);
            }
            else
            {
                fishkind = UnityEngine.Random.Range(0, 3);
            }
        }
        else if (fishrate < 0.15f)
        {
            // In the second band, 15% give 7–8, 30% give 5–6, 30% give 3–4 and 25% give 0–2.
            if (tmp < 0.15f)
            {
                fishkind = UnityEngine.Random.Range(7, UnityEngine.Random.Range(7, 10));
            }
            else if (tmp < 0.45f)
            {
                fishkind = UnityEngine.Random.Range(5, 7);
            }
            else if (tmp < 0.75f)
            {
                fishkind = UnityEngine.Random.Range(3, 5);
            }
            else
            {
                fishkind = UnityEngine.Random.Range(0, 3);
            }
        }
        else if (fishrate < 0.3f)
        {
            // From this band down, part of the table gives -1, which leads to the junk table
            // below. Here 15% give 5–6, 25% give 3–4, 50% give 0–2 and 10% give nothing. The next
            // band has 20% for 3–4, 60% for 0–2 and 20% for nothing, and the weakest band has 20%
            // for 0–2 and 80% for nothing.
            if (tmp < 0.15f)
            {
                fishkind = UnityEngine.Random.Range(5, 7);
            }
            else if (tmp < 0.4f)
            {
                fishkind = UnityEngine.Random.Range(3, 5);
            }
            else if (tmp < 0.9f)
            {
                fishkind = UnityEngine.Random.Range(0, 3);
            }
            else
            {
                fishkind = -1;
            }
        }
        else if (fishrate < 0.5f)
        {
            if (tmp < 0.2f)
            {
                fishkind = UnityEngine.Random.Range(3, 5);
            }
            else if (tmp < 0.8f)
            {
                fishkind = UnityEngine.Random.Range(0, 3);
            }
            else
            {
                fishkind = -1;
            }
        }
        else
        {
            if (tmp < 0.2f)
            {
                fishkind = UnityEngine.Random.Range(0, 3);
            }
            else
            {
                fishkind = -1;
            }
        }
        string s = string.Empty;
        if (fishkind == -1)
        {
            // Non-fish outcomes use 21 equally likely values from 0 to 20: 0–4 an empty hook, 5–6
            // a shoe, 7, 8 and 9 one mishap each, 10–12 scrap sold for 5–14 money, 13–14 a pouch
            // of 3–19 money, 15–16 wood, 17–18 a flat package, 19 sand and 20 a full package.
            int tmp1 = UnityEngine.Random.Range(0, 21);
            if (tmp1 < 5)
            {
                s = "你的鱼钩上空无一物。";
            }
            else if (tmp1 < 7)
            {
                s = "你钓上了一只破鞋。";
            }
            else if (tmp1 == 7)
            {
                s = "目标力气很大，你使劲拉线，不想手上一滑，到手的目标逃走了，让你懊悔不已。";
            }
            else if (tmp1 == 8)
            {
                s = "你使劲拉扯，却发现鱼钩被缠在了石头上，你费了好大劲才把它取下来。";
            }
            else if (tmp1 == 9)
            {
                s = "一只螃蟹扎了你一下，你的手一松鱼竿落进了水中。";
            }
            else if (tmp1 < 13)
            {
                s = "你钓上了一堆破铜烂铁，你卖给收破烂的换了一点钱。";
                AddMoney(UnityEngine.Random.Range(5, 15));
            }
            else if (tmp1 < 15)
            {
                s = "你钓上了一个小包，你打开小包，发现里面有几两碎银。";
                AddMoney(UnityEngine.Random.Range(3, 20));
            }
            else if (tmp1 < 17)
            {
                s = "你钓上了一截" + ColorItemName("木头");
                AddItem("木头",1);
            }
            else if (tmp1 < 19)
            {
                s = "你钓上了一个" + ColorItemName("瘪瘪的包裹");
                AddItem("瘪瘪的包裹",1);
            }
            else if (tmp1 == 19)
            {
                s = "你钓上了一个宝箱，你迫不系带地打开却发现里面只有沙子，shit！";
            }
            else
            {
                s = "你钓上了一个" + ColorItemName("鼓鼓的包裹");
                AddItem("鼓鼓的包裹", 1);
            }
        }
        else
        {
            // The fish index goes straight into fishs for both the message and the item granted.
            s = "你钓到了" + ColorItemName(fishs[fishkind]);
            AddItem(fishs[fishkind], 1);
        }
        PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n" + s;
        // Resetting here clears isfinishing and puts fishrate back to 1, so the next cast needs a
        // fresh Fishing roll before it can be reeled in.
        FishReset();
    }

    /// <summary>
    /// Rebuilds the sign-in buttons from scratch: one claimed button for each step already taken,
    /// then unclaimed buttons carrying reward text for the remaining steps up to index 6. Each
    /// button's name is its step index, which QianDaoReceive parses to decide whether it is the
    /// next claimable step.
    /// </summary>
    public void QianDaoOpen()
    {
        // Unity's Destroy takes effect at the end of the frame, so childCount stays stable while
        // this loop runs, and the new buttons are added alongside the old ones until then.
        for (int i = 0; i < PanelQianDao.transform.childCount; i++)
        {
            Destroy(PanelQianDao.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < saveData.Qiandaotimes; i++)
        {
            GameObject obj1 = (GameObject)Resources.Load("Btn", typeof(GameObject));
            GameObject obj = Instantiate(obj1, PanelQianDao.transform);
            obj.name = string.Empty + i;
            obj.GetComponent<Image>().sprite = (Sprite)Resources.Load("7Open", typeof(Sprite));
            obj.transform.GetChild(0).GetComponent<Text>().text = "已领取";
        }
        for (int i = saveData.Qiandaotimes; i < 7; i++)
        {
            GameObject obj1 = (GameObject)Resources.Load("Btn", typeof(GameObject));
            GameObject obj = Instantiate(obj1, PanelQianDao.transform);
            obj.name = string.Empty + i;
            obj.GetComponent<Image>().sprite = (Sprite)Resources.Load("7Close", typeof(Sprite));
            string s = string.Empty;
            // These texts restate the rewards granted in QianDaoReward and have to be kept in step
            // with it.
            switch (i)
            {
                case 0:
                    s = "金钱*1000，寻宝券*1，木头人挂机卡*2";
                    break;
                case 1:
                    s = "金钱*2000，寻宝券*1，野猪王挂机卡*2";
                    break;
                case 2:
                    s = "金钱*3000，寻宝券*2，黑虎王挂机卡*3";
                    break;
                case 3:
                    s = "金钱*4000，寻宝券*2，黑虎王挂机卡*4";
                    break;
                case 4:
                    s = "金钱*6000，寻宝券*3，强盗王挂机卡*3";
                    break;
                case 5:
                    s = "金钱*8000，寻宝券*3，飞龙寨主挂机卡*2";
                    break;
                case 6:
                    s = "金钱*10000，寻宝券*3，飞龙寨主挂机卡*4";
                    break;
            }
            obj.transform.GetChild(0).GetComponent<Text>().text = string.Empty + s;
            // obj is declared inside the loop, so each listener captures its own button rather
            // than the last one created.
            obj.GetComponent<Button>().onClick.AddListener(() =>
            {
                QianDaoReceive(obj.gameObject);
            });
        }
    }

    /// <summary>
    /// Compares calendar dates only and ignores the time of day; for example, 23:59 and 00:01 of
    /// the next day count as different days.
    /// </summary>
    bool IsOneDay(DateTime t1, DateTime t2)
    {
        return t1.Year == t2.Year && t1.Month == t2.Month && t1.Day == t2.Day;
    }

    /// <summary>
    /// A claim succeeds only for the button whose index equals the number of steps already taken,
    /// and only if the last claim fell on a different calendar day. Days need not be consecutive:
    /// with Qiandaotimes at 2 and a last claim three days ago, pressing button "2" grants step 2.
    /// </summary>
    void QianDaoReceive(GameObject button)
    {
        if (int.Parse(button.name) == saveData.Qiandaotimes && !IsOneDay(DateTime.Now, saveData.Qiandao))
        {
            QianDaoReward(saveData.Qiandaotimes);
        }
        else if (IsOneDay(DateTime.Now, saveData.Qiandao))
        {
            InfoShow("今日已签到！");
        }
        else
        {
            InfoShow("未到签到日期！");
        }
    }

    /// <summary>
    /// Records today's date and advances the step count before granting, so day is the step being
    /// claimed, the value before the increment. The panel is then rebuilt, and the claimed button
    /// comes back as taken with no listener.
    /// </summary>
    void QianDaoReward(int day)
    {
        saveData.Qiandao = System.DateTime.Now;
        saveData.Qiandaotimes++;
        switch (day)
        {
            case 0:
                AddMoney(1000);
                AddItem("寻宝券",1);
                AddItem("木头人挂机卡",2);
                break;
            case 1:
                AddMoney(2000);
                AddItem("寻宝券", 1);
                AddItem("野猪王挂机卡", 2);
                break;
            case 2:
                AddMoney(3000);
                AddItem("寻宝券", 2);
                AddItem("黑虎王挂机卡", 3);
                break;
            case 3:
                AddMoney(4000);
                AddItem("寻宝券", 2);
                AddItem("黑虎王挂机卡", 4);
                break;
            case 4:
                AddMoney(6000);
                AddItem("寻宝券", 3);
                AddItem("强盗王挂机卡", 3);
                break;
            case 5:
                AddMoney(8000);
                AddItem("寻宝券", 3);
                AddItem("飞龙寨主挂机卡", 2);
                break;
            case 6:
                AddMoney(10000);
                AddItem("寻宝券", 3);
                AddItem("飞龙寨主挂机卡", 4);
                break;
        }
        QianDaoOpen();
    }

    /// <summary>
    /// Tiers 0, 1 and 2 cost 1, 3 and 10 vouchers. The vouchers are removed before the hunt starts,
    /// and CreateTreasure then generates the rewards with a tier-specific delay of 2, 2.9 or 3.8
    /// seconds.
    /// </summary>
    public void BuyTreasure(int a)
    {
        int cost = 0;
        switch (a)
        {
            case 0:
                cost = 1;
                break;
            case 1:
                cost = 3;
                break;
            case 2:
                cost = 10;
                break;
        }

        if (ItemCheck("寻宝券", cost))
        {
            AddItem("寻宝券", -cost);
            switch (a)
            {
                case 0:
                    OnProcess("初级寻宝中",2);
                    StartCoroutine(CreateTreasure(a, 2));
                    break;
                case 1:
                    OnProcess("中级寻宝中", 3);
                    StartCoroutine(CreateTreasure(a, 2.9f));
                    break;
                case 2:
                    OnProcess("高级寻宝中", 4);
                    StartCoroutine(CreateTreasure(a, 3.8f));
                    break;
            }
        }
        else
        {
            InfoShow("寻宝券不足！");
        }
    }

    /// <summary>
    /// Fills the reward list for one treasure hunt, then waits and shows the result panel. It
    /// clears the previous rewards, adds money, rolls how many equipment and item rewards to add,
    /// and draws each one from pools filtered by character level and by tier. All rewards are
    /// created before the wait, so only the display is delayed.
    /// </summary>
    IEnumerator CreateTreasure(int grade , float time)
    {
        Tmp = PanelTreasure.transform.GetChild(1).GetChild(2).GetChild(0).gameObject;
        for (int i = 0; i < Tmp.transform.childCount; i++)
        {
            Destroy(Tmp.transform.GetChild(i).gameObject);
        }
        int itemnum = 0;
        int equipnum = 0;
        switch (grade)
        {
            case 0:
                // Money is 500–1999 for tier 0, 2500–7999 for tier 1 and 10000–29999 for tier 2.
                CreateReward("金钱", "", "", UnityEngine.Random.Range(500, 2000));
                // For Range(3, Range(3, 7)), the inner roll gives 3–6 and the outer gives 3 up to
                // one below it, so 3–5 items with 3 most likely. Tier 1 gives 5–7 the same way,
                // and tier 2 gives a flat 6–10. Equipment counts are 1–2, 2–4 and 4–6.
                itemnum = UnityEngine.Random.Range(3, UnityEngine.Random.Range(3, 7));
                equipnum = UnityEngine.Random.Range(1, 3);
                break;
            case 1:
                CreateReward("金钱", "", "", UnityEngine.Random.Range(2500, 8000));
                itemnum = UnityEngine.Random.Range(5, UnityEngine.Random.Range(6, 9));
                equipnum = UnityEngine.Random.Range(2, 5);
                break;
            case 2:
                CreateReward("金钱", "", "", UnityEngine.Random.Range(10000, 30000));
                itemnum = UnityEngine.Random.Range(6, 11);
                equipnum = UnityEngine.Random.Range(4, 7);
                break;
            default:
                break;
        }
        // The equipment pool holds indexes whose level is within ten of the character's, for
        // example levels 5 to 25 for a level-15 character. The pool must not be empty, because the
        // draw below indexes it directly.
        List<int> total = new List<int>();
        for (int i = 0; i < gameData.Equip.Count; i++)
        {
            if (gameData.Equip[i].Level - 10 <= saveData.Character.Level && saveData.Character.Level <= gameData.Equip[i].Level + 10)
            {
                total.Add(i);
            }
        }
        for (int i = 0; i < equipnum; i++)
        {
            // Rarity odds by tier, in Rarity order, are 40/35/10/7/5/3 percent for tier 0 and
            // 25/30/17/12/9/7 for tier 1. Tier 2 starts at Rarity[2] with 30/30/25/15.
            float tmp = UnityEngine.Random.Range(0f, 1f);
            string s = string.Empty;
            switch (grade)
            {
                case 0:
                    if (tmp < 0.4f)
                    {
                        s = Rarity[0];
                    }
                    else if (tmp >= 0.4f && tmp < 0.75f)
                    {
                        s = Rarity[1];
                    }
                    else if (tmp >= 0.75f && tmp < 0.85f)
                    {
                        s = Rarity[2];
                    }
                    else if (tmp >= 0.85f && tmp < 0.92f)
                    {
                        s = Rarity[3];
                    }
                    else if (tmp >= 0.92f && tmp < 0.97f)
                    {
                        s = Rarity[4];
                    }
                    else
                    {
                        s = Rarity[5];
                    }
                    break;
                case 1:
                    if (tmp < 0.25f)
                    {
                        s = Rarity[0];
                    }
                    else if (tmp >= 0.25f && tmp < 0.55f)
                    {
                        s = Rarity[1];
                    }
                    else if (tmp >= 0.55f && tmp < 0.72f)
                    {
                        s = Rarity[2];
                    }
                    else if (tmp >= 0.72f && tmp < 0.84f)
                    {
                        s = Rarity[3];
                    }
                    else if (tmp >= 0.84f && tmp < 0.93f)
                    {
                        s = Rarity[4];
                    }
                    else
                    {
                        s = Rarity[5];
                    }
                    break;
                case 2:
                    if (tmp < 0.3f)
                    {
                        s = Rarity[2];
                    }
                    else if (tmp >= 0.3f && tmp < 0.6f)
                    {
                        s = Rarity[3];
                    }
                    else if (tmp >= 0.6f && tmp < 0.85f)
                    {
                        s = Rarity[4];
                    }
                    else
                    {
                        s = Rarity[5];
                    }
                    break;
                default:
                    break;
            }
            // The equipment itself is drawn uniformly from the pool, independent of the rarity
            // just rolled.
            CreateReward("装备", gameData.Equip[total[UnityEngine.Random.Range(0, total.Count)]].Name, s, 0);
        }
        // Tiers 0 and 1 start the item pool with one fixed card; the tier's rarity list then
        // decides which data items can join.
        List<string> items = new List<string>();
        string[] itemrarity = {};
        switch (grade)
        {
            case 0:
                itemrarity = new string[]{"white", "lime", "cyan", "purple" };
                items.Add("挂机加速卡");
                break;
            case 1:
                itemrarity = new string[] { "lime", "cyan", "purple", "red" };
                items.Add("挂机完成卡");
                break;
            case 2:
                itemrarity = new string[] { "lime", "cyan", "purple", "red" ,"orange"};
                break;
            default:
                break;
        }
        for (int i = 0; i < gameData.Item.Count; i++)
        {
            for (int j = 0; j < itemrarity.Length; j++)
            {
                if (gameData.Item[i].Rarity == itemrarity[j])
                {
                    // For names containing the card marker, tiers 0 and 1 take only those at the
                    // fourth listed rarity (purple for tier 0, red for tier 1), each with a 30%
                    // chance per hunt. Tier 2 takes every one at any listed rarity.
                    if (gameData.Item[i].Name.Contains("挂机"))
                    {
                        if (grade == 0)
                        {
                            if (j == 3 && UnityEngine.Random.Range(0f, 1f) < 0.3f)
                            {
                                items.Add(gameData.Item[i].Name);
                            }
                        }
                        else if (grade == 1)
                        {
                            if (j == 3 && UnityEngine.Random.Range(0f, 1f) < 0.3f)
                            {
                                items.Add(gameData.Item[i].Name);
                            }
                        }
                        else
                        {
                            items.Add(gameData.Item[i].Name);
                        }
                    }
                    else if (gameData.Item[i].Kind == "丹药" || gameData.Item[i].Kind == "食物" || gameData.Item[i].Kind == "材料")
                    {
                        // Pills, food and materials join at any listed rarity except the first, so
                        // tier 0 leaves out white ones and tiers 1 and 2 leave out lime ones.
                        if (j >= 1)
                        {
                            items.Add(gameData.Item[i].Name);
                        }
                    }
                }
            }
        }
        for (int i = 0; i < itemnum; i++)
        {
            // Quantity nests three rolls. For tier 0, Range(2, 3) is 2 and Range(4, 5) is 4, so
            // the middle roll is 2 or 3 and the final amount is 1 or 2. For tier 2, the bounds
            // widen to 2–4 and 4–6, giving 1 to 4.
            CreateReward("物品", items[UnityEngine.Random.Range(0, items.Count)], "", UnityEngine.Random.Range(1, UnityEngine.Random.Range(UnityEngine.Random.Range(2, 3 + grade), UnityEngine.Random.Range(4, 5 + grade))));
        }
        yield return new WaitForSeconds(time);
        // The panel's second child is hidden and its third and fourth children are shown only
        // after the delay.
        PanelTreasure.SetActive(true);
        PanelTreasure.transform.GetChild(1).gameObject.SetActive(false);
        PanelTreasure.transform.GetChild(2).gameObject.SetActive(true);
        PanelTreasure.transform.GetChild(3).gameObject.SetActive(true);
    }

    /// <summary>
    /// Packs 0–2 cost 5000, 25000 and 150000 and make non-weapon equipment; packs 3–5 cost 10000,
    /// 50000 and 300000 and make weapons, following the kind filter in CreateEquipment. Buying
    /// stores the pack in cardkind and sets order to 4, which yields five cards: NextCards counts
    /// order down 4, 3, 2, 1, 0 and closes on the click after the fifth.
    /// </summary>
    public void BuyCards(int a)
    {
        int cost = 0;
        switch (a)
        {
            case 0:
                cost = 5000;
                break;
            case 1:
                cost = 25000;
                break;
            case 2:
                cost = 150000;
                break;
            case 3:
                cost = 10000;
                break;
            case 4:
                cost = 50000;
                break;
            case 5:
                cost = 300000;
                break;
        }
        if (saveData.Character.Money >= cost)
        {
            AddMoney(-cost);
            cardkind = a;
            order = 4;
            Total.SetActive(true);
            RandomCardBack.SetActive(true);
            InfoShow("购买成功！");
        }
        else
        {
            InfoShow("金钱不足！");
        }
    }

    /// <summary>
    /// Turns the face-down back into a revealed card and generates new equipment for packs below 6,
    /// so the roll happens on each reveal, not at purchase.
    /// </summary>
    public void RandomCards()
    {
        if (cardkind < 6)
        {
            CreateEquipment(cardkind);
        }
        RandomCardBack.SetActive(false);
        RandomCard.SetActive(true);
    }

    /// <summary>
    /// Hides the revealed card, then shows another back while order is above zero; otherwise it
    /// closes the whole card overlay.
    /// </summary>
    public void NextCards()
    {
        RandomCard.SetActive(false);
        if (order > 0)
        {
            order--;
            RandomCardBack.SetActive(true);
        }
        else
        {
            Total.SetActive(false);
        }
    }

    //改变边框颜色
    void CardColor(string rarity)
    {
        // Maps rarity names to Unity colors, with lime as green, purple as magenta and orange as
        // yellow. An unknown name leaves the frame with the previous card's color.
        switch (rarity)
        {
            case "white":
                RandomCard.GetComponent<Image>().color = Color.white;
                break;
            case "lime":
                RandomCard.GetComponent<Image>().color = Color.green;
                break;
            case "cyan":
                RandomCard.GetComponent<Image>().color = Color.cyan;
                break;
            case "purple":
                RandomCard.GetComponent<Image>().color = Color.magenta;
                break;
            case "red":
                RandomCard.GetComponent<Image>().color = Color.red;
                break;
            case "orange":
                RandomCard.GetComponent<Image>().color = Color.yellow;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returns a rich-text quality label for a rarity name, coloured with that same name; any other
    /// input yields an empty string.
    /// </summary>
    string ChRarity(string rarity)
    {
        string text = string.Empty;
        switch (rarity)
        {
            case "white":
                text = "<color=white>普通</color>";
                break;
            case "lime":
                text = "<color=lime>优秀</color>";
                break;
            case "cyan":
                text = "<color=cyan>精英</color>";
                break;
            case "purple":
                text = "<color=purple>稀有</color>";
                break;
            case "red":
                text = "<color=red>史诗</color>";
                break;
            case "orange":
                text = "<color=orange>传说</color>";
                break;
            default:
                break;
        }
        return text;
    }

    /// <summary>
    /// Generates one random piece of equipment for a pack, saves it to saveData.Equip and fills the
    /// reveal card. Packs 0–2 draw non-weapons and packs 3–5 draw weapons, both within ten levels
    /// of the character. The pack tier sets the rarity odds, and the rarity sets how many extra
    /// stats appear and how large all stats roll. The fields _inherent, seed, _addition and their
    /// value arrays carry stat kinds and values between steps, and the score is summed through
    /// AddScore.
    /// </summary>
    public void CreateEquipment(int a)
    {
        // These fields persist from the previous card; resetting them keeps a white roll at zero
        // extra stats and stops the score from accumulating.
        _addlength = 0;
        _score = 0;
        List<int> total = new List<int>();
        for (int i = 0; i < gameData.Equip.Count; i++)
        {
            if (a < 3)
            {
                if (gameData.Equip[i].Kind != "武器" && gameData.Equip[i].Level - 10 <= saveData.Character.Level && saveData.Character.Level <= gameData.Equip[i].Level + 10)
                {
                    total.Add(i);
                }
            }
            else
            {
                if (gameData.Equip[i].Kind == "武器" && gameData.Equip[i].Level - 10 <= saveData.Character.Level && saveData.Character.Level <= gameData.Equip[i].Level + 10)
                {
                    total.Add(i);
                }
                // For weapons, every stat kind 0–4 can appear as an extra, with stat 2 as the only
                // built-in one. The kind switch below has no weapon case, so these values are
                // kept. They are reassigned on each pass of the loop, always to the same values.
                _inherent = new int[] { 2};
                seed = new int[] { 0, 1, 2, 3, 4};
            }
        }
        int i1 = total[UnityEngine.Random.Range(0, total.Count)];
        string s = string.Empty;
        int level = gameData.Equip[i1].Level;
        float tmp = UnityEngine.Random.Range(0f, 1f);
        // Packs 0 and 3 give 30% Rarity[0], 40% Rarity[1] and 30% Rarity[2]. Packs 1 and 4 give
        // 10/15/20/25/15/15 across Rarity[0]–[5]. Packs 2 and 5 give 30/35/35 across
        // Rarity[3]–[5].
        switch (a)
        {
            case 0:
            case 3:
                if (tmp < 0.3f)
                {
                    s = Rarity[0];
                }
                else if (tmp >= 0.3f && tmp < 0.7f)
                {
                    s = Rarity[1];
                    _addlength = UnityEngine.Random.Range(0, 2);
                }
                else if (tmp >= 0.7f)
                {
                    s = Rarity[2];
                    _addlength = UnityEngine.Random.Range(0, UnityEngine.Random.Range(2, 4));
                }
                break;
            case 1:
            case 4:
                if (tmp < 0.1f)
                {
                    s = Rarity[0];
                }
                else if (tmp >= 0.1f && tmp < 0.25f)
                {
                    s = Rarity[1];
                    _addlength = UnityEngine.Random.Range(0, 2);
                }
                else if (tmp >= 0.25f && tmp < 0.45f)
                {
                    s = Rarity[2];
                    _addlength = UnityEngine.Random.Range(0, UnityEngine.Random.Range(2, 4));
                }
                else if (tmp >= 0.45f && tmp < 0.7f)
                {
                    s = Rarity[3];
                    // Extra-stat counts use nested rolls with exclusive upper bounds. Here the
                    // inner roll is 2 or 3, so the outer gives 1, or 1–2. The red roll nests to
                    // 1–3, and the orange roll gives 2 or 3, since Range(2, 2) returns 2.
                    _addlength = UnityEngine.Random.Range(1, UnityEngine.Random.Range(2, 4));
                }
                else if (tmp >= 0.7f && tmp < 0.85f)
                {
                    s = Rarity[4];
                    _addlength = UnityEngine.Random.Range(1, UnityEngine.Random.Range(2, UnityEngine.Random.Range(4, 6)));
                }
                else
                {
                    s = Rarity[5];
                    _addlength = UnityEngine.Random.Range(2, UnityEngine.Random.Range(2, 5));
                }
                break;
            case 2:
            case 5:
                if (tmp < 0.3f)
                {
                    s = Rarity[3];
                    _addlength = UnityEngine.Random.Range(1, UnityEngine.Random.Range(2, 4));
                }
                else if (tmp >= 0.3f && tmp < 0.65f)
                {
                    s = Rarity[4];
                    _addlength = UnityEngine.Random.Range(1, UnityEngine.Random.Range(2, UnityEngine.Random.Range(4, 6)));
                }
                else
                {
                    s = Rarity[5];
                    _addlength = UnityEngine.Random.Range(2, UnityEngine.Random.Range(2, 5));
                }
                break;
        }
        // Armour slots fix both the built-in stats and the pool that extras are drawn from; a kind
        // not listed keeps whatever arrays were set before.
        switch (gameData.Equip[i1].Kind)
        {
            case "头":
                _inherent = new int[] { 0, 3 };
                seed = new int[] { 0, 3 };
                break;
            case "身":
                _inherent = new int[] { 0, 1, 3 };
                seed = new int[] { 0, 1, 3 };
                break;
            case "手":
                _inherent = new int[] { 2, 3 };
                seed = new int[] { 2, 3 };
                break;
            case "腿":
                _inherent = new int[] { 1, 3 };
                seed = new int[] { 1, 3 };
                break;
            case "脚":
                _inherent = new int[] { 3, 4 };
                seed = new int[] { 3, 4 };
                break;
        }
        _addition = new int[_addlength];
        _addnum = new double[_addlength];
        _inherentnum = new double[_inherent.Length];
        float tmp1 = 0;
        float tmp2 = 0;
        float tmp3 = 0;
        // Rarity sets three bounds: tmp1 is the top of the main multiplier, tmp2 raises its floor
        // from 0.8, and tmp3 shifts the per-level base of extra stats upward. For purple, tmp1 is
        // 3, tmp2 is 0.9 and tmp3 is 1.8.
        switch (s)
        {
            case "white":
                tmp3 = 0;
                tmp2 = 0;
                tmp1 = 1.8f;
                break;
            case "lime":
                tmp3 = 0.5f;
                tmp2 = 0.25f;
                tmp1 = 2.1f;
                break;
            case "cyan":
                tmp3 = 1.1f;
                tmp2 = 0.5f;
                tmp1 = 2.4f;
                break;
            case "purple":
                tmp3 = 1.8f;
                tmp2 = 0.9f;
                tmp1 = 3f;
                break;
            case "red":
                tmp3 = 2.6f;
                tmp2 = 1.5f;
                tmp1 = 4.1f;
                break;
            case "orange":
                tmp3 = 3.5f;
                tmp2 = 2.2f;
                tmp1 = 5f;
                break;
            default:
                break;
        }
        // Built-in values read Innum by position, so the data entry's Innum must hold at least as
        // many values as _inherent, in the same order. Stats 0–3 scale Innum by a multiplier
        // between clamp(tmp2 + 0.8, 0.8, 2.5) and clamp(tmp1 − 1, 1.2, 5), then by 0.8–1.2; for
        // purple that multiplier runs from 1.7 to 2.0, and for white from 0.8 to 1.2. Stat 4
        // instead adds a roll of tmp2 + 0.8 to tmp1 before the final factor.
        for (int i = 0; i < _inherent.Length; i++)
        {
            switch (_inherent[i])
            {
                case 0:
                    _inherentnum[i] = gameData.Equip[i1].Innum[i] * (UnityEngine.Random.Range(Mathf.Clamp(tmp2 + 0.8f, 0.8f, 2.5f), Mathf.Clamp(tmp1 - 1f, 1.2f, 5f))) * UnityEngine.Random.Range(0.8f, 1.2f);
                    break;
                case 1:
                    _inherentnum[i] = gameData.Equip[i1].Innum[i] * (UnityEngine.Random.Range(Mathf.Clamp(tmp2 + 0.8f, 0.8f, 2.5f), Mathf.Clamp(tmp1 - 1f, 1.2f, 5f))) * UnityEngine.Random.Range(0.8f, 1.2f);
                    break;
                case 2:
                    _inherentnum[i] = gameData.Equip[i1].Innum[i] * (UnityEngine.Random.Range(Mathf.Clamp(tmp2 + 0.8f, 0.8f, 2.5f), Mathf.Clamp(tmp1 - 1f, 1.2f, 5f))) * UnityEngine.Random.Range(0.8f, 1.2f);
                    break;
                case 3:
                    _inherentnum[i] = gameData.Equip[i1].Innum[i] * (UnityEngine.Random.Range(Mathf.Clamp(tmp2 + 0.8f, 0.8f, 2.5f), Mathf.Clamp(tmp1 - 1f, 1.2f, 5f))) * UnityEngine.Random.Range(0.8f, 1.2f);
                    break;
                case 4:
                    _inherentnum[i] = (gameData.Equip[i1].Innum[i] + UnityEngine.Random.Range(tmp2 + 0.8f , tmp1)) * UnityEngine.Random.Range(0.8f, 1.2f);
                    break;
                default:
                    break;
            }
        }
        // Extra stats are drawn from seed with repeats allowed, so one stat can appear twice. The
        // value is (level + 1) × Range(5 + tmp3, 7 + tmp3) × Range(0.8 + tmp2, tmp1) × 0.8–1.2,
        // halved for stats 2 and 3 and divided by three for stat 4. Example: at level 9 and
        // purple, the midpoints 7.8 and 2.35 give about 10 × 7.8 × 2.35 ≈ 183 for stat 0.
        for (int i = 0; i < _addlength; i++)
        { 
            _addition[i] = seed[UnityEngine.Random.Range(0, seed.Length)];
            if (_addition[i] == 0 || _addition[i] == 1)
            {
                _addnum[i] = Mathf.Clamp((level + 1) * UnityEngine.Random.Range(5f + tmp3, 7f + tmp3) * ((UnityEngine.Random.Range(0.8f + tmp2, tmp1) * UnityEngine.Random.Range(0.8f, 1.2f))), 1, 99999);
            }
            else if (_addition[i] == 2 || _addition[i] == 3)
            {
                _addnum[i] = Mathf.Clamp((level + 1) * UnityEngine.Random.Range(5f + tmp3, 7f + tmp3) * ((UnityEngine.Random.Range(0.8f + tmp2, tmp1) * UnityEngine.Random.Range(0.8f, 1.2f)) / 2), 1, 99999);
            }
            else if (_addition[i] == 4)
            {
                // Stat 4 is capped at 3000 rather than 99999; every extra is at least 1.
                _addnum[i] = Mathf.Clamp((level + 1) * UnityEngine.Random.Range(5f + tmp3, 7f + tmp3) * ((UnityEngine.Random.Range(0.8f + tmp2, tmp1) * UnityEngine.Random.Range(0.8f, 1.2f)) / 3), 1, 3000);
            }
        }
        // Builds the description text and the score from the same stat arrays; x1–x4 carry the
        // kinds and values into the saved Equip.
        string Intext = "\n固有：";
        List<int> x1 = new List<int>();
        List<double> x2 = new List<double>();
        List<int> x3 = new List<int>();
        List<double> x4 = new List<double>();
        for (int i = 0; i < _inherent.Length; i++)
        {
            x1.Add(_inherent[i]);
            x2.Add(_inherentnum[i]);
            Intext = Intext + "\n" + Line(_inherent[i], _inherentnum[i]);
            _score = _score + AddScore(_inherent[i], _inherentnum[i]);
        }
        Intext = Intext + "\n附加：";
        for (int i = 0; i < _addition.Length; i++)
        {
            x3.Add(_addition[i]);
            x4.Add(_addnum[i]);
            Intext = Intext + "\n" + Line(_addition[i], _addnum[i]);
            _score = _score + AddScore(_addition[i], _addnum[i]);
        }
        // The second number is (int)(score × 1.5 × (tmp1 − 1)). For example, a purple item with
        // score 100 gives 100 × 1.5 × 2 = 300, and a white one gives 100 × 1.5 × 0.8 = 120.
        saveData.Equip.Add(new Equip(gameData.Equip[i1].Name, gameData.Equip[i1].Kind, s, Intext, level, (int)((_score * 1.5) * (tmp1 - 1)), x1, x2, x3, x4, gameData.Equip[i1].Limit, _score));
        // The rarity name doubles as the rich-text colour of the item name, and the score is shown
        // with two decimals.
        cardname.text = "<size=65><color=" + s + ">" + gameData.Equip[i1].Name + "</color></size>" + "\n\n<size=60>" + ChRarity(s) + "</size>" + "\n\n等级：" + level + "级" + "\n\n种类：" + gameData.Equip[i1].Kind + "\n\n评分：" + string.Format("{0:f2}", _score);
        // The card image is loaded from Resources under "Equip" followed by the item name.
        cardimage.sprite = (Sprite)Resources.Load("Equip" + gameData.Equip[i1].Name, typeof(Sprite));
        CardColor(s);
    }
}
