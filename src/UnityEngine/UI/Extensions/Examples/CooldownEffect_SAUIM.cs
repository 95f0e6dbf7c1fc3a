/*
 * Each frame sets the attached soft mask's CutOff to the elapsed share of the cooldown button's
 * timeout.
 */
namespace UnityEngine.UI.Extensions.Examples
{
    using UnityEngine;

    [RequireComponent(typeof(SoftMaskScript))]
    public class CooldownEffect_SAUIM : MonoBehaviour
    {
        public CooldownButton cooldown;

        private SoftMaskScript sauim;

        // Use this for initialization
        void Start()
        {
            if (cooldown == null)
            {
                Debug.LogError("Missing Cooldown Button assignment");
            }
            sauim = GetComponent<SoftMaskScript>();
        }

        // Update is called once per frame
        void Update()
        {
            // Mathf.Lerp clamps to 0 to 1, so 2 of 4 seconds elapsed gives 0.5.
            sauim.CutOff = Mathf.Lerp(0, 1, cooldown.CooldownTimeElapsed / cooldown.CooldownTimeout);
        }
    }
}
