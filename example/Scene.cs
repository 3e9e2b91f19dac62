// Unity's part, which Unity's editor and engine do in the game: lays out the play folder, builds the scene
// that the scripts of src/ expect (objects, tags, prefabs, the fields the inspector sets) and calls Start
// on each script as Unity does. The start (Program.cs) and tests/ use it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class Scene
{
    public GameObject GameController, InfoText, PackDisplay, SinglesDisplay, EnemyDisplay, StarDisplay, MainDeckDisplay, ExtraDeckDisplay;
    public Text BalanceText, EnemyText;
    public ComandControler CC;
    public DeckControler DC;
    /// <summary>
    /// This set holds the behaviours whose Start has already been called, so Frame calls Start once
    /// per instance however often Frame runs.
    /// </summary>
    readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

    // Lays out play (a copy of Assets/Resources and of EDOPro's stand-in), makes play/YGOAdventure the working
    // folder and puts stubs/ first on PATH; returns the EDOPro folder.
    public static string LayOut(string repo, string play)
    {
        // File.Copy without overwrite throws when the target exists, so any earlier play folder is
        // removed first.
        if (Directory.Exists(play))
            Directory.Delete(play, true);
        Copy(Path.Combine(repo, "Assets/Resources"), Path.Combine(play, "YGOAdventure/Assets/Resources"));
        Copy(Path.Combine(repo, "stubs/ProjectIgnis"), Path.Combine(play, "ProjectIgnis"));
        Directory.SetCurrentDirectory(Path.Combine(play, "YGOAdventure"));
        string stubs = Path.Combine(repo, "stubs");
        string path = Environment.GetEnvironmentVariable("PATH");
        // The prefix check keeps repeated LayOut calls in one process, as in the tests, from
        // stacking stubs on PATH again. ':' is the Unix separator.
        if (!path.StartsWith(stubs + ":"))
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + path);
        return Path.Combine(play, "ProjectIgnis/");
    }

    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        // The relative part of each path is what follows the from prefix, so from must not end in
        // a slash. For example, ".../Resources/Packs/a.ydk" becomes to + "/Packs/a.ydk".
        foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
            Directory.CreateDirectory(to + dir.Substring(from.Length));
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            File.Copy(file, to + file.Substring(from.Length));
    }

    // Builds the scene anew, its EDOPath fields pointing at edoPath, and starts it.
    public Scene(string repo, string edoPath)
    {
        // Objects are found including inactive ones, so no object of an earlier Scene built in the
        // same process survives into this one.
        foreach (GameObject old in UnityEngine.Object.FindObjectsOfType<GameObject>(true))
            UnityEngine.Object.Destroy(old);
        GameObject prefabs = Make("Prefabs", null);
        // Its children are templates. Because this parent is inactive, they are never active in
        // the hierarchy, and Frame, which looks only at active objects, never starts their
        // scripts.
        prefabs.SetActive(false);

        // The child names built here make up the paths that Program and the tests pass to Part,
        // such as "Panel/Text", "Panel/Button/Text", "Frame/Image" and "EnemyName", so the two
        // must change together.
        GameObject infoLine = Make("InfoLine", prefabs);
        Add<Text>("Text", Make("Panel", infoLine));
        GameObject packSlot = Make("PackSlot", prefabs);
        packSlot.AddComponent<PackInfo>();
        Add<Image>("Image", packSlot).gameObject.AddComponent<PackButtonAction>();
        GameObject packPanel = Make("Panel", packSlot);
        Add<Text>("packName", packPanel);
        // This is the button text a pack slot shows until its price is set. The tests read 300 on
        // the first pack.
        Add<Text>("Text", Make("Button", packPanel)).text = "100";
        GameObject single = CardSlot("SingleSlot", prefabs);
        single.AddComponent<SingleInfo>();
        GameObject enemySlot = Make("EnemySlot", prefabs);
        enemySlot.AddComponent<EnemyInfo>();
        Add<Image>("Image", Make("Frame", enemySlot));
        Add<Text>("EnemyName", enemySlot);

        // The tag given here is the one the scripts find these objects by. Objects made without
        // one stay "Untagged".
        GameController = Make("GameController", null, "GameController");
        InfoText = Make("InfoText", null);
        BalanceText = Add<Text>("Balance", null);
        EnemyText = Add<Text>("EnemyText", null);
        PackDisplay = Make("PackDisplay", null, "PackDisplay");
        SinglesDisplay = Make("SinglesDisplay", null, "SinglesDisplay");
        EnemyDisplay = Make("EnemyDisplay", null, "EnemyDisplay");
        StarDisplay = Make("StarDisplay", null, "StarDisplay");
        MainDeckDisplay = Make("MainDeckDisplay", null, "MainDeckDisplay");
        ExtraDeckDisplay = Make("ExtraDeckDisplay", null, "ExtraDeckDisplay");

        CC = GameController.AddComponent<ComandControler>();
        Enemycontroler EC = GameController.AddComponent<Enemycontroler>();
        PacksControler PC = GameController.AddComponent<PacksControler>();
        DC = GameController.AddComponent<DeckControler>();
        SinglesControler SC = GameController.AddComponent<SinglesControler>();
        GameController.AddComponent<DatabaseFilter>();

        // These are the fields the inspector would set. Both txtPrefav fields get the same
        // info-line template.
        CC.GameController = GameController;
        CC.InfoText = InfoText;
        CC.txtPrefav1 = infoLine;
        CC.txtPrefav2 = infoLine;
        CC.BalanceText = BalanceText;
        CC.EDOPath = edoPath;
        // The bot path points into repo's stubs, not into the play copy.
        CC.windBotPath = Path.Combine(repo, "stubs/WindBot/");
        EC.DCont = DC;
        EC.CCont = CC;
        EC.EnemySlotPrefab = enemySlot;
        EC.EnemyDisplayArea = EnemyDisplay;
        EC.StarPrefab = Make("Star", prefabs);
        EC.TXT = EnemyText;
        PC.GameController = GameController;
        PC.PackDisplayArea = PackDisplay;
        PC.PackSlotPrefab = packSlot;
        DC.EDOPath = edoPath;
        DC.GameControler = GameController;
        DC.CardSlotPrefab = CardSlot("DeckCardSlot", prefabs);
        SC.EDOPath = edoPath;
        SC.CardPrefab = single;
        SC.GameController = GameController;
        SC.SinglesDisplayArea = SinglesDisplay;
        // Frame runs here so the game has loaded, with balance, enemies and decks in place, by the
        // time the constructor returns.
        Frame();
    }

    static GameObject Make(string name, GameObject parent, string tag = "Untagged")
    {
        GameObject made = new GameObject(name) { tag = tag };
        if (parent != null)
            made.transform.SetParent(parent.transform, false);
        return made;
    }

    static T Add<T>(string name, GameObject parent) where T : Component, new()
    {
        // A null parent makes the new object a root.
        return Make(name, parent).AddComponent<T>();
    }

    static GameObject CardSlot(string name, GameObject parent)
    {
        // Single slots and deck slots share this layout: an "Image" child and a "Panel/cardName"
        // text.
        GameObject slot = Make(name, parent);
        Add<Image>("Image", slot);
        Add<Text>("cardName", Make("Panel", slot));
        return slot;
    }

    // Calls Start once on each script of an active object, again for those that its Start brought in.
    public void Frame()
    {
        List<MonoBehaviour> fresh;
        // A Start may instantiate slots or activate areas, so the search repeats until a pass
        // finds no unstarted active behaviour. Scripts on objects that are still inactive wait for
        // a later Frame.
        while ((fresh = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>(false).Where(b => !started.Contains(b)).ToList()).Count > 0)
        {
            foreach (MonoBehaviour behaviour in fresh)
            {
                // The behaviour is marked before Start is called, so a Start that throws is not
                // retried on the next pass.
                started.Add(behaviour);
                try
                {
                    // The lookup finds public and non-public Start alike, and the null-conditional
                    // skips scripts that have none.
                    behaviour.GetType().GetMethod("Start", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
                }
                catch (TargetInvocationException e)
                {
                    // The wrapper is peeled off and the script's own exception is logged, and the
                    // other behaviours still get their Start.
                    Debug.Log(e.InnerException);
                }
            }
        }
    }

    // The active children of an area, as the screen shows them.
    public static List<GameObject> Shown(GameObject area)
    {
        // Only direct children are returned, in transform order, which is the order Program
        // numbers them.
        return area.transform.Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeInHierarchy).ToList();
    }

    // The component T of the child at path ("Panel/Text") of a slot.
    public static T Part<T>(GameObject slot, string path)
    {
        Transform found = slot.transform;
        foreach (string child in path.Split('/'))
            found = found.Find(child);
        return found.GetComponent<T>();
    }

    public List<string> Info()
    {
        // Each line is read through the "Panel/Text" path of the info-line template.
        return Shown(InfoText).Select(line => Part<Text>(line, "Panel/Text").text).ToList();
    }
}
