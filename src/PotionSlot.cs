/*
 * A slot background tinted yellow when highlighted and white otherwise. IsEmpty is hidden from the
 * Inspector and is not changed by this class.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class PotionSlot : MonoBehaviour
{
    
    [SerializeField] private Image slotBackground;
    [HideInInspector] public bool IsEmpty = true;

    public void SetHighlight(bool highlight)
    {

        if (slotBackground != null)
        {
            slotBackground.color = highlight ? Color.yellow : Color.white;
        }
        
    }
}
