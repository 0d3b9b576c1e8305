/*
 * Drives the start scene. A new game or a chosen save loads MainGame and passes the choice through
 * the PlayerPrefs keys isload (0 for new, 1 for load) and loadname. LoadShow rebuilds the save
 * list from GameSave .json files in persistentDataPath, and Update rotates the tip text every five
 * seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;

//开始
public class StartManager : MonoBehaviour
{

    public GameObject PanelSave;
    public Text Tips;
    float times;

    public void StartGame()
    {
        PlayerPrefs.SetInt("isload", 0);
        SceneManager.LoadScene("MainGame");
    }

    public void LoadShow()
    {
        // Destroy takes effect at the end of the frame, so childCount and GetChild(i) stay stable
        // while the old cards are cleared.
        for (int i = 0; i < PanelSave.transform.GetChild(1).GetChild(0).childCount; i++)
        {
            Destroy(PanelSave.transform.GetChild(1).GetChild(0).GetChild(i).gameObject);
        }

        List<string> filename = GetFileName(Application.persistentDataPath, ".json");
        for (int i = 0; i < filename.Count; i++)
        {
            GameObject GuajiCard = (GameObject)Resources.Load("GuajiCard", typeof(GameObject));
            GameObject GuajiCards = Instantiate(GuajiCard, PanelSave.transform.GetChild(1).GetChild(0));
            // The card name is the file name with GameSave and .json removed, so GameSave3.json
            // becomes 3. That string is what LoadConfim stores as loadname.
            GuajiCards.name = filename[i].Replace("GameSave", string.Empty).Replace(".json", string.Empty);
            GuajiCards.transform.GetChild(0).GetComponent<Text>().text = "存档：" + filename[i].Replace("GameSave", string.Empty).Replace(".json", string.Empty);
            // GuajiCards is declared inside the loop, so each lambda captures its own card and
            // each button loads that card.
            GuajiCards.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => { LoadConfim(GuajiCards); });
        }

        PanelSave.SetActive(true);
    }

    void LoadConfim(GameObject card)
    {
        PlayerPrefs.SetString("loadname", card.name);
        PlayerPrefs.SetInt("isload", 1);
        SceneManager.LoadScene("MainGame");
    }

    List<string> GetFileName(string dir, string ext)
    {
        List<string> files = new List<string>();
        DirectoryInfo di = new DirectoryInfo(dir);
        foreach (FileInfo fi in di.GetFiles())
        {
            // The extension test ignores case, while GameSave must appear in the name with exactly
            // this casing.
            if (fi.Extension.ToUpper() == ext.ToUpper() && fi.Name.Contains("GameSave"))
            {
                files.Add(fi.Name);
            }
        }
        return files;
    }

    /// <summary>
    /// 退出游戏
    /// </summary>
    public void QuitGame()
    {
        Application.Quit();
    }

    private void Start()
    {
        times = 0;
    }

    void SwitchTips()
    {
        string[] Tipss = {
            "钓鱼当水面没有动静时可能会得到意想不到的好东西。",
            "通过战斗或寻宝得到挂机卡后可到襄阳城找老鸨挂机。",
            "不同难度的采药可获得的药材不同。",
            "日常任务可重复完成。",
            "襄阳城市场管理员可进行市场交易，是赚钱必去之地。",
            "武功达到一定的使用次数后会升级。",
            "通常来说，买刮刮乐是稳赚不赔的买卖。",
            "稀有度等级：普通、优秀、精英、稀有、史诗、传说",
            "剑法的伤害高但消耗内力也高。",
            "拳掌、刀剑等属性会加强同种类武功的威力。",
            "战斗状态和增益buff最多能叠到40层。",
            "买补给箱获得的装备等级与人物等级有关。"
        };

        Tips.text = "提示：" + Tipss[Random.Range(0, Tipss.Length)];
        // Disabling and then re-enabling the tip object runs its OnDisable and OnEnable again,
        // which restarts anything that reacts to them.
        Tips.gameObject.SetActive(false);
        Tips.gameObject.SetActive(true);
    }

    private void Update()
    {
        // times returns to zero after each switch, so this test stays true and a new tip appears
        // every five seconds; the first one appears five seconds after Start.
        if (times < 5)
        {
            times += Time.deltaTime;
            if (times >= 5)
            {
                SwitchTips();
                times = 0;
            }
        }
    }
}
