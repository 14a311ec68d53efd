// Stand-in for the rate-this-game asset (WelbeVel.Rateme): prints its prompt; once the player
// answers "don't ask again" it stays disabled (kept in PlayerPrefs).
using UnityEngine;

namespace WelbeVel.Rateme
{
    public class RatemeHandler : MonoBehaviour
    {
        public static RatemeHandler Instance;

        void Awake() => Instance = this;

        public bool IsDisabled() => PlayerPrefs.GetInt("RatemeDisabled") == 1;

        public void ShowNow() => Debug.Log("Rate this game? (never: don't ask again)");

        public void DontAskAgain() => PlayerPrefs.SetInt("RatemeDisabled", 1);
    }
}
