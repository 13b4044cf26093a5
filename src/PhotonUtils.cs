/*
 * Photon PUN callback handlers that only log connection, lobby, room and player events. The
 * virtual ones can be overridden by subclasses. PUN finds these methods by name, so their names
 * and parameters must match its callbacks.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;

using UnityEngine;



public class PhotonUtils : Photon.MonoBehaviour
{    
    public virtual void OnConnectedToPhoton()
    {
        Helper.Log("OnConnectedToPhoton(). Low-level server connection is established.");
    }


    public virtual void OnConnectedToMaster()
    {
        // Once PUN has the region list, this logs the region count, the first region and the
        // current cloud region.
        if (PhotonNetwork.networkingPeer.AvailableRegions != null)
        {
            Helper.Log("List of available regions counts " + PhotonNetwork.networkingPeer.AvailableRegions.Count + ". First: " + PhotonNetwork.networkingPeer.AvailableRegions[0] + " \t Current Region: " + PhotonNetwork.networkingPeer.CloudRegion);
        }
        Helper.Log("OnConnectedToMaster() was called by PUN. Now this client is connected and could join a room.");
    }

    public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        Helper.Log("OnFailedToConnectToPhoton Cause: " + cause);
    }
    /// <summary>
    /// PUN still finds private callbacks like this one through their names.
    /// </summary>
    void OnConnectionFail(DisconnectCause cause)
    {
        Helper.Log("OnConnectionFail Cause: " + cause);
    }
    void OnDisconnectedFromPhoton()
    {
        Helper.Log("OnDisconnectedFromPhoton");
    }
    

    public void OnJoinedLobby()
    {
        Helper.Log("OnJoinedLobby(). Use a GUI to show existing rooms available in PhotonNetwork.GetRoomList().");
    }

    public virtual void OnPhotonRandomJoinFailed()
    {
        Helper.Log("OnPhotonRandomJoinFailed() was called by PUN. No random room available, so we have to create one");
    }

    public void OnJoinedRoom()
    {
        Helper.Log("OnJoinedRoom() called by PUN. Now this client is in a room. From here on, your game would be running. For reference, all callbacks are listed in enum: PhotonNetworkingMessage " + PhotonNetwork.room.playerCount);
    }
    public void OnPhotonPlayerConnected()
    {
        Helper.Log("OnPhotonPlayerConnected."+PhotonNetwork.room.PlayerCount);
    }
    public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        Helper.Log("remote player disconnected");
    }

    public void OnLeftRoom()
    {
        Helper.Log("my player left room");
    }

}
