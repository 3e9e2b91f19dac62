/*
 * Builds a dictionary from card id to card name, read from a tab-separated text file under DBPath.
 * GetDBNames parses the file on the first call only; later calls return the same cached dictionary
 * instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

public class DatabaseFilter : MonoBehaviour
{
    public Dictionary<int, string> cardsMap;
    static string[] cardsArr;
    private string DBPath = "../YGOAdventure/Assets/Resources/Dbs/";
    public string DBName = "Names.txt";

    // Start is called before the first frame update
    void Start()
    {
    
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public Dictionary<int, string> GetDBNames(){
        if (cardsMap != null) {
            return cardsMap;
        }
        cardsMap = new Dictionary<int, string>();
        
        // Lines without a tab are skipped and an unparsable id becomes 0. "123\tFoo" yields id 123
        // and name "\tFoo", because Remove(0, tabIndex) keeps the tab. A repeated id makes Add
        // throw.
        foreach (string idNameCombo in File.ReadAllText(Path.Combine(DBPath, DBName)).Split('\n')){
            int tabIndex = idNameCombo.IndexOf("\t");
            if (tabIndex >= 0){
                string idText = idNameCombo.Remove(tabIndex);
                string cardName = idNameCombo.Remove(0,tabIndex);
                int id = 0;
                Int32.TryParse(idText, out id);
                cardsMap.Add(id,cardName);
            }
        }
        return cardsMap;
    }
}
