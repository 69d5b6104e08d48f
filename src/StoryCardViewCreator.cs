/*
 * Spawns a story card view from its prefab, sets its data and continue callback, and calls
 * ShowInCenter so it grows at the centre point and later flies to the story card spawn point;
 * returns null and logs an error if either point is unassigned.
 */
using UnityEngine;

public class StoryCardViewCreator : Singleton<StoryCardViewCreator>
{
    [SerializeField] private StoryCardView storyCardViewPrefab;
    [SerializeField] private Transform storyCardSpawnPoint;
    [SerializeField] private Transform centerScreenSpawnPoint;

    public StoryCardView CreateStoryCardView( StoryCardData storyCard, System.Action onContinueCallback)
    {
        if (centerScreenSpawnPoint == null || storyCardSpawnPoint == null)
        {
            Debug.LogError("Spawn points are not set in StoryCardViewCreator!");
            return null;
        }
        StoryCardView storyCardView = Instantiate(storyCardViewPrefab);
        
        storyCardView.Setup(storyCard);
        storyCardView.OnContinue = onContinueCallback; 
        storyCardView.ShowInCenter(centerScreenSpawnPoint.position, centerScreenSpawnPoint.localScale * 1.5f, storyCardSpawnPoint.position, storyCardSpawnPoint.localScale);
        return storyCardView;
    }
}
