/*
 * Reads and edits the local deck file (deckPath plus deckName) as plain text and draws deck cards
 * in the UI. AddCard inserts an id line right after the #main header and RemoveCard deletes one
 * matching line; each call reads and rewrites the whole file. DisplayCard builds card slots from a
 * prefab, taking the image from the game's pics folder and the name from the map that Start takes
 * from DatabaseFilter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

public class DeckControler : MonoBehaviour
{
    public string EDOPath = "C:\\ProjectIgnis\\"; //aPath to edopro, a default value is here, but you should restart this application after installing the game to this path.
    public string deckPath = "../YGOAdventure/Assets/Resources/"; //The folder where the resources folde are stored.
    public string picPath = "pics/"; //EDO's pick folder
    public string deckName = "ADVDECK.ydk"; //the name of the deck file, which should be in its own right the deck that a palyer is using, which is referenced both inside this aplication and inside EDOPro. Its is changed to be usable by EDOPro and Windbot, but the original in is edited by this very application.


    public GameObject GameControler;
    public GameObject CardSlotPrefab;

    
    // Start is called before the first frame update
    private Dictionary<int, string> DB_Names; //A dictionary object == Hash map == Dictionery, that holds cards id and names to affix to card images.
    void Start()
    {
        // SetTextCard reads this map, so names can only be set after Start has run.
        DB_Names = GameControler.GetComponent<DatabaseFilter>().GetDBNames();
    }
    /// <summary>
    /// Logs each line and returns the whole file text, or null if the file can't be read.
    /// </summary>
    public string readDeck()
    {

        try
        {
            string text = File.ReadAllText(Path.Combine(deckPath, deckName));
            foreach (var card in text.Split('\n'))
            {
                UnityEngine.Debug.Log(card);
            }    
            return text;
        }catch(Exception e){
            UnityEngine.Debug.Log(e);
            return null;
        }
        
    }
    /// <summary>
    /// Stops at the first card that throws. Cards before it stay in the file, because AddCard saves
    /// after each one.
    /// </summary>
    public void AddCards(List<string> Cards) {

        try { 
            foreach (string card in Cards) {
                AddCard(card);
            }
        }
        catch (Exception e) {
            UnityEngine.Debug.LogException(e, this);
        }        }
    public void RemoveCards(List<string> Cards)
    {

        try
        {
            foreach (string card in Cards)
            {
                RemoveCard(card);
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e, this);
        }
    }

    /// <summary>
    /// Replace affects every "#main", so the file is expected to have exactly one. The new id
    /// becomes the first main-deck line: "#main\n100" becomes "#main\n200\n100". With no #main
    /// header, the text is written back unchanged.
    /// </summary>
    public void AddCard(string card)
    {
        string deckFilePath = Path.Combine(deckPath, deckName);
        string text = File.ReadAllText(deckFilePath);
        text = text.Replace("#main", "#main\n" + card);
        
        File.WriteAllText(deckFilePath, text);
        UnityEngine.Debug.Log(card);
    }
    public void RemoveCard(string card)
    {
        string deckFilePath = Path.Combine(deckPath, deckName);
        string text = File.ReadAllText(deckFilePath);
        // Matches the id only as a whole line, after the start or a newline and before an optional
        // \r plus a newline or the end, so "12" doesn't match inside "123". The line break is
        // removed along with the id.
        Regex rx = new Regex("(?<=^|\n)" + Regex.Escape(card) + "\r?(\n|$)");
        // Will remove only one element
        text = rx.Replace(text, "", 1);
        File.WriteAllText(deckFilePath, text);
        
    }

    /// <summary>
    /// Main cards go in rows of five, 100 units apart from x=-200, with each row 180 lower; the 7th
    /// card (inc 6) lands at (-100, -180). Extra-deck cards form a single row with no wrap.
    /// </summary>
    public void DisplayDeck(List<string> List, List<string> ExtraList)
    {
        
        
        int inc = 0;
        foreach (var x in List)
        {
            DisplayCard(new Vector3(-200 + 100 * (inc % 5), 180 * (-inc / 5), 0), x, "MainDeckDisplay");
            inc += 1;
        }
        inc = 0;
        foreach (var x in ExtraList)
        {
            DisplayCard(new Vector3(-200 + 100 * inc, 0, 0), x, "ExtraDeckDisplay");
            inc += 1;
        }
        
        
        
    }

    public void DisplayCard(Vector3 pos, string CardID, string areaTag) {
        GameObject newCardSlot = Instantiate(CardSlotPrefab, pos, Quaternion.identity);
        // worldPositionStays is false, so pos is relative to the tagged area, and an object with
        // that tag must exist.
        newCardSlot.transform.SetParent(GameObject.FindGameObjectWithTag(areaTag).transform, false);


        // Identify nested child by path
        SetImgCard(CardID, GetChildWithName(newCardSlot, "Image"));
        SetTextCard(CardID, GetChildWithName(GetChildWithName(newCardSlot, "Panel"), "cardName"));
    }

    GameObject GetChildWithName(GameObject obj, string name)
    {
        Transform trans = obj.transform.Find(name);
        if (trans != null)
            return trans.gameObject;
        else
            return null;
    }

    /// <summary>
    /// A non-numeric id parses to 0. An id missing from the map throws KeyNotFoundException, which
    /// is logged and leaves the text unchanged.
    /// </summary>
    public void SetTextCard(string CardID, GameObject CardText)
    {
        int intCardID = 0;
        Int32.TryParse(CardID, out intCardID);
        try {
            
            
            CardText.GetComponent<Text>().text = DB_Names[intCardID];
        
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e, this);
            return;
        }
    }
    /// <summary>
    /// Reads pics/&lt;id&gt;.jpg from the game folder. If the file is missing, LoadJPG returns
    /// null, texture.width throws, and the slot keeps its old sprite.
    /// </summary>
    public void SetImgCard(string CardID, GameObject CardIMG)
    { 
        try
        {
            string path = Path.Combine(EDOPath, picPath);
            path = Path.Combine(path, CardID + ".jpg");
            UnityEngine.Texture2D texture = LoadJPG(path);
            CardIMG.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100.0f);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log(e);
            return;
        }
    }

    /// <summary>
    /// LoadImage resizes the texture to the decoded image and accepts both JPG and PNG data.
    /// Returns null when the file doesn't exist.
    /// </summary>
    public Texture2D LoadJPG(string filePath) {

        Texture2D tex = null;
        if (File.Exists(filePath)){
            var fileData = File.ReadAllBytes(filePath);
            tex = new Texture2D(2, 2);
            tex.LoadImage(fileData);
        }
        return tex;
    }
    /// <summary>
    /// Uses the same filter as ListDeckIDs, but ReadAllLines already strips \r. Returns null on
    /// failure.
    /// </summary>
    public List<string> ListDeckNames()
    {
        try{
            List<string> deck =  new List<string>(File.ReadAllLines(Path.Combine(deckPath,deckName)));

            List<string> deckClean = new List<string>();
            foreach (var card in deck)
            {
                if ( !card.Contains("#") &  !card.Contains("!side") & !string.IsNullOrEmpty(card) )
                {
                    deckClean.Add(card);
                    
                }
            }
            return deckClean;
        }catch (Exception e)
        {
            UnityEngine.Debug.LogException(e, this);
            return null;
        }
    }

    /// <summary>
    /// Keeps non-empty lines without "#" or "!side" and trims \r, so CRLF files give bare ids.
    /// Side-deck ids listed after "!side" are included.
    /// </summary>
    public List<string> ListDeckIDs()
    {
        try
        {
             
            List<string> deck = new List<string>(File.ReadAllText(Path.Combine(deckPath, deckName)).Split('\n'));
            List<string> deckClean = new List<string>();
            foreach (var card in deck)
            {
                if (!card.Contains("#") & !card.Contains("!side") & !string.IsNullOrEmpty(card))
                {
                    deckClean.Add(card.Trim('\r', '\n'));
                    UnityEngine.Debug.Log(card);
                }
            }
            return deckClean;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e, this);
            return null;
        }
    }
}
