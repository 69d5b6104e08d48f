// Stand-in for MoreMountains.Feedbacks.MMFeedbacks (Feel): a feedback player; nothing is shaken or flashed, plays are counted.
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    /// <summary>Plays its feedbacks on demand; the stand-in counts how many times it played.</summary>
    public class MMFeedbacks : MonoBehaviour
    {
        [MMReadOnly] [SerializeField] private int playCount;

        public int PlayCount => playCount;

        public virtual void PlayFeedbacks()
        {
            playCount++;
        }
    }
}
