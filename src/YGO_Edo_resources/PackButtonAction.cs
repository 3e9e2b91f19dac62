/*
 * Handles pointer clicks on a pack button: a right click asks the parent's PackInfo to show the
 * pack's contents, while left and middle clicks do nothing. PI is read from the parent in Start,
 * so the button must be a direct child of an object with PackInfo.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PackButtonAction : MonoBehaviour, IPointerClickHandler
{
    public PackInfo PI;
    // Start is called before the first frame update
    void Start()
    {
        PI = gameObject.transform.parent.GetComponent<PackInfo>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left){
        }
       else if (eventData.button == PointerEventData.InputButton.Middle) { }
       else if (eventData.button == PointerEventData.InputButton.Right)
       {

            PI.sendCardList();
        }
    }
    }
