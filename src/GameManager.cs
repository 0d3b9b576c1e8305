/*
 * Runs the game's top-level flow from one scene object. It loads the static game tables from a
 * JSON file, then either restores an encrypted save or opens the new-character screen. Saves are
 * the JSON of saveData, AES-encrypted, Base64-encoded and written to files named "GameSave" + name
 * + ".json" in the persistent data folder; the same folder is scanned to list them. Loading a save
 * spans a scene reload: LoadConfim stores the chosen name and a flag in PlayerPrefs, and the next
 * Awake reads them back. The current map's name lives only in a UI label that MapConfim writes and
 * SaveGame and BackScene read.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so after each scene reload it points to that scene's new instance.
    /// </summary>
    public static GameManager Instance;
    string path;
    private void Awake()
    {
        Instance = this;
        path = Application.streamingAssetsPath;
        // Runs as a coroutine because the file request finishes over several frames.
        StartCoroutine(InitializeData(path));
    }
    //初始化数据
    IEnumerator InitializeData(string path)
    {
        // The loading panel stays up until the JSON is read and parsed. LoadGame and StartGame run
        // only after that, because both need gameData (MapConfim, for example, walks
        // gameData.Map).
        PanelLoad.SetActive(true);
        WWW www = new WWW(path + "/GameData.json");//读取文件
        while (!www.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        gameData = JsonMapper.ToObject<GameData>(www.text);
        PanelLoad.SetActive(false);
        MessageShow("欢迎来到虾米传奇！当前版本：<color=cyan>0.1</color>");
        // The flag is 1 only after LoadConfim has set it and reloaded the scene. On a first launch
        // GetInt returns its default of 0, so StartGame runs.
        if (PlayerPrefs.GetInt("isload") == 1)
        {
            LoadGame();
        }
        else
        {
            StartGame();
        }
        yield return null;
    }
    //读档存档系统
    string savekey = "REPLACE_WITH_32_CHAR_SECRET_KEY!";
    public string MapName;
    /// <summary>
    /// Passed to CreateItem after a level-up.
    /// </summary>
    public string presentpanel;
    public GameObject PanelSave;
    public InputField SaveInput;
    int gongjuren;
    int sellindex;
    /// <summary>
    /// Rejects an empty name. Any other name goes into the file name verbatim, so reusing a name
    /// overwrites that save.
    /// </summary>
    public void SaveNormal()
    {
        if (SaveInput.text != string.Empty)
        {
            SaveGame(SaveInput.text);
        }
        else
        {
            InfoShow("请输入存档名！");
        }
    }
    public void SaveQuick()
    {
        // Always uses the same fixed name, so each quick save replaces the last one through the
        // overwrite path in SaveGame.
        SaveGame("快速存档");
    }
    void SaveGame(string saveName)//保存游戏数据
    {
        // Only chooses between the overwrite message and the plain save message; the file is
        // written either way.
        bool isover = false;
        // The list holds bare file names, so the comparison rebuilds the same form. For example,
        // saveName "abc" matches "GameSaveabc.json".
        List<string> files = GetFileName(Application.persistentDataPath, ".json");//获取json类型的文本的文件名
        for (int i = 0; i < files.Count; i++)
        {
            if (files[i] == ("GameSave" + saveName + ".json"))
            {
                InfoShow("已覆盖存档！");
                File.Delete(Application.persistentDataPath + ("/GameSave" + saveName + ".json"));
                isover = true;
            }
                
        }
        if (!isover)
            InfoShow("已存档！");
        FileInfo file = new FileInfo(Application.persistentDataPath + ("/GameSave" + saveName + ".json"));//存放文件路径
        // CreateText opens the file for UTF-8 writing, creating it or truncating it.
        StreamWriter write = file.CreateText();
        // The map name comes from the on-screen label, so it reflects the last MapConfim call.
        // LoadGame feeds it back into MapConfim.
        saveData.Mapname= GameObject.Find("Canvas/HomeScreen/PanelBasic/MapName/Text").GetComponent<Text>().text;        
        string encryption = ConductEncryption(JsonMapper.ToJson(saveData), savekey);//生成Json形式数据
        // WriteLine adds a line break after the Base64 text. Convert.FromBase64String skips white
        // space, so ConductDecrypt still accepts the file.
        write.WriteLine(encryption);
        write.Close();//写完后关闭文件
        // Rebuilds the save list so the new or replaced save shows at once.
        SaveShow();
    }
    /// <summary>
    /// 对明文加密
    /// </summary>
    /// <param name="_input">输入的明文</param>
    /// <param name="_keyValue">钥匙</param>
    /// <returns>返回的密文</returns>
    string ConductEncryption(string _input, string _keyValue)
    {
        // The UTF-8 bytes of savekey are the AES key for both directions. RijndaelManaged accepts
        // only 16-, 24- or 32-byte keys, so the key's byte length must be one of those. Changing
        // the key makes every existing save unreadable.
        byte[] keyValue = Encoding.UTF8.GetBytes(_keyValue);//设置key
        RijndaelManaged oRM = new RijndaelManaged();
        oRM.Key = keyValue;
        // ECB uses no IV, which is why ConductDecrypt can reverse the data with the key alone.
        oRM.Mode = CipherMode.ECB;
        //填充模式
        oRM.Padding = PaddingMode.PKCS7;
        //加密器
        ICryptoTransform iCT = oRM.CreateEncryptor();
        byte[] bytes = Encoding.UTF8.GetBytes(_input);
        // PKCS7 pads to the next multiple of the 16-byte block and adds a full block when the
        // length is already a multiple. So 20 bytes of JSON become 32 bytes of ciphertext, and 32
        // bytes become 48.
        byte[] outputValue = iCT.TransformFinalBlock(bytes, 0, bytes.Length);//密文字节序列
        //将字节序列转为字符串
        return System.Convert.ToBase64String(outputValue, 0, outputValue.Length);
    }

    /// <summary>
    /// 对密文解密
    /// </summary>
    /// <param name="_valueDense">密文</param>
    /// <param name="_keyValue">钥匙</param>
    /// <returns>返回明文</returns>
    string ConductDecrypt(string _valueDense, string _keyValue)
    {
        // Must match ConductEncryption's key bytes, mode and padding. A different key or an edited
        // file makes TransformFinalBlock throw or yield different bytes. Non-Base64 text makes
        // FromBase64String throw a FormatException.
        byte[] keyValue = Encoding.UTF8.GetBytes(_keyValue);
        RijndaelManaged oRM = new RijndaelManaged();
        oRM.Key = keyValue;
        oRM.Mode = CipherMode.ECB;
        oRM.Padding = PaddingMode.PKCS7;

        //解密器
        ICryptoTransform iCT = oRM.CreateDecryptor();
        //将密文字符串转为字节序列
        byte[] inputValue = System.Convert.FromBase64String(_valueDense);
        //解密后的明文字节序列
        byte[] outputValue = iCT.TransformFinalBlock(inputValue, 0, inputValue.Length);
        //转为字符串并返回明文
        return Encoding.UTF8.GetString(outputValue);
    }

    /// <summary>
    /// 获取指定文件夹下的指定后缀名的文件名
    /// </summary>
    /// <param name="dir">文件夹名称</param>
    /// <param name="ext">后缀名，eg：.unity</param>
    /// <returns></returns>
    List<string> GetFileName(string dir, string ext)
    {
        List<string> names = new List<string>();
        DirectoryInfo directory = new DirectoryInfo(dir);
        // Lists only the folder's top level, not subfolders.
        FileInfo[] files = directory.GetFiles();
        foreach (FileInfo file in files)
        {
            // The extension check ignores case, so ".JSON" also matches. "GameSave" must appear
            // with exactly this case, anywhere in the name.
            if (file.Extension.ToUpper() == ext.ToUpper()&&file.Name.Contains("GameSave"))
                names.Add(file.Name);
        }
        // Returns bare names such as "GameSave快速存档.json", not full paths. SaveGame and SaveShow
        // rebuild the path from persistentDataPath.
        return names;
    }
    public void SaveShow()
    {
        // Destroy takes effect only at the end of the frame. childCount therefore stays fixed
        // during this loop, and every old card is reached by index.
        for(int i = 0; i < PanelSave.transform.GetChild(1).GetChild(0).childCount; i++)
        {
            Destroy(PanelSave.transform.GetChild(1).GetChild(0).GetChild(i).gameObject);
        }
        List<string> files = GetFileName(Application.persistentDataPath, ".json");//获取json类型的文本的文件名
        for (int i = 0; i < files.Count; i++)
        {
            // Creates one "GuajiCard" instance per save file, inside the container that was just
            // cleared.
            GameObject g = (GameObject)Resources.Load("GuajiCard", typeof(GameObject));
            GameObject t = Instantiate<GameObject>(g, PanelSave.transform.GetChild(1).GetChild(0));
            // Strips the prefix and extension, so "GameSaveabc.json" becomes "abc". LoadShow later
            // reads this name back as loadname.
            t.name = files[i].Replace("GameSave", string.Empty).Replace(".json", string.Empty);
            t.transform.GetChild(0).GetComponent<Text>().text = "存档：" + files[i].Replace("GameSave", string.Empty).Replace(".json", string.Empty);
            // t is declared inside the loop, so each listener captures its own card.
            t.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => { LoadShow(t); });
        }
        PanelSave.SetActive(true);
    }
    /// <summary>
    /// Called from InitializeData only after gameData is filled, because MapConfim below needs
    /// gameData.Map.
    /// </summary>
    void LoadGame()//读取游戏数据
    {
        // The file name comes from PlayerPrefs, because the scene was reloaded after the player
        // chose it in LoadConfim.
        // The flag is cleared first, so a save that fails to read is not tried again on the next
        // launch; the reader is closed however the load ends.
        PlayerPrefs.SetInt("isload", 0);
        using StreamReader read = new StreamReader(Application.persistentDataPath + ("/GameSave") + PlayerPrefs.GetString("loadname") + ".json");
        string decrypt = ConductDecrypt(read.ReadToEnd(), savekey);//读为解密状态
        saveData = JsonMapper.ToObject<SaveData>(decrypt);//读取的数据
        // Raises an Update value of 0 to 1. Since Update is part of saveData, the next SaveGame
        // writes the new value back.
        if (saveData.Update ==0)
        {
            saveData.Update = 1;
        }
        print(saveData.Character.Name);
        // Rebuilds the place list and the label from the saved map name, which also restores what
        // the next SaveGame will record.
        MapConfim(saveData.Mapname);
        read.Close();
        InfoShow("已读取存档！");
    }
    string loadname;
    /// <summary>
    /// Shows PanelSave's fourth child and remembers the clicked card's name. LoadConfim and
    /// LoadDelete both act on this remembered name.
    /// </summary>
    void LoadShow(GameObject g)
    {
        PanelSave.transform.GetChild(3).gameObject.SetActive(true);
        loadname = g.name;
    }
    public void LoadConfim()
    {
        PlayerPrefs.SetString("loadname", loadname);
        PlayerPrefs.SetInt("isload", 1);
        // Reloading the scene discards the current state. The new instance's InitializeData sees
        // "isload" = 1 and calls LoadGame with "loadname".
        SceneManager.LoadScene("MainGame");
    }
    public void LoadDelete()
    {
        // Deletes the save chosen in LoadShow. If no card has been chosen, loadname is null and
        // the path ends in "/GameSave.json".
        File.Delete(Application.persistentDataPath + ("/GameSave") + loadname + ".json");
        SaveShow();
    }

    void StartGame()//开始游戏
    {
        PanelStart.SetActive(true);
        StartStats();
        // Sets profile 0 and a default name first, so StartConfim has values even if the player
        // changes nothing.
        StartProfile(0);
        PanelStart.transform.GetChild(4).GetComponent<InputField>().text = "小虾米";
        // Copies the default name, because StartConfim reads startname rather than the input
        // field.
        StartName();
    }
    /// <summary>
    /// Holds the 13 rolled values in the order of the list below. StartConfim copies them by index
    /// into saveData.Character.
    /// </summary>
    int[] startstats = new int[13];
    public void StartStats()
    {
        //{"武力","体力","攻击","防御","速度",
        //"拳术","刀术","枪术","暗器","内功","医术技能","毒术","悟性"}
        startstats[0] = Random.Range(80, 121);//生命
        // Random.Range on ints excludes its upper bound. This gives 80–120 here and for
        // startstats[0], 20–40 for attack and defence, and 5–15 for speed.
        startstats[1] = Random.Range(80, 121);//内力
        startstats[2] = Random.Range(20, 41);//攻击
        startstats[3] = Random.Range(20, 41);//防御
        startstats[4] = Random.Range(5, 16);//速度
        // Indices 5 to 11 are the seven skill stats, each rolled from 10 to 30.
        for (int i = 5; i< 12;i++)
        {
            startstats[i] = Random.Range(10, 31);
        }
        // Rolls 5 to 99, because the upper bound is excluded.
        startstats[12] = Random.Range(5, 100);//悟性
        for (int i = 0; i < startstats.Length; i++)
        {
            // Writes each value into the second child of the i-th row, so the panel needs at least
            // 13 rows. Calling StartStats again rerolls all 13 and rewrites the fields.
            PanelStart.transform.GetChild(5).GetChild(1).GetChild(i).GetChild(1).GetComponent<InputField>().text = string.Empty + startstats[i];
        }
    }
    public void StartName()
    {
        startname = PanelStart.transform.GetChild(4).GetComponent<InputField>().text;
    }
    void TestStart()
    {
        // Adds fixed large boosts to the current character's attack, speed, MP, money and
        // experience, plus two skills. One gift code runs it.
        saveData.Character.Attack += 100;
        saveData.Character.Speed += 50;
        AddMoney(99999999);
        saveData.Character.Mplimit += 9999;
        saveData.Character.Mp += 9999;
        AddExp(99999999);
        AddSkill("北冥神功");
        AddSkill("大慈大悲千叶手");
    }
    public void StartProfile(int index)
    {
        // The sprite resource name doubles as the stored profile; index 2 gives "Character2",
        // saved later as Character.Profile.
        startprofile = "Character" + index;
        PanelStart.transform.GetChild(3).GetComponent<Image>().sprite = (Sprite)Resources.Load("Character" + index, typeof(Sprite));
    }
    string startname;
    string startprofile;
    public void StartConfim()
    {
        // Only a non-empty name proceeds. Because it reads startname, it sees the input field's
        // text as of the last StartName call.
        if (startname != string.Empty)
        {
            // Takes the mission, NPC and character data from gameData first. The bonus skills and
            // rolled stats below are applied on top.
            saveData.Mission=gameData.Mission;
            saveData.Npc = gameData.Npc;
            saveData.Character = gameData.Character;
            saveData.Depotnum = 150;
            // Four exact names each grant one extra starting skill through AddSkill, called before
            // the rolled stats are assigned.
            saveData.Character.Name = startname;
            //天赋技能
            if (startname == "令狐冲")
            {
                AddSkill("独孤九剑");
            }
            if (startname == "萧峰")
            {
                AddSkill("降龙十八掌");
            }
            if (startname == "梅超风")
            {
                AddSkill("九阴白骨爪");
            }
            if (startname == "盗圣")
            {
                AddSkill("徒手摘星");
            }
            //{"武力","体力","攻击","防御","速度","拳术","刀术","枪术","暗器","内功","医术","毒术","悟性"}
            saveData.Character.Hplimit = startstats[0];
            // Current HP and MP start full, equal to their rolled limits.
            saveData.Character.Hp = startstats[0];
            saveData.Character.Mplimit = startstats[1];
            saveData.Character.Mp = startstats[1];
            saveData.Character.Attack = startstats[2];
            saveData.Character.Defend = startstats[3];
            saveData.Character.Speed = startstats[4];
            saveData.Character.Quan = startstats[5];
            saveData.Character.Dao = startstats[6];
            saveData.Character.Gun = startstats[7];
            saveData.Character.Anqi = startstats[8];
            saveData.Character.Nei = startstats[9];
            saveData.Character.Yi = startstats[10];
            saveData.Character.Du = startstats[11];
            saveData.Character.Smart = startstats[12];
            saveData.Character.Profile = startprofile;
            PanelStart.SetActive(false);
            // Hides the panel, then sends the "游戏开始" message to the Fungus flowchart once the
            // character is set up.
            MainFlowChart.SendFungusMessage("游戏开始");
        }
        else
        {
            InfoShow("请输入姓名！");
        }
    }


    //人物升级
    public void CharacterUpgrade()
    {
        // One call raises at most one level, even when Exp would cover several.
        if (saveData.Character.Exp >= ExpNeed(saveData.Character.Level))
        {
            // Level 59 can still rise to 60. At 60 the cap message is shown and Exp is kept.
            if (saveData.Character.Level < 60)
            {
                // Leftover experience carries over. With 150 Exp and ExpNeed returning 100, the
                // character reaches the next level with 50 Exp.
                saveData.Character.Exp -= ExpNeed(saveData.Character.Level);
                saveData.Character.Level += 1;
                saveData.Character.Point += 3;
                saveData.Character.Hplimit += 50;
                saveData.Character.Mplimit += 50;
                saveData.Character.Attack += 5;
                saveData.Character.Defend += 5;
                // Checked after the increment, so speed rises on reaching levels 5, 10, 15 and so
                // on: 12 times by level 60.
                if (saveData.Character.Level % 5 == 0)
                {
                    saveData.Character.Speed += 1;
                }
                InfoShow("等级提升，获得3个技能点，属性提升！");
                CreateItem(presentpanel);
            }
            else
            {
                InfoShow("最高升到60级！");
            }
        }
        else
        {
            InfoShow("经验不足！");
        }
    }

    //礼包系统
    public void LiBaoConfim()
    {
        if (Libaoinput.text != string.Empty)
        {
            bool used = false;
            // Compares the code exactly, case included, with every used code. The used codes are
            // stored in saveData, so redemption counts per save.
            for (int i = 0; i < saveData.Libaos.Count; i++)
            {
                if (saveData.Libaos[i] == Libaoinput.text)
                {
                    used = true;
                }
            }
            if (used)
                InfoShow("礼包码已使用！");
            else
            {
                bool success = false;
                // Only these fixed strings are valid; any other text leaves success false.
                switch (Libaoinput.text)
                {
                    case "ouhuangjiushiwo":
                        AddItem("寻宝券", 1);
                        AddItem("瘪瘪的包裹", 5);
                        AddItem("鼓鼓的包裹", 3);
                        AddItem("刮刮乐", 5);
                        AddItem("彩票", 10);
                        success = true;
                        break;
                    case "xinshou4096":
                        // Clears the reward container before adding the five equipment rewards.
                        // The new rewards are created after the clearing loop, so they are not
                        // among the children it destroys.
                        Tmp = PanelReward.transform.GetChild(1).GetChild(2).gameObject;
                        PanelReward.SetActive(true);
                        for (int i = 0; i < Tmp.transform.childCount; i++)
                            Destroy(Tmp.transform.GetChild(i).gameObject);
                        CreateReward("装备", "麻布头巾", "red", 0);
                        CreateReward("装备", "麻布衣", "red", 0);
                        CreateReward("装备", "麻布手套", "red", 0);
                        CreateReward("装备", "麻布裤子", "red", 0);
                        CreateReward("装备", "麻布鞋", "red", 0);
                        success = true;
                        break;
                    case "fadacai998":
                        AddMoney(10000);
                        success = true;
                        break;
                    case "hellocheater752":
                        TestStart();
                        success = true;
                        break;
                    case "xunbaodaren298":
                        AddItem("寻宝券", 3);
                        success = true;
                        break;
                }
                // Records only a matched code as used, so unknown text stays invalid on every try.
                if (success)
                {
                    saveData.Libaos.Add(Libaoinput.text);
                }
                else
                    InfoShow("无效的礼包码！");
            }
        }
        else
            InfoShow("请输入礼包码！");
    }
    public GameObject PanelLiBao;
    public InputField Libaoinput;
    void LiBaoOpen()
    {
        PanelLiBao.SetActive(true);
        // Clears the previous entry each time the panel opens.
        Libaoinput.text = string.Empty;
    }

    /// <summary>
    /// Replaced in InitializeData by the object parsed from GameData.json.
    /// </summary>
    public GameData gameData=new GameData();
    /// <summary>
    /// SaveGame serializes this object, LoadGame replaces it with the decrypted save, and
    /// StartConfim fills it for a new game.
    /// </summary>
    public SaveData saveData=new SaveData();
    //玩家数据
    #region Test
    public GameObject PanelTest;
    /// <summary>
    /// Picks a developer command by string. "item", "book" and "skill" take the name typed into
    /// PanelTest's third child.
    /// </summary>
    public void Test(string command)
    {
        switch (command)
        {
            case "money":
                saveData.Character.Money += 999999;
                break;
            case "item":
                AddItem(PanelTest.transform.GetChild(2).GetComponent<InputField>().text, 1);
                break;
            case "book":
                AddBook(PanelTest.transform.GetChild(2).GetComponent<InputField>().text);
                break;
            case "skill":
                AddSkill(PanelTest.transform.GetChild(2).GetComponent<InputField>().text);
                break;
        }
    }
    public void TestMission(string mission)
    {
        // int.Parse throws a FormatException unless the field holds a whole number.
        MissionUpdate(mission, int.Parse(PanelTest.transform.GetChild(2).GetComponent<InputField>().text));
    }
    #endregion
    //地图系统
    public GameObject SceneContent;
    public GameObject PanelNpcDescription;
    public GameObject PanelInterect;
    public void SwitchMap(GameObject place)
    {
        // Only the named school gates restrict entry; every other place is allowed.
        bool cango = true;
        if (place.name == "少林外门" || place.name == "少林内门")
        {
            if (saveData.Character.School != "少林")
                cango = false;
        }
        else if (place.name == "武当内门")
        {
            if (saveData.Character.School != "武当")
                cango = false;
        }
        else if (place.name == "华山内门")
        {
            if (saveData.Character.School != "华山")
                cango = false;
        }
        if (!cango)
            InfoShow("你还未加入此门派，不可进入！");
        else
        {
            // Uses the card's GameObject name, which MapConfim set to the place's name when it
            // built the card.
            MapConfim(place.name);
            // Each successful move, like each BackScene step, calls AddTime(1).
            AddTime(1);
        }
    }
    void MapConfim(string mapName)
    {
        // Removes the old place cards. Because Destroy is deferred, the loop sees a fixed
        // childCount and does not reach the new cards added below.
        for (int i = 0; i < SceneContent.transform.childCount; i++)
        {
            Destroy(SceneContent.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < gameData.Map.Count; i++)
        {
            // Every map with this name adds its entries. An unknown name leaves the list empty but
            // still updates the label.
            if (gameData.Map[i].Name == mapName)
            {
                for (int j = 0; j < gameData.Map[i].Content.Count; j++)
                {
                    GameObject g = (GameObject)Resources.Load("Place", typeof(GameObject));
                    GameObject t = Instantiate<GameObject>(g, SceneContent.transform);
                    t.name = string.Empty + gameData.Map[i].Content[j];
                    t.transform.GetChild(0).GetComponent<Text>().text = gameData.Map[i].Content[j];
                    // WhatMap finds each entry's own Map record, and its Kind picks the buttons.
                    // "地点" gets one enter button, "人物" gets view and interact buttons, and any
                    // other kind gets none.
                    if (gameData.Map[WhatMap(gameData.Map[i].Content[j])].Kind == "地点")
                    {
                        GameObject b = (GameObject)Resources.Load("Btn", typeof(GameObject));
                        GameObject s = Instantiate(b, t.transform.GetChild(1));
                        s.transform.GetChild(0).GetComponent<Text>().text = "进入";
                        // t is local to the loop body, so each button captures its own card, whose
                        // name SwitchMap reads.
                        s.GetComponent<Button>().onClick.AddListener(() => { SwitchMap(t); });
                    }
                    else if (gameData.Map[WhatMap(gameData.Map[i].Content[j])].Kind == "人物")
                    {
                        GameObject b = (GameObject)Resources.Load("Btn", typeof(GameObject));
                        GameObject s = Instantiate(b, t.transform.GetChild(1));
                        s.transform.GetChild(0).GetComponent<Text>().text = "查看";
                        s.GetComponent<Button>().onClick.AddListener(() => { NpcDescription(t); });
                        GameObject l = Instantiate(b, t.transform.GetChild(1));
                        l.transform.GetChild(0).GetComponent<Text>().text = "互动";
                        l.GetComponent<Button>().onClick.AddListener(() => { NpcInterect(t); });
                    }
                }
            }
        }
        // This label is the only record of the current map; SaveGame stores it and BackScene reads
        // it.
        GameObject.Find("Canvas/HomeScreen/PanelBasic/MapName/Text").GetComponent<Text>().text = string.Empty + mapName;
        MessageShow("你来到了" + mapName);
    }
    /// <summary>
    /// The parent is any map whose Content lists the current map. The current map is read once,
    /// before MapConfim rewrites the label, so the parent's own parent does not match as well.
    /// With several parents, MapConfim and AddTime run once per match, and the last match decides
    /// the map.
    /// </summary>
    public void BackScene()
    {
        bool haveback = false;
        // Read once, before any MapConfim call in the loop rewrites the label.
        string now = GameObject.Find("Canvas/HomeScreen/PanelBasic/MapName/Text").GetComponent<Text>().text;
        for (int i = 0; i < gameData.Map.Count; i++)
        {
            for (int j = 0; j < gameData.Map[i].Content.Count; j++)
            {
                if (gameData.Map[i].Content[j] == now)
                {
                    MapConfim(gameData.Map[i].Name);
                    AddTime(1);
                    haveback = true;
                }
            }
        }
        if (!haveback)
        {
            InfoShow("已到达最顶层地图！");
        }
    }
    #region npc
    public GameObject ProgressBar;
    public GameObject ShowCard;
    public Fungus.Flowchart MainFlowChart;
    public Fungus.Character m_player;
    int npcindex;
    #endregion
    //奖励系统
    #region Reward
    public GameObject PanelReward;
    public GameObject PanelMask;
    public Button RewardItem;
    public Button RewardMoney;
    public Button RewardGood;
    public Button RewardFame;
    public Button RewardFeeling;
    public Button RewardExp;
    #endregion
    public GameObject PanelDialogue;
    public GameObject PanelUis;
    string interectname;
    #region 交易
    public GameObject Box;
    int tradeindex;
    public Slider tradeslider;
    public Text tradenum;
    public Text tradeprice;
    List<string> trades = new List<string>();
    #endregion
    #region 比武
    public GameObject PanelArena;
    #endregion
    #region 挂机
    public GameObject PanelGuaji;
    int guajiindex;
    #endregion
    #region 制作
    public GameObject PanelMake;
    public GameObject PanelMedicine;
    public GameObject PanelCook;
    public Dropdown MakeLevel;
    public Dropdown MakeKind;
    public Dropdown MakeLevel1;
    public Dropdown MakeKind1;
    public Dropdown MedicineKind;
    public Dropdown CookKind;
    public Text MakeUse;
    public Text MakeUse1;
    public Text MedicineUse;
    public Text CookUse;
    int makelevel;
    string makekind;
    List<int> menums = new List<int>();
    List<string> menames = new List<string>();
    List<int> conums = new List<int>();
    List<string> conames = new List<string>();
    #endregion
    #region 赌场
    public GameObject PanelCasino;
    int casinopoint;
    int casinokind;
    int casinoturn;
    int casinosuccess;
    bool iscasino;
    #endregion
    #region 采药
    public GameObject HerbCard;
    public GameObject HerbCardBack;
    /// <summary>
    /// Five herb names, indexed by the herb card logic.
    /// </summary>
    string[] herbs = { "三七", "山药", "黄连", "当归", "枸杞" };
    public Sprite[] cardsimage;
    int cardresult;
    float cardtime;
    int cardaward;
    public Text CardTime;
    Transform cardtrans;
    #endregion
    #region 钓鱼
    public GameObject PanelFishing;
    /// <summary>
    /// Eleven fish names, chosen by index through fishkind.
    /// </summary>
    string[] fishs = { "鲅鱼", "扇贝", "海胆", "黄花鱼", "大马哈鱼", "鲳鱼", "章鱼哥", "大龙虾", "金龙鱼", "海参", "鲍鱼" };
    int fishkind;
    float fishrate;
    bool isfishing;
    bool isfinishing;
    float fishtime;
    #endregion
    #region 签到
    public GameObject PanelQianDao;
    int cardkind;
    /// <summary>
    /// Six color names. "red" is the same color name passed to CreateReward for the starter gear.
    /// </summary>
    string[] Rarity = { "white", "lime", "cyan", "purple", "red", "orange" };
    int choose;
    int order;
    public GameObject Total;
    public GameObject RandomCard;
    public GameObject RandomCardBack;
    public Text cardname;
    public Image cardimage;
    #endregion
    #region 战斗系统
    #region 藏宝秘图
    public GameObject PanelTreasure;//藏宝秘图
    int[] seed;
    int _addlength;
    List<BattleUnit> m_units = new List<BattleUnit>();//战斗单位
    List<string> enemys = new List<string>();//敌人
    double _score;
    int[] _inherent;
    double[] _inherentnum;
    int[] _addition;
    double[] _addnum;
    #endregion
    //UI界面物体
    public GameObject BattleTurn;
    public GameObject BattlePlayer;
    public GameObject BattleEnemy;
    public GameObject BattleTarget;
    public GameObject BattleMessage;
    public GameObject BattleEnd;
    GameObject BattleTmp;
    List<GameObject> whatunit = new List<GameObject>();
    List<float> turnx;
    BattleState battlestate;
    /// <summary>
    /// Seven beneficial buff identifiers, paired in count with the seven harmful ones below.
    /// </summary>
    string[] goodbuff = { "cure", "work", "store", "hard", "accurate", "invisible", "speedy" };
    string[] badbuff = { "bleed", "poison", "dizzy", "weak", "fragile", "confuse", "slow" };

    public GameObject PanelEnd;
    public GameObject PanelBuis;
    int unitnow;
    int[] target;
    int targetnum;//目标
    bool isPause;
    int isPlot;//储存普攻、技能、物品
    bool candie;
    public GameObject BattleStart;
    int issuccess;
    int isfail;
    List<string> battlemessage;
    BattleItem[] hpmed;
    /// <summary>
    /// Eleven HP medicine names, held alongside the hpmed battle items.
    /// </summary>
    string[] hpitem = { "小还丹", "金疮药", "三黄宝蜡丸", "天香断续胶", "九转彤云丹", "六味帝皇丸", "九花玉露丸", "十全大补丸", "黑玉断续膏", "生生造化丹", "天王保命丹" };
    BattleItem[] mpmed;
    string[] mpitem = { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
    BattleItem[] spmed;
    string actionnow;
    int skilllevel;
    #endregion
    #region 窗口
    public GameObject PanelDescription;
    public GameObject PanelCompare;
    public GameObject PanelBookDescription;
    public GameObject PanelSkillDescription;
    public GameObject PanelEvery;
    public GameObject PanelStart;
    public GameObject PanelLoad;
    public GameObject PanelSell;
    public GameObject PanelCharacter;
    public GameObject PanelItem;
    public GameObject PanelEquip;
    public GameObject PanelBook;
    public GameObject PanelSkill;
    public GameObject PanelMission;
    public GameObject PanelMarket;
    public GameObject PanelBattle;
    #endregion
    #region 预制件
    public GameObject[] Characters;
    public GameObject[] Items;
    public GameObject[] Equips;
    public GameObject[] Books;
    public GameObject[] Skills;
    public GameObject[] Missions;
    public GameObject MarketGoods;
    public GameObject DepotGoods;
    GameObject Tmp;
    #endregion
    #region 角色
    #region 道具系统
    public Dropdown equipsellrarity;
    public Dropdown equipselllevel;
    #endregion
    #endregion
    #region 消息系统
    public GameObject PanelLetter;
    public GameObject PanelXuanShang;
    #endregion
    #region 退出面板
    public GameObject PanelQuit;
    #endregion
    #region 静态数据
    public Text MoneyText;
    #endregion
}
