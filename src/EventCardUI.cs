/*
 * Holds serialized references for an event card panel: its name text, image, description, and a
 * parent and prefab for choice buttons.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class EventCardUI : MonoBehaviour
{
    [SerializeField] private GameObject cardPanel;
    [SerializeField] private TMP_Text cardNameText;
    [SerializeField] private SpriteRenderer cardImage;
    [SerializeField] private TMP_Text descriptionText;
    [SerializeField] private Transform choicesParent;
    [SerializeField] private GameObject choiceButtonPrefab;
}
