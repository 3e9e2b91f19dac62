/*
 * Sits on each single's slot, holding its card id and price, and hands them to the ComandControler
 * when giveCard runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class SingleInfo : MonoBehaviour {

    /// <summary>
    /// Static, so the first Start to run finds the tagged GameController and caches its
    /// ComandControler for every instance.
    /// </summary>
    public static ComandControler CC;
    public static string GCTag = "GameController";
    public string Name;
    public string CardID;
    public int price;

    public static GameObject GameController = null;

    // Use this for initialization
    void Start() {
        GetComandControler();
    }

    private void GetGameControler()
    {
        if (GameController == null)
        {
            GameController = GameObject.FindGameObjectWithTag(GCTag);
        }
    }

    private void GetComandControler()
    {
        if (!CC)
        {
            GetGameControler();
            CC = GameController.GetComponent<ComandControler>();
        }
    }

    public void giveCard()
    {
        CC.giveSingle(CardID, price);
    }
}
