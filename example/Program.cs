// The start: lays out play/, builds the scene and turns typed commands, one a line, into the clicks that
// the UI would send, printing what the screen shows after each. An optional argument names the EDOPro folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Lays out a fresh play folder, builds the scene and then reads standard input until it ends, one
// command per line split on spaces. Run carries out each command and returns a message only when
// it refuses. A refusal is printed and the scene is left as it was. Otherwise Frame starts any
// scripts the command brought into view, and Show prints the screen. An exception is logged and
// then treated like an accepted command, so the screen is still framed and shown after it.
string repo = Directory.GetCurrentDirectory();
// LayOut has to come before the Scene because it changes the working folder and PATH. Its return
// value is the default EDOPro folder, inside play.
string edoPath = Scene.LayOut(repo, Path.Combine(repo, "play"));
if (args.Length > 0)
    edoPath = Path.GetFullPath(args[0], repo).TrimEnd('/') + "/";
Scene scene = new Scene(repo, edoPath);
Show();
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Blank lines are skipped without being echoed.
    if (words.Length == 0)
        continue;
    Console.WriteLine("> " + line);
    string refused;
    try
    {
        refused = Run(words);
    }
    catch (Exception e)
    {
        refused = null;
        Debug.Log(e);
    }
    if (refused != null)
    {
        Console.WriteLine(refused);
        continue;
    }
    scene.Frame();
    Show();
}

// One click; says why when there is nothing to click.
string Run(string[] words)
{
    // All three picks read words[1] as a 1-based index into the children that area shows. The case
    // guards below use them, and a null pick sends a command on to its refusal.
    GameObject pack = Pick(scene.PackDisplay, words), single = Pick(scene.SinglesDisplay, words), enemy = Pick(scene.EnemyDisplay, words);
    switch (words[0])
    {
        case "packs":
            scene.CC.TogglePacks();
            return null;
        case "singles":
            scene.CC.ToggleSingles();
            return null;
        case "edit":
            scene.CC.EditDeck();
            return null;
        case "deck":
            // The text before "#extra" holds the main ids, and the text after it, up to "!side",
            // holds the extra ids. A deck with no "#extra" makes sections[1] throw, and the loop
            // logs the exception.
            string[] sections = scene.DC.readDeck().Split("#extra");
            scene.DC.DisplayDeck(Ids(sections[0]), Ids(sections[1].Split("!side")[0]));
            return null;
        case "contents" when pack != null:
            Scene.Part<PackButtonAction>(pack, "Image").OnPointerClick(new PointerEventData { button = PointerEventData.InputButton.Right });
            return null;
        case "buy" when pack != null:
            pack.GetComponent<PackInfo>().givePack();
            return null;
        case "single" when single != null:
            single.GetComponent<SingleInfo>().giveCard();
            return null;
        case "duel" when enemy != null && words.Length == 3 && (words[2] == "won" || words[2] == "lost"):
            // The variable holds the bot's result, so a duel the player won sets it to "Lose". The
            // tests show "Lose" raising the balance and adding a star.
            Environment.SetEnvironmentVariable("WINDBOT_RESULT", words[2] == "won" ? "Lose" : "Win");
            enemy.GetComponent<EnemyInfo>().StarDuel();
            return null;
        // Each of these cases is reached only when its guard above failed, either because nothing
        // was picked or, for duel, because the third word is wrong.
        case "contents":
        case "buy":
        case "single":
        case "duel":
            return "No such " + (words[0] == "single" ? "single" : words[0] == "duel" ? "enemy (duel N won|lost)" : "pack") + " on the screen";
    }
    return "Unknown command: " + string.Join(" ", words);
}

GameObject Pick(GameObject area, string[] words)
{
    List<GameObject> shown = Scene.Shown(area);
    int n;
    // With three packs shown, "buy 2" returns shown[1]. "buy 0", "buy 4", "buy x" and a bare "buy"
    // all return null.
    return words.Length > 1 && int.TryParse(words[1], out n) && n >= 1 && n <= shown.Count ? shown[n - 1] : null;
}

// The card ids of a section of a deck file.
List<string> Ids(string section)
{
    // Trim also strips the '\r' of CRLF files. Header lines such as "#main" and "#created…" are
    // dropped.
    return section.Split('\n').Select(l => l.Trim()).Where(l => l != "" && !l.StartsWith("#")).ToList();
}

string Name(GameObject slot, string path)
{
    return Scene.Part<Text>(slot, path).text.Trim();
}

string Picture(GameObject slot, string path)
{
    Sprite sprite = Scene.Part<Image>(slot, path).sprite;
    // Only the texture size is printed, which is enough to tell whether a picture loaded.
    return sprite == null ? "(no picture)" : "(picture " + sprite.texture.width + "x" + sprite.texture.height + ")";
}

void List(string title, GameObject area, Func<GameObject, string> describe)
{
    List<GameObject> shown = Scene.Shown(area);
    // Shown checks activeInHierarchy, so a hidden area shows no children, and then not even its
    // title is printed.
    if (shown.Count == 0)
        return;
    Console.WriteLine(title + ":");
    // Numbering starts at 1 so it matches the index Pick expects.
    int n = 1;
    foreach (GameObject slot in shown)
        Console.WriteLine("  " + n++ + ". " + describe(slot));
}

void Show()
{
    Console.WriteLine("Balance: " + scene.BalanceText.text);
    foreach (string info in scene.Info())
        Console.WriteLine("  | " + info);
    Console.WriteLine("Stars: " + Scene.Shown(scene.StarDisplay).Count);
    if (scene.EnemyText.text != "")
        Console.WriteLine(scene.EnemyText.text);
    List("Enemies", scene.EnemyDisplay, e => Name(e, "EnemyName") + " " + Picture(e, "Frame/Image"));
    List("Packs", scene.PackDisplay, p => Name(p, "Panel/packName") + " for " + Name(p, "Panel/Button/Text") + " " + Picture(p, "Image"));
    // The price of a single comes from the SingleInfo field, while a pack's price is read from its
    // button text.
    List("Singles", scene.SinglesDisplay, s => Name(s, "Panel/cardName") + " for " + s.GetComponent<SingleInfo>().price + " " + Picture(s, "Image"));
    List("Deck", scene.MainDeckDisplay, c => Name(c, "Panel/cardName") + " " + Picture(c, "Image"));
    List("Extra deck", scene.ExtraDeckDisplay, c => Name(c, "Panel/cardName") + " " + Picture(c, "Image"));
    Console.WriteLine();
}
