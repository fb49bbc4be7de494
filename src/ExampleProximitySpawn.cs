/*
 * On Start, asks the Forge NetworkManager to spawn one ExampleProximityPlayer.
 */
using BeardedManStudios.Forge.Networking.Unity;
using UnityEngine;

public class ExampleProximitySpawn : MonoBehaviour
{
	private void Start()
	{
		NetworkManager.Instance.InstantiateExampleProximityPlayer();
	}
}
