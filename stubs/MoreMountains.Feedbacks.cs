// Stand-in for Feel's feedback player (MoreMountains.Feedbacks), a paid asset: playing prints and
// counts; Feel's shakes and particles are not rebuilt.
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    public class MMF_Player : MonoBehaviour
    {
        public int Plays { get; private set; }

        public void PlayFeedbacks()
        {
            Plays++;
            Console.WriteLine($"[Feel] {gameObject.name}");
        }
    }
}
