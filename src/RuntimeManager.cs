using UnityEngine;

namespace SiegeSong
{
    /// <summary>
    /// Holds the calendar and the current player, and hands the player's parts to the Selector
    /// under it.
    /// </summary>
    public class RuntimeManager : MonoBehaviour
    {
        public Calendar Calendar;
        public GameObject PlayerActorInstance;

        public void PopulateReferences()
        {
            Selector selector = PlayerActorInstance.GetComponentInChildren<Selector>();
            selector.Inventory = PlayerActorInstance.GetComponent<StatisticsManager>().Inventory;
            selector.CameraManager = PlayerActorInstance.GetComponentInChildren<CameraManager>();
        }

        /// <summary>
        /// Drops the references to the player before it is unloaded; there are none before a game
        /// has started.
        /// </summary>
        public void DePopulateReferences()
        {
            if (PlayerActorInstance != null) {
                Selector selector = PlayerActorInstance.GetComponentInChildren<Selector>();
                selector.Inventory = null;
                selector.CameraManager = null;
            }
            PlayerActorInstance = null;
        }
    }
}
