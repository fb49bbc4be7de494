/*
 * Once its network object starts, spawns this peer's player controller and makes the main camera's
 * ProCamera2D follow that player's PlayerController transform.
 */
using BeardedManStudios.Forge.Networking.Generated;
using UnityEngine;

public class MP_TEST_SPAWNER : MPTESTSPAWNERBehavior
{
	protected override void NetworkStart()
	{
		base.NetworkStart();
        
		// The server spawns player-controller prefab index 0, and every client spawns index 1.
		ElroMex.PlayerController player = BeardedManStudios.Forge.Networking.Unity.NetworkManager.Instance.InstantiatePlayerController(BeardedManStudios.Forge.Networking.Unity.NetworkManager.Instance.IsServer ? 0 : 1).GetComponentInChildren<ElroMex.PlayerController>();
            
		Com.LuisPedroFonseca.ProCamera2D.ProCamera2D ProCam = Camera.main.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2D>();
		ProCam.AddCameraTarget(player.transform, 1.0f, 1.0f, 0.0f);
		
	}
}
