using System;

namespace SiegeSong
{
    /// <summary>
    /// A saved world object: the key of its template (station, architecture or droppable) and its
    /// pose.
    /// </summary>
    [Serializable]
    public class WorldObject
    {
        public string WorldObjectInstanceID;
        public string FriendlyName;
        public string DroppableKey;
        public string StationKey;
        public string ArchitectureKey;
        public float PositionX;
        public float PositionY;
        public float PositionZ;
        public float RotationX;
        public float RotationY;
        public float RotationZ;
    }
}
