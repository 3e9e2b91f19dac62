/*
 * Fills the singles shop with one hidden card slot for each card line found in the .ydk files
 * under singlesPath. Start takes the id-to-name table from the DatabaseFilter on GameController
 * and then calls LoadCards, which calls LoadCard for each line. LoadCard instantiates CardPrefab
 * under the tagged display area, sets its name text, its image from EDOPath and picPath, and the
 * SingleInfo id and price, then records the slot in CardList. ToggleSingles later shows or hides
 * the area and all slots together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;

public class SinglesControler : MonoBehaviour {

    public string EDOPath = @"C:\ProjectIgnis\";
    /// <summary>
    /// Card art is read from EDOPath combined with this folder, as &lt;id&gt;.jpg.
    /// </summary>
    public string picPath = @"pics/";

    public GameObject CardPrefab; //Put your card display prefab here
    public GameObject GameController;
    private DatabaseFilter DB;
    private string areaTag = "SinglesDisplay"; //Remember to put the tag for the card display area on the UI System
    private Dictionary<int, string> Names;
    public GameObject SinglesDisplayArea;
    /// <summary>
    /// Every created slot, so ToggleSingles can reach them while they are inactive.
    /// </summary>
    private List<GameObject> CardList = new List<GameObject>();
    private string singlesPath = @"../YGOAdventure/Assets/Resources/Singles/";

    // Use this for initialization
    void Start () {
        // Names must be loaded before LoadCards, since each LoadCard looks up its id there.
        DB = GameController.GetComponent<DatabaseFilter>();
        Names = DB.GetDBNames();
        LoadCards();
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void LoadCards()
    {
        if (Directory.Exists(singlesPath))
        {
            //Load File Paths
            string[] fileEntries = Directory.GetFiles(singlesPath, "*.ydk");
            foreach (string fileName in fileEntries)
            {
                string[] lines = File.ReadAllText(fileName).Split('\n');
                // Every qualifying line becomes a slot, so an id listed twice, in one file or
                // across files, gives two slots.
                foreach (string line in lines)
                {
                    //Check for only cards with real ids.
                    if (line != "" && !line.Contains("!") && !line.Contains("#"))
                    {
                        LoadCard(line);
                    }
                }
            }

        }
        // Deactivated only after loading because FindGameObjectWithTag in LoadCard finds only
        // active objects; the area is hidden even when the folder is missing.
        SinglesDisplayArea.SetActive(false);
    }

    //For Shops
    public void LoadCard(string cardID)
    {
        //Instantiate the new card
        GameObject newCard = Instantiate(CardPrefab, 
            new Vector3(0,0,0), 
            Quaternion.identity);

        //Parent the card to the display area
        newCard.transform.SetParent(GameObject.FindGameObjectWithTag(areaTag).transform, false);

        GameObject CardNameText = GetChildWithName(GetChildWithName(newCard, "Panel") ,"cardName");
        SetTextCard(cardID, CardNameText);

        GameObject CardIMG = GetChildWithName(newCard, "Image");
        // Every single gets the same price of 100, which SingleInfo.giveCard passes on.
        newCard.GetComponent<SingleInfo>().CardID = cardID;
        newCard.GetComponent<SingleInfo>().price = 100;


        if (CardIMG != null)
        {
            SetImgCard(cardID, CardIMG);
        }else
        {
            Debug.Log("Card Img not found");
        }
        CardList.Add(newCard);
        newCard.SetActive(false);
    }

    public void SetTextCard(string CardID, GameObject CardText)
    {
        int cardID;
        // A line that doesn't parse leaves cardID at 0; an id absent from Names makes the lookup
        // throw, and the catch logs it so loading continues.
        int.TryParse(CardID, out cardID);
        try
        {
            CardText.GetComponent<Text>().text = Names[cardID];
        }
        catch (Exception ex)
        {
            Debug.LogException(ex, this);
        }
    }

    public void SetImgCard(string CardID, GameObject CardIMG)
    {
        try
        {
            string img = Path.Combine(EDOPath, picPath);
            //Name Verification
            CardID = string.Concat(CardID.Split(Path.GetInvalidFileNameChars()));

            img = Path.Combine(img, CardID + ".jpg");
            Texture2D loadedImg = LoadJPG(img);

            // When the image file is missing, loadedImg is null, so this line throws into the
            // catch, which logs it.
            CardIMG.GetComponent<Image>().sprite = Sprite.Create(loadedImg, new Rect(0.0f, 0.0f, loadedImg.width, loadedImg.height), new Vector2(0.5f, 0.5f), 100.0f);
        } catch(Exception ex)
        {
            Debug.Log(ex);
        }
    }

    public Texture2D LoadJPG(string filePath)
    {

        Texture2D texture = null;
        if (File.Exists(filePath))
        {
            byte[] fileData = File.ReadAllBytes(filePath);
            texture = new Texture2D(2, 2);
            texture.LoadImage(fileData);
        }
        else
        {
            // Logs the missing path so absent art can be traced.
            Debug.Log(filePath);
        }
        return texture;
    }

    private GameObject GetChildWithName(GameObject obj, string name)
    {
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

    public void ToggleSingles(bool state)
    {
        SinglesDisplayArea.SetActive(state);
        foreach(GameObject g in CardList)
        {
            g.SetActive(state);
        }
    }

}
