/*
 * Fills a world-space event card from an EventCard and builds one choice button per choice. Setup
 * sets title, description and image, points the canvas at the CameraCards camera, clears old
 * buttons and hands each new ChoiceButtonSetup its localized line, the choice and shared panel
 * references; RefreshAllChoiceButtons later re-checks each button's state.
 */
using UnityEngine;
using TMPro;
using System.Xml.Serialization;

public class EventCardView : MonoBehaviour
{
    [SerializeField] private TMP_Text title;
    [SerializeField] private TMP_Text description;
    [SerializeField] private SpriteRenderer imageSR;
    [SerializeField] private GameObject wrapper;
    [SerializeField] private GameObject ChoicesParentObject;
    
    [SerializeField] private GameObject ChoicesPanel;
    [SerializeField] private SpriteRenderer CardSprite;
    [SerializeField] private GameObject ChoicePrefab;
    [SerializeField] private Canvas canvas;

    public EventCard Card { get; private set; }

    public void Setup(EventCard card)
    {
        Debug.Log("EventCardView: назначаем card");
        Card = card;
        Debug.Log("EventCardView: ставим имя");
        title.text = card.Title;
        Debug.Log("EventCardView: ставим описание");
        description.text = card.Description;
        imageSR.sprite = card.Image;
        // Finds the scene's CameraCards object on each call and uses its Camera for the
        // world-space canvas.
        canvas.worldCamera = FindAnyObjectByType<CameraCards>().GetComponent<Camera>();
        
        // Очищаем старые кнопки
        foreach (Transform child in ChoicesParentObject.transform)
        {
            // Destroy takes effect at the end of the frame, so the old buttons still sit under the
            // parent until then.
            Destroy(child.gameObject);
        }
        
        Debug.Log("EventCardView: создаем кнопки");
        // Создаем новые кнопки для каждого ExtendedCardChoice из EventCard
        foreach (var choice in card.Choices)
        {
            GameObject choiceButton = Instantiate(ChoicePrefab, ChoicesParentObject.transform);
            ChoiceButtonSetup setup = choiceButton.GetComponent<ChoiceButtonSetup>();
            Debug.Log($"EventCardView: {choice} настраиваем кнопку и её текст");
            Debug.Log($"EventCardView: {choice.ChoiceLineLocalized.GetLocalizedString()} достается ли текст для кнопки");
            // Every button gets the same parent object, card sprite and choices panel.
            setup.ChoiceSetup(choice.ChoiceLineLocalized.GetLocalizedString(), choice, ChoicesParentObject, CardSprite, ChoicesPanel);
        }
    }
    
    /// <summary>
    /// Обновляет состояние всех кнопок выбора (доступность на основе баланса репутации)
    /// </summary>
    public void RefreshAllChoiceButtons()
    {
        // Декларация: находим все ChoiceButtonSetup в дочерних элементах и обновляем их состояние
        ChoiceButtonSetup[] choiceButtons = ChoicesParentObject.GetComponentsInChildren<ChoiceButtonSetup>();
        // GetComponentsInChildren without includeInactive returns only components on active
        // objects, so hidden buttons are not refreshed.
        foreach (var button in choiceButtons)
        {
            button.RefreshButtonState();
        }
    }
}
