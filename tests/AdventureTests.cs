/*
 * Tests each part of the game in its own temporary play folder. The constructor lays out the
 * folder and builds a Scene, and Dispose deletes the folder. The tests call the scripts' methods
 * as clicks would, then check the screen through Scene's helpers and check two deck files on disk:
 * the adventure's ADVDECK and its copy in the EDOPro deck folder. The stubs read WINDBOT_RESULT to
 * decide the outcome of a duel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Each part of the game through the scene that the start builds, in a play folder of the test's own. One
// class, so the tests run one at a time: the working folder and the static CC fields are the process's.
public class AdventureTests : IDisposable
{
    /// <summary>
    /// The repo is found once for all tests by walking up from the test binary's folder to the
    /// first folder that holds Assets/Resources.
    /// </summary>
    static readonly string Repo = FindRepo();
    /// <summary>
    /// A GUID in "N" form gives each test instance a folder name that no other run shares.
    /// </summary>
    readonly string play = Path.Combine(Path.GetTempPath(), "ygo-" + Guid.NewGuid().ToString("N"));
    readonly string edo;
    Scene scene;

    public AdventureTests()
    {
        // LayOut also moves the working folder into this test's copy, so the scripts read and
        // write only there.
        edo = Scene.LayOut(Repo, play);
        scene = new Scene(Repo, edo);
    }

    public void Dispose()
    {
        Directory.Delete(play, true);
    }

    static string FindRepo()
    {
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "Assets/Resources")))
            dir = Path.GetDirectoryName(dir.TrimEnd('/'));
        return dir;
    }

    string AdvDeckPath => Path.Combine(play, "YGOAdventure/Assets/Resources/ADVDECK.ydk");
    string EdoDeckPath => Path.Combine(edo, "deck/ADVDECK.ydk");

    static List<string> MainCards(string deckPath)
    {
        // Only lines before "#extra" that begin with a digit count, which drops headers and blank
        // lines.
        return File.ReadAllText(deckPath).Split("#extra")[0].Split('\n').Where(l => l != "" && char.IsDigit(l[0])).ToList();
    }

    static List<T> All<T>(GameObject area)
    {
        // Unlike Scene.Shown, this includes inactive children, so slots can be checked while their
        // area is hidden.
        return area.transform.Cast<Transform>().Select(t => t.GetComponent<T>()).ToList();
    }

    static string Text(Component slot, string path)
    {
        return Scene.Part<Text>(slot.gameObject, path).text;
    }

    string EdoLog()
    {
        string log = Path.Combine(edo, "EDOPro.log");
        // The log appears only once the EDOPro stub has run, so the file is polled for up to 100 ×
        // 50 ms, about five seconds.
        for (int i = 0; i < 100 && !File.Exists(log); i++)
            Thread.Sleep(50);
        return File.ReadAllText(log);
    }

    EnemyInfo Enemy(string name)
    {
        // Single throws unless exactly one shown enemy has this name.
        return Scene.Shown(scene.EnemyDisplay).Select(e => e.GetComponent<EnemyInfo>()).Single(e => e.Name == name);
    }

    [Fact]
    public void StartWithEdoProLoadsEnemiesPacksSinglesDeckAndFiles()
    {
        Assert.Equal("500", scene.BalanceText.text);
        Assert.Single(Scene.Shown(scene.StarDisplay));
        List<EnemyInfo> enemies = All<EnemyInfo>(scene.EnemyDisplay);
        Assert.Equal(new[] { "Rex", "Weevil" }, enemies.Select(e => Text(e, "EnemyName")).OrderBy(n => n));
        Assert.All(enemies, e => Assert.Equal(8, Scene.Part<Image>(e.gameObject, "Frame/Image").sprite.texture.width));

        List<PackInfo> packs = All<PackInfo>(scene.PackDisplay);
        Assert.Equal("PriceCards", Text(packs[0], "Panel/packName"));
        // These two packs come in no fixed order, so they are sorted before comparing.
        Assert.Equal(new[] { "LegendOfBlueEyes", "MetalRaiders" }, packs.Skip(1).Select(p => Text(p, "Panel/packName")).OrderBy(n => n));
        Assert.Equal(new[] { 300, 100, 100 }, packs.Select(p => p.price));
        Assert.Equal("300", Text(packs[0], "Panel/Button/Text"));
        Assert.Equal(4, packs[0].CardList.Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
        Assert.All(packs, p => Assert.NotNull(Scene.Part<Image>(p.gameObject, "Image").sprite));
        // The pack slots exist, but the area starts hidden, so nothing is shown.
        Assert.Empty(Scene.Shown(scene.PackDisplay));
        Assert.False(scene.SinglesDisplay.activeSelf);
        Assert.Equal(3, All<SingleInfo>(scene.SinglesDisplay).Count);

        string deck = File.ReadAllText(AdvDeckPath);
        Assert.Contains(deck, Directory.GetFiles(Path.Combine(Repo, "Assets/Resources/StartingDecks")).Select(File.ReadAllText));
        Assert.Equal(deck, File.ReadAllText(EdoDeckPath));
        Assert.True(File.Exists(Path.Combine(edo, "script/adventure/c99990001.lua")));
        // The .meta files that sit beside resources are not copied into the script folder.
        Assert.False(File.Exists(Path.Combine(edo, "script/adventure/c99990001.lua.meta")));
        Assert.True(File.Exists(Path.Combine(edo, "pics/99990001.jpg")));
        Assert.True(File.Exists(Path.Combine(edo, "expansions/adventure-strings.conf")));
        string config = File.ReadAllText(Path.Combine(edo, "config/system.conf"));
        Assert.Contains("noCheckDeck = 1", config);
        Assert.DoesNotContain("noCheckDeck = 0", config);
    }

    [Fact]
    public void StartWithoutEdoProGivesTheDownloadLink()
    {
        // An EDOPro folder that doesn't exist gives two info lines, the second a download link,
        // and no enemies are loaded.
        Scene missing = new Scene(Repo, Path.Combine(play, "NoEDOPro/"));
        Assert.StartsWith("Looks like EDOPro is no correctly insatall", missing.Info()[0]);
        Assert.StartsWith("https://mega.nz/file/", missing.Info()[1]);
        Assert.Empty(Scene.Shown(missing.EnemyDisplay));
    }

    [Fact]
    public void TogglesShowPacksOrSinglesInsteadOfEnemies()
    {
        scene.CC.TogglePacks();
        Assert.Equal(3, Scene.Shown(scene.PackDisplay).Count);
        Assert.False(scene.EnemyDisplay.activeSelf);
        Assert.Equal(new[] { "You can right click a Pack to check its content" }, scene.Info());

        scene.CC.ToggleSingles();
        Assert.False(scene.PackDisplay.activeSelf);
        Assert.Equal(3, Scene.Shown(scene.SinglesDisplay).Count);
        Assert.False(scene.EnemyDisplay.activeSelf);
        Assert.Empty(scene.Info());

        // Toggling singles a second time returns to the enemies, along with their reminder line.
        scene.CC.ToggleSingles();
        Assert.False(scene.SinglesDisplay.activeSelf);
        Assert.Equal(2, Scene.Shown(scene.EnemyDisplay).Count);
        Assert.Equal(new[] { "Remember to use ADVDECK to play your games" }, scene.Info());
    }

    [Fact]
    public void RightClickOnAPackListsItsCards()
    {
        scene.CC.TogglePacks();
        // As in Program, a Frame after the toggle starts the scripts of the newly shown slots
        // before they are clicked.
        scene.Frame();
        PackButtonAction button = Scene.Part<PackButtonAction>(All<PackInfo>(scene.PackDisplay).Single(p => p.name == "MetalRaiders").gameObject, "Image");

        button.OnPointerClick(new PointerEventData { button = PointerEventData.InputButton.Left });
        Assert.Equal(new[] { "You can right click a Pack to check its content" }, scene.Info());

        button.OnPointerClick(new PointerEventData { button = PointerEventData.InputButton.Right });
        // 99990001 is not in the names database (see DatabaseFilterMapsIdsToNames), so it is
        // listed by its id.
        Assert.Equal(new[] { "Dark Magician Girl", "Swords of Revealing Light", "Mystical Space Typhoon", "99990001", "Change of Heart", "Dark Hole", "Pot of Greed" }, scene.Info().Select(l => l.Trim()));
    }

    [Fact]
    public void BuyingAPackAddsItsCardsAndPays()
    {
        scene.CC.TogglePacks();
        scene.Frame();
        List<PackInfo> packs = All<PackInfo>(scene.PackDisplay);
        int before = MainCards(AdvDeckPath).Count;

        // 500 − 100 = 400 pays for five cards. Next, 400 − 300 = 100 pays for the first pack's one
        // card. A third purchase at 300 is refused, and the deck and balance stay unchanged.
        packs.Single(p => p.name == "LegendOfBlueEyes").givePack();
        Assert.Equal(before + 5, MainCards(AdvDeckPath).Count);
        Assert.Equal(5, scene.Info().Count);
        Assert.Equal("400", scene.BalanceText.text);

        packs[0].givePack();
        Assert.Equal(before + 6, MainCards(AdvDeckPath).Count);
        Assert.Equal("100", scene.BalanceText.text);

        packs[0].givePack();
        Assert.Equal(new[] { "You can't afford  this" }, scene.Info());
        Assert.Equal(before + 6, MainCards(AdvDeckPath).Count);
        Assert.Equal(File.ReadAllText(AdvDeckPath), File.ReadAllText(EdoDeckPath));
        Assert.Equal("100", scene.BalanceText.text);

        // A pack whose main section is empty yields no cards. The call runs on a task with a
        // ten-second wait, so a hang fails the test instead of blocking it.
        File.WriteAllText(Path.Combine(play, "YGOAdventure/Assets/Resources/Packs/Headers.ydk"), "#created by YGO Adventure\n#main\n!side\n");
        Task<List<string>> pull = Task.Run(() => scene.GameController.GetComponent<PacksControler>().getCardsFromPack("Headers"));
        Assert.True(pull.Wait(10000));
        Assert.Empty(pull.Result);
    }

    [Fact]
    public void BuyingASingleAddsThatCardAndPays()
    {
        scene.CC.ToggleSingles();
        scene.Frame();
        SingleInfo potOfGreed = All<SingleInfo>(scene.SinglesDisplay).Single(s => s.CardID == "55144522");
        int before = MainCards(AdvDeckPath).Count;

        // A bought single goes to the top of the main deck. At 100 each, four more purchases bring
        // 400 down to 0, and the fifth is refused, giving five cards in all.
        potOfGreed.giveCard();
        Assert.Equal("55144522", MainCards(AdvDeckPath)[0]);
        Assert.Equal(File.ReadAllText(AdvDeckPath), File.ReadAllText(EdoDeckPath));
        Assert.Equal(new[] { "Pot of Greed" }, scene.Info().Select(l => l.Trim()));
        Assert.Equal("400", scene.BalanceText.text);

        for (int i = 0; i < 5; i++)
            potOfGreed.giveCard();
        Assert.Equal(new[] { "You can't afford  this" }, scene.Info());
        Assert.Equal(before + 5, MainCards(AdvDeckPath).Count);
        Assert.Equal("0", scene.BalanceText.text);
    }

    [Fact]
    public void DuelsClimbTheLadderOfEnemies()
    {
        string weevil = Path.Combine(play, "YGOAdventure/Assets/Resources/Enemies/1/101.txt");
        // Rewriting an enemy file with CRLF endings and rebuilding the Scene checks that loading
        // copes with them.
        File.WriteAllText(weevil, File.ReadAllText(weevil).Replace("\n", "\r\n"));
        scene = new Scene(Repo, edo);
        // Two main cards are removed from the EDOPro deck, which is within the five allowed. After
        // the duel, ADVDECK takes over exactly the remaining cards.
        List<string> kept = MainCards(EdoDeckPath).Skip(2).ToList();
        File.WriteAllText(EdoDeckPath, "#main\n" + string.Join("\n", kept) + "\n");
        // "Win" means the bot won, so the balance and star count stay the same.
        Environment.SetEnvironmentVariable("WINDBOT_RESULT", "Win");
        Enemy("Weevil").StarDuel();
        Assert.Equal("500", scene.BalanceText.text);
        Assert.Single(Scene.Shown(scene.StarDisplay));
        Assert.Equal(kept, MainCards(AdvDeckPath));
        Assert.Contains("-d ADVDECK -c", EdoLog());

        TextWriter log = Console.Error;
        StringWriter bot = new StringWriter();
        // The WindBot stub writes its command line to standard error. The stream is captured here
        // and restored in finally, even if StarDuel throws.
        Console.SetError(bot);
        Environment.SetEnvironmentVariable("WINDBOT_RESULT", "Lose");
        try
        {
            Enemy("Weevil").StarDuel();
        }
        finally
        {
            Console.SetError(log);
        }
        Assert.Contains("WindBot.exe deck=Frog Name=Weevil Dialog=default", bot.ToString());
        // 500 + 100 = 600, and a second star is shown.
        Assert.Equal("600", scene.BalanceText.text);
        Assert.Equal(2, Scene.Shown(scene.StarDisplay).Count);

        // Frame starts the enemy slots the new star brought in before the next enemy is looked up.
        scene.Frame();
        Enemy("Kaiba").StarDuel();
        // 600 + 300 = 900. Beyond this enemy none are found, so EnemyText reports that and the
        // display is empty.
        Assert.Equal("900", scene.BalanceText.text);
        Assert.StartsWith("Enemies not found", scene.EnemyText.text);
        Assert.Empty(Scene.Shown(scene.EnemyDisplay));
    }

    [Fact]
    public void DuelRevertsAnEdoProDeckWithCardsAddedOrTooManyRemoved()
    {
        string deck = File.ReadAllText(AdvDeckPath);
        Environment.SetEnvironmentVariable("WINDBOT_RESULT", "Lose");

        // An added card in the EDOPro deck is refused, and that deck file is restored from
        // ADVDECK.
        File.WriteAllText(EdoDeckPath, deck.Replace("#main", "#main\n46986414"));
        Enemy("Rex").StarDuel();
        Assert.Equal(new[] { "Your deck was reverted: ", "\t you can't add extra cards form Edo" }, scene.Info());
        Assert.Equal(deck, File.ReadAllText(EdoDeckPath));

        // Keeping only the cards after the first six removes more than five, which is also
        // refused. Neither the balance nor the log shows a duel being started.
        File.WriteAllText(EdoDeckPath, "#main\n" + string.Join("\n", MainCards(AdvDeckPath).Skip(6)) + "\n");
        Enemy("Rex").StarDuel();
        Assert.Equal(new[] { "Your deck was reverted: ", "\t you can't remove more than 5 cards form Edo" }, scene.Info());
        Assert.Equal(deck, File.ReadAllText(EdoDeckPath));
        Assert.Equal(deck, File.ReadAllText(AdvDeckPath));
        Assert.Equal("500", scene.BalanceText.text);
        Assert.False(File.Exists(Path.Combine(edo, "EDOPro.log")));

        // A missing EDOPro deck counts as too many removals and is written back.
        File.Delete(EdoDeckPath);
        Enemy("Rex").StarDuel();
        Assert.Equal("\t you can't remove more than 5 cards form Edo", scene.Info()[1]);
        Assert.Equal(deck, File.ReadAllText(EdoDeckPath));
    }

    [Fact]
    public void EditDeckOpensEdoProOnTheDeck()
    {
        scene.CC.EditDeck();
        Assert.Equal("-d ADVDECK.ydk\n", EdoLog());
    }

    [Fact]
    public void DeckControlerAddsRemovesListsAndDisplaysCards()
    {
        DeckControler DC = scene.DC;
        string deck = File.ReadAllText(AdvDeckPath);
        List<string> before = DC.ListDeckIDs();
        // Both copies of the duplicate id are added. Removing it drops one copy, and the partial
        // id "403192" removes nothing, for a net gain of two at the top of the main section.
        DC.AddCards(new List<string> { "4031928", "24094653", "4031928" });
        DC.RemoveCard("4031928");
        DC.RemoveCard("403192");
        List<string> after = DC.ListDeckIDs();
        Assert.Equal(before.Count + 2, after.Count);
        Assert.Equal(deck.Replace("#main", "#main\n24094653\n4031928"), DC.readDeck());

        DC.DisplayDeck(new List<string> { "4031928", "24094653" }, new List<string> { "23995346" });
        List<GameObject> shown = Scene.Shown(scene.MainDeckDisplay);
        Assert.Equal(new[] { "Change of Heart", "Polymerization" }, shown.Select(s => Text(s.transform, "Panel/cardName").Trim()));
        Assert.All(shown, s => Assert.NotNull(Scene.Part<Image>(s, "Image").sprite));
        Assert.Equal(new[] { "Blue-Eyes Ultimate Dragon" }, Scene.Shown(scene.ExtraDeckDisplay).Select(s => Text(s.transform, "Panel/cardName").Trim()));

        // With a CRLF deck and an EDOPath to a folder that doesn't exist, ListDeckNames returns
        // exactly the ids that ListDeckIDs gave.
        File.WriteAllText(AdvDeckPath, DC.readDeck().Replace("\n", "\r\n"));
        DC.EDOPath = Path.Combine(play, "Games/ProjectIgnis/");
        Assert.Equal(after, DC.ListDeckNames());
    }

    [Fact]
    public void DatabaseFilterMapsIdsToNames()
    {
        Dictionary<int, string> names = scene.GameController.GetComponent<DatabaseFilter>().GetDBNames();
        // The names come padded, hence the Trim, and 99990001 is absent from them.
        Assert.Equal(22, names.Count);
        Assert.Equal("Blue-Eyes White Dragon", names[89631139].Trim());
        Assert.Equal("Gaia The Fierce Knight", names[6368038].Trim());
        Assert.False(names.ContainsKey(99990001));
    }
}
