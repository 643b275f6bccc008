/*
 * Once connected as a client, asks the server by RPC to spawn this client's rocket.
 */
using UnityEngine;

public class ClientNetworkManager : MonoBehaviour {
    public Transform playerSpawnTransform;
    public GameObject playerRocketPrefab;

    
    private void OnConnectedToServer(){
        networkView.RPC("requestSpawn", RPCMode.Server, Network.player);
    }
}
