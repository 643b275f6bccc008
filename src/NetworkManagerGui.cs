/*
 * Draws the start menu and drives Unity's legacy networking. Hosting registers the game with a
 * master server, and refreshing asks the master server for hosts. The reply reaches hostList
 * through OnMasterServerEvent, and OnGUI then draws one join button per host. The menu shows only
 * while the game is neither client, server nor single player, so starting any of these hides it.
 * Single player skips networking and asks RocketFactory for the player's rocket and an AI
 * opponent; Start enters it directly when GlobalSettings already requests it.
 */
using UnityEngine;

public class NetworkManagerGui : MonoBehaviour {
    public string masterServerHostIP;

    public GameObject AIRocketPrefab;

    private const string typeName = "cavakokeilu1";
    private const string gameName = "Luola1_201403010000";
    private RocketFactory rocketFactory;

    private HostData[] hostList;
    
    
    private void Start(){
        rocketFactory = RocketFactory.getInstance();

        if (GlobalSettings.isSinglePlayerGame == true)
        {
            playWithYourSelf();
        }
    }

    private void StartServer(){
        MasterServer.ipAddress = masterServerHostIP;
        // Allows two connections on port 25000, without NAT punchthrough.
        Network.InitializeServer(2, 25000, false);
        MasterServer.RegisterHost(typeName, gameName);
    }

    private void RefreshHostList(){
        MasterServer.ipAddress = masterServerHostIP;
        MasterServer.RequestHostList(typeName);
    }

    private void OnMasterServerEvent(MasterServerEvent msEvent) {
        if (msEvent == MasterServerEvent.HostListReceived)
            hostList = MasterServer.PollHostList();
    }

    private void JoinServer(HostData hostData){
        Network.Connect(hostData);
    }

    private void playWithYourSelf(){
        // Setting the flag here covers the menu-button path, which arrives with it false; OnGUI
        // reads it to hide the menu.
        GlobalSettings.isSinglePlayerGame = true;
        createNewSinglePlayer();
        rocketFactory.createAIOpponent(AIRocketPrefab);
        Debug.Log("Single player mode");
    }

    private void createNewSinglePlayer()
    {
        rocketFactory.createSinglePlayerRocket();
    }

    private void OnGUI(){
        if (!Network.isClient && !Network.isServer && !GlobalSettings.isSinglePlayerGame)
        {
            if (GUI.Button(new Rect(100, 100, 250, 100), "Start Server"))
                StartServer();

            if (GUI.Button(new Rect(100, 250, 250, 100), "Refresh Hosts"))
                RefreshHostList();

            int i = 0;

            if(hostList != null)
            {
                for (; i < hostList.Length; i++) {
                    if (GUI.Button(new Rect(400, 100 + 110 * i, 300, 100), hostList[i].gameName))
                        JoinServer(hostList[i]);
                }
            }

            // The loop leaves i at the host count, so this button sits just below the last host:
            // with two hosts it is drawn at y = 100 + 110 * 2 = 320.
            if (GUI.Button(new Rect(400, 100 + 110 * i, 300, 100), "Single player"))
                playWithYourSelf();
        }

    }
}
