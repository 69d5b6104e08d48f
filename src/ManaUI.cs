/*
 * Writes a mana value, pushed in by the caller, into a text label.
 */
using TMPro;
using UnityEngine;

public class ManaUI : MonoBehaviour
{
    public TMP_Text mana;

    public void UpdateManaText(int currentMana)
    {
        mana.text = currentMana.ToString();
    }
}
