/*
 * Lists the enemies for the current level as UI slots. Each LoadEnemies call destroys the old
 * slots, raises the level by one (adding a star, up to 12) and reads every .txt file in
 * Enemies/<level>. The first four lines of each file give the name, deck, dialog and price.
 * LoadEnemy builds a slot from the prefab, sets its image and name, and copies the values into the
 * slot's EnemyInfo so that clicking it can start a duel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Security.Cryptography;
public class Enemycontroler : MonoBehaviour
{
    public DeckControler DCont;
    public ComandControler CCont;

    public string EnemiesPath = "../YGOAdventure/Assets/Resources/Enemies/";
    public string imgEnemyPath = "../YGOAdventure/Assets/Resources/EnemiesImgs/";

    public GameObject EnemySlotPrefab;
    public GameObject EnemyDisplayArea;
    public GameObject StarPrefab;
    public Text TXT;

    private string areaTag = "EnemyDisplay";
    private string StarTag = "StarDisplay";
    private List<GameObject> EnemyList = new List<GameObject>();
    /// <summary>
    /// Stored as text because it is also used as the folder name. It starts at "0", so the first
    /// LoadEnemies call shows level 1.
    /// </summary>
    private string level = "0";
    private string maxLvl = "12";
 




    // Start is called before the first frame update
    void Start()
    {

        
    }

    // Update is called once per frame
    void Update()
    {
            
    }



    /// <summary>
    /// The comparison is on text, so increases stop once level equals "12". Each step adds one star
    /// under StarDisplay.
    /// </summary>
    public void IncreseLevel()
    {
        if (level != maxLvl)
        {
            GameObject newStar = Instantiate(StarPrefab, new Vector3(0, 0, 0), Quaternion.identity);
            newStar.transform.SetParent(GameObject.FindGameObjectWithTag(StarTag).transform, false);


            level = Convert.ToString(int.Parse(level) + 1);
        }
    }
    public void ToggleEnemies(bool state) {
        EnemyDisplayArea.SetActive(state);
        foreach(GameObject o in EnemyList)
        {
            o.SetActive(state);
        }
    }
    public void LoadEnemies()
    {
        UnloadEnemies();
        IncreseLevel();
        List<string> enemyFiles = GetEnemyList(level);
        // A missing level folder sets a message in TXT and leaves the slot list empty.
        if (enemyFiles == null)
        {
            return;
        }
        foreach (string filepath in enemyFiles)
        {

            // Each file needs at least four lines in this order, or the indexing throws. Spaces
            // are removed from every value, so "Name= Big Boss" gives "BigBoss".
            string[] enemyfile_clean = File.ReadAllLines(filepath);
            // The file name without .txt is the id used to find EnemiesImgs/<id>.png.
            string enemyID = Path.GetFileName(filepath).Replace(".txt", "");
            string EnemyName = enemyfile_clean[0].Replace("Name=", "").Replace(" ", "");
            string EnemyDeck = enemyfile_clean[1].Replace("Deck=", "").Replace(" ", "");
            string EnemyDialog = enemyfile_clean[2].Replace("Dialog=", "").Replace(" ", "");
            string EnemyPrice = enemyfile_clean[3].Replace("Price=", "").Replace(" ", "");
            LoadEnemy(enemyID, EnemyName, EnemyDeck, EnemyDialog, EnemyPrice);
        }
    }

    void UnloadEnemies()
    {
        foreach (GameObject GO in EnemyList)
        {
            Destroy(GO);
        }
        EnemyList = new List<GameObject>();
    }
    /// <summary>
    /// A missing Image under Frame, a missing EnemyName child or a missing EnemyInfo is only
    /// logged. The slot is still added to EnemyList, so the next reload destroys it.
    /// </summary>
    public void LoadEnemy(string EnemyID,string EnemyName,string EnemyDeck,string EnemyDialog, string EnemyPrice)
    {
        GameObject newEnemySlot = Instantiate(EnemySlotPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        newEnemySlot.transform.SetParent(GameObject.FindGameObjectWithTag(areaTag).transform, false);


        // Identify and set nested child by path
        GameObject img = GetChildWithName(GetChildWithName(newEnemySlot, "Frame"), "Image");
        if(img != null)
        {
            SetEnemyImg(EnemyID, img);
        }else {
            UnityEngine.Debug.Log("Enemy Img not found");
        }
        GameObject text = GetChildWithName(newEnemySlot, "EnemyName");
        if (text != null)
        {
            SetTextCard(EnemyName, text);
        }
        else
        {
            UnityEngine.Debug.Log("Enemy Name space not found");
        }


        // Start Callback script to setup and start duel on the boject clikcing event handler
        EnemyInfo enemyInfo = newEnemySlot.GetComponent<EnemyInfo>();
        if (enemyInfo)
        {
            enemyInfo.Name = EnemyName;
            enemyInfo.Deck = EnemyDeck;
            enemyInfo.Dialog = EnemyDialog;
            enemyInfo.Price = EnemyPrice;
        }
        else
        {
            UnityEngine.Debug.Log("Enemy Info not found");
        }

        EnemyList.Add(newEnemySlot);

    }

    public void SetTextCard(string EnemyName, GameObject EnemyText)
    {
        try
        {


            EnemyText.GetComponent<Text>().text = EnemyName;

        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e, this);
            return;
        }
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
    /// A missing png gives LoadJPG a null texture; the width access then throws, the error is
    /// logged and the image is left unchanged.
    /// </summary>
    public void SetEnemyImg(string CardID, GameObject CardIMG)
    {
        try
        {
            string path = Path.Combine(imgEnemyPath, CardID + ".png");
            UnityEngine.Texture2D texture = LoadJPG(path);
            CardIMG.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100.0f);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log(e);
            return;
        }
    }

    public Texture2D LoadJPG(string filePath)
    {

        Texture2D tex = null;
        if (File.Exists(filePath))
        {
            var fileData = File.ReadAllBytes(filePath);
            tex = new Texture2D(2, 2);
            tex.LoadImage(fileData);
        }
        return tex;
    }

    /// <summary>
    /// Returns the full paths of all .txt files in the level folder, or null when that folder
    /// doesn't exist.
    /// </summary>
    public List<string> GetEnemyList(string level)
    {
        string EnemysPathToDir = Path.Combine(EnemiesPath, level);
        if (Directory.Exists(EnemysPathToDir))
        {
            
            string[] ListOfDecks = System.IO.Directory.GetFiles(EnemysPathToDir, "*.txt");
            List<string> Enemys = new List<string>();
            foreach (string file in ListOfDecks)
            {
                Enemys.Add(file);
            }
            return Enemys;
        }
        TXT.text = "Enemies not found: level" + EnemysPathToDir;
        return null;
    }

    
}
