/*
 * Coordinates the adventure-mode loop between this Unity scene and an external game installed at
 * EDOPath. Start checks that this folder exists, fetches the sibling controllers from
 * GameController, loads enemies and packs, picks a random starting deck, copies scripts, pictures
 * and expansions into the game folder and edits its config. Purchases and duel wins change the
 * in-memory balance and rewrite the player's deck file. That file is kept in two copies, under
 * deckPath and under EDOPath/deck, and the TransferDecks methods keep them in step. Duels start
 * the game on a background thread and run the bot synchronously through cmd, and the bot's output
 * decides whether the reward is paid.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine.EventSystems;
public class ComandControler : MonoBehaviour
{
    public GameObject GameController;

    public GameObject InfoText;
    public GameObject txtPrefav1;
    public GameObject txtPrefav2;
    public Text BalanceText;
    /// <summary>
    /// Must end with a path separator, since other code appends "deck/" to it directly.
    /// </summary>
    public string EDOPath = "C:\\ProjectIgnis\\"; //aPath to edopro, a default value is here, but you should restart this application after installing the game to this path.
      private string EDOURL = "https://mega.nz/file/9SoRnIKA#4dhuMY83KIFqhuEZCUbqoUSzUoBukkQuEmhyW2i1_p8";//Download link for EDOPro
     string deckPath = "../YGOAdventure/Assets/Resources/";
     string startingDecks = "StartingDecks/";
     string ScriptsPath = "../YGOAdventure/Assets/Resources/Scripts/";
     string PicsPath = "../YGOAdventure/Assets/Resources/Pics/";
     string ExpansionsPath = "../YGOAdventure/Assets/Resources/Expansions/";
   
    //EDOPro paths
     string EDOScriptsPath = "script/adventure"; //The "adventure" sub-directory is required to distingish card scripts that are to be loaded from outside applications
     string EDOExpansionsPath = "expansions";
     string EDOPicsPath = "pics";
    //Default paths
    public string windBotPath = "../YGOAdventure/Assets/Resources/WindBot/";
    private string deckName = "ADVDECK.ydk"; //the name of the deck file, which should be in its own right the deck that a palyer is using, which is referenced both inside this aplication and inside EDOPro. Its is changed to be usable by EDOPro and Windbot, but the original in is edited by this very application.
    private string configPath = "config/";
    private string configName = "system.conf";



    /// <summary>
    /// At most one of these two flags is true, because each toggle clears the other before flipping
    /// its own.
    /// </summary>
    private bool showingPacks;
    private bool showingSingles;
    Enemycontroler EC;
    PacksControler PC;
    DeckControler DC;
    SinglesControler SC;
    DatabaseFilter DB;
    
    int MaxDropCount = 5; //define max number of cards a player will lose after losing a duel

    /// <summary>
    /// Nothing in this class saves it, so it starts again at 500 each time the component loads.
    /// </summary>
    private int balance = 500;
    // Start is called before the first frame update
    void Start()
    {


        // The controller fields are assigned only in this branch, so the toggle, purchase and duel
        // methods need it to have run.
        if(Directory.Exists(EDOPath)) {
            EC = GameController.GetComponent<Enemycontroler>();
            PC = GameController.GetComponent<PacksControler>();
            DC = GameController.GetComponent<DeckControler>();
            SC = GameController.GetComponent<SinglesControler>();
            DB = GameController.GetComponent<DatabaseFilter>();
            EC.LoadEnemies();
            PC.LoadPacks();
            // Overwrites ADVDECK.ydk with a random starting deck on every launch, then mirrors it
            // into the game's deck folder.
            getStartingDeck();
            PrepareScripts();
            PreparePics();
            PrepareExpansions();
            PrepareConfig();
            updateBalance();

        }else {
            writeInfoText("Looks like EDOPro is no correctly insatall on your PC. You can do so at: \n" + EDOURL);
        }
    }
   
    /// <summary>
    /// Showing packs hides the enemy list and hiding them shows it again. Singles are always hidden
    /// and their flag cleared, so the two shop views never show at once.
    /// </summary>
    public void TogglePacks() 
    {
        clearInfoText();
        showingSingles = false;
        showingPacks = !showingPacks;
        PC.TogglePacks(showingPacks);
        EC.ToggleEnemies(!showingPacks);
        SC.ToggleSingles(false);
        if (showingPacks)
        {
            writeInfoText("You can right click a Pack to check its content");
        }
        else 
        {
            writeInfoText("Remember to use ADVDECK to play your games");
        }
    }

    /// <summary>
    /// Works the same way as TogglePacks, but the reminder appears only when singles close; opening
    /// them leaves the info area empty.
    /// </summary>
    public void ToggleSingles()
    {
        clearInfoText();
        showingPacks = false;
        showingSingles = !showingSingles;
        PC.TogglePacks(false);
        EC.ToggleEnemies(!showingSingles);
        SC.ToggleSingles(showingSingles);
        if (!showingSingles)
        {
            
            writeInfoText("Remember to use ADVDECK to play your games");
        }
    }
    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so the old rows still exist when
    /// writeInfoText adds new ones right after this.
    /// </summary>
    public void clearInfoText()
    {
        
        foreach (Transform child in InfoText.transform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Builds one row per non-empty line, alternating txtPrefav1 and txtPrefav2. For example,
    /// "A\n\nB" gives two rows: A with prefab 1 and B with prefab 2, because skipped empty parts
    /// don't flip the alternation.
    /// </summary>
    public void writeInfoText(string info)
    {
        bool useFirstPrefab = true;
        
        string [] infoParts = info.Split('\n');

        clearInfoText();
        foreach (string infoPart in infoParts)
        {
            if (infoPart != "")
            {
                GameObject prefab;
                if (useFirstPrefab)
                {
                    prefab = txtPrefav1;
                }
                else 
                {
                    prefab = txtPrefav2;
                }
                GameObject newInfoText = Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity);



                // Identify nested child by path
                GetChildWithName(GetChildWithName(newInfoText, "Panel"), "Text").GetComponent<Text>().text = infoPart;
                newInfoText.transform.SetParent(InfoText.transform);
                newInfoText.transform.localScale = new Vector3(InfoText.transform.localScale.x, 1, 1);
                useFirstPrefab = !useFirstPrefab;
            }
        }

        
    }
    /// <summary>
    /// Uses Transform.Find, so name may be a slash path, and returns null rather than throwing when
    /// nothing matches.
    /// </summary>
    GameObject GetChildWithName(GameObject obj, string name)
    {
        Transform trans = obj.transform.Find(name);
        if (trans != null)
            return trans.gameObject;
        else
            return null;
    }
    /// <summary>
    /// A price equal to the balance is accepted and leaves 0. cardId must be a decimal integer
    /// string because int.Parse is used for the name lookup; ids missing from the name map are
    /// shown tab-indented as raw ids.
    /// </summary>
    public void giveSingle(string cardId, int CardPrice)
    {
        if (balance >= CardPrice)
        {
            DC.AddCard(cardId);
            TransferDecksAdvToEdo();
            balance -= CardPrice;
            updateBalance();
            Dictionary<int, string> names = DB.GetDBNames();
            string text = "";
            if (names.ContainsKey(int.Parse(cardId)))
            {
                text += names[int.Parse(cardId)] + "\n";
            }
            else
            {
                text += "\t" + cardId + "\n";
            }
            writeInfoText(text);

        }
        else 
        {
            writeInfoText("You can't afford  this");
        }
    }
    /// <summary>
    /// Each drawn card gets its own line, with unknown ids shown tab-indented as raw ids. Every id
    /// must parse as an int. The balance is taken after the list is shown, whereas giveSingle takes
    /// it first.
    /// </summary>
    public void givePack(string PackName, int PackPrice)
    {
        if (balance >= PackPrice)
        {
            List<string> cards = PC.getCardsFromPack(PackName);
            DC.AddCards(cards);
            TransferDecksAdvToEdo();
            Dictionary<int, string> names = DB.GetDBNames();
            string text = "";
            foreach (string card in cards)
            {
                if (names.ContainsKey(int.Parse(card)))
                {
                    text += names[int.Parse(card)] + "\n";
                }
                else
                {
                    text += "\t" + card + "\n";
                }
            }
            writeInfoText(text);
            balance -= PackPrice;
            updateBalance();


        }
        else
        {
            writeInfoText("You can't afford  this");
        }
        }

    /// <summary>
    /// Picks one .ydk file uniformly at random from StartingDecks and copies its text over the
    /// local deck. If the folder has no decks, rnd.Next(0) returns 0 and indexing the empty array
    /// throws; the catch logs this and the old deck stays.
    /// </summary>
    void getStartingDeck(){
        string dir = Path.Combine(deckPath,startingDecks);
        if (Directory.Exists(dir)) {
            try {
                System.Random rnd = new System.Random();
                string[] ListOfDecks = System.IO.Directory.GetFiles(dir, "*.ydk");
                string decsource = ListOfDecks[rnd.Next(ListOfDecks.Length)];
                string decdest = Path.Combine(deckPath,deckName);
                string text = System.IO.File.ReadAllText(decsource);
                System.IO.File.WriteAllText(decdest, text);
                TransferDecksAdvToEdo();
            }catch (Exception e) {
                UnityEngine.Debug.Log(e);
            }
        }
    
    }

    /// <summary>
    /// Copies a folder tree recursively, overwriting files that already exist and leaving extra
    /// destination files alone. A missing source throws DirectoryNotFoundException; no Prepare
    /// caller catches it, so Start stops at that step.
    /// </summary>
    static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
     {
         // Get the subdirectories for the specified directory.
         DirectoryInfo dir = new DirectoryInfo(sourceDirName);
 
         if (!dir.Exists)
         {
             throw new DirectoryNotFoundException(
                 "Source directory does not exist or could not be found: "
                 + sourceDirName);
         }
 
         DirectoryInfo[] dirs = dir.GetDirectories();
 
         // If the destination directory doesn't exist, create it.
         Directory.CreateDirectory(destDirName);
 
         // Get the files in the directory and copy them to the new location.
         FileInfo[] files = dir.GetFiles();
         foreach (FileInfo file in files)
         {   
             // Unity writes a .meta file beside every asset, so these are skipped and only the
             // asset files themselves reach the game folder.
             if (file.Extension != ".meta" ) {
                string temppath = Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, true);
             }
         }
 
         // If copying subdirectories, copy them and their contents to new location.
         if (copySubDirs)
         {
             foreach (DirectoryInfo subdir in dirs)
             {
                 string temppath = Path.Combine(destDirName, subdir.Name);
                DirectoryCopy(subdir.FullName, temppath, copySubDirs);
             }
         }
     }
    void PreparePics(){
        DirectoryCopy(PicsPath,  Path.Combine(EDOPath, EDOPicsPath), true);
    }
    void PrepareExpansions(){
        
        DirectoryCopy(ExpansionsPath,  Path.Combine(EDOPath, EDOExpansionsPath), true);
    }
    void PrepareScripts(){
        DirectoryCopy(ScriptsPath,  Path.Combine(EDOPath, EDOScriptsPath), true);
    }
    /// <summary>
    /// Switches noCheckDeck from 0 to 1 by plain text replacement. The spacing must match
    /// "noCheckDeck = 0" exactly, otherwise the file is written back unchanged.
    /// </summary>
    void PrepareConfig(){
        string configFile = Path.Combine( Path.Combine(EDOPath, configPath), configName);
        string canDropDecks = File.ReadAllText(configFile);
        canDropDecks = canDropDecks.Replace("noCheckDeck = 0", "noCheckDeck = 1");

        System.IO.File.WriteAllText(configFile, canDropDecks);
    }


    /// <summary>
    /// Creates a Thread to execute EDOPro.exe
    /// </summary>
    public void StartDuel(string Name, string Deck, string Dialog, string Price)
    {
        // On 0 the game's deck replaces the local one, the game starts on its own thread, and this
        // thread waits for the bot's output. On 1 or 2 nothing starts. In every case the local
        // deck is then copied over the game's, so a rejected edit is reverted and an accepted one
        // is written back as is.
        int changeMode = CompareDecks(MaxDropCount);
        if (changeMode == 0)
        {
            TransferDecksEdoToAdv();
            AsyncCMD(EDOPath + "\\EDOPro.exe -d ADVDECK -c ");
            launchBot(Name, Deck, Dialog, Price);
        }
        else if (changeMode == 1)
        {   
            writeInfoText("Your deck was reverted: \n\t you can't add extra cards form Edo");
        }
        else if (changeMode == 2)
        {
            
            writeInfoText("Your deck was reverted: \n\t you can't remove more than "+ MaxDropCount + " cards form Edo");
        }
        TransferDecksAdvToEdo();
        UnityEngine.Debug.Log("F");


    }

    /// <summary>
    /// Fills empty fields with defaults, strips cmd metacharacters and runs the bot from
    /// windBotPath, waiting for all of its stdout. "result: Lose" means the bot lost. Price is then
    /// added, so it must parse as an int, and LoadEnemies also raises the enemy level by one.
    /// </summary>
    public void launchBot(string Name, string Deck, string Dialog, string Price)
    {

        if (Name == "")
        {
            Name = "UnknownEnemy";
        }
        if (Deck == "")
        {
            Deck = "OldSchool";
        }
        // Only Dialog uses IsNullOrEmpty, so a null Dialog also becomes "default". A null Name or
        // Deck is concatenated as empty text.
        if (string.IsNullOrEmpty(Dialog))
        {
            Dialog = "default";
        }
        else
        {
            UnityEngine.Debug.Log("-" + Dialog + "-");
        }
        Name = SanitizeArgument(Name);
        Deck = SanitizeArgument(Deck);
        Dialog = SanitizeArgument(Dialog);
        string botOutput = ExecuteCommandSync("cd " + windBotPath + "&& WindBot.exe deck=" + Deck + " Name="+ Name+" Dialog=" + Dialog);
        UnityEngine.Debug.Log("WindBot.exe deck=" + Deck + " Name=" + Name + " Dialog=" + Dialog);
        if (botOutput.Contains("result: Lose"))
        {
            UnityEngine.Debug.Log("Player Wins");
            balance += int.Parse(Price);
            updateBalance();
            EC.LoadEnemies();
        }
        else {
            UnityEngine.Debug.Log("Player Lose");

        }
    }

    /// <summary>
    /// Removes the characters &amp; | &lt; &gt; ^ " % that cmd treats as operators, escapes, quotes
    /// or variable markers; for example, "A&amp;B" becomes "AB". Null is returned unchanged.
    /// </summary>
    private static string SanitizeArgument(string value)
    {
        if (value == null)
            return value;
        return Regex.Replace(value, "[&|<>^\"%]", "");
    }

    private void updateBalance()
    {
        BalanceText.text = balance.ToString();
    }

    /// <summary>
    /// Will return:
    ///     0 if EDOPro final deck is the same, leass, or, has the right ammoung of different cards, in comparison with Adventure mode deck.\n .
    ///     1 if EDOPro final deck has more cards than Deck\n.
    ///     2 if EDOPro final deck has less cards than Deck minus defaut max drop count
    ///     
    /// This means that only up to 5 cards are allowd to be removed from you final to you main deck to ne updated.
    /// </summary>

    public int CompareDecks(int MaxDrops)
    {
        // Only counts are compared, not card ids. With a local deck of 40 and MaxDrops 5, a game
        // deck of 41 returns 1, 34 returns 2, and 35 to 40 return 0, even if cards were swapped.
        List<string> EDOPro = readDeck(Path.Combine(EDOPath + "deck/", deckName));
        List<string> Deck = readDeck(Path.Combine(deckPath, deckName));

        if (EDOPro.Count > Deck.Count)
        {
            return 1;
        }
        else if (EDOPro.Count < Deck.Count - MaxDrops)
        {
            return 2;
        }
        else {
            return 0;
        }
    }
    /// <summary>
    /// Keeps every non-empty line that has neither "#" nor "!side", so the headers drop out while
    /// main, extra and side cards are all counted. Lines keep any trailing \r. A failed read
    /// returns an empty list, which CompareDecks counts as 0.
    /// </summary>
    public List<string> readDeck(string path)
    {

        try
        {
            List<string> deck = new List<string>(System.IO.File.ReadAllText(path).Split('\n'));
            List<string> deckClean = new List<string>();
            foreach (var card in deck)
            {
                if (!card.Contains("#") & !card.Contains("!side") & !string.IsNullOrEmpty(card))
                {
                    deckClean.Add(card);

                }
            }
            return deckClean;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log(e);
            return new List<string>();
        }
    }

    /// <summary>
    /// ExecuteCommandSync reads stdout to the end, so this call waits on the calling thread until
    /// the game closes its output.
    /// </summary>
    public void EditDeck()
    {
        ExecuteCommandSync(EDOPath + "\\EDOPro.exe -d " + deckName);
    }
    /// <summary>
    /// The local file is the master copy: it is pushed to the game after every purchase, after the
    /// starting deck is chosen, and after each duel attempt. Errors are only logged.
    /// </summary>
    public void TransferDecksAdvToEdo()
    {
        try
        {

            string decsource = Path.Combine(deckPath, deckName);
            string decdest = Path.Combine(EDOPath + "deck/", deckName);
            string text = System.IO.File.ReadAllText(decsource);
            System.IO.File.WriteAllText(decdest, text);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log(e);
            return;
        }
        }
    /// <summary>
    /// In the shown code this is called only from StartDuel, after CompareDecks accepts the game's
    /// version.
    /// </summary>
    public void TransferDecksEdoToAdv()
    {
        try
        {

            string decsource = Path.Combine(EDOPath + "deck/", deckName);
            string decdest = Path.Combine(deckPath, deckName);
            string text = System.IO.File.ReadAllText(decsource);
            System.IO.File.WriteAllText(decdest, text);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log(e);
            return;
        }
    }


    /// <summary>
    /// Runs the command on a new thread so the scene keeps running; the output it returns is
    /// discarded.
    /// </summary>
    public void AsyncCMD(string comand)
    {
        new Thread(() => ExecuteCommandSync(comand)).Start();
    }

    /// <summary>
    /// Runs the text through cmd /c with no window and returns everything the process writes to
    /// stdout; stderr isn't captured. On failure it logs and returns a fixed string without
    /// "result: Lose", which launchBot treats as no win.
    /// </summary>
    public string ExecuteCommandSync(string command)
    {
        try
        {

            System.Diagnostics.ProcessStartInfo procStartInfo =
                new System.Diagnostics.ProcessStartInfo("cmd", "/c " + command);

            procStartInfo.RedirectStandardOutput = true;
            procStartInfo.UseShellExecute = false;
            procStartInfo.CreateNoWindow = true;

            Process proc = new Process();

            proc.StartInfo = procStartInfo;
            proc.Start();

            // Blocks until the child closes stdout, normally when it exits.
            string result = proc.StandardOutput.ReadToEnd();

            return result;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log(e);
            return "Fuck";
        }
    }
}
