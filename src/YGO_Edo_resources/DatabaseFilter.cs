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
        
        foreach (string idNameCombo in File.ReadAllText(Path.Combine(DBPath, DBName)).Split('\n')){
            int j = idNameCombo.IndexOf("\t");
            if (j >= 0){
                string s1 = idNameCombo.Remove(j);
                string s2 = idNameCombo.Remove(0,j);
                int id = 0;
                Int32.TryParse(s1, out id);
                cardsMap.Add(id,s2);
            }
        }
        return cardsMap;
    }
}
