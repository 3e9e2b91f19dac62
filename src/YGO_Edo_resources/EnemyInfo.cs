/*
 * Holds one enemy slot's name, deck, dialog and price, filled in by Enemycontroler.LoadEnemy, and
 * passes them to ComandControler.StartDuel when StarDuel is invoked. The controller lookup is
 * cached in static fields: the first instance to start finds the GameController-tagged object, and
 * later instances reuse it.
 */
using UnityEngine;

public class EnemyInfo : MonoBehaviour
{
    public static ComandControler CC;
    public static string GCTag = "GameController";
    public static GameObject GameController = null;
    public string Name = "";
    public string Deck = "";
    public string Price = "";
    public string Dialog = "";
    // Start is called before the first frame update
    void Start()
    {
        GetComandControler();
    }

    // Update is called once per frame
    void Update()
    {
        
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

    public void StarDuel() {
        CC.StartDuel(this.Name, this.Deck, this.Dialog, this.Price);
        
    }
}
