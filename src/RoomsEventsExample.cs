using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;

/// <summary>
/// This class shows how to use ProCamera2D Room System Events
/// </summary>
public class RoomsEventsExample : MonoBehaviour
{
    /// <summary>
    /// Called when the camera is beginning the transitioning to a new Room
    /// </summary>
    /// <param name="currentRoom">Room the camera is transitioning to</param>
    /// <param name="previousRoom">Room the camera is transitioning from</param>
    public void StartedRoomTransition(int currentRoom, int previousRoom)
    {
        // Only logs. It is called as the camera begins moving from previousRoom to currentRoom.
        Debug.Log(string.Format("Started Room Transition - Current Room:{0} - Previous Room:{1}", currentRoom, previousRoom));
    }

    /// <summary>
    /// Called when the camera has finished transitioning to a new Room
    /// </summary>
    /// <param name="currentRoom">Room the camera has transitioned to</param>
    /// <param name="previousRoom">Room the camera has transitioned from</param>
    public void FinishedRoomTransition(int currentRoom, int previousRoom)
    {
        // Called once the move is complete, so currentRoom is now the room in view.
        Debug.Log(string.Format("Finished Room Transition - Current Room:{0} - Previous Room:{1}", currentRoom, previousRoom));
    }
}
