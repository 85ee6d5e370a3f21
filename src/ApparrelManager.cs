using System;
using UnityEngine;

namespace SiegeSong
{
    /// <summary>
    /// Shows the apparel an actor wears: the pieces are this object's children, named by item ID.
    /// </summary>
    public class ApparrelManager : MonoBehaviour
    {
        public int[] CurrentlyActiveIDs;

        public void UpdateApparrel()
        {
            for (int i = 0; i < transform.childCount; i++) {
                Transform piece = transform.GetChild(i);
                piece.gameObject.active = Array.IndexOf(CurrentlyActiveIDs, int.Parse(piece.name)) >= 0;
            }
        }
    }
}
