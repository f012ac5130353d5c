// Stand-in for Unity's Netcode for GameObjects (Unity.Netcode) and UnityTransport, in one process.
// No network: a host is server and its own client, so an RPC is a plain call here.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute { public bool RequireOwnership = true; }
    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    public class NetworkConfig
    {
        public GameObject PlayerPrefab;
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; internal set; }
        public NetworkConfig NetworkConfig = new NetworkConfig();
        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsHost => IsServer && IsClient;
        public bool IsListening { get; private set; }
        public ulong LocalClientId { get; private set; }

        void Awake() => Singleton = this;

        public bool StartServer() => Begin(true, false);
        public bool StartHost() => Begin(true, true);
        // With no server in this process the client starts and connects to nothing.
        public bool StartClient() => Begin(false, true);

        bool Begin(bool server, bool client)
        {
            if (IsListening) return false;
            (IsServer, IsClient, IsListening, LocalClientId) = (server, client, true, server ? 0UL : 1UL);
            if (!server) return true;
            foreach (NetworkObject o in Engine.SceneObjects.SelectMany(g => g.components.OfType<NetworkObject>()).ToList())
                if (!o.IsSpawned) o.Spawn(true);
            if (client && NetworkConfig.PlayerPrefab != null)
                Instantiate(NetworkConfig.PlayerPrefab).GetComponent<NetworkObject>().SpawnAsPlayerObject(LocalClientId);
            return true;
        }
    }

    public sealed class NetworkObject : MonoBehaviour
    {
        public bool IsSpawned { get; private set; }
        public ulong OwnerClientId { get; private set; }
        public bool IsOwner => NetworkManager.Singleton != null && IsSpawned && OwnerClientId == NetworkManager.Singleton.LocalClientId;

        /// <summary>
        /// destroyWithScene is ignored here and the owner is client 0. In Netcode that flag decides
        /// whether the object is destroyed when its scene unloads.
        /// </summary>
        public void Spawn(bool destroyWithScene = false) => SpawnAsPlayerObject(0);
        public void SpawnAsPlayerObject(ulong clientId, bool destroyWithScene = false)
        {
            if (NetworkManager.Singleton == null || !NetworkManager.Singleton.IsServer) throw new InvalidOperationException("Only the server can spawn NetworkObjects");
            if (IsSpawned) throw new InvalidOperationException("Object is already spawned");
            (IsSpawned, OwnerClientId) = (true, clientId);
            foreach (NetworkBehaviour b in Behaviours())
            {
                try { b.OnNetworkSpawn(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public void Despawn(bool destroy = true)
        {
            if (!IsSpawned) throw new InvalidOperationException("Object is not spawned");
            IsSpawned = false;
            if (destroy) Destroy(gameObject);
        }

        // The NetworkBehaviours on this object and its children, up to any nested NetworkObject.
        IEnumerable<NetworkBehaviour> Behaviours() =>
            GetComponentsInChildren<NetworkBehaviour>(true).Where(b => b.NetworkObject == this).ToList();
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public NetworkObject NetworkObject
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<NetworkObject>() is NetworkObject o) return o;
                return null;
            }
        }
        public bool IsServer => NetworkManager != null && NetworkManager.IsServer;
        public bool IsClient => NetworkManager != null && NetworkManager.IsClient;
        public bool IsOwner => NetworkObject != null && NetworkObject.IsOwner;
        public ulong OwnerClientId => NetworkObject == null ? 0 : NetworkObject.OwnerClientId;
        public virtual void OnNetworkSpawn() { }
    }

    public enum NetworkVariableReadPermission { Everyone, Owner }
    public enum NetworkVariableWritePermission { Server, Owner }

    public class NetworkVariable<T>
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);
        public OnValueChangedDelegate OnValueChanged;
        T value;

        /// <summary>
        /// Both permissions are ignored, so any code may set Value. Netcode only lets the side
        /// named by the write permission change it.
        /// </summary>
        public NetworkVariable(T value = default, NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
        {
            this.value = value;
        }

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                T previous = this.value;
                this.value = value;
                OnValueChanged?.Invoke(previous, value);
            }
        }
    }

    public struct NetworkObjectReference
    {
        NetworkObject networkObject;
        public static implicit operator NetworkObjectReference(NetworkObject networkObject) => new NetworkObjectReference { networkObject = networkObject };

        // Gives the object back while it is spawned.
        public bool TryGet(out NetworkObject networkObject)
        {
            networkObject = this.networkObject != null && this.networkObject.IsSpawned ? this.networkObject : null;
            return networkObject != null;
        }
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        public struct ConnectionAddressData
        {
            public string Address;
            public ushort Port;
        }
        public ConnectionAddressData ConnectionData = new ConnectionAddressData { Address = "127.0.0.1", Port = 7777 };
    }
}
