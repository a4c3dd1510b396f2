/*
 * While enabled, ends all protracted combo tricks whenever the player car crashes.
 */
namespace com.welretec.ProtectorPursuit
{
    public class StopAllProtractedTricks : MonoBehaviourExt
    {
        public void OnEnable()  { GlobalEvents.OnPlayerCarCrash.Register(this, OnCrash); }
        public void OnDisable() { GlobalEvents.OnPlayerCarCrash.Unregister(OnCrash); }

        private void OnCrash(Car playerCar) { Combo.StopAllProtractedTricks(); }
    }
}
