/*
 * Stores one pack's contents text and price and passes them to ComandControler: sendCardList shows
 * CardList in the info area, and givePack buys the pack. givePack sends the GameObject's name as
 * the pack name rather than the Name field. The controller is found on the first Start and cached
 * in static fields shared by all packs.
 */
using UnityEngine;



public class PackInfo : MonoBehaviour
{
    public static ComandControler CC;
    public static string GCTag = "GameController";
    public static GameObject GameController = null;
    public string Name;
    public string CardList;
    public int price;
    void Start()
    {
        GetComandControler();
    }

  
    public void sendCardList() {
        CC.writeInfoText(CardList);

    }

    void GetGameControler()
    {
        if (GameController == null)
        {
            GameController = GameObject.FindGameObjectWithTag(GCTag);
        }
    }


    void GetComandControler()
    {
        if (!CC)
        {
            GetGameControler();
            CC = GameController.GetComponent<ComandControler>();
        }
    }

    public void givePack() {
        CC.givePack(gameObject.name, price);
    }

}
