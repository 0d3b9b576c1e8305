// Stand-in for the Unity player's scenes: the scene files are not written, so the two scenes are
// built here in code, and each script's null public fields are filled as the scene would fill them.
using System;
using System.Reflection;
using Fungus;
using UnityEngine;

public static class Scenes
{
    // Fields holding panels that the game opens itself start hidden, as in the scene.
    static readonly string[] hidden = { "HerbCard", "ProgressBar", "ShowCard", "Box", "RandomCard", "RandomCardBack", "Total", "BattleTarget", "BattleEnd" };
    // A panel that only a scene button opens, with no script to open it, starts shown.
    static readonly string[] shown = { "PanelQianDao" };

    public static void Register()
    {
        PlayerLoop.RegisterScene("StartGame", () => AddScript(new GameObject("StartManager"), typeof(StartManager)));
        PlayerLoop.RegisterScene("MainGame", () =>
        {
            GameManager manager = (GameManager)AddScript(new GameObject("GameManager"), typeof(GameManager));
            AddScript(manager.ProgressBar, typeof(TextAnim));
            manager.ProgressBar.GetComponent<TextAnim>().speed = 0.2f;
            GameObject shine = manager.PanelTreasure.transform.GetChild(3).gameObject;
            shine.AddComponent(typeof(CanvasGroup));
            AddScript(shine, typeof(Shinning));
            // The debug panel's input field is typed into before the script first reads it.
            manager.PanelTest.transform.GetChild(2).GetComponent<UnityEngine.UI.InputField>();
            // The treasure chest's button, scene content: it hides the chest and shows the rewards.
            Transform treasure = manager.PanelTreasure.transform;
            treasure.GetChild(2).GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                treasure.GetChild(1).gameObject.SetActive(true);
                treasure.GetChild(2).gameObject.SetActive(false);
                treasure.GetChild(3).gameObject.SetActive(false);
            });
            // The market's buy (9) and sell (10) dialogs start closed; UseAction opens them.
            manager.PanelMarket.transform.GetChild(9).gameObject.SetActive(false);
            manager.PanelMarket.transform.GetChild(10).gameObject.SetActive(false);
            // The idle panel's help box (6) starts closed; GuajiHelp toggles it.
            manager.PanelGuaji.transform.GetChild(6).gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Adds a script with its fields filled before its Awake runs: the object is off while the
    /// fields are set, as a scene's objects are loaded before they wake.
    /// </summary>
    public static Component AddScript(GameObject target, Type type)
    {
        bool active = target.activeSelf;
        target.SetActive(false);
        Component script = target.AddComponent(type);
        Fill(script);
        if (script is OnImage press)
        {
            // The response time its inspector sets; left at 0 a press would end on the next frame.
            press.Ping = 0.5f;
        }
        target.SetActive(active);
        return script;
    }

    static void Fill(Component script)
    {
        foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (field.GetValue(script) != null)
            {
                continue;
            }
            Type type = field.FieldType;
            if (type == typeof(string))
            {
                field.SetValue(script, string.Empty);
            }
            else if (type == typeof(GameObject))
            {
                field.SetValue(script, NewRoot(field.Name));
            }
            else if (typeof(Component).IsAssignableFrom(type))
            {
                field.SetValue(script, NewComponent(field.Name, type));
            }
            else if (type == typeof(GameObject[]))
            {
                GameObject[] objects = new GameObject[6];
                for (int i = 0; i < objects.Length; i++)
                {
                    objects[i] = NewRoot(field.Name + i);
                }
                field.SetValue(script, objects);
            }
            else if (type == typeof(Sprite[]))
            {
                Sprite[] sprites = new Sprite[6];
                for (int i = 0; i < sprites.Length; i++)
                {
                    sprites[i] = (Sprite)Resources.Load(field.Name + i, typeof(Sprite));
                }
                field.SetValue(script, sprites);
            }
        }
    }

    static GameObject NewRoot(string name)
    {
        GameObject root = new GameObject(name);
        root.SetActive(Array.IndexOf(shown, name) >= 0 || !name.StartsWith("Panel") && Array.IndexOf(hidden, name) < 0);
        return root;
    }

    static Component NewComponent(string name, Type type)
    {
        Component component = new GameObject(name).AddComponent(type);
        if (component is Flowchart flowchart)
        {
            // The game's flowchart holds a number and a name, in that order.
            flowchart.Variables.Add(new Variable(0));
            flowchart.Variables.Add(new Variable(string.Empty));
        }
        return component;
    }
}
