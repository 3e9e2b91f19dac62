/*
 * Builds the shop's pack listing from the .ydk files in packsPath and draws random cards from a
 * chosen pack. LoadPacks takes the id-to-name table from the DatabaseFilter on GameController,
 * asks GetPackList for the file names and calls LoadPack for each one. LoadPack instantiates a
 * hidden slot under the tagged display area, fills in its card list, price, image and name, and
 * records it in PackList so that TogglePacks can show or hide every slot at once. getCardsInPack
 * and getCardsFromPack both find a pack by its file name without the extension and read one card
 * id per line, skipping empty lines and lines holding '!' or '#'.
 */
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;
using System.Collections.Generic;

public class PacksControler : MonoBehaviour {

    public string packsPath = @"../YGOAdventure/Assets/Resources/Packs/";
    public string imgPackPath = @"../YGOAdventure/Assets/Resources/PacksImgs/";
    public GameObject GameController;
    private DatabaseFilter DB;
    private string areaTag = "PackDisplay"; //Remember to put the tag for the card display area on the UI System
    /// <summary>
    /// Card id to card name, filled by LoadPacks; LoadPack reads it, so LoadPacks must run before
    /// any direct call to LoadPack.
    /// </summary>
    public Dictionary<int, string> Names;
    public GameObject PackDisplayArea;
    public GameObject PackSlotPrefab;
    /// <summary>
    /// Upper bound on the cards drawn by one call of getCardsFromPack; packs named with PriceCards
    /// yield at most one card.
    /// </summary>
    public int maxPullPerPack = 5;
    /// <summary>
    /// Every slot made by LoadPack, kept so TogglePacks can still reach the slots while they are
    /// inactive.
    /// </summary>
    private List<GameObject> PackList = new List<GameObject>();

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {


    }

    /// <summary>
    /// Slots are created inactive, so the area and every slot must both be switched on for the
    /// packs to appear.
    /// </summary>
    public void TogglePacks(bool state)
    {
        PackDisplayArea.SetActive(state);
        foreach(GameObject g in PackList)
        {
            g.SetActive(state);
        }
    }

    /// <summary>
    /// Loads the name table before the pack loop because LoadPack looks up each card id in it;
    /// FindGameObjectWithTag in LoadPack only finds active objects, so the display area must be
    /// active while this runs.
    /// </summary>
    public void LoadPacks()
    {
        DB = GameController.GetComponent<DatabaseFilter>();
        Names = DB.GetDBNames();
        if (Names == null)
        {
            Debug.Log("F");
        }
        // The single PriceCards pack, if there is one, comes first, so its slot is created first
        // under the display area.
        List<string> packnames = GetPackList();
        foreach (string s in packnames)
        {
            // Strips the extension so the id matches the form that getCardsInPack compares
            // against, e.g. "Starter.ydk" becomes "Starter".
            string packname = s.Replace(".ydk", "");
            LoadPack(packname);
        }
    }

    /*For Shops*/
    public void LoadPack(string packID)
    {
        //Instantiate the new card
        GameObject newCard = Instantiate(PackSlotPrefab,
            new Vector3(0, 0, 0),
            Quaternion.identity);

        //Parent the card to the display area
        newCard.transform.SetParent(GameObject.FindGameObjectWithTag(areaTag).transform, false);

        //Set the name of the card in the hierarcy just so we can see it.
        newCard.GetComponent<PackInfo>().name = packID;

        //Set the initial price
        newCard.GetComponent<PackInfo>().price = 100;

        string cardList = "";
        GameObject CardIMG;
        List<string> cards = getCardsInPack(packID);
        // Each line is parsed as an int id; a known id is listed by its name and an unknown one by
        // its digits, e.g. if Names has no key 99, the line "99" adds "99".
        foreach(string s in cards)
        {
            if (Names.ContainsKey(int.Parse(s)))
            {
                cardList = cardList + Names[int.Parse(s)]+"\n";
            }else
            {
                cardList += s + "\n";
            }
        }
        newCard.GetComponent<PackInfo>().CardList = cardList;
        // Packs whose id contains PriceCards cost 300 instead of the default 100, and the button
        // label at Panel/Button/Text is rewritten to match.
        if (packID.Contains("PriceCards"))
        {
            newCard.GetComponent<PackInfo>().price = 300;
            GameObject Buttoncost = GetChildWithName(GetChildWithName(GetChildWithName(newCard, "Panel"), "Button"), "Text");
            Buttoncost.GetComponent<Text>().text = "300";
        }

        // The image and name children are optional: a missing child is logged and the slot is
        // still kept.
        CardIMG = GetChildWithName(newCard, "Image");
        if (CardIMG != null)
        {
            SetPackImg(packID, CardIMG);
        }
        else
        {
            Debug.Log("Pack Img not found");
        }

        GameObject Panel = GetChildWithName(newCard, "Panel");
        if (Panel != null)
        {
            GameObject CardNameText = GetChildWithName(Panel, "packName");
            if (CardNameText != null)
            {
                SetTextCard(packID, CardNameText);
            }
            else
            {
                Debug.Log("Pack Name space not found");
            }
        }
        else
        {
            Debug.Log("Pack Panel not found");
        }
        // Slots stay hidden until TogglePacks(true) is called.
        newCard.SetActive(false);
        PackList.Add(newCard);
    }

    /*Set name of pack when shown*/
    public void SetTextCard(string PackName, GameObject PackText)
    {
        // Any failure, such as the object having no Text component, is logged instead of thrown,
        // so one bad slot doesn't stop the remaining packs from loading.
        try
        {
            PackText.GetComponent<Text>().text = PackName;
        }
        catch (Exception ex)
        {
            Debug.LogException(ex, this);
        }
    }

    private GameObject GetChildWithName(GameObject obj, string name)
    {
        // Transform.Find matches a direct child by name or a slash-separated path, and yields null
        // when nothing matches.
        Transform trans = obj.transform.Find(name);
        if (trans != null)
        {
            return trans.gameObject;
        }
        else
        {
            return null;
        }
    }

    public void SetPackImg(string CardID, GameObject CardIMG)
    {
        try
        {
            // Pack art is read as <packID>.png from imgPackPath; if the file is missing, LoadJPG
            // returns null, reading its width throws, and the catch logs it, leaving the prefab's
            // image in place.
            string img = Path.Combine(imgPackPath, CardID + ".png");
            Texture2D loadedImg = LoadJPG(img);
            // The sprite covers the whole texture, pivots at its centre and uses 100 pixels per
            // world unit.
            CardIMG.GetComponent<Image>().sprite = Sprite.Create(loadedImg, new Rect(0.0f, 0.0f, loadedImg.width, loadedImg.height), new Vector2(0.5f, 0.5f), 100.0f);
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    /// <summary>
    /// LoadImage decodes PNG or JPG bytes and replaces the 2x2 placeholder size with the image's
    /// own size; returns null when the file doesn't exist.
    /// </summary>
    public Texture2D LoadJPG(string filePath) {
        Texture2D texture = null;
        if (File.Exists(filePath))
        {
            byte[] fileData = File.ReadAllBytes(filePath);
            texture = new Texture2D(2, 2);
            texture.LoadImage(fileData); 
        }
		return texture;
	}

    /// <summary>
    /// Returns file names with their extension, or null when packsPath doesn't exist. The first
    /// file whose name contains PriceCards is listed first, and the second loop leaves out every
    /// PriceCards file, so at most one appears; e.g. A.ydk, PriceCards1.ydk and PriceCards2.ydk
    /// give [PriceCards1.ydk, A.ydk].
    /// </summary>
    public List<string> GetPackList()
    {
        if (Directory.Exists(packsPath))
        {
            string[] ydkFiles = Directory.GetFiles(packsPath, "*.ydk");
            List<string> packDBNames = new List<string>();
            foreach (string cfile in ydkFiles)
                if (Path.GetFileName(cfile).Contains("PriceCards"))
                {
                    packDBNames.Add(Path.GetFileName(cfile));
                    break;
                }
            foreach (string ydkFile in ydkFiles)
                if (!Path.GetFileName(ydkFile).Contains("PriceCards"))
                {
                    packDBNames.Add(Path.GetFileName(ydkFile));
                }
            return packDBNames;
        }
        return null;
    }

    /// <summary>
    /// Lists the distinct card lines of the named pack for display; an unknown pack or a missing
    /// folder yields an empty list, never null.
    /// </summary>
    public List<string> getCardsInPack(string PackName)
    {
        string pack = "";
        List<string> cards = new List<string>();
        if (Directory.Exists(packsPath))
        {
            //Load File Paths
            string[] ydkFiles = Directory.GetFiles(packsPath, "*.ydk");
            foreach (string cfile in ydkFiles)
            {
                // The first file whose name without .ydk equals PackName exactly is the one used.
                if (Path.GetFileName(cfile).Replace(".ydk", "") == PackName)
                {
                    pack = cfile;
                    break;
                }
            }
            if (pack != "")
            {
                string[] lines = File.ReadAllText(pack).Split('\n');
                // Duplicates are dropped through cards.Contains, so a card listed three times
                // appears once.
                foreach (string line in lines)
                {
                    //Check for only cards with real ids.
                    if (!cards.Contains(line) && line != "" && !line.Contains("!") && !line.Contains("#"))
                    {
                        cards.Add(line);
                    }
                }
            }

            return cards;
        }
        return cards;
    }

    /// <summary>
    /// Draws up to maxPullPerPack card lines at random from the named pack, with replacement, so
    /// the same card can come up more than once; a PriceCards pack returns just one card.
    /// </summary>
    public List<string> getCardsFromPack(string PackName)
    {
        string pack = "";
        List<string> cards = new List<string>();
        if (Directory.Exists(packsPath))
        {
            //Load File Paths
            string[] ydkFiles = Directory.GetFiles(packsPath, "*.ydk");
            foreach (string cfile in ydkFiles)
            {
                if (Path.GetFileName(cfile).Replace(".ydk", "") == PackName)
                {
                    pack = cfile;
                    break;
                }
            }
            if (pack != "")
            {
                string[] lines = File.ReadAllText(pack).Split('\n');
                int i = 0;
                System.Random rnd = new System.Random();
                int randNum = 0;
                // Checked once up front so the draw loop can't spin forever on a file with no card
                // lines; when it is true, each try that lands on a card line counts toward the
                // total.
                bool hasCards = lines.Any(line => line != "" && !line.Contains("!") && !line.Contains("#"));
                while(i < maxPullPerPack && hasCards)
                {
                    // Next's upper bound is exclusive, so any index of lines can be picked,
                    // including skipped lines, which only cost another try.
                    randNum = rnd.Next(0, lines.Length);
                    //Check for only cards with real ids.
                    if (lines[randNum] != "" && !lines[randNum].Contains("!") && !lines[randNum].Contains("#"))
                    {
                        cards.Add(lines[randNum]);
                        // Stops after one card for PriceCards packs, before i is incremented.
                        if (PackName.Contains("PriceCards"))
                        {
                            break;
                        }
                        i++;
                    }
                }
            }

            return cards;
        }
        return cards;
    }
}
